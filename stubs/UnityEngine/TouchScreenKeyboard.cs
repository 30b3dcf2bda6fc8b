// Stand-in for the Unity engine: UnityEngine.TouchScreenKeyboard. No keyboard is shown: Open gives a
// plain holder of the text; tests type into the open keyboard and close it with the static
// TypeText / Submit / Cancel below.
using System;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0, EmailAddress = 7
	}

	public class TouchScreenKeyboard
	{
		public static bool hideInput;

		// The keyboard opened last (null before any); the test calls act on it.
		public static TouchScreenKeyboard lastOpened { get; private set; }

		public string text;
		public bool active;
		public bool wasCanceled { get; private set; }

		TouchScreenKeyboard(string text)
		{
			this.text = text ?? string.Empty;
			active = true;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			lastOpened = new TouchScreenKeyboard(text);
			return lastOpened;
		}

		// ---- Test API ----

		// Replaces the open keyboard's text, as if the user had typed it.
		public static void TypeText(string newText)
		{
			TouchScreenKeyboard k = Current();
			k.text = newText ?? string.Empty;
		}

		// The user pressed Done: the keyboard closes with its text.
		public static void Submit()
		{
			TouchScreenKeyboard k = Current();
			k.active = false;
		}

		// The user cancelled: the keyboard closes and reports wasCanceled.
		public static void Cancel()
		{
			TouchScreenKeyboard k = Current();
			k.active = false;
			k.wasCanceled = true;
		}

		static TouchScreenKeyboard Current()
		{
			if (lastOpened == null || !lastOpened.active) throw new InvalidOperationException("No touch screen keyboard is open");
			return lastOpened;
		}
	}
}
