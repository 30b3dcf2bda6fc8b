// Stand-in for the Unity engine: UnityEngine.ParticleSystem. No particles are made; the system keeps
// its settings, its play state and its simulated time.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool _playing;

		public bool loop = true;
		public float startLifetime = 5f;
		public float playbackSpeed = 1f;
		public float time;

		public bool isPlaying { get { return _playing; } }

		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }

		// Moves the system's time on (or restarts it at t) and leaves it not playing, as the engine does.
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
			_playing = false;
		}
	}
}
