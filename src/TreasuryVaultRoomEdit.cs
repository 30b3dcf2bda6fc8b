	/// <summary>
	/// Resource storage room edit that reports GOLD as its resource type.
	/// </summary>
	public class TreasuryVaultRoomEdit : BaseResourceStorageRoomEdit
	{
		public TreasuryVaultRoomEdit()
		{
		}

		public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
		{
			return ResourceManager.ResourceType.GOLD;
		}
	}
