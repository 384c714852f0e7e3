// Stand-in for the game's input manager (Managers.InputManager): it holds the PlayerInput and keeps
// what each save of the bindings wrote, so a run can show it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace Managers;

public class InputManager
{
    public static InputManager Instance;
    public PlayerInput _playerInput;
    /// One line a save: every overridden binding as "Action: path".
    public readonly List<string> Saved = new();

    public InputManager(InputActionAsset actions) => _playerInput = new PlayerInput { actions = actions };

    public void SaveBindings() => Saved.Add(string.Join(", ",
        from map in _playerInput.actions.actionMaps
        from action in map.actions
        from binding in action.bindings
        where !string.IsNullOrEmpty(binding.overridePath)
        select action.name + ": " + binding.overridePath));

    /// The game redraws its on-screen shortcut hints here; the stand-in shows none.
    public void RefreshShortcutInputs() { }
}
