/*
 * One fight history entry from the server: the attacker, defender, trophies, earnings, ammo,
 * resources, stars, percent and replay. The helpers read it from the signed-in user's side by
 * comparing user ids with the credentials name. FightHistoryResponse carries a fight history id,
 * and ListOfFightNotifications wraps the list of fights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FightNotification
{
	[Serializable]
	public class PlayerInfo
	{
		public string userId = string.Empty;

		public string username = string.Empty;
	}

	public PlayerInfo attacker;

	public PlayerInfo defender;

	public long timestamp;

	public string _id = string.Empty;

	public List<PlayerJSONProfile.CastleData.AmmoStoredData> ammoList;

	public int attackerTrophies;

	public int defenderTrophies;

	public int attackerEarn;

	public int defenderEarn;

	public string replay = string.Empty;

	public List<PlayerJSONProfile.CastleData.StorageResorcesData> resourcesList;

	public int stars;

	public int percent;

	public bool revenge;

	/// <summary>
	/// A win is either an attack by this user with at least one star, or a defence by this user
	/// where the attacker got no stars.
	/// </summary>
	public bool IsBattleWin()
	{
		if (attacker.userId == Singleton.DataManager.Credentials.Name && stars > 0)
		{
			return true;
		}
		if (defender.userId == Singleton.DataManager.Credentials.Name && stars == 0)
		{
			return true;
		}
		return false;
	}

	public bool IsAttack()
	{
		if (attacker.userId == Singleton.DataManager.Credentials.Name)
		{
			return true;
		}
		return false;
	}

	public bool CanRevenge()
	{
		return !revenge;
	}

	/// <summary>
	/// Returns the quantity of the first entry matching the type, or 0 when none matches.
	/// </summary>
	public int GetResources(string type)
	{
		for (int i = 0; i < resourcesList.Count; i++)
		{
			if (resourcesList[i].resourceType == type)
			{
				return resourcesList[i].quantity;
			}
		}
		return 0;
	}
}
[Serializable]
public class FightHistoryResponse
{
	public string fightHistory = string.Empty;
}
[Serializable]
public class ListOfFightNotifications
{
	public List<FightNotification> fights;
}
