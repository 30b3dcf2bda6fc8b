/*
 * Arrow button on a room. A click looks up the room given to SetParentRoom by its name in castle
 * data, then opens the upgrade popup unless that room is under construction.
 */
using UnityEngine;

public class UpgradeNotificationButton : BaseButton
{
    /// <summary>
    /// Pairs a transition time with a show or hide request.
    /// </summary>
    public class UpgradeNotificationEvents
    {
        public enum EventType
        {
            SHOW,
            HIDE
        }

        public float transitionTime;
        public EventType eventType;

        public UpgradeNotificationEvents(float time, EventType evt)
        {
            transitionTime = time;
            eventType = evt;
        }
    }
    GameObject parentRoom;

    protected override void Start()
    {
        base.Start();
        this.GetComponent<BaseButton>().OnClickAction += OnArrowButtonClick;
    }

    public void SetParentRoom(GameObject go)
    {
        parentRoom = go;
    }


    /// <summary>
    /// SetParentRoom must have been called before the first click.
    /// </summary>
    private void OnArrowButtonClick(GameObject go)
    {
        string roomName = parentRoom.GetComponent<BaseRoom>().GetRoomName();
        DataManager.CastleDataManager.CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(roomName);

        if (roomData.IsUnderConstruction == false)
        {
            Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.UPGRADE_POPUP, new UpgradePopup.UpgradePopupParams(roomData, null, 0.2f));
        }
    }
}
