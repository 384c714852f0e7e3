// Stand-in for Unity (UnityEngine): the members the mods call, IMGUI drawing recorded instead of
// rendered, and Player, a frame loop in place of Unity's player loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new(0, 0);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    public static float Clamp01(float value) => Clamp(value, 0, 1);
}

public static class Time
{
    private static readonly Stopwatch Clock = Stopwatch.StartNew();
    public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
}

/// Only French is told apart; every other language reads as Unknown.
public enum SystemLanguage { French, Unknown }

public static class Application
{
    public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.Unknown;
}

public static class PlayerPrefs
{
    /// Nothing is held in prefs here: the game stand-in keeps what it saves itself.
    public static void Save() { }
}

public class MonoBehaviour
{
    public MonoBehaviour(IntPtr pointer) { }
}

public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, ScrollWheel, Repaint, Used }

public enum KeyCode { None, Backspace, Return, KeypadEnter, Escape }

public class Event
{
    public static Event current { get; set; }
    public EventType type;
    public Vector2 mousePosition, delta;
    public int button;
    public KeyCode keyCode;
    public char character;
    public void Use() => type = EventType.Used;
}

public class GUIStyle
{
    public string name;
    public bool richText;
}

/// One Box or Label call, on screen: the style's name ("box" or "label" without a style).
public record Drawn(string style, Rect rect, string text)
{
    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"{style} {rect.x},{rect.y} {rect.width}x{rect.height} {text}");
}

public static class GUI
{
    public static bool enabled = true;
    internal static readonly List<Drawn> Drawn = new();
    private static readonly Stack<Rect> Groups = new();
    private static float _x, _y;

    public static void Box(Rect position, string text, GUIStyle style = null) => Draw(position, text, style?.name ?? "box");
    public static void Label(Rect position, string text, GUIStyle style = null) => Draw(position, text, style?.name ?? "label");

    private static void Draw(Rect r, string text, string style) => Drawn.Add(new(style, new Rect(r.x + _x, r.y + _y, r.width, r.height), text));

    /// Moves drawing and the mouse into the group's coordinates, as Unity's clip does.
    public static void BeginGroup(Rect position) => Shift(position, 1);
    public static void EndGroup() => Shift(Groups.Pop(), -1);

    private static void Shift(Rect group, int sign)
    {
        if (sign > 0) Groups.Push(group);
        _x += sign * group.x;
        _y += sign * group.y;
        if (Event.current != null) Event.current.mousePosition = new(Event.current.mousePosition.x - sign * group.x, Event.current.mousePosition.y - sign * group.y);
    }
}

/// Stand-in for Unity's player loop: each Run is one frame, whose input is one line: "press KEY",
/// "click X Y", "click X Y right", "scroll X Y DY" or "frame".
public static class Player
{
    public static readonly List<MonoBehaviour> Components = new();

    /// Calls every component's Update, then OnGUI with the input event and with Repaint, and returns
    /// what the Repaint pass drew.
    public static List<Drawn> Run(string input)
    {
        var words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Keyboard.current.Release();
        Mouse.current.Release();
        Event e = null;
        switch (words.Length > 0 ? words[0] : "")
        {
            case "press":
                var key = Enum.Parse<Key>(words[1], true);
                Keyboard.current[key].wasPressedThisFrame = true;
                Enum.TryParse(key.ToString(), out KeyCode code);
                e = new Event { type = EventType.KeyDown, keyCode = code, character = words[1].Length == 1 ? char.ToLowerInvariant(words[1][0]) : '\0' };
                break;
            case "click":
                bool right = words.Length > 3 && words[3] == "right";
                (right ? Mouse.current.rightButton : Mouse.current.leftButton).wasPressedThisFrame = true;
                e = new Event { type = EventType.MouseDown, mousePosition = Point(words), button = right ? 1 : 0 };
                break;
            case "scroll":
                e = new Event { type = EventType.ScrollWheel, mousePosition = Point(words), delta = new(0, float.Parse(words[3], CultureInfo.InvariantCulture)) };
                break;
        }
        Call("Update");
        if (e != null)
        {
            Event.current = e;
            Call("OnGUI");
        }
        GUI.Drawn.Clear();
        Event.current = new Event { type = EventType.Repaint };
        Call("OnGUI");
        return new(GUI.Drawn);
    }

    private static Vector2 Point(string[] words) => new(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));

    private static void Call(string method)
    {
        foreach (var component in Components.ToArray())
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }
}
