/*
 * Sets this object's local z to -offset/1010101.06, the scale ComponentRenderPriority uses for
 * children, so offset 2 gives about -0.000002. This runs on Start and whenever a global offset
 * from the data viewer replaces the offset.
 */
using UnityEngine;

public class ComponentRenderPriorityOffset : MonoBehaviour {

	public int offset = 1;

	public void SetRenderQueueValue()
	{ 
		if( this.gameObject.transform ) {
			Vector3 pos = this.gameObject.transform.localPosition;
			float zOffset = -offset/1010101.06f;
			pos.z = zOffset;
			this.gameObject.transform.localPosition = pos;
		}
	}

	// Use this for initialization
	public void Start () {
		SetRenderQueueValue();
	}

	public void SetGlobalRenderPriorityOffsetToObject(GameObject targetRenderPriotityObject){
		int globalOffset = Singleton.DataViewer.RenderPriorityData.GetGlobalOffestInLayer(targetRenderPriotityObject);
		offset = globalOffset;
		SetRenderQueueValue();
	}
}
