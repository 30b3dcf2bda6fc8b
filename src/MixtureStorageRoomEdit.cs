	/// <summary>
	/// Resource storage room edit that reports MANA as its stored resource type.
	/// </summary>
	public class MixtureStorageRoomEdit : BaseResourceStorageRoomEdit
	{
		public MixtureStorageRoomEdit()
		{
		}

		public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
		{
			return ResourceManager.ResourceType.MANA;
		}
	}
