/// <summary>
/// The ammo storage, where produced ammunition waits for battle. Its Options button opens the
/// storage popup for this room.
/// </summary>
public class AmmoStorageRoomEdit : BaseRoomEdit
{
	/// <summary>
	/// A storage still at level 0 holds nothing yet.
	/// </summary>
	public override bool ShouldOptionsBeAvaliable()
	{
		return _roomLevel > 0;
	}

	public override string GetOptionsButtonText()
	{
		return Singleton.TextManager.GetText("ROOM_AMMOSTORAGE");
	}

	public override void RoomOptionsButtonHandler()
	{
		AmmoStoragePopup.AmmoStoragePopupParams popupParams = new AmmoStoragePopup.AmmoStoragePopupParams(0.2f);
		popupParams.StorageRoomRef = this;
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.AMMO_STORAGE_POPUP, popupParams);
	}
}
