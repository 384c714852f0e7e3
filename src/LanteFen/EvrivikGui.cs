using UnityEngine;

namespace LanteFen;

/// <summary>
/// What the layouts share: the row height, the styles, hit-testing, and how buttons, checks,
/// fields and sections are drawn.
/// </summary>
internal static class EvrivikGui
{
    /// <summary>Draws sections and fields in the mods' own look instead of plain boxes.</summary>
    public static bool Themed = true;

    /// <summary>Height of a one-line control.</summary>
    public const float Row = 24f;

    public static readonly GUIStyle Label = Style("label");
    public static readonly GUIStyle ScrollThumb = Style("thumb");
    private static readonly GUIStyle Button = Style("button");
    private static readonly GUIStyle ButtonOn = Style("button on");
    private static readonly GUIStyle Field = Style("field");
    private static readonly GUIStyle FieldOn = Style("field on");
    private static readonly GUIStyle Section = Style("section");

    /// <summary>The owner that took the last click, and where.</summary>
    public static int LastClickOwner = -1;
    public static Vector2 LastClickPoint;

    private static GUIStyle Style(string name)
    {
        // Rich text, so the mods' size, bold and colour tags show as such.
        return new GUIStyle { name = name, richText = true };
    }

    /// <summary>Twenty a line plus four, so one line is one Row.</summary>
    public static float TextHeight(string text)
    {
        return text.Split('\n').Length * 20 + 4;
    }

    public static bool Contains(Rect rect, Vector2 point)
    {
        return point.x >= rect.x && point.x < rect.x + rect.width && point.y >= rect.y && point.y < rect.y + rect.height;
    }

    public static void NoteClick(int owner, Vector2 point)
    {
        LastClickOwner = owner;
        LastClickPoint = point;
    }

    public static void Use(Event e)
    {
        e.Use();
    }

    public static void DrawButton(Rect rect, string text, bool active)
    {
        GUI.Box(rect, text, active ? ButtonOn : Button);
    }

    public static void DrawCheck(Rect rect, string text, bool value)
    {
        // A 16-pixel square, centred on the row, with the text beside it.
        GUI.Box(new Rect(rect.x, rect.y + (rect.height - 16) / 2, 16, 16), value ? "x" : "", Field);
        GUI.Label(new Rect(rect.x + 22, rect.y, rect.width - 22, rect.height), text, Label);
    }

    public static void DrawField(Rect rect, bool focused)
    {
        GUI.Box(rect, "", focused ? FieldOn : Field);
    }

    public static void DrawSection(Rect rect)
    {
        GUI.Box(rect, "", Section);
    }
}
