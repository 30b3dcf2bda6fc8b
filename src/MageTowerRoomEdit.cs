	/// <summary>
	/// Adds nothing to BaseRoomEdit; it exists only as a separate component type.
	/// </summary>
	public class MageTowerRoomEdit : BaseRoomEdit
	{
		public MageTowerRoomEdit()
		{
		}
	}
