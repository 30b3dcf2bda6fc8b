using UnityEngine;

/// <summary>
/// Hands mails and text messages to the device's own apps.
/// </summary>
public class ExternalUtillsManager
{
	public ExternalUtills Implementation { get; private set; }

	public void Initialize()
	{
		Implementation = new ExternalUtills();
	}

	/// <summary>
	/// Opens the phone's composers through their link schemes, "sms:" and "mailto:", with the text
	/// already filled in; the player sends it from there.
	/// </summary>
	public class ExternalUtills
	{
		public bool isSMSAvailable()
		{
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}

		public void showSMSComposer(string message)
		{
			Application.OpenURL("sms:?body=" + Escape(message));
		}

		public void showMailComposer(DataManager.EmailDescription email)
		{
			Application.OpenURL("mailto:" + email.recipient + "?subject=" + Escape(email.subject) + "&body=" + Escape(email.body));
		}

		/// <summary>
		/// EscapeURL writes spaces as '+', which the composers would show, so they become %20.
		/// </summary>
		private static string Escape(string text)
		{
			return WWW.EscapeURL(text ?? string.Empty).Replace("+", "%20");
		}
	}
}
