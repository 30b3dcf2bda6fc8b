/*
 * Holds the player's profile as one Unity JsonUtility document: account fields, trophies, tutorial
 * state, map slots, loot cart, currency, ads counters, stats and the whole castle with its ammo,
 * research, rooms, layouts, resources and story progress. Load reads a JSON file into a new
 * instance, or returns null when no file exists, and SaveProfile writes the current instance back
 * as indented JSON, replacing the file. Only public fields of these Serializable classes take part
 * in the round trip, and CastleData.AddNewRoom is the one piece of logic, keeping room layoutIDs
 * free of gaps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.IO;

[Serializable]
public class PlayerJSONProfile
{
    #region Profile
    /// <summary>
    /// The empty-string defaults mean a new profile has no null text fields before anything is
    /// loaded into it.
    /// </summary>
    public string _id = string.Empty;
    public string password = string.Empty;
    public string userId = string.Empty;
    public string username = string.Empty;
    public string email = string.Empty;
    public int trophies;
    public int currentTutorialState;
    public long last_notification_visible;

    public List<MapSlot> map;
    public List<int> cloud;
    public LootCart lootCart;
    public CurrencyData currency;
    public CastleData castle;
    public AdsData ads;
    public ProfileStats stats;

    public PlayerJSONProfile()
    {
    }

    /// <summary>
    /// Returns null when no file exists at path, so callers have to handle a missing profile
    /// themselves.
    /// </summary>
    public static PlayerJSONProfile Load(string path)
    {
        PlayerJSONProfile profile = null;
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            profile = JsonUtility.FromJson<PlayerJSONProfile>(json);
        }
        return profile;
    }

    public void SaveProfile(string path)
    {
        // The second argument asks JsonUtility for indented output; File.WriteAllText then
        // replaces any existing file at path.
        string json = JsonUtility.ToJson(this, true);
        File.WriteAllText(path, json);
    }

    /// <summary>
    /// An auto-property, which JsonUtility does not serialize, so login state lives only in memory
    /// and is neither saved nor restored by Load.
    /// </summary>
    public bool IsLogIn { get; set; }

    #endregion
    
    [Serializable]
    public class LootCart
    {
        public bool                                 lootCartShowed;
        public System.Int64     lastLootCartSeenTimestamp;
        public System.Int64     lastLootCartCollectedTimestamp;
        /// <summary>
        /// Reuses the castle's resource entry type for the resources the cart holds.
        /// </summary>
        public List<CastleData.StorageResorcesData> lootCartResourcesList;

    }

    [Serializable]
    public class MapSlot
    {
        public BasicEnemyUserData user;
        public int locationId;
        public bool occupied;
        public bool defeated;
        public int rubies;
    }

    [Serializable]
    public class CurrencyData
    {
        public int hardSpent = 0;
        public int hard = 0;
        public int     hardBonus = 0;
    }

    [Serializable]
    public class ProfileStats
    {
        public int     attacksWon = 0;
        public int     attacksLost = 0;
        public int     defencesWon = 0;
        public int     defencesLost = 0;
        public int     projectilesUsed = 0;
        public int     threeStarsWins = 0;
        public int     winsStreak = 0;
    }

    [Serializable]
    public class AdsData
    {
        public int     adsCounter;
        /// <summary>
        /// Stored as a string, like the castle and room times below, while the loot cart times are
        /// Int64 values.
        /// </summary>
        public System.String adsFirstWatchTimestamp;
    }

    #region Castle
    [Serializable]
    public class CastleData
    {
        public List<AmmoLevelsData> ammoLevelsList;
        public List<AmmoStoredData> ammoStoredList;
        public List<AmmoProductionData> ammoProductionList;
        public AmmoResearchData ammoResearch;
        public System.String ammoProductionStartTimestamp;
        public List<CatapultResearchData>   catapultResearchList;
        public int activeLayout;

        public List<RoomData> roomsList;
        public List<RoomListLayout> layout;

        public List<StorageResorcesData> resourcesList;

        public List<StoryProgressData> storyProgressList;

        /// <summary>
        /// Expects roomsList ordered by layoutID from 0 and fills the first gap, inserting at that
        /// index so the order holds. Example: layoutIDs 0, 1, 3 mismatch at index 2, so the new
        /// room gets layoutID 2 and is inserted there; with 0, 1, 2, or an empty list, it is
        /// appended with layoutID equal to the count. Returns the new layoutID; no other field of
        /// the new RoomData is set.
        /// </summary>
        public int AddNewRoom()
        {
            RoomData roomData = new RoomData();
            for (int i = 0; i < roomsList.Count; i++)
			{
                if(roomsList[i].layoutID != i)
                {
                    roomData.layoutID = i;
                    roomsList.Insert(i, roomData);
                    return i;
                }
			}

            roomData.layoutID = roomsList.Count;
            roomsList.Add(roomData);
            return roomData.layoutID;
        }

        [Serializable]
        public class AmmoLevelsData
        {
            public System.String projectileId = System.String.Empty;
            public int     projectileLevel;
        }

        [Serializable]
        public class AmmoStoredData
        {
            public System.String projectileId = System.String.Empty;
            public System.String ownerId = System.String.Empty;
            public int     projectileLevel;
            public int     projectileAmount;
        }

        [Serializable]
        public class AmmoProductionData
        {
            public System.String projectileId = System.String.Empty;
            public int     projectileAmount;
        }

        [Serializable]
        public class StoryProgressData
        {
            public System.String eventId = System.String.Empty;
            public bool    occured;
            public int     eventCounter;
        }

        [Serializable]
        public class AmmoResearchData
        {
            public System.String projectileId = System.String.Empty;
            public int projectileLevel;
            public System.String researchStartTimestamp;
        }

        [Serializable]
        public class CatapultResearchData
        {
            public System.String upgradeId = System.String.Empty;
            public int upgradeLevel;
        }

        [Serializable]
        public class StorageResorcesData
        {
            public System.String resourceType = System.String.Empty;
            public int     quantity;
        }

        [Serializable]
        public class RoomData
        {
            public System.String name = System.String.Empty;
            public System.String roomType = System.String.Empty;
            public int     roomLevel;
            public int     layoutID;
            public int     resourceProdQuantity;
            /// <summary>
            /// Room times are strings that default to empty, so an unset time is "" rather than
            /// null.
            /// </summary>
            public System.String buildingStartTimestamp = System.String.Empty;
            public System.String lastCollectTime = System.String.Empty;
            public System.String boostFinishTime = System.String.Empty;
            public System.String startTime = System.String.Empty;
            public System.String endTime = System.String.Empty;
            public System.String upgradeType = System.String.Empty;
        }

        [Serializable]
        public class RoomListLayout
        {
            public List<RoomPosition> rooms;
            [Serializable]
            public class RoomPosition
            {
                public int roomID;
                /// <summary>
                /// Unity's Vector2, which JsonUtility writes as an object with x and y fields.
                /// </summary>
                public Vector2 position;
            }
        }
    }
    #endregion

}
