// Stands in for the game engine (UnityEngine 5.x API): immediate-mode GUI (GUI, GUISkin,
// GUIStyle, Event). Nothing is drawn; GUI.Button reports the host's click (Engine.GuiClick), and
// GUI.labels keeps the texts that GUI.Label drew in the last frame for the host's show.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum EventType { MouseDown = 0, Repaint = 7, Layout = 8, Used = 12, mouseDown = 0 }

public class Event
{
	public EventType type = EventType.Layout;
	public Vector2 mousePosition;
	public static Event current { get; set; } = new Event();
	public void Use() { type = EventType.Used; }
}

[Serializable]
public class GUIStyleState
{
	public Texture2D background;
	public Color textColor = Color.black;
}

[Serializable]
public class GUIStyle
{
	public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
	public Font font;
	public int fontSize;
	public static GUIStyle none => new GUIStyle();
}

public sealed class GUISkin : Object
{
	public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textArea = new GUIStyle();
}

public static class GUI
{
	static GUISkin skinNow, skinDefault;
	static Vector2? click;
	public static int depth;
	public static readonly List<string> labels = new List<string>();
	public static GUISkin skin { get => skinNow ?? (skinNow = skinDefault ?? (skinDefault = new GUISkin { name = "Default" })); set => skinNow = value; }
	internal static void Reset() { skinNow = null; depth = 0; click = null; labels.Clear(); }
	// During OnGUI, Event.current is a MouseDown at the click point when the host clicked.
	internal static void BeginFrame()
	{
		click = Engine.guiClick;
		labels.Clear();
		Vector3 m = Engine.mousePosition;
		Event.current = click.HasValue
			? new Event { type = EventType.MouseDown, mousePosition = click.Value }
			: new Event { type = EventType.Repaint, mousePosition = new Vector2(m.x, Screen.height - m.y) };
	}
	internal static void EndFrame() { click = null; Event.current = new Event(); }
	// The first button (in drawing order) whose rect holds this frame's click takes it.
	static bool Hit(Rect r)
	{
		if (!click.HasValue || !r.Contains(click.Value)) return false;
		click = null;
		Event.current.Use();
		return true;
	}
	public static bool Button(Rect r, string text) => Hit(r);
	public static bool Button(Rect r, string text, GUIStyle style) => Hit(r);
	public static void Label(Rect r, string text, GUIStyle style) { if (!labels.Contains(text)) labels.Add(text); }
	public static void DrawTexture(Rect r, Texture image) { }
	public static void DrawTextureWithTexCoords(Rect r, Texture image, Rect texCoords) { }
	public static void DrawTextureWithTexCoords(Rect r, Texture image, Rect texCoords, bool alphaBlend) { }
}
