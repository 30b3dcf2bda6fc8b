using System.Collections.Generic;
using Xunit;

/// <summary>Job 23: a video ad asked for; none available is reported to the player.</summary>
public class AdsTests
{
	[Fact]
	public void AskingForAVideoAdWithNoneAvailableTellsThePlayer()
	{
		GameRun.Start();
		bool shown = true;
		List<string> log = GameRun.Logged(() => shown = Singleton.AdsManager.TryToShowVideoAd());
		Assert.False(shown);
		Assert.Contains(log, line => line.Contains(Singleton.TextManager.GetText("VIDEOADNOTAVAILABLE")));
	}
}
