/*
 * Flies an arrow along a ballistic arc to a point near a target, frame by frame in a coroutine. It
 * then spawns a hit effect, adds damage through the catapult manager, plays a hit sound and
 * destroys itself. Shoot starts the flight, and Awake must already have set speed.
 */
using System;
using UnityEngine;
using System.Collections;

public class ArrowProjectile : MonoBehaviour 
{
	/// <summary>
	/// Seconds of flight per world unit of distance; Awake copies it into speed.
	/// </summary>
	private const float PROJECTILE_SPEED = 0.06f;

	public GameObject sprite;
	public float gravity = 9.8f; 
    public float speed;

	private float flightDuration;
	private float damage;

	public void Awake()
	{
		speed = PROJECTILE_SPEED;
	}

	public void Shoot(Transform Target, float damageValue)
	{
		// Integer Random.Range excludes its maximum, so the x offset is one of -2, -1, 0 or 1.
		Vector3 target = Target.transform.position + new Vector3(UnityEngine.Random.Range(-2,2),0,0);
		damage = damageValue;
		StartCoroutine(SimulateProjectile(target));
	}

	IEnumerator SimulateProjectile(Vector3 Target)
	{
		flightDuration = speed * Vector3.Distance(transform.position, Target);

		// Varies the time by up to 20% either way: 50 units at 0.06 give 3 s, then anything from
		// 2.4 to 3.6 s.
		flightDuration = UnityEngine.Random.Range(flightDuration - flightDuration*0.2f, flightDuration + flightDuration * 0.2f);

		Vector3 velocity = calculateBestThrowSpeed(transform.position, Target, flightDuration);

		SoundManager.PlaySFX(SoundManager.Load("fxGameRoomArcherShootFly"), true);
		
		float elapse_time = 0;
		
		while (elapse_time < flightDuration)
		{
			Vector3 move = new Vector3(velocity.x * Time.deltaTime, (velocity.y - (gravity * elapse_time)) * Time.deltaTime, 0);  
			float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;  
			sprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			transform.Translate(move); 
			elapse_time += Time.deltaTime; 
			yield return null;
		}

        Singleton.ParticleManager.SpawnParticleControl("arrowHitCatapultParticle", transform.position);

		Singleton.CatapultManager.AddDamage(damage);

		SoundManager.PlaySFX(SoundManager.Load("fxGameCatapultArcherHit"), true);
		
		Destroy(this.gameObject);
	}
		
	Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
	{
    	Vector3 toTarget = target - origin;
    
    	Vector3 toTargetXZ = toTarget;
    	toTargetXZ.y = 0;

    	float yDisplacement = toTarget.y;
    	float displacementXZ = toTargetXZ.magnitude;

    	float throwSpeedY = (yDisplacement / timeToTarget) + (0.5f * gravity * timeToTarget);
    	float throwSpeedXZ = displacementXZ / timeToTarget;
    	
    	Vector3 result = toTargetXZ.normalized;        
    	result *= throwSpeedXZ;
    	result.y = throwSpeedY;

    	return result;
	}
}
