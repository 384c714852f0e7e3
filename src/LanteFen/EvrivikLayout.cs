using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteFen;

/// <summary>
/// Sequences controls (labels, buttons, toggles, sliders, text fields,
/// toolbars) vertically inside an area, and does its own mouse hit-testing for
/// those controls: each control takes its rectangle from the cursor and tests
/// the current event against it.
/// </summary>
internal class EvrivikLayout
{
    /// <summary>
    /// Working cursor. X, Y and Width place the next vertical slot; RowX and RowHeight only mean
    /// something while Horizontal is set.
    /// </summary>
    private struct Frame
    {
        public float X, Y, Width;
        public bool Horizontal;
        public float RowX, RowHeight;
    }

    /// <summary>
    /// Gap added after every control, row, column and box, so every measured height ends with one
    /// trailing Spacing.
    /// </summary>
    private const float Spacing = 4f;

    private Frame _f;
    private readonly Stack<Frame> _frames = new();
    private readonly Stack<float> _columnTops = new();
    private readonly Stack<(string key, float top)> _boxKeys = new();
    private readonly Stack<(string key, float height)> _scrollKeys = new();

    /// <summary>
    /// Keys are owner plus call count. A control keeps its cached state only while the same calls
    /// run in the same order each frame; skipping a keyed control shifts every later key.
    /// </summary>
    private int _owner;
    private int _counter;

    /// <summary>The cursor's vertical position.</summary>
    public float Bottom => _f.Y;

    /// <summary>Space left of the cursor, for sizing a full-width child.</summary>
    public float Width => _f.Horizontal ? _f.Width - (_f.RowX - _f.X) : _f.Width;

    /// <summary>
    /// Static, so offsets and measured heights outlive the layout instance and are shared by every
    /// layout; the owner in the key keeps them apart.
    /// </summary>
    private static readonly Dictionary<string, float> ScrollOffsets = new();
    private static readonly Dictionary<string, float> ContentHeights = new();
    private static readonly Dictionary<string, float> BoxHeights = new();

    /// <summary>
    /// One dragged slider and one focused field at a time, across all layouts.
    /// </summary>
    private static string _activeSlider;
    private static string _focusedField;

    /// <summary>True while a TextField has keyboard focus.</summary>
    public static bool IsTyping => _focusedField != null;

    public void Begin(Rect area, int owner = 0)
    {
        _frames.Clear();
        _owner = owner;
        // Restarting the count here is what makes keys repeat frame after frame.
        _counter = 0;
        _f = new Frame { X = area.x, Y = area.y, Width = area.width };
    }

    public void End()
    {
        // Closes only the one row left open at this level.
        if (_f.Horizontal)
        {
            EndHorizontal();
        }
    }

    /// <summary>Automatic key for the next keyed control: the owner and a
    /// running counter.</summary>
    private string NextKey()
    {
        return _owner + ":" + _counter++;
    }

    /// <summary>Allocates the next rectangle from the cursor.</summary>
    private Rect Next(float width, float height)
    {
        if (_f.Horizontal)
        {
            // A negative width takes the rest of the row, e.g. Width 300 from X 0 with RowX at 110
            // gives 190.
            float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
            Rect rect = new(_f.RowX, _f.Y, w, height);
            _f.RowX += w + Spacing;
            _f.RowHeight = Math.Max(_f.RowHeight, height);
            return rect;
        }
        Rect r = new(_f.X, _f.Y, width < 0 ? _f.Width : width, height);
        // A 24-high control moves the cursor down 28.
        _f.Y += height + Spacing;
        return r;
    }

    /// <summary>Space in the current flow: vertical by default, horizontal
    /// inside BeginHorizontal.</summary>
    public void Space(float height = 8f)
    {
        if (_f.Horizontal)
        {
            // Inside a row the amount is a horizontal gap, despite the parameter name.
            _f.RowX += height;
        }
        else
        {
            _f.Y += height;
        }
    }

    public void BeginHorizontal()
    {
        // The saved copy keeps Y; the row only moves the cursor down when it ends.
        _frames.Push(_f);
        _f.Horizontal = true;
        _f.RowX = _f.X;
        _f.RowHeight = 0;
    }

    public void EndHorizontal()
    {
        // Read before Pop, because the restored frame carries the outer RowHeight.
        float rowHeight = _f.RowHeight;
        _f = _frames.Pop();
        _f.Y += rowHeight + Spacing;
    }

