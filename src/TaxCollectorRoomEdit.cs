	/// <summary>
	/// Resource production room edit that reports GOLD as its resource type.
	/// </summary>
	public class TaxCollectorRoomEdit : BaseResourceProductionRoomEdit
	{
		public TaxCollectorRoomEdit()
		{
		}

		public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
		{
			return ResourceManager.ResourceType.GOLD;
		}
	}
