using UnityEngine;
using System.Collections;

/// <summary>
/// Defence mortar shell that flies a high ballistic arc to the catapult, then damages it and
/// destroys itself.
/// </summary>
public class MortarProjectile : MonoBehaviour
{
	private const float PROJECTILE_SPEED = 0.05f;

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
		Vector3 target = Target.transform.position + new Vector3(UnityEngine.Random.Range(-2, 2), 0, 0);
		damage = damageValue;
		StartCoroutine(SimulateProjectile(target));
	}

	IEnumerator SimulateProjectile(Vector3 Target)
	{
		flightDuration = speed * Vector3.Distance(transform.position, Target);

		// Start velocity that lands on the target after flightDuration under gravity.
		Vector3 toTarget = Target - transform.position;
		Vector3 velocity = new Vector3(toTarget.x / flightDuration, toTarget.y / flightDuration + 0.5f * gravity * flightDuration, 0);

		SoundManager.PlaySFX("fxGameRoomCanonShootFly");

		float elapse_time = 0;
		while (elapse_time < flightDuration)
		{
			Vector3 move = new Vector3(velocity.x * Time.deltaTime, (velocity.y - (gravity * elapse_time)) * Time.deltaTime, 0);
			if (sprite != null)
			{
				float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
				sprite.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}
			transform.Translate(move);
			elapse_time += Time.deltaTime;
			yield return null;
		}

		Singleton.ParticleManager.SpawnParticleControl("cannonballHitCatapultParticle", transform.position);
		Singleton.CatapultManager.AddDamage(damage);
		SoundManager.PlaySFX("fxGameCatapultCanonHit");

		Destroy(this.gameObject);
	}
}
