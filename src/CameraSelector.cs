/*
 * Turns taps of touch id 0 into selection and drag-and-drop events for 2D colliders. On tap down
 * it hit-tests the GUI camera first. A hit on a gesture (slide-area) widget is swapped for the
 * collider behind it, and only if nothing is found there is the game camera tried. Update must run
 * every frame while a selection is active: it moves the drag, adds up slide distance and sends
 * PRESSED, FOCUS_LOST or CANCELED as the finger stays on the collider, leaves it or slides too
 * far. Listeners get one reused SelectedDesc and one reused DragDropDesc, which change between
 * events.
 */
using System;
using UnityEngine;

public class CameraSelector
{
	/// <summary>
	/// One instance is reused for every drag event; its state starts as DROP, the only state in
	/// which StartDrag will begin a new drag.
	/// </summary>
	public class DragDropDesc
	{
		public enum State
		{
			START,
			DRAG,
			DROP
		}

		public GameObject dragObject;

		public State state = State.DROP;

		public Vector2 screenPosition = Vector2.zero;

		public Vector3 dragPositionWorld = Vector3.zero;

		public Vector3 startPositionWorld = Vector3.zero;

		public Vector3 dragDeltaPositionWorld = Vector3.zero;

		public Vector3 objectDragPointPositionWithOffset = Vector3.zero;

		public float dragTime;

		public int tapCount = 1;

		public int tapId;
	}

	public class DragDropDescInternal
	{
		public bool dragInited;

		public float startTimeStamp;

		public Vector3 previousPosition = Vector3.zero;

		public float objectZ;
	}

	/// <summary>
	/// Tracks the slide area under the current press; a null gestureObject means there is none, and
	/// Clear resets only that field, so the positions and tapId stay stale until the next tap down
	/// on a slide area.
	/// </summary>
	public class GestureDesc
	{
		public GameObject gestureObject;

		public Vector2 startScreenPosition = Vector2.zero;

		public Vector2 currentScreenPosition = Vector2.zero;

		public int tapId;

		public void Clear()
		{
			gestureObject = null;
		}
	}

	/// <summary>
	/// Selection passed to OnObjectSelected; a null collider means nothing is selected, and Update
	/// cancels in that case.
	/// </summary>
	public class SelectedDesc
	{
		public enum State
		{
			PRESSED,
			RELEASED,
			FOCUS_LOST,
			CANCELED
		}

		public GameObject gameObject;

		public Collider2D collider;

		public BaseCamera camera;

		public State state = State.RELEASED;

		public Vector3 v3TapPositionWorld;

		public Vector3 v3TapPositionScreen;

		public Vector3 v3CurrentPositionScreen;

		public int tapCount = 1;

		public int tapId;

		public void Clear()
		{
			state = State.RELEASED;
			gameObject = null;
			collider = null;
			camera = null;
		}
	}

	public delegate void DragDropHandler(DragDropDesc dragDropDesc);

	public delegate void ObjectSelectedHandler(SelectedDesc selectedObject);

	private DragDropDesc _dragDropDescEvent;

	private GestureDesc _selectedSlideArea;

	/// <summary>
	/// Measured in screen fractions, x moved / width plus y moved / height; on a 1000x500 screen,
	/// 60 px across plus 20 px down gives 0.06 + 0.04 = 0.1, which does not exceed the limit
	/// because the test is strict.
	/// </summary>
	private const float SLIDE_DIST_TO_CANCEL_CLICK = 0.1f;

	/// <summary>
	/// Shared by the slide-area and the selected-object tracking, so movement seen by both adds up
	/// here; reset on each new selection or slide-area press.
	/// </summary>
	private float _fCumulativeSlideDist;

	private bool _bSlideDistanceToCancelClickExceeded;

	private SelectedDesc _selectedObject;

	public event DragDropHandler OnDragDrop = delegate
	{
	};

	/// <summary>
	/// Object position minus the tap's world position at drag start, added back on each drag event
	/// so the reported drag point keeps the grab offset instead of snapping the object's origin to
	/// the finger.
	/// </summary>
	private Vector3 _v3OffsetBetweenObjectAndTapPosition = Vector3.zero;

	public event ObjectSelectedHandler OnObjectSelected = delegate
	{
	};

	/// <summary>
	/// Last screen position of tap 0, stored on each OnTapGesture call; Selected, Drag and Canceled
	/// read it.
	/// </summary>
	private Vector3 _v3TapPosition = Vector3.zero;

