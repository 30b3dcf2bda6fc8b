/*
 * Holds the player's current PlayerJSONProfile and exposes it through a read-only Viewer and a
 * mutating Writer, which both point at that same object. Assigning JSONData re-points both
 * helpers, so every install path, including InstallProfile and the debug coroutine, goes through
 * that setter. Installing raises OnProfileDataRefresh. Pushing first raises
 * OnCollectProfileJSONDataToSave so subscribers copy their state into the profile, then writes it
 * to a local file or sends it to the server. Login completion, hooked by Initialize, marks the
 * profile as logged in, and no push happens before that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public partial class DataManager
{
	public class ProfileDataManager
	{
		public delegate void OnApplicationUpdateHandler(float previousVersion);

		public delegate void OnProfileDataRefreshHandler(PlayerJSONProfile profileData);

		public delegate void OnProfileJSONDataToSaveHandler(PlayerJSONProfile profileData);

		/// <summary>
		/// Carries the castle parts of a pulled profile with the pull outcome and whether the pull
		/// served a battle or a scout; CallOnCastleDataSyncPullEvent raises it.
		/// </summary>
		public delegate void OnCastleDataSyncPullHandler(List<PlayerJSONProfile.CastleData.RoomData> roomsData,
			PlayerJSONProfile.CastleData.RoomListLayout layoutData, List<PlayerJSONProfile.CastleData.StorageResorcesData> resourcesData, ProfileDataPullResult result, ProfileDataPullUsage usage);

		/// <summary>
		/// Outcome code handed to OnCastleDataSyncPull subscribers; this class only forwards it and
		/// never inspects it.
		/// </summary>
		public enum ProfileDataPullResult
		{
			SYNC_PULL_CANCELED_ALREADY_IN_PROGRESS,
			SYNC_PULL_CANCELED_PROFILE_NOT_INITIALIZED,
			SYNC_PULL_CANCELED_ALREADY_SYNCED,
			SYNC_PULL_CANCELED_NOT_SIGN_IN,
			SYNC_PULL_CANCELED_NOTHING_ON_SERWER,
			SYNC_PULL_CANCELED_PROFILE_IS_INCOMPATIBLE,
			SYNC_PULL_ERROR_DESERIALIZE_PROFILE,
			SYNC_PULL_ERROR_DESERIALIZE_VERSION,
			SYNC_PULL_ERROR_RESPONSE,
			SYNC_PULL_ERROR_PROFILE_HACKED,
			SYNC_PULL_SUCCESSFUL
		}

		public enum ProfileDataPullUsage
		{
			BATTLE,
			SCOUT
		}

		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check even when
		/// nobody has subscribed.
		/// </summary>
		public event OnApplicationUpdateHandler OnApplicationUpdate = delegate { };
		public event OnProfileDataRefreshHandler OnProfileDataRefresh = delegate { };
		public event OnCastleDataSyncPullHandler OnCastleDataSyncPull = delegate { };
		public event OnProfileJSONDataToSaveHandler OnCollectProfileJSONDataToSave = delegate { };

        /// <summary>
        /// Both helpers start with no profile; any Viewer or Writer call made before JSONData is
        /// assigned dereferences a null profile.
        /// </summary>
        private ProfileDataViewer _profileDataViewer = new ProfileDataViewer(null);
        private ProfileDataWriter _profileDataWriter = new ProfileDataWriter(null);
        public const float PROFILE_DATA_VERSION = 2.37f;
        private PlayerJSONProfile _profileJSONData;

		public class ProfileDataViewer
		{
			/// <summary>
			/// A shared reference, not a copy: reads reflect Writer changes at once, as long as
			/// both were refreshed with the same profile.
			/// </summary>
			private PlayerJSONProfile _profileRawJSONData;

			public ProfileDataViewer(PlayerJSONProfile profileRawJSONData)
			{
				RefreshReferencesJSON(profileRawJSONData);
			}

			public void RefreshReferencesJSON(PlayerJSONProfile profileRawJSONData)
			{
				_profileRawJSONData = profileRawJSONData;
			}

			private string TranslateDecorUIDToTextureName(string profileDecorUID)
			{
				string textureName = string.Empty;
				if (profileDecorUID.Length >= 6 && profileDecorUID.StartsWith("deco"))
				{
					int decorNumber = -1;
					string decorSuffix = profileDecorUID.Substring(4, profileDecorUID.Length - 4);
					if (int.TryParse(decorSuffix, out decorNumber))
					{
						textureName = "profileDecor_" + decorSuffix;
					}
				}
				return textureName;
			}

			public int GetHardBonus()
			{
				return _profileRawJSONData.currency.hardBonus;
			}

			public int GetHard()
			{
				return _profileRawJSONData.currency.hard;
			}

			public int GetHardSpent()
			{
				return _profileRawJSONData.currency.hardSpent;
			}

			public List<PlayerJSONProfile.CastleData.RoomData> GetMyCastle()
			{
				return _profileRawJSONData.castle.roomsList;
			}

			public int GetYourTrophies()
			{
				return _profileRawJSONData.trophies;
			}

			public int GetExplorerRoomLevel()
			{
				// Takes the first room whose roomType string equals the EXPLORER enum name; a
				// castle without such a room yields level 0 rather than an error.
				PlayerJSONProfile.CastleData.RoomData roomData = _profileRawJSONData.castle.roomsList.Find((PlayerJSONProfile.CastleData.RoomData x) => x.roomType == CastleDataManager.CastleData.RoomType.EXPLORER.ToString());
				if (roomData == null)
				{
					return 0;
				}
				return roomData.roomLevel;
			}

			public string GetPlayerName()
			{
				return _profileRawJSONData.username;
			}

			public string GetPlayerID()
			{
				return _profileRawJSONData.userId;
			}

			public DateTime GetLastNotificationVisible()
			{
				// The stored value is a tick count, the same value SetLastNotificationVisible
				// writes, so it round-trips exactly.
				return new DateTime(_profileRawJSONData.last_notification_visible);
			}

			public bool IsCloudUncovered(int cloudID)
			{
				return _profileRawJSONData.cloud.Contains(cloudID);
			}

			/// <summary>
			/// Entries are matched by the enum member's name, so saved data under a renamed member
			/// would no longer be found. A missing entry logs a warning and reads as 0.
			/// </summary>
			public int GetStoryCounterValue(StoryManager.StoryEvent evt)
			{
				PlayerJSONProfile.CastleData.StoryProgressData storyProgressData = _profileRawJSONData.castle.storyProgressList.Find((PlayerJSONProfile.CastleData.StoryProgressData x) => x.eventId == evt.ToString());
				if (storyProgressData == null)
				{
					UnityEngine.Debug.LogWarning("No such story event finded: " + evt.ToString());
					return 0;
				}
				return storyProgressData.eventCounter;
			}

			/// <summary>
			/// Same lookup as GetStoryCounterValue; an unknown event logs a warning and reads as
			/// not occurred.
			/// </summary>
			public bool HasStoryEventOccured(StoryManager.StoryEvent evt)
			{
				PlayerJSONProfile.CastleData.StoryProgressData storyProgressData = _profileRawJSONData.castle.storyProgressList.Find((PlayerJSONProfile.CastleData.StoryProgressData x) => x.eventId == evt.ToString());
				if (storyProgressData == null)
				{
					UnityEngine.Debug.LogWarning("No such story event finded: " + evt.ToString());
					return false;
				}
				return storyProgressData.occured;
			}

			/// <summary>
			/// Only the value 1 counts as finished; 0 or any other state means the tutorial is in
			/// progress.
			/// </summary>
			public bool IsTutorialInProgress()
			{
				if (_profileRawJSONData.currentTutorialState != 1L)
				{
					return true;
				}
				return false;
			}

			public DateTime GetLastLootCartCollectedTimestamp()
			{
				// Stored as a Nix timestamp and converted through Usefull.Time; the Writer's
				// setters convert the other way.
				return Usefull.Time.GetUTCTimeFromNixTimestamp(_profileRawJSONData.lootCart.lastLootCartCollectedTimestamp);
			}

			public DateTime GetLastLootCartSeenTimestamp()
			{
				return Usefull.Time.GetUTCTimeFromNixTimestamp(_profileRawJSONData.lootCart.lastLootCartSeenTimestamp);
			}

			public long GetLastLootCartSeenNixTimestamp()
			{
				return _profileRawJSONData.lootCart.lastLootCartSeenTimestamp;
			}

			/// <summary>
			/// Positive when the cart was last seen in the past, e.g. seen at 10:00 with the
			/// TimeMachine at 12:30 gives 2h30m.
			/// </summary>
			public TimeSpan TimeBetweenNowAndLastLootCartSeen()
			{
				return Singleton.TimeMachine.GetRealUtcTime() - GetLastLootCartSeenTimestamp();
			}

			public bool IsAnyEnemyCastleDefeated()
			{
				foreach (PlayerJSONProfile.MapSlot mapSlot in _profileRawJSONData.map)
				{
					if (mapSlot.defeated)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Counts every slot flagged defeated; DefeatEnemy reads this count before setting its
			/// own flag, to detect the first victory.
			/// </summary>
			public int GetNumberOfDefeatedCastles()
			{
				int defeatedCount = 0;
				foreach (PlayerJSONProfile.MapSlot mapSlot in _profileRawJSONData.map)
				{
					if (mapSlot.defeated)
					{
						defeatedCount++;
					}
				}
				return defeatedCount;
			}

			/// <summary>
			/// Creates an empty resource list if the profile has none, so this read can change the
			/// profile; resource types with no entry read as 0.
			/// </summary>
			public int GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType type)
			{
				if (_profileRawJSONData.lootCart.lootCartResourcesList == null)
				{
					_profileRawJSONData.lootCart.lootCartResourcesList = new List<PlayerJSONProfile.CastleData.StorageResorcesData>();
				}
				PlayerJSONProfile.CastleData.StorageResorcesData storageResorcesData = _profileRawJSONData.lootCart.lootCartResourcesList.Find((PlayerJSONProfile.CastleData.StorageResorcesData x) => x.resourceType == type.ToString());
				if (storageResorcesData != null)
				{
					return storageResorcesData.quantity;
				}
				return 0;
			}

			public bool IsLootCartShowed()
			{
				return _profileRawJSONData.lootCart.lootCartShowed;
			}

			/// <summary>
			/// Compares user.userId and returns the first matching slot's locationId, or -1 when no
			/// slot belongs to that user.
			/// </summary>
			public int GetMapLocationIdByUserId(string userId)
			{
				for (int i = 0; i < _profileRawJSONData.map.Count; i++)
				{
					if (_profileRawJSONData.map[i].user.userId == userId)
					{
						return _profileRawJSONData.map[i].locationId;
					}
				}
				return -1;
			}

			public int GetVideoAdsWatched()
			{
				return _profileRawJSONData.ads.adsCounter;
			}

			public enum ETutorialPhase
			{
				BEGIN,
				PLAY_STARTED,
				PLAY_COMPLETED,
				CREATE_STARTED,
				CREATE_COMPLETED,
				GALAXY_VIEWED,
				WAIT_FOR_USER_CHOOSE,
				END,
				__PHASE_COUNT
			}
		}

		public class ProfileDataWriter
		{
			private PlayerJSONProfile _profileRawJSONData;

			/// <summary>
			/// Private viewer over the same profile, rebuilt on every refresh so DefeatEnemy's
			/// count reads current data.
			/// </summary>
			private ProfileDataViewer _profileRawDataViewer;

			public ProfileDataWriter(PlayerJSONProfile profileRawJSONData)
			{
				RefreshReferencesJSON(profileRawJSONData);
			}

			public void RefreshReferencesJSON(PlayerJSONProfile profileRawJSONData)
			{
				_profileRawDataViewer = new ProfileDataViewer(profileRawJSONData);
				_profileRawJSONData = profileRawJSONData;
			}

			/// <summary>
			/// Positive deltas add money; negative ones subtract it and add the absolute value to
			/// hardSpent. For example, hard 100 with ChangeMoney(-30) leaves hard 70 and raises
			/// hardSpent by 30. No lower bound is applied to hard.
			/// </summary>
			public void ChangeMoney(int hard)
			{
				_profileRawJSONData.currency.hard += hard;
				if (hard < 0)
				{
					_profileRawJSONData.currency.hardSpent -= hard;
				}
			}

			public void IncrementBonusCurrencyHard(int hard)
			{
				_profileRawJSONData.currency.hardBonus += hard;
			}

			public void IncrementBonusCurrency(PriceBonusData bonuseData)
			{
				// Bonus rubies are spendable like bought ones and also counted apart.
				if (bonuseData.ResourceTypeOfValue == PriceBonusData.ResourceType.RUBY)
				{
					ChangeMoney(bonuseData.Value);
					IncrementBonusCurrencyHard(bonuseData.Value);
				}
			}

			/// <summary>
			/// Purchased rubies raise the balance only, unlike IncrementBonusCurrency, which also
			/// counts them as bonus; other resource types are ignored.
			/// </summary>
			public void IncrementInAppCurrency(PriceBonusData bonuseData)
			{
				if (bonuseData.ResourceTypeOfValue == PriceBonusData.ResourceType.RUBY)
				{
					ChangeMoney(bonuseData.Value);
				}
			}

			/// <summary>
			/// Updates only the first entry whose projectileId matches; an unknown id changes
			/// nothing and adds no entry.
			/// </summary>
			public void SetProjectileUpgradeLevel(string projectileId, int level)
			{
				for (int i = 0; i < _profileRawJSONData.castle.ammoLevelsList.Count; i++)
				{
					if (_profileRawJSONData.castle.ammoLevelsList[i].projectileId == projectileId)
					{
						_profileRawJSONData.castle.ammoLevelsList[i].projectileLevel = level;
						break;
					}
				}
			}

			/// <summary>
			/// Clamped at zero: with 10 trophies, a delta of -25 leaves 0 instead of -15.
			/// </summary>
			public void ChangeYourTrophies(int delta)
			{
				if (delta + _profileRawJSONData.trophies >= 0)
				{
					_profileRawJSONData.trophies += delta;
				}
				else
				{
					_profileRawJSONData.trophies = 0;
				}
			}

			/// <summary>
			/// Keeps cloud IDs unique, so uncovering the same cloud twice has no extra effect.
			/// </summary>
			public void UncoverCloud(int cloudID)
			{
				if (!_profileRawJSONData.cloud.Contains(cloudID))
				{
					_profileRawJSONData.cloud.Add(cloudID);
				}
			}

			/// <summary>
			/// Matches on user._id, not on userId as GetMapLocationIdByUserId does. The loot cart
			/// clock starts at the first victory: the defeated count is read before this slot is
			/// flagged, so only a count of 0 stamps the seen time. An unknown id does nothing.
			/// </summary>
			public void DefeatEnemy(string enemyID)
			{
				PlayerJSONProfile.MapSlot mapSlot = _profileRawJSONData.map.Find((PlayerJSONProfile.MapSlot x) => x.user._id == enemyID);
				if (mapSlot != null)
				{
					if (_profileRawDataViewer.GetNumberOfDefeatedCastles() == 0)
					{
						SetLastLootCartSeenTimestamp(Singleton.TimeMachine.GetRealUtcTime());
					}
					mapSlot.defeated = true;
				}
			}

			/// <summary>
			/// Zeroes the rubies of the slot with that location id; an unknown id is ignored.
			/// </summary>
			public void CollectRewardFromSlot(int iSlotID)
			{
				PlayerJSONProfile.MapSlot mapSlot = _profileRawJSONData.map.Find((PlayerJSONProfile.MapSlot x) => x.locationId == iSlotID);
				if (mapSlot != null)
				{
					mapSlot.rubies = 0;
				}
			}

			public void SetDisplayNameData(string username)
			{
				_profileRawJSONData.username = username;
			}

			/// <summary>
			/// Sends the tick value to the server first, then stores it locally; both callbacks are
			/// null, so the request's result is not observed here.
			/// </summary>
			public void SetLastNotificationVisible(DateTime timestamp)
			{
				Usefull.Request.PostLastNotificationVisible(timestamp.Ticks, null, null);
				_profileRawJSONData.last_notification_visible = timestamp.Ticks;
			}

			/// <summary>
			/// Posts the event to the server and increments the counter only when the event already
			/// has an entry; unknown events are skipped silently, unlike the Viewer's warning.
			/// </summary>
			public void IncreaseStoryCounterValue(StoryManager.StoryEvent evt)
			{
				PlayerJSONProfile.CastleData.StoryProgressData storyProgressData = _profileRawJSONData.castle.storyProgressList.Find((PlayerJSONProfile.CastleData.StoryProgressData x) => x.eventId == evt.ToString());
				if (storyProgressData != null)
				{
					Usefull.Request.PostStoryProgress(evt.ToString(), null, null);
					storyProgressData.eventCounter++;
				}
			}

			public void MarkStoryEventAsOccured(StoryManager.StoryEvent evt)
			{
				PlayerJSONProfile.CastleData.StoryProgressData storyProgressData = _profileRawJSONData.castle.storyProgressList.Find((PlayerJSONProfile.CastleData.StoryProgressData x) => x.eventId == evt.ToString());
				if (storyProgressData != null)
				{
					storyProgressData.occured = true;
				}
			}

			/// <summary>
			/// Converted to a Nix timestamp via Usefull.Time so that GetLastLootCartSeenTimestamp
			/// can restore it.
			/// </summary>
			public void SetLastLootCartSeenTimestamp(DateTime dateTime)
			{
				_profileRawJSONData.lootCart.lastLootCartSeenTimestamp = Usefull.Time.GetNixTimestampFromUTCTime(dateTime);
			}

			public void SetLastLootCartCollectedTimestamp(DateTime dateTime)
			{
				_profileRawJSONData.lootCart.lastLootCartCollectedTimestamp = Usefull.Time.GetNixTimestampFromUTCTime(dateTime);
			}

			/// <summary>
			/// Upsert keyed by the resource type's name: an existing entry is overwritten,
			/// otherwise a new one is appended, and the list is created first if missing.
			/// </summary>
			public void SetResourcesLeftInLootCart(ResourceManager.ResourceType type, int quantity)
			{
				if (_profileRawJSONData.lootCart.lootCartResourcesList == null)
				{
					_profileRawJSONData.lootCart.lootCartResourcesList = new List<PlayerJSONProfile.CastleData.StorageResorcesData>();
				}
				PlayerJSONProfile.CastleData.StorageResorcesData storageResorcesData = _profileRawJSONData.lootCart.lootCartResourcesList.Find((PlayerJSONProfile.CastleData.StorageResorcesData x) => x.resourceType == type.ToString());
				if (storageResorcesData != null)
				{
					storageResorcesData.quantity = quantity;
					return;
				}
				storageResorcesData = new PlayerJSONProfile.CastleData.StorageResorcesData();
				storageResorcesData.resourceType = type.ToString();
				storageResorcesData.quantity = quantity;
				_profileRawJSONData.lootCart.lootCartResourcesList.Add(storageResorcesData);
			}

			public void SetLootCartShowed(bool value)
			{
				_profileRawJSONData.lootCart.lootCartShowed = value;
			}
		}

		public ProfileDataViewer Viewer
		{
			get
			{
				return _profileDataViewer;
			}
		}

		public ProfileDataWriter Writer
		{
			get
			{
				return _profileDataWriter;
			}
		}

		public PlayerJSONProfile JSONData
		{
			get
			{
				return _profileJSONData;
			}
			// Viewer and Writer keep their own references, so they are re-pointed here; setting
			// the field alone would leave them reading and writing the old profile.
			set
			{
				_profileJSONData = value;
				_profileDataViewer.RefreshReferencesJSON(_profileJSONData);
				_profileDataWriter.RefreshReferencesJSON(_profileJSONData);
			}
		}

		public ProfileDataManager()
		{
		}

		/// <summary>
		/// Calls are left out of builds without the DEBUG_PROFILE symbol; when called, it hooks
		/// level setup so the toolbar handler is registered when a level reaches its BEGIN phase.
		/// </summary>
		[Conditional("DEBUG_PROFILE")]
		public void InitProfileDataDebug()
		{
			Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
		}

		private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
		{
			if (phase == ScenesManager.LevelStatePhase.BEGIN)
			{
                Singleton.SiEventManager.RegisterEventHandler<DebugToolbar.Events.EventPlusMinus>(DebugToolbarPlusMinus);
			}
		}

		private void DebugToolbarPlusMinus(DebugToolbar.Events.EventPlusMinus eventPlusMinus)
		{
			if (eventPlusMinus != DebugToolbar.Events.EventPlusMinus.PLUS && eventPlusMinus == DebugToolbar.Events.EventPlusMinus.MINUS)
			{
			}
		}

		/// <summary>
		/// Debug path that installs a pulled profile and pushes it back. Outside battle it shows
		/// the sync curtain, waits one second, installs, hides the curtain and loads the main
		/// scene, and the handler subscribed first pushes once that scene finishes loading. In
		/// battle there is no curtain or scene change, so the push waits for a later main-scene
		/// load.
		/// </summary>
		public IEnumerator DebugUpdateLocalProfileAndPushCoroutine(PlayerJSONProfile pulledProfileData)
		{
			Singleton.ScenesManager.OnSceneLoad += OnSceneLoadAfterUpdateLocal;
			bool bShowCurtain = Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_BATTLE;
			if (bShowCurtain)
			{
				Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_PROFILE_SYNC);
				yield return new WaitForSeconds(1f);
			}
			InstallProfile(pulledProfileData);
			if (bShowCurtain)
			{
				Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.CURTAIN_PROFILE_SYNC);
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			}
		}

		/// <summary>
		/// Reacts only at the END phase of the main scene, pushes, then unsubscribes so each
		/// coroutine call leads to one push.
		/// </summary>
		private void OnSceneLoadAfterUpdateLocal(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
		{
			if (scene == ScenesManager.ESceneType.SCENE_MAIN && phase == ScenesManager.LevelStatePhase.END)
			{
				Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
				Singleton.ScenesManager.OnSceneLoad -= OnSceneLoadAfterUpdateLocal;
			}
		}

		/// <summary>
		/// Must run before login completes; otherwise InitProfileDataOnUserLogin never runs and
		/// IsLogIn keeps blocking every push.
		/// </summary>
		public void Initialize()
		{
			Singleton.ServerManager.OnUserLoginComplete += Singleton.DataManager.ProfileManager.InitProfileDataOnUserLogin;
		}

		/// <summary>
		/// Requires JSONData to be set. Fills _id and userId from the stored credentials only when
		/// the profile has no _id yet, so an existing identity is kept.
		/// </summary>
		private void InitProfileDataOnUserLogin()
		{
			JSONData.IsLogIn = true;
			if (string.IsNullOrEmpty(JSONData._id))
			{
				JSONData._id = Singleton.DataManager.Credentials.Id;
				JSONData.userId = Singleton.DataManager.Credentials.Name;
			}
		}

		/// <summary>
		/// Ignores null and the profile already installed (same reference); otherwise it replaces
		/// the profile and notifies OnProfileDataRefresh subscribers.
		/// </summary>
		public void InstallProfile(PlayerJSONProfile profileToInstall, bool isExternalProfileData = false)
		{
			if (profileToInstall == null || profileToInstall == JSONData)
			{
				return;
			}
			ReplaceProfileData(profileToInstall, isExternalProfileData);
			OnProfileDataRefresh(JSONData);
		}

		/// <summary>
		/// A local replacement inherits the current login flag, so reinstalling does not log the
		/// player out; an external profile keeps its own IsLogIn.
		/// </summary>
		private void ReplaceProfileData(PlayerJSONProfile newProfileData, bool isExternalProfileData)
		{
			if (!isExternalProfileData && JSONData != null)
			{
				newProfileData.IsLogIn = JSONData.IsLogIn;
			}
			JSONData = newProfileData;
		}

		public void CallOnCastleDataSyncPullEvent(List<PlayerJSONProfile.CastleData.RoomData> roomsData,
			PlayerJSONProfile.CastleData.RoomListLayout layoutData, List<PlayerJSONProfile.CastleData.StorageResorcesData> resourcesData, ProfileDataPullResult result, ProfileDataPullUsage usage)
		{
			OnCastleDataSyncPull(roomsData, layoutData, resourcesData, result, usage);
		}

		public void PushImmediatelyProfileData()
		{
			SyncPushProfileDataStart();
		}

		/// <summary>
		/// With pushInPlay false, the push is skipped while a battle scene runs at a non-zero time
		/// scale. Subscribers fill JSONData through the collect event first. The profile is then
		/// written as indented JSON to offlineProfile.json when working offline, and sent as
		/// compact JSON when debugUpdateProfile is set; both, one or neither may happen.
		/// </summary>
		public void SyncPushProfileDataStart(bool pushInPlay = true)
		{
			if (!pushInPlay && Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE && Singleton.TimeMachine.timeScale != 0f)
			{
				return;
			}
			// A profile not yet marked as logged in is never saved or sent.
			if (!JSONData.IsLogIn)
			{
				return;
			}
			OnCollectProfileJSONDataToSave(JSONData);
			if (ServerManager.workOffline_Profile)
			{
				File.WriteAllText(UnityEngine.Application.persistentDataPath + "/offlineProfile.json", UnityEngine.JsonUtility.ToJson(JSONData, true));
			}
			if (Singleton.ServerManager.debugUpdateProfile)
			{
				Usefull.Request.PutUserUpdate(UnityEngine.JsonUtility.ToJson(JSONData), null, null);
			}
		}
	}
}
