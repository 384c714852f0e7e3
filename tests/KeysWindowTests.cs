/*
 * Drives the keys window through the Player frame loop: F9 opens the table, a click on a key's
 * button starts capturing, and the next press becomes the new binding. A game action's new path is
 * saved, while a mod key is written to its config entry.
 */
using System.Collections.Generic;
using System.Linq;
using BepInEx.Unity.IL2CPP;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace ZalvaTix.Tests;

public class KeysWindowTests
{
    /// Loads the plugin, opens the table and clicks the button that shows this key.
    private static void Capture(string key)
    {
        IL2CPPChainloader.Instance.Load(typeof(Plugin).Assembly);
        // The drawn element whose text is the key gives the rectangle, and the click lands one
        // pixel inside its corner.
        var button = Player.Run("press F9").Single(drawn => drawn.text == key).rect;
        Player.Run($"click {button.x + 1} {button.y + 1}");
    }

    [Fact]
    public void AGameKeyIsReboundAndSaved()
    {
        var game = Game.Start();
        Capture("W");
        List<Drawn> frame = Player.Run("press J");
        Assert.Contains(frame, drawn => drawn.text == "J");
        Assert.Equal("Move: <Keyboard>/j", game.Saved.Single());
    }

    [Fact]
    public void AModKeyIgnoresTheMouseAndTakesAKey()
    {
        Game.Start();
        Capture("F9");
        // While a mod key is being captured, a mouse click leaves it unchanged, and only the key
        // press that follows sets it.
        Player.Run("click 5 5");
        Assert.Equal(Key.F9, Plugin.ToggleKey.Value);
        Player.Run("press K");
        Assert.Equal(Key.K, Plugin.ToggleKey.Value);
    }
}
