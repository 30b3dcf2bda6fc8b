/*
 * Answers game-balance queries by searching the lists in _balconomyRawData's config, balance and
 * economy sections. The queries cover projectile requirements, room definitions and per-level
 * data, throne-based room limits, radar ranges, catapult stat upgrades, gem in-app offers, ad
 * settings, boss locations and loot cart rates. Most lookups match an id or level with List.Find
 * and log a warning naming the balconomy version when nothing matches. CastleDataManager.GetRoomId
 * turns room-type enum values into the string ids those lists are keyed by, and the viewer uses it
 * to single out the builder, throne and explorer rooms. Some viewer methods also read live player
 * state through Singleton.DataManager.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class DataManager
{
	public partial class BalconomyDataManager
	{
		/// <summary>
		/// Handler signature that receives the changed BalconomyData value.
		/// </summary>
		public delegate void OnBalconomyDataChangeHandler(BalconomyData balconomy);
		public partial class BalconomyDataViewer
		{
			/// <summary>
			/// Looks up the projectile by id in config.projectilesDefinitions and returns true when
			/// its armoryLevelRequirement is at or below armoryLevel. For example, a requirement of
			/// 3 passes for armory level 3 and above and fails for level 2.
			/// </summary>
			public bool IsProjectileAvaliableAtThisArmoryLevel( string projectileId, int armoryLevel )
			{
				var projectileDef = _balconomyRawData.config.projectilesDefinitions.Find( x => x.id == projectileId );
				if(projectileDef == null)
				{
					DebugUtils.LogWarning("Projectile definition for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				if( projectileDef.armoryLevelRequirement <= armoryLevel)
					return true;

				return false;
			}

			/// <summary>
			/// Returns the list held in the balance data itself, so any change a caller makes to it
			/// is seen by every later lookup.
			/// </summary>
			public List<ProjectileParam> GetListOfProjectiles()
			{
				return _balconomyRawData.balance.projectileParams;
			}

			/// <summary>
			/// Finds the projectile in balance.projectileParams by id, then takes the level row
			/// whose laboratoryLevel equals labLevel exactly. There is no fallback to the nearest
			/// lower lab level.
			/// </summary>
			public int GetProjectileUpgradeLevelAvaliableAtThisLabLevel( string projectileId, int labLevel )
			{
				var projectileParam = _balconomyRawData.balance.projectileParams.Find( x => x.id == projectileId);
				if(projectileParam == null)
				{
					DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				var projectileLevelParams = projectileParam.projectileLevels.Find( x => x.laboratoryLevel == labLevel);
				if( projectileLevelParams == null )
				{
					DebugUtils.LogWarning("Projectile level" + labLevel + " for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
					// A lab level with no row yields 0 instead of a projectile level.
					return 0;
				}
				
				return projectileLevelParams.level;
			}

			/// <summary>
			/// Works the other way from the lab-level lookup above: it finds the row whose level
			/// equals projectileLevel and returns that row's laboratoryLevel. If several rows share
			/// that level, the first in list order wins.
			/// </summary>
			public int GetLaboratoryRoomLevelNeedeedForProjectileOnLevel(string projectileId, int projectileLevel)
			{
				var projectileParam = _balconomyRawData.balance.projectileParams.Find( x => x.id == projectileId);
				if(projectileParam == null)
				{
					DebugUtils.LogWarning("Projectile param for " + projectileId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				return projectileParam.projectileLevels.Find( x => x.level == projectileLevel).laboratoryLevel;
			}

			/// <summary>
			/// Searches config.roomsDefinitions by id. If nothing matches, it returns null after
			/// the warning, so callers must handle a null definition.
			/// </summary>
			public RoomDefinition GetRoomDefinition(string roomId)
			{
				var room = _balconomyRawData.config.roomsDefinitions.Find( x => x.id == roomId );

				if(room == null)
				{
					DebugUtils.LogWarning("Room definition for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				return room;
			}
			
			/// <summary>
			/// Returns the config list itself, so edits made through it change what every
			/// room-definition lookup sees.
			/// </summary>
			public List<RoomDefinition> GetAllRoomDefinitionList()
			{
				return _balconomyRawData.config.roomsDefinitions;
			}

			/// <summary>
			/// Construction time comes from balance.roomParams, a separate list from
			/// config.roomsDefinitions. The level argument must equal a row's level field exactly.
			/// </summary>
			public int GetRoomLevelConstructionTime(string roomId, int level)
			{
				var roomParam = _balconomyRawData.balance.roomParams.Find( x => x.id == roomId );
				
				if(roomParam == null)
				{
					DebugUtils.LogWarning("Room param for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				var roomLevel = roomParam.roomLevels.Find( x => x.level == level );

				if(roomLevel == null)
				{
					DebugUtils.LogWarning("Room level " + level + " for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				return roomLevel.constructionTime;
			}

			/// <summary>
			/// Returns the definition's name field. GetRoomDescription below returns descriptionId
			/// instead, which is an id and not display text.
			/// </summary>
			public string GetRoomFullName(string roomId)
			{
				var room = _balconomyRawData.config.roomsDefinitions.Find( x => x.id == roomId );

				if(room == null)
				{
					DebugUtils.LogWarning("Room definition for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				return room.name;
			}

			public string GetRoomDescription(string roomId)
			{
				var room = _balconomyRawData.config.roomsDefinitions.Find( x => x.id == roomId );

				if(room == null)
				{
					DebugUtils.LogWarning("Room definition for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				return room.descriptionId;
			}

			/// <summary>
			/// Returns the balance row for a room at an exact level, with the builder room at level
			/// 1 as the one special case.
			/// </summary>
			public RoomLevel GetRoomLevelData(string roomId, int level)
			{
				var roomParam = _balconomyRawData.balance.roomParams.Find( x => x.id == roomId );

				if(roomParam == null)
				{
					DebugUtils.LogWarning("Room param for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				var roomLevel = roomParam.roomLevels.Find( x => x.level == level );
				
				if(roomLevel == null)
				{
					DebugUtils.LogWarning("Room level " + level + " for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				// For the builder room at level 1 only, the cost is multiplied by the current
				// builder count. For example, a base cost of 500 with 3 builders returns 1500. The
				// null check keeps this branch from running when no level row was found.
				if(roomId == CastleDataManager.GetRoomId(CastleDataManager.CastleData.RoomType.BUILDER) && roomLevel != null && level == 1)
				{
					// The multiplied cost goes onto a new RoomLevel built from the row, so the row
					// in the balance list keeps its base cost for later calls.
					RoomLevel tempRoomLevel = new RoomLevel(roomLevel);
					tempRoomLevel.costValue = tempRoomLevel.costValue * Singleton.DataManager.CastleManager.Viewer.GetBuildersCount();
					return tempRoomLevel;
				}

				
				return roomLevel;
			}
			
			/// <summary>
			/// Returns a room's storage capacity at a level. The throne room takes its capacity per
			/// resource type; every other room returns the level row's single capacity, whatever
			/// resourceType is.
			/// </summary>
			public int GetRoomCapacity(string roomId, int level, string resourceType)
			{
				var roomParam = _balconomyRawData.balance.roomParams.Find( x => x.id == roomId );
				
				if(roomParam == null)
				{
					DebugUtils.LogWarning("Room param for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				var roomLevel = roomParam.roomLevels.Find( x => x.level == level );
				
				if(roomLevel == null)
				{
					DebugUtils.LogWarning("Room level " + level + " for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				// resourceType is only read on this throne branch. The roomParams lookups above
				// still run for the throne before this check.
				if ( roomId == CastleDataManager.GetRoomId(CastleDataManager.CastleData.RoomType.THRONE) )
				{
					return GetThroneResourceCapacity(resourceType, level);
				}

				return roomLevel.capacity;
			}

			/// <summary>
			/// Treats the last entry of roomLevels as the maximum level. This relies on the list
			/// being ordered with the highest level last and holding at least one row.
			/// </summary>
			public RoomLevel GetRoomMaxLevelData(string roomId)
			{
				var roomParam = _balconomyRawData.balance.roomParams.Find( x => x.id == roomId );

				if(roomParam == null)
				{
					DebugUtils.LogWarning("Room param for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				RoomLevel maxRoomLevel = roomParam.roomLevels[roomParam.roomLevels.Count - 1];
				return maxRoomLevel;
			}

			/// <summary>
			/// Finds the room type in balance.roomLimits by roomTypeId, then the throne row whose
			/// hearthLevel equals throneRoomLevel, and returns how many rooms of that type are
			/// allowed.
			/// </summary>
			public int GetRoomLimitForThroneAtLevel(string roomId, int throneRoomLevel)
			{
				var roomLimitParam = _balconomyRawData.balance.roomLimits.Find( x => x.roomTypeId == roomId);
				
				if(roomLimitParam == null)
				{
					DebugUtils.LogWarning("Room limits for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
					// An unknown room type counts as a limit of 0.
					return 0;
				}
				
				var throneLevelData = roomLimitParam.throneLevelList.Find( x => x.hearthLevel == throneRoomLevel);
				
				if(throneLevelData == null)
				{
					DebugUtils.LogWarning("Room limits for level " + throneRoomLevel + " for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				return throneLevelData.roomLimit;
			}

			/// <summary>
			/// Uses the last row of throneLevelList as the limit at the highest throne level, so
			/// the rows must be ordered by rising hearthLevel.
			/// </summary>
			public int GetRoomMaxLimit(string roomId)
			{
				var roomLimitParam = _balconomyRawData.balance.roomLimits.Find( x => x.roomTypeId == roomId);
				
				if(roomLimitParam == null)
				{
					DebugUtils.LogWarning("Room limits for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
					return 0;
				}
				
				var throneLevelData = roomLimitParam.throneLevelList[roomLimitParam.throneLevelList.Count-1];
								
				return throneLevelData.roomLimit;
			}

			/// <summary>
			/// Uses the same two-step search as GetRoomLimitForThroneAtLevel, but returns the
			/// highest level the room may reach at that throne level.
			/// </summary>
			public int GetRoomMaxLevelForThroneAtLevel(string roomId, int throneRoomLevel)
			{
				var roomLimitParam = _balconomyRawData.balance.roomLimits.Find( x => x.roomTypeId == roomId);
				
				if(roomLimitParam == null)
				{
					DebugUtils.LogWarning("Room limits for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
					return 0;
				}
				
				// As in the limit lookup, a missing room limit entry returns 0 early above.
				var throneLevelData = roomLimitParam.throneLevelList.Find( x => x.hearthLevel == throneRoomLevel);
				
				if(throneLevelData == null)
				{
					DebugUtils.LogWarning("Room limits for level " + throneRoomLevel + " for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				return throneLevelData.maxRoomLevel;
			}

			/// <summary>
			/// Picks the throne row by level from balance.throneResource, then returns one of its
			/// fields by exact, case-sensitive string match. For example, "GOLD" at level 2 returns
			/// that row's GOLD value.
			/// </summary>
			public int GetThroneResourceCapacity( string resourceType, int throneRoomLevel )
			{
				var throneParam = _balconomyRawData.balance.throneResource.Find( x => x.level == throneRoomLevel);
				
				if(throneParam == null)
				{
					DebugUtils.LogWarning("Throne limits for " + resourceType + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}
				
				if( resourceType == "GOLD")
				{
					return throneParam.GOLD;
				}
				else if( resourceType == "MANA")
				{
					return throneParam.MANA;
				}
				else if( resourceType == "DARK_MANA")
				{
					return throneParam.DARK_MANA;
				}
				
				// Any resource string other than the three handled yields a capacity of 0.
				return 0;
			}

			/// <summary>
			/// Returns the hearthLevel of the first row, in list order, whose maxRoomLevel is at
			/// least roomLevel. For example, with rows hearth 1 → max 2 and hearth 2 → max 4, room
			/// level 3 gives 2. This depends on rows being in ascending throne order.
			/// </summary>
			public int GetThroneRoomLevelNeedeedForRoomOnLevel(string roomId, int roomLevel)
			{
				var roomLimitParam = _balconomyRawData.balance.roomLimits.Find( x => x.roomTypeId == roomId);
				
				if(roomLimitParam == null)
				{
					DebugUtils.LogWarning("Room limits for " + roomId + " couldn't be found in balconomy version: " + _balconomyRawData.version);
				}

				return roomLimitParam.throneLevelList.Find( x => x.maxRoomLevel >= roomLevel ).hearthLevel;
			}

			/// <summary>
			/// Uses the player's current explorer room level as the radar level and returns that
			/// row's cloudRange.
			/// </summary>
			public int GetRadarCloudRange()
			{
				int iRadarRoomLevel = Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel();	
				var radarRange = _balconomyRawData.balance.radarRanges.Find(x => x.level == iRadarRoomLevel);

				if (radarRange == null)
				{
					DebugUtils.LogWarning("Radar ranges couldn't be found for level: " + iRadarRoomLevel);
				}
				return radarRange.cloudRange;
			}
			/// <summary>
			/// Does the same lookup as the method above, but for a level the caller passes in
			/// instead of the player's level.
			/// </summary>
			public int GetRadarCloudRange(int level)
			{
				var radarRange = _balconomyRawData.balance.radarRanges.Find(x => x.level == level);

				if (radarRange == null)
				{
					DebugUtils.LogWarning("Radar ranges couldn't be found for level: " + level);
				}
				return radarRange.cloudRange;
			}

			/// <summary>
			/// Shows the slot range one explorer level ahead, capped at the explorer room's maximum
			/// level. With a maximum of 5, current level 3 looks up 4, and current level 5 stays at
			/// 5.
			/// </summary>
			public int GetNextLevelSlotRange()
			{
				int iRadarRoomLevel = Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel();
				if (iRadarRoomLevel + 1 <= GetRoomMaxLevelData(CastleDataManager.GetRoomId(CastleDataManager.CastleData.RoomType.EXPLORER)).level)
				{
					iRadarRoomLevel++;
				}
				var radarRange = _balconomyRawData.balance.radarRanges.Find(x => x.level == iRadarRoomLevel);

				if (radarRange == null)
				{
					DebugUtils.LogWarning("Radar ranges couldn't be found for level: " + iRadarRoomLevel);
				}
				return radarRange.slotRange;
			}
			/// <summary>
			/// Returns the slot range for the player's current explorer level, with no look-ahead.
			/// </summary>
			public int GetRadarSlotRange()
			{
				int iRadarRoomLevel = Singleton.DataManager.ProfileManager.Viewer.GetExplorerRoomLevel();
				var radarRange = _balconomyRawData.balance.radarRanges.Find(x => x.level == iRadarRoomLevel);

				if (radarRange == null)
				{
					DebugUtils.LogWarning("Radar ranges couldn't be found for level: " + iRadarRoomLevel);
				}
				return radarRange.slotRange;
			}

			/// <summary>
			/// Returns true when the stat's CatapultLevels list has a row for the given level.
			/// False means no such upgrade level is defined for that stat.
			/// </summary>
			public bool IsLevelUpgradeExist(int StatLevelAfterUpgrade, string whichStat)
			{
				var catapultLevels = _balconomyRawData.balance.catapultParams.Find(x => x.upgradeType == whichStat).CatapultLevels;

				foreach (var item in catapultLevels)
				{
					if (item.level == StatLevelAfterUpgrade)
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>
			/// Chains two lookups, stat by upgradeType and then row by level, and returns that
			/// row's Value.
			/// </summary>
			public int GetCatapultStatAtLevel(int catLevel, string whichStat)
			{
				var catStats = _balconomyRawData.balance.catapultParams.Find(x => x.upgradeType == whichStat).CatapultLevels.Find(x => x.level == catLevel);

				return catStats.Value;
			}

			
			/// <summary>
			/// Only the first catapultParams entry whose upgradeType matches is checked. Its row
			/// for the target level passes when WorkshopLevelNeeded is at or below myWorkshopLevel.
			/// A stat with no entry returns false.
			/// </summary>
			public bool IsWorkshopLevelIsHighEnoughToUpgradeThisStat(int myWorkshopLevel, int StatLevelAfterUpgrade, string whichStat)
			{
				var catapultUpgradeParams = _balconomyRawData.balance.catapultParams;
				foreach (var item in catapultUpgradeParams)
				{
					if (item.upgradeType == whichStat)
					{
						var levelData = item.CatapultLevels.Find(x => x.level == StatLevelAfterUpgrade);
						
						if( levelData.WorkshopLevelNeeded <= myWorkshopLevel)
							return true;

						return false;
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the workshop level needed for the target level of the first matching stat.
			/// </summary>
			public int GetWorkshopLevelNeededForThisUpgrade(int StatLevelAfterUpgrade, string whichStat)
			{
				var catapultUpgradeParams = _balconomyRawData.balance.catapultParams;
				foreach (var item in catapultUpgradeParams)
				{
					if (item.upgradeType == whichStat)
					{
						return item.CatapultLevels.Find(x => x.level == StatLevelAfterUpgrade).WorkshopLevelNeeded;
					}
				}
				// An unknown stat returns int.MaxValue, which no real workshop level can reach.
				return int.MaxValue;
			}

			/// <summary>
			/// Finds the first matching stat and returns its costValue at the target level. An
			/// unknown stat returns int.MaxValue as its cost.
			/// </summary>
			public int GetCostOfThisUpgrade(int StatLevelAfterUpgrade, string whichStat)
			{
				var catapultUpgradeParams = _balconomyRawData.balance.catapultParams;
				foreach (var item in catapultUpgradeParams)
				{
					if (item.upgradeType == whichStat)
					{
						return item.CatapultLevels.Find(x => x.level == StatLevelAfterUpgrade).costValue;
					}
				}
				return int.MaxValue;
			}

			/// <summary>
			/// Returns the raw costCategory string. The method below maps the same string to a
			/// resource type.
			/// </summary>
			public string GetCostCurrencyStringOfThisUpgrade(string whichStat)
			{
				return _balconomyRawData.balance.catapultParams.Find(x => x.upgradeType == whichStat).costCategory;
			}

			/// <summary>
			/// Only "resourceMana" and "resourceGold" map to a resource type. Any other category
			/// returns NOT_SET.
			/// </summary>
			public ResourceManager.ResourceType GetCostCurrencyTypeOfThisUpgrade(string whichStat)
			{
				switch (_balconomyRawData.balance.catapultParams.Find(x => x.upgradeType == whichStat).costCategory)
				{
					case "resourceMana":
						return ResourceManager.ResourceType.MANA;
					case "resourceGold":
						return ResourceManager.ResourceType.GOLD;
					default:
						return ResourceManager.ResourceType.NOT_SET;
				}
			}

			/// <summary>
			/// Returns the row's buildTime as seconds. For an unknown stat, int.MaxValue is widened
			/// to a double.
			/// </summary>
			public double GetSecondsNeededToUpgardeCatapult(int StatLevelAfterUpgrade, string whichStat)
			{
				var catapultUpgradeParams = _balconomyRawData.balance.catapultParams;
				foreach (var item in catapultUpgradeParams)
				{
					if (item.upgradeType == whichStat)
					{
						return item.CatapultLevels.Find(x => x.level == StatLevelAfterUpgrade).buildTime;
					}
				}
				return int.MaxValue;
			}

			/// <summary>
			/// Wraps the matching gems in-app entry as a PBD_GEMS offer priced in RUBY. If no entry
			/// has that InAppID, it returns null.
			/// </summary>
			public PriceBonusData GetPriceBonusDataByInAppID(string inAppID)
			{
				PriceBonusDataBase pbdPbd = _balconomyRawData.economy.gemsInApps.inApps.Find(x => x.InAppID == inAppID);
				if (pbdPbd != null)
				{
					PriceBonusData priceData = new PriceBonusData(pbdPbd, PriceBonusData.PBDType.PBD_GEMS, PriceBonusData.ResourceType.RUBY);
					return priceData;
				}
				
				return null;
			}

			/// <summary>
			/// Builds a new list on each call, wrapping every gems in-app entry in list order with
			/// the same PBD_GEMS and RUBY settings.
			/// </summary>
			public List<PriceBonusData> GetAllInAppsFromBalconomy()
			{
				List<PriceBonusData> priceBonusList = new List<PriceBonusData>();

				foreach(PriceBonusDataBase pbdPbd in _balconomyRawData.economy.gemsInApps.inApps)
				{
					PriceBonusData priceData = new PriceBonusData(pbdPbd, PriceBonusData.PBDType.PBD_GEMS, PriceBonusData.ResourceType.RUBY);
					priceBonusList.Add(priceData);
				}

				return priceBonusList;
			}

			/// <summary>
			/// Returns the ads setting for reducing production time as stored, with no conversion.
			/// </summary>
			public float GetVideoAdAmmoProductionTimeReduce()
			{
				return _balconomyRawData.economy.adsSettings.adsReduceProductionTimePercent;
			}

			/// <summary>
			/// Returns the stored daily cap on video ads.
			/// </summary>
			public int GetVideoAdLimitPerDay()
			{
				return _balconomyRawData.economy.adsSettings.adsCountLimit;
			}

			/// <summary>
			/// Walks radarRanges in list order and returns the level of the first entry whose
			/// cloudRange is at least slotID. With ranges level 1 → 10 and level 2 → 20, slot 15
			/// gives level 2.
			/// </summary>
			public int GetExplorerLevelRequireForSlot(int slotID)
			{
				for (int iSlot = 0; iSlot < _balconomyRawData.balance.radarRanges.Count; iSlot++)
				{
					if (slotID <= _balconomyRawData.balance.radarRanges[iSlot].cloudRange)
					{
						return _balconomyRawData.balance.radarRanges[iSlot].level;
					}
				}
				// A slot beyond every cloudRange returns 99.
				return 99;
			}

			/// <summary>
			/// Returns, in a new list, the boss locations whose bossSlotId is at or below
			/// maxMapSlotId, keeping their list order.
			/// </summary>
			public List<BossData> GetBossIndexes(int maxMapSlotId)
			{
				List<BossData> returnList = new List<BossData>();

				foreach(BossData bossData in _balconomyRawData.balance.bossLocations)
				{
					if(bossData.bossSlotId <= maxMapSlotId)
					{
						returnList.Add(bossData);
					}
				}

				return returnList;
			}

			/// <summary>
			/// This getter and the three below return lootCart fields unchanged, in whatever units
			/// the balance data stores them.
			/// </summary>
			public float GetTimeToShowLootCart()
			{
				return _balconomyRawData.balance.lootCart.timeToShowLootCart;
			}

			public float GetLootCartGoldProductionRate()
			{
				return _balconomyRawData.balance.lootCart.tentGoldProductionRate;
			}

			public float GetLootCartManaProductionRate()
			{				
				return _balconomyRawData.balance.lootCart.tentManaProductionRate;
			}

			public float GetLootCartTimeToFill()
			{
				return _balconomyRawData.balance.lootCart.lootCartTimeToFill;
			}
		}
	}
	
	public partial class CastleDataManager
	{
		/// <summary>
		/// Castle data for the player's own castle. It starts null.
		/// </summary>
		private CastleData _castleData = null;
		/// <summary>
		/// Castle data for the enemy castle, kept apart from the player's own. It also starts null.
		/// </summary>
		private CastleData _enemyCastleData = null;

		/// <summary>
		/// Maps a room type to the string id that the balance and config lists use as roomId. Each
		/// left and right fortification pair shares one id, so lookups by id cannot tell the two
		/// sides apart.
		/// </summary>
		public static string GetRoomId(CastleData.RoomType type)
		{
			switch(type)
			{
				case CastleData.RoomType.LABORATORY:
					return "laboratory";	
				case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
					return "alchemicalWorkshop";
				case CastleData.RoomType.AMMO_STORAGE:
					return "ammoStorage";	
				case CastleData.RoomType.ARCHER:
					return "archerRoom";
				case CastleData.RoomType.ARMORY:
					return "armory";
				case CastleData.RoomType.BASE_ROOM:
					return "baseRoom";
				case CastleData.RoomType.BUILDER:
					return "builder";
				case CastleData.RoomType.CANNON:
					return "cannonRoom";
				case CastleData.RoomType.CATAPULT_WORKSHOP:
					return "catapultWorkshop";
				case CastleData.RoomType.EMPTY_ROOM:
					return "emptyRoom";
				case CastleData.RoomType.THRONE:
					return "throneHall";
				case CastleData.RoomType.ACADEMY_OF_MAGIC:
					return "academyOfMagic";
				case CastleData.RoomType.MANA_POTION_STORAGE:
					return "manaPotionStorage";
				case CastleData.RoomType.FORTIFICATIONS_ROOF:
					return "fortificationsRoof";
				case CastleData.RoomType.FORTIFICATIONS_ROOFTOP_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_ROOFTOP_RIGHT:
					return "fortificationsRooftop";
				case CastleData.RoomType.FORTIFICATIONS_ROOM_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_ROOM_RIGHT:
					return "fortificationsRoom";
				case CastleData.RoomType.FORTIFICATIONS_TOWER_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_TOWER_RIGHT:
					return "fortificationsTower";
				case CastleData.RoomType.FORTIFICATIONS_WALL_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_WALL_RIGHT:
					return "fortificationsWall";
				case CastleData.RoomType.FORTIFICATIONS_BRIDGE_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_BRIDGE_LEFT:
					return "fortificationsBridge";
				case CastleData.RoomType.FORTIFICATIONS_BIGTOWER:
					return "fortificationsBigtower";
				case CastleData.RoomType.FORTIFICATIONS_ROOF1:
					return "fortificationsRoof1";
				case CastleData.RoomType.FORTIFICATIONS_COPING:
					return "fortificationsCoping";
				case CastleData.RoomType.TAX_COLLECTOR:
					return "taxCollector";
				case CastleData.RoomType.TREASURY_VAULT:
					return "treasuryVault";
				case CastleData.RoomType.DEFENCE_FIELD_SPEED:
					return "defenceFieldSpeed";
				case CastleData.RoomType.SHOOTING_HOMING_MISSILE:
					return "shootingHomingMissile";
				case CastleData.RoomType.SHOOTING_ANTI_ALTILERY:
					return "shootingAntiAltilery";
				case CastleData.RoomType.SHOOTING_LASER_RAY:
					return "shootingLaserRay";
				case CastleData.RoomType.EXPLORER:
					return "explorer";
			}

			// A type not listed above logs a warning and returns an empty string.
			Debug.LogWarning("Unknown room type");
			return string.Empty;
		}

		/// <summary>
		/// Each FORTIFICATIONS_ room type listed returns the fortification kind. Every other type
		/// falls through to the common destructible kind.
		/// </summary>
		public static BaseDestructibleControl.DestructibleType GetDestructibleType(CastleData.RoomType type)
		{
			switch(type)
			{
				case CastleData.RoomType.FORTIFICATIONS_WALL_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_WALL_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_ROOFTOP_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_ROOFTOP_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_ROOF:
				case CastleData.RoomType.FORTIFICATIONS_ROOM_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_ROOM_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_TOWER_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_TOWER_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_BRIDGE_RIGHT:
				case CastleData.RoomType.FORTIFICATIONS_BRIDGE_LEFT:
				case CastleData.RoomType.FORTIFICATIONS_COPING:
				case CastleData.RoomType.FORTIFICATIONS_ROOF1:
				case CastleData.RoomType.FORTIFICATIONS_BIGTOWER:
					return BaseDestructibleControl.DestructibleType.DESTRUCTIBLE_FORTIFICATION;
			}
			
			return BaseDestructibleControl.DestructibleType.DESTRUCTIBLE_COMMON;
		}







		// Viewer Stuff
		private CastleDataViewer _castleDataViewer = new CastleDataViewer(null);
		/// <summary>
		/// A separate viewer for the enemy castle, constructed with a null argument like the
		/// player's own viewer.
		/// </summary>
		private CastleDataViewer _enemyCastleDataViewer = new CastleDataViewer(null);
		/// <summary>
		/// Returns the same viewer instance on every access. It is created when the manager is
		/// constructed.
		/// </summary>
		public CastleDataViewer Viewer
		{
			get
			{
				return _castleDataViewer;
			}
		}

		/// <summary>
		/// Returns the enemy castle's viewer, a different object from Viewer.
		/// </summary>
		public CastleDataViewer EnemyCastleViewer
		{
			get
			{
				return _enemyCastleDataViewer;
			}
		}

		/// <summary>
		/// The single writer instance, constructed with a null argument and returned by Writer.
		/// </summary>
		private CastleDataWriter _castleDataWriter = new CastleDataWriter(null);
		public CastleDataWriter Writer
		{
			get
			{
				return _castleDataWriter;
			}
		}


		// Refresh
		public event CastleDataRefresh OnCastleDataRefresh = delegate(CastleRefreshDataType obj) {	};	
	}
}
