/// <summary>
/// Applies a map refresh reply to the player profile. A reply with a map replaces the stored map
/// and raises OnMapRefreshed. The loot cart time and contents are copied only when the timestamp is
/// positive. A reply without a map changes nothing.
/// </summary>
public static class MapLogic
{
	public delegate void MapRefreshed();

	public static event MapRefreshed OnMapRefreshed = delegate
	{
	};

	public static void OnMapRefreshComplete(ServerRequest request)
	{
		MapData data = request.GetData<MapData>();
		if (data.map != null)
		{
			Singleton.DataManager.ProfileManager.JSONData.map = data.map;
			if (data.lootCart.lastLootCartCollectedTimestamp > 0)
			{
				Singleton.DataManager.ProfileManager.JSONData.lootCart.lastLootCartCollectedTimestamp = data.lootCart.lastLootCartCollectedTimestamp;
				Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.GOLD, data.lootCart.goldInLootCart);
				Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.MANA, data.lootCart.manaInLootCart);
			}
			MapLogic.OnMapRefreshed();
		}
	}
}
