/*
 * Base for rooms that have a purpose in the castle. It adds a construction marker over the room
 * while it is being built and a per-room resource type, which defaults to none. It also has a
 * helper that moves a whole child hierarchy onto a named layer. Start, Update and OnDestroy only
 * pass through to BaseRoom.
 */
using UnityEngine;
using static DataManager.CastleDataManager;

public class BaseFunctionalRoom : BaseRoom
{
    public BaseFunctionalRoom() : base() {}

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }
    
    public override void Initialize(string name, string balconomyId, CastleData.RoomType roomType, int roomLevel, bool isUnderConstruction)
    {
        base.Initialize(name, balconomyId, roomType, roomLevel, isUnderConstruction);
            
        // The flag is stored by base.Initialize just above, so this check must follow that call.
        if (_isUnderConstruction)
        {
            SpawnConstructionDecor();
        }
    }

    protected void SpawnConstructionDecor()
    {
        // The null check stops repeat calls from stacking a second marker on the same room.
        if (_constructionDecorPrefab == null)
        {
            _constructionDecorPrefab = Singleton.DataManager.PrefabLoader.InstantiateItemPrefabInCurrentTheme("ConstructionDecor");
                
            if (Singleton.DataManager.CastleManager.Viewer.IsThisRoomFortification(_roomName))
            {
                // Fortification rooms still get the marker object, but with a fully transparent
                // color, so it is not seen.
                _constructionDecorPrefab.GetComponent<tk2dBaseSprite>().color = new Color(0, 0, 0, 0);
            }

            // Parenting to the room first and then resetting scale and local position puts the
            // marker at the room's origin. Reparenting to the first grid cell afterwards keeps
            // that world placement under Unity's default parent change. This requires RoomGrid to
            // have at least one entry.
            _constructionDecorPrefab.transform.parent = transform;
            _constructionDecorPrefab.transform.localScale = Vector3.one;
            _constructionDecorPrefab.transform.localPosition = Vector3.zero;
            _constructionDecorPrefab.transform.parent = RoomGrid[0].transform;
        }
    }
    
    /// <summary>
    /// Subclasses that produce a resource override this. NOT_SET means the room yields nothing.
    /// </summary>
    public virtual ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
    {
        return ResourceManager.ResourceType.NOT_SET;
    }
    
    // to change layer for a room's children.
    protected void SetLayerRecursively(GameObject target, string layer)
    {
        // The layer is set on the target before recursing, so every descendant at any depth ends
        // up on the same layer.
        target.layer = LayerMask.NameToLayer(layer);

        foreach (Transform child in target.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }
}
