/*
 * Signs in through the achievement manager and expects PlayGameServices to log an authenticate
 * call and the sign-in event to report false. While signed out, the progress and score setters
 * return false, and neither they nor the two UI calls add anything to the call log. A
 * Social_Android provider used directly then logs exactly one unlock and one score submission
 * under platform id names.
 */
using System.Linq;
using Prime31;
using Valvatix.SocialEngine;
using Xunit;

public class AchievementTests
{
	[Fact]
	public void NotSignedInIsReportedAndTheProviderReportsProgressUnderThePlatformIds()
	{
		GameRun.Start();
		int calls = PlayGameServices.StandInCalls.Count;
		bool? signedIn = null;
		AchievementManager.OnUserSignInEvent heard = result => signedIn = result;
		Singleton.AchievementManager.onUserSignIn += heard;
		Singleton.AchievementManager.SignIn();
		Singleton.AchievementManager.onUserSignIn -= heard;
		Assert.Contains(PlayGameServices.StandInCalls.Skip(calls), c => c.Method == "authenticate");
		// Assert.False on a bool? fails on null, so the event must have fired during SignIn.
		Assert.False(signedIn);

		calls = PlayGameServices.StandInCalls.Count;
		Assert.False(Singleton.AchievementManager.SetAchievementProgress(AchievementManager.EAchievementType.RANK_2, 1.0f));
		Assert.False(Singleton.AchievementManager.SetLeaderboardsScore(AchievementManager.ELeaderboardType.TOP_PLAYER, 10));
		Singleton.AchievementManager.ShowAchievementUI();
		Singleton.AchievementManager.ShowLeaderboardsUI();
		Assert.Equal(calls, PlayGameServices.StandInCalls.Count);

		// The provider reports progress under the platform's ids.
		SocialBase provider = new Social_Android();
		provider.SetAchievementProgressInternal(AchievementManager.EAchievementType.RANK_5, 0.5f);
		provider.SetLeaderboardScoreInternal(AchievementManager.ELeaderboardType.MOST_FOLLOWED, 42);
		Assert.Equal(new[] { "unlockAchievement(ACHIEVEMENT_ID_RANK_5, True)", "submitScore(LEADERBOARD_ID_MOST_FOLLOWED, 42, )" },
			PlayGameServices.StandInCalls.Skip(calls).Select(c => c.ToString()));
	}
}
