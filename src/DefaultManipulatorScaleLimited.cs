/*
 * Applies manipulator requests like DefaultManipulator, except that scale requests below a minimum
 * are refused.
 */
using UnityEngine;

public class DefaultManipulatorScaleLimited : MonoBehaviour {
	
	public bool lockPosition = false;
	public bool lockRotation = false;
	public bool lockScale = false;
	public float minScale;

	Transform thisTransform;
	void Awake(){
		thisTransform = this.transform;
	}

	public virtual void onManipulatorScale (Vector3 newScale){
		if(lockScale == true) {
			return;
		}
		// Only x is checked, and a request below minScale is dropped rather than clamped, so the
		// last accepted scale stays.
		if(newScale.x < minScale) {
			return;
		}
		thisTransform.localScale = newScale;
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
