/*
 * Drives the game camera from touch gestures. A one-finger slide pans it, a two-finger gesture
 * zooms and pans around the fingers' midpoint, and a released slide keeps gliding with decaying
 * inertia. Initialize stores the cameras, resets the game camera to the zoom and bounds fields and
 * subscribes to the shared input handler's zoom and slide events, which OnDestroy removes again.
 * The slide handler and Update share _v3SlideSpeed and _inertiaSlide: a move records the speed,
 * the end turns inertia on, and Update spends that speed. BlockCameraInput gates both handlers
 * through _isCameraOverrided.
 */
using UnityEngine;
using static Gestures.Zoom;
using static Gestures.Slide;

public class BaseCameraOperator : MonoBehaviour
{
	//-------------------------------------------------------
	//					PUBLIC FIELDS
	//-------------------------------------------------------
	public BaseCamera				GameCamera;
	public BaseCamera				GUICamera;
	/// <summary>
	/// Read only by Initialize, which passes them with the bounds to ResetCameraState, so changes
	/// after Initialize are not applied by this class.
	/// </summary>
	public float					zoomMin, zoomMax;
	
	public Vector2					cameraBoundsMinXY = Vector2.zero;
	public Vector2					cameraBoundsMaxXY = Vector2.zero;

	/// <summary>
	/// Share of the slide speed removed per second of real time; at 5 and a delta of 0.02 s, Update
	/// cuts the speed by 10% each call.
	/// </summary>
	protected float					speedDamping = 5f;
	/// <summary>
	/// World units per second, from the last one-finger slide move.
	/// </summary>
	protected Vector3				_v3SlideSpeed;


	/// <summary>
	/// While set, both gesture handlers ignore input; _cameraStop marks that the next slide end
	/// should only clear the flags.
	/// </summary>
	protected bool					_isCameraOverrided;
	protected bool 					_cameraStop;
	protected bool					_inertiaSlide;

	public float orthoZoomSpeed = 0.5f;

	protected virtual void Start()
	{
	}
	
	protected virtual void OnDestroy()
	{
        if (Singleton.IsValid)
        {
            Singleton.InputHandler.ZoomGesture.OnGestureZoom -= OnGestureZoom;
            Singleton.InputHandler.SlideGesture.OnGestureSlide -= OnGestureSlide;
        }
	}
	
	public virtual void Initialize( BaseCamera gameCamera, BaseCamera guiCamera )
	{
		GameCamera = gameCamera;
		GUICamera = guiCamera;

		GameCamera.ResetCameraState( zoomMin, zoomMax, cameraBoundsMinXY, cameraBoundsMaxXY);

		// The handlers use GameCamera, so Initialize must run before any gesture arrives.
		Singleton.InputHandler.ZoomGesture.OnGestureZoom += OnGestureZoom;
		Singleton.InputHandler.SlideGesture.OnGestureSlide += OnGestureSlide;
	}
	
	
	//-------------------------------------------------------
	public virtual void Update()
	{
		if(_inertiaSlide)
		{
			// The clamp keeps the removed share at most 100%, so a long frame stops the glide
			// rather than reversing it.
			_v3SlideSpeed -= _v3SlideSpeed * Mathf.Clamp01(speedDamping * Singleton.TimeMachine.deltaTimeReal);

			GameCamera.Move((Vector2)(_v3SlideSpeed * Singleton.TimeMachine.deltaTimeReal), BaseCamera.ECameraCurve.CURVE_LINEAR, 0f);
			// A squared magnitude under 1 means a speed under 1 world unit per second, where the
			// glide ends.
			if(_v3SlideSpeed.sqrMagnitude < 1)
				_inertiaSlide = false;
		}

	}
	
	public virtual void BlockCameraInput(bool value)
	{
		// Unblocking sets _cameraStop so the slide that was in progress ends without starting an
		// inertia glide.
		if(!value)
		{
			_cameraStop = true;
			_isCameraOverrided = value;
		}
		else
			_isCameraOverrided = value;


	}

