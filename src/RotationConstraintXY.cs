/*
 * In LateUpdate, once ChangeZPosition has been called and zFreeze is set, keeps only the z and w
 * parts of the rotation and pins the position's z to the given value.
 */
using UnityEngine;

public class RotationConstraintXY : MonoBehaviour
{
	public bool zFreeze;
	private bool isRenderPrioPresent = false;
	private float zPosition;

	public void ChangeZPosition(float newValue)
	{	
		zPosition = newValue;	
		isRenderPrioPresent = true;
	}

	private void LateUpdate()
	{
		if(zFreeze && isRenderPrioPresent)
		{
			//set gameObject x and y axis rotation to zero
			gameObject.transform.rotation = new Quaternion(0, 0, gameObject.transform.rotation.z, gameObject.transform.rotation.w);
			gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, zPosition);
		}
	}
}
