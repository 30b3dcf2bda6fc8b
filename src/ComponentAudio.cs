using UnityEngine;

/// <summary>
/// Plays collisionSound when the object hits something, louder for faster impacts. When two
/// objects with sounds collide, only the one with the higher priority plays.
/// </summary>
public class ComponentAudio : MonoBehaviour
{
	/// <summary>
	/// Where a sound is placed: at the given parent transform's position.
	/// </summary>
	public enum PlaybackPositioning
	{
		PARENT_POSITON
	}

	public string collisionSound = string.Empty;

	public int collisionSoundPriority = 0;

	public float volumeMultiplier = 1f;

	/// <summary>
	/// Impacts at this speed or faster play at full volume.
	/// </summary>
	public const float collisionMaxVelocity = 20.0f;

	protected float _volumeMultiplier;

	protected Transform _thisTransform;

	private AudioSource _playingSource;

	public virtual void Awake()
	{
		_thisTransform = transform;
		_volumeMultiplier = volumeMultiplier;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (Singleton.TimeMachine.timeScale == 0.0f || collision.contacts.Length == 0)
		{
			return;
		}
		PlayCollisionSound(collision.gameObject, collision.contacts[0].normal, collision.relativeVelocity.magnitude);
	}

	protected virtual bool PlayCollisionSound(GameObject collider, Vector3 normal, float velocity)
	{
		if (CalculatePriority(collider))
		{
			float collisionVolume = Mathf.Clamp01(velocity / collisionMaxVelocity);
			return StopAndPlay(PlaybackPositioning.PARENT_POSITON, _thisTransform, collisionSound, collisionVolume * _volumeMultiplier);
		}
		return false;
	}

	/// <summary>
	/// True when this object plays the sound of a collision with the other one: the other has no
	/// sound, or a lower priority, or the same priority and the lower instance id.
	/// </summary>
	protected bool CalculatePriority(GameObject collider)
	{
		ComponentAudio other = collider.GetComponent<ComponentAudio>();
		if (other == null)
		{
			return true;
		}
		if (other.collisionSoundPriority != collisionSoundPriority)
		{
			return collisionSoundPriority > other.collisionSoundPriority;
		}
		return GetInstanceID() > other.GetInstanceID();
	}

	/// <summary>
	/// Stops the sound this object is playing and plays the new one; false when nothing plays.
	/// </summary>
	protected bool StopAndPlay(PlaybackPositioning positioning, Transform parent, string sound, float volume)
	{
		if (string.IsNullOrEmpty(sound))
		{
			return false;
		}

		if (_playingSource != null)
		{
			SoundManager.StopSFXObject(_playingSource);
		}

		_playingSource = SoundManager.PlaySFX(sound, false, false, 0f, volume, float.MaxValue, parent.position);
		return _playingSource != null;
	}
}
