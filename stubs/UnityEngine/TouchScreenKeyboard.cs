// Stand-in for the Unity engine: UnityEngine.TouchScreenKeyboard. No keyboard is shown: Open gives a
// plain holder of the text; tests type into the open keyboard and close it with the static
// TypeText / Submit / Cancel below.
using System;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, Social, Search
	}

	public class TouchScreenKeyboard
	{
		public static bool hideInput;
		public static bool isSupported { get { return true; } }

		// The keyboard opened last (null before any); the test calls act on it.
		public static TouchScreenKeyboard lastOpened { get; private set; }

		public string text;
		public bool active;
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public TouchScreenKeyboardType type { get; private set; }
		public bool secure { get; private set; }
		public string textPlaceholder { get; private set; }

		TouchScreenKeyboard(string text, TouchScreenKeyboardType type, bool secure, string placeholder)
		{
			this.text = text ?? string.Empty;
			this.type = type;
			this.secure = secure;
			textPlaceholder = placeholder ?? string.Empty;
			active = true;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			lastOpened = new TouchScreenKeyboard(text, keyboardType, secure, textPlaceholder);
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
			k.done = true;
		}

		// The user cancelled: the keyboard closes and reports wasCanceled.
		public static void Cancel()
		{
			TouchScreenKeyboard k = Current();
			k.active = false;
			k.done = true;
			k.wasCanceled = true;
		}

		static TouchScreenKeyboard Current()
		{
			if (lastOpened == null || !lastOpened.active) throw new InvalidOperationException("No touch screen keyboard is open");
			return lastOpened;
		}
	}
}
