/*
 * Bundles the startup reply: the player profile, balconomy config, password and access token.
 */
using static DataManager;
using System;

[Serializable]
public class InitData
{
	public PlayerJSONProfile user;

	public BalconomyDataManager.BalconomyData balconomy;

	public string password = string.Empty;

	public string access_token = string.Empty;
}
