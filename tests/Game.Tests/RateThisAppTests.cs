using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 24: the player is asked for a review at the rule's moment and the answer is kept.</summary>
public class RateThisAppTests
{
	[Fact]
	public void AsksOnTheCastleAfterEnoughSessionsAndRemembersTheAnswer()
	{
		GameRun.Start();
		PopupManager popups = ActivityTests.AddPopupManager();
		List<string> log = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += onLog;
		try
		{
			// The stored state of four sessions, the last one counted five hours ago.
			PlayerPrefs.DeleteKey("rateThisAppAnswered");
			PlayerPrefs.SetInt("rateThisAppSessionCount", 4);
			PlayerPrefs.SetString("rateThisAppLastSessionTime", DateTime.UtcNow.AddHours(-5).Ticks.ToString());
			ActivityTests.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			Assert.False(Asked(popups), "asked before the fifth session");

			// Coming back counts the fifth session; coming back again within four hours does not.
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			Assert.Equal(5, PlayerPrefs.GetInt("rateThisAppSessionCount"));
			ActivityTests.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			Assert.True(Asked(popups), "not asked on the castle after five sessions");

			ActivityTests.MessageListeners(popups.MessagePopup).Single(d => d.Method.Name == "OnAskForReviewAnswer").DynamicInvoke(true);
			Assert.Contains("Application.OpenURL: market://details?id=", string.Join("\n", log));
			ActivityTests.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			Assert.False(Asked(popups), "asked again after the player answered");
		}
		finally
		{
			Application.logMessageReceived -= onLog;
			ActivityTests.RemovePopupManager(popups);
		}
	}

	static bool Asked(PopupManager popups)
	{
		return ActivityTests.MessageListeners(popups.MessagePopup).Any(d => d.Method.Name == "OnAskForReviewAnswer");
	}
}
