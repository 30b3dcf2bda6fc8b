// Stand-in for the sound manager library: SoundConnection, the music set for one level (scene).
using System.Collections.Generic;
using UnityEngine;

public class SoundConnection
{
	public string level;
	public List<AudioClip> soundsToPlay = new List<AudioClip>();

	public SoundConnection(string level, params AudioClip[] songs)
	{
		this.level = level;
		if (songs != null)
			soundsToPlay.AddRange(songs);
	}
}
