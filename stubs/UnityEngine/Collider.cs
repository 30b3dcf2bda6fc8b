// Stand-in for the Unity engine: UnityEngine.Collider (3D) and its shapes. There is no physics:
// colliders hold their shape, and a box gives its world bounds from it and its transform.
namespace UnityEngine
{
	public class Collider : Component
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public sealed class SphereCollider : Collider
	{
	}
}
