using UnityEngine;
using System;


namespace Valvatix.SocialEngine
{
	public class Social_Printer : SocialBase
	{
		/// <summary>
		/// Shows the achievement UI.
		/// </summary>
		public override void ShowAchievementUI()
		{
			LogInternal("Provider : ShowAchievementUI");
		}
		
		public override void ResetAchievements()
		{
			LogInternal("Provider : ResetAchievements");
		}
		
		/// <summary>
		/// Overrides the cache lookup so every achievement appears incomplete and each progress
		/// call gets logged.
		/// </summary>
		public override bool IsAchievementComplete(AchievementManager.EAchievementType achievementType)
		{
			return false;
		}
		
		/// <summary>
		/// Sets the achievement progress.
		/// </summary>
		/// <param name='achievementType'>
		/// Achievement type.
		/// </param>
		/// <param name='progress'>
		/// Progress.
		/// </param>
		public override void SetAchievementProgressInternal(AchievementManager.EAchievementType achievementType, float progress)
		{
			LogInternal("Provider : SetAchievementProgressInternal [" + achievementType + "]  progress : " + progress);
		}
		
		public override void SetLeaderboardScoreInternal(AchievementManager.ELeaderboardType leaderboardType, int score)
		{
			LogInternal("Provider : SetLeaderboardScoreInternal [" + leaderboardType + "]  with score :" + score); 
		}
		
		public override void ShowLeaderboardUI()
		{
			LogInternal("Provider : ShowLeaderboardUI"); 
		}
		
		public override void Initialize()
		{
			LogInternal("SocialManager : Initialize");
		}
		
		/// <summary>
		/// Always true, so SetAchievementProgress and SetLeaderboardsScore never return false with
		/// this provider.
		/// </summary>
		public override bool IsUserAuthenticated()
		{
			return true;
		}
		
		private void LogInternal(string log)
		{
			DebugUtils.LogWarning(log);
		}
	}
}
