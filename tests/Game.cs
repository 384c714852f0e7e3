using System.Globalization;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using Managers;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The stand-ins' devices, frame loop and plugin list are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaTix.Tests;

internal static class Game
{
    /// The tests expect the English texts, whatever this machine's language.
    [ModuleInitializer]
    internal static void English() => CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;

    /// A fresh game: Move has a WASD composite's up and down, a plain key, a gamepad stick and the
    /// mouse position; Accept a key and the left button; the UI map is hidden. No plugin is loaded.
    public static InputManager Start()
    {
        InputManager.Instance = new InputManager(new InputActionAsset(
            new InputActionMap("Player",
                new InputAction("Move", new InputBinding { path = "2DVector", isComposite = true },
                    new() { name = "up", path = "<Keyboard>/w", isPartOfComposite = true }, new() { name = "down", path = "<Keyboard>/s", isPartOfComposite = true },
                    new() { path = "<Keyboard>/upArrow" }, new() { path = "<Gamepad>/leftStick" }, new() { path = "<Mouse>/position" }),
                new InputAction("Accept", new InputBinding { path = "<Keyboard>/e" }, new() { path = "<Mouse>/leftButton" })),
            new InputActionMap("UI", new InputAction("Submit", new InputBinding { path = "<Keyboard>/enter" }))));
        IL2CPPChainloader.Instance.Plugins.Clear();
        Player.Components.Clear();
        return InputManager.Instance;
    }
}

/// A companion mod: a "Key" entry, a named key entry, and a setting that is no key.
[BepInPlugin("evrivik.sample", "Sample", "1.0")]
internal class SampleMod : BasePlugin
{
    public override void Load()
    {
        Config.Bind("Map", "Key", Key.M);
        Config.Bind("Map", "ZoomIn", Key.Z);
        Config.Bind("Map", "Scale", 1f);
    }
}

/// Not a companion mod, by its GUID.
[BepInPlugin("other.mod", "Other", "1.0")]
internal class OtherMod : BasePlugin
{
    public override void Load() => Config.Bind("Other", "Key", Key.O);
}
