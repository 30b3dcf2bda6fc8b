/*
 * Applies one burst of explosion damage and knockback to room tiles, parts and decors within a
 * radius, then destroys itself. SetParams must run before Start, since Start reads the radius,
 * force and damage that SetParams stores.
 */
using UnityEngine;

public class ExplosionDamageObject : BaseDamageObject 
{
	public AnimationCurve damageCurve;
	public AnimationCurve forceCurve;

	float fForce;
	float fRadius;
	
	AttributeProjectile SpawnedFromProjetile;

    public override void Start()
	{
		base.Start();

        int layerMask = 1 << LayerMask.NameToLayer("ROOM_TILE");
        layerMask |= 1 << LayerMask.NameToLayer("ROOM_PARTS");
        layerMask |= 1 << LayerMask.NameToLayer("ROOM_DECORS");

		// With a zero direction the cast does not sweep, so the hits are the colliders on those
		// layers that overlap the circle.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, fRadius, Vector2.zero, 1, layerMask);

		foreach(RaycastHit2D hit in hits)
		{
			// Adds up to 0.4 of jitter on each axis to the offset before it feeds the curves and
			// the push direction.
			Vector2 v2Random = new Vector3(MathUtils.Random.Range(-0.4f, 0.4f), MathUtils.Random.Range(-0.4f, 0.4f), 0);
			Vector2 v2distance = hit.transform.position - gameObject.transform.position;
            v2distance += v2Random;
            			
			// The curves take offset divided by radius: 1.5 units from a radius-3 blast reads both
			// curves at 0.5.
			float fDamageScale = damageCurve.Evaluate(v2distance.magnitude / fRadius);
			float fForceScale = forceCurve.Evaluate(v2distance.magnitude / fRadius);

			BaseDestructibleControl destructible = hit.collider.GetComponent<BaseDestructibleControl>();

            if (destructible != null)
            {
                // Needs a non-null source projectile whenever a destructible is hit.
                float additionalDamageMultiplier = GetDamageMultiplier(SpawnedFromProjetile, destructible);

                destructible.ApplyDamageAndForce(fDamage * fDamageScale * additionalDamageMultiplier, v2distance.normalized * fForce * fForceScale);

            }
			else
			{
				Rigidbody2D rigidbody = hit.collider.GetComponent<Rigidbody2D>();

                if (rigidbody != null)
                {
                    rigidbody.AddForce(v2distance.normalized * fForce * fForceScale, ForceMode2D.Impulse);
                }
			}
		}

        Destroy(gameObject);
	}

    public void SetParams(AttributeProjectile spawnedFromProjetile, float damage, float force, float radius,bool extraDamageToResources = false)
    {
        SpawnedFromProjetile = spawnedFromProjetile;
        fDamage = damage;
        fForce = force;
        fRadius = radius;

    }

    float GetDamageMultiplier(AttributeProjectile projectile, BaseDestructibleControl destructilbe)
    {
        // Only rockets hitting fortifications get the projectile's multiplier; every other pairing
        // takes 1.
        if (projectile.projectileType == BaseProjectile.ProjectileType.ROCKET && destructilbe.destructileType == BaseDestructibleControl.DestructibleType.DESTRUCTIBLE_FORTIFICATION)
        {
            return projectile.fProjectileDamageMultiplier;
        }
        return 1;
    }
}
