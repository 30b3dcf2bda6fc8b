/*
 * Selects collision sounds for a rolling rigidbody. OnCollisionStay marks contact as active for a
 * few frames, and each Update counts that down. PlayCollisionSound plays through StopAndPlay only
 * when CalculatePriority accepts the collider. While _isRolling is set, a hit plays only if the
 * contact normal's x has moved by more than rollingIgnoreCollisionsAngle.
 */
using UnityEngine;

public class ComponentAudioRolling : ComponentAudio
{
	
	public string rollingSound = string.Empty;
	
	public int rollingSoundPriority = 0;
	
	private bool _isRolling = false;

	public const float rollingMinVelocity = 0.01f;
	
	public const float rollingBasePitch = 0.9f;
	
	public const float rollingPichtVelocityMultiplier = 0.01f;
	
	public const float rollingVolumeVelocityMultipier = 0.3f;
	
	public const float rollingMaximalPitch = 1.0f;

	public const float rollingFadingOut = 0.1f;
	
	public const float rollingIgnoreCollisionsAngle = 0.4f;
	
	/// <summary>
	/// Set to 5 on every frame of contact and decremented once per Update, so contact still counts
	/// as active for up to five frames after the last OnCollisionStay.
	/// </summary>
	private int _collisionActiveSmooth = 0;
	
	private float _previousCollisionCosinus = 0f;
	
	private Rigidbody _thisRigidbody;
	
	public override void Awake ()
	{
		base.Awake();
		_thisRigidbody = GetComponent<Rigidbody>();
	}
	
	private void PlayRollingSound()
	{
		_isRolling = false;
		if(_collisionActiveSmooth > 0 && _thisRigidbody)
		{
			if(_thisRigidbody.angularVelocity.magnitude > rollingMinVelocity)
			{
				
			}
		}
		
		if(_isRolling == false)
		{
			return;
		}
	}
	
	protected override bool PlayCollisionSound (GameObject collider, Vector3 normal, float velocity)
	{
		bool play = true;
		if(_isRolling)
		{
			play = false;
			float cosinus = normal.x;
			if(Mathf.Abs(_previousCollisionCosinus - cosinus) > rollingIgnoreCollisionsAngle)
			{
				play = true;
			}
			_previousCollisionCosinus = cosinus;
		}
		if(play == false)
		{
			return false;
		}
		// Volume is the hit speed over the base class maximum; for example, velocity 3 with
		// collisionMaxVelocity 6 gives 0.5, which _volumeMultiplier then scales.
		float collisionVolume = velocity / collisionMaxVelocity;
		
		if(CalculatePriority(collider))
		{
			return StopAndPlay(PlaybackPositioning.PARENT_POSITON, _thisTransform, collisionSound, collisionVolume * _volumeMultiplier);
		}
		return false;
	}
	
	private void OnCollisionStay(Collision collision)
	{
		// While time is stopped, contacts do not refresh the activity counter or the stored
		// normal.
		if(Singleton.TimeMachine.timeScale == 0.0f)
		{
			return;
		}
		_collisionActiveSmooth = 5;
		if(_isRolling)
		{
			// With a single contact lastContact is 0, so the normal is stored only when there are
			// at least two contacts.
			int lastContact = collision.contacts.Length-1;
			if(lastContact > 0)
			{
				_previousCollisionCosinus = collision.contacts[lastContact].normal.x;
			}
		}
	}
	
	private void Update()
	{
		
		PlayRollingSound();
		
		if(_collisionActiveSmooth > 0)
			_collisionActiveSmooth--;
		
		
	}
}
