/*
 * Projectile that bounces a set number of times before counting as a hit. Each collision runs the
 * base collision handling. Outside the debounce window, it either spends a bounce with a sound or,
 * when one or fewer remain, raises a zero health bar event and the base hit handling.
 */
using UnityEngine;

public class SpongeProjectile : AttributeProjectile
{
    public int numBounces;
    public float lastBounce = 0;

    protected override void OnProjectileCollision(Collision2D coll)
    {
        base.OnProjectileCollision(coll);
        // Add a small debounce to throttle multiple collision triggers into a single trigger of 0.1 seconds
        if(Time.time - lastBounce >= 0.1f)
        {
            lastBounce = Time.time;
            // Example: numBounces 3 gives two sounded bounces, and the third counted collision is
            // the hit.
            if (numBounces > 1)
            {
                numBounces--;
                SoundManager.PlaySFX("fxProjectileSponge");
            }
            else
            {
                Singleton.SiEventManager.RaiseSiEvent(new BattleManager.HealthBarEvent(this.gameObject, 0, 0));
                base.OnProjectileHit(coll.gameObject.GetComponent<Collider2D>());
            }
        }
    }

	protected override void PlayFlyingSound ()
	{
        SoundManager.PlaySFX("fxProjectileElementFly");
	}
}
