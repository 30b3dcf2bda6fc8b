/*
 * Fire projectile whose hit plays the hit particles, drops a fire damage object at its position
 * when one is assigned, raises a zero health bar event and a hit event, plays the explosion sound
 * and destroys itself, without calling the base hit handling.
 */
using UnityEngine;

public class FireProjectile : AttributeProjectile
{
	public FireProjectile ()
	{
	}

    protected override void OnProjectileHit(Collider2D coll)
    {
		base.ParticlesOnProjectileHit(coll);

		// Without a DamageObject prefab the hit still plays its effects and destroys the
		// projectile, but spawns nothing.
		if(DamageObject!=null)
		{
			GameObject damageObj = Instantiate(DamageObject, transform.position, new Quaternion());
			damageObj.GetComponent<FireDamageObject>().SetParams(fProjectileDamage, fProjectileRadius);
			damageObj.name = "FireDamageObject";
		}
        Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(this.gameObject, 0, 0));
        SoundManager.PlayCappedSFX("fxProjectileExplosive", "projectile");
		RaiseHitEvent();
		Destroy(gameObject);
    }

	protected override void PlayFlyingSound ()
	{
        SoundManager.PlaySFX("fxProjectileElementFly");
	}
}
