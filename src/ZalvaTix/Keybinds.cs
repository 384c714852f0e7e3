/*
 * Collects the key and mouse-button bindings shown in a keys table from two sources: the game's
 * input actions and the Key-typed config entries of plugins whose GUID starts with "evrivik.".
 * Each source is wrapped in a BindingRow subclass, so the table can read, rebind and reset any row
 * the same way. Game rows work through binding overrides, while mod rows write their config entry.
 * Collect builds the list, and SaveGame persists game overrides. Names turns action names,
 * composite parts, setting keys and binding paths into display text, in French or English through
 * Lang.Pick.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using LanteFen;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZalvaTix;

/// One row of the keys table: a binding that can be read, rebound and reset.
internal abstract class BindingRow
{
    public string Group;
    public string Label;

    public abstract bool KeyboardOnly { get; }
    public abstract string Path { get; }
    public abstract bool IsDefault { get; }
    public abstract void Apply(string path, Key key);
    public abstract void Reset();

    /// <summary>
    /// Lowercased path, empty when Path is null, so "&lt;Keyboard&gt;/J" and "&lt;keyboard&gt;/j"
    /// compare equal.
    /// </summary>
    public string Normalized => (Path ?? "").ToLowerInvariant();
}

/// A binding of one of the game's input actions, rebound through binding
/// overrides; it accepts keys and mouse buttons.
internal class GameBindingRow : BindingRow
{
    public InputAction Action;
    /// <summary>
    /// Position within Action.bindings, not among the shown rows; it can point at a composite part.
    /// </summary>
    public int Index;

    public override bool KeyboardOnly => false;
    public override string Path => Action.bindings[Index].effectivePath;
    public override bool IsDefault => string.IsNullOrEmpty(Action.bindings[Index].overridePath);
    /// <summary>
    /// The path becomes the override as it is, so mouse buttons are accepted; the key argument is
    /// ignored.
    /// </summary>
    public override void Apply(string path, Key key) => Action.ApplyBindingOverride(Index, path);
    public override void Reset() => Action.RemoveBindingOverride(Index);
}

/// A key held in a BepInEx config entry of one of the mods.
internal class ModKeyRow : BindingRow
{
    public ConfigEntryBase Entry;

    public override bool KeyboardOnly => true;
    /// <summary>
    /// Built through KeyPath, so it takes the same "&lt;Keyboard&gt;/..." form as a game row's
    /// path.
    /// </summary>
    public override string Path => Bindings.KeyPath((Key)Entry.BoxedValue);
    public override bool IsDefault => Equals(Entry.BoxedValue, Entry.DefaultValue);
    /// <summary>
    /// Only the Key is stored and the path is ignored, which is why these rows are keyboard-only.
    /// </summary>
    public override void Apply(string path, Key key) => Entry.BoxedValue = key;
    public override void Reset() => Entry.BoxedValue = Entry.DefaultValue;
}

internal static class Bindings
{
    /// <summary>
    /// Action maps with these names are skipped by CollectGame.
    /// </summary>
    private static readonly string[] HiddenMaps = { "UI" };

    /// The game's input asset, or null while the input manager or its
    /// PlayerInput is missing.
    public static InputActionAsset Asset
    {
        get
        {
            var inputManager = Managers.InputManager.Instance;
            return inputManager != null && inputManager._playerInput != null ? inputManager._playerInput.actions : null;
        }
    }

    public static List<BindingRow> Collect()
    {
        var rows = new List<BindingRow>();
        // Each source has its own try, so a failure in one still returns the rows of the other.
        try { CollectGame(rows); } catch (Exception e) { Plugin.Logger.LogWarning("Actions du jeu illisibles : " + e.Message); }
        try { CollectMods(rows); } catch (Exception e) { Plugin.Logger.LogWarning("Touches des mods illisibles : " + e.Message); }
        return rows;
    }

    /// Keyboard and mouse-button bindings of every action, composite parts
    /// included.
    private static void CollectGame(List<BindingRow> rows)
    {
        var asset = Asset;
        if (asset == null) return;

        string game = Lang.Pick("Jeu", "Game");
        var maps = asset.actionMaps;
        for (int m = 0; m < maps.Count; m++)
        {
            var map = maps[m];
            if (Array.IndexOf(HiddenMaps, map.name) >= 0) continue;
            var actions = map.actions;
            for (int a = 0; a < actions.Count; a++)
            {
                var action = actions[a];
                var bindings = action.bindings;
                // Counts the kept bindings of this action, so a second plain binding is labelled
                // "#2". Composite parts are counted too, but are labelled with their part name
                // instead, e.g. "Move (up)".
                int shown = 0;
                for (int i = 0; i < bindings.Count; i++)
                {
                    var b = bindings[i];
                    // A composite header holds no key itself; only its parts become rows, and
                    // paths from other devices are dropped.
                    if (b.isComposite || !IsKeyboardOrMouseButton(b.path)) continue;
                    shown++;

                    string label = Names.Action(action.name);
                    if (b.isPartOfComposite) label += " (" + Names.Part(b.name) + ")";
                    else if (shown > 1) label += $" #{shown}";
                    rows.Add(new GameBindingRow { Group = game, Label = label, Action = action, Index = i });
                }
            }
        }
    }

    private static bool IsKeyboardOrMouseButton(string path)
    {
        if (string.IsNullOrEmpty(path)) return false;
        var lower = path.ToLowerInvariant();
        // Mouse paths count only when they name a button, so "<Mouse>/position" and
        // "<Mouse>/scroll" are excluded; the comparison ignores case.
        return lower.StartsWith("<keyboard>") || (lower.StartsWith("<mouse>") && lower.Contains("button"));
    }

    private static void CollectMods(List<BindingRow> rows)
    {
        foreach (var info in Il2CppUtil.Plugins())
        {
            if (!info.Metadata.GUID.StartsWith("evrivik.")) continue;
            // The instance must be an IL2CPP BasePlugin so that its Config can be read; anything
            // else is skipped.
            var plugin = info.Instance as BepInEx.Unity.IL2CPP.BasePlugin;
            if (plugin == null) continue;

            foreach (var kv in plugin.Config)
            {
                // Only Key-typed entries become rows, which the cast in ModKeyRow.Path relies on.
                if (kv.Value.SettingType != typeof(Key)) continue;
                rows.Add(new ModKeyRow { Group = info.Metadata.Name, Label = Names.Setting(kv.Key), Entry = kv.Value });
            }
        }
    }

    /// "<Keyboard>/j": the binding path of a key.
    public static string KeyPath(Key key)
    {
        try
        {
            var keyboard = Keyboard.current;
            // Uses the keyboard control's name when a keyboard exists. Otherwise, or if indexing
            // throws, it falls back to the lowercased enum name, e.g. Key.J gives "<Keyboard>/j".
            if (keyboard != null) return "<Keyboard>/" + keyboard[key].name;
        }
        catch { }
        return "<Keyboard>/" + key.ToString().ToLowerInvariant();
    }

    public static void SaveGame()
    {
        try
        {
            var inputManager = Managers.InputManager.Instance;
            if (inputManager == null) return;
            inputManager.SaveBindings();
            // PlayerPrefs.Save runs after SaveBindings, and the shortcuts are refreshed only after
            // both.
            PlayerPrefs.Save();
            inputManager.RefreshShortcutInputs();
        }
        catch (Exception e) { Plugin.Logger.LogWarning("Sauvegarde des touches du jeu : " + e.Message); }
    }

    public static void ResetAllGame()
    {
        var asset = Asset;
        if (asset == null) return;
        var maps = asset.actionMaps;
        for (int i = 0; i < maps.Count; i++)
        {
            // Overrides are cleared in every map, the hidden ones included; the cast gives the
            // type the extension method takes.
            InputActionRebindingExtensions.RemoveAllBindingOverrides(maps[i].Cast<IInputActionCollection2>());
        }
        // Saves at once so the cleared overrides persist.
        SaveGame();
    }
}

internal static class Names
{
    private static readonly Dictionary<string, (string fr, string en)> Actions = new()
    {
        { "Move", ("Déplacement", "Move") },
        { "Accept", ("Interagir / valider", "Interact / accept") },
        { "Delete", ("Supprimer (maintenir)", "Delete (hold)") },
        { "OpenBuildMenu", ("Menu de construction", "Build menu") },
        { "Cancel", ("Annuler / retour", "Cancel / back") },
        { "MoveMultiple", ("Transférer plusieurs", "Transfer several") },
        { "MoveAll", ("Tout transférer", "Transfer all") },
        { "Start", ("Pause", "Pause") },
        { "Pause", ("Pause", "Pause") },
        { "Rotate", ("Tourner", "Rotate") },
    };

    private static readonly Dictionary<string, (string fr, string en)> Parts = new()
    {
        { "up", ("haut", "up") },
        { "down", ("bas", "down") },
        { "left", ("gauche", "left") },
        { "right", ("droite", "right") },
    };

    /// <summary>
    /// Unknown action names fall back to Spaced, e.g. "ToggleMap" becomes "Toggle Map".
    /// </summary>
    public static string Action(string name) => Actions.TryGetValue(name, out var names) ? Lang.Pick(names.fr, names.en) : Spaced(name);
    /// <summary>
    /// The lookup lowercases the name; null or unknown names are returned as they are.
    /// </summary>
    public static string Part(string name) => name != null && Parts.TryGetValue(name.ToLowerInvariant(), out var names) ? Lang.Pick(names.fr, names.en) : name;

    /// <summary>
    /// An entry keyed "Key" is labelled by its section, and any other by its spaced key, e.g.
    /// "OpenMenu" gives "Open Menu".
    /// </summary>
    public static string Setting(ConfigDefinition definition) => definition.Key == "Key" ? definition.Section : Spaced(definition.Key);

    private static string Spaced(string name)
    {
        if (string.IsNullOrEmpty(name)) return "?";
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < name.Length; i++)
        {
            // A space goes only before an upper-case letter that follows a non-upper one, so
            // capitals stay together: "OpenUIMenu" gives "Open UIMenu".
            if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append(' ');
            sb.Append(name[i]);
        }
        return sb.ToString();
    }

    /// "<Keyboard>/w" to "W", "<Mouse>/leftButton" to "Left click".
    public static string Key(string path)
    {
        if (string.IsNullOrEmpty(path)) return Lang.Pick("(aucune)", "(none)");
        int slash = path.LastIndexOf('/');
        // The tail is everything after the last slash, or the whole path when there is no slash.
        string tail = slash >= 0 ? path.Substring(slash + 1) : path;

        // Only these five mouse buttons get fixed names; other mouse tails fall through to the
        // keyboard lookup and the formatting below.
        if (path.StartsWith("<Mouse>", StringComparison.OrdinalIgnoreCase))
        {
            switch (tail)
            {
                case "leftButton": return Lang.Pick("Clic gauche", "Left click");
                case "rightButton": return Lang.Pick("Clic droit", "Right click");
                case "middleButton": return Lang.Pick("Clic molette", "Middle click");
                case "forwardButton": return Lang.Pick("Souris avant", "Mouse forward");
                case "backButton": return Lang.Pick("Souris arrière", "Mouse back");
            }
        }
        try
        {
            // A keyboard control's display name is preferred when one matches the tail; lookup
            // failures are ignored.
            var control = Keyboard.current?.TryGetChildControl(tail);
            if (control != null && !string.IsNullOrEmpty(control.displayName)) return control.displayName;
        }
        catch { }
        // E.g. "leftShift" becomes "Left Shift" and "w" "W"; an empty tail stays empty.
        return tail.Length > 1 ? char.ToUpperInvariant(tail[0]) + Spaced(tail.Substring(1)) : tail.ToUpperInvariant();
    }
}
