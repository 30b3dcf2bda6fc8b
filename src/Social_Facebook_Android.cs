using System;
using UnityEngine;

/// <summary>
/// Facebook on Android. No Facebook session is ever opened here, so the player is never signed in
/// and every request is answered as not sent.
/// </summary>
public class Social_Facebook_Android : Social_Facebook_Interface
{
	public void Initialize()
	{
		Debug.Log("Facebook: not signed in");
	}

	public void SendAppRequest(InviteMessageContentSetEnum templateId, Action<bool> onFinished)
	{
		Debug.Log("Facebook: app request " + templateId + " not sent, not signed in");
		if (onFinished != null)
		{
			onFinished(false);
		}
	}
}
