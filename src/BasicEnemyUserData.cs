using System;

/// <summary>
/// What the map and the battle show of an opponent. profileType tells a boss ("BOSS…") from a
/// player, and throneLevel picks the castle icon.
/// </summary>
[Serializable]
public class BasicEnemyUserData
{
	public string _id = string.Empty;

	public string userId = string.Empty;

	public string username = string.Empty;

	public string clan_name = string.Empty;

	public string profileType = string.Empty;

	public int gold;

	public int mana;

	public int trophies;

	public int throneLevel;

	public int level;

	public static BasicEnemyUserData FabricateBaseEnemyUserData(string id, string userId, string username, string clanName, string profileType, int gold, int mana, int trophies, int throneLevel, int level)
	{
		BasicEnemyUserData data = new BasicEnemyUserData();
		data._id = id;
		data.userId = userId;
		data.username = username;
		data.clan_name = clanName;
		data.profileType = profileType;
		data.gold = gold;
		data.mana = mana;
		data.trophies = trophies;
		data.throneLevel = throneLevel;
		data.level = level;
		return data;
	}
}
