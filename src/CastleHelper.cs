/*
 * Castle-level helper that works across all rooms of the sibling Castle component. It prepares
 * room tiles for normal play or replay through each room's BaseRoomHelper, and it tears down joint
 * connections. In the main and scout scenes it listens for clicks on a click-catcher widget and
 * clears the room selection. Castle is cached in Start, so the Prepare methods do nothing before
 * Start has run.
 */
using UnityEngine;

public class CastleHelper : MonoBehaviour
{
    private Castle castleScriptComponent;
    public GameObject clickCatcher;
    
    void Start()
    {
        // The cached reference is checked by both Prepare methods.
        castleScriptComponent = GetComponent <Castle> ();
    }
    
    protected void Awake()
    {
        // Subscribes only in the main and scout scene types. OnDestroy checks the same condition,
        // so the handler is removed in exactly the scenes where it was added.
        if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN ||
            Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SCOUT)
        {
            clickCatcher.GetComponent <GUIWidgetInput>().onClick += OnCatcherClick;
        }
    }
    
    protected void OnDestroy()
    {
        if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN ||
            Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SCOUT)
        {
            clickCatcher.GetComponent <GUIWidgetInput>().onClick -= OnCatcherClick;
        }
    }
    
    public void PrepareRooms()
    {
        if (castleScriptComponent != null)
        {
            foreach (GameObject room in castleScriptComponent.Rooms)
            {
                room.GetComponent <BaseRoomHelper>().PrepareRoomTiles();
                // Normal play: tiles are prepared and each room's objects get replay recorders.
                room.GetComponent <BaseRoomHelper>().AddReplayRecorderToObjects();
            }
        }
    }
    
    public void PrepareRoomsForReplay()
    {
        if (castleScriptComponent != null)
        {
            foreach (GameObject room in castleScriptComponent.Rooms)
            {
                BaseRoomHelper roomHelper = room.GetComponent <BaseRoomHelper>();
                roomHelper.PrepareRoomTiles();
                roomHelper.AddReplayPlayerToObjects();
                // Replay: after tile preparation, replay players are added and the room's
                // components for replay mode are removed, in that order.
                roomHelper.RemoveComponentsForReplayMode(room);
            }
        }
    }
    
    public void ClearAllJoints()
    {
        // Looks up Castle directly rather than using the cached reference, so this works even
        // before Start.
        foreach (GameObject room in gameObject.GetComponent <Castle>().Rooms)
        {
            BaseRoomHelper roomHelper = room.GetComponent <BaseRoomHelper>();
            roomHelper.ClearJointsConnections();
        }
        // DestroyImmediate removes the castle's own joint and then its rigidbody at once, not at
        // the end of the frame.
        DestroyImmediate(GetComponent <AnchoredJoint2D>());
        DestroyImmediate(GetComponent <Rigidbody2D>());
    }
    
    private void OnCatcherClick(GameObject go)
    {
        // A background click clears the selection only when no new room is being placed and no
        // room is being dragged. Passing null to RoomSelectHandler deselects.
        if (!Singleton.CastleManager.IsNewRoomOnScene() && !Singleton.CastleManager.IsRoomDragInProgress())
        {
            Singleton.CastleManager.RoomSelectHandler(null);
        }
    }
}