	/// <summary>
	/// Tap events are hooked up only by RegisterAllEventHandlers.
	/// </summary>
	public CameraSelector(Gestures.Tap tapGesture)
	{
		_selectedObject = new SelectedDesc();
		InitDragDrop();
		InitSlide();
	}

	private void InitDragDrop()
	{
		_dragDropDescEvent = new DragDropDesc();
	}

	/// <summary>
	/// Starts only from DROP, so a selection made while a drag is still open does not reset the
	/// start point or the offset; the first delta is zero.
	/// </summary>
	private void StartDrag(SelectedDesc selectedObject, Vector3 v3TapScreenPosition)
	{
		if (_dragDropDescEvent.state == DragDropDesc.State.DROP)
		{
			Vector3 tapPositionWorld = (Vector3)selectedObject.camera.ScreenToWorldPosition(v3TapScreenPosition);
			_v3OffsetBetweenObjectAndTapPosition = selectedObject.gameObject.transform.position - tapPositionWorld;
			_dragDropDescEvent.state = DragDropDesc.State.START;
			_dragDropDescEvent.dragObject = selectedObject.gameObject;
			_dragDropDescEvent.startPositionWorld = tapPositionWorld;
			_dragDropDescEvent.screenPosition = v3TapScreenPosition;
			_dragDropDescEvent.dragDeltaPositionWorld = Vector3.zero;
			_dragDropDescEvent.dragPositionWorld = tapPositionWorld;
			_dragDropDescEvent.objectDragPointPositionWithOffset = tapPositionWorld + _v3OffsetBetweenObjectAndTapPosition;
			OnDragDrop(_dragDropDescEvent);
		}
	}

	/// <summary>
	/// The delta is taken against the previous dragPositionWorld before it is overwritten, so an
	/// unmoved finger still sends a DRAG event with a zero delta every frame.
	/// </summary>
	private void Drag(SelectedDesc selectedObject, Vector3 v3TapScreenPosition)
	{
		if (_dragDropDescEvent.state != DragDropDesc.State.DROP)
		{
			Vector3 tapPositionWorld = (Vector3)selectedObject.camera.ScreenToWorldPosition(v3TapScreenPosition);
			_dragDropDescEvent.state = DragDropDesc.State.DRAG;
			_dragDropDescEvent.dragObject = selectedObject.gameObject;
			_dragDropDescEvent.screenPosition = v3TapScreenPosition;
			_dragDropDescEvent.dragDeltaPositionWorld = tapPositionWorld - _dragDropDescEvent.dragPositionWorld;
			_dragDropDescEvent.dragPositionWorld = tapPositionWorld;
			_dragDropDescEvent.objectDragPointPositionWithOffset = tapPositionWorld + _v3OffsetBetweenObjectAndTapPosition;
			OnDragDrop(_dragDropDescEvent);
		}
	}

	/// <summary>
	/// Setting DROP makes any later call a no-op, so the StopDrag in ResolveTapUp followed by the
	/// one in Canceled sends only one DROP event.
	/// </summary>
	private void StopDrag(SelectedDesc selectedObject, Vector3 v3TapScreenPosition)
	{
		if (_dragDropDescEvent.state != DragDropDesc.State.DROP)
		{
			Vector3 tapPositionWorld = (Vector3)selectedObject.camera.ScreenToWorldPosition(v3TapScreenPosition);
			_dragDropDescEvent.state = DragDropDesc.State.DROP;
			_dragDropDescEvent.dragObject = selectedObject.gameObject;
			_dragDropDescEvent.screenPosition = v3TapScreenPosition;
			_dragDropDescEvent.dragDeltaPositionWorld = tapPositionWorld - _dragDropDescEvent.dragPositionWorld;
			_dragDropDescEvent.dragPositionWorld = tapPositionWorld;
			_dragDropDescEvent.objectDragPointPositionWithOffset = tapPositionWorld + _v3OffsetBetweenObjectAndTapPosition;
			OnDragDrop(_dragDropDescEvent);
		}
	}

	private void InitSlide()
	{
		_selectedSlideArea = new GestureDesc();
	}

