// Stand-in for the Unity engine: UnityEngine.Animation, AnimationState and AnimationClip (legacy
// animation). Nothing is animated and no clip is added, so the component has no states.
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
	}

	public sealed class AnimationState
	{
		public float speed = 1f;
	}

	public sealed class Animation : Behaviour
	{
		public AnimationClip clip;

		// The state of that name, or null when there is none.
		public AnimationState this[string name] { get { return null; } }
	}
}
