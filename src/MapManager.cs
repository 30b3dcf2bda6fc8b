/*
 * Fills the map's slots from the player profile and keeps them in sync: Start fills them once,
 * subscribes RefreshSlots to MapLogic.OnMapRefreshed and then requests a map refresh, whose
 * completion raises that event again. Each refresh re-collects the slots and clouds under this
 * object, applies the profile entries by location id, and deactivates slots that got no data. It
 * then places enemy castles on boss slots hidden under clouds, and it trims the map for the
 * tutorial. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using static DataManager.BalconomyDataManager;

public class MapManager : BaseControlContainer
{
	public Vector2 mapSize;

	public MapCloud[] clouds;

	public MapSlot[] mapSlots;

	protected override void Start()
	{
		base.Start();

		RefreshSlots();
		MapLogic.OnMapRefreshed += RefreshSlots;
		Usefull.Request.GetRefreshMap(MapLogic.OnMapRefreshComplete, null);
	}

	private void RefreshSlots()
	{
		// The slot and cloud arrays are rebuilt on every refresh, with inactive children included,
		// so indexes follow the order of the children in the hierarchy.
		mapSlots = gameObject.GetComponentsInChildren<MapSlot>(true);
		clouds = gameObject.GetComponentsInChildren<MapCloud>(true);

		PlayerJSONProfile profile = Singleton.DataManager.ProfileManager.JSONData;

		UnityEngine.Debug.Log("Slots count = "+profile.map.Count);

	    for (int i = 0; i < profile.map.Count; i++)
	    {
	        int id = profile.map[i].locationId;
		    // A location id is used as an index into mapSlots. Ids of 0 or below, and ids at or
		    // past the array length, are logged and skipped.
		    if (id > 0 && id < mapSlots.Length)
		    {
		        mapSlots[id].SetSlot(profile.map[i]);
		    }
		    else
		    {
			    UnityEngine.Debug.LogWarning("iSlotID is out of map slot range | ID = "+id);
		    }
	    }

		for (int i = 0; i < mapSlots.Length; i++)
		{
			// The slot with iSlotID 0 stays active even without data. Every other slot left
			// without profile data is deactivated.
			if (!mapSlots[i].HasSlotData() && mapSlots[i].iSlotID != 0)
			{
				mapSlots[i].Activate(false);
			}
		}

		ShowPokingCastles(mapSlots);

		if (Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
	    {
		    TutorialPrepareMap();
	    }
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		MapLogic.OnMapRefreshed -= RefreshSlots;
	}
	
	protected override void Update()
	{
		base.Update();
		
        if (Input.GetKeyDown(KeyCode.F4))
        {
            Singleton.ParticleManager.SpawnParticleControl("tutorialMapParticle", mapSlots[1].transform.position, 20, 1, true);
        }
	}

	public void ShowPokingCastles(MapSlot[] mapSlots)
	{
		List<BossData> bossIndexes = Singleton.DataManager.BalconomyManager.Viewer.GetBossIndexes(Singleton.DataManager.BalconomyManager.Viewer.GetNextLevelSlotRange());
		foreach (BossData boss in bossIndexes)
		{
			// szukamy tylko po warstwie widoczności - RAycastAll szuka po CollidersInfo i nie mozna tego wyłączyć
			int mask = 1 << LayerMask.NameToLayer("Default");

			// A boss slot id past the end of the array logs a warning and returns, so any bosses
			// left in the list are not handled.
			if (boss.bossSlotId >= mapSlots.Length)
			{
				UnityEngine.Debug.LogWarning(boss.bossSlotId + " lvl" + boss.bossLevel);
				return;
			}
			// The tiny circle cast of zero length hits only what overlaps the slot's position on
			// the Default layer. The last hit that carries a MapCloud becomes the parent for the
			// castle.
			RaycastHit2D[] hits = Physics2D.CircleCastAll(mapSlots[boss.bossSlotId].transform.position, 0.01f, Vector2.zero, 1f, mask);

			bool hasClouds = false;
			GameObject cloud = null;
			foreach (RaycastHit2D hit in hits)
			{
				if (hit.transform.gameObject.GetComponent<MapCloud>() != null)
				{
					cloud = hit.transform.gameObject;
					hasClouds = true;
				}
			}
			// The child named "poking" marks a cloud that already holds a castle, which stops
			// repeated refreshes from spawning duplicates.
			if (hasClouds && cloud.transform.FindChild("poking") == null)
			{
				GameObject pokingCastle = GameObject.Instantiate(Resources.Load("Prefabs/Map/EnemyCastleOnMap")) as GameObject;

				pokingCastle.transform.parent = cloud.transform;
				Usefull.SetWorldPosition(pokingCastle, mapSlots[boss.bossSlotId].gameObject.transform.position);
				pokingCastle.GetComponent<EnemyCastleOnMap>().InitEnemyCastleOverCloudsOnMapSlot(mapSlots[boss.bossSlotId].gameObject, boss.bossLevel);
				pokingCastle.name = "poking";
			}
		}
	}
	
	private void TutorialPrepareMap()
	{
		for (int i = 0; i < clouds.Length; i++)
		{
			// During the tutorial, cloud indexes 67, 77 and 85 keep their state and every other
			// cloud is disabled.
			if (i == 67 || i == 77 || i == 85) // nie wyłączamy 67 i 77 i 85
		    {
			    continue;
		    }
			clouds[i].TutorialDisableCloud();
		}
		
		mapSlots[2].GetComponent<BaseControl>().Activate(false);
		mapSlots[3].GetComponent<BaseControl>().Activate(false);
	}
}
