/*
 * Holds the in-memory castle model: a CastleData record of rooms, layouts, ammo and resources,
 * with nested types that copy themselves from and back to the PlayerJSONProfile castle records.
 * Rooms come in three shapes: a plain RoomData, a StorageRoomData and a ProductionRoomData, with
 * the shape chosen by the loader from the room type. Each Deserialize runs a virtual
 * DeserializeInternal chain from base to subclass, then derives the fields the server does not
 * send. Timestamps cross the boundary as strings in the fixed invariant format "dd/MM/yyyy
 * HH:mm:ss", so whole seconds survive a round trip and fractions of a second do not. Room types
 * are stored and parsed by enum name.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public partial class DataManager
{
    public partial class CastleDataManager
    {
        /// <summary>
        /// Receives data from DataManager.ProfileManager and parses information to it's fields. After Downloading info is recieved from server all changes should be made in this class. Else data inconsistancy can occur.
        /// </summary>
        public class CastleData
        {
            /// <summary>
            /// Index into Layouts for the layout in use. Nothing in this class sets it, so it stays
            /// 0, which matches the single layout the loader builds.
            /// </summary>
            public int activeLayout;

            public List<AmmoLevelsData> AmmoLevelsList;

            public List<AmmoStoredData> AmmoStoredList;

            public List<AmmoProductionData> AmmoProductionList;
            public AmmoResearchData AmmoResearch;

            public List<RoomData> RoomsList;

            public List<RoomsLayout> Layouts;

            public List<StorageResorcesData> ResourcesList;

            /// <summary>
            /// Stays at the default DateTime when the profile sends an empty timestamp string,
            /// because the loader parses it only when present.
            /// </summary>
            public DateTime AmmoProductionStartTimestamp;

            /// <summary>
            /// Base room record. The loader uses the parameterless constructor and then
            /// Deserialize, while the three-argument constructor builds a fresh, finished room
            /// locally.
            /// </summary>
            public class RoomData
            {
                public string Name;
                public string BalconomyId;
                public RoomType Type;
                public int Level;
                public DateTime BuildingStartTimestamp;
                public int RoomLayoutID;
                public bool IsUnderConstruction;

                public RoomData()
                { }

                public RoomData(RoomType type, int level, int layoutId)
                {
                    Type = type;
                    Level = level;
                    RoomLayoutID = layoutId;
                    IsUnderConstruction = false;

                    // Name is built from the derived id and the layout slot, so an id "X" in slot
                    // 3 gives "X3". The layout id ties the room to its RoomPosition entry in the
                    // layout.
                    BalconomyId = GetRoomId(Type);
                    Name = BalconomyId + layoutId;
                }

                /// <summary>
                /// PLEASE MAKE SURE THAT YOU CALL ON SERVER RECIEVED INFO !!!!
                /// Never call UPDATE info of levels on castle after you upgraded level on this view !!!
                /// </summary>
                /// <param name="dataToDeserialize">Room data received from the server.</param>
                public void Deserialize(PlayerJSONProfile.CastleData.RoomData dataToDeserialize)
                {
                    // Order matters: the virtual step fills Type, Level and the other fields
                    // first, so the construction check and the id lookup below see the loaded
                    // values rather than defaults.
                    DeserializeInternal(dataToDeserialize);

                    // Not read from the server record; it is recomputed through CastleManager each
                    // time the room is loaded.
                    IsUnderConstruction = Singleton.CastleManager.IsRoomUnderConstruction(this);

                    BalconomyId = GetRoomId(Type);
                }
                protected virtual void DeserializeInternal(PlayerJSONProfile.CastleData.RoomData dataToDeserialize)
                {
                    Name = dataToDeserialize.name;
                    // Enum.Parse matches the stored name and throws ArgumentException for a name
                    // not in RoomType, which stops loading of the whole room list.
                    Type = (RoomType)Enum.Parse(typeof(RoomType), dataToDeserialize.roomType);
                    Level = dataToDeserialize.roomLevel;
                    // ParseExact throws FormatException unless the string matches the day-first,
                    // 24-hour pattern exactly. Unlike the other timestamps in this file, an empty
                    // value is not skipped here.
                    BuildingStartTimestamp = DateTime.ParseExact(dataToDeserialize.buildingStartTimestamp, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    RoomLayoutID = dataToDeserialize.layoutID;
                }

                [Obsolete("Do wyjebania")]
                public PlayerJSONProfile.CastleData.RoomData Serialize()
                {
                    PlayerJSONProfile.CastleData.RoomData serializedData = new PlayerJSONProfile.CastleData.RoomData();
                    return SerializeInternal(serializedData);
                }

                [Obsolete("Do wyjebania")]
                protected virtual PlayerJSONProfile.CastleData.RoomData SerializeInternal(PlayerJSONProfile.CastleData.RoomData serializedData)
                {
                    serializedData.layoutID = RoomLayoutID;
                    serializedData.name = Name;
                    // Writes the enum name, the same form DeserializeInternal parses, so the pair
                    // round-trips.
                    serializedData.roomType = Type.ToString();
                    serializedData.roomLevel = Level;
                    serializedData.buildingStartTimestamp = BuildingStartTimestamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    return serializedData;
                }

                /// <summary>
                /// Builds the replay record from the live fields only. The caller adds the position
                /// from the layout, and the timestamp and layout id are not carried over.
                /// </summary>
                public ReplayDataManager.CastleRoomData ReplaySerialize()
                {
                    ReplayDataManager.CastleRoomData serializedData = new ReplayDataManager.CastleRoomData();

                    serializedData.IsUnderConstruction = this.IsUnderConstruction;
                    serializedData.Name = this.Name;
                    serializedData.RoomLevel = this.Level;
                    serializedData.RoomType = this.Type.ToString();

                    return serializedData;
                }
            }

            /// <summary>
            /// Room that holds resource stock; the loader uses it for THRONE, TREASURY_VAULT and
            /// MANA_POTION_STORAGE.
            /// </summary>
            public class StorageRoomData : RoomData
            {
                /// <summary>
                /// THRONE gets two entries, MANA then GOLD, and each of the two vault types gets
                /// one. Any other type leaves the list empty.
                /// </summary>
                public List<StorageResorcesData> ResourcesList = new List<StorageResorcesData>();

                public StorageRoomData()
                { }

                public StorageRoomData(RoomType type, int level, int layoutId)
                {
                    Type = type;
                    Level = level;
                    RoomLayoutID = layoutId;
                    IsUnderConstruction = false;

                    BalconomyId = GetRoomId(Type);
                    Name = BalconomyId + layoutId;

                    ResourcesList = new List<StorageResorcesData>();
                    // Starting stock is always 0 here. This switch repeats the one in
                    // DeserializeInternal, so the two must list the same types and resources.
                    switch (type)
                    {
                        case RoomType.MANA_POTION_STORAGE:
                            ResourcesList.Add(new StorageResorcesData(0, "MANA"));
                            break;
                        case RoomType.TREASURY_VAULT:
                            ResourcesList.Add(new StorageResorcesData(0, "GOLD"));
                            break;
                        case RoomType.THRONE:
                            ResourcesList.Add(new StorageResorcesData(0, "MANA"));
                            ResourcesList.Add(new StorageResorcesData(0, "GOLD"));
                            break;
                    }
                    
                }


                protected override void DeserializeInternal(PlayerJSONProfile.CastleData.RoomData dataToDeserialize)
                {
                    base.DeserializeInternal(dataToDeserialize);

                    // The list is rebuilt with zero quantities on every load. No quantity is read
                    // from the server room record, so stock held in this list is not restored by
                    // Deserialize.
                    ResourcesList = new List<StorageResorcesData>();
                    switch (Type)
                    {
                        case RoomType.MANA_POTION_STORAGE:
                            ResourcesList.Add(new StorageResorcesData(0, "MANA"));
                            break;
                        case RoomType.TREASURY_VAULT:
                            ResourcesList.Add(new StorageResorcesData(0, "GOLD"));
                            break;
                        case RoomType.THRONE:
                            ResourcesList.Add(new StorageResorcesData(0, "MANA"));
                            ResourcesList.Add(new StorageResorcesData(0, "GOLD"));
                            break;
                    }
                }
            }

            /// <summary>
            /// Room that produces a resource over time; the loader uses it for TAX_COLLECTOR, which
            /// yields GOLD, and ALCHEMICAL_WORKSHOP, which yields MANA.
            /// </summary>
            public class ProductionRoomData : RoomData
            {
                public DateTime LastCollectTime;
                public DateTime BoostFinishTime;

                public StorageResorcesData ResourceToCollect;

                public ProductionRoomData()
                { }

                public ProductionRoomData(RoomType type, int level, int layoutId)
                {
                    Type = type;
                    Level = level;
                    RoomLayoutID = layoutId;
                    IsUnderConstruction = false;
                    BalconomyId = GetRoomId(Type);
                    Name = BalconomyId + layoutId;

                    // A newly built room starts both clocks at the current real UTC time from
                    // TimeMachine. No boost is active, and collection time counts from creation.
                    BoostFinishTime = LastCollectTime = Singleton.TimeMachine.GetRealUtcTime();

                    switch (type)
                    {
                        case RoomType.TAX_COLLECTOR:
                            ResourceToCollect = new StorageResorcesData(0, "GOLD");
                            break;
                        case RoomType.ALCHEMICAL_WORKSHOP:
                            ResourceToCollect = new StorageResorcesData(0, "MANA");
                            break;
                    }
                }

                protected override void DeserializeInternal(PlayerJSONProfile.CastleData.RoomData dataToDeserialize)
                {
                    base.DeserializeInternal(dataToDeserialize);

                    // An empty string keeps the existing value. For a room made with the
                    // parameterless constructor, that value is the default DateTime, not the
                    // current time.
                    if (!string.IsNullOrEmpty(dataToDeserialize.lastCollectTime))
                    { 
                        LastCollectTime = DateTime.ParseExact(dataToDeserialize.lastCollectTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                    
                    if (!string.IsNullOrEmpty(dataToDeserialize.boostFinishTime))
                    {
                        BoostFinishTime = DateTime.ParseExact(dataToDeserialize.boostFinishTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }

                    // Only the two production types get a ResourceToCollect; any other type leaves
                    // it null. SerializeInternal reads its Quantity, so it needs one of these two
                    // types.
                    switch (Type)
                    {
                        case RoomType.TAX_COLLECTOR:
                            // The server quantity becomes the pending amount; for example,
                            // resourceProdQuantity 120 on a TAX_COLLECTOR gives 120 GOLD to
                            // collect.
                            ResourceToCollect = new StorageResorcesData(dataToDeserialize.resourceProdQuantity, "GOLD");
                            break;
                        case RoomType.ALCHEMICAL_WORKSHOP:
                            ResourceToCollect = new StorageResorcesData(dataToDeserialize.resourceProdQuantity, "MANA");
                            break;
                    }
                }

                [Obsolete("Do wyjebania")]
                protected override PlayerJSONProfile.CastleData.RoomData SerializeInternal(PlayerJSONProfile.CastleData.RoomData serializedData)
                {
                    // Base fields are written first onto the same record and the production fields
                    // are added after, so the result carries both.
                    PlayerJSONProfile.CastleData.RoomData rData = base.SerializeInternal(serializedData);

                    rData.boostFinishTime = BoostFinishTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    rData.lastCollectTime = LastCollectTime.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    rData.resourceProdQuantity = ResourceToCollect.Quantity;

                    return rData;
                }
            }

            /// <summary>
            /// Amount of one resource, keyed by its name string, such as "GOLD" or "MANA" as used
            /// in this file.
            /// </summary>
            public class StorageResorcesData
            {
                public int Quantity;
                public string ResourceType = string.Empty;

                public StorageResorcesData()
                { }

                public StorageResorcesData(int quant, string type)
                {
                    ResourceType = type;
                    Quantity = quant;
                }
            }

            public class AmmoLevelsData
            {
                public int ProjectileLevel;
                public string ProjectileId = string.Empty;

                public AmmoLevelsData()
                { }

                /// <summary>
                /// Copies both fields into the passed profile record. Deserialize is the exact
                /// reverse, so a round trip keeps the id and level unchanged.
                /// </summary>
                public void Serialize( ref PlayerJSONProfile.CastleData.AmmoLevelsData dataToSerialize)
                {
                    dataToSerialize.projectileId = ProjectileId;
                    dataToSerialize.projectileLevel = ProjectileLevel;
                }

                public void Deserialize(PlayerJSONProfile.CastleData.AmmoLevelsData dataToDeserialize)
                {
                    ProjectileId = dataToDeserialize.projectileId;
                    ProjectileLevel = dataToDeserialize.projectileLevel;
                }
            }

            /// <summary>
            /// Stored stock of one projectile at one level, tagged with an owner id; Serialize and
            /// Deserialize copy all four fields both ways.
            /// </summary>
            public class AmmoStoredData
            {
                public int projectileLevel;
                public int projectileAmount;

                public string projectileId = string.Empty;
                public string ownerId = string.Empty;

                public AmmoStoredData()
                { }

                public void Serialize(ref PlayerJSONProfile.CastleData.AmmoStoredData dataToSerialize)
                {
                    dataToSerialize.projectileId = projectileId;
                    dataToSerialize.ownerId = ownerId;
                    dataToSerialize.projectileLevel = projectileLevel;
                    dataToSerialize.projectileAmount = projectileAmount;
                }

                public void Deserialize(PlayerJSONProfile.CastleData.AmmoStoredData dataToDeserialize)
                {
                    projectileId = dataToDeserialize.projectileId;
                    ownerId = dataToDeserialize.ownerId;
                    projectileLevel = dataToDeserialize.projectileLevel;
                    projectileAmount = dataToDeserialize.projectileAmount;
                }
            }

            /// <summary>
            /// Queued production of one projectile type by amount, copied field for field to and
            /// from the profile record.
            /// </summary>
            public class AmmoProductionData
            {
                public int projectileAmount;

                public string projectileId = string.Empty;

                public AmmoProductionData()
                { }

                public void Serialize(ref PlayerJSONProfile.CastleData.AmmoProductionData dataToSerialize)
                {
                    dataToSerialize.projectileId = projectileId;
                    dataToSerialize.projectileAmount = projectileAmount;
                }

                public void Deserialize(PlayerJSONProfile.CastleData.AmmoProductionData dataToDeserialize)
                {
                    projectileId = dataToDeserialize.projectileId;
                    projectileAmount = dataToDeserialize.projectileAmount;
                }
            }

            public class AmmoResearchData
            {
                public int projectileLevel;
                public DateTime researchStartTimestamp;

                public string projectileId = string.Empty;

                public AmmoResearchData()
                { }

                /// <summary>
                /// Always writes the timestamp, so an unset research time is saved as the default
                /// DateTime in the fixed format.
                /// </summary>
                public PlayerJSONProfile.CastleData.AmmoResearchData Serialize()
                {
                    PlayerJSONProfile.CastleData.AmmoResearchData serializedResearch = new PlayerJSONProfile.CastleData.AmmoResearchData();

                    serializedResearch.projectileId = projectileId;
                    serializedResearch.projectileLevel = projectileLevel;
                    serializedResearch.researchStartTimestamp = researchStartTimestamp.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    return serializedResearch;
                }

                public void Deserialize(PlayerJSONProfile.CastleData.AmmoResearchData dataToDeserialize)
                {
                    projectileId = dataToDeserialize.projectileId;
                    projectileLevel = dataToDeserialize.projectileLevel;
                    // An empty timestamp keeps the current value instead of throwing, unlike
                    // RoomData's building timestamp.
                    if (!string.IsNullOrEmpty(dataToDeserialize.researchStartTimestamp))
                    {
                        researchStartTimestamp = DateTime.ParseExact(dataToDeserialize.researchStartTimestamp, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                }
            }

            /// <summary>
            /// Positions of rooms in one layout, matched to rooms by RoomData.RoomLayoutID.
            /// </summary>
            public class RoomsLayout
            {
                public List<RoomPosition> RoomPositions = new List<RoomPosition>();

                public bool TryGetRoomPosition(int roomID, out Vector2 position)
                {
                    // List.Find returns the first match, so when two entries share an ID, the
                    // later one is never found.
                    RoomPosition roomPosition = RoomPositions.Find(x => x.RoomID == roomID);
                    // A missing ID yields Vector2.zero and false. Callers must check the return
                    // value, since zero is also a valid position.
                    position = roomPosition != null ? roomPosition.Position : Vector2.zero;
                    return roomPosition != null;
                }

                public class RoomPosition
                {
                    public int RoomID;
                    public Vector2 Position;

                    public RoomPosition(int id, Vector2 pos)
                    {
                        RoomID = id;
                        Position = pos;
                    }
                }
            }

            /// <summary>
            /// Names, not numbers, go into the profile and replay data in this file and are read
            /// back with Enum.Parse. Renaming a member breaks loading of saved rooms of that type.
            /// </summary>
            public enum RoomType
            {
                BASE_ROOM,
                THRONE,
                ARCHER,
                CANNON,
                TAX_COLLECTOR,
                TREASURY_VAULT,
                ALCHEMICAL_WORKSHOP,
                MANA_POTION_STORAGE,
                BUILDER,
                ARMORY,
                AMMO_STORAGE,
                CATAPULT_WORKSHOP,
                LABORATORY,
                ACADEMY_OF_MAGIC,
                EMPTY_ROOM,
                FORTIFICATIONS_WALL_LEFT,
                FORTIFICATIONS_WALL_RIGHT,
                FORTIFICATIONS_ROOFTOP_LEFT,
                FORTIFICATIONS_ROOFTOP_RIGHT,
                FORTIFICATIONS_ROOF,
                FORTIFICATIONS_ROOM_LEFT,
                FORTIFICATIONS_ROOM_RIGHT,
                FORTIFICATIONS_TOWER_LEFT,
                FORTIFICATIONS_TOWER_RIGHT,
                FORTIFICATIONS_BRIDGE_LEFT,
                FORTIFICATIONS_BRIDGE_RIGHT,
                FORTIFICATIONS_COPING,
                FORTIFICATIONS_ROOF1,
                FORTIFICATIONS_BIGTOWER,
                DEFENCE_FIELD_SPEED,
                SHOOTING_HOMING_MISSILE,
                SHOOTING_ANTI_ALTILERY,
                SHOOTING_LASER_RAY,
                EXPLORER
            }

        }
    }
}
