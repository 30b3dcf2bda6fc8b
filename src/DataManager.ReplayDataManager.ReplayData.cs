/*
 * Defines a recorded battle replay and how it maps to XML. The root holds enemy and score
 * attributes, the castle's rooms, per-object movement frames, the catapult's frames with hit
 * points, and a list of timed events of several kinds. XmlSerializer takes every element and
 * attribute name from the attributes, not the field names, and the XmlArrayItem entries on the
 * event list tell it which element name stands for which event subclass, so a round trip keeps
 * each event's concrete type. The classes are also marked Serializable for binary formatting;
 * there a nested binder maps type names from any build of the executing assembly onto the current
 * one and refuses types outside the replay set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using static Usefull;

public partial class DataManager
{
    public partial class ReplayDataManager
    {        
        #region Data

        #region Replay Serializable Data
        [Serializable]
        [XmlRoot(ElementName = "replay", Namespace = "")]
        public class ReplayData
        {
            [XmlAttribute("version")]
            public string version = "0.0";

            [XmlElement("castle")]
            public CastleData Castle;

            [XmlAttribute("enemyDisplayName")]
            public string EnemyDisplayName;
            [XmlAttribute("enemyID")]
            public string EnemyID;
            [XmlAttribute("enemyTrophies")]
            public int enemyTrphies;
            [XmlAttribute("userTrophies")]
            public int userTrphies;
            [XmlAttribute("framesCount")]
            public int FramesCount;
            [XmlAttribute("trophiesGained")]
            public int TrophiesGained;
            [XmlAttribute("starsGained")]
            public int StarsGained;
            [XmlAttribute("scoreCount")]
            public int ScoreCount;
            [XmlAttribute("goldToSteal")]
            public int GoldToSteal;
            [XmlAttribute("manaToSteal")]
            public int ManaToSteal;

            /// <summary>
            /// Each XmlArrayItem pairs one event class with its element name, and XmlSerializer
            /// rejects a derived type it has no entry for, so a new event subclass needs its own
            /// line here before it can be written or read.
            /// </summary>
            [XmlArray("eventsLog")]
            [XmlArrayItem(Type = typeof(BasicEventLog), ElementName = "eventLog")]
            [XmlArrayItem(Type = typeof(ProjectileEventLog), ElementName = "eventProjectiles")]
            [XmlArrayItem(Type = typeof(LaserProjectileEventLog), ElementName = "eventLaserProjectile")]
            [XmlArrayItem(Type = typeof(ResourceEventLog), ElementName = "eventResources")]
            [XmlArrayItem(Type = typeof(ScoreChangeEventLog), ElementName = "eventScoreChange")]
            [XmlArrayItem(Type = typeof(ParticleEventLog), ElementName = "eventParticle")]
            [XmlArrayItem(Type = typeof(AttachedParticleEventLog), ElementName = "attachedEventParticle")]
            [XmlArrayItem(Type = typeof(SoundEventLog), ElementName = "soundEventLog")]
            public List<BasicEventLog> EventsLogList;

            /// <summary>
            /// Catapult movement is kept apart from ReplayFramesDataList and uses frames that also
            /// carry hit points.
            /// </summary>
            [XmlElement("catapultReplay")]
            public CatapultReplay catapultReplay;


            /// <summary>
            /// One entry per tracked object, each with its own frame list tagged by objectId.
            /// </summary>
            [XmlArray("replayFrames")]
            public List<ReplayFramesData> ReplayFramesDataList;

        }

        [Serializable]
        public class CatapultReplay
        {
            [XmlArray("replayFrames")]
            public List<ReplayFrameWithHp> ReplayFramesDataList;

        }
        

        [Serializable]
        public class CastleData
        {
            [XmlArray("roomsList")]
            [XmlArrayItem(Type = typeof(CastleRoomData), ElementName = "castleRoom")]
            public List<CastleRoomData> RoomsList;
        }

        [Serializable]
        public class CastleRoomData
        {
            [XmlAttribute("name")]
            public string Name;
            [XmlElement("position")]
            public Vector2Data Position;
            [XmlAttribute("roomType")]
            public string RoomType;
            [XmlAttribute("roomLevel")]
            public int RoomLevel;
            [XmlAttribute("isUnderConstruction")]
            public bool IsUnderConstruction;
        }

        [Serializable]
        public class ReplayFramesData
        {
            [XmlAttribute("objectId")]
            public string objectId;

            [XmlArray("framesList")]
            public List<ReplayFrame> FramesList;

        }

        [Serializable]
        public class ReplayFrame
        {

            /// <summary>
            /// Every value here is a ushort, limited to 0 to 65535, so positions and rotation must
            /// already be encoded into that range when a frame is stored; frame is capped the same
            /// way, while the event logs use int frame numbers.
            /// </summary>
            [XmlAttribute("frame")]
            public ushort frame;

            [XmlAttribute("posX")]
            public ushort positionX;

            [XmlAttribute("posY")]
            public ushort positionY;

            [XmlAttribute("rotZ")]
            public ushort rotationZ;
         
        }

        [Serializable]
        public class ReplayFrameWithHp
        {

            [XmlAttribute("frame")]
            public ushort frame;

            [XmlAttribute("posX")]
            public ushort positionX;

            [XmlAttribute("posY")]
            public ushort positionY;

            [XmlAttribute("rotZ")]
            public ushort rotationZ;

            [XmlAttribute("hp")]
            public ushort hp;

        }



        [Serializable]
        public class BasicEventLog
        {
            [XmlAttribute("eventType")]
            public string EventType;

            [XmlAttribute("frameNumber")]
            public int FrameNumber;
        }

        [Serializable]
        public class ResourceEventLog : BasicEventLog
        {
            [XmlAttribute("resourceMana")]
            public int ResourceMana;

            [XmlAttribute("resourceGold")]
            public int ResourceGold;

            [XmlAttribute("posX")]
            public float PosX;

            [XmlAttribute("posY")]
            public float PosY;

            [XmlAttribute("posZ")]
            public float PosZ;
        }

        [Serializable]
        public class ProjectileEventLog : BasicEventLog
        {
            /// <summary>
            /// A projectile keeps its own frame list with hit points instead of an entry in
            /// ReplayFramesDataList; zPosition is one depth value for the whole list, since the
            /// frames hold only X, Y and rotation.
            /// </summary>
            [XmlAttribute("zPosition")]
            public float zPosition;

            [XmlArray("framesList")]
            public List<ReplayFrameWithHp> FramesList;
        }

        [Serializable]
        public class ScoreChangeEventLog : BasicEventLog
        {
            [XmlAttribute("score")]
            public int Score;
        }

        [Serializable]
        public class LaserProjectileEventLog : ProjectileEventLog
        {
            [XmlAttribute("originPosX")]
            public float OriginPosX;

            [XmlAttribute("originPosY")]
            public float OriginPosY;

            [XmlAttribute("originPosZ")]
            public float OriginPosZ;
        }

        [Serializable]
        public class ParticleEventLog : BasicEventLog
        {

            [XmlAttribute("particleName")]
            public string ParticleName;

            [XmlAttribute("posX")]
            public float PosX;

            [XmlAttribute("posY")]
            public float PosY;

            [XmlAttribute("posZ")]
            public float PosZ;

        }

        [Serializable]
        public class AttachedParticleEventLog : BasicEventLog
        {
            [XmlAttribute("particleName")]
            public string ParticleName;

            [XmlAttribute("zPosition")]
            public float zPosition;

            [XmlArray("framesList")]
            public List<ReplayFrame> FramesList;
        }

        [Serializable]
        public class SoundEventLog : BasicEventLog
        {
            [XmlAttribute("soundName")]
            public string SoundName;
        }

        /// <summary>
        /// Used when replays are read by binary deserialization: BindToType turns the recorded
        /// assembly and type names into a Type and caches the result per type name.
        /// </summary>
        private sealed class AllowAllAssemblyVersionsDeserializationBinder : SerializationBinder
        {
            private Dictionary<string, Type> typeDict = new Dictionary<string, Type>();

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typeToDeserialize = null;

                // Results are cached by type name only; the first assemblyName seen for a type
                // decides the cached result.
                if (!typeDict.TryGetValue(typeName, out typeToDeserialize))
                {
                    // Example: a recorded assembly name that starts with the current assembly's
                    // simple name but carries another Version is replaced by the current full
                    // name, so data written by another build of the same assembly still binds.
                    string currentAssembly = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                    string baseAssemblyName = currentAssembly.Split(',')[0];

                    if (assemblyName.StartsWith(baseAssemblyName))
                        assemblyName = currentAssembly;

                    // Type.GetType returns null when the name cannot be resolved, and IsReplayType
                    // treats null as not allowed, so an unknown name throws instead of binding to
                    // nothing.
                    typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

                    // Replays come from other players too: only the replay's own types, and lists
                    // of them, may be made from the bytes.
                    if (!IsReplayType(typeToDeserialize))
                        throw new SerializationException("Not a replay type: " + typeName);

                    typeDict.Add(typeName, typeToDeserialize);

                    return typeToDeserialize;
                }

                // A cached type already passed IsReplayType when it was first bound, so it is
                // returned without being checked again.
                return typeToDeserialize;
            }

            /// <summary>
            /// Unwraps one level of List&lt;T&gt; and then accepts only types nested directly in
            /// ReplayDataManager, or Vector2Data; for example List&lt;ReplayFrame&gt; passes, while
            /// String and List&lt;List&lt;ReplayFrame&gt;&gt; do not.
            /// </summary>
            private static bool IsReplayType(Type type)
            {
                if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    type = type.GetGenericArguments()[0];
                return type != null && (type.DeclaringType == typeof(ReplayDataManager) || type == typeof(Vector2Data));
            }

        }
        #endregion

        #region Events
        /// <summary>
        /// Signature for handlers that receive a ReplayData to save.
        /// </summary>
        public delegate void OnReplayDataToSaveHandler(ReplayData replayData);
        #endregion

        #endregion
    }
}
