/*
 * Sensor layer with no hardware: it reports neither accelerometer nor gyroscope, and both readings
 * are zero vectors. Subclasses set the flags in their constructors and override the readings.
 */
using UnityEngine;

public class ISensors
{
	public class SensorsCaps
	{
		public bool accelerometer;

		public bool gyroscope;
	}

	protected readonly SensorsCaps _caps = new SensorsCaps();

	public ISensors()
	{
		_caps.accelerometer = false;
		_caps.gyroscope = false;
	}

	public virtual SensorsCaps GetCaps()
	{
		return _caps;
	}

	public virtual Vector3 GetAccelerationVector()
	{
		return default(Vector3);
	}

	public virtual Vector3 GetRotationDelta()
	{
		return default(Vector3);
	}
}
