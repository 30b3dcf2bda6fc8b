using UnityEngine;
using System.Timers;
using System.Collections.Generic;
using static Usefull;
using System.Linq;
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;


public partial class DataManager
{
    public partial class CastleDataManager
    {
        #region Delegates

        /// <summary>
        /// Castle data refresh delelgate.
        /// Called when any data in the castle will be changed, but it's not the same as position data in one of the rooms (this is why there are two separate delegtes in the Rooms class)
        /// </summary>
        public delegate void CastleDataRefresh(CastleRefreshDataType refreshedDataType);
        #endregion

        #region Structures
        public enum CastleRefreshDataType
        {
            ALL = 0,
            AMMO = 1,
            ROOMS = 2,
            RESOURCES = 3
        }
        #endregion

        #region Classes
        /// <summary>
        /// The CastleDataViewer class provides access to castle data to other objects in the game by cree[ping]
        /// the CastleData to reading only methods
        /// </summary>
        public partial class CastleDataViewer
        {
            #region Public Methods

            /// <summary>
            /// Gets the number of builders in the Castle.
            /// </summary>
            public int GetBuildersCount()
            {
                int builders = 0;
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.BUILDER)
                    {
                        builders++;
                    }
                }

                return builders;
            }

            /// <summary>
            /// Gets the number of certain room type in the Castle.
            /// </summary>
            public int GetRoomTypeCountInCastle(CastleData.RoomType roomType)
            {
                string roomId = GetRoomId(roomType);

                int roomsCount = 0;
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    // Rooms are counted by their economy id, not by their Type.
                    if (_castleRawData.RoomsList[i].BalconomyId == roomId)
                    {
                        roomsCount++;
                    }
                }

