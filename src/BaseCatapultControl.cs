using UnityEngine;

/// <summary>
/// The catapult in battle. It holds the loaded projectile in its slot at PivotPosition, lets the
/// player pull it back from there and fires it on release with a speed that grows with the pull,
/// up to the catapult's range stat. After a shot, while the battle runs, it keeps asking
/// CatapultManager for the next projectile, which loads once that ammo's cooldown is over.
/// </summary>
public class BaseCatapultControl : MonoBehaviour
{
	public delegate void ProjectileFiredEvent(GameObject projectileRef);
	public delegate void SaveProjectileEvent(ProjectileManager.BaseProjectileData projectileData);
	public delegate void CatapultDragStartEvent();

	public event ProjectileFiredEvent OnProjectileFired = delegate {};
	public event SaveProjectileEvent SaveProjectile = delegate {};
	public event CatapultDragStartEvent OnCatapultDragStart = delegate {};

	private const string PROJECTILES_PATH = "Prefabs/Castle/Projectiles/";

	public Transform PivotPosition;
	public GameObject arm;

	public float MaxPullDistance = 3f;
	public float MinPullDistance = 0.3f;
	public float ProjectileSpinPerSpeed = 20f;

	private GameObject _loadedProjectile;
	private ProjectileManager.BaseProjectileData _loadedProjectileData;

	private GUIWidgetInput _dragInput;
	private bool _bIsDragged = false;
	private Vector2 _v2Pull = Vector2.zero;

	private bool _bWaitingForReload = false;

	private bool _bHasLastShot = false;
	private Vector2 _v2LastShotVelocity = Vector2.zero;

	void Start()
	{
		_dragInput = GetComponentInChildren<GUIWidgetInput>();
		if (_dragInput == null)
		{
			_dragInput = gameObject.AddComponent<GUIWidgetInput>();
			_dragInput.blockGestures = true;
		}
		_dragInput.onDragDrop += OnDragDrop;
	}

	void OnDestroy()
	{
		if (_dragInput != null)
		{
			_dragInput.onDragDrop -= OnDragDrop;
		}
	}

	void Update()
	{
		if (_bWaitingForReload && IsShootingAllowed() && Singleton.GameManager.IsBattleInProgress())
		{
			Singleton.CatapultManager.RequestProjectileToLoad();
		}
	}

	/// <summary>
	/// A projectile still in the slot is replaced by the new one.
	/// </summary>
	public void LoadCatapultWithAmmoType(ProjectileManager.BaseProjectileData projectileData)
	{
		_bWaitingForReload = false;
		if (_loadedProjectile != null)
		{
			Destroy(_loadedProjectile);
			_loadedProjectile = null;
		}

		GameObject prefab = Resources.Load(PROJECTILES_PATH + projectileData.PrefabId) as GameObject;
		GameObject projectileGO = prefab != null ? Instantiate(prefab) : null;
		BaseProjectile projectile = projectileGO != null ? projectileGO.GetComponent<BaseProjectile>() : null;
		if (projectile == null)
		{
			DebugUtils.LogError("Projectile prefab " + projectileData.PrefabId + " couldn't be loaded!");
			if (projectileGO != null)
			{
				Destroy(projectileGO);
			}
			return;
		}

		_loadedProjectile = projectileGO;
		_loadedProjectileData = projectileData;

		projectileGO.transform.parent = PivotPosition;
		projectileGO.transform.localPosition = Vector3.zero;

		projectile.SetParams(projectileData);
		projectile.ActivateProjectile(false);
		projectile.OnProjectileLoadedOnCatapult();
	}

	/// <summary>
	/// Fires the loaded projectile with the velocity of the last shot.
	/// </summary>
	public void RepeatShoot()
	{
		if (_bHasLastShot && _loadedProjectile != null && !_bIsDragged && IsShootingAllowed())
		{
			Fire(_v2LastShotVelocity);
		}
	}

