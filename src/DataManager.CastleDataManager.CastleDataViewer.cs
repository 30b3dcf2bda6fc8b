/*
 * Answers read-only queries over one CastleData object held by reference, so it sees every later
 * change made to that object elsewhere. All lookups are linear scans over RoomsList or the active
 * layout and return the first match, or a fallback value when none is found.
 */
using System.Xml.Serialization;
using UnityEngine;

public partial class DataManager
{
    public partial class CastleDataManager
    {
        //Read only!
        public partial class CastleDataViewer
        {
            private CastleData _castleRawData;

            public CastleDataViewer(CastleData castleRawData)
            {
                _castleRawData = castleRawData;
            }

            /// <summary>
            /// Returns false for a viewer built on null, as ClearEnemyCastleData creates. The other
            /// queries read the data directly and need this to be true first.
            /// </summary>
            public bool IsInitialized()
            {
                if (_castleRawData == null)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Hands out the same live object, not a copy, so changes made to it show in every
            /// viewer and writer that shares it.
            /// </summary>
            public CastleData GetAllCastleDataForInit()
            {
                return _castleRawData;
            }

            public bool IsCastleDataValid()
            {
                if (_castleRawData.RoomsList == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            /// <summary>
            /// Counts up from 0 and stops at the first RoomID larger than the count. This gives the
            /// lowest unused ID when IDs are stored in ascending order: IDs 0,1,3 give 2, and 0,1,2
            /// give 3.
            /// </summary>
            public int GetNextLayoutId()
            {
                int currentMaxLayoutID = 0;

                for (int i = 0; i < _castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions.Count; i++)
                {
                    if (_castleRawData.Layouts[_castleRawData.activeLayout].RoomPositions[i].RoomID > currentMaxLayoutID)
                    {
                        return currentMaxLayoutID;
                    }

                    currentMaxLayoutID += 1;
                }

                return currentMaxLayoutID;
            }

            public CastleData.RoomData GetRoomByName(string roomName)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Name == roomName)
                    {
                        return _castleRawData.RoomsList[i];
                    }
                }

                return null;
            }

            public CastleData.RoomData GetRoomByID(string roomId)
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].BalconomyId == roomId)
                    {
                        return _castleRawData.RoomsList[i];
                    }
                }

                return null;
            }

            /// <summary>
            /// The first THRONE found wins; 0 means no throne exists.
            /// </summary>
            public int GetThroneRoomLevel()
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.THRONE)
                    {
                        return _castleRawData.RoomsList[i].Level;
                    }
                }

                return 0;
            }

            public int GetCatapultWorkshopRoomLevel()
            {
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.CATAPULT_WORKSHOP)
                    {
                        return _castleRawData.RoomsList[i].Level;
                    }
                }

                return 0;
            }

            /// <summary>
            /// Unlike the other level queries, this returns -1 when no armory exists and the
            /// highest level when several do.
            /// </summary>
            public int GetArmoryRoomLevel()
            {
                int level = -1;
                for (int i = 0; i < _castleRawData.RoomsList.Count; i++)
                {
                    if (_castleRawData.RoomsList[i].Type == CastleData.RoomType.ARMORY
                        && _castleRawData.RoomsList[i].Level > level)
                    {
                        level = _castleRawData.RoomsList[i].Level;
                    }
                }

                return level;
            }
        }
    }
}
