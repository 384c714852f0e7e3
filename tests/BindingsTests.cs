/*
 * Checks the bindings table built from the game's input actions and the loaded plugins' key
 * settings: which rows it lists and in what order, how one row's override is applied and reset,
 * how all game overrides are reset and saved, and how binding paths become display names. Each
 * test starts the game and then loads the sample mod's assembly before it collects the rows.
 */
using System.Linq;
using BepInEx.Unity.IL2CPP;
using UnityEngine.InputSystem;
using Xunit;

namespace ZalvaTix.Tests;

public class BindingsTests
{
    [Fact]
    public void CollectListsKeyboardAndMouseButtonsAndCompanionKeys()
    {
        Game.Start();
        IL2CPPChainloader.Instance.Load(typeof(SampleMod).Assembly);
        var rows = Bindings.Collect();
        // Game action rows come first, with composite parts labelled by their part name and later
        // bindings of one action numbered, and the sample mod's rows follow them.
        Assert.Equal(new[] { "Game: Move (up)", "Game: Move (down)", "Game: Move #3", "Game: Interact / accept", "Game: Interact / accept #2", "Sample: Map", "Sample: Zoom In" },
            rows.Select(row => row.Group + ": " + row.Label));
    }

    [Fact]
    public void RowsRebindAndReset()
    {
        var game = Game.Start();
        IL2CPPChainloader.Instance.Load(typeof(SampleMod).Assembly);
        var rows = Bindings.Collect();
        var up = rows[0];
        var map = rows.Single(row => row.Label == "Map");
        up.Apply("<Mouse>/rightButton", Key.None);
        map.Apply("<Keyboard>/n", Key.N);
        Assert.Equal(("<Mouse>/rightButton", false), (up.Path, up.IsDefault));
        Assert.Equal(("<Keyboard>/n", false), (map.Path, map.IsDefault));
        up.Reset();
        map.Reset();
        Assert.Equal(("<Keyboard>/w", true), (up.Path, up.IsDefault));
        Assert.Equal(("<Keyboard>/m", true), (map.Path, map.IsDefault));

        up.Apply("<Keyboard>/j", Key.J);
        var submit = game._playerInput.actions.actionMaps[1].actions[0];
        submit.ApplyBindingOverride(0, "<Keyboard>/space");
        Bindings.ResetAllGame();
        Assert.True(up.IsDefault);
        Assert.Equal("<Keyboard>/enter", submit.bindings[0].effectivePath);
        // Resetting every game binding saves once, and the saved text is empty because no override
        // is left.
        Assert.Equal(new[] { "" }, game.Saved);
    }

    [Theory]
    [InlineData("<Mouse>/rightButton", "Right click")]
    [InlineData("<Keyboard>/w", "W")]
    [InlineData("<Gamepad>/buttonSouth", "Button South")]
    [InlineData("", "(none)")]
    public void KeyNames(string path, string name) => Assert.Equal(name, Names.Key(path));
}
