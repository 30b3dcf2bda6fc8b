/*
 * Places an object and its children in depth according to a render-priority layer. Start registers
 * the object in its inspector-chosen layer, unless it is already registered. The layer assigns the
 * final offset, the component is listed in the manager's per-layer dictionary, and z positions are
 * rewritten. The foremost functions save the current layer, offset and width, move the object to
 * the Foremost layer, and later restore the saved values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ComponentRenderPriority : MonoBehaviour {

	/// <summary>
	/// LayerID None means unregistered, and both IsRegistered and Start rely on that.
	/// </summary>
	private RenderPriorityManager.RenderPriorityData renderPriorityData = new RenderPriorityManager.RenderPriorityData();

	[SerializeField]
	public RenderPriorityManager.Layer.LayerID layerIDInitializer;
	
	[SerializeField]
	public int offsetInitializer = 0;

	[SerializeField]
	public int widthInitializer = 1;

	#region Foremost Control

	/// <summary>
	/// Filled by onMakeForemostRenderPirority so that onBringBackFromForemostRenderPriority can
	/// re-register the object exactly where it was.
	/// </summary>
	private RenderPriorityManager.Layer.LayerID _layerIdToRestore;
	private int _offsetToRestore;
	private int _widthToRestore;
	/// <summary>
	/// Set when foremost is requested before registration; Start then repeats the call once the
	/// object has a layer.
	/// </summary>
	private bool delayForemostCall = false;

	#endregion

	#region Public properties
	public RenderPriorityManager.Layer.LayerID CurrentLayerID
	{
		get{
			return renderPriorityData.LayerID;
		}
	}
	public RenderPriorityManager.Layer CurrentLayer
	{
		get{
			return RenderPriorityManager.Layer.GetLayer(renderPriorityData.LayerID);
		}
	}
	public int CurrentOffset
	{
		get{
			return renderPriorityData.Offset;
		}
	}

	public int CurrentWidth
	{
		get{
			return renderPriorityData.Width;
		}
	}
	#endregion

	#region Render Queue Setters
	private void SetRenderPriorityValueInHierarchy(int absoluteOffset){

		if ( this.gameObject.transform ) {
			Vector3 pos = this.gameObject.transform.position;
			// Higher offsets give smaller z; for example, absoluteOffset 1010 gives about 0.299 -
			// 0.001 = 0.298.
			float newZValue = 0.299f-absoluteOffset/1010101.06f;
			pos.z = newZValue;
			this.gameObject.transform.position = pos;
			if (this.gameObject.GetComponent<RotationConstraintXY>() != null){
				this.gameObject.GetComponent<RotationConstraintXY>().ChangeZPosition( newZValue);
			}
		}
		// The result includes this object itself, hence the identity check below. Children without
		// ComponentRenderPriorityOffset get local z 0.
		Transform[] childTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		
		foreach (Transform childTransform in childTransforms){
			if ( childTransform.gameObject != this.gameObject ) {
				ComponentRenderPriorityOffset childRenderPriorityOffset = childTransform.gameObject.GetComponent<ComponentRenderPriorityOffset>();
				int localOffset;
				if( childRenderPriorityOffset != null ){
					localOffset = childRenderPriorityOffset.offset;
				}else{
					localOffset = 0;
				}
				float zOffset = -localOffset/1010101.06f;
				Vector3 pos = childTransform.localPosition;
				pos.z = zOffset;
				childTransform.localPosition = pos;
			}
		}
	}

	private void SetRenderPriorityValueInHierarchy()
	{
		int absoluteOffset = GetAbsoluteOffsetValue();
		SetRenderPriorityValueInHierarchy(absoluteOffset);
	}
	#endregion

	#region Registration functions
	public bool IsRegistered()
	{
		return !(renderPriorityData.LayerID == RenderPriorityManager.Layer.LayerID.None);
	}

	public void RegisterObjectInLayer(RenderPriorityManager.Layer.LayerID layerID, int offset = 0, int width = 1)
	{
		// Fill the contents of RenderPriorityData struct
		renderPriorityData.LayerID = layerID;
		// CurrentLayer reads renderPriorityData.LayerID, so it has to come after that assignment.
		RenderPriorityManager.Layer layer = CurrentLayer;
		renderPriorityData.Width = width;
		renderPriorityData.Offset = offset;
		// Register the object in a layer, which returns the offset actually assigned
		renderPriorityData.Offset = layer.AssignOffset(renderPriorityData);

		// Make records of registered objects in a layer
		RegisterInDictionary();

		// Update the z-coordinates of child objects with respect to corrected offset value
		SetRenderPriorityValueInHierarchy();
	}
	
	public void UnregisterObjectFromLayer()
	{
		// Must run before LayerID is cleared, because RemoveFromDictionary looks up the list by
		// the current LayerID.
		RemoveFromDictionary();
		renderPriorityData.LayerID = RenderPriorityManager.Layer.LayerID.None;
		renderPriorityData.Offset = 0;
		renderPriorityData.Width = 1;
	}

	public void RegisterInDictionary()
	{
		Dictionary<RenderPriorityManager.Layer.LayerID, List<ComponentRenderPriority>> renderPriorityDictionary
			= Singleton.RenderPriorityManager.componentRenderPriorityList;
		List<ComponentRenderPriority> componentListInLayer;
		if(renderPriorityDictionary.TryGetValue(renderPriorityData.LayerID, out componentListInLayer))
		{
			// List.Add does not check for duplicates, so registering twice under one layer lists
			// this component twice.
			componentListInLayer.Add(this);
		}else{
			List<ComponentRenderPriority> newComponentList = new List<ComponentRenderPriority>();
			newComponentList.Add(this);
			renderPriorityDictionary.Add(renderPriorityData.LayerID, newComponentList);
		}
	}

	public void RemoveFromDictionary()
	{
		Dictionary<RenderPriorityManager.Layer.LayerID, List<ComponentRenderPriority>> renderPriorityDictionary
			= Singleton.RenderPriorityManager.componentRenderPriorityList;
		List<ComponentRenderPriority> componentListInLayer;
		if(renderPriorityDictionary.TryGetValue(renderPriorityData.LayerID, out componentListInLayer)){
			// Removes only the first occurrence; a layer with no list is ignored.
			componentListInLayer.Remove(this);
		}
	}
	#endregion

	public int GetAbsoluteOffsetValue()
	{
		RenderPriorityManager.Layer currentLayer = CurrentLayer;
		if(currentLayer != null)
		{
			int absoluteOffset = currentLayer.GetAbsoluteOffsetValue(this);
			return absoluteOffset;
		}
		// With no layer found the object sits at offset 0, which gives z 0.299.
		return 0;
	}

	public void Awake()
	{

	}


	// Use this for initialization
	public void Start () {
		// Check if this object is registered
		if(!IsRegistered())
		{
			RegisterObjectInLayer(layerIDInitializer, offsetInitializer, widthInitializer);
		}else{
			// Already registered, for example by an earlier foremost call, so only the z positions
			// are reapplied.
			SetRenderPriorityValueInHierarchy();
		}

		if(delayForemostCall){
			onMakeForemostRenderPirority();
		}
	}

	#region Foremost functions

	public void onMakeForemostRenderPirority(){

		if(!IsRegistered()){
			// Start() may not have happened yet, but this still needs
			// to run after it. Delay the call then.
			delayForemostCall = true;
			return;
		}
		_layerIdToRestore	= CurrentLayerID;
		_offsetToRestore	= CurrentOffset;
		_widthToRestore		= CurrentWidth;
		UnregisterObjectFromLayer();
		RegisterObjectInLayer(RenderPriorityManager.Layer.LayerID.Foremost,0,1);
	}

	public void onBringBackFromForemostRenderPriority(){
		UnregisterObjectFromLayer();
		RegisterObjectInLayer(_layerIdToRestore, _offsetToRestore, _widthToRestore);
	}

	#endregion

}
