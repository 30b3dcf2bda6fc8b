/*
 * Reapplies the sibling ComponentRenderPriorityOffset's z in each LateUpdate, so that z overrides
 * local position changes made earlier in the frame. Without that component it logs a warning once
 * and does nothing.
 */
using UnityEngine;

public class RenderPriorityOverwriter : MonoBehaviour {

	#region Internal Data Members

	private ComponentRenderPriorityOffset renderPriorityOffset;

	#endregion
	// Use this for initialization
	void Start () {
		renderPriorityOffset = gameObject.GetComponent<ComponentRenderPriorityOffset>();
		if(renderPriorityOffset == null){
			Debug.LogWarning("RenderPriorityOverwriter works only with ComponentRenderPriorityOffset");
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(renderPriorityOffset == null){
			return;
		}
		renderPriorityOffset.SetRenderQueueValue();
	}
}
