using UnityEngine;

public class AmbientSoundManager : MonoBehaviour
{
	#region Inspector Variables
	public bool IsActive = false;
	public AudioClip ambientClip;
	#endregion
	#region  Constants.
	/// <summary>
	/// The minimum time 2 play sfx.
	/// </summary>
	private const float MIN_TIME_2_PLAY_SFX = 5f;
	/// <summary>
	/// The max time 2 play sfx.
	/// </summary>
	private const float MAX_TIME_2_PLAY_SFX = 15f;
	#endregion
	
	#region Private Variables.
	/// <summary>
	/// The timer.
	/// </summary>
	private float _timer = 0f;
	
	/// <summary>
	/// The time 2 sfx.
	/// </summary>
	private float _time2SFX = -1f;
	
	/// <summary>
	/// The _clip audio source.
	/// </summary>
	private AudioSource _clipAudioSource = null;
	/// <summary>
	/// The min clip volume.
	/// </summary>
	public float minClipVolume = 0.1f;

	/// <summary>
	/// The max clip volume.
	/// </summary>
	public float maxClipVolume = 0.5f;
	#endregion
	
	public void Awake()
	{
		//Need to keep this script enabled. Otherwise setting its active status
		//to false after creating this MonoBehavior will cause it to not initialize, and eventually
		//cause crashes.
		this.enabled = true;
		// The clip starts in Awake even when IsActive is false; IsActive only gates the volume
		// changes in Update.
		ResetTimer();
		PlayAmbientSFX();
		
	
	}

	private void OnDestroy()
	{
		// Stops the audio source that SoundManager.PlaySFX returned in Awake.
		SoundManager.StopSFXObject(_clipAudioSource);
	}

	private void Update()
	{
		if (!IsActive)
		{
			return;
		}
		// Advances on the game clock from Singleton.TimeMachine rather than on Unity's Time.
		_timer += Singleton.TimeMachine.deltaTimeGame;
		// Every 5 to 15 seconds of game time, a new volume between minClipVolume and maxClipVolume
		// is picked and a new interval is drawn.
		if (_timer >= _time2SFX)
		{
			ResetTimer();
			ChangeAmbientVolume();
		}
	}

	private void ResetTimer()
	{
		_time2SFX = GetNewSFXPlayTimer();
		_timer = 0.0f;
	}
	/// <summary>
	/// Gets the new SFX play timer.
	/// Returns the random timing between the max and min 2 SFX'
	/// </summary>
	/// <returns>The new SFX play timer.</returns>
	private float GetNewSFXPlayTimer()
	{
		return MathUtils.Random.Range(MIN_TIME_2_PLAY_SFX, MAX_TIME_2_PLAY_SFX);
	}
	
	/// <summary>
	/// Plays this ambient's sound.
	/// </summary>
	private void PlayAmbientSFX()
	{
		_clipAudioSource = SoundManager.PlaySFX(ambientClip);
	}
	/// <summary>
	/// Sets a random volume on the ambient sound.
	/// </summary>
	private void ChangeAmbientVolume()
	{
		// If PlaySFX returned null, this warning repeats at every interval.
		if (_clipAudioSource != null)
		{
			_clipAudioSource.volume = MathUtils.Random.Range(minClipVolume, maxClipVolume);
		}
		else
		{
			DebugUtils.LogWarning("Ambient SFX is null!");
		}
	}
}
