/*
 * Connects castle data to the profile and replay systems and keeps two models: the player's castle
 * and an enemy castle. On profile refresh it rebuilds the player's CastleData from the JSON
 * profile, creates a fresh viewer and writer over it, and raises a refresh for all data. On save
 * it writes that model back into the profile lists. A pulled castle becomes the enemy model with
 * its own viewer, and replay saving reads rooms and positions from the enemy model.
 * InitializeCastleDataManager must run before these events fire, and a profile refresh must come
 * before the first save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public partial class DataManager
{
    public partial class CastleDataManager
    {
        public void InitializeCastleDataManager()
        {
            // Subscribes with +=, so calling this method twice would subscribe each handler twice
            // and every event would be handled twice.
            Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
            Singleton.DataManager.ProfileManager.OnCollectProfileJSONDataToSave += OnCollectProfileDataToSave;

            Singleton.DataManager.ProfileManager.OnCastleDataSyncPull += OnEnemyCastleDataDownloaded;

            Singleton.DataManager.ReplayData.OnCollectReplayDataToSave += OnCollectReplayDataToSave;
        }

        private void OnProfileDataRefresh(PlayerJSONProfile profileData)
        {
            // A new object is built on each refresh, so viewers and writers made earlier keep
            // pointing at the old data until they are replaced at the end of this method.
            _castleData = new CastleData();

            _castleData.RoomsList = new List<CastleData.RoomData>();
            for (int i = 0; i < profileData.castle.roomsList.Count; i++)
            {
                CastleData.RoomData loadedRoom;

                // Picks the room class by type name. This mapping is repeated in
                // OnEnemyCastleDataDownloaded and must stay the same there. An unknown name makes
                // Enum.Parse throw and stops the refresh.
                switch ((CastleData.RoomType)Enum.Parse(typeof(CastleData.RoomType), profileData.castle.roomsList[i].roomType))
                {

                    case CastleData.RoomType.THRONE:
                    case CastleData.RoomType.TREASURY_VAULT:
                    case CastleData.RoomType.MANA_POTION_STORAGE:
                        loadedRoom = new CastleData.StorageRoomData();
                        break;
                    case CastleData.RoomType.TAX_COLLECTOR:
                    case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
                        loadedRoom = new CastleData.ProductionRoomData();
                        break;
                    default:
                        loadedRoom = new CastleData.RoomData();
                        break;
                }

                // Deserialize dispatches through the virtual DeserializeInternal, so the subclass
                // chosen above also fills its own fields.
                loadedRoom.Deserialize(profileData.castle.roomsList[i]);

                _castleData.RoomsList.Add(loadedRoom);
            }

            // Only the profile's active layout is copied, into one new layout. The new CastleData
            // keeps activeLayout at 0, so it indexes this single entry whatever index the
            // profile's active layout had.
            _castleData.Layouts = new List<CastleData.RoomsLayout>();
            _castleData.Layouts.Add(new CastleData.RoomsLayout());

            for (int i = 0; i < profileData.castle.layout[profileData.castle.activeLayout].rooms.Count; i++)
            {
                _castleData.Layouts[_castleData.activeLayout].RoomPositions.Add(
                new CastleData.RoomsLayout.RoomPosition(
                    profileData.castle.layout[profileData.castle.activeLayout].rooms[i].roomID,
                    profileData.castle.layout[profileData.castle.activeLayout].rooms[i].position));
            }

            _castleData.AmmoLevelsList = new List<CastleData.AmmoLevelsData>();
            for (int i = 0; i < profileData.castle.ammoLevelsList.Count; i++)
            {
                CastleData.AmmoLevelsData ammoLevelData = new CastleData.AmmoLevelsData();
                ammoLevelData.Deserialize(profileData.castle.ammoLevelsList[i]);
                _castleData.AmmoLevelsList.Add(ammoLevelData);
            }

            _castleData.AmmoStoredList = new List<CastleData.AmmoStoredData>();
            for (int i = 0; i < profileData.castle.ammoStoredList.Count; i++)
            {
                CastleData.AmmoStoredData ammoStoredData = new CastleData.AmmoStoredData();
                ammoStoredData.Deserialize(profileData.castle.ammoStoredList[i]);
                _castleData.AmmoStoredList.Add(ammoStoredData);
            }

            _castleData.AmmoProductionList = new List<CastleData.AmmoProductionData>(profileData.castle.ammoProductionList.Count);
            for (int i = 0; i < profileData.castle.ammoProductionList.Count; i++)
            {
                CastleData.AmmoProductionData ammoProductionData = new CastleData.AmmoProductionData();
                ammoProductionData.Deserialize(profileData.castle.ammoProductionList[i]);
                _castleData.AmmoProductionList.Add(ammoProductionData);
            }

            // Parsed only when present; otherwise the default DateTime stays.
            if (!string.IsNullOrEmpty(profileData.castle.ammoProductionStartTimestamp))
            _castleData.AmmoProductionStartTimestamp = DateTime.ParseExact(profileData.castle.ammoProductionStartTimestamp,
                "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            // Always created, even when the profile has no research record, so later saves can
            // call Serialize on it.
            _castleData.AmmoResearch = new CastleData.AmmoResearchData();
            if (profileData.castle.ammoResearch != null)
            {
                _castleData.AmmoResearch.Deserialize(profileData.castle.ammoResearch);
            }

            _castleData.ResourcesList = new List<CastleData.StorageResorcesData>();
            for (int i = 0; i < profileData.castle.resourcesList.Count; i++)
            {
                _castleData.ResourcesList.Add(new CastleData.StorageResorcesData(profileData.castle.resourcesList[i].quantity,
                                                                                profileData.castle.resourcesList[i].resourceType));
            }

            // Built after every list is filled. Both wrap the same object, so writes made through
            // the writer show in the viewer.
            _castleDataViewer = new CastleDataViewer(_castleData);
            _castleDataWriter = new CastleDataWriter(_castleData);

            // Raised last, so listeners see the complete, freshly loaded model.
            CallCastleDataRefresh(CastleRefreshDataType.ALL);
        }

        /// <summary>
        /// Replaces each castle list in the profile rather than merging, so entries removed from
        /// the model disappear from the saved profile. It reads _castleData without a null check,
        /// so a refresh must have run first.
        /// </summary>
        private void OnCollectProfileDataToSave(PlayerJSONProfile profileData)
        {
            profileData.castle.roomsList = new List<PlayerJSONProfile.CastleData.RoomData>();
            for (int i = 0; i < _castleData.RoomsList.Count; i++)
            {
                profileData.castle.roomsList.Add(_castleData.RoomsList[i].Serialize());
            }

            // Writes exactly one layout, at index 0, holding the positions of the active layout.
            profileData.castle.layout = new List<PlayerJSONProfile.CastleData.RoomListLayout>();
            profileData.castle.layout.Add(new PlayerJSONProfile.CastleData.RoomListLayout());
            profileData.castle.layout[0].rooms = new List<PlayerJSONProfile.CastleData.RoomListLayout.RoomPosition>();

            for (int i = 0; i < _castleData.Layouts[_castleData.activeLayout].RoomPositions.Count; i++)
            {

                PlayerJSONProfile.CastleData.RoomListLayout.RoomPosition currentPosition = new PlayerJSONProfile.CastleData.RoomListLayout.RoomPosition();

                currentPosition.position = _castleData.Layouts[_castleData.activeLayout].RoomPositions[i].Position;
                currentPosition.roomID = _castleData.Layouts[_castleData.activeLayout].RoomPositions[i].RoomID;

                profileData.castle.layout[0].rooms.Add(currentPosition);
            }

            profileData.castle.ammoLevelsList = new List<PlayerJSONProfile.CastleData.AmmoLevelsData>();
            for (int i = 0; i < _castleData.AmmoLevelsList.Count; i++)
            {
                PlayerJSONProfile.CastleData.AmmoLevelsData dataToSerialize = new PlayerJSONProfile.CastleData.AmmoLevelsData();
                _castleData.AmmoLevelsList[i].Serialize(ref dataToSerialize);
                profileData.castle.ammoLevelsList.Add(dataToSerialize);
            }

            profileData.castle.ammoStoredList = new List<PlayerJSONProfile.CastleData.AmmoStoredData>();
            for (int i = 0; i < _castleData.AmmoStoredList.Count; i++)
            {
                PlayerJSONProfile.CastleData.AmmoStoredData dataToSerialize = new PlayerJSONProfile.CastleData.AmmoStoredData();
                _castleData.AmmoStoredList[i].Serialize(ref dataToSerialize);
                profileData.castle.ammoStoredList.Add(dataToSerialize);
            }

            profileData.castle.ammoProductionList = new List<PlayerJSONProfile.CastleData.AmmoProductionData>();
            for (int i = 0; i < _castleData.AmmoProductionList.Count; i++)
            {
                PlayerJSONProfile.CastleData.AmmoProductionData dataToSerialize = new PlayerJSONProfile.CastleData.AmmoProductionData();
                _castleData.AmmoProductionList[i].Serialize(ref dataToSerialize);
                profileData.castle.ammoProductionList.Add(dataToSerialize);
            }

            // Always written, so a timestamp that was never loaded is saved as the default
            // DateTime in the fixed format.
            profileData.castle.ammoProductionStartTimestamp = _castleData.AmmoProductionStartTimestamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            profileData.castle.ammoResearch = _castleData.AmmoResearch.Serialize();

            profileData.castle.resourcesList = new List<PlayerJSONProfile.CastleData.StorageResorcesData>();
            for (int i = 0; i < _castleData.ResourcesList.Count; i++)
            {
                PlayerJSONProfile.CastleData.StorageResorcesData resData = new PlayerJSONProfile.CastleData.StorageResorcesData();
                resData.quantity = _castleData.ResourcesList[i].Quantity;
                resData.resourceType = _castleData.ResourcesList[i].ResourceType;
                profileData.castle.resourcesList.Add(resData);
            }
        }

        #region EnemyCastle
        /// <summary>
        /// Fills only rooms, layout and resources. The enemy model's ammo lists and research stay
        /// null, and it gets a viewer but no writer.
        /// </summary>
        private void OnEnemyCastleDataDownloaded(List<PlayerJSONProfile.CastleData.RoomData> roomsData, PlayerJSONProfile.CastleData.RoomListLayout layoutData, List<PlayerJSONProfile.CastleData.StorageResorcesData> resourcesData, ProfileDataManager.ProfileDataPullResult result, ProfileDataManager.ProfileDataPullUsage usage)
        {
            _enemyCastleData = new CastleData();

            _enemyCastleData.RoomsList = new List<CastleData.RoomData>();
            for (int i = 0; i < roomsData.Count; i++)
            {
                CastleData.RoomData loadedRoom;

                switch ((CastleData.RoomType)Enum.Parse(typeof(CastleData.RoomType), roomsData[i].roomType))
                {

                    case CastleData.RoomType.THRONE:
                    case CastleData.RoomType.TREASURY_VAULT:
                    case CastleData.RoomType.MANA_POTION_STORAGE:
                        loadedRoom = new CastleData.StorageRoomData();
                        break;
                    case CastleData.RoomType.TAX_COLLECTOR:
                    case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
                        loadedRoom = new CastleData.ProductionRoomData();
                        break;
                    default:
                        loadedRoom = new CastleData.RoomData();
                        break;
                }

                // Deserialize also asks CastleManager whether each room is under construction, so
                // that check runs against rooms of the enemy castle.
                loadedRoom.Deserialize(roomsData[i]);

                _enemyCastleData.RoomsList.Add(loadedRoom);
            }

            _enemyCastleData.Layouts = new List<CastleData.RoomsLayout>();
            _enemyCastleData.Layouts.Add(new CastleData.RoomsLayout());

            // Uses the same single-layout scheme as the player load: positions go into index 0,
            // which activeLayout 0 selects.
            for (int i = 0; i < layoutData.rooms.Count; i++)
            {
                _enemyCastleData.Layouts[_enemyCastleData.activeLayout].RoomPositions.Add(
                new CastleData.RoomsLayout.RoomPosition(
                    layoutData.rooms[i].roomID,
                    layoutData.rooms[i].position));
            }


            _enemyCastleData.ResourcesList = new List<CastleData.StorageResorcesData>();
            for (int i = 0; i < resourcesData.Count; i++)
            {
                _enemyCastleData.ResourcesList.Add(new CastleData.StorageResorcesData(resourcesData[i].quantity,
                                                                                      resourcesData[i].resourceType));
            }

            _enemyCastleDataViewer = new CastleDataViewer(_enemyCastleData);
        }

        public void SetPlayersCastleAsEnemy()
        {
            // Shares the player's object rather than copying it, so a replay save then reads the
            // player's live rooms.
            _enemyCastleData = _castleData;
            _enemyCastleDataViewer = new CastleDataViewer(_enemyCastleData);
        }

        public void ClearEnemyCastleData()
        {
            // The new viewer wraps null, so its IsInitialized reports false. A replay save after
            // this call throws on the null model.
            _enemyCastleData = null;
            _enemyCastleDataViewer = new CastleDataViewer(_enemyCastleData);
        }
        #endregion

        private void OnCollectReplayDataToSave(ReplayDataManager.ReplayData replayData)
        {
            replayData.Castle = new ReplayDataManager.CastleData();
            replayData.Castle.RoomsList = new List<ReplayDataManager.CastleRoomData>();

            // Each room's position comes from the active layout by RoomLayoutID. A room with no
            // layout entry is still added, without a Position, after an error is logged.
            for (int i = 0; i < _enemyCastleData.RoomsList.Count; i++)
            {
                ReplayDataManager.CastleRoomData serializedRoom = _enemyCastleData.RoomsList[i].ReplaySerialize();

                Vector2 position;
                if(_enemyCastleData.Layouts[_enemyCastleData.activeLayout].TryGetRoomPosition(_enemyCastleData.RoomsList[i].RoomLayoutID, out position))
                {
                    serializedRoom.Position = new Vector2Data(position.x, position.y);
                }
                else
                {
                    DebugUtils.LogError("Replay serialize error: Room position couldn't be found in layout");
                }

                replayData.Castle.RoomsList.Add(serializedRoom);
            }
        }

        /// <summary>
        /// Forwards to OnCastleDataRefresh so outside callers can announce which part of the castle
        /// data changed; the profile load passes ALL.
        /// </summary>
        public void CallCastleDataRefresh(CastleRefreshDataType refreshedDataType)
        {
            OnCastleDataRefresh(refreshedDataType);
        }
    }
}
