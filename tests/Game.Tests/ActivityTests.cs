using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Job 25: 300 s of real time without a tap logs the player out.</summary>
public class ActivityTests
{
	[Fact]
	public void IdlePlayerIsLoggedOutAfter300RealSecondsAndATapPostponesIt()
	{
		GameRun.Start();
		PopupManager popups = UiKit.KeptPopups();
		MessagePopup message = popups.MessagePopup;
		try
		{
			Tap();
			// Real time follows the frame deltas; game time is stopped to show it is real time that counts.
			Time.timeScale = 0f;
			RealSeconds(250);
			Tap();
			RealSeconds(250);
			Assert.False(LoggedOut(message), "logged out although a tap came 250 s ago");
			RealSeconds(60);
			Assert.True(LoggedOut(message), "not logged out after 310 s without a tap");
		}
		finally
		{
			Time.timeScale = 1f;
			UiKit.RemovePopups(popups);
		}
	}

	/// <summary>The listeners waiting for the answer to the message popup.</summary>
	public static Delegate[] MessageListeners(MessagePopup message)
	{
		return ((Delegate)typeof(MessagePopup).GetField("OnYesNoChoosen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(message)).GetInvocationList();
	}

	static bool LoggedOut(MessagePopup message)
	{
		return MessageListeners(message).Any(d => d.Method.Name == "ResetApplication");
	}

	static void RealSeconds(int seconds)
	{
		for (int i = 0; i < seconds / 10; i++)
			EngineLoop.Frame(10f);
	}

	static void Tap()
	{
		Input.SetMouseButton(0, true);
		GameRun.Frames(1);
		Input.SetMouseButton(0, false);
		GameRun.Frames(1);
	}
}
