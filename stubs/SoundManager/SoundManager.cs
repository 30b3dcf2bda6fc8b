// Stand-in for the sound manager library: SoundManager, the static entry for sound effects and
// level music. Plays nothing: every call is kept in Calls (method, clip name, other arguments in
// order). PlaySFX and PlayCappedSFX hand back an AudioSource that holds the clip and settings, on
// a "SoundManager" GameObject kept across scene loads; the oldest ones that do not loop are
// destroyed beyond MaxSources. Clips are placeholders named after the asked name, one per name,
// unless set in Clips; groups and level connections are whatever was set in Groups and Connections.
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

	public const int MaxSources = 32;

	public static readonly List<Call> Calls = new List<Call>();
	public static readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
	public static readonly Dictionary<string, List<AudioClip>> Groups = new Dictionary<string, List<AudioClip>>();
	public static readonly List<SoundConnection> Connections = new List<SoundConnection>();
	public static SoundConnection CurrentConnection { get; private set; }

	private static readonly List<AudioSource> _sources = new List<AudioSource>();
	private static GameObject _host;

	public static AudioClip Load(string clipName)
	{
		AudioClip clip;
		if (string.IsNullOrEmpty(clipName))
			return null;
		if (!Clips.TryGetValue(clipName, out clip) || clip == null)
		{
			clip = new AudioClip();
			clip.name = clipName;
			Clips[clipName] = clip;
		}
		return clip;
	}

	/// A random clip of the group set in Groups; for a group not set there, the placeholder clip
	/// named after the group (as Load gives for a clip name).
	public static AudioClip LoadFromGroup(string groupName)
	{
		List<AudioClip> group;
		if (groupName != null && Groups.TryGetValue(groupName, out group) && group.Count > 0)
			return group[Random.Range(0, group.Count)];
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
		return clip == null ? null : NewSource(clip, looping, volume, pitch);
	}

	public static AudioSource PlayCappedSFX(string clipName, string cappedID)
	{
		AudioClip clip = Load(clipName);
		Record("PlayCappedSFX", clip, cappedID);
		return clip == null ? null : NewSource(clip, false, float.MaxValue, float.MaxValue);
	}

	public static void StopSFXObject(AudioSource source)
	{
		Record("StopSFXObject", source != null ? source.clip : null);
		if (source == null)
			return;
		source.Stop();
		_sources.Remove(source);
		Object.Destroy(source);
	}

	public static void StopSFX()
	{
		Record("StopSFX", null);
		foreach (AudioSource source in _sources)
		{
			if (source != null)
			{
				source.Stop();
				Object.Destroy(source);
			}
		}
		_sources.Clear();
	}

	/// The connection whose level has this name, or null.
	public static SoundConnection GetSoundConnectionForThisLevel(string levelName)
	{
		foreach (SoundConnection connection in Connections)
		{
			if (connection != null && connection.level == levelName)
				return connection;
		}
		return null;
	}

	public static void PlayConnection(SoundConnection sc, bool secondFlag = false, int songIndex = 0)
	{
		Calls.Add(new Call("PlayConnection", sc != null ? sc.level : null, new object[] { secondFlag, songIndex }));
		if (sc != null)
			CurrentConnection = sc;
	}

	private static void Record(string method, AudioClip clip, params object[] args)
	{
		Calls.Add(new Call(method, clip != null ? clip.name : null, args));
	}

	private static AudioSource NewSource(AudioClip clip, bool looping, float volume, float pitch)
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
		source.playOnAwake = false;
		source.clip = clip;
		source.loop = looping;
		if (volume != float.MaxValue) source.volume = volume;
		if (pitch != float.MaxValue) source.pitch = pitch;
		source.Play();
		_sources.Add(source);
		return source;
	}
}
