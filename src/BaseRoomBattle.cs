using UnityEngine;
using static DataManager.CastleDataManager;

/// <summary>
/// Enemy room in battle. Its tiles report their damage here; the resources the room holds are
/// looted in step with the damage taken against the room's hit points. A room is knocked out
/// (SNIPED) once it has taken that much damage, a joint inside it breaks or one of its tiles is
/// destroyed; the rest of its resources are then looted at once. A destroyed tile also raises
/// DESTROYED. Damage outside a running battle counts for nothing.
/// Defence rooms shoot every fShootInterval seconds while the game runs and the room is active:
/// archers, cannons and anti-artillery at the catapult, homing missiles and lasers at the last
/// shot in flight, each with the room's damage value.
/// </summary>
public class BaseRoomBattle : BaseFunctionalRoom
{
	public class RoomBatlleEvent
	{
		public enum RoomEventType
		{
			SNIPED,
			DESTROYED
		}

		public RoomEventType roomEventType;
		public CastleData.RoomType roomType;
		public BaseRoomBattle room;

		public RoomBatlleEvent(RoomEventType eventType, BaseRoomBattle roomRef)
		{
			roomEventType = eventType;
			roomType = roomRef.RoomType;
			room = roomRef;
		}
	}

	private const string DEFENCE_PROJECTILES_PATH = "Prefabs/Castle/Projectiles/Defence/";

	public float fShootInterval = 3f;

	private float _fShootTimer;
	private float _fShotDamage;

	private float _fRoomHealth;
	private float _fDamageTaken;
	private bool _bSniped = false;
	private bool _bDestroyed = false;

	private bool _bLootRead = false;
	private int _iGoldInRoom;
	private int _iManaInRoom;
	private int _iGoldLooted;
	private int _iManaLooted;

	/// <summary>
	/// Tiles get this room as owner. Hit points and shot damage come from the room's level in the
	/// balance data; a level without an entry (a room still under construction) has the sum of its
	/// tiles' health and does no damage.
	/// </summary>
	public override void Initialize(string name, string balconomyId, CastleData.RoomType roomType, int roomLevel, bool isUnderConstruction)
	{
		base.Initialize(name, balconomyId, roomType, roomLevel, isUnderConstruction);

		_fRoomHealth = 0f;
		for (int i = 0; i < RoomGrid.Length; i++)
		{
			BaseRoomTile tile = RoomGrid[i] != null ? RoomGrid[i].GetComponent<BaseRoomTile>() : null;
			if (tile != null)
			{
				tile.SetOwner(this);
				_fRoomHealth += tile.MaxHealthPoints;
			}
		}

		_fShotDamage = 0f;
		DataManager.BalconomyDataManager.RoomLevel levelData = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(balconomyId, roomLevel);
		if (levelData != null)
		{
			if (levelData.hitpoints > 0)
			{
				_fRoomHealth = levelData.hitpoints;
			}
			_fShotDamage = levelData.damageValue;
		}
		_fShootTimer = fShootInterval;
	}

	public override void Update()
	{
		base.Update();

		if (_fShotDamage <= 0f || _bSniped || !Singleton.GameManager.IsBattleInProgress())
		{
			return;
		}

		_fShootTimer -= Time.deltaTime;
		if (_fShootTimer <= 0f)
		{
			_fShootTimer = fShootInterval;
			Shoot();
		}
	}

	public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
	{
		switch (RoomType)
		{
		case CastleData.RoomType.TREASURY_VAULT:
		case CastleData.RoomType.TAX_COLLECTOR:
			return ResourceManager.ResourceType.GOLD;
		case CastleData.RoomType.MANA_POTION_STORAGE:
		case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
			return ResourceManager.ResourceType.MANA;
		case CastleData.RoomType.THRONE:
			return ResourceManager.ResourceType.THRONE;
		default:
			return ResourceManager.ResourceType.NOT_SET;
		}
	}

	public void OnRoomDamage(float damage)
	{
		if (_bSniped || !Singleton.BattleManager.isBattleInProgress())
		{
			return;
		}

		_fDamageTaken += damage;
		if (_fDamageTaken >= _fRoomHealth)
		{
			KnockOut();
		}
		else
		{
			LootResources(_fDamageTaken / _fRoomHealth);
		}
	}

