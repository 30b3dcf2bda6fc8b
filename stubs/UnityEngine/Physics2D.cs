// Stand-in for the Unity engine: UnityEngine.Physics2D queries and RaycastHit2D. There is no physics
// world, so every query hits nothing.
using System;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }

		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			return null;
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			return new RaycastHit2D[0];
		}
	}
}
