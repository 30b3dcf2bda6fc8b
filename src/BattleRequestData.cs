/*
 * Builds the JSON request bodies sent for battle events. Each class is a JsonUtility-serializable
 * payload whose static Get method creates a fresh instance, copies the arguments into its public
 * fields and returns JsonUtility.ToJson of it. No state is shared between calls, so the methods
 * can run in any order and each call returns an independent string. Only EndBattleData reshapes
 * its input: it converts storage entries into its own ResourcesInfo records and drops those with
 * zero quantity.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShootedProjectileData
{
	/// <summary>
	/// Marked serializable because JsonUtility writes a nested class only when it carries this
	/// attribute; without it the list entries would be left out of the JSON.
	/// </summary>
	[System.Serializable]
	public class ProjectileInfo
	{
		public string projectileId = string.Empty;

		public int projectileLevel;
	}

	/// <summary>
	/// Serialized under the key shootedProjectile, because JsonUtility uses field names as keys;
	/// renaming the field changes the JSON the receiver sees.
	/// </summary>
	public List<ProjectileInfo> shootedProjectile;

	/// <summary>
	/// These helpers build the JSON bodies for battle events with Unity's JsonUtility; only public
	/// serializable fields are written.
	/// </summary>
	public static string GetShootedProjectileData(List<ProjectileInfo> shootedProjectile)
	{
		ShootedProjectileData shootedProjectileData = new ShootedProjectileData();
		shootedProjectileData.shootedProjectile = shootedProjectile;
		return JsonUtility.ToJson(shootedProjectileData);
	}
}
[System.Serializable]
public class GainStarsData
{
	public int starsCount;

	/// <summary>
	/// Example: GetGainStarsData(3) returns {"starsCount":3}.
	/// </summary>
	public static string GetGainStarsData(int starsCount)
	{
		GainStarsData gainStarsData = new GainStarsData();
		gainStarsData.starsCount = starsCount;
		return JsonUtility.ToJson(gainStarsData);
	}
}
[System.Serializable]
public class StealResourcesData
{
	[System.Serializable]
	public class ResourcesInfo
	{
		public string resourceType = string.Empty;

		public int quantity;

		public int quantityWithoutCollectors;
	}

	/// <summary>
	/// Holds a single resource record, not a list. The caller's productionRoomList is stored by
	/// reference and serialized as it is at the moment ToJson runs.
	/// </summary>
	public ResourcesInfo stolenResources;

	public List<BattleManager.BattleProductionRoomData> productionRoomList;

	/// <summary>
	/// quantity and quantityWithoutCollectors are copied unchanged, with no check on how they
	/// relate. A zero quantity is still written, unlike in EndBattleData.
	/// </summary>
	public static string GetStealResourcesData(string resourceType, int quantity, int quantityWithoutCollectors, List<BattleManager.BattleProductionRoomData> productionRoomList)
	{
		StealResourcesData stealResourcesData = new StealResourcesData();
		stealResourcesData.stolenResources = new ResourcesInfo();
		stealResourcesData.stolenResources.resourceType = resourceType;
		stealResourcesData.stolenResources.quantity = quantity;
		stealResourcesData.stolenResources.quantityWithoutCollectors = quantityWithoutCollectors;
		stealResourcesData.productionRoomList = productionRoomList;
		return JsonUtility.ToJson(stealResourcesData);
	}
}
[System.Serializable]
public class DealedDamageData
{
	public int damageDealed;

	public static string GetDealedDamageData(int damageDealed)
	{
		DealedDamageData dealedDamageData = new DealedDamageData();
		dealedDamageData.damageDealed = damageDealed;
		return JsonUtility.ToJson(dealedDamageData);
	}
}
[System.Serializable]
public class EndBattleData
{
	/// <summary>
	/// A separate type from StealResourcesData.ResourcesInfo and has no quantityWithoutCollectors
	/// field, so the two payloads keep their own shapes.
	/// </summary>
	[System.Serializable]
	public class ResourcesInfo
	{
		public string resourceType = string.Empty;

		public int quantity;
	}

	public List<ResourcesInfo> resourcesList;

	public List<ResourcesInfo> resourcesWithoutCollectorsList;

	public int stars;

	public int percent;

	public List<BattleManager.BattleProductionRoomData> productionRoomList;

	/// <summary>
	/// Both input lists are walked in their given order and copied entry by entry, so the output
	/// order matches the input. Example: a resourcesList holding a type A with 120 and a type B
	/// with 0 yields a JSON resourcesList with only the type A entry. stars, percent and
	/// productionRoomList are copied unchanged.
	/// </summary>
	public static string GetEndBattleData(List<DataManager.CastleDataManager.CastleData.StorageResorcesData> resourcesList, List<DataManager.CastleDataManager.CastleData.StorageResorcesData> resourcesWithoutCollectorsList, int stars, int percent, List<BattleManager.BattleProductionRoomData> productionRoomList)
	{
		EndBattleData endBattleData = new EndBattleData();
		endBattleData.resourcesList = new List<ResourcesInfo>();
		endBattleData.resourcesWithoutCollectorsList = new List<ResourcesInfo>();
		// Entries with zero quantity are dropped, so an empty list means nothing was gained.
		foreach (DataManager.CastleDataManager.CastleData.StorageResorcesData resources in resourcesList)
		{
			if (resources.Quantity != 0)
			{
				ResourcesInfo resourcesInfo = new ResourcesInfo
				{
					resourceType = resources.ResourceType,
					quantity = resources.Quantity
				};
				endBattleData.resourcesList.Add(resourcesInfo);
			}
		}
		// Applies the same zero filter as the first loop, but independently, so a type can appear
		// in one output list and be missing from the other.
		foreach (DataManager.CastleDataManager.CastleData.StorageResorcesData resourcesWithoutCollectors in resourcesWithoutCollectorsList)
		{
			if (resourcesWithoutCollectors.Quantity != 0)
			{
				ResourcesInfo resourcesWithoutCollectorsInfo = new ResourcesInfo
				{
					resourceType = resourcesWithoutCollectors.ResourceType,
					quantity = resourcesWithoutCollectors.Quantity
				};
				endBattleData.resourcesWithoutCollectorsList.Add(resourcesWithoutCollectorsInfo);
			}
		}
		endBattleData.stars = stars;
		endBattleData.percent = percent;
		endBattleData.productionRoomList = productionRoomList;
		return JsonUtility.ToJson(endBattleData);
	}
}
[System.Serializable]
public class StartBattleData
{
	public string defenderId = string.Empty;

	public string notificationId = string.Empty;

	/// <summary>
	/// Both ids are copied as given, so a null argument overwrites the string.Empty default.
	/// </summary>
	public static string GetStartBattleData(string defenderId, string notificationId)
	{
		StartBattleData startBattleData = new StartBattleData();
		startBattleData.defenderId = defenderId;
		startBattleData.notificationId = notificationId;
		return JsonUtility.ToJson(startBattleData);
	}
}
