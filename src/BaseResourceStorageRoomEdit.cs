/// <summary>
/// A room that stores a resource (treasury vault, mixture storage, the throne's hearth). Each
/// kind says which resource it keeps; the storage amounts themselves live in the castle data and
/// ResourceManager spreads them over these rooms.
/// </summary>
public class BaseResourceStorageRoomEdit : BaseRoomEdit
{
}
