/*
 * Packs a finished fight for posting: the defender, stars, destruction percent, timestamp, whether
 * the defender came from the map, and the ammo and resource lists, all set by the constructor. The
 * lists are stored as the given references, not copies.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PostFightNotification
{
	public string defender = string.Empty;

	public int stars;

	public int percent;

	public long timestamp;

	public bool mapUser;

	public List<DataManager.CastleDataManager.CastleData.AmmoStoredData> ammoList;

	public List<DataManager.CastleDataManager.CastleData.StorageResorcesData> resourcesList;

	public PostFightNotification(int stars, int percent, string defender, long timestamp, bool mapUser, List<DataManager.CastleDataManager.CastleData.AmmoStoredData> ammoList, List<DataManager.CastleDataManager.CastleData.StorageResorcesData> resourcesList)
	{
		this.stars = stars;
		this.percent = percent;
		this.defender = defender;
		this.timestamp = timestamp;
		this.mapUser = mapUser;
		this.ammoList = ammoList;
		this.resourcesList = resourcesList;
	}
}
