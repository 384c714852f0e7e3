/*
 * Tests the immediate-mode layout one frame at a time: each Frame call sets Event.current and
 * begins the shared layout again, and the controls read that event. The checks cover the
 * rectangles that rows, columns and boxes hand out, clicks that only one control can take, and
 * state kept between frames, such as a slider drag, text focus and the scroll limit.
 */
using LanteFen;
using UnityEngine;
using Xunit;

namespace ZalvaTix.Tests;

public class LayoutTests
{
    private readonly EvrivikLayout _layout = new();

    /// A new frame of the layout, over 300 wide, with this event.
    private EvrivikLayout Frame(EventType type, float x = 0, float y = 0, int button = 0, char character = '\0', KeyCode key = KeyCode.None)
    {
        Event.current = new Event { type = type, mousePosition = new(x, y), button = button, character = character, keyCode = key, delta = new(0, 50) };
        _layout.Begin(new Rect(0, 0, 300, 600));
        return _layout;
    }

    [Fact]
    public void RowColumnAndBoxPlaceTheirRectangles()
    {
        var layout = Frame(EventType.Repaint);
        layout.BeginHorizontal();
        var first = layout.Area(100, 24);
        var rest = layout.Area(-1, 30);
        layout.EndHorizontal();
        // The first area is 100 wide at x 0, and a width of -1 fills the rest: 300 less 100 less a
        // gap of 4 gives 196 at x 104. Bottom is the tallest area, 30, plus a gap of 4, which
        // makes 34.
        Assert.Equal((0f, 0f, 100f, 104f, 196f, 34f), (first.x, first.y, first.width, rest.x, rest.width, layout.Bottom));

        layout.BeginHorizontal();
        layout.BeginColumn(120);
        layout.Area(-1, 24);
        var low = layout.Area(-1, 24);
        layout.EndColumn();
        layout.BeginColumn();
        var right = layout.Area(-1, 10);
        layout.EndColumn();
        layout.EndHorizontal();
        // The row starts at y 34, so the second area in the 120-wide column is at 34 + 24 + 4 =
        // 62. The next column starts at 124 and is 176 wide, and Bottom is 62 + 24 + 4 = 94.
        Assert.Equal((0f, 62f, 120f, 124f, 34f, 176f, 94f), (low.x, low.y, low.width, right.x, right.y, right.width, layout.Bottom));

        layout.BeginBox();
        var inside = layout.Area(-1, 20);
        layout.EndBox();
        // The box sets its content in by 10 on each side, which leaves 280 of width, and starts it
        // at y 102. Bottom then ends at 136.
        Assert.Equal((10f, 102f, 280f, 136f), (inside.x, inside.y, inside.width, layout.Bottom));
    }

    [Fact]
    public void AClickIsTakenOnce()
    {
        Assert.True(Frame(EventType.MouseDown, 10, 10).Button("first"));
        var other = new EvrivikLayout();
        other.Begin(new Rect(0, 0, 300, 600), 1);
        Assert.False(other.Button("second"));
        // The first button takes the MouseDown and marks the event Used, so the second layout's
        // button sees no click.
        Assert.Equal(EventType.Used, Event.current.type);
    }

    [Fact]
    public void ToggleFlipsAndToolbarSelects()
    {
        var labels = new[] { "a", "b", "c" };
        var layout = Frame(EventType.MouseDown, 10, 10);
        Assert.True(layout.Toggle(false, "on"));
        Assert.Equal(0, layout.Toolbar(0, labels));
        layout = Frame(EventType.MouseDown, 250, 40);
        Assert.False(layout.Toggle(false, "on"));
        // A click at (10, 10) flips the toggle in the first row, and the toolbar keeps 0. A click
        // at (250, 40) misses the toggle, and it falls in the last third of the 300 width, so the
        // toolbar selects 2.
        Assert.Equal(2, layout.Toolbar(0, labels));
    }

    [Fact]
    public void SliderFollowsItsDragUntilRelease()
    {
        Assert.Equal(2.5f, Frame(EventType.MouseDown, 75, 10).Slider(0, 0, 10));
        Assert.Equal(5f, Frame(EventType.MouseDrag, 150, 200).Slider(2.5f, 0, 10));
        Frame(EventType.MouseUp, 150, 200).Slider(5, 0, 10);
        // A press at x 75 of 300 gives 2.5 of 0 to 10. The drag to x 150 keeps moving the slider
        // even at y 200, which is off it. After MouseUp, a drag no longer moves it.
        Assert.Equal(5f, Frame(EventType.MouseDrag, 300, 10).Slider(5, 0, 10));
    }

    [Fact]
    public void TextFieldTypesWhileFocused()
    {
        string text = Frame(EventType.MouseDown, 10, 10).TextField(null, 3);
        Assert.True(EvrivikLayout.IsTyping);
        foreach (char c in "abcd") text = Frame(EventType.KeyDown, character: c).TextField(text, 3);
        Assert.Equal("abc", text);
        text = Frame(EventType.KeyDown, key: KeyCode.Backspace).TextField(text, 3);
        Frame(EventType.KeyDown, key: KeyCode.Return).TextField(text, 3);
        Assert.False(EvrivikLayout.IsTyping);
        // The click gives focus, and the limit of 3 drops the 'd'. Backspace removes the 'c', and
        // Return ends focus, so the 'x' typed after it is ignored.
        Assert.Equal("ab", Frame(EventType.KeyDown, character: 'x').TextField(text, 3));
    }

    [Fact]
    public void ScrollIsClampedByThePreviousContentHeight()
    {
        float Scrolled()
        {
            var layout = Frame(EventType.ScrollWheel, 10, 10);
            layout.BeginScroll(200, "clamp");
            var content = layout.Area(-1, 496);
            layout.EndScroll();
            return content.y;
        }
        Assert.Equal(0f, Scrolled());
        // The first frame has no earlier content height, so nothing scrolls. On the second frame
        // the scroll is held at 300, the previous content of 496 plus a gap of 4 less the 200
        // view.
        Assert.Equal(-300f, Scrolled());
    }

    [Fact]
    public void AreaClickGivesTheLocalPointAndButton()
    {
        var layout = Frame(EventType.MouseDown, 30, 15, button: 1);
        layout.Space();
        Assert.True(layout.AreaClick(layout.Area(100, 50), out var local, out int button));
        // After Space the area starts 8 lower, so a click at (30, 15) is (30, 7) inside it, and
        // button 1 is passed through.
        Assert.Equal((30f, 7f, 1), (local.x, local.y, button));
    }
}
