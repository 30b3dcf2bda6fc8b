/*
 * Adds a settable constant acceleration to the rigidbody on each physics step, regardless of mass,
 * and skips kinematic bodies. The value starts at zero.
 */
using UnityEngine;

public class DefaultAcceleration : MonoBehaviour {
	public void SetConstantForce (Vector3 constantForce)
	{
		_constantForceBuffer = constantForce;
	}
	
	Vector3 _constantForceBuffer = Vector3.zero;


	Rigidbody thisRigidbody;
	private void Awake()
	{
		if(thisRigidbody == null){
			thisRigidbody = GetComponent<Rigidbody>();
		}
	}

	private void FixedUpdate() {
		if(!thisRigidbody.isKinematic)
		thisRigidbody.AddForce( _constantForceBuffer, ForceMode.Acceleration );
	}
}
