/*
 * Turns the shared camera selector's selection and drag events for this GameObject into press,
 * click and drag callbacks. Awake subscribes to both selector events, and each handler drops
 * events while the object is inactive or aimed at another object. It then maps the selector state
 * to a PressState or DragState, fills a reused descriptor and invokes the matching delegate. While
 * a press is held, Update repeats STILL_PRESSED every frame. OnDisable sends RELEASE for a held
 * press, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class GUIWidgetInput : MonoBehaviour
{
	public delegate void OnPressDelegate(PressDesc pressDesc);
	public delegate void OnClickDelegate(GameObject go);
	public delegate void OnDragDropDelegate(DragDesc dragDesc);

	public class PressDesc
	{
		public enum PressState
		{
			PRESS, STILL_PRESSED, RELEASE,
		}
		
		public GameObject go;
		public PressState pressState;
		public Vector3 v3PositionScreen;
		public Vector3 v3PositionWorld;
		
		public PressDesc()
		{
			// Starting in RELEASE keeps Update from reporting STILL_PRESSED before any press has
			// arrived.
			pressState = PressState.RELEASE;
		}
	}
	
	public class DragDesc
	{
		public enum DragState
		{
			DRAG_START, DRAG, DROP,
		}
		
		public GameObject go;
		public DragState dragState;
		public Vector3 v3PositionScreen;
		public Vector3 v3PositionWorld;
		public Vector3 v3DragDeltaWorld;
		public Vector3 v3ObjectDragPointPositionWithOffset;
	}

	public OnPressDelegate 		onPress = null;
	public OnClickDelegate 		onClick = null;
	public OnDragDropDelegate 	onDragDrop = null;
	
	public bool 	gestureCollider = false;
	public bool 	blockGestures = false;
	public bool 	cancelOnSlide = false;

	/// <summary>
	/// One descriptor per kind is reused for every callback, so a listener that keeps the reference
	/// will see it overwritten by later events.
	/// </summary>
	PressDesc 		_pressDesc;
	DragDesc		_dragDropDesc;

	public void Awake()
	{
		_pressDesc = new PressDesc();
		_dragDropDesc = new DragDesc();
		
		Singleton.InputHandler.CameraSelector.OnObjectSelected += OnControlSelected;
		Singleton.InputHandler.CameraSelector.OnDragDrop += OnDragDrop;
	}
	
	public void Update()
	{
		// The stored state only leaves RELEASE when OnPress ran with an onPress listener, so
		// without a listener nothing repeats here.
		if(_pressDesc != null && _pressDesc.pressState != PressDesc.PressState.RELEASE)
		{
			// Still pressed
			OnPress(PressDesc.PressState.STILL_PRESSED, _pressDesc.v3PositionScreen, _pressDesc.v3PositionWorld);
		}
	}
	
	private void OnDestroy()
	{
		if(Singleton.IsValid && Singleton.InputHandler.CameraSelector != null)
		{
			Singleton.InputHandler.CameraSelector.OnObjectSelected -= OnControlSelected;
			Singleton.InputHandler.CameraSelector.OnDragDrop -= OnDragDrop;
		}
	}
	
	private void OnDisable()
	{
		// This releases a press that is still held when the object is turned off, so listeners are
		// not left waiting for a release that never comes.
		if(Singleton.IsValid && _pressDesc.pressState != PressDesc.PressState.RELEASE)
		{		
			OnPress(PressDesc.PressState.RELEASE, _pressDesc.v3PositionScreen, _pressDesc.v3PositionWorld);
		}		
	}

	private void OnControlSelected(CameraSelector.SelectedDesc selectDesc)
	{
		// If this component isn't the target then don't listen to the event.
		if(gameObject.activeSelf == false)		
		{
			return;
		}		
		// Every widget hears every selector event, so this identity check is what limits handling
		// to this object.
		if(selectDesc.gameObject != gameObject)
		{
			return;	
		}	
		
		switch(selectDesc.state)
		{
			case CameraSelector.SelectedDesc.State.PRESSED:
				// Repeated PRESSED events while already pressed are ignored, so listeners get a
				// single PRESS per press, for example one PRESS followed by STILL_PRESSED frames.
				if(_pressDesc.pressState == PressDesc.PressState.RELEASE)
				{
					OnPress(PressDesc.PressState.PRESS, selectDesc.v3TapPositionScreen, selectDesc.v3TapPositionWorld);	
				}
				break;
			case CameraSelector.SelectedDesc.State.FOCUS_LOST: // on slide or touch different object
				OnPress(PressDesc.PressState.RELEASE, selectDesc.v3TapPositionScreen, selectDesc.v3TapPositionWorld);	
				break;
			case CameraSelector.SelectedDesc.State.CANCELED: // touch up somewhere without any collider
				OnPress(PressDesc.PressState.RELEASE, selectDesc.v3TapPositionScreen, selectDesc.v3TapPositionWorld);	
				break;
			// RELEASE goes out before the click, so listeners see the press end first. The click
			// fires even when no onPress listener is set.
			case CameraSelector.SelectedDesc.State.RELEASED: // tap on this object -> means a click if both objects did not change		
				OnPress(PressDesc.PressState.RELEASE, selectDesc.v3TapPositionScreen, selectDesc.v3TapPositionWorld);	
				OnClick();
				break;
		}
	}
	
	private void OnDragDrop(CameraSelector.DragDropDesc dragDropDesc)
	{
		// If this component isn't the target then don't listen to the event.
		if(gameObject.activeSelf == false)		
		{
			return;
		}		
		if(dragDropDesc.dragObject != gameObject)
		{
			return;	
		}
		
		// Each selector drag state maps one-to-one to a DragState; any other state sends nothing.
		switch(dragDropDesc.state)
		{
			case CameraSelector.DragDropDesc.State.START:
				OnDragDrop(DragDesc.DragState.DRAG_START, dragDropDesc.screenPosition, 
							dragDropDesc.dragPositionWorld, dragDropDesc.dragDeltaPositionWorld,
							dragDropDesc.objectDragPointPositionWithOffset);	
				break;
			case CameraSelector.DragDropDesc.State.DRAG:
				OnDragDrop(DragDesc.DragState.DRAG, dragDropDesc.screenPosition, 
							dragDropDesc.dragPositionWorld, dragDropDesc.dragDeltaPositionWorld,
							dragDropDesc.objectDragPointPositionWithOffset);	
				break;
			case CameraSelector.DragDropDesc.State.DROP:
				OnDragDrop(DragDesc.DragState.DROP, dragDropDesc.screenPosition, 
							dragDropDesc.dragPositionWorld, dragDropDesc.dragDeltaPositionWorld,
							dragDropDesc.objectDragPointPositionWithOffset);
				break;
		}
	}
	
	// Send press and click events
	private void OnPress(PressDesc.PressState state, Vector3 v3ScreenPos, Vector3 v3WorldPos)
	{
		// With no listener the descriptor is left unchanged, including its state, which also stops
		// Update from repeating.
		if( onPress != null )
		{
			_pressDesc.go = gameObject;
			_pressDesc.pressState = state;
			_pressDesc.v3PositionScreen = v3ScreenPos;
			_pressDesc.v3PositionWorld = v3WorldPos;
			onPress(_pressDesc);
		}
	}
	
	/// <summary>
	/// Public so other code can raise a click directly without a selector event; with no listener
	/// it does nothing.
	/// </summary>
	public void OnClick()
	{
		if(onClick != null)
		{
			onClick(gameObject);
		}
	}
	
	private void OnDragDrop(DragDesc.DragState state, Vector3 v3ScreenPos, Vector3 v3WorldPos, Vector3 v3WorldDelta, Vector3 v3DragPointWithOffset)
	{
		if(onDragDrop != null)
		{
			// All fields are rewritten before the call, so no value from a previous drag event
			// leaks into this one.
			_dragDropDesc.go = gameObject;	
			_dragDropDesc.dragState = state;	
			_dragDropDesc.v3PositionScreen = v3ScreenPos;
			_dragDropDesc.v3PositionWorld = v3WorldPos;
			_dragDropDesc.v3DragDeltaWorld = v3WorldDelta;
			_dragDropDesc.v3ObjectDragPointPositionWithOffset = v3DragPointWithOffset;
			onDragDrop(_dragDropDesc);	
		}
	}
}
