using UnityEngine;

/// <summary>
/// Twitter on Android. It keeps the app's consumer keys but never signs in, so there are no
/// sign-in or post events to listen to.
/// </summary>
public class Social_Twitter_Android : Social_Twitter_Interface
{
	private string _consumerKey = string.Empty;
	private string _consumerSecret = string.Empty;
	private bool _bEventsRegistered = false;

	public void init(string consumerKey, string consumerSecret)
	{
		_consumerKey = consumerKey;
		_consumerSecret = consumerSecret;
		Debug.Log("Twitter: not signed in");
	}

	public void RegisterEvents()
	{
		_bEventsRegistered = true;
	}

	public void UnregisterEvents()
	{
		_bEventsRegistered = false;
	}
}
