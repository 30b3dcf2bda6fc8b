/*
 * Shows a room's caption for a room object. It looks the room up by name in either the player's
 * castle data or the enemy castle data, depending on the current castle source. It then writes the
 * room's full name into a background that is resized to fit, and the room's level.
 */
using UnityEngine;

public class MainSceneRoomInfoLabel : BaseControlContainer
{
	public TextFieldExtension roomName;
	public TextFieldExtension roomLevel;
	
	public tk2dSlicedSprite textBacground;


	public void SetInfo(GameObject go)
	{
		DataManager.CastleDataManager.CastleData.RoomData roomData = null;
		
		if(Singleton.CastleManager.GetCastleSource() == CastleManager.CastleSource.CASTLE_FROM_PROFILE)
			roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(go.GetComponent<BaseRoom>().GetRoomName());
		else
			roomData = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetRoomByName(go.GetComponent<BaseRoom>().GetRoomName());
		
		roomName.SetTextAndUpdateSlicedSize(Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(roomData.BalconomyId),true,60, textBacground);

		// Level 0 gets the in-progress text instead of a level number.
		if(roomData.Level == 0)
		{
			roomLevel.SetTextOnLabel(Singleton.TextManager.GetText("BUILD_IN_PROGRES"),true);
		}
		else
		{
			roomLevel.SetTextOnLabel(Singleton.TextManager.GetText("LEVELINFO").ToLower() + " " +  roomData.Level.ToString(),true);
		}
	}
}
