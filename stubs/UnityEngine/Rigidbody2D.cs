// Stand-in for the Unity engine: UnityEngine.Rigidbody2D, Rigidbody and the force modes. There is no
// physics simulation: bodies hold their values; forces change nothing.
namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum ForceMode { Acceleration = 5 }

	public sealed class Rigidbody2D : Component
	{
		public float mass = 1f;
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;

		// The body's position is its transform's.
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode) { }
		public void AddTorque(float torque) { }
		public void AddTorque(float torque, ForceMode2D mode) { }
		public bool IsSleeping() { return false; }
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 angularVelocity;
		public bool isKinematic;

		public void AddForce(Vector3 force, ForceMode mode) { }
	}
}