    /// <summary>One column of a horizontal row: its own cursor from the current
    /// position; the row grows to the tallest column when it ends.</summary>
    public void BeginColumn(float width = -1f)
    {
        // The column's height reaches the outer cursor only through RowHeight, which EndHorizontal
        // consumes, so columns belong inside a horizontal row.
        float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
        _frames.Push(_f);
        _columnTops.Push(_f.Y);
        _f = new Frame { X = _f.RowX, Y = _f.Y, Width = w };
    }

    public void EndColumn()
    {
        float height = _f.Y - _columnTops.Pop();
        float width = _f.Width;
        _f = _frames.Pop();
        _f.RowX += width + Spacing;
        _f.RowHeight = Math.Max(_f.RowHeight, height);
    }

    /// <summary>A box around its content, inset by a margin. The frame is drawn
    /// behind the content from the height the box reached on the previous frame
    /// (cached by key), so the first frame shows the box without its frame.</summary>
    public void BeginBox()
    {
        // Takes a key even when nothing is cached yet, so later keys stay aligned.
        string key = NextKey();
        BoxHeights.TryGetValue(key, out float box);
        float inset = EvrivikGui.Themed ? 10 : 6;
        float padTop = EvrivikGui.Themed ? 8 : 4;
        // Zero until the first EndBox has measured the content.
        if (box > 0)
        {
            if (EvrivikGui.Themed)
            {
                // Drawn before the content so the content paints over it.
                EvrivikGui.DrawSection(new Rect(_f.X, _f.Y, _f.Width, box));
            }
            else
            {
                GUI.Box(new Rect(_f.X, _f.Y, _f.Width, box), "");
            }
        }

        _frames.Push(_f);
        _f.X += inset;
        _f.Width -= 2 * inset;
        _f.Y += padTop;
        // Top is the outer position before the padding, so the frame covers it.
        _boxKeys.Push((key, _f.Y - padTop));
    }

    public void EndBox()
    {
        var (key, top) = _boxKeys.Pop();
        float bottom = _f.Y + (EvrivikGui.Themed ? 4 : 0);
        _f = _frames.Pop();
        // E.g. themed, top 100 and content ending at 160: bottom 164, cached height 66, and the
        // outer cursor resumes at 170.
        BoxHeights[key] = bottom - top + 2;
        _f.Y = bottom + 2 + Spacing;
    }

    public void Label(string text, float width = -1)
    {
        // Multi-line text is measured; anything else gets one row.
        float height = text.Contains("\n") ? EvrivikGui.TextHeight(text) : EvrivikGui.Row;
        GUI.Label(Next(width, height), text, EvrivikGui.Label);
    }

    public void Header(string text, string hint = null)
    {
        GUI.Label(Next(-1, 28), "<size=17><b>" + text + "</b></size>", EvrivikGui.Label);
        if (hint != null)
        {
            Label($"<color=#{(EvrivikGui.Themed ? "AEB8C8" : "999999")}>{hint}</color>");
        }
    }

    /// <summary>Was this rectangle pressed? Taken only once: Use consumes the
    /// event, so two rows can never share a click.</summary>
    private bool Clicked(Rect rect)
    {
        Event current = Event.current;
        if (!GUI.enabled || current == null || current.type != EventType.MouseDown || !EvrivikGui.Contains(rect, current.mousePosition))
        {
            return false;
        }
        EvrivikGui.NoteClick(_owner, current.mousePosition);
        EvrivikGui.Use(current);
        return true;
    }

    /// <summary>An empty rectangle for the caller to paint itself.</summary>
    public Rect Area(float width, float height)
    {
        return Next(width, height);
    }

    /// <summary>A press on the rectangle, taken once; `local` is the position
    /// relative to its corner, `button` the mouse button.</summary>
    public bool AreaClick(Rect rect, out Vector2 local, out int button)
    {
        local = Vector2.zero;
        button = -1;
        Event current = Event.current;
        if (!GUI.enabled || current == null || current.type != EventType.MouseDown || !EvrivikGui.Contains(rect, current.mousePosition))
        {
            return false;
        }
        local = new Vector2(current.mousePosition.x - rect.x, current.mousePosition.y - rect.y);
        // If reading the button throws, the press counts as button 0.
        try { button = current.button; } catch { button = 0; }
        EvrivikGui.NoteClick(_owner, current.mousePosition);
        EvrivikGui.Use(current);
        return true;
    }

