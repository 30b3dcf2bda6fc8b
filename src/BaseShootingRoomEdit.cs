/// <summary>
/// A defensive shooting room (laser, homing missile, anti-artillery) in the edit scene. It shoots
/// only in battle, through its battle prefab; here it is built, moved and upgraded like any room.
/// </summary>
public class BaseShootingRoomEdit : BaseRoomEdit
{
}
