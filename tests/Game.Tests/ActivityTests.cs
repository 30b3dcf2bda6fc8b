using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>300 s of real time without a tap logs the player out.</summary>
public class ActivityTests
{
	/// <summary>
	/// On the host's own popups: a tap postpones the logout; 300 s without one shows "Are you
	/// there?", and its OK signs in anew and comes back to the castle.
	/// </summary>
	[Fact]
	public void IdlePlayerIsLoggedOutAfter300RealSecondsAndSignsInAgain()
	{
		GameRun.Start();
		Assert.True(Scenes.Leave());
		MessagePopup message = Singleton.GuiManager.Popups.MessagePopup;
		try
		{
			Tap();
			// Real time follows the frame deltas; game time is stopped to show it is real time that counts.
			Time.timeScale = 0f;
			RealSeconds(250);
			Tap();
			RealSeconds(250);
			Assert.False(message.IsShowOrShowInProgress(), "logged out although a tap came 250 s ago");
			RealSeconds(60);
			Assert.True(message.IsShowOrShowInProgress(), "not logged out after 310 s without a tap");
		}
		finally
		{
			Time.timeScale = 1f;
		}
		Assert.Equal(new[] { "Are you there?", Singleton.TextManager.GetText("INACTIVITY_LOGOUT") }, new[] { message.titleLabel.realText, message.messageLabel.realText });

		int mark = GameRun.Mark();
		Assert.True(GameRun.RunUntil(message.IsShow, 60));
		message.myButtons.First(b => b.name == "buttonOK").GetComponent<GUIWidgetInput>().OnClick();
		Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAIN), "no castle after the new sign-in");
		Assert.True(GameRun.Reached(mark, "/v4/init "), "no new sign-in");
	}

	/// <summary>The listeners waiting for the answer to the message popup.</summary>
	public static Delegate[] MessageListeners(MessagePopup message)
	{
		return ((Delegate)typeof(MessagePopup).GetField("OnYesNoChoosen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(message)).GetInvocationList();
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
