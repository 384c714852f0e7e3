// Stand-in for the host: the game's input manager with a small input asset, BepInEx's chainloader
// loading the plugin, then Unity's player loop, one frame a line of standard input (see Player.Run),
// printing what each frame drew and what the game saved.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Unity.IL2CPP;
using Managers;
using UnityEngine;
using UnityEngine.InputSystem;

var game = new InputManager(new InputActionAsset(
    new InputActionMap("Player",
        new InputAction("Move", new InputBinding { name = "WASD", path = "2DVector", isComposite = true },
            Part("up", "<Keyboard>/w"), Part("down", "<Keyboard>/s"), Part("left", "<Keyboard>/a"), Part("right", "<Keyboard>/d")),
        new InputAction("Accept", Bind("<Keyboard>/e"), Bind("<Mouse>/leftButton"), Bind("<Gamepad>/buttonSouth")),
        new InputAction("Delete", Bind("<Keyboard>/x")),
        new InputAction("OpenBuildMenu", Bind("<Keyboard>/b")),
        new InputAction("Cancel", Bind("<Keyboard>/escape")),
        new InputAction("MoveMultiple", Bind("<Keyboard>/leftShift")),
        new InputAction("MoveAll", Bind("<Keyboard>/leftCtrl")),
        new InputAction("Pause", Bind("<Keyboard>/p")),
        new InputAction("Rotate", Bind("<Keyboard>/r"))),
    new InputActionMap("UI", new InputAction("Submit", Bind("<Keyboard>/enter")))));
InputManager.Instance = game;
IL2CPPChainloader.Instance.Load(Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "ZalvaTix.dll")));

int shown = 0;
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    foreach (var drawn in Player.Run(line)) Console.WriteLine("  " + drawn);
    for (; shown < game.Saved.Count; shown++) Console.WriteLine($"  saved: [{game.Saved[shown]}]");
}

static InputBinding Bind(string path) => new() { path = path };
static InputBinding Part(string name, string path) => new() { name = name, path = path, isPartOfComposite = true };
