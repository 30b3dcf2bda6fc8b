/*
 * Reads raw accelerometer and gyroscope vectors through an ISensors layer and offers per-output
 * low-pass filters over them. Each filtered output pulls its raw vector from the global
 * InputHandler's DeviceSensors instance and blends it toward its own previous result, weighted by
 * the game time elapsed since its last call. The sensor layer created here is the base ISensors,
 * whose capabilities are all false and whose readings are zero vectors.
 */
using UnityEngine;

public class DeviceSensors
{
	/// <summary>
	/// Exponential smoothing keyed to game time, with separate history per instance; a second call
	/// in the same frame sees almost no elapsed time and so moves barely at all.
	/// </summary>
	public class BaseFilteredOutput
	{
		private float _maxDeltaT;

		private float _Q;

		private Vector3 _prevValue;

		private Vector3 _currentValue;

		private float _lastT;

		private bool _valueWasSet;

		protected BaseFilteredOutput(float filterQ, float maxDeltaTsec)
		{
			// Since blendFactor is _Q times the time step over maxDeltaT, it works out to filterQ
			// times the step: filterQ 5 with a 0.1 s step gives 0.5, while a 0.3 s step gives 1.5,
			// clamped to 1, which takes the raw value outright.
			_Q = filterQ * maxDeltaTsec;
			_maxDeltaT = maxDeltaTsec;
		}

		public Vector3 GetNextFilteredValue()
		{
			if (_valueWasSet)
			{
				float totalTimeGame = Singleton.TimeMachine.totalTimeGame;
				float blendFactor = _Q * ((totalTimeGame - _lastT) / _maxDeltaT);
				_lastT = totalTimeGame;
				if (blendFactor > 1f)
				{
					blendFactor = 1f;
				}
				_currentValue = GetRawValue();
				_currentValue.x = Mathf.Lerp(_prevValue.x, _currentValue.x, blendFactor);
				_currentValue.y = Mathf.Lerp(_prevValue.y, _currentValue.y, blendFactor);
				_currentValue.z = Mathf.Lerp(_prevValue.z, _currentValue.z, blendFactor);
				_prevValue = _currentValue;
			}
			else
			{
				// The first call seeds both history and output with the raw reading, so there is
				// no blend up from zero.
				_prevValue = (_currentValue = GetRawValue());
				_lastT = Singleton.TimeMachine.totalTimeGame;
				_valueWasSet = true;
			}
			return _currentValue;
		}

		protected virtual Vector3 GetRawValue()
		{
			return default(Vector3);
		}
	}

	public class FilteredAccelerometerOutput : BaseFilteredOutput
	{
		public FilteredAccelerometerOutput(float filterQ, float maxDeltaTsec = 1f)
			: base(filterQ, maxDeltaTsec)
		{
		}

		protected override Vector3 GetRawValue()
		{
			return Singleton.InputHandler.DeviceSensors.GetRawAccelerationVector();
		}
	}

	public class FilteredGyroscopeOutput : BaseFilteredOutput
	{
		public FilteredGyroscopeOutput(float filterQ, float maxDeltaTsec = 1f)
			: base(filterQ, maxDeltaTsec)
		{
		}

		protected override Vector3 GetRawValue()
		{
			return Singleton.InputHandler.DeviceSensors.GetRawRotationDelta();
		}
	}

	private ISensors _sensorsHAL;

	public DeviceSensors()
	{
		_sensorsHAL = new ISensors();
	}

	public ISensors.SensorsCaps GetCapabilities()
	{
		return _sensorsHAL.GetCaps();
	}

	public Vector3 GetRawAccelerationVector()
	{
		return _sensorsHAL.GetAccelerationVector();
	}

	public Vector3 GetRawRotationDelta()
	{
		return _sensorsHAL.GetRotationDelta();
	}
}
