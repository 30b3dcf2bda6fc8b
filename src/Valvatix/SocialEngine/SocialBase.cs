/*
 * Base social provider whose virtual members do nothing or report not signed in. Subclasses
 * override them for a platform. Achievements and leaderboards are found by matching an ID, from
 * GetAchivementUID or GetLeaderboardUID, against the cached arrays. Sign-in outcomes reach
 * listeners only through ServiceAuthenticated.
 */
using UnityEngine;

namespace Valvatix.SocialEngine
{
	public class SocialBase
	{
		public delegate void OnSignInResult(bool result);
		/// <summary>
		/// Starts as an empty delegate so raising it with no listeners does not throw.
		/// </summary>
		public event OnSignInResult onSignInResult = delegate{};
		protected UnityEngine.SocialPlatforms.IAchievement[] 	_achievementsInProgress;
		protected UnityEngine.SocialPlatforms.ILeaderboard[] 	_allLeaderboards;		
		
		#region ACHIEVEMENTS
		public virtual void ShowAchievementUI()
		{
		}
		
		public virtual void ResetAchievements()
		{
		}

		public virtual void SetAchievementProgressInternal(AchievementManager.EAchievementType achievmentType,float progress)
		{
			// 0.0f ... 1.0f
		}
		
		/// <summary>
		/// Reports false when the cache is empty, when no entry has the matching ID, or when that
		/// entry is not completed.
		/// </summary>
		public virtual bool IsAchievementComplete(AchievementManager.EAchievementType achievmentType)
		{
			UnityEngine.SocialPlatforms.IAchievement achievment = GetAchievement(achievmentType);
			if(achievment != null)
			{
				return achievment.completed;
			}
			return false;
		}
		
		/// <summary>
		/// Linear search by ID. It returns null when _achievementsInProgress was never set or holds
		/// no match.
		/// </summary>
		protected UnityEngine.SocialPlatforms.IAchievement GetAchievement(AchievementManager.EAchievementType achievmentType)
		{
			if(_achievementsInProgress == null)
			{
				return null;
			}
			
			string achivementUID = GetAchivementUID(achievmentType);
			
			foreach(UnityEngine.SocialPlatforms.IAchievement achievement in _achievementsInProgress)
			{
				if(achievement.id == achivementUID)
				{
					return achievement;
				}
			}
			return null;
		}	
		
		/// <summary>
		/// The default ID is the enum member's name, for example "RANK_2". Subclasses replace it
		/// with platform IDs.
		/// </summary>
		public virtual string GetAchivementUID(AchievementManager.EAchievementType type)
		{
			return type.ToString();
		}
		#endregion ACHIEVEMENTS
		
		#region LEADERBOARDS
		public virtual void SetLeaderboardScoreInternal(AchievementManager.ELeaderboardType leaderboardType, int score)
		{
		}
		
		public virtual void ShowLeaderboardUI()
		{
		}
		
		/// <summary>
		/// Same lookup as GetAchievement, over _allLeaderboards.
		/// </summary>
		protected UnityEngine.SocialPlatforms.ILeaderboard GetLeaderboard(AchievementManager.ELeaderboardType leaderboardType)
		{
			if(_allLeaderboards == null)
			{
				return null;
			}
			
			string leaderboardUID = GetLeaderboardUID(leaderboardType);
			foreach(UnityEngine.SocialPlatforms.ILeaderboard leaderboard in _allLeaderboards)
			{
				if(leaderboard.id == leaderboardUID)
				{
					return leaderboard;
				}
			}
			return null;
		}		
		
		protected virtual string GetLeaderboardUID (AchievementManager.ELeaderboardType type)
		{
			return type.ToString();
		}
		#endregion LEADERBOARDS
		
		public virtual void Initialize()
		{
			
		}
		
		public virtual void SignIn()
		{
			
		}
		public virtual void SignOut()
		{
			
		}
	
		public virtual void RegisterCallbacks()
		{
		}
		
		public virtual void UnregisterCallbacks()
		{
			
		}
		
		public virtual bool IsUserAuthenticated()
		{
			return false;
			
		}
		
		/// <summary>
		/// A C# event can only be raised inside its declaring class, so subclasses report sign-in
		/// through this method.
		/// </summary>
		protected void ServiceAuthenticated(bool result)
		{
			onSignInResult(result);
		}
	}
}
