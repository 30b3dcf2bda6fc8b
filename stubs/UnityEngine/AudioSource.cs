// Stand-in for the Unity engine: UnityEngine.AudioSource and AudioClip. No sound is played; a source
// holds its clip and settings.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
	}
}