	/// <summary>
	/// A joint between two tiles of this room broke: the room is torn apart.
	/// </summary>
	public void OnInnerJointBreak(BaseRoomTile tile)
	{
		if (!Singleton.BattleManager.isBattleInProgress())
		{
			return;
		}
		KnockOut();
	}

	/// <summary>
	/// One of the room's tiles was destroyed.
	/// </summary>
	public void TerminateRoom()
	{
		if (_bDestroyed || !Singleton.BattleManager.isBattleInProgress())
		{
			return;
		}
		_bDestroyed = true;
		KnockOut();
		RaiseRoomEvent(RoomBatlleEvent.RoomEventType.DESTROYED);
	}

	/// <summary>
	/// A disabled room (a frozen one, say) stops shooting until activated again; a knocked out room
	/// stays disabled.
	/// </summary>
	public void DisableRoom()
	{
		enabled = false;
	}

	public void ActivateRoom()
	{
		if (!_bSniped)
		{
			enabled = true;
		}
	}

	private void KnockOut()
	{
		if (_bSniped)
		{
			return;
		}
		_bSniped = true;
		LootResources(1f);
		DisableRoom();
		RaiseRoomEvent(RoomBatlleEvent.RoomEventType.SNIPED);
	}

	/// <summary>
	/// Hands ResourceManager what is due for the given share (0..1) of the room's resources and not
	/// yet looted. Storage rooms and the throne hold their part of the enemy's stock, production
	/// rooms what they have produced.
	/// </summary>
	private void LootResources(float share)
	{
		if (!_bLootRead)
		{
			ReadResourcesInRoom();
		}

		int goldDue = Mathf.FloorToInt(_iGoldInRoom * share) - _iGoldLooted;
		if (goldDue > 0)
		{
			_iGoldLooted += goldDue;
			Singleton.ResourceManager.AddLootedResources(goldDue, ResourceManager.ResourceType.GOLD, this);
		}

		int manaDue = Mathf.FloorToInt(_iManaInRoom * share) - _iManaLooted;
		if (manaDue > 0)
		{
			_iManaLooted += manaDue;
			Singleton.ResourceManager.AddLootedResources(manaDue, ResourceManager.ResourceType.MANA, this);
		}
	}

	/// <summary>
	/// Read on the first loot, once the enemy stock has been spread over the storages.
	/// </summary>
	private void ReadResourcesInRoom()
	{
		_bLootRead = true;
		DataManager.CastleDataManager.CastleDataViewer enemyCastle = Singleton.DataManager.CastleManager.EnemyCastleViewer;

		switch (RoomType)
		{
		case CastleData.RoomType.TAX_COLLECTOR:
			_iGoldInRoom = enemyCastle.GetResourceTypeQuantityInProductionRoom(_roomName);
			break;
		case CastleData.RoomType.ALCHEMICAL_WORKSHOP:
			_iManaInRoom = enemyCastle.GetResourceTypeQuantityInProductionRoom(_roomName);
			break;
		case CastleData.RoomType.TREASURY_VAULT:
		case CastleData.RoomType.MANA_POTION_STORAGE:
		case CastleData.RoomType.THRONE:
			_iGoldInRoom = enemyCastle.GetResourceTypeQuantityInStorageRoom(ResourceManager.ResourceType.GOLD.ToString(), _roomName);
			_iManaInRoom = enemyCastle.GetResourceTypeQuantityInStorageRoom(ResourceManager.ResourceType.MANA.ToString(), _roomName);
			break;
		}
	}

