using UnityEngine;

public class TutorialControl : MonoBehaviour
{
	public TutorialManager.ETutorialControlType tutorialControlType;
	/// <summary>
	/// Vertical offset of the tutorial arrow from this control, in scene units.
	/// </summary>
	public float arrowOffsetY = 250f;

	[HideInInspector]
	public int defaultRenderPriority; //For storing defautl render priority befor a change
	
	private ComponentRenderPriorityOffset renderPriorityOffset;

	//It assumes, that the current game object is in the same layer and the same game camera as the targerRendePriorityObject
	public void SetGlobalRenderPriorityOffsetToObject(GameObject targetRenderPriotityObject)
	{
		// Does nothing without a ComponentRenderPriorityOffset, and then defaultRenderPriority
		// keeps its previous value.
		renderPriorityOffset = GetComponent<ComponentRenderPriorityOffset>();
		if (renderPriorityOffset != null)
		{
			// The current offset is saved before it is overwritten, so
			// RestoreDefaultRenderPriorityOffset can put it back. Calling this twice without a
			// restore in between saves the already changed offset.
			defaultRenderPriority = GetComponent<ComponentRenderPriorityOffset>().offset;
			int priorityOffset = Singleton.DataViewer.RenderPriorityData.GetGlobalOffestInLayer(targetRenderPriotityObject);
			renderPriorityOffset.offset = priorityOffset;
			renderPriorityOffset.SetRenderQueueValue();
		}
	}
	
	/// <summary>
	/// Greys out the shop info button so it cannot be used during the tutorial step;
	/// RestoreDefaultState reverses it.
	/// </summary>
	public void PrepareForTutorialState()
	{
		//Diable shop info buttons
		ShopRoomButton shopItemButton = GetComponent<ShopRoomButton>();
		if (shopItemButton != null)
		{
			shopItemButton.infoButton.GetComponent<BaseControl>().SetGrayedOut(true);
		}
	}
	
	public void RestoreDefaultRenderPriorityOffset()
	{
		renderPriorityOffset = GetComponent<ComponentRenderPriorityOffset>();
		if (renderPriorityOffset)
		{
			renderPriorityOffset.offset = defaultRenderPriority;

			renderPriorityOffset.SetRenderQueueValue();
		}
	}
	
	public void RestoreDefaultState()
	{
		ShopRoomButton shopItemButton = GetComponent<ShopRoomButton>();
		if (shopItemButton != null)
		{
			shopItemButton.infoButton.GetComponent<BaseControl>().SetGrayedOut(false);
		}
	}
}
