// Stand-in for the Unity engine: UnityEngine.Joint2D and its kinds. There is no physics: joints hold
// their settings and never break.
namespace UnityEngine
{
	[RequireComponent(typeof(Rigidbody2D))]
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool enableCollision;
		public float breakForce = float.PositiveInfinity;
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
	}

	public sealed class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance = 1f;
		public bool autoConfigureDistance = true;
	}
}
