// Stand-in for the Unity engine: UnityEngine.GUI (immediate-mode GUI), GUIStyle, GUIStyleState and
// GUISkin. Nothing is drawn; calls keep their settings and return what a frame without input gives.
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool wordWrap;
		public string name = string.Empty;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			name = other.name;
		}
	}

	public sealed class GUISkin
	{
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public Font font;
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }

		// The window is not drawn, so it stays where it is.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static void DragWindow(Rect position) { }
		public static void DragWindow() { }
	}
}
