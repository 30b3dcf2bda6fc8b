/*
 * Runs a scale pulse as a three-state machine. INCREASE_SCALE ramps the uniform x/y scale from
 * startingScale to endingScale over pulseTime, and DECREASE_SCALE ramps it back. The cycle
 * repeats, or runs once after PulseOnce, and OnPulseMaxScaleReached fires at each peak.
 * EnablePulsing(false) only sets a flag; the object goes IDLE with its captured default scale once
 * the ramp crosses that default. Subclasses reshape the ramp by overriding Evaluate.
 */
using UnityEngine;

public class PulseBehaviour : MonoBehaviour
{
	public enum PulseState
	{
		IDLE,
		INCREASE_SCALE,
		DECREASE_SCALE
	};

	public delegate void PulseMaxScaleReached( GameObject go );
	
	public event PulseMaxScaleReached OnPulseMaxScaleReached = delegate {};
	
	public float pulseTime = 1f;

	public float startingScale = 1f;
	public float endingScale = 2f;

	private PulseState _currentState;
	private float _pulseProgress;
	private Vector3 _defaultScale3f = Vector3.zero;
	private float _newScale = 1f;
	private bool _bPulseOnce;
	private bool _bGoToIdle;

	void Awake()
	{
		_defaultScale3f = transform.localScale;
	}

	public PulseState GetPulseState()
	{
		return _currentState;
	}

	public void PulseOnce()
	{
		_bPulseOnce = true;
		_bGoToIdle = false;
		EnablePulsing(true);
	}

	public void EnablePulsing( bool bEnable )
	{
		if( bEnable )
		{
			_bGoToIdle = false;
			// The default scale is recaptured only when idle, so enabling while already pulsing
			// just cancels a pending stop.
			if( _currentState == PulseState.IDLE )
			{
				_defaultScale3f = transform.localScale;
				_pulseProgress = 0f;
				ChangeState( PulseState.INCREASE_SCALE );
			}
		}
		else
		{
			_bGoToIdle = true;
		}
	}

	void ChangeState( PulseState newState )
	{
		_currentState = newState;
	}
	// Update is called once per frame
	void Update ()
	{
		switch( _currentState )
		{
		case PulseState.INCREASE_SCALE:
		{
			_pulseProgress += Singleton.TimeMachine.deltaTimeReal / pulseTime;

			_newScale = Evaluate(startingScale, endingScale, _pulseProgress);
			
			// in case we want to disable pulsing
			if( _bGoToIdle )
			{
				// A negative product means the new and current scales lie on opposite sides of the
				// default x scale, so this frame crosses it; for example, default 1.5 going from
				// 1.4 to 1.6 gives 0.1 × -0.1 < 0. The decrease branch uses <= so that landing
				// exactly on the default also stops.
				if( (_newScale - _defaultScale3f.x) * (this.transform.localScale.x - _defaultScale3f.x) < 0f )
				{
					// restore default size
					this.transform.localScale = _defaultScale3f;

					ChangeState( PulseState.IDLE );
					break;
				}
			}
			transform.localScale = new Vector3(_newScale, _newScale, transform.localScale.z);
			
			if( _pulseProgress >= 1f )
			{
				OnPulseMaxScaleReached(this.gameObject);

				_pulseProgress = 0f;
				ChangeState( PulseState.DECREASE_SCALE );
			}

			break;
		}

		case PulseState.DECREASE_SCALE:
		{
			_pulseProgress += Singleton.TimeMachine.deltaTimeReal / pulseTime;
			_newScale = Evaluate(startingScale, endingScale, 1f-_pulseProgress);
						
			// in case we want to disable pulsing
			if( _bGoToIdle )
			{
				if( (_newScale - _defaultScale3f.x) * (this.transform.localScale.x - _defaultScale3f.x) <= 0f )
				{
					// restore default size
					this.transform.localScale = _defaultScale3f;
					
					ChangeState( PulseState.IDLE );
					break;
				}
			}
			transform.localScale = new Vector3(_newScale, _newScale, transform.localScale.z);
			
			if( _pulseProgress >= 1f )
			{
				_pulseProgress = 0f;
				if( _bPulseOnce )
				{
					ChangeState( PulseState.IDLE );
					_bPulseOnce = false;
				}
				else
				{
					ChangeState( PulseState.INCREASE_SCALE );
				}
			}
			break;
		}
		
		case PulseState.IDLE:
		{
			// Clears a stop request made while already idle.
			_bGoToIdle = false;
			break;
		}

		default:
		{
			break;
		}
		}
	}

	protected virtual float Evaluate( float startingScale, float endingScale, float pulseProgress )
	{
		return Mathf.Lerp(startingScale, endingScale, MathUtils.Progress.Linear(pulseProgress) );
	}
}
