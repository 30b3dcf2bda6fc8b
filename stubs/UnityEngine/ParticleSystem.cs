// Stand-in for the Unity engine: UnityEngine.ParticleSystem. No particles are made; the system keeps
// its settings, its play state and its simulated time.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool _playing, _paused;

		public bool loop = true;
		public float startLifetime = 5f;
		public float playbackSpeed = 1f;
		public float duration = 5f;
		public float time;

		public bool isPlaying { get { return _playing; } }
		public bool isPaused { get { return _paused; } }
		public bool isStopped { get { return !_playing && !_paused; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { _playing = true; _paused = false; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { _playing = false; _paused = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { _playing = false; _paused = true; }

		// Moves the system's time on (or restarts it at t) and leaves it paused, as the engine does.
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
			_playing = false;
			_paused = true;
		}
	}
}
