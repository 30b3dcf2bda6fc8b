// Stand-in for the Unity engine: UnityEngine.Animation, AnimationState and AnimationClip (legacy
// animation). Nothing is animated; the component holds its clips' states and their settings.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public float weight;
		public bool enabled;

		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;

		// The default clip; it gets a state of its own name.
		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}

		public bool isPlaying { get { return _states.Exists(s => s.enabled); } }

		// The state of that name, or null when there is none.
		public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = new List<AnimationState>(_states);
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip });
			_states = states;
		}

		public bool Play() { return _clip != null && Play(_clip.name); }

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in _states) s.enabled = false;
			state.enabled = true;
			state.weight = 1f;
			state.time = 0f;
			return true;
		}

		public void Stop() { foreach (AnimationState s in _states) { s.enabled = false; s.time = 0f; } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }
	}
}
