/*
 * Shared MonoBehaviour for castle rooms. It stores the room's identity, type, level and
 * construction flag, given through Initialize. It swaps tile and decor sprites to match the room
 * level by rewriting the level token in sprite and collection names. The token last applied is
 * kept in _sCurrentLevelSpriteName, so each level change replaces the previous one. Sprite
 * collections are looked up through a BaseRoomHelper on the same object.
 */
using UnityEngine;
using static DataManager.CastleDataManager;

public class BaseRoom : MonoBehaviour   
{
    public GameObject[] RoomGrid;
    public GameObject[] RoomDecor;
    public int RoomWidth = 4;
    public int RoomHeight = 4;
    public GameObject FlagAnchor;
    /// <summary>
    /// Static, so one grid cell size is shared by all rooms.
    /// </summary>
    public static float RoomGridSize = 2f;
    protected GameObject _constructionDecorPrefab;
    protected string _roomName;
    protected string _balconomyRoomId;
    protected int _roomLevel;
    protected bool _isUnderConstruction;
    protected CastleData.RoomType _roomType;
    /// <summary>
    /// Holds the level token, such as "Lev2", now present in the sprite names. SetRoomLevel
    /// searches for it when it swaps sprites.
    /// </summary>
    protected string _sCurrentLevelSpriteName;

    public CastleData.RoomType RoomType
    {
        get
        {
            return _roomType;
        }
        set
        {
            _roomType = value;
        }
    }

    public virtual void Start()
    {
    }
    
    protected virtual void OnDestroy()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Initialize(string name, string balconomyId, CastleData.RoomType roomType, int roomLevel, bool isUnderConstruction)
    {
        _roomName = name;
        _balconomyRoomId = balconomyId;
        _roomType = roomType;
        _roomLevel = roomLevel;
        _isUnderConstruction = isUnderConstruction;

        // Without a token yet, sprites are assumed to be at level 1. Only an empty value is
        // filled, so a token set earlier is kept.
        if (string.IsNullOrEmpty(_sCurrentLevelSpriteName))
          _sCurrentLevelSpriteName = "Lev1";

        SetRoomLevel(roomLevel);
    }
    
    protected virtual void SetRoomLevel(int roomLevel)
    {
        int newRoomLevel = roomLevel;
        // A level of 0 is shown with the level 1 sprites.
        if (newRoomLevel == 0)  
        {
            newRoomLevel = 1;
        }

                  
        for (int i = 0; i < RoomGrid.Length; ++i)
        {
            if (RoomGrid[i] != null)
            {
                // Only a child named "RoomTile" with a tk2dSprite is updated. Null cells and cells
                // without one are skipped.
                Transform roomTile = RoomGrid[i].transform.FindChild("RoomTile");
                if (roomTile != null)
                {
                    tk2dSprite sprite = roomTile.GetComponent<tk2dSprite>();
                    if (sprite != null)
                    {
            		    string spriteName = sprite.GetCurrentSpriteDef().name;
            		    string collectionName = sprite.Collection.name;
                        // Example: going from "Lev1" to level 3 turns a sprite name such as
                        // "WallLev1" into "WallLev3", and does the same to the collection name.
                        // The collection with the new name is then fetched, and the renamed sprite
                        // is set from it.
                        spriteName = spriteName.Replace(_sCurrentLevelSpriteName, "Lev" + newRoomLevel);
                        collectionName = collectionName.Replace(_sCurrentLevelSpriteName, "Lev" + newRoomLevel);
            		    // Tile collections come from GetTileCollectionData and decor collections
            		    // from GetDecorCollectionData. Both need a BaseRoomHelper on this object.
            		    tk2dSpriteCollectionData collection = GetComponent<BaseRoomHelper>().GetTileCollectionData(collectionName);
                        sprite.SetSprite(collection, spriteName);
                    }
                }
            }
        }
        for (int i = 0; i < RoomDecor.Length; ++i)
        {
            if (RoomDecor[i] != null)
            {
                tk2dSprite sprite = RoomDecor[i].GetComponent<tk2dSprite>();
                if (sprite != null)
                {
                    string spriteName = sprite.GetCurrentSpriteDef().name;
                    string collectionName = sprite.Collection.name;
                    spriteName = spriteName.Replace(_sCurrentLevelSpriteName, "Lev" + newRoomLevel);
                    collectionName = collectionName.Replace(_sCurrentLevelSpriteName, "Lev" + newRoomLevel);
                    tk2dSpriteCollectionData collection = GetComponent<BaseRoomHelper>().GetDecorCollectionData(collectionName);
                    sprite.SetSprite(collection, spriteName);
                   
                }
            }
        }

        // The new token is recorded so that the next call replaces this level's token rather than
        // the old one.
        _sCurrentLevelSpriteName = "Lev" + newRoomLevel;
    }
    
    public string GetRoomName()
    {
        return _roomName;
    }

    public Vector3 GetFlagAnchor()
    {
        // Falls back to the room's own position when no flag anchor is assigned.
        if(FlagAnchor != null) {
            return FlagAnchor.transform.position;
        } else {
            return transform.position;
        }
    }

    public string GetRoomBalconomyId()
    {
        return _balconomyRoomId;
    }
}
