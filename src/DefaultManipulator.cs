/*
 * Applies scale, position and rotation requests from a manipulator to this object, ignoring each
 * kind while its lock flag is set. Position goes through Usefull.SetWorldPosition, rotation is set
 * in world space, and scale is set locally.
 */
using UnityEngine;

public class DefaultManipulator : MonoBehaviour {
	public bool lockPosition = false;
	public bool lockRotation = false;
	public bool lockScale = false;

	Transform thisTransform;
	void Awake(){
		thisTransform = this.transform;
	}

	public virtual void onManipulatorScale (Vector3 newScale){
		if(lockScale == false){
			thisTransform.localScale = newScale;
		}
	}
	public virtual void onManipulatorPosition (Vector3 newPosition){
		if(lockPosition == false){
			Usefull.SetWorldPosition(this.gameObject, newPosition);
		}
	}
	public virtual void onManipulatorRotate (Quaternion rotation){
		if(lockRotation == false){
			thisTransform.rotation = rotation;
		}
	}
}
