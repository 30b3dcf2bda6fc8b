// Stand-in for the Unity engine: UnityEngine.Collider2D and its shapes. Plain: there is no physics;
// colliders hold their shape.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public sealed class CircleCollider2D : Collider2D
	{
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		Vector2[] _points = new Vector2[0];

		// A copy, as in the engine.
		public Vector2[] points
		{
			get { return (Vector2[])_points.Clone(); }
			set { _points = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}
	}
}
