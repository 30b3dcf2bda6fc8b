/*
 * Tracks a player's ammunition in three parts: a timed production queue, the stored ammo used in
 * battle, and one running level research. BaseProjectileData wraps one projectile entry: it works
 * out a type from the ID prefix and reads space, cooldown and production time from balance data
 * for the raw ID and level. ProduceProjectile charges the player, writes the entry into castle
 * data and rebuilds the local queue. Update then calls UpdateProduction in the main and map
 * scenes, which spends the time elapsed since a stored start timestamp and moves finished units
 * into storage. Storage, queue and research changes are all written through CastleManager and then
 * mirrored into local lists. Initialize must be called so profile refreshes rebuild both lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static DataManager;

public class ProjectileManager
{
	/// <summary>
	/// Raised after a research starts in ResearchProjectileLevel and after it finishes in
	/// ImmediateFinishResearch; it carries no data, so listeners re-read the research state
	/// themselves.
	/// </summary>
	public delegate void AmmoResearchEvent();
	
	public enum ProjectileGenericType
	{
		BIG = 0,
		FAST,
		CLUSTER,
		SPONGE,
		CHAIN,
		ROCKET,
		DELAY_CLUSTER,
		DELAY_CLUSTER_DEBRIS,
		FIRE,
		BOOMERANG,
		CARPET,
		UNRECOGNIZED,
	}
	
	/// <summary>
	/// Pairs a projectile entry with a flag saying whether it is available at a given building
	/// level. The armory production list and the lab research list both fill it.
	/// </summary>
	public struct ProjectileProducibility
	{
		public BaseProjectileData projectileData;
		public bool Productibility;
	}
	
	/// <summary>
	/// Payload passed to SiEventManager.RaiseSiEvent; in this class it is only raised with
	/// PROJECTILE_PRODUCED, once per finished unit.
	/// </summary>
	public class ProjectileProductionEvent
	{
		public enum EventType
		{
			PROJECTILE_ADDED_TO_QUEUE = 0,
			PROJECTILE_PRODUCED,
			PROJECTILE_REMOVED_FROM_QUEUE
		}
		
		public BaseProjectileData ProducedProjectile;
		public EventType ProjectileProductionEventType;
		public ProjectileProductionEvent(BaseProjectileData ProjectileToProduce, EventType eventType)
		{
			ProducedProjectile = ProjectileToProduce;
			ProjectileProductionEventType = eventType;
		}
	}

	/// <summary>
	/// One projectile kind at one level, with a count in Amount. The constructors that take data
	/// call Initialize, which fills the derived fields from the ID and Level. The parameterless
	/// constructor skips Initialize, so its type stays UNRECOGNIZED and its derived fields keep
	/// their defaults.
	/// </summary>
	public class BaseProjectileData
	{
		public string ID;
		public int Amount;
		public int Level;
		public string OwnerID;
		
		public string PrefabId;
		public string SpriteId;
		public int SpaceRequirement;
		/// <summary>
		/// The 1.0 default only survives when Initialize is skipped; Initialize overwrites it with
		/// the balance cooldown for this level.
		/// </summary>
		public float CooldownTimeValue = 1.0f;
		/// <summary>
		/// Set to CooldownTimeValue when the ammo is shot, then counted down by Update during
		/// battle; Initialize resets it to zero.
		/// </summary>
		public float CooldownTimeLeft;
		
		/// <summary>
		/// Starts as the full production time of one unit. UpdateProduction lowers it only for the
		/// head of the queue, and GetTotalProductionTime reads it only for the head.
		/// </summary>
		public float ProductionTimeLeftInSeconds;
		
		private ProjectileGenericType projectileType = ProjectileGenericType.UNRECOGNIZED;
		
		public BaseProjectileData()
		{
		}		
		
		public BaseProjectileData(string Id, int Amount, int Level, string OwnerId)
		{
			ID = Id;
			this.Amount = Amount;
			this.Level = Level;
			OwnerID = OwnerId;
			
			Initialize();
		}
		
		/// <summary>
		/// Copies only ID, Level and OwnerID and forces Amount to 1. The derived fields are
		/// computed again by Initialize rather than copied, so the copy's cooldown starts at zero
		/// and its production time is the full time.
		/// </summary>
		public BaseProjectileData(BaseProjectileData projectileToCopy)
		{
			ID = projectileToCopy.ID;
			Amount = 1;
			Level = projectileToCopy.Level;
			OwnerID = projectileToCopy.OwnerID;

			Initialize();
		}

		/// <summary>
		/// For production queue entries the level is not taken from the entry. GetAmmoLevel reads
		/// the castle's current level for this ID, so a finished research changes the level of
		/// queued units on the next rebuild. Level must be set before Initialize, because every
		/// balance lookup uses it.
		/// </summary>
		public BaseProjectileData(CastleDataManager.CastleData.AmmoProductionData ammoData)
		{
			ID = ammoData.projectileId;
			Amount = ammoData.projectileAmount;
			OwnerID = Singleton.DataManager.Credentials.Id;
			
			Level = GetAmmoLevel();
			
			Initialize();
		}
		
		/// <summary>
		/// Stored ammo keeps the level and owner saved with it, unlike production entries.
		/// </summary>
		public BaseProjectileData(CastleDataManager.CastleData.AmmoStoredData ammoData)
		{
			ID = ammoData.projectileId;
			Amount = ammoData.projectileAmount;
			OwnerID = ammoData.ownerId;
			
			Level = ammoData.projectileLevel;
			
			Initialize();
		}
		
		/// <summary>
		/// Order matters here: projectileType is set first because the prefab and sprite switches
		/// read it. All balance lookups use ID and Level, which the constructors set before calling
		/// this. It also resets the cooldown and the production time, so calling it again on a live
		/// entry clears both.
		/// </summary>
		public void Initialize()
		{
			projectileType = RecognizeTypeFromID();
			SpaceRequirement = GetSpaceRequirementForProjectile();
			PrefabId = GetPrefabIdForProjectile();
			SpriteId = GetSpriteIdForProjectile();
			CooldownTimeValue = GetCooldownTime();
			CooldownTimeLeft = 0.0f;
			
			ProductionTimeLeftInSeconds = GetProductionTime();
		}
		
		/// <summary>
		/// Matches the start of the ID with a case-sensitive StartsWith, so "rocket_2" gives
		/// ROCKET. None of these prefixes is the start of another, so the order of the checks does
		/// not change the result. An ID with no known prefix logs a warning and stays UNRECOGNIZED.
		/// </summary>
		private ProjectileGenericType RecognizeTypeFromID()
		{
			if (ID.StartsWith("big"))
				return ProjectileGenericType.BIG;
			
			if (ID.StartsWith("fast"))
				return ProjectileGenericType.FAST;
			
			if (ID.StartsWith("cluster"))
				return ProjectileGenericType.CLUSTER;

			if (ID.StartsWith("sponge"))
				return ProjectileGenericType.SPONGE;
			
			if (ID.StartsWith("chain"))
				return ProjectileGenericType.CHAIN;
			
			if (ID.StartsWith("rocket"))
				return ProjectileGenericType.ROCKET;
			
			if (ID.StartsWith("delay")) 
				return ProjectileGenericType.DELAY_CLUSTER;
			
			if (ID.StartsWith("fire"))
				return ProjectileGenericType.FIRE;
			
			if (ID.StartsWith("boomerang"))
				return ProjectileGenericType.BOOMERANG;
			
			if (ID.StartsWith("carpet"))
				return ProjectileGenericType.CARPET;
			
			DebugUtils.LogWarning("Projectile " + ID + " couldn't be recognized!");
			return ProjectileGenericType.UNRECOGNIZED;
		}
		
		private int GetSpaceRequirementForProjectile()
		{
			// Balance data is keyed by the raw ID, the part before the first underscore, together
			// with the level. For example "fast_01" at level 2 is looked up as ("fast", 2).
			return Singleton.DataManager.BalconomyManager.Viewer.GetProjectileSpaceRequirement(Singleton.ProjectileManager.GetRawProjectileID(ID), Level);
		}
		
		/// <summary>
		/// Maps the recognized type to a sprite name. UNRECOGNIZED logs a warning and returns an
		/// empty string.
		/// </summary>
		public string GetSpriteIdForProjectile()
		{
			switch(projectileType)
			{
			case(ProjectileGenericType.CLUSTER):
				return "ammoClusterIcon";
			
			case(ProjectileGenericType.FAST):
				return "ammoFastIcon";
			
			case(ProjectileGenericType.BIG):
				return "ammoBigIcon";
			
			case(ProjectileGenericType.SPONGE):
				return "ammoSpongeIcon";
			
			case(ProjectileGenericType.CHAIN):
				return "ammoChainIcon";
			
			case(ProjectileGenericType.ROCKET):
				return "ammoRocketIcon";
			
			case(ProjectileGenericType.DELAY_CLUSTER):
				return "ammoDelayClusterIcon";
			
			case(ProjectileGenericType.DELAY_CLUSTER_DEBRIS):
				return "ammoDelayClusterDebris";
			
			case(ProjectileGenericType.FIRE):
				return "ammoFireballIcon";

			case(ProjectileGenericType.BOOMERANG):
				return "ammoBoomerangIcon";

			case(ProjectileGenericType.CARPET):
				return "ammoCarpetIcon";
			
			default:
				DebugUtils.LogWarning("Couldn't specify projectile sprite name!");
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Same mapping as the sprite lookup, giving prefab names. UNRECOGNIZED again returns an
		/// empty string with a warning.
		/// </summary>
		private string GetPrefabIdForProjectile()
		{
			switch(projectileType)
			{
			case(ProjectileGenericType.CLUSTER):
				return "ClusterProjectile";
				
			case(ProjectileGenericType.FAST):
				return "FastProjectile";
				
			case(ProjectileGenericType.BIG):
				return "BigProjectile";
				
			case(ProjectileGenericType.SPONGE):
				return "SpongeProjectile";
				
			case(ProjectileGenericType.CHAIN):
				return "ChainProjectile";
				
			case(ProjectileGenericType.ROCKET):
				return "RocketProjectile";
				
			case(ProjectileGenericType.DELAY_CLUSTER):
				return "DelayClusterProjectile";
				
			case(ProjectileGenericType.DELAY_CLUSTER_DEBRIS):
				return "DelayClusterDebrisProjectile";
				
			case(ProjectileGenericType.FIRE):
				return "FireProjectile";
			
			case(ProjectileGenericType.BOOMERANG):
				return "BoomerangProjectile";
			
			case(ProjectileGenericType.CARPET):
				return "CarpetProjectile";
				
			default:
				DebugUtils.LogWarning("Couldn't specify projectile prefab name!");
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Reads the castle's stored level for the full ID, not the raw ID used by the balance
		/// lookups.
		/// </summary>
		public int GetAmmoLevel()
		{
			return Singleton.DataManager.CastleManager.Viewer.GetProjectileLevel(ID);
		}		
		
		/// <summary>
		/// Queries the balance data on every call, and UpdateProduction calls it several times per
		/// unit, so it always reflects the current Level.
		/// </summary>
		public float GetProductionTime()
		{
			return Singleton.DataManager.BalconomyManager.Viewer.GetProjectileProductionTime(Singleton.ProjectileManager.GetRawProjectileID(ID), Level);
		}		
		
		public float GetResearchTime()
		{
			return Singleton.DataManager.BalconomyManager.Viewer.GetProjectileResearchTime(Singleton.ProjectileManager.GetRawProjectileID(ID), Level);
		}
		
		private float GetCooldownTime()
		{
			return Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(ID), Level).cooldownTime;
		}
		
		public ProjectileGenericType GetProjectileGenericType()
		{
			return projectileType;
		}
		
		/// <summary>
		/// Every recognized type returns the same blue. DELAY_CLUSTER_DEBRIS breaks out with a
		/// warning, and it and UNRECOGNIZED both reach the red fallback below.
		/// </summary>
		public Color GetProjectileBackgroundSpriteColor()
		{
			switch(projectileType)
			{
			case(ProjectileGenericType.BIG):
				// RGB of 25, 95 and 255 out of 255, with alpha at the Color default.
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.FAST):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.CLUSTER):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.SPONGE):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.CHAIN):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.ROCKET):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.DELAY_CLUSTER):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
				
			case(ProjectileGenericType.DELAY_CLUSTER_DEBRIS):
				DebugUtils.LogWarning("Should not get here");
				break;
				
			case(ProjectileGenericType.FIRE):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);

			case(ProjectileGenericType.BOOMERANG):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);

			case(ProjectileGenericType.CARPET):
				return new Color(25.0f / 255.0f, 95.0f / 255.0f, 1.0f);
			}
			
			DebugUtils.LogWarning("Couldn't get projectile background color!");
			return Color.red;
		}
		
		public string GetProjectileName()
		{
			// Builds the balance display name plus the level, for example a name "Fast" at level 3
			// gives "Fast (Level 3)".
			string ammoName = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileName(Singleton.ProjectileManager.GetRawProjectileID(ID)) + " (Level " + Level.ToString() +")";
			return ammoName;
		}
		
		public string GetProjectileUpgradeLabel()
		{
			// Names the next level, Level + 1. It does not check whether that level exists.
			string upgradeLabel = "Upgrade " + Singleton.DataManager.BalconomyManager.Viewer.GetProjectileName(Singleton.ProjectileManager.GetRawProjectileID(ID)) + " to level " + (Level + 1).ToString() +(" ?");
			return upgradeLabel;
		}
	}
	
	public delegate void StorageAmmoChangeEvent(List<BaseProjectileData> playerStorageAmmoList);

	/// <summary>
	/// Both events start with an empty delegate, so they can be invoked with no subscribers without
	/// a null check.
	/// </summary>
	public event AmmoResearchEvent OnAmmoResearchEvent = delegate(){};
	public event StorageAmmoChangeEvent OnStorageAmmoChangeEvent = delegate(List<BaseProjectileData> a){};
	/// <summary>
	/// Local mirror of the castle production queue. RecreateProductionQueue rebuilds it with new
	/// objects, so references taken before a rebuild no longer match by reference in
	/// GetProjectilePositionInQueue.
	/// </summary>
	List<BaseProjectileData> _productionProjectilesList = new List<BaseProjectileData>();
	/// <summary>
	/// Local mirror of stored ammo. Battle cooldowns live on these objects, so each rebuild in
	/// InitializePlayerProjectilesList sets every cooldown back to zero.
	/// </summary>
	List<BaseProjectileData> _playerProjectilesList = new List<BaseProjectileData>();

	/// <summary>
	/// Returns the text before the first underscore: "big_2" gives "big", and an ID with no
	/// underscore comes back whole.
	/// </summary>
	public string GetRawProjectileID(string Id)
	{
		string[] rawData = Id.Split('_');
		return rawData[0];
	}
	
	// Production Mechanics
	public void ProduceProjectile(BaseProjectileData projectileToProduce)
	{
		//Check if trying to fill the storage with amount bigger that can fit in it
		if(projectileToProduce.Amount > 1) //MAXPRODUCTION
		{
			// An Amount above 1 means "fill the free space": free space is total capacity minus
			// what storage and the queue take. Integer division by the space per unit sets how
			// many fit, for example (50 - 20 - 10) / 3 = 6. If none fit it returns before any
			// charge. An Amount of 1 skips this capacity check.
			int sizeToFill = Singleton.DataManager.CastleManager.Viewer.GetTotalAmmoCapacity() - Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInStorage() - Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInProduction();

			projectileToProduce.Amount = sizeToFill / projectileToProduce.SpaceRequirement;
			if (projectileToProduce.Amount == 0)
				return;
		}
		
		// The price is built from the adjusted Amount, so the charge matches the count actually
		// queued. Nothing is posted or queued if the purchase is declined.
		PriceBonusData priceBonus = new PriceBonusData(projectileToProduce, PriceBonusData.PBDType.PBD_PROJECTILE);
		if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(priceBonus))
		{
			for (int i = 0; i < projectileToProduce.Amount; ++i)
			{
				// One request per unit, each stamped with the current UTC time in a fixed
				// invariant-culture format.
				Usefull.Request.PostProduceAmmo(projectileToProduce.ID,Singleton.TimeMachine.GetRealUtcTime().ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			}
			AddProjectilesToProductionQueue(projectileToProduce);
		}
	}

	private void AddProjectilesToProductionQueue(BaseProjectileData projectileToProduce)
	{		
		// When the queue is empty, production time starts counting from now. Without this reset,
		// elapsed time from an old timestamp would finish the new units at once. The count is read
		// before the new entry is added, so this check must come first.
		if(Singleton.DataManager.CastleManager.Viewer.GetAmmoProductionList().Count == 0)
		{
			Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(Singleton.TimeMachine.GetRealUtcTime());
		}
		
		Singleton.DataManager.CastleManager.Writer.AddProjectileToProductionQueue(projectileToProduce);
		RecreateProductionQueue();
	}
	
	/// <summary>
	/// Refunds and posts only if the castle data really removed the entry at that index.
	/// </summary>
	public void CancelProducingProjectile(BaseProjectileData projectileToProduce, int iIndexInQueue)
	{
		bool isJobRemoved = RemoveProjectileFromProductionQueue(projectileToProduce, iIndexInQueue);
		if (!isJobRemoved)
			return;

		// The copy constructor yields Amount 1, so both the cancel request and the refund cover a
		// single unit whatever the queued entry's amount.
		BaseProjectileData singleData = new BaseProjectileData(projectileToProduce);
		singleData.Amount = 1;
		Usefull.Request.PostCancelAmmoProduction(singleData.ID,iIndexInQueue);
		
		PriceBonusData priceBonus = new PriceBonusData(singleData, PriceBonusData.PBDType.PBD_PROJECTILE);
		Singleton.ShoppingMall.IDecideToReturnThisPreciousPriceBonusData(priceBonus);

		RecreateProductionQueue();
	}
	
	private bool RemoveProjectileFromProductionQueue(BaseProjectileData projectileToRemove, int iIndexInQueue)
	{
		return Singleton.DataManager.CastleManager.Writer.RemoveProjectileFromProductionQueue(projectileToRemove, iIndexInQueue);
	}
	
	/// <summary>
	/// Rebuilds the local queue from castle data with new objects. Their levels come from the
	/// current castle levels, and their ProductionTimeLeftInSeconds is the full time again until
	/// the next UpdateProduction.
	/// </summary>
	public void RecreateProductionQueue()
	{
		_productionProjectilesList.Clear();
		List<CastleDataManager.CastleData.AmmoProductionData> productionList = Singleton.DataManager.CastleManager.Viewer.GetAmmoProductionList();
		
		for(int i = 0; i < productionList.Count; i++)
		{
			BaseProjectileData projectileData = new BaseProjectileData(productionList[i]);
			_productionProjectilesList.Add(projectileData);
		}
		
		DebugPrintProductionQueue();
	}

	/// <summary>
	/// Spends the time elapsed since the stored start timestamp, one unit at a time, from the head
	/// of the queue. Each finished unit moves the timestamp to now minus the leftover seconds, so
	/// partial progress carries over. For example, a 30 s unit with 75 s elapsed finishes two
	/// units. It then stores 15 s of progress in the timestamp and sets the head's time left to 15
	/// s.
	/// </summary>
	private void UpdateProduction()
	{
		if(_productionProjectilesList.Count == 0)
			return;

		TimeSpan timeFromProdStartToNow = Singleton.TimeMachine.GetRealUtcTime().Subtract(Singleton.DataManager.CastleManager.Viewer.GetProductionStartTimeStamp());
		float secondsPassed = (float)timeFromProdStartToNow.TotalSeconds;
		
		bool productionChanged = false;
		
		// The loop also ends when exactly zero seconds remain, or when the head needs more time
		// than is left.
		while(secondsPassed != 0)
		{
			if(_productionProjectilesList.Count == 0)
			{
				// Once the whole queue is done, the timestamp restarts at now so the next order
				// does not inherit old time.
				if (productionChanged)
					Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(Singleton.TimeMachine.GetRealUtcTime());

				break;
			}
			
			BaseProjectileData projectileToProduce = _productionProjectilesList[0];
			
			if(projectileToProduce.GetProductionTime() <= secondsPassed)
			{
				secondsPassed -= projectileToProduce.GetProductionTime();
				// The local entry loses one unit and leaves the local list at zero; the castle
				// queue is updated separately just below at index 0.
				projectileToProduce.Amount--;
				if(projectileToProduce.Amount <= 0)
				{
					_productionProjectilesList.RemoveAt(0);
				}
				
				// Writes to storage, pushes the profile and rebuilds the stored ammo list, which
				// also resets battle cooldowns.
				Singleton.ProjectileManager.AddProjectileToStorage(projectileToProduce);

				RemoveProjectileFromProductionQueue(projectileToProduce, 0);

				// The event gets a separate single-unit copy, so listeners never hold the live
				// queue entry.
				BaseProjectileData producedProjectile = new BaseProjectileData(projectileToProduce);
				producedProjectile.Amount = 1;
				
				Singleton.SiEventManager.RaiseSiEvent(new ProjectileProductionEvent(producedProjectile, ProjectileProductionEvent.EventType.PROJECTILE_PRODUCED));

				productionChanged = true;
				Usefull.Request.PostFinishProjectile(projectileToProduce.ID);

				Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(Singleton.TimeMachine.GetRealUtcTime().AddSeconds(-secondsPassed));
			}
			else
			{
				// The head entry is still unfinished, so only its remaining time is updated for
				// display and for GetTotalProductionTime.
				projectileToProduce.ProductionTimeLeftInSeconds = projectileToProduce.GetProductionTime() - secondsPassed;
				break;
			}
		}
	}

    /// <summary>
    /// The head counts its remaining time plus full time for its other units; every later entry
    /// counts full time times Amount. For example, the head has 10 s left with 3 units of 30 s (10
    /// + 60), and the next entry is 2 units of 20 s (40), for 110 s. It is only current after
    /// UpdateProduction has run.
    /// </summary>
    public float GetTotalProductionTime()
    {
        if (_productionProjectilesList.Count <= 0)
            return 0.0f;

        float totalProductionTime = _productionProjectilesList[0].ProductionTimeLeftInSeconds + _productionProjectilesList[0].GetProductionTime() * (_productionProjectilesList[0].Amount - 1);

        for (int i = 1; i < _productionProjectilesList.Count; i++)
        {
            totalProductionTime += _productionProjectilesList[i].GetProductionTime() * _productionProjectilesList[i].Amount;
        }

        return totalProductionTime;
    }

    public void ImmediatelyFinishProduction()
    {
        // Shifting the start back a year makes UpdateProduction treat that much time as already
        // passed, so the queue finishes in one pass.
        Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(Singleton.DataManager.CastleManager.Viewer.GetProductionStartTimeStamp().AddYears(-1));
        UpdateProduction();
        // Restarts the clock at now, dropping any leftover time from the shifted year.
        Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(Singleton.TimeMachine.GetRealUtcTime());
    }
    public void ReduceProductionTimeByPercentage(float reductionPercentage)
    {
        // reductionPercentage is used as a plain multiplier, so 0.25 takes a quarter off: 200 s of
        // queue gives 50 s.
        float timeReduction = GetTotalProductionTime() * reductionPercentage;
        DateTime adjustedTimestamp = Singleton.DataManager.CastleManager.Viewer.GetProductionStartTimeStamp();
        // Moving the start timestamp earlier counts as extra elapsed time, so the next
        // UpdateProduction finishes whatever that time covers.
        adjustedTimestamp = adjustedTimestamp.AddSeconds(-timeReduction);
        Singleton.DataManager.CastleManager.Writer.SetAmmoProductionStartTimestamp(adjustedTimestamp);

		Usefull.Request.PostFinishAmmoCommercial(Mathf.FloorToInt(timeReduction));
    }

	public bool IsSomethingProducingNow()
	{
		if(_productionProjectilesList.Count > 0)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Returns the live list itself; later rebuilds clear and refill the same list object.
	/// </summary>
	public List<BaseProjectileData> GetProductionQueue()
	{
		return _productionProjectilesList;
	}
	
	/// <summary>
	/// Compares by reference, not by ID, and returns -1 when the object is not in the current list.
	/// </summary>
	public int GetProjectilePositionInQueue(BaseProjectileData projDataRef)
	{
		for(int i = 0; i < _productionProjectilesList.Count; i++)
		{
			if(_productionProjectilesList[i] == projDataRef)
				return i;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Maps the ammo type to its production analytics event. DELAY_CLUSTER_DEBRIS and UNRECOGNIZED
	/// log an error and get the FAST event.
	/// </summary>
	private BIManager.AMMO_PRODUCED_BAEVENT ResolveAmmoProductionBIEvent(ProjectileGenericType ammoType)
	{
		switch (ammoType)
		{
		case (ProjectileGenericType.BIG):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_BIG;

		case (ProjectileGenericType.BOOMERANG):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_BOOMERANG;

		case (ProjectileGenericType.CARPET):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_CARPET;
			
		case (ProjectileGenericType.CHAIN):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_CHAIN;
			
		case (ProjectileGenericType.CLUSTER):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_CLUSTER;
			
		case (ProjectileGenericType.DELAY_CLUSTER):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_DELAY_CLUSTER;
			
		case (ProjectileGenericType.FAST):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_FAST;
			
		case (ProjectileGenericType.FIRE):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_FIRE;
			
		case (ProjectileGenericType.ROCKET):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_ROCKET;
			
		case (ProjectileGenericType.SPONGE):
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_SPONGE;
			
		default:
			DebugUtils.LogError("Shouldn't get here!");
			return BIManager.AMMO_PRODUCED_BAEVENT.AMMO_PRODUCED_FAST;
		}
	}

	private void DebugPrintProductionQueue()
	{
		// Unlike the request timestamps, this format uses the current culture.
		DebugUtils.Log("Production Queue State. Time " + Singleton.TimeMachine.GetRealUtcTime().ToString("dd/MM/yyyy HH:mm:ss"));
		
		for(int i = 0; i < _productionProjectilesList.Count; i++)
		{
			DebugUtils.Log("Queue pos: " + i + " AmmoType: " + _productionProjectilesList[i].GetProjectileName() + " AmmoAmount: " + _productionProjectilesList[i].Amount);
		}
	}
    
    // Research/Upgrade Mechanics
    public bool IsSomethingResearchingNow()
    {
        // Research counts as running while the stored research has a non-empty projectile ID;
        // ClearProjectileResearch ends it.
        return !string.IsNullOrEmpty(Singleton.DataManager.CastleManager.Viewer.GetResearchData().projectileId);
    }
    /// <summary>
    /// Called from Update in the main and map scenes. It finishes the research once the remaining
    /// time reaches zero or below.
    /// </summary>
    public void UpdateResearch()
    {
        if (IsSomethingResearchingNow())
        {
            TimeSpan remainingTime = GetResearchRemainingTime();
            if (remainingTime.TotalSeconds <= 0)
            {
                ImmediateFinishResearch();
            }
        }
    }
    /// <summary>
    /// The research target is the current level plus one. This method does not check cost, the
    /// maximum level or a research already running; it posts, stores the start, pushes the profile
    /// and raises the event.
    /// </summary>
    public void ResearchProjectileLevel(string projectileId)
    {
        int level = Singleton.DataManager.CastleManager.Viewer.GetProjectileLevel(projectileId);
        Usefull.Request.PostResearchProjectile(projectileId);
        Singleton.DataManager.CastleManager.Writer.StartProjectileResearch(projectileId, level + 1);
        Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		OnAmmoResearchEvent.Invoke();
    }
    /// <summary>
    /// Remaining time is start plus the balance research time for the target level, minus now. It
    /// goes negative once overdue.
    /// </summary>
    public TimeSpan GetResearchRemainingTime()
    {
        CastleDataManager.CastleData.AmmoResearchData data = Singleton.DataManager.CastleManager.Viewer.GetResearchData();   
        float researchTime = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileResearchTime(GetRawProjectileID(data.projectileId), data.projectileLevel);
        return (data.researchStartTimestamp.AddSeconds(researchTime)).Subtract(Singleton.TimeMachine.GetRealUtcTime());
    }
    /// <summary>
    /// Sets the new level, upgrades stored ammo of that ID, clears the research and pushes the
    /// profile before raising the event. The stored list is then rebuilt so battle data shows the
    /// new level. It is reached from UpdateResearch and can also be called directly.
    /// </summary>
    public void ImmediateFinishResearch()
    {
        CastleDataManager.CastleData.AmmoResearchData data = Singleton.DataManager.CastleManager.Viewer.GetResearchData();
		Usefull.Request.PostFinishResearchProjectile();
		
        Singleton.DataManager.CastleManager.Writer.FinishProjectileResearch(data.projectileId, data.projectileLevel);
        Singleton.DataManager.CastleManager.Writer.TryToUpgradeStoredProjectileInPlayersList(data.projectileId, data.projectileLevel);
        Singleton.DataManager.CastleManager.Writer.ClearProjectileResearch();
        Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		OnAmmoResearchEvent.Invoke();
		
		InitializePlayerProjectilesList();
		
		// A temporary entry is built only to resolve the type for analytics, and its constructor
		// still runs the balance lookups.
		BaseProjectileData researchedAmmo = new BaseProjectileData(data.projectileId, 1, data.projectileLevel, String.Empty);
		Singleton.BIManager.LogEvent(ResolveAmmoUpgradeBIEvent(researchedAmmo.GetProjectileGenericType()));
    }
	
	/// <summary>
	/// Same mapping as the production analytics, for upgrades; unknown types log an error and get
	/// the FAST event.
	/// </summary>
	private BIManager.AMMO_UPGRADE_BAEVENT ResolveAmmoUpgradeBIEvent(ProjectileGenericType ammoType)
	{
		switch (ammoType)
		{
		case (ProjectileGenericType.BIG):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_BIG;
			
		case (ProjectileGenericType.BOOMERANG):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_BOOMERANG;
			
		case (ProjectileGenericType.CARPET):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_CARPET;
			
		case (ProjectileGenericType.CHAIN):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_CHAIN;
			
		case (ProjectileGenericType.CLUSTER):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_CLUSTER;
			
		case (ProjectileGenericType.DELAY_CLUSTER):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_DELAY_CLUSTER;
			
		case (ProjectileGenericType.FAST):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_FAST;
			
		case (ProjectileGenericType.FIRE):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_FIRE;
			
		case (ProjectileGenericType.ROCKET):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_ROCKET;
			
		case (ProjectileGenericType.SPONGE):
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_SPONGE;
			
		default:
			DebugUtils.LogError("Shouldn't get here!");
			return BIManager.AMMO_UPGRADE_BAEVENT.AMMO_UPGRADE_FAST;
		}
	}

	/// <summary>
	/// Must be called before profile refreshes can rebuild the lists. Each call adds one more
	/// subscription, so calling it twice runs the refresh handler twice.
	/// </summary>
	public void Initialize()
	{
		Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
	}
	
	/// <summary>
	/// Unsubscribes only while the Singleton is still valid, so the finalizer does not touch a
	/// torn-down manager.
	/// </summary>
	~ProjectileManager()
	{
		if(Singleton.IsValid)
			Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
	}

	/// <summary>
	/// In battle only cooldowns count down, and a value can end slightly below zero before it
	/// stops. Production and research advance only in the main and map scenes; other scenes do
	/// nothing.
	/// </summary>
	public void Update()
	{
		if(Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE)
		{
			for(int i = 0; i < _playerProjectilesList.Count; i++)
			{
				if(_playerProjectilesList[i].CooldownTimeLeft > 0)
					_playerProjectilesList[i].CooldownTimeLeft -= Time.deltaTime;
			}	
		}
		else if(Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN ||
				Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAP)
		{
			UpdateProduction();
			UpdateResearch();
		}
	}
	
	/// <summary>
	/// Clears cooldowns on the existing objects without rebuilding the list.
	/// </summary>
	public void ResetAllProjectileCooldown()
	{
		for(int i = 0; i < _playerProjectilesList.Count; i++)
		{
			_playerProjectilesList[i].CooldownTimeLeft = 0.0f;
		}
	}
	
	/// <summary>
	/// Returns the first stored entry whose full ID matches, or null.
	/// </summary>
	private BaseProjectileData FindProjectileDataInCollection(string ammoTypeId)
	{
		BaseProjectileData projectileData;

		projectileData = _playerProjectilesList.Find(
			delegate(BaseProjectileData x) 
			{ 
				return x.ID == ammoTypeId; 
			});

		return projectileData;
	}
	
	/// <summary>
	/// Uses the first entry with this ID and returns 0 when there is none.
	/// </summary>
	public int GetAmmoAmount(string ammoTypeId)
	{
		BaseProjectileData projData = _playerProjectilesList.Find(
			delegate(BaseProjectileData x) 
			{ 
				return x.ID == ammoTypeId; 
			});
		
		if(projData != null)
			return projData.Amount;
		else
			return 0;
	}
	
	/// <summary>
	/// Every stored-ammo change goes through castle data, a profile push and a full list rebuild,
	/// which raises OnStorageAmmoChangeEvent.
	/// </summary>
	public void AddProjectileToStorage(BaseProjectileData projectileRef)
	{
		Singleton.DataManager.CastleManager.Writer.AddProjectileToStorage(projectileRef);
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		
		Singleton.BIManager.LogEvent(ResolveAmmoProductionBIEvent(projectileRef.GetProjectileGenericType()));
		InitializePlayerProjectilesList();
	}
	
	/// <summary>
	/// Same write, push and rebuild path as adding, but it also posts a removal request first.
	/// </summary>
	public void RemoveProjectileFromStorage(string ammoTypeId)
	{
		Usefull.Request.PostRemoveProjectile(ammoTypeId);
		Singleton.DataManager.CastleManager.Writer.RemoveProjectileFromStorage(ammoTypeId);
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
		
		InitializePlayerProjectilesList();
	}
	
	/// <summary>
	/// Battle path: it changes the local entry in place instead of rebuilding, which keeps the
	/// cooldown set here. It does not push the profile. Castle storage is reduced even when no
	/// local entry matches.
	/// </summary>
	public void DestroyShootedProjectile(string ammoTypeId)
	{
		BaseProjectileData projectileData = FindProjectileDataInCollection(ammoTypeId);

		if (projectileData != null)
		{
			projectileData.CooldownTimeLeft = projectileData.CooldownTimeValue;
			projectileData.Amount--;
			if(projectileData.Amount <= 0)
			{
				_playerProjectilesList.Remove(projectileData);
			}			
			
			Singleton.BIManager.LogEvent(ResolveAmmoUsedBIEvent(projectileData.GetProjectileGenericType()));
		} 
		
		Singleton.DataManager.CastleManager.Writer.RemoveProjectileFromStorage(ammoTypeId);
		OnStorageAmmoChangeEvent(_playerProjectilesList);
	}
	
	public BaseProjectileData GetProjectileDataById(string ammoId)
	{
		return FindProjectileDataInCollection(ammoId);
	}
	
	/// <summary>
	/// Rebuilds from castle stored data with new objects, so battle cooldowns return to zero, then
	/// notifies listeners.
	/// </summary>
	private void InitializePlayerProjectilesList()
	{
		_playerProjectilesList.Clear();
		List<CastleDataManager.CastleData.AmmoStoredData> storedList = Singleton.DataManager.CastleManager.Viewer.GetAmmoStoredList();
		
		for(int i = 0; i < storedList.Count; i++)
		{
			BaseProjectileData projectileData = new BaseProjectileData(storedList[i]);
			_playerProjectilesList.Add(projectileData);
		}
		
		OnStorageAmmoChangeEvent(_playerProjectilesList);
	}
	
	/// <summary>
	/// Adds one entry per known ammo level record, marked available when the armory meets the
	/// definition's requirement. The struct variable is reused, but List.Add copies a struct, so
	/// each entry keeps its own values.
	/// </summary>
	public List<ProjectileProducibility> GetProductionListForArmoryLevel(int armoryLevel)
	{
		List<ProjectileProducibility> productionList = new List<ProjectileProducibility>();
		ProjectileProducibility producibility;
		producibility = new ProjectileProducibility();
		for (int i=0 ; i < Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList().Count ; i++)
		{
			int curLevel = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList() [i].ProjectileLevel;
			string curProj = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList() [i].ProjectileId;
			BalconomyDataManager.ProjectileDefinition projDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDefinition(curProj);
			producibility.projectileData = new BaseProjectileData(curProj, 1, curLevel, Singleton.DataManager.Credentials.Name);
			
			if (projDefinition.armoryLevelRequirement <= armoryLevel)
			{
				producibility.Productibility = true;
			}
			else
			{
				producibility.Productibility = false;
			}
			productionList.Add(producibility);
		}
		return productionList;
	}
	
	/// <summary>
	/// An ammo can be researched only if a next level exists and the lab meets that level's
	/// requirement. For example, at level 2 with max 3 the lab requirement for level 3 decides; at
	/// level 3 it is false.
	/// </summary>
	public List<ProjectileProducibility> GetResearchListForLabLevel(int labLevel)
	{
		List<ProjectileProducibility> productionList = new List<ProjectileProducibility>();
		List<CastleDataManager.CastleData.AmmoLevelsData> levelList = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList();
		for (int i=0 ; i < levelList.Count ; i++)
		{
			ProjectileProducibility producibility;
			producibility = new ProjectileProducibility();
			producibility.projectileData = new BaseProjectileData(levelList[i].ProjectileId, 1, levelList[i].ProjectileLevel, Singleton.DataManager.Credentials.Name);
			BalconomyDataManager.ProjectileLevel maxProjLevel = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileMaxLevelData(Singleton.ProjectileManager.GetRawProjectileID(levelList[i].ProjectileId));
			
			
			if (maxProjLevel.level >= levelList[i].ProjectileLevel + 1)
			{
				int neededLabLevel = Singleton.DataManager.BalconomyManager.Viewer.GetLaboratoryRoomLevelNeedeedForProjectileOnLevel(levelList[i].ProjectileId, levelList[i].ProjectileLevel + 1);
				if (neededLabLevel <= labLevel)
				{
					producibility.Productibility = true;
				}
				else
				{
					producibility.Productibility = false;
				}
			}
			else
			{
				producibility.Productibility = false;
			}
			productionList.Add(producibility);
		}
		return productionList;
	}
	
	/// <summary>
	/// Returns nothing without an armory room, and otherwise uses the same requirement filter as
	/// the armory production list.
	/// </summary>
	public List<BaseProjectileData> GetPlayersProductibleProjectiles()
	{
		List<BaseProjectileData> playerProductibles = new List<BaseProjectileData>();
		int armoryLevel = Singleton.DataManager.CastleManager.Viewer.GetArmoryRoomLevel();
		if( armoryLevel > 0)
		{
		for(int i=0 ; i < Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList().Count ; i++)
		{
			int curLevel = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList() [i].ProjectileLevel;
			
			string curProj = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList() [i].ProjectileId;
			BalconomyDataManager.ProjectileDefinition projDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDefinition(curProj);
			if (projDefinition.armoryLevelRequirement <= armoryLevel)
			{
				playerProductibles.Add(new BaseProjectileData(curProj, 1, curLevel, Singleton.DataManager.Credentials.Name));
			}
		}}
		return playerProductibles;
		
	}
	
	/// <summary>
	/// Besides answering, it shows a popup message when storage is empty.
	/// </summary>
	public bool HasPlayerAnyProjectilesInStorage()
	{
		if(_playerProjectilesList.Count <= 0)
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_5"),Color.red);			
			return false;
		}
		else
			return true;
	}
	
	/// <summary>
	/// The queue is rebuilt before UpdateProduction, which spends time from the local list.
	/// Production that finished while away is then moved into storage before the castle ammo
	/// refresh.
	/// </summary>
	private void OnProfileDataRefresh(PlayerJSONProfile profileData)
	{
		RecreateProductionQueue();
		InitializePlayerProjectilesList();
		UpdateProduction();
		
		Singleton.DataManager.CastleManager.Writer.RefreshPlayerAmmo();
	}
	
	/// <summary>
	/// Clears castle storage, then rebuilds the local list so listeners see it empty.
	/// </summary>
	public void DestroyAllProjectiles()
	{
		Singleton.DataManager.CastleManager.Writer.RemoveAllProjectilesFromStorage();
		InitializePlayerProjectilesList();
	}
	
	/// <summary>
	/// Adds units one at a time, so each one pushes the profile, logs analytics and rebuilds the
	/// list.
	/// </summary>
	public void DebugAddAllAmmo(int amount)
	{
		List<CastleDataManager.CastleData.AmmoLevelsData> ammoLevels = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList(); 
		for (int i =0  ; i < ammoLevels.Count; i++)
		{
			for (int j = 0 ; j < amount ; j++)
			AddProjectileToStorage(new BaseProjectileData(ammoLevels[i].ProjectileId,
				1,
				ammoLevels[i].ProjectileLevel, Singleton.DataManager.Credentials.Name));
		}
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
	}
	
	/// <summary>
	/// Matches the full ID against the ammo level records and logs a warning if none match.
	/// </summary>
	public void DebugAddSpecifiedAmmo(string projId, int amount)
	{
		List<CastleDataManager.CastleData.AmmoLevelsData> ammoLevels = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList(); 
		bool ammoFound = false;
		for (int i =0  ; i < ammoLevels.Count; i++)
		{
			if (ammoLevels[i].ProjectileId == projId)
			{
				ammoFound = true;
				for (int j = 0 ; j < amount ; j++)
					AddProjectileToStorage(new BaseProjectileData(projId,
				                                              1,
				                                              ammoLevels[i].ProjectileLevel, Singleton.DataManager.Credentials.Name));
			}
		}
		if (!ammoFound)
			DebugUtils.LogWarning("Couldn't find specified ammo! " + projId);
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
	}
	
	/// <summary>
	/// Raises each ammo below its max level by one, writing the level directly without any research
	/// timer.
	/// </summary>
	public void DebugUpgradeAllProjectiles()
	{
		List<CastleDataManager.CastleData.AmmoLevelsData> ammoLevels = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList(); 
		for (int i = 0 ; i < ammoLevels.Count; i++)
		{
			if(ammoLevels[i].ProjectileLevel < Singleton.DataManager.BalconomyManager.Viewer.GetProjectileMaxLevelData(ammoLevels[i].ProjectileId).level)
			{
			Singleton.DataManager.CastleManager.Writer.FinishProjectileResearch(ammoLevels[i].ProjectileId, ammoLevels[i].ProjectileLevel + 1);
			}
		}
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
	}
	
	/// <summary>
	/// Lowers each ammo above level 1 by one, through the same direct level write.
	/// </summary>
	public void DebugDownGradeAllProjectiles()
	{
		List<CastleDataManager.CastleData.AmmoLevelsData> ammoLevels = Singleton.DataManager.CastleManager.Viewer.GetAmmoLevelsList(); 
		for (int i = 0 ; i < ammoLevels.Count; i++)
		{
			if(ammoLevels[i].ProjectileLevel > 1)
			{
			Singleton.DataManager.CastleManager.Writer.FinishProjectileResearch(ammoLevels[i].ProjectileId, ammoLevels[i].ProjectileLevel - 1);
			}
		}
		Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
	}
	
	public void DebugShowStoredAmmo()
	{
		for (int i = 0 ; i < Singleton.DataManager.CastleManager.Viewer.GetAmmoStoredList().Count ; i++)
		{
			Debug.Log("Stored Ammo [" + i + "] id = " + Singleton.DataManager.CastleManager.Viewer.GetAmmoStoredList()[i].projectileId);
		}
	}
	
	public List<BaseProjectileData> GetPlayerProjectilesList()
	{
		return _playerProjectilesList;
	}
	
	/// <summary>
	/// Used-ammo analytics mapping for DestroyShootedProjectile; unknown types log an error and get
	/// the FAST event.
	/// </summary>
	private BIManager.AMMO_USED_BAEVENT ResolveAmmoUsedBIEvent(ProjectileGenericType ammoType)
	{
		switch (ammoType)
		{
		case (ProjectileGenericType.BIG):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_BIG;
			
		case (ProjectileGenericType.BOOMERANG):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_BOOMERANG;
			
		case (ProjectileGenericType.CARPET):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_CARPET;
			
		case (ProjectileGenericType.CHAIN):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_CHAIN;
			
		case (ProjectileGenericType.CLUSTER):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_CLUSTER;
			
		case (ProjectileGenericType.DELAY_CLUSTER):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_DELAY_CLUSTER;
			
		case (ProjectileGenericType.FAST):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_FAST;
			
		case (ProjectileGenericType.FIRE):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_FIRE;
			
		case (ProjectileGenericType.ROCKET):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_ROCKET;
			
		case (ProjectileGenericType.SPONGE):
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_SPONGE;
			
		default:
			DebugUtils.LogError("Shouldn't get here!");
			return BIManager.AMMO_USED_BAEVENT.AMMO_USED_FAST;
		}
	}
}
