/*
 * Flies a cannonball along a ballistic arc to a point near a target in a coroutine, trailing an
 * attached smoke effect. It then spawns a hit effect, adds damage through the catapult manager,
 * plays a sound and destroys itself. Flight time is plain speed times distance, so 50 units take 2
 * s.
 */
using UnityEngine;
using System.Collections;

public class CannonballProjectile : MonoBehaviour 
{
	private const float PROJECTILE_SPEED = 0.04f;

	private ParticleControl smokeParticle;
	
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
		Vector3 target = Target.transform.position + new Vector3(UnityEngine.Random.Range(-2,2),0,0);
		damage = damageValue;
		StartCoroutine(SimulateProjectile(target));
	}

	IEnumerator SimulateProjectile(Vector3 Target)
	{
		flightDuration = speed * Vector3.Distance(transform.position, Target);

		Vector3 velocity = calculateBestThrowSpeed(transform.position, Target, flightDuration);

		// The smoke effect is attached only once, on the first flight.
		if(smokeParticle == null)
		{
		    smokeParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl("rocketFlyParticle", gameObject);
		}

		SoundManager.PlaySFX(SoundManager.Load("fxGameRoomCanonShootFly"), true);

		float elapse_time = 0;

		while (elapse_time < flightDuration)
		{
			// Only x and y of the launch velocity are used. Each frame lowers the vertical speed
			// by gravity times elapsed time, so the frame-stepped path approximates the arc.
			Vector3 move = new Vector3(velocity.x * Time.deltaTime, (velocity.y - (gravity * elapse_time)) * Time.deltaTime, 0);  
			float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;  
			sprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			transform.Translate(move); 
			elapse_time += Time.deltaTime; 
			yield return null;
		}

        Singleton.ParticleManager.SpawnParticleControl("cannonballHitCatapultParticle", transform.position);

		Singleton.CatapultManager.AddDamage(damage);

		SoundManager.PlaySFX(SoundManager.Load("fxGameCatapultCanonHit"), true);
		
		Destroy(this.gameObject);
	}
		
	/// <summary>
	/// Solves for the launch velocity that reaches the target in timeToTarget: vertical = dy/t +
	/// g*t/2, horizontal = ground distance / t. For example, dx 10, dy -2 and t 2 give (5, 8.8),
	/// and 8.8*2 - 4.9*4 = -2.
	/// </summary>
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
		
	/// <summary>
	/// Destroy also disables the object, so the smoke effect is stopped when the ball lands.
	/// </summary>
	void OnDisable()
	{
		if(smokeParticle != null)
		{
            smokeParticle.Stop(true);
		}
	}
}
