/*
 * Jitters the object's local position and z rotation randomly around where it stood when
 * EnableShaking(true) was called, for shakeTime seconds, then puts it back. The optional
 * shakeProgress curve scales the strength over normalized time 0 to 1; without it the strength
 * stays full.
 */
using UnityEngine;

public class ShakePositionBehaviour : MonoBehaviour {

	public float shakeTime = 1f;
	public float shakeForce = 25f;
	
	public AnimationCurve shakeProgress;
	
	public float rotateForce = 0.05f;
	
	private bool _bShake;
	private float _fTimeCounter;
	
	private Vector3 _v3StartPosition = Vector3.zero;

	// Use this for initialization
	void Start () 
	{	
		_bShake = false;
		_fTimeCounter = 0;
	}
	
	public void EnableShaking( bool bEnable )
	{
		if (bEnable)
		{
			_bShake = true;
			_v3StartPosition = this.gameObject.transform.localPosition;
		}
		else
		{
			Usefull.SetLocalPosition(this.gameObject.transform, _v3StartPosition);
            gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
            _bShake = false;
		}
		_fTimeCounter = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if( _bShake )
		{
			// The counter is normalized time; once it passes 1 it is clamped, so the last frame
			// uses the curve's end value before EnableShaking(false) restores position and
			// rotation.
			_fTimeCounter += Singleton.TimeMachine.deltaTimeReal / shakeTime;
			
			if( _fTimeCounter > 1f )
			{
				_fTimeCounter = 1f;
				_bShake = false;
			}
			
			float fPowerMult = 1f;
			if( shakeProgress != null )
			{
				fPowerMult = shakeProgress.Evaluate( _fTimeCounter );
			}
			
			float fx = MathUtils.Random.Range(-shakeForce * fPowerMult, shakeForce * fPowerMult);
			float fy = MathUtils.Random.Range(-shakeForce * fPowerMult, shakeForce * fPowerMult);
			Usefull.SetLocalPosition( this.gameObject.transform, _v3StartPosition + new Vector3(fx, fy) );
			
			gameObject.transform.localRotation = Quaternion.Euler(0, 0, MathUtils.Random.Range(-rotateForce * fPowerMult, rotateForce * fPowerMult) );
			
			if( !_bShake )
			{
				EnableShaking(false);
			}
		}
	}
}