                return roomsCount;
            }

            /// <summary>
            /// Gets the count of constructions in the Castle - based on every room's "isUnderConstruction" flag
            /// </summary>
            public int GetConstructionsCount()
            {
                int constructions = 0;
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].IsUnderConstruction)
                    {
                        constructions++;
                    }
                }

                return constructions;
            }

            /// <summary>
            /// Gets the quantity of the resource in the Castle based on input resourceType parameter
            /// </summary>
            public int GetResourceTypeQuantity(string resourceType)
            {
                for (int i = 0; i < _castleRawData.ResourcesList.Count; i++)
                {
                    if (_castleRawData.ResourcesList[i].ResourceType == resourceType)
                    {
                        // Returns the first matching entry, and 0 when the type is missing.
                        return _castleRawData.ResourcesList[i].Quantity;
                    }
                }

                return 0;
            }

			/// <summary>
			/// Gets the quantity of desired resource in all rooms (in rooms that produces that kind of resource)
			/// </summary>
			public int GetResourceTypeTotalQuantityInProductionRooms(string resourceType)
			{
				int totalAmount = 0;

				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.TAX_COLLECTOR || _castleRawData.RoomsList[i].Type == CastleData.RoomType.ALCHEMICAL_WORKSHOP)
                    {
                        // A room of a production type that is not a ProductionRoomData is skipped
                        // silently here. The list getters below log that case instead.
                        CastleData.ProductionRoomData roomData = _castleRawData.RoomsList[i] as CastleData.ProductionRoomData;

                        if (roomData != null)
                        {
                            // Counts only resources waiting to be collected in production rooms,
                            // not the castle's stored resources.
                            if (roomData.ResourceToCollect.ResourceType == resourceType)
                            {
                                totalAmount = totalAmount + roomData.ResourceToCollect.Quantity;
                            }
                        }
                    }
				}

				return totalAmount;
			}

			/// <summary>
			/// Gets the quantity of desired resource in storage room
			/// </summary>
			public int GetResourceTypeQuantityInStorageRoom(string resourceType, string roomName)
			{
				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
					// The first room with this name that holds this resource answers. A room that
					// is not a storage room, or lacks the resource, falls through to 0.
					if(_castleRawData.RoomsList[i].Name == roomName) {
						CastleData.StorageRoomData roomData = _castleRawData.RoomsList[i] as CastleData.StorageRoomData;

						if(roomData != null) {
							for ( int j = 0; j < roomData.ResourcesList.Count; j++)
							{
								if (roomData.ResourcesList[j].ResourceType == resourceType)
								{
									return roomData.ResourcesList[j].Quantity;
								}
							}
						}
					}
				}

				return 0;
			}

			/// <summary>
			/// Gets the resource quantity in the production room
			/// </summary>
			public int GetResourceTypeQuantityInProductionRoom(string roomName)
			{				
				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
					if (_castleRawData.RoomsList[i].Name == roomName)
					{
						CastleData.ProductionRoomData roomData = _castleRawData.RoomsList[i] as CastleData.ProductionRoomData;
						
						if (roomData != null)
						{
							// The first production room with this name answers. An unknown name,
							// or a room of another class, gives 0.
							return roomData.ResourceToCollect.Quantity;
						}
					}
				}

				return 0;
			}

            /// <summary>
            /// Gets the list of player ammo stored in castle
            /// </summary>
            public List<CastleData.AmmoStoredData> GetAmmoStoredList()
            {
                // Returns the live list, not a copy, so changes made through it bypass the writer
                // and send no refresh.
                return _castleRawData.AmmoStoredList;
            }

            /// <summary>
            /// Gets the list of player projectile upgrades stored in castle
            /// </summary>
            public List<CastleData.AmmoLevelsData> GetAmmoLevelsList()
            {
                return _castleRawData.AmmoLevelsList;
            }

            /// <summary>
            /// Gets the list of ammo production nowadays
            /// </summary>
            public List<CastleData.AmmoProductionData> GetAmmoProductionList()
            {
                return _castleRawData.AmmoProductionList;
            }

            /// <summary>
            /// Gets start timestamp of ammo production.
            /// </summary>
            public DateTime GetProductionStartTimeStamp()
            {
                return _castleRawData.AmmoProductionStartTimestamp;
            }

            /// <summary>
            /// Gets the amount of maximum Ammo capacity (max ammo capacity from all rooms)
            /// </summary>
            public int GetTotalAmmoCapacity()
            {
                int capacity = 0;
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.AMMO_STORAGE)
                    {
                        // Sums the capacity of each storage room at its current level. Rooms of
                        // any other type add nothing.
                        capacity += Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(_castleRawData.RoomsList[i].BalconomyId, _castleRawData.RoomsList[i].Level).capacity;
                    }
                }

                return capacity;
            }

            /// <summary>
            /// Gets the total capacity of the projectiles stored in the Castle. Used for checking if a player has enough space to research new projectiles
            /// </summary>
            public int GetAmmoCapacityInStorage()
            {
                int capacity = 0;
                for (int i = 0; i < _castleRawData.AmmoStoredList.Count; i++)
                {
                    int projectilesAmount = _castleRawData.AmmoStoredList[i].projectileAmount;
                    // Each entry uses its own stored level. For example, 5 projectiles with a
                    // storageSpace of 2 add 10 to the total.
                    int projectileCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(_castleRawData.AmmoStoredList[i].projectileId), _castleRawData.AmmoStoredList[i].projectileLevel).storageSpace;

                    capacity += projectilesAmount * projectileCapacity;
                }

                return capacity;
            }

            /// <summary>
            /// Gets the total capacity of the projectiles in the production of the Castle. Used for checking if a player has enough space to research new projectiles
            /// </summary>
            public int GetAmmoCapacityInProduction()
            {
                int capacity = 0;
                for (int i = 0; i < _castleRawData.AmmoProductionList.Count; i++)
                {
                    int projectilesAmount = _castleRawData.AmmoProductionList[i].projectileAmount;
                    // Uses the current level from the upgrades list, not a level stored per queue
                    // entry, so a finished research changes the space of ammo already queued. For
                    // example, 4 queued at a storageSpace of 3 counts as 12.
                    int projectileCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(_castleRawData.AmmoProductionList[i].projectileId), GetProjectileLevel(_castleRawData.AmmoProductionList[i].projectileId)).storageSpace;
                    
                    capacity += projectilesAmount * projectileCapacity;
                }

                return capacity;
            }

            /// <summary>
            /// Get the current level of a desired projectile from the projectile upgrades storage
            /// </summary>
            public int GetProjectileLevel(string projectileID)
            {
                string rawProjecileID = Singleton.ProjectileManager.GetRawProjectileID(projectileID);

                for (int i = 0; i < _castleRawData.AmmoLevelsList.Count; i++)
                {
                    if (_castleRawData.AmmoLevelsList[i].ProjectileId == rawProjecileID)
                    {
                        // Compared by raw id, so every variant of a projectile shares one level. A
                        // projectile missing from the list counts as level 0.
                        return _castleRawData.AmmoLevelsList[i].ProjectileLevel;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Gets the list of rooms that are under construction.
            /// </summary>
            public List<CastleData.RoomData> GetUnderConstructionRoomsList()
            {
                // A new list is built on each call, but it holds the live room objects.
                List<CastleData.RoomData> underConstructionRoomList = new List<CastleData.RoomData>();

                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
                    if (_castleRawData.RoomsList[i].IsUnderConstruction)
					{
						underConstructionRoomList.Add(_castleRawData.RoomsList[i]);
					}
				}

                return underConstructionRoomList;
            }

			/// <summary>
			/// Get rooms that can store an input resource type
			/// </summary>
			public List<CastleData.StorageRoomData> GetStorageRoomsListForResourceType(ResourceManager.ResourceType resourceType)
			{
				List<CastleData.StorageRoomData> outList = new List<CastleData.StorageRoomData>();

				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
					// The throne appears in both the GOLD and MANA lists. Any other resource type
					// gives an empty list.
					if(resourceType == ResourceManager.ResourceType.GOLD)
					{
						switch(_castleRawData.RoomsList[i].Type)
						{
							case CastleData.RoomType.TREASURY_VAULT:
							case CastleData.RoomType.THRONE:
							{
								CastleData.StorageRoomData roomData = _castleRawData.RoomsList[i] as CastleData.StorageRoomData;

								if(roomData != null)
								{
									outList.Add(roomData);
								}
								else
								{
									DebugUtils.LogError("Unsuccesful storage room cast! Call jsmith!");
								}
							}
							break;
						}
					}
					else if(resourceType == ResourceManager.ResourceType.MANA)
					{
						switch(_castleRawData.RoomsList[i].Type)
						{
							case CastleData.RoomType.MANA_POTION_STORAGE:
							case CastleData.RoomType.THRONE:
							{
								CastleData.StorageRoomData roomData = _castleRawData.RoomsList[i] as CastleData.StorageRoomData;

								if(roomData != null)
								{
									outList.Add(roomData);
								}
								else
								{
									DebugUtils.LogError("Unsuccesful storage room cast! Call jsmith!");
								}
							}
							break;
						}
					}
				}

				return outList;
			}

            /// <summary>
            /// Get rooms that produce any resource in the Castle
            /// </summary>
            public List<CastleData.ProductionRoomData> GetProductionRoomsList()
            {
                List<CastleData.ProductionRoomData> outList = new List<CastleData.ProductionRoomData>();

                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    switch (_castleRawData.RoomsList[i].Type)
                    {
                        case CastleData.RoomType.TAX_COLLECTOR:
                        case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
                            {
                                CastleData.ProductionRoomData roomData = _castleRawData.RoomsList[i] as CastleData.ProductionRoomData;

                                if (roomData != null)
                                {
                                    outList.Add(roomData);
                                }
                                else
                                {
                                    DebugUtils.LogError("Unsuccesful production room cast! Call jsmith!");
                                }
                            }
                            break;
                    }
                }

                return outList;
            }

            /// <summary>
            /// Helper method for determining if the input room is a fortification (so we can skip taxes for them)
            /// </summary>
            public bool IsThisRoomFortification(string roomName)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    // Only the first room with this name decides the result, and an unknown name
                    // counts as not a fortification.
                    if (_castleRawData.RoomsList[i].Name == roomName)
                    {
                        switch(_castleRawData.RoomsList[i].Type)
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
                            case CastleData.RoomType.FORTIFICATIONS_BRIDGE_LEFT:
                            case CastleData.RoomType.FORTIFICATIONS_BRIDGE_RIGHT:
                            case CastleData.RoomType.FORTIFICATIONS_COPING:
                            case CastleData.RoomType.FORTIFICATIONS_ROOF1:
                            case CastleData.RoomType.FORTIFICATIONS_BIGTOWER:
                                return true;
                            default:
                                return false;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Gets the research data from the raw castle data
            /// </summary>
            public CastleDataManager.CastleData.AmmoResearchData GetResearchData()
            {
                return _castleRawData.AmmoResearch;
            }

            #endregion
        }

        /// <summary>
        /// The CastleDataWriter class provides access to modify castle data to other objects in the game by cree[ping]
        /// the CastleData to modyfing methods
        /// NOTE: this is the main interface for writing castle data, other classes should not access castle data directly,
        /// because in that way we won't be able to control integrity of savegame
        /// </summary>
        public class CastleDataWriter
        {
            #region Private Data Members
            private CastleData _castleRawData;
            #endregion

            /// <summary>
            /// Castle data manager writer has to be initialized via constructor - no weak objects!
            /// </summary>
            public CastleDataWriter(CastleData castleRawData)
            {
                _castleRawData = castleRawData;
            }

            /// <summary>
            /// Check if Castle Data Manager was initialized
            /// </summary>
            public bool IsInitialized()
            {
                // Null only when the constructor was given null data.
                if (_castleRawData == null)
                {
                    return false;
                }

                return true;
            }
            
            #region Public Methods

            /// <summary>
            /// Adds a new room with certain type, level and with certain layout id
            /// </summary>
            /// <param name="roomType">Type of the room.</param>
            /// <param name="roomLevel">Level of the room.</param>
            /// <param name="roomLayoutId">Room layout identifier.</param>
            public CastleData.RoomData AddNewRoom(CastleData.RoomType roomType, int roomLevel, int roomLayoutId)
            {
                CastleData.RoomData roomData;

                switch (roomType)
                {
                    // These types keep per-room resource lists, the production types keep a
                    // resource to collect, and every other type uses the plain room data.
                    case CastleData.RoomType.THRONE:
                    case CastleData.RoomType.TREASURY_VAULT:
                    case CastleData.RoomType.MANA_POTION_STORAGE:
                        roomData = new CastleData.StorageRoomData(roomType, roomLevel, roomLayoutId);
                        break;
                    case CastleData.RoomType.TAX_COLLECTOR:
                    case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
                        roomData = new CastleData.ProductionRoomData(roomType, roomLevel, roomLayoutId);
                        break;
                    default:
                        roomData = new CastleData.RoomData(roomType, roomLevel, roomLayoutId);
                        break;
                }

                // The room is added to the rooms list only. Its layout position is added
                // separately through ChangeRoomPosition.
                _castleRawData.RoomsList.Add(roomData);

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);

                return roomData;
            }

            /// <summary>
            /// Removes a certain room. Usful for some specific cases, for example we need to get back some resources in case of removing room because of wrong placement
            /// </summary>
            /// <param name="roomToRemove">Room to remove.</param>
            public void RemoveRoom(CastleData.RoomData roomToRemove)
            {
                // The room is removed from both the rooms list and the active layout.
                _castleRawData.RoomsList.Remove(roomToRemove);

                // Remove room from layout positions
                for (int i = 0; i < _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Count; i++)
                {
                    if (_castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions[i].RoomID == roomToRemove.RoomLayoutID)
                    {
						_castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.RemoveAt(i);
                    }
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
            }

            /// <summary>
            /// Changes the position of the room. If we already have saved room position, method will change position, if not - new data will be added
            /// </summary>
            public void ChangeRoomPosition(int roomLayoutId, Vector2 position)
            {
                for (int i = 0; i < _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Count; i++)
                {
                    if (_castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions[i].RoomID == roomLayoutId)
                    {
                        _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions[i].Position = position;
                        Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
                        return;
                    }
                }

                _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Add(new CastleData.RoomsLayout.RoomPosition(roomLayoutId, position));
                // Keeps the positions ordered by RoomID after each new entry. Updating an existing
                // entry does not change its id, so no sort is needed on that path.
                _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Sort((x, y) => x.RoomID.CompareTo(y.RoomID));
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
            }

            /// <summary>
            /// When we start construction, it is marked with the actual timestamp and with a flag isUnderConstruction
            /// </summary>
            public void StartRoomConstruction(string roomName)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Name == roomName)
                    {
                        // Every room carrying this name is marked, not only the first one, and the
                        // refresh is sent even if no room matched.
                        _castleRawData.RoomsList[i].BuildingStartTimestamp = Singleton.TimeMachine.GetRealUtcTime();
                        _castleRawData.RoomsList[i].IsUnderConstruction = true;
                    }
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
            }

            /// <summary>
            /// After finishing construction, but usually after expirintg construction timer in an object, this method can be called to clear the timestamp and raise 'under construction' flag
            /// </summary>
            public void FinishRoomConstruction(string roomName)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Name == roomName)
                    {
                        // Clears the construction state and raises the level by one. Only the
                        // first room with this name is finished, and nothing is announced if none
                        // matches.
                        _castleRawData.RoomsList[i].BuildingStartTimestamp = new DateTime();
                        _castleRawData.RoomsList[i].IsUnderConstruction = false;
                        _castleRawData.RoomsList[i].Level++;
                        Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
                        return;
                    }
                }
            }

            /// <summary>
            /// If castle room can't be builded (not enough resource for example or player changed his mind) method can be called to clear construction data in casle room
            /// if that room wasn't builded yet and only layout exist, we will clear the room completly, so the scene objects will be destroyed too
            /// </summary>
            public void CancelRoomConstruction(string roomName)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Name == roomName)
                    {
                        // This is an upgrade, not the whole new building
                        if (_castleRawData.RoomsList[i].Level > 0)
                        {
                            _castleRawData.RoomsList[i].BuildingStartTimestamp = new DateTime();
                            _castleRawData.RoomsList[i].IsUnderConstruction = false;
                        }
                        // Whole room is gone
                        else
                        {
                            // Remove room from layout positions
                            for (int j = 0; j < _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Count; j++)
                            {
                                if (_castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions[j].RoomID == _castleRawData.RoomsList[i].RoomLayoutID)
                                {
                                    _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.RemoveAt(j);
                                }
                            }

                            // The room is removed at index i, and the method returns straight
                            // after, so the loop never continues over the shifted list.
                            _castleRawData.RoomsList.RemoveAt(i);                            
                        }

                        Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
                        return;
                    }
                }
            }

			/// <summary>
			/// Forces the building to be finished instantly and will be builded.
			/// </summary>
			public void ImmediatlyFinishBuildingRoom(string roomName)
			{
				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
					if(_castleRawData.RoomsList[i].Name == roomName)
					{
						// Every room with this name gets the new timestamp, whether or not it is
						// under construction.
						_castleRawData.RoomsList[i].BuildingStartTimestamp = Singleton.TimeMachine.GetRealUtcTime().AddYears(-2);
					}
				}
			
				Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
			}

			/// <summary>
			/// Forces all buildings to be finished instantly.
			/// </summary>
			public void ImmediatlyFinishAllBuildings()
			{
				for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
				{
					if(_castleRawData.RoomsList[i].IsUnderConstruction == true)
					{
						// Only rooms that are flagged as under construction are changed.
						_castleRawData.RoomsList[i].BuildingStartTimestamp = Singleton.TimeMachine.GetRealUtcTime().AddYears(-2);
					}
				}

				Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.ROOMS);
			}

			/// <summary>
			/// Sets resource quantity in the desired storage room
			/// </summary>
			public void SetResourcesInStorageRoom(string resourceType, int quantity, CastleData.StorageRoomData room)
			{
				for (int i = 0; i < room.ResourcesList.Count; i++)
				{
					if (room.ResourcesList[i].ResourceType == resourceType)
					{
						room.ResourcesList[i].Quantity = quantity;
						// Only an existing entry is updated. An unknown resource type is ignored,
						// and no refresh is sent.
						return;
					}
				}
			}

            /// <summary>
            /// Adds certain quantity of certain resource into the castle resources storage
            /// </summary>
            public void AddResourceQuantity(string resourceType, int quantity)
            {
                for (int i = 0; i < _castleRawData.ResourcesList.Count; i++)
                {
                    if (_castleRawData.ResourcesList[i].ResourceType == resourceType)
                    {
                        _castleRawData.ResourcesList[i].Quantity += quantity;
                        Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.RESOURCES);
                        return;
                    }
                }

                // An unknown resource type gets a new entry holding the given quantity. The
                // quantity is added as given, without any bounds check.
                _castleRawData.ResourcesList.Add(new CastleData.StorageResorcesData(quantity, resourceType));
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.RESOURCES);
            }

            /// <summary>
            /// Sets the boost finish time.
            /// </summary>
            /// <param name="finishTime">Finish time.</param>
            public void SetBoostFinishTime(CastleData.ProductionRoomData roomRef, DateTime finishTime)
            {
                // No refresh is announced, so listeners are not told about this change.
                roomRef.BoostFinishTime = finishTime;
            }

            /// <summary>
            /// Sets the quantity of the resource in the room after collecting adds 0 to the resource collected
            /// </summary>
            public void SetProductionRoomResourceQuantity(CastleData.ProductionRoomData roomRef, int quantityToAdd)
            {
                // Replaces the stored quantity instead of adding to it, and stamps the collect
                // time with the current real UTC time.
                roomRef.ResourceToCollect.Quantity = (quantityToAdd);
                roomRef.LastCollectTime = Singleton.TimeMachine.GetRealUtcTime();
            }

            /// <summary>
            /// Sets timestamp of collecting the resource in the room, based on current timestamp. Should be called after collecting resource in production room
            /// </summary>
            public void SetProductionRoomLastCollectTime(CastleData.ProductionRoomData roomRef, DateTime lastCollectTime)
            {
                roomRef.LastCollectTime = lastCollectTime;
            }

            /// <summary>
            /// Return projectile to the storage
            /// </summary>
            public void AddProjectileToStorage(ProjectileManager.BaseProjectileData projectileRef)
            {
                // A stored entry is matched by both id and level, so the same projectile at two
                // levels is kept as two separate entries. The owner id is only set when a new
                // entry is created.
                CastleData.AmmoStoredData sameProjectileData = _castleRawData.AmmoStoredList.Find(x => x.projectileId == projectileRef.ID && x.projectileLevel == projectileRef.Level);
                
                if (sameProjectileData != null)
                {
                    sameProjectileData.projectileAmount++;
                }
                else
                {
                    CastleData.AmmoStoredData newProjectile = new CastleData.AmmoStoredData();
                    newProjectile.projectileAmount = 1;
                    newProjectile.projectileId = projectileRef.ID;
                    newProjectile.projectileLevel = projectileRef.Level;
                    newProjectile.ownerId = projectileRef.OwnerID;

                    _castleRawData.AmmoStoredList.Add(newProjectile);
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Takes projectile from the storage
            /// </summary>
            public void RemoveProjectileFromStorage(string ammoTypeId)
            {
                // Matches by id only, so the first entry with that id is decremented whatever its
                // level. The entry is dropped once its amount reaches 0 or below.
                CastleData.AmmoStoredData sameProjectileData = _castleRawData.AmmoStoredList.Find(x => x.projectileId == ammoTypeId);

                if (sameProjectileData != null)
                {
                    sameProjectileData.projectileAmount--;
                    if (sameProjectileData.projectileAmount <= 0)
                    {
                        _castleRawData.AmmoStoredList.Remove(sameProjectileData);
                    }
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Removes all projectiles from storage
            /// </summary>
            public void RemoveAllProjectilesFromStorage()
            {
                _castleRawData.AmmoStoredList.Clear();
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Adds projectile to production list
            /// </summary>
            public void AddProjectileToProductionQueue(ProjectileManager.BaseProjectileData projectileRef)
            {
                CastleData.AmmoProductionData newProductionData = new CastleData.AmmoProductionData();
                newProductionData.projectileAmount = projectileRef.Amount;
                newProductionData.projectileId = projectileRef.ID;

                _castleRawData.AmmoProductionList.Add(newProductionData);
                // Merges the new entry into the previous one if both have the same projectile id,
                // so adding the same ammo twice in a row grows a single queue entry.
                TryToMergeSomethingInQueue();

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Removes projectile from production queue.
            /// </summary>
            /// <returns><c>true</c>, if projectile from production queue was removed, <c>false</c> otherwise.</returns>
            /// <param name="projectileRef">Projectile reference.</param>
            /// <param name="iIndexInQueue">Projectile index in queue.</param>
            public bool RemoveProjectileFromProductionQueue(ProjectileManager.BaseProjectileData projectileRef, int iIndexInQueue)
            {
                if(iIndexInQueue < 0 || iIndexInQueue >= _castleRawData.AmmoProductionList.Count)
                {
                    return false;
                }

                // The index must still point at the same projectile id. Otherwise nothing is
                // changed and false is returned, which guards against a queue that changed after
                // the index was taken.
                if(_castleRawData.AmmoProductionList[iIndexInQueue].projectileId != projectileRef.ID)
                {
                    return false;
                }

                _castleRawData.AmmoProductionList[iIndexInQueue].projectileAmount -= 1;
                
                if (_castleRawData.AmmoProductionList[iIndexInQueue].projectileAmount <= 0)
                {
                    _castleRawData.AmmoProductionList.RemoveAt(iIndexInQueue);
                    // Removing an entry can bring two entries with the same id next to each other,
                    // so they are merged again.
                    TryToMergeSomethingInQueue();
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);

                return true;
            }

            /// <summary>
            /// Tries to merge something in projectiles queue - merge projectiles of the same type
            /// </summary>
            private void TryToMergeSomethingInQueue()
            {
                // Walks backwards so that RemoveAt(i) only shifts entries already visited. Only
                // neighbouring entries with the same id are merged, and queue order is kept. For
                // example, [A×2, A×3, B×1] becomes [A×5, B×1], while [A×2, B×1, A×3] is left
                // unchanged.
                for (int i = _castleRawData.AmmoProductionList.Count - 1; i >= 1; i--)
                {
                    // If this projectile existed in production
                    if (_castleRawData.AmmoProductionList[i].projectileId == _castleRawData.AmmoProductionList[i - 1].projectileId)
                    {
                        // Merge both projectiles into the one that was added earlier
                        _castleRawData.AmmoProductionList[i - 1].projectileAmount += _castleRawData.AmmoProductionList[i].projectileAmount;
                        // And remove the later one
                        _castleRawData.AmmoProductionList.RemoveAt(i);
                    }
                }
            }

            /// <summary>
            /// Sets the ammo production start timestamp. Should be done after confirming item by player and only
            /// </summary>
            public void SetAmmoProductionStartTimestamp(DateTime newTimestamp)
            {
                // No refresh is sent here.
                _castleRawData.AmmoProductionStartTimestamp = newTimestamp;
            }

            /// <summary>
            /// Simply refreshes ammo for player
            /// </summary>
            public void RefreshPlayerAmmo()
            {
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Starts the projectile efficency research in the Research Station
            /// </summary>
            public void StartProjectileResearch(string projectileId, int researchedLevel)
            {
                _castleRawData.AmmoResearch.projectileId = projectileId;
                _castleRawData.AmmoResearch.projectileLevel = researchedLevel;
                _castleRawData.AmmoResearch.researchStartTimestamp = Singleton.TimeMachine.GetRealUtcTime();
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Clears the projectile research
            /// </summary>
            public void ClearProjectileResearch()
            {
                // A new empty research record replaces the old one, so its id, level and start
                // time all go back to their defaults.
                _castleRawData.AmmoResearch = new CastleDataManager.CastleData.AmmoResearchData();
                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// Finishes the projectile research
            /// </summary>
            public void FinishProjectileResearch(string projectileId, int newProjectileLevel)
            {
                for (int i = 0; i < _castleRawData.AmmoLevelsList.Count; i++)
                {
                    // Every entry with this id is updated. An id that is not in the list is not
                    // added.
                    if (_castleRawData.AmmoLevelsList[i].ProjectileId == projectileId)
                    {
                        _castleRawData.AmmoLevelsList[i].ProjectileLevel = newProjectileLevel;
                    }
                }

                Singleton.DataManager.CastleManager.CallCastleDataRefresh(CastleRefreshDataType.AMMO);
            }

            /// <summary>
            /// After finishing or repeating research, this method will upgrade projectile already stored in player's projectiles
            /// </summary>
            public void TryToUpgradeStoredProjectileInPlayersList(string upgradedProjectileId, int upgradedProjectileLevel)
            {
                // Only the first stored entry with this id gets the new level, and its amount is
                // left as it is.
                CastleData.AmmoStoredData castleProjectile = _castleRawData.AmmoStoredList.Find(x => x.projectileId == upgradedProjectileId);
                if (castleProjectile != null)
                {
                    castleProjectile.projectileLevel = upgradedProjectileLevel;
                }
            }

            #endregion
        }

        #endregion
    }

    public partial class BundlesDataManager
    {
        private BundlesChecksumData _data;

        public BundlesDataManager()
        {
        }

        public BundlesChecksumData Data
        {
            get
            {
                // Loads on first access only. A missing asset gives empty data with a non-null
                // list, so callers can iterate without a null check.
                LazyInit();
                return _data;
            }
        }

        private void LazyInit()
        {
            if (_data == null)
            {
                TextAsset bundlesConfigurationXML = Resources.Load(PathData.BundleConfigXMLPath, typeof(TextAsset)) as TextAsset;
                if (bundlesConfigurationXML != null)
                {
                    _data = XMLSerializer.DeserializeFromXMLTextAsset<BundlesChecksumData>(bundlesConfigurationXML, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
                }
                else
                {
                    _data = new BundlesChecksumData();
                    _data.BundlesList = new List<BundleCRCData>();
                }
            }
        }
    }

    public class Constants
    {
        /// <summary>
        /// Version of save file which is used
        /// </summary>
        static public float SaveVersion { get; private set; }


        /// <summary>
        /// Scale of GUI texture to be rendered in the game
        /// </summary>
        static public float GUIAtlasScale { get; private set; }

        /// <summary>
        /// Get default name of the creation used during first saveGame initialisation
        /// </summary>
        static public string DefaultCreationName { get; private set; }

        /// <summary>
        /// Tag for Editor Choice filter
        /// </summary>
        static public string FilterFlagEditorsChoice { get; private set; }

        static public string FilterFlagPrevEditorsChoice { get; private set; }

        /// <summary>
        /// Tag for Best Of filter
        /// </summary>
        static public string FilterFlagBestOf { get; private set; }

        /// <summary>
        /// Tag for Tutorial Publish filter
        /// </summary>
        static public string FilterFlagTutorialPublish { get; private set; }

        static public string[] PushTypes { get; private set; }

        /// <summary>
        /// The static constructor runs before any of these properties is first read, so they are
        /// never seen unset.
        /// </summary>
        static Constants()
        {
            SaveVersion = 0.1f;
            GUIAtlasScale = 0.01f;
            DefaultCreationName = "POPLVLNAMEUNNAMED";
            FilterFlagBestOf = "bestof";
            FilterFlagEditorsChoice = "editorsChoice";
            FilterFlagPrevEditorsChoice = "prevEditorsChoice";
            FilterFlagTutorialPublish = "tutorialPublish";
            PushTypes = new string[] { "P1", "P2", String.Empty, "L1", "L2", "C1", "C2", "F1", "F2", String.Empty, "E1", "E2", "E3", "E4", "C3", "C4", "F3", "F4" };
        }
    }

    public partial class CredentialsManager
    {
        private DataStructures.CredentialsRootData _credentialsDataRoot;
        private readonly bool ENCRYPTION = GetEncryption();
        private float CREDENTIALS_FILE_VERSION = 1.0f;

        #region Public Member Functions
        public string Email
        {
            get
            {
                return CredentialsDataRoot.CloudCredentials.email;
            }
        }

        public string Name
        {
            get
            {
                // The Facebook name is returned only when Facebook is in use; otherwise the cloud
                // name is returned.
                return CredentialsDataRoot.FacebookCredentials.useFacebook ? CredentialsDataRoot.FacebookCredentials.name : CredentialsDataRoot.CloudCredentials.name;
            }
        }

        public string Id
        {
            get
            {
                // The cloud id wins whenever it is non-empty; otherwise the Facebook id is
                // returned, even if Facebook is not in use.
                return string.IsNullOrEmpty(CredentialsDataRoot.CloudCredentials.id) ? CredentialsDataRoot.FacebookCredentials.id : CredentialsDataRoot.CloudCredentials.id;
            }
        }

        public string Password
        {
            get
            {
                return CredentialsDataRoot.CloudCredentials.pass;
            }
        }

        public bool IsSecured
        {
            get
            {
                // A Facebook sign-in always counts as secured, whatever the cloud flag says.
                if (CredentialsDataRoot.FacebookCredentials.useFacebook)
                {
                    return true;
                }

                return CredentialsDataRoot.CloudCredentials.isSecured;
            }
        }
        #endregion
        #region Facebook Support(temporary?)

        public bool isFacebookUser
        {
            get
            {
                return CredentialsDataRoot.FacebookCredentials.useFacebook;
            }
        }

        public bool DidUSerTriedToSignUsingFacebook
        {
            get
            {
                return CredentialsDataRoot.FacebookCredentials.firstTimeLogAsFacebookUser;
            }
        }


        public string PromoCodeToUse
        {
            get
            {
                // A user who is on Facebook, or who once tried to sign in with it, gets the
                // Facebook promo code.
                if (CredentialsDataRoot.FacebookCredentials.useFacebook || CredentialsDataRoot.FacebookCredentials.firstTimeLogAsFacebookUser)
                {
                    return CredentialsDataRoot.FacebookCredentials.promoCode;
                }

                return CredentialsDataRoot.CloudCredentials.promoCode;
            }

        }

        #endregion

        #region Private Methods

        private bool TryLoadCredentials(bool useEncryption, out DeserialziedCredentialsInfo outInfo)
        {
            // The encrypted file, or its backup copy, is always tried first.
            bool isSuccess = TryLoadCredentialsFromFileOrBackup(PathData.CredentialsDataFileEcr, PathData.CredentialsDataFileCopyEcr, true, out outInfo);
            // The encrypted data loaded even though encryption is off, so it is flagged to be
            // saved again in the chosen format.
            if (isSuccess && !useEncryption)
            {
                outInfo.RequiresReSave = true;
            }

            // With encryption on, the plain files are never read.
            if (useEncryption)
            {
                return isSuccess;
            }

            if (!isSuccess)
            {
                // The plain file and its copy are only a fallback when encryption is off and the
                // encrypted load failed.
                isSuccess = TryLoadCredentialsFromFileOrBackup(PathData.CredentialsDataFile, PathData.CredentialsDataFileCopy, false, out outInfo);
            }

            return isSuccess;
        }
        #endregion
    }
}
