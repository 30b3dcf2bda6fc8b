/*
 * Carries a map refresh reply: the map slots plus the loot cart's gold, mana and last collection
 * time. The top-level LootCartData, with collected totals and defeated castles, is a separate type
 * from the nested one that MapData uses.
 */
using static DataManager;
using System;
using System.Collections.Generic;

[Serializable]
public class LootCartData
{
	public int goldCollected;

	public int manaCollected;

	public int defeatedCastles;
}

[Serializable]
public class MapData
{
	[Serializable]
	public class LootCartData
	{
		public int goldInLootCart;

		public int manaInLootCart;

		public long lastLootCartCollectedTimestamp;
	}

	public List<PlayerJSONProfile.MapSlot> map;

	public LootCartData lootCart;
}
