using UnityEngine;

/// <summary>
/// Defence laser beam: it holds its end on the target shot for fDuration seconds, burning
/// damageValue into it over that time, then removes itself. While a battle is recorded the beam
/// records its end point for the replay.
/// </summary>
public class LaserProjectile : MonoBehaviour
{
	public GameObject target;
	public float fDuration = 0.5f;

	private float _fDamagePerSecond;
	private float _fElapsedTime = 0f;

	public void Shoot(GameObject targetGO, float damageValue)
	{
		target = targetGO;
		_fDamagePerSecond = damageValue / fDuration;

		if (Singleton.ReplayManager.IsRecording)
		{
			ReplayManager.LaserProjectileReplayEvent replayEvent = new ReplayManager.LaserProjectileReplayEvent();
			replayEvent.EventType = ReplayManager.EventTypeEnum.PROJECTILE_LASER;
			replayEvent.zPosition = transform.position.z;
			gameObject.AddComponent<DefensiveProjectileEventReplayRecorder>().Init(replayEvent);
		}
	}

	void Update()
	{
		// A beam without a target, never set or already gone, removes itself.
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		LineRenderer beam = GetComponent<LineRenderer>();
		if (beam != null)
		{
			beam.SetPosition(0, transform.position);
			beam.SetPosition(1, target.transform.position);
		}

		AttributeProjectile projectile = target.GetComponent<AttributeProjectile>();
		if (projectile != null)
		{
			projectile.DealDamageToThisProjecile(_fDamagePerSecond * Time.deltaTime);
		}

		_fElapsedTime += Time.deltaTime;
		if (_fElapsedTime >= fDuration)
		{
			Destroy(gameObject);
		}
	}
}
