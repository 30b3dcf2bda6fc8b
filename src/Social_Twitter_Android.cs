using UnityEngine;

/// <summary>
/// Twitter on Android. It never signs in, so there are no sign-in or post events to listen to.
/// </summary>
public class Social_Twitter_Android : Social_Twitter_Interface
{
	public void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("Twitter: not signed in");
	}

	public void RegisterEvents()
	{
	}

	public void UnregisterEvents()
	{
	}
}
