using UnityEngine;

/// <summary>
/// Catapult shot with balance stats: damage, radius, damage multiplier and hit points come from the
/// projectile's level in the balance data. On its first hit it spawns DamageObject (an
/// ExplosionDamageObject) and destroys itself; defences can shoot it down through
/// DealDamageToThisProjecile.
/// </summary>
public class AttributeProjectile : BaseProjectile
{
	public GameObject DamageObject;
	public float fExplosionForce = 1f;

	public float fProjectileDamage;
	public float fProjectileRadius = 1f;
	public float fProjectileDamageMultiplier = 1f;
	public float fProjectileHP = 1f;

	private float _fMaxProjectileHP = 1f;
	private bool _bHitDone = false;

	/// <summary>
	/// Stats stay at the prefab's values when the balance data has no entry for this id and level.
	/// </summary>
	public override void SetParams(ProjectileManager.BaseProjectileData data)
	{
		base.SetParams(data);

		DataManager.BalconomyDataManager.ProjectileLevel levelData = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(data.ID), data.Level);
		if (levelData != null)
		{
			fProjectileDamage = levelData.damageValue;
			fProjectileRadius = levelData.damageRange;
			fProjectileDamageMultiplier = levelData.damageMultiplier;
			fProjectileHP = levelData.healthPoints;
		}
		_fMaxProjectileHP = fProjectileHP;
	}

	/// <summary>
	/// Health in percent of the health the shot started with, as the replay recorder stores it.
	/// </summary>
	public float GetScaledHp()
	{
		if (_fMaxProjectileHP <= 0)
		{
			return 0f;
		}
		return fProjectileHP / _fMaxProjectileHP * 100f;
	}

	/// <summary>
	/// Damage from defences; the health bar follows it, and at zero health the shot breaks apart in
	/// the air without exploding.
	/// </summary>
	public virtual void DealDamageToThisProjecile(float damageAmount)
	{
		if (_bHitDone)
		{
			return;
		}

		fProjectileHP -= damageAmount;
		if (fProjectileHP > 0)
		{
			Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(gameObject, fProjectileHP, _fMaxProjectileHP));
		}
		else
		{
			_bHitDone = true;
			Singleton.ParticleManager.SpawnParticleControl("Puff_01", transform.position, 50, 1f);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Room tiles, decor and terrain hit the shot; the base plays the contact effects first.
	/// </summary>
	protected override void OnTriggerEnter2D(Collider2D coll)
	{
		base.OnTriggerEnter2D(coll);

		int layer = coll.gameObject.layer;
		if (layer == LayerMask.NameToLayer("ROOM_TILE") ||
			layer == LayerMask.NameToLayer("ROOM_DECORS") || layer == LayerMask.NameToLayer("TERRAIN"))
		{
			OnProjectileHit(coll);
		}
	}

	/// <summary>
	/// Solid contacts go to OnProjectileCollision; only bouncing shots act on them.
	/// </summary>
	void OnCollisionEnter2D(Collision2D coll)
	{
		OnProjectileCollision(coll);
	}

	protected virtual void OnProjectileCollision(Collision2D coll)
	{
	}

	/// <summary>
	/// Runs once per shot: explosion at the shot's position with its damage, force and radius.
	/// </summary>
	protected override void OnProjectileHit(Collider2D coll)
	{
		if (_bHitDone)
		{
			return;
		}
		_bHitDone = true;

		base.OnProjectileHit(coll);

		if (DamageObject != null)
		{
			GameObject explosion = Instantiate(DamageObject, transform.position, new Quaternion());
			explosion.GetComponent<ExplosionDamageObject>().SetParams(this, fProjectileDamage, fExplosionForce, fProjectileRadius);
		}
		SoundManager.PlayCappedSFX("fxProjectileExplosive", "projectile");
		RaiseHitEvent();
		Destroy(gameObject);
	}

	/// <summary>
	/// A zero/zero health event removes the shot's health bar, however the shot ended.
	/// </summary>
	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(gameObject, 0, 0));
		}
		base.OnDestroy();
	}
}