	private void Shoot()
	{
		switch (RoomType)
		{
		case CastleData.RoomType.ARCHER:
			ShootAtCatapult("DefenceArrowProjectile", ReplayManager.EventTypeEnum.PROJECTILE_ARROW);
			break;
		case CastleData.RoomType.CANNON:
			ShootAtCatapult("DefenceCannonballProjectile", ReplayManager.EventTypeEnum.PROJECTILE_CANNON);
			break;
		case CastleData.RoomType.SHOOTING_ANTI_ALTILERY:
			ShootAtCatapult("DefenceMortarProjectile", ReplayManager.EventTypeEnum.PROJECTILE_MORTAR);
			break;
		case CastleData.RoomType.SHOOTING_HOMING_MISSILE:
			ShootAtProjectile("DefenceSeekingProjectile", ReplayManager.EventTypeEnum.PROJECTILE_SEEKING);
			break;
		case CastleData.RoomType.SHOOTING_LASER_RAY:
			ShootAtProjectile("DefenceLaserProjectile", ReplayManager.EventTypeEnum.PROJECTILE_LASER);
			break;
		}
	}

	/// <summary>
	/// Only a catapult that is still standing is shot at.
	/// </summary>
	private void ShootAtCatapult(string prefabName, ReplayManager.EventTypeEnum eventType)
	{
		GameObject catapult = Singleton.CatapultManager.Catapult;
		if (catapult == null || !catapult.activeSelf)
		{
			return;
		}

		GameObject shot = SpawnDefenceProjectile(prefabName);
		if (shot == null)
		{
			return;
		}

		GameObject sprite = null;
		if (shot.GetComponent<ArrowProjectile>() != null)
		{
			shot.GetComponent<ArrowProjectile>().Shoot(catapult.transform, _fShotDamage);
			sprite = shot.GetComponent<ArrowProjectile>().sprite;
		}
		else if (shot.GetComponent<CannonballProjectile>() != null)
		{
			// Mortar shells are cannonballs too.
			shot.GetComponent<CannonballProjectile>().Shoot(catapult.transform, _fShotDamage);
			sprite = shot.GetComponent<CannonballProjectile>().sprite;
		}
		else
		{
			Destroy(shot);
			return;
		}

		RecordDefenceShot(shot, sprite != null ? sprite : shot, eventType);
	}

	/// <summary>
	/// The target is the catapult's last shot, while it is still flying.
	/// </summary>
	private void ShootAtProjectile(string prefabName, ReplayManager.EventTypeEnum eventType)
	{
		GameObject target = Singleton.CatapultManager.Projectile;
		if (target == null || target.GetComponent<AttributeProjectile>() == null)
		{
			return;
		}

		GameObject shot = SpawnDefenceProjectile(prefabName);
		if (shot == null)
		{
			return;
		}

		if (shot.GetComponent<SeekingProjectile>() != null)
		{
			shot.GetComponent<SeekingProjectile>().SeekAndDestroy(target, _fShotDamage);
			RecordDefenceShot(shot, shot, eventType);
		}
		else if (shot.GetComponent<LaserProjectile>() != null)
		{
			// The laser records itself.
			shot.GetComponent<LaserProjectile>().Shoot(target, _fShotDamage);
		}
		else
		{
			Destroy(shot);
		}
	}

	private GameObject SpawnDefenceProjectile(string prefabName)
	{
		GameObject prefab = Resources.Load(DEFENCE_PROJECTILES_PATH + prefabName) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject shot = Instantiate(prefab);
		shot.transform.parent = transform.parent;
		shot.transform.position = GetFlagAnchor();
		return shot;
	}

	private void RecordDefenceShot(GameObject shot, GameObject sprite, ReplayManager.EventTypeEnum eventType)
	{
		if (!Singleton.ReplayManager.IsRecording)
		{
			return;
		}

		ProjectileEventReplayRecorder recorder = shot.AddComponent<ProjectileEventReplayRecorder>();
		ReplayManager.ProjectileReplayEvent replayEvent = new ReplayManager.ProjectileReplayEvent();
		replayEvent.EventType = eventType;
		replayEvent.zPosition = shot.transform.position.z;
		recorder.Init(replayEvent);
		recorder.SetProjectileSpriteRef(sprite);
	}

	private void RaiseRoomEvent(RoomBatlleEvent.RoomEventType eventType)
	{
		Singleton.SiEventManager.RaiseSiEvent(new RoomBatlleEvent(eventType, this));
	}
}
