/*
 * Tracks the player's catapult in a scene, including its hit points, its upgrade-level sprites and
 * which ammo type it loads. Initialize subscribes to scene load and close events. On a battle or
 * main scene load the catapult object is found by name and reset from the workshop level. In
 * battle, the start of play asks for a projectile. Each shot fired by the catapult clears the
 * loaded slot and reports the spent ammo to the projectile manager. Damage lowers hit points until
 * the catapult is hidden.
 */
using UnityEngine;
using System;

public class CatapultManager
{
	public enum AmmoType
	{
		PIERCING,
		GHOST,
		EXPLOSIVE,
		LIGHTNING
	}
	
	public enum CatapultUpgradeType
	{
		HEALTH,
		RANGE,
		CAPACITY,

		NONE
	}

	public CatapultManager ()
	{
	}

	/// <summary>
	/// Listeners receive the projectile being loaded, or null once a loaded projectile has been
	/// fired.
	/// </summary>
	public delegate void ProjectileLoaded(ProjectileManager.BaseProjectileData projectile);
	
	public event ProjectileLoaded OnProjectileLoaded = delegate {};
	
	public GameObject Catapult;
	public GameObject Projectile;
	
	public string currentlyUsedAmmo;
	
	private float _healthPoints;
	private float _maxHP;
	
	
	void Start ()
	{
		ResetCatapult();
	}
	