	private void OnDragDrop(GUIWidgetInput.DragDesc dragDesc)
	{
		switch (dragDesc.dragState)
		{
		case GUIWidgetInput.DragDesc.DragState.DRAG_START:
			if (_loadedProjectile != null && IsShootingAllowed())
			{
				_bIsDragged = true;
				OnCatapultDragStart();
				Pull(dragDesc.v3PositionWorld);
			}
			break;

		case GUIWidgetInput.DragDesc.DragState.DRAG:
			if (_bIsDragged)
			{
				Pull(dragDesc.v3PositionWorld);
			}
			break;

		case GUIWidgetInput.DragDesc.DragState.DROP:
			if (_bIsDragged)
			{
				_bIsDragged = false;
				Pull(dragDesc.v3PositionWorld);
				Release();
			}
			break;
		}
	}

	/// <summary>
	/// The pull runs from the drag point to the pivot and is at most MaxPullDistance long; the
	/// projectile sits at the pulled-back point and the arm turns along the pull.
	/// </summary>
	private void Pull(Vector3 v3DragPositionWorld)
	{
		if (_loadedProjectile == null)
		{
			return;
		}

		Vector2 pivot = PivotPosition.position;
		Vector2 pull = pivot - (Vector2)v3DragPositionWorld;
		if (pull.magnitude > MaxPullDistance)
		{
			pull = pull.normalized * MaxPullDistance;
		}
		_v2Pull = pull;

		Vector2 projectilePos = pivot - pull;
		_loadedProjectile.transform.position = new Vector3(projectilePos.x, projectilePos.y, _loadedProjectile.transform.position.z);

		if (arm != null && pull.sqrMagnitude > 0f)
		{
			float angle = Mathf.Atan2(pull.y, pull.x) * Mathf.Rad2Deg;
			arm.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}

	/// <summary>
	/// A pull shorter than MinPullDistance puts the projectile back in the slot instead of firing.
	/// </summary>
	private void Release()
	{
		if (_loadedProjectile == null)
		{
			return;
		}

		if (_v2Pull.magnitude < MinPullDistance || !IsShootingAllowed())
		{
			_loadedProjectile.transform.localPosition = Vector3.zero;
			return;
		}

		Vector2 velocity = _v2Pull.normalized * (_v2Pull.magnitude / MaxPullDistance) * GetLaunchSpeed();
		Fire(velocity);
	}

	private void Fire(Vector2 velocity)
	{
		GameObject projectileGO = _loadedProjectile;
		ProjectileManager.BaseProjectileData projectileData = _loadedProjectileData;
		_loadedProjectile = null;
		_loadedProjectileData = null;

		// The shot leaves the slot for the battle world before it is released, so everything it
		// spawns on release lands beside it.
		projectileGO.transform.parent = transform.parent;

		BaseProjectile projectile = projectileGO.GetComponent<BaseProjectile>();
		projectile.ApplyVelocityAndRotation(velocity, velocity.magnitude * ProjectileSpinPerSpeed);
		projectile.OnProjectileReleased();

		if (Singleton.ReplayManager.IsRecording)
		{
			RegisterProjectileReplayEvent(projectileGO, projectileData);
		}

		_bHasLastShot = true;
		_v2LastShotVelocity = velocity;
		_bWaitingForReload = true;

		SaveProjectile(projectileData);
		OnProjectileFired(projectileGO);
	}

	private void RegisterProjectileReplayEvent(GameObject projectileGO, ProjectileManager.BaseProjectileData projectileData)
	{
		ProjectileEventReplayRecorder recorder = projectileGO.AddComponent<ProjectileEventReplayRecorder>();
		ReplayManager.ProjectileReplayEvent replayEvent = new ReplayManager.ProjectileReplayEvent();
		replayEvent.EventType = replayEvent.ResolveProjectileEventType(projectileData);
		// The recorder reads zPosition during Init, so it has to be set first.
		replayEvent.zPosition = projectileGO.transform.position.z;
		recorder.Init(replayEvent);
		recorder.SetProjectileSpriteRef(projectileGO.GetComponent<BaseProjectile>().projectileSprite);
	}

	/// <summary>
	/// Full pull gives the catapult's range stat at the workshop level as launch speed.
	/// </summary>
	private float GetLaunchSpeed()
	{
		int catapultLevel = Singleton.DataManager.CastleManager.Viewer.GetCatapultWorkshopRoomLevel();
		if (catapultLevel == 0) catapultLevel = 1;
		return Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel(catapultLevel, "RANGE");
	}

	private bool IsShootingAllowed()
	{
		return Singleton.BattleManager.isBattleInProgress();
	}
}
