/*
 * Projectile that carries a chain object and, after first touching room tiles or decor, keeps
 * spawning weaker explosion damage as it drills through. The chain is created when the projectile
 * is loaded onto the catapult, is told about the release, and is destroyed with the projectile.
 * Contact with those layers starts the drill timers. Later contacts on those layers reach the base
 * handler only once the accumulated time reaches explosionDelay, while contacts on other layers go
 * straight through.
 */
using UnityEngine;

public class ChainProjectile : AttributeProjectile
{
    public GameObject chainsPrefab;
    public float explosionDelay = 0.3f;
    /// <summary>
    /// Scales the damage, force and radius of each drill explosion; 0.5 halves all three.
    /// </summary>
    public float drillDamageReduce = 0.5f;
    public float hitInterval = 0.03f;

    private GameObject myChain;

    private bool bFirstHit = false;
    private float fHitDelay = 0;

    private float fHitIntervalCounter = 0f;

    public override void OnProjectileLoadedOnCatapult()
    {
        myChain = Instantiate(chainsPrefab);
        myChain.transform.parent = transform.parent;
		Usefull.SetLocalPosition(myChain, gameObject.transform.localPosition);
        myChain.GetComponent<ComponentRenderPriorityOffset>().SetGlobalRenderPriorityOffsetToObject(Singleton.CatapultManager.Catapult);
        base.OnProjectileLoadedOnCatapult();
    }

    public override void OnProjectileReleased()
    {
        base.OnProjectileReleased();
        myChain.transform.parent = transform.parent;
        myChain.GetComponent<Chain>().OnProjectileReleased(gameObject);
        SoundManager.PlaySFX("fxProjectileChain");
    }

    protected override void OnTriggerEnter2D(Collider2D coll)
    {
        int LayerId = coll.gameObject.layer;
        if (LayerId == LayerMask.NameToLayer("ROOM_TILE") ||
            LayerId == LayerMask.NameToLayer("ROOM_DECORS"))
        {
            bFirstHit = true;
            // fHitDelay only grows in FixedUpdate after bFirstHit is set. The first tile contact
            // is therefore held back unless explosionDelay is zero or below.
            if (fHitDelay >= explosionDelay)
            {
                base.OnTriggerEnter2D(coll);
            }
        }
        else
        {
            base.OnTriggerEnter2D(coll);
        }
    }

    protected void FixedUpdate()
    {
        if (bFirstHit == true)
        {
            fHitDelay += Time.fixedDeltaTime;
            fHitIntervalCounter += Time.fixedDeltaTime;
            // With the default 0.03 interval and a fixed step of 0.02, the counter passes the
            // interval every second step, spawns an explosion, and is reset.
            if (fHitIntervalCounter > hitInterval)
            {
                GameObject spawnedExplosion = Instantiate(DamageObject, transform.position, new Quaternion());
                spawnedExplosion.GetComponent<ExplosionDamageObject>().SetParams(this, fProjectileDamage * drillDamageReduce, fExplosionForce * drillDamageReduce, fProjectileRadius * drillDamageReduce);
                SoundManager.PlayCappedSFX("fxProjectileDrill", "projectile");
                Singleton.ParticleManager.SpawnParticleControl("Puff_01", transform.position, 50, 1f);
                RaiseHitEvent();
                fHitIntervalCounter = 0f;
            }
        }
    }

    protected override void OnDestroy()
    {
        Destroy(myChain);
        base.OnDestroy();
    }

	protected override void PlayFlyingSound ()
	{
        SoundManager.PlaySFX("fxProjectileElementFly");
	}
}
