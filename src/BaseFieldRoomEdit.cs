/// <summary>
/// A defensive field room in the edit scene. The field works only in battle, through its battle
/// prefab; here it is built, moved and upgraded like any room.
/// </summary>
public class BaseFieldRoomEdit : BaseRoomEdit
{
}
