/*
 * Spins the object about z while EnableRotate(true) is in effect; the angle decreases by
 * rotateSpeed degrees per second, just over one turn per second at the default 400.
 */
using UnityEngine;

public class RotateBehaviour : MonoBehaviour
{
	public float rotateSpeed = 400;

	private float _fRotateAngle;

	private bool _bRotate = false;

	// Update is called once per frame
	void Update()
	{
		if (_bRotate)
		{
            _fRotateAngle -= (Singleton.TimeMachine.deltaTimeReal) * rotateSpeed;
			gameObject.transform.localRotation = Quaternion.Euler(0, 0, _fRotateAngle);
		}
	}

	public void EnableRotate(bool bEnable)
	{
		_bRotate = bEnable;
	}
}