	/// <summary>
	/// Adds a tiny offset to the slide area's z so the depth-limited overlap search starts just
	/// past the area and returns the collider behind it, not the area itself.
	/// </summary>
	private Collider2D ResolveTapDownOnGestureColliderAndGetObjectBelow(Collider2D gestureCollider, BaseCamera selectedCamera, ref Gestures.Tap.TapDescription tapDescription)
	{
		_selectedSlideArea.gestureObject = gestureCollider.gameObject;
		_selectedSlideArea.startScreenPosition = tapDescription.tapPosition;
		_selectedSlideArea.currentScreenPosition = tapDescription.tapPosition;
		_selectedSlideArea.tapId = tapDescription.tapId;
		_bSlideDistanceToCancelClickExceeded = false;
		_fCumulativeSlideDist = 0f;
		float fRayStartDepth = gestureCollider.gameObject.transform.position.z + 9.9E-07f;
		return GetOverlapPointCollider(tapDescription.tapPosition, selectedCamera, fRayStartDepth);
	}

	private void ResolveTapUpOnGestureCollider(ref Gestures.Tap.TapDescription tapDescription)
	{
		// Clears the slide area only when the released tap is the one that pressed it.
		if (!(_selectedSlideArea.gestureObject == null) && tapDescription.tapId == _selectedSlideArea.tapId)
		{
			_selectedSlideArea.Clear();
		}
	}

