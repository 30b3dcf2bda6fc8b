/*
 * Connects the social layer to Google Play Games through the Prime31 plugin. Enum values become
 * fixed ID strings before each call. Sign-in is asynchronous: authenticate starts it, and the
 * GPGManager success or failure event later calls ServiceAuthenticated. That raises
 * onSignInResult, which AchievementManager listens to. RegisterCallbacks must run before sign-in
 * so that result is not missed. UnregisterCallbacks undoes the same six subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valvatix.SocialEngine
{
	public class Social_Android : SocialBase
	{
		public override void ShowAchievementUI()
		{
			// Does nothing when the user is not signed in.
			if(IsUserAuthenticated())
			{
				Prime31.PlayGameServices.showAchievements();
			}
		}
		
		/// <summary>
		/// The progress argument is not used; every call requests a full unlock of the mapped
		/// achievement.
		/// </summary>
		public override void SetAchievementProgressInternal(AchievementManager.EAchievementType achievementType, float progress)
		{
			string achivmentId = GetAchivementUID(achievementType);
			Prime31.PlayGameServices.unlockAchievement(achivmentId, true);
		}
		
		public override string GetAchivementUID(AchievementManager.EAchievementType type)
		{
			// Each RANK_n maps to its own ID. Any other value, such as COUNT, logs an error and
			// falls back to the enum name, which matches no Play Games ID.
			switch(type)
			{
			case AchievementManager.EAchievementType.RANK_2:
				return "ACHIEVEMENT_ID_RANK_2";
			case AchievementManager.EAchievementType.RANK_3:
				return "ACHIEVEMENT_ID_RANK_3";			
			case AchievementManager.EAchievementType.RANK_4:
				return "ACHIEVEMENT_ID_RANK_4";	
			case AchievementManager.EAchievementType.RANK_5:
				return "ACHIEVEMENT_ID_RANK_5";	
			case AchievementManager.EAchievementType.RANK_6:
				return "ACHIEVEMENT_ID_RANK_6";	
			case AchievementManager.EAchievementType.RANK_7:
				return "ACHIEVEMENT_ID_RANK_7";
			case AchievementManager.EAchievementType.RANK_8:
				return "ACHIEVEMENT_ID_RANK_8";	
			case AchievementManager.EAchievementType.RANK_9:
				return "ACHIEVEMENT_ID_RANK_9";	
			case AchievementManager.EAchievementType.RANK_10:
				return "ACHIEVEMENT_ID_RANK_10";	
			case AchievementManager.EAchievementType.RANK_11:
				return "ACHIEVEMENT_ID_RANK_11";	
			case AchievementManager.EAchievementType.RANK_12:
				return "ACHIEVEMENT_ID_RANK_12";
			case AchievementManager.EAchievementType.RANK_13:
				return "ACHIEVEMENT_ID_RANK_13";	
			case AchievementManager.EAchievementType.RANK_14:
				return "ACHIEVEMENT_ID_RANK_14";	
			case AchievementManager.EAchievementType.RANK_15:
				return "ACHIEVEMENT_ID_RANK_15";	
			case AchievementManager.EAchievementType.RANK_16:
				return "ACHIEVEMENT_ID_RANK_16";	
			case AchievementManager.EAchievementType.RANK_17:
				return "ACHIEVEMENT_ID_RANK_17";
			case AchievementManager.EAchievementType.RANK_18:
				return "ACHIEVEMENT_ID_RANK_18";	
			case AchievementManager.EAchievementType.RANK_19:
				return "ACHIEVEMENT_ID_RANK_19";	
			case AchievementManager.EAchievementType.RANK_20:
				return "ACHIEVEMENT_ID_RANK_20";	
			case AchievementManager.EAchievementType.RANK_21:
				return "ACHIEVEMENT_ID_RANK_21";	
			default:
				DebugUtils.LogError("SocialManager : NotImplemented iOS Achievement : " + type);
				return type.ToString();
			}
		}
		
		/// <summary>
		/// Subscribed in RegisterCallbacks; the unlock results are received but not acted on.
		/// </summary>
		void unlockAchievementFailedEvent( string achievementId, string error )
		{
		}
		
		void unlockAchievementSucceededEvent( string achievementId, bool newlyUnlocked )
		{
		}
		
		public override void ShowLeaderboardUI()
		{
			if(IsUserAuthenticated())
			{
				Prime31.PlayGameServices.showLeaderboards();
			}
		}
		
		/// <summary>
		/// Scores go through unchanged, with an empty third argument.
		/// </summary>
		public override void SetLeaderboardScoreInternal(AchievementManager.ELeaderboardType leaderboardType, int score)
		{
			string leaderboardUID = GetLeaderboardUID(leaderboardType);
			Prime31.PlayGameServices.submitScore(leaderboardUID,score,string.Empty);
		}
		
		protected override string GetLeaderboardUID (AchievementManager.ELeaderboardType type)
		{
			// The four leaderboard types each map to an ID. An unmapped value logs an error and
			// uses the enum name.
			switch(type)
			{
			case AchievementManager.ELeaderboardType.TOP_PLAYER:
				return "LEADERBOARD_ID_TOP_PLAYER";
				
			case AchievementManager.ELeaderboardType.TOP_CREATOR:
				return "LEADERBOARD_ID_TOP_CREATOR";
				
			case AchievementManager.ELeaderboardType.BELOVED_CREATOR:
				return "LEADERBOARD_ID_BELOVED_CREATOR";
				
			case AchievementManager.ELeaderboardType.MOST_FOLLOWED:
				return "LEADERBOARD_ID_MOST_FOLLOWED";
				
			default:
				DebugUtils.LogError("SocialManager : NotImplemented Leaderboard : " + type);
				return  type.ToString();
			}
		}
		
		/// <summary>
		/// Like the unlock handlers, these score results are received but ignored.
		/// </summary>
		void submitScoreFailedEvent( string leaderboardId, string error )
		{
		}
		
		void submitScoreSucceededEvent( string leaderboardId, Dictionary<string,object> scoreReport )
		{
		}
		
		public override void Initialize()
		{
			// DO NOTHING HERE 
		}
		
		/////// SIGN IN  SIGN OUT
		public override void SignIn()
		{
			// No call is made when the user is already signed in, so no authentication event
			// follows and onSignInResult is not raised in that case.
			if(!IsUserAuthenticated())
			{
				Prime31.PlayGameServices.setToastSettings(Prime31.GPGToastPlacement.BOTTOM_CENTER);
				Prime31.PlayGameServices.authenticate();
			}
		}
		public override void SignOut()
		{
			if(IsUserAuthenticated())
			{
				Prime31.PlayGameServices.signOut();
				// Sign-out has no plugin event hooked here, so the false result is raised
				// directly.
				ServiceAuthenticated(false);			
			}
		}
		
		public override bool IsUserAuthenticated()
		{
			return Prime31.PlayGameServices.isSignedIn();
		}
		
		/////// Callbacks
		public override void RegisterCallbacks()
		{
			// Each subscription must be matched in UnregisterCallbacks. Removal works because
			// method-group delegates for the same instance method compare equal.
			Prime31.GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
			Prime31.GPGManager.authenticationFailedEvent += authenticationFailedEvent;
			Prime31.GPGManager.unlockAchievementFailedEvent += unlockAchievementFailedEvent;
			Prime31.GPGManager.unlockAchievementSucceededEvent += unlockAchievementSucceededEvent;
			Prime31.GPGManager.submitScoreFailedEvent += submitScoreFailedEvent;
			Prime31.GPGManager.submitScoreSucceededEvent += submitScoreSucceededEvent;
		}
		
		public override void UnregisterCallbacks()
		{
			Prime31.GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
			Prime31.GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
			Prime31.GPGManager.unlockAchievementFailedEvent -= unlockAchievementFailedEvent;
			Prime31.GPGManager.unlockAchievementSucceededEvent -= unlockAchievementSucceededEvent;
			Prime31.GPGManager.submitScoreFailedEvent -= submitScoreFailedEvent;
			Prime31.GPGManager.submitScoreSucceededEvent -= submitScoreSucceededEvent;
		}

		/// <summary>
		/// The plugin's parameter is ignored; only success or failure is passed on.
		/// </summary>
		private void authenticationSucceededEvent (string param)
		{
			ServiceAuthenticated(true);
		}

		private void authenticationFailedEvent (string error)
		{
			ServiceAuthenticated(false);
		}
	}
}
