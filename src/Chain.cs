using UnityEngine;

/// <summary>
/// Chain visual of the chain shot. It waits on the catapult until the shot is released, then
/// trails it: it stays at the shot's position, turned along its flight. The shot destroys it.
/// </summary>
public class Chain : MonoBehaviour
{
	private GameObject _projectile;

	public void OnProjectileReleased(GameObject projectile)
	{
		_projectile = projectile;
	}

	void LateUpdate()
	{
		if (_projectile == null)
		{
			return;
		}

		transform.position = new Vector3(_projectile.transform.position.x, _projectile.transform.position.y, transform.position.z);

		Rigidbody2D body = _projectile.GetComponent<Rigidbody2D>();
		if (body != null && body.velocity.sqrMagnitude > 0f)
		{
			float angle = Mathf.Atan2(body.velocity.y, body.velocity.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
	}
}
