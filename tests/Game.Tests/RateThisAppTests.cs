using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player is asked for a review at the rule's moment and the answer is kept.</summary>
public class RateThisAppTests
{
	[Fact]
	public void AsksOnTheCastleAfterEnoughSessionsAndRemembersTheAnswer()
	{
		GameRun.Start();
		PopupManager popups = Singleton.GuiManager.Popups;
		try
		{
			// The stored state of four sessions, the last one counted five hours ago.
			PlayerPrefs.DeleteKey("rateThisAppAnswered");
			PlayerPrefs.SetInt("rateThisAppSessionCount", 4);
			PlayerPrefs.SetString("rateThisAppLastSessionTime", DateTime.UtcNow.AddHours(-5).Ticks.ToString());
			Assert.True(Scenes.Leave());
			Assert.False(Asked(popups), "asked before the fifth session");

			// Coming back counts the fifth session; coming back again within four hours does not.
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			Assert.Equal(5, PlayerPrefs.GetInt("rateThisAppSessionCount"));
			Assert.True(Scenes.Leave());
			Assert.True(Asked(popups), "not asked on the castle after five sessions");

			Assert.Contains(GameRun.Logged(popups.MessagePopup.myButtons[0].GetComponent<GUIWidgetInput>().OnClick),
				line => line.StartsWith("Application.OpenURL: market://details?id="));
			Assert.True(Scenes.Leave());
			Assert.False(Asked(popups), "asked again after the player answered");
		}
		finally
		{
			UiKit.HidePopups();
		}
	}

	static bool Asked(PopupManager popups)
	{
		return ActivityTests.MessageListeners(popups.MessagePopup).Any(d => d.Method.Name == "OnAskForReviewAnswer");
	}
}
