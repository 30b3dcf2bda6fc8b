// Stand-in for the Unity engine: the collision reports (Collision, Collision2D and their contact
// points). Nothing raises them without physics; a test may build one and hand it to a script.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; }

		public Collision() { contacts = new ContactPoint[0]; }

		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : (collider != null ? collider.gameObject : null); } }
	}

	public struct ContactPoint2D
	{
		public Vector2 normal { get; set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; set; }
		public Rigidbody2D rigidbody { get; set; }
		public Vector2 relativeVelocity { get; set; }
		public ContactPoint2D[] contacts { get; set; }
		public Collision2D() { contacts = new ContactPoint2D[0]; }

		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : (collider != null ? collider.gameObject : null); } }
	}
}
