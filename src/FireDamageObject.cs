using UnityEngine;

/// <summary>
/// Fire left by a fire shot: for fDuration seconds it burns every destructible within its radius
/// once per fTickInterval, spreading the shot's damage evenly over the ticks, then destroys
/// itself.
/// </summary>
public class FireDamageObject : BaseDamageObject
{
	public float fDuration = 3f;
	public float fTickInterval = 0.5f;

	private float fRadius;
	private float _fElapsedTime = 0f;
	private float _fTickCounter = 0f;

	/// <summary>
	/// Must be called before the first Update, which reads the damage and radius.
	/// </summary>
	public void SetParams(float damage, float radius)
	{
		fDamage = damage;
		fRadius = radius;
	}

	public override void Update()
	{
		base.Update();

		_fElapsedTime += Time.deltaTime;
		_fTickCounter += Time.deltaTime;

		if (_fTickCounter >= fTickInterval)
		{
			_fTickCounter -= fTickInterval;
			Burn(fDamage * fTickInterval / fDuration);
		}

		if (_fElapsedTime >= fDuration)
		{
			Destroy(gameObject);
		}
	}

	private void Burn(float damage)
	{
		int layerMask = 1 << LayerMask.NameToLayer("ROOM_TILE");
		layerMask |= 1 << LayerMask.NameToLayer("ROOM_PARTS");
		layerMask |= 1 << LayerMask.NameToLayer("ROOM_DECORS");

		RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, fRadius, Vector2.zero, 1, layerMask);
		foreach (RaycastHit2D hit in hits)
		{
			BaseDestructibleControl destructible = hit.collider.GetComponent<BaseDestructibleControl>();
			if (destructible != null)
			{
				destructible.ApplyDamageAndForce(damage, Vector2.zero);
			}
		}
	}
}
