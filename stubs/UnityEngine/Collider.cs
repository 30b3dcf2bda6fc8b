// Stand-in for the Unity engine: UnityEngine.Collider (3D) and its shapes. There is no physics:
// colliders hold their shape and give bounds from it and their transform.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		protected Bounds WorldBounds(Vector3 center, Vector3 size)
		{
			return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { Bounds b = WorldBounds(center, size); b.extents = new Vector3(Mathf.Abs(b.extents.x), Mathf.Abs(b.extents.y), Mathf.Abs(b.extents.z)); return b; } }
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(r * 2f, r * 2f, r * 2f));
			}
		}
	}
}
