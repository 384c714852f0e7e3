// Stand-in for Unity's Input System (UnityEngine.InputSystem): action assets whose bindings take
// overrides, and a keyboard and mouse whose presses the Player frame loop sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem;

/// The keys a player uses.
public enum Key
{
    None, Space, Enter, Tab, Backspace, Escape,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
    LeftArrow, RightArrow, UpArrow, DownArrow,
    LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
}

public class InputControl
{
    public string name, displayName;
}

public class ButtonControl : InputControl
{
    public bool wasPressedThisFrame { get; internal set; }
}

public class Keyboard
{
    public static Keyboard current { get; } = new();
    /// One control a key but None; its name is the key's with a lower-case first letter, as in "<Keyboard>/leftShift".
    private readonly Dictionary<string, ButtonControl> _keys = Enum.GetValues<Key>().Skip(1)
        .Select(key => new ButtonControl { name = char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1), displayName = key.ToString() })
        .ToDictionary(control => control.name, StringComparer.OrdinalIgnoreCase);

    public ButtonControl this[Key key] => _keys[key.ToString()];
    public InputControl TryGetChildControl(string path) => _keys.TryGetValue(path, out var control) ? control : null;
    internal void Release() { foreach (var key in _keys.Values) key.wasPressedThisFrame = false; }
}

public class Mouse
{
    public static Mouse current { get; } = new();
    public readonly ButtonControl leftButton = new(), rightButton = new(), middleButton = new(), forwardButton = new(), backButton = new();
    /// Only the two buttons that the frame loop presses.
    internal void Release() => leftButton.wasPressedThisFrame = rightButton.wasPressedThisFrame = false;
}

/// <summary>
/// InputBinding is a class in this stub, so changing overridePath on a binding changes the action's
/// own binding. In Unity it is a struct.
/// </summary>
public class InputBinding
{
    public string name, path, overridePath;
    public bool isComposite, isPartOfComposite;
    public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;
}

public class InputAction
{
    public InputAction(string name, params InputBinding[] bindings) { this.name = name; this.bindings = bindings; }
    public string name { get; }
    public IReadOnlyList<InputBinding> bindings { get; }
}

public interface IInputActionCollection2
{
    IEnumerable<InputBinding> bindings { get; }
}

public class InputActionMap : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase, IInputActionCollection2
{
    public InputActionMap(string name, params InputAction[] actions) { this.name = name; this.actions = actions; }
    public string name { get; }
    public IReadOnlyList<InputAction> actions { get; }
    public IEnumerable<InputBinding> bindings => actions.SelectMany(action => action.bindings);
}

public class InputActionAsset
{
    public InputActionAsset(params InputActionMap[] actionMaps) => this.actionMaps = actionMaps;
    public IReadOnlyList<InputActionMap> actionMaps { get; }
}

public class PlayerInput
{
    public InputActionAsset actions;
}

public static class InputActionRebindingExtensions
{
    public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path) => action.bindings[bindingIndex].overridePath = path;
    public static void RemoveBindingOverride(this InputAction action, int bindingIndex) => action.bindings[bindingIndex].overridePath = null;
    public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions) { foreach (var binding in actions.bindings) binding.overridePath = null; }
}