	//------------------------------------------------------------------------------
	//									Gestures
	//------------------------------------------------------------------------------
	protected virtual void OnGestureZoom( ref GestureZoomDesc gestureZoomDesc )
	{
		if(!_isCameraOverrided)
		{
			switch (gestureZoomDesc.phase)
			{
			case ZoomPhase.ZOOM_BEGAN:
			{
				_inertiaSlide = false;
				break;
			}
			case ZoomPhase.ZOOM_MOVED:
			{
				// Zoom with 2 fingers
				float prevDistance = gestureZoomDesc.prevTouchDeltaMag;
				float currDistance =gestureZoomDesc.touchDeltaMag;
				// Fingers spreading from 100 to 200 pixels give 0.5 and fingers pinching give a
				// value above 1; the camera's Zoom interprets the ratio.
				float zoom = prevDistance/currDistance;
				
				GameCamera.Zoom(zoom, BaseCamera.ECameraCurve.CURVE_LINEAR, 0f );
				
				
				// Camera slide
				Vector2 currTouchOne =gestureZoomDesc.touchZero.position;
				Vector2 currTouchTwo = gestureZoomDesc.touchOne.position;
				
				// The previous touch points are rebuilt by subtracting this frame's deltas from
				// the current positions.
				Vector2 prevTouchOne = gestureZoomDesc.touchZero.position - gestureZoomDesc.touchZeroDeltaPos;
				Vector2 prevTouchTwo = gestureZoomDesc.touchOne.position - gestureZoomDesc.touchOneDeltaPos;

				Vector2 vecCurr = currTouchOne + ( currTouchTwo - currTouchOne ) / 2.0f;
				Vector2 vecPrev = prevTouchOne + ( prevTouchTwo - prevTouchOne ) / 2.0f;
				
				Vector2 vecCurrWorld = GameCamera.ScreenToWorldPosition( vecCurr );
				Vector2 vecPrevWorld = GameCamera.ScreenToWorldPosition( vecPrev );
				
				// Previous minus current in world space moves the camera against the midpoint's
				// motion, so the content under the fingers follows them.
				Vector2 posLength = vecPrevWorld - vecCurrWorld;
				
				GameCamera.Move(posLength,BaseCamera.ECameraCurve.CURVE_ACCELERATE_SLOWDOWN,0f);
				break;
			}
			case ZoomPhase.ZOOM_ENDED:
			{
				break;
			}
			}
		}
	}
	//-------------------------------------------------------
	protected virtual void OnGestureSlide( ref GestureSlideDesc gestureSlideDesc )
	{
		// A slide that starts on a GUI widget with blockGestures or a gestureCollider set never
		// reaches the camera.
		if(gestureSlideDesc.selectedObject != null && gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>() != null)
		{
			if(gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>().blockGestures || gestureSlideDesc.selectedObject.GetComponent<GUIWidgetInput>().gestureCollider)
				return;
		}
		
		
		
		
		// Only one-finger slides pan here, because two-finger motion is handled by the zoom
		// gesture.
		if(gestureSlideDesc.fingersCount == 1  && !_isCameraOverrided)
		{
			switch (gestureSlideDesc.slidePhase)
			{
			case SlidePhase.SLIDE_BEGAN:
			{
				// A new touch cancels any scripted camera move and any glide, so the finger takes
				// over at once.
				GameCamera.StopMoveTo();
				_inertiaSlide = false;
				break;
			}
			case SlidePhase.SLIDE_MOVED:
			{
				Vector3 earlyFramePos = MathUtils.CameraUtils.ScreenToWorldLength(gestureSlideDesc.screenPosition,GameCamera);
				Vector3 curentFramePos = MathUtils.CameraUtils.ScreenToWorldLength(gestureSlideDesc.screenPosition + gestureSlideDesc.screenPositionDelta,GameCamera);

				Vector3 distance = earlyFramePos - curentFramePos;
					
				// Moving 0.2 world units in 0.02 s stores 10 units per second, which Update decays
				// after release.
				_v3SlideSpeed = distance / Singleton.TimeMachine.deltaTimeReal;
				
				GameCamera.Move((Vector2)distance,BaseCamera.ECameraCurve.CURVE_LINEAR,0f);
				break;
			}
			case SlidePhase.SLIDE_ENDED:
			{
				if(_cameraStop)
				{
					_isCameraOverrided = false;
					_cameraStop = false;
					return;
				}
				_inertiaSlide = true;
				break;
			}
			}
		}
	}
}