    /// <summary>A button; true on the frame it is clicked.</summary>
    public bool Button(string text, float width = -1, float height = 0)
    {
        if (height <= 0)
        {
            height = EvrivikGui.Row;
        }

        Rect rect = Next(width, height);
        bool clicked = Clicked(rect);
        EvrivikGui.DrawButton(rect, text, false);
        return clicked;
    }

    /// <summary>A checkbox toggle.</summary>
    public bool Toggle(bool value, string text, float width = -1)
    {
        Rect rect = Next(width, EvrivikGui.Row);
        // Flips on the press, not the release; the caller must keep the returned value.
        if (Clicked(rect))
        {
            value = !value;
        }

        EvrivikGui.DrawCheck(rect, text, value);
        return value;
    }

    /// <summary>A rectangular toggle that reads as a button.</summary>
    public bool ToggleButton(bool value, string text, float width = -1, float height = 0)
    {
        if (height <= 0)
        {
            height = EvrivikGui.Row;
        }

        Rect rect = Next(width, height);
        if (Clicked(rect))
        {
            value = !value;
        }

        EvrivikGui.DrawButton(rect, text, value);
        return value;
    }

    /// <summary>Selected tab or mode index; lays its buttons in a row.</summary>
    public int Toolbar(int selected, string[] labels, float width = -1, float height = 0)
    {
        if (height <= 0)
        {
            height = EvrivikGui.Row;
        }

        // E.g. 300 wide with 3 labels gives cells of (300 - 8) / 3, so cells and gaps fill the
        // width exactly.
        float cell = ((width < 0 ? Width : width) - Spacing * (labels.Length - 1)) / labels.Length;
        // Already inside a row, the cells join that row instead of opening their own.
        bool ambient = _f.Horizontal;
        if (!ambient)
        {
            BeginHorizontal();
        }

        int current = selected;
        for (int i = 0; i < labels.Length; i++)
        {
            Rect rect = Next(cell, height);
            if (Clicked(rect))
            {
                current = i;
            }
            EvrivikGui.DrawButton(rect, labels[i], i == current);
        }

        if (!ambient)
        {
            EndHorizontal();
        }

        return current;
    }

    /// <summary>A horizontal slider between min and max, dragged while the
    /// press that started on it lasts.</summary>
    public float Slider(float value, float min, float max, float width = -1)
    {
        string id = NextKey();
        Rect rect = Next(width, EvrivikGui.Row);

        Rect track = new(rect.x, rect.y + rect.height / 2 - 3, rect.width, 6);
        // A zero or inverted range puts the thumb at the start. Value 5 in 0..10 gives 0.5,
        // placing the thumb halfway along track.width - 12.
        float t = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0;
        Rect thumb = new(track.x + t * (track.width - 12), rect.y + 2, 12, rect.height - 4);
        if (EvrivikGui.Themed)
        {
            EvrivikGui.DrawField(track, false);
            EvrivikGui.DrawButton(thumb, "", _activeSlider == id);
        }
        else
        {
            GUI.Box(track, "");
            GUI.Box(thumb, "");
        }

        Event current = Event.current;
        // A press anywhere on the row, not just the track, grabs the slider while controls are enabled.
        if (GUI.enabled && current.type == EventType.MouseDown && EvrivikGui.Contains(rect, current.mousePosition))
        {
            _activeSlider = id;
            EvrivikGui.Use(current);
        }
        else if (current.type == EventType.MouseUp && _activeSlider == id)
        {
            _activeSlider = null;
            EvrivikGui.Use(current);
        }

        if (_activeSlider == id
            && (current.type == EventType.MouseDrag || current.type == EventType.MouseDown || current.type == EventType.Used))
        {
            // The divisor is at least 1, so a zero-width track cannot divide by zero.
            float frac = Mathf.Clamp01((current.mousePosition.x - track.x) / Math.Max(1, track.width));
            // E.g. 0..10 with the mouse a quarter along the track gives 2.5.
            value = min + frac * (max - min);
        }

        return value;
    }

