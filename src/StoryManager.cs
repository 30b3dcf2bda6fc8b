/*
 * Decides when one-time story character popups appear after the tutorial ends, driven by battle
 * results, scene loads, castle construction and ammo research. Initialize subscribes three private
 * handlers to events on Singleton managers, and other code calls the public check methods
 * directly. Progress lives in the profile. BattleEnded raises counters that are read when a scene
 * load reaches its END phase, and each event is marked as occurred through the profile writer so
 * that its condition is not acted on again. A boss victory is carried in two instance fields from
 * BattleEnded to the next map scene load, so the same instance must receive both calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryManager
{
	/// <summary>
	/// The throne room must be at exactly this level when a hearth room finishes construction. The
	/// check uses equality, so a higher throne level at that moment does not qualify.
	/// </summary>
	private static int THRONE_ROOM_LEVEL_UNLOCKING_NEW_PROJECTILES = 3;
	
	/// <summary>
	/// Keys for the per-profile occurred flags and counters, read through ProfileManager.Viewer and
	/// written through ProfileManager.Writer.
	/// </summary>
	public enum StoryEvent				{
		ALL_INITIAL_CLOUDS_BOUGHT = 0,
		FIRST_LOOSE_TO_BOSS = 1,
		NO_PROJECTILES_UPGRADED = 2,
		FIRST_PROJECTILE_UPGRADE = 3,
		NEW_PROJECTILES_UNLOCKED = 4,
		WE_CLAIM_THIS_LAND_BACK = 5,
		OUR_FIRST_DEFENCE_LOG = 6,
	}
	
	
	
	/// <summary>
	/// Set by BattleEnded after a boss win and cleared by the next SCENE_MAP END load, which shows
	/// the win popup.
	/// </summary>
	bool _bShowBossWinEventAfterSceneChange = false;
	/// <summary>
	/// Localization ID for the pending boss win popup, built in BattleEnded from the boss's throne
	/// level and read only while the flag above is true.
	/// </summary>
	string currentBossWinTextLockitID = string.Empty;
	
	public StoryManager()
	{
		
	}
	
	/// <summary>
	/// Must run before the events fire for the handlers to react. Each += adds another handler, so
	/// calling this more than once registers duplicates.
	/// </summary>
	public void Initialize()
	{
		Singleton.ProjectileManager.OnAmmoResearchEvent += ProjectileManager_OnAmmoResearchEvent;
		Singleton.CastleManager.OnCastleRoomEvent += CastleManager_OnCastleRoomEvent;
		Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
	}
	
	/// <summary>
	/// Removes the three subscriptions made in Initialize, and skips this when Singleton is not
	/// valid so the managers are not touched.
	/// </summary>
	protected void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.ProjectileManager.OnAmmoResearchEvent -= ProjectileManager_OnAmmoResearchEvent;
			Singleton.CastleManager.OnCastleRoomEvent -= CastleManager_OnCastleRoomEvent;
			Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
		}
	}
	
	
	/// <summary>
	/// Runs on every scene load but acts only after the tutorial has ended, and only in the END
	/// phase of SCENE_MAIN or SCENE_MAP. The early return covers a profile with no JSON loaded,
	/// since every check below reads it.
	/// </summary>
	void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		//Ignore if user profile not set
		if(Singleton.DataManager.ProfileManager.JSONData == null)
			return;
		
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END)
		{
			if (scene == ScenesManager.ESceneType.SCENE_MAIN && phase == ScenesManager.LevelStatePhase.END)
			{
				//Claim those lands back.
				if (!Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.WE_CLAIM_THIS_LAND_BACK) &&
					Singleton.DataManager.ProfileManager.Viewer.GetStoryCounterValue(StoryManager.StoryEvent.WE_CLAIM_THIS_LAND_BACK) > 4 )
				{
					// Reached once the WE_CLAIM_THIS_LAND_BACK counter passes 4, which is the
					// fifth regular win counted by BattleEnded. Marking the event right after
					// keeps this popup from repeating.
					Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
					                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.GRANDALF_ANDRZEJ, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT8", 0.2f),
					                             false);

					Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.WE_CLAIM_THIS_LAND_BACK);
				
				}

				//Upgrade your projectiles, boy.
				if (!Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.NO_PROJECTILES_UPGRADED) &&
					Singleton.DataManager.ProfileManager.Viewer.GetStoryCounterValue(StoryManager.StoryEvent.NO_PROJECTILES_UPGRADED) > 2 )
				{

					//Check if any projectiles were upgraded. Maybe it was already done earlier.
					List<DataManager.CastleDataManager.CastleData.AmmoLevelsData> ammoList = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList();
					// Reached once the NO_PROJECTILES_UPGRADED counter passes 2, which is the
					// third regular loss. A projectile level above 1 counts as upgraded; an empty
					// ammo list leaves this false, and the hint is shown.
					bool projectilesUpgraded = false;
					foreach (var ammoItem in ammoList)
					{
						if (ammoItem.ProjectileLevel > 1)
						{
							projectilesUpgraded = true;
							break;
						}
					}

					// Both branches mark the event. If an upgrade already happened, the hint is
					// dropped and this check is not reached again.
					if(!projectilesUpgraded)
					{
						Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
							new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.GRANDALF_ANDRZEJ, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT5", 0.2f),
							false);
						
						Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.NO_PROJECTILES_UPGRADED);
					}
					else
					{
						//They were upgraded, ok.
						Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.NO_PROJECTILES_UPGRADED);
					}
				}
			}
			else
			if (scene == ScenesManager.ESceneType.SCENE_MAP && phase == ScenesManager.LevelStatePhase.END)
			{

				//Lost at least one fights against bosses? Ok.
				if (!Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.FIRST_LOOSE_TO_BOSS) &&
					Singleton.DataManager.ProfileManager.Viewer.GetStoryCounterValue(StoryManager.StoryEvent.FIRST_LOOSE_TO_BOSS) > 0 )
				{
					
					// Map scene: any boss loss counted by BattleEnded (counter above 0) triggers
					// this hint once.
					Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
					                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.SHIELDMAIDEN_GRAZYNKA, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT4", 0.2f),
					                             false);
					
					Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.FIRST_LOOSE_TO_BOSS);
					
				}
				
				
				// Consumes the boss win queued by BattleEnded. The flag is cleared before the
				// popup so a later map load does not show it again. No profile flag is set, so
				// this shows after each boss win.
				if (_bShowBossWinEventAfterSceneChange)
				{
					_bShowBossWinEventAfterSceneChange = false;
					
					Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
						                         new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.ZLY_KROL, 
					                                                                                       StoryCharacterTextPopup.CharacterSide.RIGHT, 
					                                                                                       currentBossWinTextLockitID, 
					                                                                                       0.2f),
					                             false);
				}
			}
			
		}
	}
	
	//Something was built in the castle.
	void CastleManager_OnCastleRoomEvent(CastleManager.RoomEventType roomEventState, GameObject roomRef)
	{
		// Acts only after the tutorial, and only for a finished construction of an object carrying
		// HearthRoomEdit. The && order makes sure roomRef is null-checked before GetComponent is
		// called on it.
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END &&
		    roomRef != null &&
		    roomRef.GetComponent<HearthRoomEdit>()!= null && 
		    roomEventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED)
		{
			// The throne room level is read at the moment the hearth room finishes and compared
			// with the constant at the top of the class.
			if (!Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.NEW_PROJECTILES_UNLOCKED) &&
			    Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel() == THRONE_ROOM_LEVEL_UNLOCKING_NEW_PROJECTILES )
			{
				
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
				                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.KOWAL_JUZEK, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT7", 0.2f),
				                             false);
				
				Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.NEW_PROJECTILES_UNLOCKED);
				
			}
		}
		
	}
	
	
	/// <summary>
	/// Shows the blacksmith hint the first time a research event finds any projectile above level
	/// 1. If none is above 1 yet, nothing is marked and the next research event checks again.
	/// </summary>
	void ProjectileManager_OnAmmoResearchEvent()
	{
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END &&
		    !Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.FIRST_PROJECTILE_UPGRADE) )
		{

			//Check if any projectiles were upgraded. Maybe it was already done earlier.
			List<DataManager.CastleDataManager.CastleData.AmmoLevelsData> ammoList = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList();
			bool projectilesUpgraded = false;
			foreach (var ammoItem in ammoList)
			{
				if (ammoItem.ProjectileLevel > 1)
				{
					projectilesUpgraded = true;
					break;
				}
			}
			
			//Its the first upgrade for earch of the projectile, ok.
			if(projectilesUpgraded)
			{
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
				                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.KOWAL_JUZEK, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT6", 0.2f),
				                             false);
				
				Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.FIRST_PROJECTILE_UPGRADE);
			}
		}
	}
	
	
	
	/// <summary>
	/// Every cloud from the radar range down to 1 must be uncovered, and the explorer room must
	/// still be at level 0.
	/// </summary>
	public void InitialCloudsBoughtCheck()
	{
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END &&
		    !Singleton.DataManager.ProfileManager.Viewer.HasStoryEventOccured(StoryManager.StoryEvent.ALL_INITIAL_CLOUDS_BOUGHT))
		{
			bool allCloudsBought = true;

			int cloudsToCheck = Singleton.DataManager.BalconomyManager.Viewer.GetRadarCloudRange(0);
			// Walks indices cloudsToCheck down to 1, so index 0 is not checked; with a range of 3,
			// clouds 3, 2 and 1 are tested. A range of 0 or less skips the loop and leaves
			// allCloudsBought true.
			for (int i = cloudsToCheck; i > 0; i--)
			{
				if (!Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(i))
				{
					allCloudsBought = false;
				}
			}

			if(allCloudsBought && Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel() == 0)
			{
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
				                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.SHIELDMAIDEN_GRAZYNKA, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT1", 0.2f),
				                             false);

				Singleton.DataManager.ProfileManager.Writer.MarkStoryEventAsOccured(StoryManager.StoryEvent.ALL_INITIAL_CLOUDS_BOUGHT);
			}
		}
	}
	
	/// <summary>
	/// No occurred flag is checked or set, so this popup appears on every call once the tutorial
	/// has ended.
	/// </summary>
	public void UncoverBossCloud()
	{
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END)
		{
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
			                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.ZLY_KROL, StoryCharacterTextPopup.CharacterSide.RIGHT, "HINT_BOSS_TEXT1", 0.2f),
			                             false);
		}
	}

	/// <summary>
	/// Like UncoverBossCloud, this repeats on every call after the tutorial.
	/// </summary>
	public void ClickBossHiddenCastle()
	{
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END)
		{
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 
			                             new StoryCharacterTextPopup.StoryCharacterTextPopupParams(StoryCharacterTextPopup.StoryCharacter.SHIELDMAIDEN_GRAZYNKA, StoryCharacterTextPopup.CharacterSide.LEFT, "HINT_TEXT3", 0.2f),
			                             false);
		}
	}
	
	/// <summary>
	/// Records battle outcomes after the tutorial, and any EndStarCount above 0 counts as a win.
	/// Regular battles raise the counters read on SCENE_MAIN, boss losses raise the counter read on
	/// SCENE_MAP, and boss wins queue a popup for the next map load.
	/// </summary>
	public void BattleEnded(BasicEnemyUserData enemyData, int EndStarCount)
	{			
		//Ok, at least one battle was fought.
		
		if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState == (int)TutorialManager.ETutorialState.TUTORIAL_END)
		{
			// Boss detection is a case-sensitive substring test on profileType, so any profile
			// type containing "BOSS" takes this path.
			if(enemyData.profileType.Contains("BOSS"))
			{

				//This was a boss battle
				if(EndStarCount > 0)
				{

					//Won, choose proper ending.
					currentBossWinTextLockitID = "HINT_BOSS_TEXT" + (enemyData.throneLevel + 1);	//+1 because BOSS1 has throneLevel 0
					// Example: throneLevel 2 gives "HINT_BOSS_TEXT3". A second boss win before the
					// next map load overwrites the ID, so only the latest one is shown.
					_bShowBossWinEventAfterSceneChange = true;
					
				}
				else
				{
					//Loose. Increase counter
					Singleton.DataManager.ProfileManager.Writer.IncreaseStoryCounterValue(StoryManager.StoryEvent.FIRST_LOOSE_TO_BOSS);
				}
			}
			else
			{
				//Battle with regular enemies
				if(EndStarCount > 0)
				{
					//Won. Increase counter.
					Singleton.DataManager.ProfileManager.Writer.IncreaseStoryCounterValue(StoryManager.StoryEvent.WE_CLAIM_THIS_LAND_BACK);
				}
				else
				{
					//Loose. Increase counter.
					Singleton.DataManager.ProfileManager.Writer.IncreaseStoryCounterValue(StoryManager.StoryEvent.NO_PROJECTILES_UPGRADED);
				}
			}
		}
	}
}
