// Stand-in for the Unity engine: UnityEngine.Collider2D and its shapes. There is no physics: colliders
// hold their shape and give bounds from it and their transform.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		protected virtual Vector2 LocalSize { get { return Vector2.zero; } }

		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector2 size = LocalSize;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
			}
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public float edgeRadius;
		protected override Vector2 LocalSize { get { return size; } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		protected override Vector2 LocalSize { get { return new Vector2(radius * 2f, radius * 2f); } }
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

		public int pathCount { get { return 1; } }

		protected override Vector2 LocalSize
		{
			get
			{
				if (_points.Length == 0) return Vector2.zero;
				Vector2 min = _points[0], max = _points[0];
				foreach (Vector2 p in _points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
				return max - min;
			}
		}
	}
}
