// Stand-in for the Unity engine: UnityEngine.AudioSource and AudioClip. No sound is played; a source
// holds its clip and settings and whether it was told to play.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool _playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float time;

		public bool isPlaying { get { return _playing; } }

		public void Play() { _playing = true; }
		public void Stop() { _playing = false; time = 0f; }
		public void Pause() { _playing = false; }
		public void UnPause() { _playing = true; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