    /// <summary>A single-line text box, focused by a click and typed into from
    /// key events; the text and a blinking caret are drawn as a label.</summary>
    public string TextField(string value, int maxLength, float width = -1)
    {
        string id = NextKey();
        Rect rect = Next(width, EvrivikGui.Row);

        // Focus travels through this class's own keys, never IMGUI's keyboardControl.
        bool focused = _focusedField == id;
        Event current = Event.current;
        if (current.type == EventType.MouseDown)
        {
            if (GUI.enabled && EvrivikGui.Contains(rect, current.mousePosition))
            {
                _focusedField = id;
                focused = true;
                EvrivikGui.Use(current);
            }
            else if (focused)
            {
                _focusedField = null;
                focused = false;
            }
        }

        // A null value comes back as an empty string.
        value ??= "";
        if (focused && current.type == EventType.KeyDown)
        {
            // Editing happens only at the end of the text; there is no caret position.
            if (current.keyCode == KeyCode.Backspace)
            {
                if (value.Length > 0)
                {
                    value = value.Substring(0, value.Length - 1);
                }
                EvrivikGui.Use(current);
            }
            else if (current.keyCode == KeyCode.Return || current.keyCode == KeyCode.KeypadEnter || current.keyCode == KeyCode.Escape)
            {
                // The local flag stays set, so this call still draws the field as focused.
                _focusedField = null;
                EvrivikGui.Use(current);
            }
            else if (current.character != '\0' && !char.IsControl(current.character))
            {
                // Keys past maxLength are still used, so they reach no other handler.
                if (value.Length < maxLength)
                {
                    value += current.character;
                }
                EvrivikGui.Use(current);
            }
        }

        // Half a second on, half off, on unscaled real time.
        bool caret = focused && (Time.realtimeSinceStartup % 1f) < 0.5f;
        if (EvrivikGui.Themed)
        {
            EvrivikGui.DrawField(rect, focused);
        }
        else
        {
            GUI.Box(rect, "");
        }

        GUI.Label(new Rect(rect.x + 6, rect.y, rect.width - 12, rect.height), value + (caret ? "|" : ""), EvrivikGui.Label);
        return value;
    }

    /// <summary>Scrollable region of a fixed height. Content offsets come from
    /// the previous frame's measured height (the usual immediate-mode trick).</summary>
    public void BeginScroll(float height, string id = null)
    {
        // An explicit id keeps the offset when keyed controls before this one come and go.
        string key = id ?? NextKey();
        Rect outer = Next(-1, height);
        ScrollOffsets.TryGetValue(key, out float offset);
        ContentHeights.TryGetValue(key, out float content);

        Event current = Event.current;
        if (current.type == EventType.ScrollWheel && EvrivikGui.Contains(outer, current.mousePosition))
        {
            // Each wheel delta unit scrolls 20 pixels.
            offset += current.delta.y * 20f;
            EvrivikGui.Use(current);
        }

        // The clamp uses last frame's content height, e.g. 500 of content in 200 allows offsets 0
        // to 300.
        offset = Mathf.Clamp(offset, 0, Math.Max(0, content - height));
        ScrollOffsets[key] = offset;

        if (content > height)
        {
            // E.g. height 200, content 500: a thumb of 80, and at offset 150 it sits 60 below the
            // top.
            float thumbHeight = Math.Max(20, height * height / content);
            float thumbTop = outer.y + (height - thumbHeight) * (offset / (content - height));
            GUI.Box(new Rect(outer.x + outer.width - 6, thumbTop, 6, thumbHeight), "", EvrivikGui.ScrollThumb);
        }

        // Leaves 8 pixels on the right for the 6-wide thumb. The group clips the content and makes
        // coordinates local, hence the frame's X of 0.
        GUI.BeginGroup(new Rect(outer.x, outer.y, outer.width - 8, height));

        _frames.Push(_f);
        _scrollKeys.Push((key, height));
        // Starting at -offset slides the content up by the scroll amount.
        _f = new Frame { X = 0, Y = -offset, Width = outer.width - 8 };
    }

    public void EndScroll()
    {
        var (key, _) = _scrollKeys.Pop();
        ScrollOffsets.TryGetValue(key, out float offset);
        // Adding the offset back gives the height measured from the content's start, trailing
        // Spacing included.
        ContentHeights[key] = _f.Y + offset;

        GUI.EndGroup();
        _f = _frames.Pop();
    }
}