	/// <summary>
	/// Adds up per-frame movement of the slide-area tap until the limit is passed; after that it
	/// stops measuring, and the flag holds until a new press resets it.
	/// </summary>
	private void UpdateSlide()
	{
		if (!(_selectedSlideArea.gestureObject == null))
		{
			if (!_bSlideDistanceToCancelClickExceeded)
			{
				Vector2 previousScreenPosition = _selectedSlideArea.currentScreenPosition;
				_selectedSlideArea.currentScreenPosition = Singleton.InputHandler.TapGesture.GetTapPosition(_selectedSlideArea.tapId).ToVector2();
				_fCumulativeSlideDist += Mathf.Abs(_selectedSlideArea.currentScreenPosition.x - previousScreenPosition.x) / (float)Screen.width + Mathf.Abs(_selectedSlideArea.currentScreenPosition.y - previousScreenPosition.y) / (float)Screen.height;
				if (_fCumulativeSlideDist > SLIDE_DIST_TO_CANCEL_CLICK)
				{
					_bSlideDistanceToCancelClickExceeded = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns false when no slide area is active, whatever the flag holds.
	/// </summary>
	private bool IsSlideDistanceToCancelClickExceeded()
	{
		if (_selectedSlideArea.gestureObject == null)
		{
			return false;
		}
		return _bSlideDistanceToCancelClickExceeded;
	}

	private float GetRayStartDepthUnderSlideArea()
	{
		return _selectedSlideArea.gestureObject.transform.position.z + 9.9E-07f;
	}

	private GameObject GetActiveSlideArea()
	{
		return _selectedSlideArea.gestureObject;
	}

	public void RegisterAllEventHandlers(Gestures.Tap tapGesture)
	{
		if (tapGesture != null)
		{
			tapGesture.OnContinuousTapGesture += OnTapGesture;
		}
	}

	/// <summary>
	/// Cancels any open selection, sending CANCELED and DROP if a press was active.
	/// </summary>
	public void UnregisterAllEventHandlers()
	{
		Canceled();
	}

	private void OnTapGesture(ref Gestures.Tap.TapDescription tapDescription)
	{
		// Other touch ids are ignored, so extra fingers never change the selection.
		if (tapDescription.tapId == 0)
		{
			_v3TapPosition = tapDescription.tapPosition;
			if (tapDescription.tapState == Gestures.Tap.TapState.TAP_DOWN)
			{
				ResolveTapDown(ref tapDescription);
			}
			else if (tapDescription.tapState == Gestures.Tap.TapState.TAP_UP)
			{
				ResolveTapUp(ref tapDescription);
			}
		}
	}

	/// <summary>
	/// float.MinValue means no depth was given, so the search starts at the camera's z; the point
	/// is converted to world space and only layers in the camera's culling mask are tested.
	/// </summary>
	private Collider2D GetOverlapPointCollider(Vector3 v3TapScreenPosition, BaseCamera camera, float fRayStartDepth = float.MinValue)
	{
		if (fRayStartDepth == float.MinValue && camera != null)
		{
			fRayStartDepth = camera.transform.position.z;
		}
		if (camera != null)
		{
			Vector2 point = camera.ScreenToWorldPosition(v3TapScreenPosition.ToVector2());
			return Physics2D.OverlapPoint(point, camera.GetCullingMask(), fRayStartDepth, float.MaxValue);
		}
		return null;
	}

	private void ResolveTapDown(ref Gestures.Tap.TapDescription tapDescription)
	{
		// Camera references are refreshed once when the GUI camera is missing, before any hit
		// test.
		if (Singleton.CameraManager.GUICamera == null)
		{
			Singleton.CameraManager.RefreshCameraReferences();
		}
		BaseCamera camera = Singleton.CameraManager.GUICamera;
		Collider2D overlapPointCollider = GetOverlapPointCollider(tapDescription.tapPosition, camera);
		if (overlapPointCollider != null && overlapPointCollider.GetComponent<GUIWidgetInput>() != null && overlapPointCollider.GetComponent<GUIWidgetInput>().gestureCollider)
		{
			// If nothing lies behind the slide area, this yields null and the game camera is tried
			// next.
			overlapPointCollider = ResolveTapDownOnGestureColliderAndGetObjectBelow(overlapPointCollider, camera, ref tapDescription);
		}
		if (overlapPointCollider != null)
		{
			Selected(overlapPointCollider, camera, tapDescription.tapId, tapDescription.tapCount);
			return;
		}
		camera = Singleton.CameraManager.GameCamera;
		Collider2D gameCameraCollider = GetOverlapPointCollider(tapDescription.tapPosition, Singleton.CameraManager.GameCamera);
		if (gameCameraCollider != null)
		{
			Selected(gameCameraCollider, camera, tapDescription.tapId, tapDescription.tapCount);
		}
		else
		{
			// Released sends an event only from PRESSED, so a tap on empty space usually does
			// nothing.
			Released();
		}
	}

	/// <summary>
	/// Order matters: the drag ends first, then RELEASED, which counts as a click, is sent only if
	/// the same tap still has the same collider under it while PRESSED. Canceled then turns any
	/// leftover press, such as one in FOCUS_LOST, into CANCELED. It is a no-op after Released
	/// because Clear has already set RELEASED.
	/// </summary>
	private void ResolveTapUp(ref Gestures.Tap.TapDescription tapDescription)
	{
		StopDrag(_selectedObject, Singleton.InputHandler.TapGesture.GetTapPosition(_selectedObject.tapId));
		if (tapDescription.tapId == _selectedObject.tapId && _selectedObject.collider != null && _selectedObject.state.Equals(SelectedDesc.State.PRESSED) && GetOverlapPointCollider(tapDescription.tapPosition, _selectedObject.camera, GetStartRayDepth()) == _selectedObject.collider)
		{
			Released();
		}
		Canceled();
		ResolveTapUpOnGestureCollider(ref tapDescription);
	}

	/// <summary>
	/// The hit test is repeated each frame against the selected collider, but the guards in Pressed
	/// and FocusLost make events edge-triggered: leaving the collider sends FOCUS_LOST once, and
	/// coming back sends PRESSED once.
	/// </summary>
	public void Update()
	{
		UpdateSlide();
		if (_selectedObject.collider == null)
		{
			Canceled();
			return;
		}
		Drag(_selectedObject, _v3TapPosition);
		UpdateSlideDistance();
		if (_bSlideDistanceToCancelClickExceeded)
		{
			Canceled();
		}
		else if (IsSlideDistanceToCancelClickExceeded())
		{
			Canceled();
		}
		else
		{
			Vector3 tapPosition = Singleton.InputHandler.TapGesture.GetTapPosition(_selectedObject.tapId);
			// The search starts past any active slide area, so the area does not hide the collider
			// behind it.
			if (GetOverlapPointCollider(tapPosition, _selectedObject.camera, GetStartRayDepth()) == _selectedObject.collider)
			{
				Pressed();
			}
			else
			{
				FocusLost();
			}
		}
	}

	private void UpdateSlideDistance()
	{
		// Slide distance counts only for widgets flagged cancelOnSlide; other selections can be
		// moved freely without being canceled.
		if (_selectedObject.gameObject.GetComponent<GUIWidgetInput>() != null && _selectedObject.gameObject.GetComponent<GUIWidgetInput>().cancelOnSlide)
		{
			Vector2 previousScreenPosition = _selectedObject.v3CurrentPositionScreen;
			_selectedObject.v3CurrentPositionScreen = Singleton.InputHandler.TapGesture.GetTapPosition(_selectedObject.tapId).ToVector2();
			_fCumulativeSlideDist += Mathf.Abs(_selectedObject.v3CurrentPositionScreen.x - previousScreenPosition.x) / (float)Screen.width + Mathf.Abs(_selectedObject.v3CurrentPositionScreen.y - previousScreenPosition.y) / (float)Screen.height;
			if (_fCumulativeSlideDist > SLIDE_DIST_TO_CANCEL_CLICK)
			{
				_bSlideDistanceToCancelClickExceeded = true;
			}
		}
	}

	private void Selected(Collider2D collider, BaseCamera camera, int tapId, int tapCount)
	{
		// A new press is taken only when idle; while PRESSED or FOCUS_LOST, further tap downs are
		// ignored.
		if (_selectedObject.state.Equals(SelectedDesc.State.RELEASED) || _selectedObject.state.Equals(SelectedDesc.State.CANCELED))
		{
			if (collider.gameObject != _selectedObject.gameObject)
			{
				Released();
			}
			_selectedObject.gameObject = collider.gameObject;
			_selectedObject.collider = collider;
			_selectedObject.camera = camera;
			_selectedObject.tapId = tapId;
			_selectedObject.tapCount = tapCount;
			// Uses the position stored by OnTapGesture just before this call.
			_selectedObject.v3TapPositionWorld = (Vector3)camera.ScreenToWorldPosition(_v3TapPosition.ToVector2());
			_selectedObject.v3TapPositionScreen = _v3TapPosition;
			_selectedObject.v3CurrentPositionScreen = _selectedObject.v3TapPositionScreen;
			_bSlideDistanceToCancelClickExceeded = false;
			_fCumulativeSlideDist = 0f;
			// PRESSED is sent before the drag starts, so selection listeners run before the START
			// drag event.
			Pressed();
			StartDrag(_selectedObject, _v3TapPosition);
		}
	}

	private void Pressed()
	{
		if (_selectedObject.state.Equals(SelectedDesc.State.RELEASED) || _selectedObject.state.Equals(SelectedDesc.State.FOCUS_LOST))
		{
			CallObjectSelectedEvent(SelectedDesc.State.PRESSED);
		}
	}

	private void Released()
	{
		if (_selectedObject.state.Equals(SelectedDesc.State.PRESSED))
		{
			CallObjectSelectedEvent(SelectedDesc.State.RELEASED);
			_selectedObject.Clear();
		}
	}

	private void FocusLost()
	{
		if (_selectedObject.state.Equals(SelectedDesc.State.PRESSED))
		{
			CallObjectSelectedEvent(SelectedDesc.State.FOCUS_LOST);
		}
	}

	/// <summary>
	/// Clearing comes last because StopDrag still needs the selection's camera and game object.
	/// </summary>
	private void Canceled()
	{
		if (_selectedObject.state.Equals(SelectedDesc.State.PRESSED) || _selectedObject.state.Equals(SelectedDesc.State.FOCUS_LOST))
		{
			CallObjectSelectedEvent(SelectedDesc.State.CANCELED);
			// The state goes straight back to RELEASED after the event, so a CANCELED state never
			// lasts and the next press can be accepted.
			_selectedObject.state = SelectedDesc.State.RELEASED;
			StopDrag(_selectedObject, _v3TapPosition);
			_selectedObject.Clear();
		}
	}

	private void CallObjectSelectedEvent(SelectedDesc.State state)
	{
		// The state is set before listeners run so they read the new state.
		_selectedObject.state = state;
		if (this.OnObjectSelected != null)
		{
			this.OnObjectSelected(_selectedObject);
		}
	}

	/// <summary>
	/// Depth used for re-hit tests of the selection: the selection camera's z, or just past the
	/// slide area when one is active.
	/// </summary>
	private float GetStartRayDepth()
	{
		float rayStartDepth = _selectedObject.camera.transform.position.z;
		if (GetActiveSlideArea() != null)
		{
			rayStartDepth = GetRayStartDepthUnderSlideArea();
		}
		return rayStartDepth;
	}

	/// <summary>
	/// An active slide area is returned in place of the selected object.
	/// </summary>
	public GameObject GetSelectetObject()
	{
		if (GetActiveSlideArea() != null)
		{
			return GetActiveSlideArea();
		}
		if (_selectedObject.gameObject != null)
		{
			return _selectedObject.gameObject;
		}
		return null;
	}
}
