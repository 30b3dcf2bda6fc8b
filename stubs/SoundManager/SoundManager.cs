// Stand-in for the sound manager library: SoundManager, the static entry for sound effects and
// level music. Plays nothing: every call is kept in Calls (method, clip name, other arguments in
// order). PlaySFX and PlayCappedSFX hand back an AudioSource that holds the clip and settings, on
// a "SoundManager" GameObject kept across scene loads; the oldest ones that do not loop are
// destroyed beyond MaxSources. Clips are placeholders named after the asked name, one per name;
// no clip groups or level music are set up, so a group gives the clip of its name and a level no
// connection.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
	public sealed class Call
	{
		public readonly string method;
		public readonly string clip;
		public readonly object[] args;

		public Call(string method, string clip, object[] args)
		{
			this.method = method;
			this.clip = clip;
			this.args = args;
		}

		public override string ToString()
		{
			return method + "(" + clip + (args.Length > 0 ? ", " + string.Join(", ", args) : string.Empty) + ")";
		}
	}

	private const int MaxSources = 32;

	public static readonly List<Call> Calls = new List<Call>();

	private static readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
	private static readonly List<AudioSource> _sources = new List<AudioSource>();
	private static GameObject _host;

	public static AudioClip Load(string clipName)
	{
		AudioClip clip;
		if (string.IsNullOrEmpty(clipName))
			return null;
		if (!_clips.TryGetValue(clipName, out clip))
		{
			clip = new AudioClip();
			clip.name = clipName;
			_clips[clipName] = clip;
		}
		return clip;
	}

	public static AudioClip LoadFromGroup(string groupName)
	{
		return Load(groupName);
	}

	public static AudioSource PlaySFX(string clipName, bool looping = false, bool secondFlag = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3), SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0f, float duckPitch = 1f)
	{
		return PlaySFX(Load(clipName), looping, secondFlag, delay, volume, pitch, location, runOnEndFunction, duckingSetting, duckVolume, duckPitch);
	}

	/// A null clip is recorded and gives no source.
	public static AudioSource PlaySFX(AudioClip clip, bool looping = false, bool secondFlag = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3), SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0f, float duckPitch = 1f)
	{
		Record("PlaySFX", clip, looping, secondFlag, delay, volume, pitch, location, duckingSetting, duckVolume, duckPitch);
		return clip == null ? null : NewSource(clip, looping, volume);
	}

	public static AudioSource PlayCappedSFX(string clipName, string cappedID)
	{
		AudioClip clip = Load(clipName);
		Record("PlayCappedSFX", clip, cappedID);
		return clip == null ? null : NewSource(clip, false, float.MaxValue);
	}

	public static void StopSFXObject(AudioSource source)
	{
		Record("StopSFXObject", source != null ? source.clip : null);
		if (source == null)
			return;
		_sources.Remove(source);
		Object.Destroy(source);
	}

	public static void StopSFX()
	{
		Record("StopSFX", null);
		foreach (AudioSource source in _sources)
		{
			if (source != null)
				Object.Destroy(source);
		}
		_sources.Clear();
	}

	public static SoundConnection GetSoundConnectionForThisLevel(string levelName)
	{
		return null;
	}

	public static void PlayConnection(SoundConnection sc, bool secondFlag = false, int songIndex = 0)
	{
		Calls.Add(new Call("PlayConnection", null, new object[] { secondFlag, songIndex }));
	}

	private static void Record(string method, AudioClip clip, params object[] args)
	{
		Calls.Add(new Call(method, clip != null ? clip.name : null, args));
	}

	private static AudioSource NewSource(AudioClip clip, bool looping, float volume)
	{
		if (_host == null)
		{
			_host = new GameObject("SoundManager");
			Object.DontDestroyOnLoad(_host);
			_sources.Clear();
		}
		_sources.RemoveAll(s => s == null);
		for (int i = 0; i < _sources.Count && _sources.Count >= MaxSources; )
		{
			if (_sources[i].loop) { i++; continue; }
			Object.Destroy(_sources[i]);
			_sources.RemoveAt(i);
		}

		AudioSource source = _host.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = looping;
		if (volume != float.MaxValue) source.volume = volume;
		_sources.Add(source);
		return source;
	}
}
