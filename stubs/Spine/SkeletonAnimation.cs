// Stand-in for the Spine runtime for Unity: SkeletonAnimation, the component that shows a skeleton.
// Plain: it holds the skeleton (null until one is set, as before the runtime loads its data) and
// animates nothing.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
	[System.NonSerialized] public Spine.Skeleton skeleton;
}
