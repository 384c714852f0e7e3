using System;
using System.Collections.Generic;
using LanteFen;
using UnityEngine;
using UnityEngine.InputSystem;

namespace ZalvaTix;

/// The keys table: every row with its key, a button that captures a new one, and a reset.
internal class KeysWindow : MonoBehaviour
{
    private static readonly Rect Area = new(20, 20, 480, 600);
    private readonly EvrivikLayout _layout = new();
    /// <summary>
    /// Null while the window is closed.
    /// </summary>
    private List<BindingRow> _rows;
    private BindingRow _capturing;
    /// <summary>
    /// Set when a mouse button was captured this frame, so its click presses nothing in the table.
    /// </summary>
    private bool _clickTaken;

    public KeysWindow(IntPtr pointer) : base(pointer) { }

    private void Update()
    {
        var keyboard = Keyboard.current;
        if (keyboard == null) return;
        if (_capturing == null)
        {
            if (keyboard[Plugin.ToggleKey.Value].wasPressedThisFrame) _rows = _rows == null ? Bindings.Collect() : null;
            return;
        }
        if (keyboard[Key.Escape].wasPressedThisFrame)
        {
            _capturing = null;
            return;
        }
        foreach (Key key in Enum.GetValues(typeof(Key)))
        {
            if (key != Key.None && keyboard[key].wasPressedThisFrame)
            {
                Apply(Bindings.KeyPath(key), key);
                return;
            }
        }
        var mouse = Mouse.current;
        // The press that opened the capture went by in an earlier frame, so it is not taken here.
        if (mouse == null || _capturing.KeyboardOnly) return;
        if (mouse.leftButton.wasPressedThisFrame) Apply("<Mouse>/leftButton", Key.None);
        else if (mouse.rightButton.wasPressedThisFrame) Apply("<Mouse>/rightButton", Key.None);
        else if (mouse.middleButton.wasPressedThisFrame) Apply("<Mouse>/middleButton", Key.None);
        else if (mouse.forwardButton.wasPressedThisFrame) Apply("<Mouse>/forwardButton", Key.None);
        else if (mouse.backButton.wasPressedThisFrame) Apply("<Mouse>/backButton", Key.None);
    }

    private void Apply(string path, Key key)
    {
        _clickTaken = key == Key.None;
        _capturing.Apply(path, key);
        Saved(_capturing);
        _capturing = null;
    }

    /// A mod row's config entry saves itself; the game's bindings are saved here.
    private static void Saved(BindingRow row)
    {
        if (row is GameBindingRow) Bindings.SaveGame();
    }

    private void OnGUI()
    {
        if (_rows == null) return;
        var current = Event.current;
        if (_clickTaken && current.type == EventType.MouseDown) EvrivikGui.Use(current);
        if (current.type == EventType.Repaint) _clickTaken = false;
        _layout.Begin(Area);
        _layout.BeginBox();
        _layout.Header(Lang.Pick("Touches", "Keys"), Lang.Pick("Cliquez sur une touche, puis appuyez sur la nouvelle (Échap : annuler).", "Click a key, then press the new one (Escape: cancel)."));
        _layout.BeginScroll(460, "rows");
        string group = null;
        foreach (var row in _rows)
        {
            if (row.Group != group)
            {
                group = row.Group;
                _layout.Header(group);
            }
            _layout.BeginHorizontal();
            _layout.Label(row.Label, 200);
            string key = Names.Key(row.Path);
            // Marks a key that another row uses too.
            if (_rows.Exists(other => other != row && other.Normalized == row.Normalized)) key = "<color=#FF6060>" + key + "</color>";
            if (_layout.Button(row == _capturing ? "..." : key, 140)) _capturing = row;
            if (!row.IsDefault && _layout.Button(Lang.Pick("Défaut", "Reset"), 80))
            {
                row.Reset();
                Saved(row);
            }
            _layout.EndHorizontal();
        }
        _layout.EndScroll();
        if (_layout.Button(Lang.Pick("Touches du jeu par défaut", "Reset all game keys")))
        {
            Bindings.ResetAllGame();
            _rows = Bindings.Collect();
        }
        _layout.EndBox();
        _layout.End();
    }
}
