using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Job 23: a video ad asked for; none available is reported to the player.</summary>
public class AdsTests
{
	[Fact]
	public void AskingForAVideoAdWithNoneAvailableTellsThePlayer()
	{
		GameRun.Start();
		List<string> log = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += onLog;
		bool shown;
		try
		{
			shown = Singleton.AdsManager.TryToShowVideoAd();
		}
		finally
		{
			Application.logMessageReceived -= onLog;
		}
		Assert.False(Singleton.AdsManager.IsVideoAdAvailable());
		Assert.False(shown);
		Assert.Contains(log, line => line.Contains(Singleton.TextManager.GetText("VIDEOADNOTAVAILABLE")));
	}
}
