// Stand-in for the Unity engine: UnityEngine.GUI (immediate-mode GUI), GUIStyle, GUIStyleState and
// GUISkin. Nothing is drawn; calls keep their settings and return what a frame without input gives.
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
		public TextAnchor alignment = TextAnchor.UpperLeft;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
		}
	}

	public sealed class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text, GUIStyle style) { }

		// The window is not drawn, so it stays where it is.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static void DragWindow(Rect position) { }
	}
}
