/*
 * Keeps a tutorial arrow over a chosen object in LateUpdate, after the object has moved, with a
 * vertical offset. FollowObjectOnScene sets the target and the mode, and can show a label that
 * renders above the object.
 */
using UnityEngine;

public class TutorialArrowControl : BaseControlContainer
{
	public GameObject ArrowLabel;
	
	private GameObject _gameObjRef;
	
	private float _offset;
	
	private bool _bProjectCoordsFromGameCamera;

	private const int RENDER_PRIORITY_OFFSET_MARGIN = 10;

	protected override void Awake()
	{
		base.Awake();
		
		// The UI scaler is turned off, so only the positioning code below places this control.
		GetComponent<UIScaler>().Enabled = false;
	}
	
	protected void LateUpdate()
	{
		if(_gameObjRef != null)
		{
			// By default the object is taken to share the GUI camera's world space. Otherwise its
			// position is projected through the game camera to the screen and back through the GUI
			// camera.
			if(!_bProjectCoordsFromGameCamera)
			{
				//stawiamy nasz obiekt w ramach GUI camery
				Usefull.SetWorldPosition(transform, new Vector3(_gameObjRef.transform.position.x, _gameObjRef.transform.position.y, 0));
				
				//przesuwamy nasz obiekt
				Usefull.MoveLocalPosition(gameObject, new Vector3(0, _offset * transform.localScale.y, 0));
			}
			else
			{
				Vector2 screenPos = Singleton.CameraManager.GameCamera.WorldToScreenPosition(new Vector2(_gameObjRef.transform.position.x, _gameObjRef.transform.position.y));
				Vector2 guiWorldPos = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(screenPos);
				
				//stawiamy nasz obiekt w ramach GUI camery
				Usefull.SetWorldPosition(transform, new Vector3(guiWorldPos.x, guiWorldPos.y, 0));
				
				//przesuwamy nasz obiekt
				Usefull.MoveLocalPosition(gameObject, new Vector3(0, _offset * transform.localScale.y, 0));
			}
		}
		
	}
	
	public void FollowObjectOnScene(GameObject objectRef, float offset, bool convertCordsFromGameCamera = false, bool showArrowLabel = false)
	{
		
		_gameObjRef = objectRef;
		_offset = offset;
		_bProjectCoordsFromGameCamera = convertCordsFromGameCamera;
		
		ArrowLabel.GetComponent<BaseControl>().Activate(showArrowLabel);
		
		if(showArrowLabel)
		{
			int objectRenderPriority = Singleton.DataViewer.RenderPriorityData.GetGlobalOffestInLayer(objectRef);
			int myRenderPriority = Singleton.DataViewer.RenderPriorityData.GetGlobalOffestInLayer(gameObject);
			
			// The label's render offset lifts it 10 above the gap between the two priorities, and
			// it never goes below 0. With the object at 50 and this control at 30, the offset is
			// 30. With the object at 10 and this control at 30, -10 is clamped to 0.
			int tmpOffset = objectRenderPriority - myRenderPriority + RENDER_PRIORITY_OFFSET_MARGIN;
			ArrowLabel.GetComponent<ComponentRenderPriorityOffset>().offset = tmpOffset > 0 ? tmpOffset : 0;
			ArrowLabel.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
		}
	}
}
