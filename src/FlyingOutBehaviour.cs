using UnityEngine;

/// <summary>
/// Throws the object off along a ballistic arc, spinning, for flyTime seconds of game time, then
/// raises OnFlyComplete (see DecorControl). The horizontal direction is picked at random.
/// </summary>
public class FlyingOutBehaviour : MonoBehaviour
{
	public Vector2 startVelocity = new Vector2(3f, 6f);
	public float gravity = 9.81f;
	public float rotationSpeed = 360f;
	public float flyTime = 1f;

	public delegate void BehaviourComplete(GameObject go);
	public event BehaviourComplete OnFlyComplete = delegate {};

	private bool _bFlyInProgress = false;
	private float _fElapsedTime;
	private Vector2 _v2Velocity;
	private float _fRotationDirection;

	/// <summary>
	/// A second call while flying starts the arc again from where the object is.
	/// </summary>
	public void FlyOut()
	{
		float direction = MathUtils.Random.Range(0.0f, 1.0f) < 0.5f ? -1f : 1f;
		_v2Velocity = new Vector2(startVelocity.x * direction, startVelocity.y);
		_fRotationDirection = -direction;
		_fElapsedTime = 0f;
		_bFlyInProgress = true;
	}

	private void Update()
	{
		if (!_bFlyInProgress)
		{
			return;
		}

		float deltaTime = Singleton.TimeMachine.deltaTimeGame;
		_fElapsedTime += deltaTime;
		_v2Velocity.y -= gravity * deltaTime;
		transform.position += new Vector3(_v2Velocity.x, _v2Velocity.y, 0f) * deltaTime;
		transform.Rotate(0f, 0f, rotationSpeed * _fRotationDirection * deltaTime);

		if (_fElapsedTime >= flyTime)
		{
			_bFlyInProgress = false;
			OnFlyComplete(gameObject);
		}
	}
}
