/*
 * Sensor layer backed by Unity's Input. It reports both sensors as available, returns acceleration
 * with z negated, and returns the gyroscope's rotation rate as the rotation delta.
 */
using UnityEngine;

public class SensorsIpad : ISensors
{
	private Vector3 _acceleration = default(Vector3);

	public SensorsIpad()
	{
		_caps.accelerometer = true;
		_caps.gyroscope = true;
	}

	public override Vector3 GetAccelerationVector()
	{
		// Components are copied into a reused vector, with z flipped.
		_acceleration.x = Input.acceleration.x;
		_acceleration.y = Input.acceleration.y;
		_acceleration.z = 0f - Input.acceleration.z;
		return _acceleration;
	}

	public override Vector3 GetRotationDelta()
	{
		return Input.gyro.rotationRate;
	}
}