	public void Initialize()
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
	}

	/// <summary>
	/// Rebuilds the catapult from the current workshop level: it sets max hit points from the
	/// balance stats, refills health and swaps the sprites to that level.
	/// </summary>
	public void ResetCatapult()
	{
		if(Catapult == null) return;

		//level starts with one here, for googleplay and other stores
		int catapultLevel = Singleton.DataManager.CastleManager.Viewer.GetCatapultWorkshopRoomLevel();
		// A workshop level of 0 is treated as level 1, so stats and sprite names are never looked
		// up for level 0.
		if (catapultLevel == 0) catapultLevel = 1;

		//Set Health points
		_maxHP = Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel(catapultLevel, "HEALTH");
		_healthPoints = _maxHP;
		// AddDamage hides a destroyed catapult, so a battle reset has to show it again before
		// play.
		if(Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE)
		{
			if(!Catapult.activeSelf) Catapult.gameObject.SetActive(true);
		}
		
		VisualUpgradeCatapultToLevel(catapultLevel);
	}
	
	/// <summary>
	/// Battle scenes also hook the shot and game-state events, which OnSceneClose removes. The main
	/// scene only resets the catapult.
	/// </summary>
	void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if(sceneType == ScenesManager.ESceneType.SCENE_BATTLE)
		{
			if(phase == ScenesManager.LevelStatePhase.BEGIN)
			{
				Catapult = GameObject.Find("catapult");
				if(Catapult != null)
				{
					Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired += OnProjectileShoot;
					
					ResetCatapult();
					
					Debug.Log("Catapult found");
					Debug.Log("HP: " + _healthPoints);
					
				} else 
				{
					Debug.LogWarning("Catapult not found");
				}
				
				// This is subscribed even when no catapult is found. RequestProjectileToLoad then
				// returns early.
				Singleton.GameManager.OnGameStateChange += OnGameStateChange;
			}
		}
		else if(sceneType == ScenesManager.ESceneType.SCENE_MAIN)
		{
			if(phase == ScenesManager.LevelStatePhase.BEGIN)
			{
				Catapult = GameObject.Find("catapult");
				if(Catapult != null)
				{
					ResetCatapult();
					Debug.Log("Catapult found");
				} 
				else 
				{
					Debug.LogWarning("Catapult not found");
				}
			}
		}
	
	}
	
	/// <summary>
	/// The catapult is looked up again by name so the same component that was hooked on load is
	/// unhooked.
	/// </summary>
	void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if(sceneType == ScenesManager.ESceneType.SCENE_BATTLE)
		{
			if(phase == ScenesManager.LevelStatePhase.BEGIN)
			{
				Catapult = GameObject.Find("catapult");
				if(Catapult != null)
				{
					Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired -= OnProjectileShoot;
				}
				
				Singleton.GameManager.OnGameStateChange -= OnGameStateChange;
			}
		}
	}
	
	public void Update()
	{
	}
	
	public void RepeatShoot()
	{
		if(Catapult != null)
			Catapult.GetComponent<BaseCatapultControl>().RepeatShoot();
	}
	
	private void OnGameStateChange(GameManager.EGameState state, StateMachine.StateMachinePhase phase)
	{
		// Loading happens once, in the INIT phase of the in-progress state. Other phases and
		// states are ignored.
		if (phase != StateMachine.StateMachinePhase.INIT) return;
		switch (state)
		{
		case GameManager.EGameState.GAME_IN_PROGRESS:
		{
			RequestProjectileToLoad();
		} break;
		}
	}
	
	private void OnProjectileShoot(GameObject projectile)
	{
		Projectile = projectile;
		
		// Null tells listeners the catapult is now empty.
		OnProjectileLoaded(null);
		
		Singleton.ProjectileManager.DestroyShootedProjectile(currentlyUsedAmmo);
	}
	
	public float GetHpLeft()
	{
		// A missing or hidden catapult counts as having no health left.
		if(Catapult != null && Catapult.activeSelf) return _healthPoints;
		else return 0f;
	}

	public float GetScaledHpLeft()
	{
		if(Catapult.activeSelf) return _healthPoints / _maxHP * 100f;
		else			  return 0f;
	}
	
	/// <summary>
	/// Damage is ignored while the catapult is hidden. A hit that equals or exceeds the remaining
	/// health destroys it instead of lowering the value. For example, with 100 HP left, 40 damage
	/// leaves 60, but 100 damage plays the effect and hides the catapult.
	/// </summary>
	public void AddDamage(float damage)
	{
		if(Catapult.activeSelf)
		{
			if(_healthPoints > damage)
			{
				_healthPoints -= damage;
				
				Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(Catapult, _healthPoints, _maxHP));
			} else 
			{
				Singleton.ParticleManager.SpawnParticleControl("Punch_03", Catapult.transform.position, 0, 1f, true);
				
				// _healthPoints keeps its last value, but GetHpLeft reports 0 while the catapult
				// is inactive.
				Catapult.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Picks an owned ammo type and loads it. Nothing is loaded if the player owns no projectiles
	/// or if the chosen type is still on cooldown.
	/// </summary>
	public void RequestProjectileToLoad()
	{
		if(Catapult == null) return;
		// An empty selection, or a type whose ammo count has dropped to zero, falls back to the
		// first projectile in the player's list.
		if(string.IsNullOrEmpty(currentlyUsedAmmo) || !CheckIfAmmoTypeIsOwned(currentlyUsedAmmo))
		{
			//set the ammo type first of the user has
			if(Singleton.ProjectileManager.GetPlayerProjectilesList().Count > 0)
			{
				currentlyUsedAmmo = Singleton.ProjectileManager.GetRawProjectileID(Singleton.ProjectileManager.GetPlayerProjectilesList()[0].ID);
			}
			else
			{
				return;
			}
		}

		//get the current selected projectile
		ProjectileManager.BaseProjectileData currentProjectile = Singleton.ProjectileManager.GetProjectileDataById(currentlyUsedAmmo);

		//make sure we're not on cooldown
		if(currentProjectile.CooldownTimeLeft > 0f) return;

		// Listeners hear about the projectile before the catapult control is asked to load it.
		OnProjectileLoaded(currentProjectile);

		Catapult.GetComponent<BaseCatapultControl>().LoadCatapultWithAmmoType(currentProjectile);
	}

	public void ChangeCurrentlyUsedAmmoType(string newAmmoType)
	{
		if(CheckIfAmmoTypeIsOwned(newAmmoType))
		{
			currentlyUsedAmmo = newAmmoType;
			RequestProjectileToLoad();
		}
	}

	/// <summary>
	/// A type counts as owned only while its ammo amount is above zero.
	/// </summary>
	public bool CheckIfAmmoTypeIsOwned(string ammoType)
	{
		if(Singleton.ProjectileManager.GetAmmoAmount(ammoType)>0) 
		{
			return true;
		}
		else 
		{
			return false;
		}
	}
	
	public bool IsCatapultVisibleOnScreen()
	{
		if(Catapult == null) return false;
		
		return Singleton.CameraManager.BattleSceneCameraOperator.IsWorldPointVisibleOnScreen
			(Catapult.GetComponent<BaseCatapultControl>().PivotPosition.position);
	}

	/// <summary>
	/// Swaps the frame and arm sprites to the art for the given level by rewriting "Lev1" in the
	/// sprite and collection names. At level 3, "Lev1" becomes "Lev3". Names without "Lev1" stay as
	/// they are.
	/// </summary>
	public virtual void VisualUpgradeCatapultToLevel(int newLevel)
	{
		tk2dSprite partSprite = Catapult.GetComponent<BaseCatapultHelper>().frame;
		if(partSprite != null)
		{
			string spriteName = partSprite.GetCurrentSpriteDef().name;
			string collectionName = partSprite.Collection.name;
			spriteName = spriteName.Replace("Lev1", "Lev" + newLevel);
			collectionName = collectionName.Replace("Lev1", "Lev" + newLevel);
			tk2dSpriteCollectionData newCollection = Catapult.GetComponent<BaseCatapultHelper>().GetCollectionData(collectionName);
			
			partSprite.SetSprite(newCollection, spriteName);
			
		}
		
		partSprite = Catapult.GetComponent<BaseCatapultHelper>().arm;
		if(partSprite != null)
		{
			string spriteName = partSprite.GetCurrentSpriteDef().name;
			string collectionName = partSprite.Collection.name;
			spriteName = spriteName.Replace("Lev1", "Lev" + newLevel);
			collectionName = collectionName.Replace("Lev1", "Lev" + newLevel);
			tk2dSpriteCollectionData newCollection = Catapult.GetComponent<BaseCatapultHelper>().GetCollectionData(collectionName);
			
			partSprite.SetSprite(newCollection, spriteName);
		}
	}


}
