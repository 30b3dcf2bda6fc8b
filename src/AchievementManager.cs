/*
 * Reports game progress to an Android social service and pushes rank achievements and leaderboard
 * scores to it. The constructor creates the provider, hooks its callbacks, and waits for the scene
 * manager's first START phase before it signs in. A successful sign-in re-sends every rank
 * achievement up to the player's current rank. Achievement and leaderboard writes are dropped with
 * a false result while the user is not authenticated.
 */
using UnityEngine;
using Valvatix.SocialEngine;

public class AchievementManager
{
	/// <summary>
	/// The Android provider maps each RANK_n member to an ID. COUNT has no mapping there, so it
	/// falls into that provider's default branch.
	/// </summary>
	public enum EAchievementType
	{
		RANK_2,
		RANK_3,
		RANK_4,
		RANK_5,
		RANK_6,
		RANK_7,
		RANK_8,
		RANK_9,
		RANK_10,
		RANK_11,
		RANK_12,
		RANK_13,
		RANK_14,
		RANK_15,
		RANK_16,
		RANK_17,
		RANK_18,
		RANK_19,
		RANK_20,
		RANK_21,
		COUNT
	};
	
	public enum ELeaderboardType
	{
		TOP_PLAYER,
		TOP_CREATOR,
		BELOVED_CREATOR,
		MOST_FOLLOWED
	};
	
	class LeaderboardsLocalCache
	{	
		public int Plays;
		public int LikesByOthers;
		public int PlaysByOthers;
		public int FollowsByOthers;
	}
	
	public delegate void OnUserSignInEvent(bool result);
	/// <summary>
	/// Starts as an empty delegate so OnSignInResult can call it with no subscribers without a null
	/// check.
	/// </summary>
	public OnUserSignInEvent onUserSignIn = delegate{};
	
	private SocialBase		Provider{get; set;}
	
	public AchievementManager()
	{
		Provider = new Valvatix.SocialEngine.Social_Android();
		Provider.RegisterCallbacks();
		Provider.onSignInResult += OnSignInResult;
		
		Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
	}
	
	/// <summary>
	/// Undoes the constructor's provider and scene subscriptions when the object is collected.
	/// </summary>
	~AchievementManager()
	{
		Provider.UnregisterCallbacks();
		Singleton.ScenesManager.OnLevelStaticManagers -= OnLevelStaticManagers;
	}
	
	private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.START)
		{
			SignIn();
			// The handler removes itself, so only the first START phase starts a sign-in. Later
			// sign-ins need an explicit SignIn call.
			Singleton.ScenesManager.OnLevelStaticManagers -= OnLevelStaticManagers;
		}
	}
	
	/// <summary>
	/// Passes the sign-in result on; once signed in, the rank achievements reached so far are sent
	/// again.
	/// </summary>
	private void OnSignInResult(bool result)
	{
		onUserSignIn(result);
		if (result)
		{
			RestorePreviousLevelAchievements(Singleton.DataViewer.EconomyData.GetPlayerRankByTrophies(Singleton.DataManager.ProfileManager.JSONData.trophies));
		}
	}
	
	public void SignIn()
	{
		Provider.SignIn();
	}  
	
	public void SignOut()
	{
		Provider.SignOut();
	}
	
	public bool IsServiceAuthenticated()
	{
		return Provider.IsUserAuthenticated();
	}
	
	/// <summary>
	/// Returns false only when the user is not authenticated. It returns true both when the
	/// achievement is already complete and nothing is sent, and when the progress is sent.
	/// </summary>
	public bool SetAchievementProgress(EAchievementType achievementType, float progress)
	{
		if (!IsServiceAuthenticated())
			return false;

		if (Provider.IsAchievementComplete(achievementType))
			return true;
		
		Provider.SetAchievementProgressInternal(achievementType, progress);
		return true;
	}
	
	public void ShowAchievementUI()
	{
		Provider.ShowAchievementUI();
	}
	
	public void ResetAchievements()
	{
		Provider.ResetAchievements();
	}
	
	private void RestorePreviousLevelAchievements(int level)
	{
		// Ranks start at 2 because RANK_2 is the first achievement, so a level below 2 sends
		// nothing. For example, level 5 checks ranks 2, 3, 4 and 5 and unlocks the ones that are
		// not complete.
		for(int i = 2; i <= level; ++i)
		{
			EAchievementType achievmentType = Singleton.DataViewer.Achievements.GetAchievmentType(i);
			if (!Provider.IsAchievementComplete(achievmentType))
			{
				SetAchievementProgress(achievmentType, 1.0f);
			}
		}
	}
	
	public bool SetLeaderboardsScore (ELeaderboardType leaderboardType, int score)
	{
		if (!IsServiceAuthenticated())
			return false;
		
		Provider.SetLeaderboardScoreInternal(leaderboardType, score);
		return true;
	}
	
	public void ShowLeaderboardsUI()
	{
		Provider.ShowLeaderboardUI();
	}
}
