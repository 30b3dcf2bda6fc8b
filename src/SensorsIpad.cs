using UnityEngine;

/// <summary>
/// Reports both sensors as present.
/// </summary>
public class SensorsIpad : ISensors
{
	private Vector3 _tmp = default(Vector3);

	public SensorsIpad()
	{
		_caps.accelerometer = true;
		_caps.gyroscope = true;
	}

	public override Vector3 GetAccelerationVector()
	{
		_tmp.x = Input.acceleration.x;
		_tmp.y = Input.acceleration.y;
		// Z is negated, so acceleration is not passed on in Unity's axes unchanged.
		_tmp.z = 0f - Input.acceleration.z;
		return _tmp;
	}

	public override Vector3 GetRotationDelta()
	{
		return Input.gyro.rotationRate;
	}
}
