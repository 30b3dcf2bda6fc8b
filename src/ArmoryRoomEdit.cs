using static DataManager.CastleDataManager;

/// <summary>
/// The armory, where ammunition is produced. Its Options button opens the armory popup.
/// </summary>
public class ArmoryRoomEdit : BaseRoomEdit
{
	/// <summary>
	/// An armory still at level 0 produces nothing yet.
	/// </summary>
	public override bool ShouldOptionsBeAvaliable()
	{
		return _roomLevel > 0;
	}

	public override string GetOptionsButtonText()
	{
		return Singleton.TextManager.GetText("ROOM_ARMORY");
	}

	public override void RoomOptionsButtonHandler()
	{
		CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName);
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.ARMORY_POPUP, new ArmoryPopup.ArmoryPopupParams(roomData, true, 0.2f));
	}
}
