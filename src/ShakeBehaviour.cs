/*
 * Rocks the object about z with a sine wave in one of two modes. EnableShaking(true) repeats
 * shakes indefinitely. ShakeOnce shakes for a set time, then zeroes the rotation and raises
 * OnShakedOnceComplete. A non-positive _fShakeDuration selects the repeating mode.
 */
using UnityEngine;

public class ShakeBehaviour : MonoBehaviour
{
	public delegate void BehaviourComplete();
	
	public event BehaviourComplete OnShakedOnceComplete = delegate {};

	public float shakeSpeed = 1.0f;
	public float shakePower = 0.5f;

	public float periodStart = 2f;
	public float periodEnd = 2f;


	private float _fTimeCounter;

	private bool _bShake;

	float _fShakeDuration = -1f;

	// Use this for initialization
	void Start()
	{
		_bShake = false;
		_fTimeCounter = 0;
	}

	// Update is called once per frame
	void Update()
	{
		if (_bShake)
		{
			_fTimeCounter += Singleton.TimeMachine.deltaTimeReal;
            
			if(_fShakeDuration > 0 )
			{
				gameObject.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(_fTimeCounter * shakeSpeed ) * shakePower );
				
				if( _fTimeCounter > _fShakeDuration )
				{
					gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
					_bShake = false;

                    OnShakedOnceComplete();
				}
			}
			else if( _fTimeCounter > periodStart )
			{
				gameObject.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(_fTimeCounter * shakeSpeed ) * shakePower );

				if( _fTimeCounter > periodEnd )
				{
					_fTimeCounter = 0f;
					gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
				}
			}
		}
	}

	public void EnableShaking(bool bEnable)
	{
		if (bEnable)
		{
			_bShake = true;
            _fShakeDuration = -1;
		}
		else
		{
			gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            _fTimeCounter = 0;
			_bShake = false;
		}
	}

	public void ShakeOnce( float fDuration )
	{
		_fShakeDuration = fDuration;
		_fTimeCounter = 0f;
		_bShake = true;
	}

	public bool IsShakeing()
	{
		return _bShake;
	}
}
