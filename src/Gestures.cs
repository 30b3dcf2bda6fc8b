/*
 * Turns Unity touch and mouse input into tap, slide, swipe and zoom events, each raised through a
 * C# event that passes a descriptor struct by ref. Tap is polled every frame and tracks up to ten
 * fingers by finger id, with the mouse using slot 0 when there are no touches. Slide follows one
 * finger at a time through Tap's continuous event, and Swipe sorts short, fast slides by
 * direction. Zoom counts fingers from Tap's discrete event and is polled for two-finger pinches
 * and the mouse wheel. Each recognizer has its own Enable flag and starts with an empty delegate,
 * so raising an event needs no null check.
 */
using UnityEngine;


#region Gestures
public class Gestures
{
	
	#region Slide
	public class Slide
	{
		public enum SlidePhase
		{
			SLIDE_BEGAN,
			SLIDE_MOVED,
			SLIDE_ENDED
		}
		
		public struct GestureSlideDesc
		{
			public SlidePhase slidePhase;
			public Vector3 screenPosition;
			public Vector3 screenPositionDelta;
			public int fingersCount;
			public GameObject selectedObject;
		}
		
		public delegate void GestureSlideHandler(ref GestureSlideDesc gestureSlideDesc);
		
		/// <summary>
		/// Kept between events: screenPosition holds the previous position that the next delta is
		/// measured from, and slidePhase decides whether a TAP_DOWN may start a slide.
		/// </summary>
		private GestureSlideDesc _gestureSlideDesc;
		
		/// <summary>
		/// Finger id the current slide is locked to, or -1 when no slide is active.
		/// </summary>
		private int _tapID;
		
		public Slide(Tap tapGesture)
		{
			OnGestureSlide += delegate{};
			_tapID=-1;
			Enable = true;
			// Starting in SLIDE_ENDED lets the first TAP_DOWN begin a slide and keeps DisableInput
			// from sending an end event before any slide has happened.
			_gestureSlideDesc.slidePhase = SlidePhase.SLIDE_ENDED;
			_gestureSlideDesc.fingersCount = 0;
			_gestureSlideDesc.screenPosition = Vector3.zero;
			_gestureSlideDesc.screenPositionDelta = Vector3.zero;
		}
		public event GestureSlideHandler OnGestureSlide;
		
		public bool Enable{ get; private set; }
		
		public void EnableInput()
		{
			Enable = true;
		}
		
		/// <summary>
		/// When a slide is under way, sends a closing SLIDE_ENDED with a null selected object so
		/// that listeners such as Swipe are not left in the middle of a gesture.
		/// </summary>
		public void DisableInput()
		{
			Enable = false;
			
			//Cancel gesture if application goes to back!!!
			if(_gestureSlideDesc.slidePhase != SlidePhase.SLIDE_ENDED) 
			{
				CallSlideGesture(SlidePhase.SLIDE_ENDED, _gestureSlideDesc.fingersCount, null);
			}
		}
		
		public void UnregisterAllEventHandlers()
		{
			// Replacing the delegate with an empty one drops every subscriber, Swipe included, and
			// the event can still be raised safely.
			OnGestureSlide = delegate{};
		}

		public void RegisterAllEventHandlers(Tap tapGesture)
		{
			// The continuous event carries TAP_DOWN, TAP_STILL and TAP_UP, which covers every
			// state a slide needs.
			tapGesture.OnContinuousTapGesture += OnTapGesture;
		}
		
		private void OnTapGesture(ref Tap.TapDescription tapDescription)
		{
			if(!Enable) return;
			// Once a slide has locked a finger id, events from any other finger are dropped until
			// that finger lifts; with no lock, any finger gets through.
			if(_tapID != -1 && _tapID != tapDescription.tapId) return;
			
			if(tapDescription.tapState == Tap.TapState.TAP_DOWN)
			{
				// A TAP_DOWN starts a slide only when none is active, so a second finger going
				// down does not restart it.
				if(_gestureSlideDesc.slidePhase == SlidePhase.SLIDE_ENDED)
				{
					_tapID = tapDescription.tapId;
					CallSlideGesture(SlidePhase.SLIDE_BEGAN, tapDescription.tapCount, 
				                 Singleton.InputHandler.CameraSelector.GetSelectetObject());
				}
			}
			else if(tapDescription.tapState == Tap.TapState.TAP_STILL)
			{
				if(_gestureSlideDesc.slidePhase == SlidePhase.SLIDE_ENDED) return;

				CallSlideGesture(SlidePhase.SLIDE_MOVED, tapDescription.tapCount, 
									Singleton.InputHandler.CameraSelector.GetSelectetObject());
			}
			else if(tapDescription.tapState == Tap.TapState.TAP_UP)
			{
				if(_gestureSlideDesc.slidePhase == SlidePhase.SLIDE_ENDED) return;

				CallSlideGesture(SlidePhase.SLIDE_ENDED, tapDescription.tapCount, 
				                 Singleton.InputHandler.CameraSelector.GetSelectetObject());
			
				// Clearing the lock after SLIDE_ENDED has been raised lets the next TAP_DOWN from
				// any finger begin a new slide.
				_tapID = -1;
			}
		}

		private void CallSlideGesture(SlidePhase slidePhase, int tapCount, GameObject selectedObject)
		{
			_gestureSlideDesc.slidePhase = slidePhase;
			_gestureSlideDesc.fingersCount = tapCount;
			
			// The delta must be computed before screenPosition is overwritten, because it
			// subtracts the stored previous position; for example, previous (100,200) and current
			// (130,180) give a delta of (30,-20).
			_gestureSlideDesc.screenPositionDelta = GetTouchScreenPositionDelta(slidePhase);
			_gestureSlideDesc.screenPosition = GetTouchScreenPosition();
			_gestureSlideDesc.selectedObject = selectedObject;
			OnGestureSlide(ref _gestureSlideDesc);
		}
		
		/// <summary>
		/// The position comes from the first entry of Input.touches, or from the mouse when there
		/// are no touches.
		/// </summary>
		private Vector3 GetTouchScreenPosition()
		{
			if( Input.touches.Length == 0)
			{
				return Input.mousePosition;
			}
			return Input.GetTouch(0).position;
		}

		private Vector3 GetTouchScreenPositionDelta(SlidePhase slidePhase)
		{
			// Only SLIDE_MOVED carries movement; began and ended events report a zero delta, so
			// Swipe adds nothing for them.
			if(slidePhase != SlidePhase.SLIDE_MOVED) return Vector3.zero;
			
			if( Input.touches.Length == 0)
			{
				return Input.mousePosition - _gestureSlideDesc.screenPosition;
			}
			
			Touch touch = Input.GetTouch(0);
			return new Vector3(touch.position.x, touch.position.y) - _gestureSlideDesc.screenPosition;
		}
	}
	#endregion
	
	#region Swipe
	public class Swipe
	{
		public enum SwipeDirection
		{
			SWIPE_LEFT,
			SWIPE_RIGHT, 
			SWIPE_UP,
			SWIPE_DOWN
		}
		
		public struct GestureSwipeDesc
		{
			public SwipeDirection swipeDirection;
		}
		
		public delegate void GestureSwipeHandler(ref GestureSwipeDesc gestureSwipeDesc);
		
		private GestureSwipeDesc _gestureSwipeDesc;
		
		/// <summary>
		/// Sum of the slide deltas since SLIDE_BEGAN; DetectSwipeGesture classifies this net
		/// displacement.
		/// </summary>
		private Vector3 _moveDeltaAccumulated;
		
		/// <summary>
		/// Seconds of real time summed over the SLIDE_MOVED events since the slide began.
		/// </summary>
		private float _gestureTime;
		
		/// <summary>
		/// A slide that lasts this long or longer is not treated as a swipe.
		/// </summary>
		private const float MAX_GESTURE_TIME = 0.5f; 
		
		/// <summary>
		/// This is a squared length, so the net movement must be at least 100 screen units;
		/// comparing squares avoids a square root.
		/// </summary>
		private const float MIN_SQUARE_DISTANCE = 10000f;
		
		public Swipe(Slide slideGesture)
		{
			OnGestureSwipe += delegate{};
			_moveDeltaAccumulated = Vector3.zero;
			Enable = true;
		}
		public event GestureSwipeHandler OnGestureSwipe;
		public bool Enable{ get; private set; }
		
		public void EnableInput()
		{
			Enable = true;
		}
		
		public void DisableInput()
		{
			Enable = false;
		}
		
		private void OnGestureSlide(ref Slide.GestureSlideDesc gestureSlideDesc)
		{
			if(!Enable) return;
			if(gestureSlideDesc.slidePhase == Slide.SlidePhase.SLIDE_BEGAN)
			{
				_moveDeltaAccumulated = Vector3.zero;
				_gestureTime = 0f;
			}
			else if(gestureSlideDesc.slidePhase == Slide.SlidePhase.SLIDE_MOVED)
			{
				_moveDeltaAccumulated += gestureSlideDesc.screenPositionDelta;
				// Time grows only on moved events, but Tap sends one every frame a finger or the
				// mouse button is held, stationary frames included, so holding still also uses up
				// the time limit.
				_gestureTime += Singleton.TimeMachine.deltaTimeReal;
			}
			else if(gestureSlideDesc.slidePhase == Slide.SlidePhase.SLIDE_ENDED)
			{
				if(_gestureTime < MAX_GESTURE_TIME)
				{
					DetectSwipeGesture(ref _moveDeltaAccumulated);
				}
			}
		}
		
		public void UnregisterAllEventHandlers()
		{
			OnGestureSwipe = delegate{};
		}
		public void RegisterAllEventHandlers(Slide slideGesture)
		{
			slideGesture.OnGestureSlide += OnGestureSlide;
		}
		
		/// <summary>
		/// A direction is chosen only when one axis clearly dominates: horizontal when |y| is under
		/// half of |x|, vertical when |y| is over twice |x|. Diagonal movement in between raises no
		/// event. For example, (150,60) has a squared length of 26100, and 60 &lt; 75 gives
		/// SWIPE_RIGHT; (80,90) passes the distance check but fits neither test.
		/// </summary>
		private void DetectSwipeGesture(ref Vector3 moveDeltaAccumulated)
		{
			if(moveDeltaAccumulated.sqrMagnitude < MIN_SQUARE_DISTANCE) return;
		
			float deltaXVal = moveDeltaAccumulated.x;
			float deltaYVal = moveDeltaAccumulated.y; 
			
			float absYDeltaVal = Mathf.Abs(deltaYVal);
			float absXDeltaVal = Mathf.Abs(deltaXVal);
			
			//Detect horizontal swipe
			if(absYDeltaVal < absXDeltaVal * 0.5f) 
			{
				if(deltaXVal > 0) CallSwipeGesture(SwipeDirection.SWIPE_RIGHT);
				else CallSwipeGesture(SwipeDirection.SWIPE_LEFT);
				return;
			}
			
			//Detect vertical swipe
			if(absYDeltaVal > absXDeltaVal * 2) 
			{
				// Unity screen y grows upward, so a positive y means SWIPE_UP.
				if(deltaYVal > 0) CallSwipeGesture(SwipeDirection.SWIPE_UP);
				else CallSwipeGesture(SwipeDirection.SWIPE_DOWN);
				return;
			}
		}
		
		private void CallSwipeGesture(SwipeDirection swipeDirection)
		{
			_gestureSwipeDesc.swipeDirection = swipeDirection;
			OnGestureSwipe(ref _gestureSwipeDesc);
		}
	}
	#endregion
	
	
	#region Tap
	public class Tap
	{
		public enum TapState
		{
			TAP_DOWN,
			TAP_STILL,
			TAP_UP
		}
		
		/// <summary>
		/// Size of both per-finger arrays; Update skips finger ids at or above this value.
		/// </summary>
		private const int MAX_TAP_COUNT = 10;
		
		public struct TapDescription
		{
			public TapState tapState;
			public Vector3 tapPosition;
			public int tapId;
			public int tapCount;
		}
		
		public delegate void TapGestureHandler(ref TapDescription tapDescription);
		
		/// <summary>
		/// Indexed by finger id, with the mouse using 0; a tapState of TAP_UP marks a free slot and
		/// decides which events that finger may raise next.
		/// </summary>
		private TapDescription[] _TapDescriptionArray;
		
		/// <summary>
		/// Maps a finger id to that finger's index in Input.touches as of the last frame it was
		/// seen, for use by GetTapPosition.
		/// </summary>
		private int[] _fingerIdToArrayIndex;

		/// <summary>
		/// OnTapGesture receives only TAP_DOWN and TAP_UP; OnContinuousTapGesture also receives
		/// TAP_STILL on every held frame.
		/// </summary>
		public event TapGestureHandler OnTapGesture;
		public event TapGestureHandler OnContinuousTapGesture;
		
		public bool Enable{ get; 	private set; }
				
		public Tap()
		{
			OnTapGesture += delegate{};
			OnContinuousTapGesture += delegate{};
			
			_TapDescriptionArray = new TapDescription[MAX_TAP_COUNT];
			_fingerIdToArrayIndex = new int[MAX_TAP_COUNT];
			
			Enable = true;
			
			for(int tapIndex=0; tapIndex<MAX_TAP_COUNT; tapIndex++)
			{
				_TapDescriptionArray[tapIndex].tapPosition = Vector3.zero;
				_TapDescriptionArray[tapIndex].tapState = TapState.TAP_UP;
			}
		}
		
		public void UnregisterAllEventHandlers()
		{
			OnTapGesture = delegate{};
			OnContinuousTapGesture = delegate{};
		}
		
		public void EnableInput()
		{
			Enable = true;
		}
		
		/// <summary>
		/// Raises TAP_UP for every current touch and for a held mouse button so subscribers can end
		/// their gestures; since Update returns early once Enable is false, these are the last tap
		/// events until EnableInput is called.
		/// </summary>
		public void DisableInput()
		{
			Enable = false;
			
			int touchArrayValue = 0;
			int numTouches = Input.touches.Length;
			foreach(Touch touch in Input.touches)
			{
				Vector3 tapPosition = touch.position;
				
				int fingerId = touch.fingerId;
				if(fingerId<MAX_TAP_COUNT)
				{
					_fingerIdToArrayIndex[fingerId] = touchArrayValue;
				}
				
				// Finger ids of ten or more still reach CallTapEvents, which drops them.
				CallTapEvents(TapState.TAP_UP,ref tapPosition, fingerId, numTouches);
				
				touchArrayValue++;
			}

			if(Input.touchCount==0 && Input.GetMouseButton(0))
			{	
				Vector3 mousePosition = Input.mousePosition;
				CallTapEvents(TapState.TAP_UP,ref mousePosition, 0, 1);
			}
		}

		public void Update()
		{					
			if(!Enable) return;
			
			int touchArrayValue = 0;
			int numTouches = Input.touches.Length;
			foreach(Touch touch in Input.touches)
			{
				Vector3 tapPosition = touch.position;
				
				int fingerId = touch.fingerId;
				
				if(fingerId>=MAX_TAP_COUNT)
				{
					continue;
				}
				
				// Recorded before the phase switch so that GetTapPosition sees this frame's index.
				_fingerIdToArrayIndex[fingerId] = touchArrayValue;
			
				switch(touch.phase)
				{
					case TouchPhase.Began:
						// A TAP_DOWN can only come from a free slot, and STILL or UP only from a
						// held slot, so each finger raises DOWN, then STILL events, then UP, even
						// if Unity reports a phase twice.
						if(_TapDescriptionArray[fingerId].tapState == TapState.TAP_UP)
						{
							CallTapEvents(TapState.TAP_DOWN, ref tapPosition, fingerId, numTouches);
						}
						break;

					case TouchPhase.Moved:
						if(_TapDescriptionArray[fingerId].tapState != TapState.TAP_UP)
						{
							CallContinuousTapEvent(TapState.TAP_STILL, ref tapPosition, fingerId, numTouches);
						}
						break;

					case TouchPhase.Stationary:
						if(_TapDescriptionArray[fingerId].tapState != TapState.TAP_UP)
						{
							CallContinuousTapEvent(TapState.TAP_STILL, ref tapPosition, fingerId, numTouches);
						}
						break;

					case TouchPhase.Ended:
						if(_TapDescriptionArray[fingerId].tapState != TapState.TAP_UP)
						{
							CallTapEvents(TapState.TAP_UP, ref tapPosition, fingerId, numTouches);
						}
						break;

					case TouchPhase.Canceled:
						if(_TapDescriptionArray[fingerId].tapState != TapState.TAP_UP)
						{
							CallTapEvents(TapState.TAP_UP, ref tapPosition, fingerId, numTouches);
						}
						break;
					default:
					break;
				}
				touchArrayValue++;
			}
			
			
			// The mouse is handled as finger 0 with a count of one, and only on frames with no
			// touches.
			if(Input.touchCount==0)
			{	
				Vector3 mousePosition = Input.mousePosition;

				if(Input.GetMouseButtonDown(0) && _TapDescriptionArray[0].tapState == TapState.TAP_UP)
				{
					CallTapEvents(TapState.TAP_DOWN,ref mousePosition, 0, 1);
				}
				// Frames after the press frame that still have the button held raise TAP_STILL.
				if(Input.GetMouseButton(0) && Input.GetMouseButtonDown(0) == false)
				{
					CallContinuousTapEvent(TapState.TAP_STILL, ref mousePosition, 0, 1);
				}
				if(Input.GetMouseButtonUp(0) && _TapDescriptionArray[0].tapState != TapState.TAP_UP)
				{
					CallTapEvents(TapState.TAP_UP,ref mousePosition, 0, 1);
				}
			}
		}
		
		private void CallTapEvents(TapState tapState, ref Vector3 tapPosition, int tapId, int tapCount)
		{
			if(tapId>=_TapDescriptionArray.Length)
			{
				return;
			}
			
			_TapDescriptionArray[tapId].tapState = tapState;
			_TapDescriptionArray[tapId].tapPosition = tapPosition;
			_TapDescriptionArray[tapId].tapId = tapId;
			_TapDescriptionArray[tapId].tapCount = tapCount;
			
			// Both events receive the same slot by ref, and OnTapGesture subscribers run before
			// the continuous ones.
			OnTapGesture(ref _TapDescriptionArray[tapId]);
			OnContinuousTapGesture(ref _TapDescriptionArray[tapId]);
		}
		
		private void CallContinuousTapEvent(TapState tapState, ref Vector3 tapPosition, int tapId, int tapCount)
		{
			_TapDescriptionArray[tapId].tapState = tapState;
			_TapDescriptionArray[tapId].tapPosition = tapPosition;
			_TapDescriptionArray[tapId].tapId = tapId;
			_TapDescriptionArray[tapId].tapCount = tapCount;
			
			OnContinuousTapGesture(ref _TapDescriptionArray[tapId]);
		}
		
		/// <summary>
		/// tapID is a finger id; the stored index may come from an earlier frame. For example,
		/// finger 3 stored at index 1 returns touches[1] while two touches remain, but after one
		/// finger lifts, index 1 is no longer below touchCount and the mouse position is returned.
		/// </summary>
		public Vector3 GetTapPosition(int tapID)
		{
			int arrayValue = _fingerIdToArrayIndex[tapID];

			if(arrayValue<Input.touchCount && arrayValue < MAX_TAP_COUNT)
			{
				return Input.touches[arrayValue].position;
			}
			return Input.mousePosition;
		}
	}
	#endregion


	#region Zoom
	public class Zoom
	{
		public enum ZoomPhase
		{
			ZOOM_BEGAN,
			ZOOM_MOVED,
			ZOOM_ENDED
		}
		
		public struct GestureZoomDesc
		{
			public ZoomPhase phase;
			
			public float prevTouchDeltaMag;
			public float touchDeltaMag;
			public float deltaMagnitudeDiff;
			
			public Vector2 touchZeroDeltaPos;
			public Vector2 touchOneDeltaPos;
			public Touch touchZero;
			public Touch touchOne;
		}
		
		public delegate void GestureZoomHandler(ref GestureZoomDesc gestureZoomDesc);
		
		/// <summary>
		/// Number of fingers down, counted from TAP_DOWN and TAP_UP and clamped at zero.
		/// </summary>
		private int _activeFingers;
		
		/// <summary>
		/// The phase starts at the default ZOOM_BEGAN, so the first frame with no touches and no
		/// wheel movement sends one ZOOM_ENDED.
		/// </summary>
		private GestureZoomDesc _gestureZoomDesc;
		
		/// <summary>
		/// Each wheel step multiplies or divides the scale by 1 plus this value.
		/// </summary>
		private float MOUSE_ZOOM_SPEED;
		/// <summary>
		/// A value of zero means there is no previous frame; the first pinch frame seeds these with
		/// the current positions.
		/// </summary>
		private Vector2 previousTouchOnePos;
		private Vector2 previousTouchZeroPos;
		
		public Zoom(Tap tapGesture)
		{
			OnGestureZoom += delegate{};
			MOUSE_ZOOM_SPEED = 0.05f;
			previousTouchOnePos = Vector2.zero;
			previousTouchZeroPos = Vector2.zero;
			Enable = true;
		}

		public event GestureZoomHandler OnGestureZoom;
		
		public bool Enable{ get; private set; }
		
		public void EnableInput()
		{
			Enable = true;
		}
		
		public void DisableInput()
		{
			Enable = false;
			
			//Cancel gesture if application goes to back!!!
			if(_gestureZoomDesc.phase != ZoomPhase.ZOOM_ENDED) 
			{
				_gestureZoomDesc.phase = ZoomPhase.ZOOM_ENDED;
				OnGestureZoom(ref _gestureZoomDesc);
			}
		}
		
		public void UnregisterAllEventHandlers()
		{
			OnGestureZoom = delegate{};
		}
		public void RegisterAllEventHandlers(Tap tapGesture)
		{
			tapGesture.OnTapGesture += OnTapGesture;
		}
		
		/// <summary>
		/// Not gated by Enable, so the count keeps up with the fingers even while zoom is disabled.
		/// </summary>
		private void OnTapGesture(ref Tap.TapDescription tapDescription)
		{
			if(tapDescription.tapState == Tap.TapState.TAP_DOWN)
			{
				_activeFingers ++;
			}
			else if(tapDescription.tapState == Tap.TapState.TAP_UP) 
			{
				_activeFingers --;
				if(_activeFingers < 0) _activeFingers = 0;
			}
		}
		
		public void Update()
		{
			if(!Enable) return;
			
			CallZoomGesture();
			CallMouseZoomGesture();
		}
		
		private void CallZoomGesture()
		{
			// Needs both the counted fingers and exactly two live touches.
			if(_activeFingers == 2 && Input.touches.Length==2)
			{				
				//Get reference of previous position 
				Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
				
				//THIS IS PATCH FOR RETINA IPHONE WHICH HAS 2 TOUCH_PHASE_BEGIN AND DELTA MAGNITUDE ALOT GREATER THAN EXPECTED!
				if(previousTouchOnePos == Vector2.zero) 
					previousTouchOnePos = touchOne.position;

				if(previousTouchZeroPos == Vector2.zero) 	
					previousTouchZeroPos = touchZero.position;
					
                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (previousTouchZeroPos - previousTouchOnePos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
				
				// The phase follows the first touch only.
				_gestureZoomDesc.phase = GetZoomPhase(touchZero.phase);
				
				_gestureZoomDesc.touchDeltaMag = touchDeltaMag;
				_gestureZoomDesc.prevTouchDeltaMag = prevTouchDeltaMag;
				_gestureZoomDesc.deltaMagnitudeDiff = deltaMagnitudeDiff;		
				_gestureZoomDesc.touchOne = touchOne;
				_gestureZoomDesc.touchZero = touchZero;
				// On the seeded first frame, both position deltas and the distance difference are
				// zero.
				_gestureZoomDesc.touchZeroDeltaPos = touchZero.position - previousTouchZeroPos;
				_gestureZoomDesc.touchOneDeltaPos = touchOne.position - previousTouchOnePos;
				
				OnGestureZoom(ref _gestureZoomDesc);
				
                //Store values so it can be used on next frame
                previousTouchZeroPos = touchZero.position;
                previousTouchOnePos = touchOne.position;
			}
			else 
			{				
				// Resetting here makes the next two-finger frame seed the positions again instead
				// of jumping from stale ones.
				previousTouchZeroPos = Vector2.zero;
				previousTouchOnePos = Vector2.zero;
				
				// Sends ZOOM_ENDED once while other touches remain; with no touches,
				// CallMouseZoomGesture handles the ending.
				if(_gestureZoomDesc.phase != ZoomPhase.ZOOM_ENDED && Input.touches.Length != 0)
				{
					_gestureZoomDesc.phase = ZoomPhase.ZOOM_ENDED;
					OnGestureZoom(ref _gestureZoomDesc);
				}
			}
		}
		
		private ZoomPhase GetZoomPhase(TouchPhase touchPhase)
		{
			switch(touchPhase)
			{
				case TouchPhase.Began:
					return ZoomPhase.ZOOM_BEGAN;
				
				case TouchPhase.Stationary:
				case TouchPhase.Moved:
					return ZoomPhase.ZOOM_MOVED;
				
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					return ZoomPhase.ZOOM_ENDED;
			}
			
			return ZoomPhase.ZOOM_ENDED;
		}
		 
		private void CallMouseZoomGesture()
		{
			if(Input.touches.Length != 0) return;
			
			float mouseWheelAxis = Input.GetAxis("Mouse ScrollWheel");
			if(mouseWheelAxis != 0)
			{
				// Steps are |axis×10| truncated. An axis of 0.2 gives 2 steps and a scale of
				// 1.05²=1.1025, so touchDeltaMag is 11.025 and the difference is -1.025, the same
				// sign as spreading fingers. An axis below 0.1 gives zero steps and a MOVED event
				// with a difference of 0.
				int wheelSteps = (int)Mathf.Abs(mouseWheelAxis*10);
				float scale = 1;
				if(mouseWheelAxis > 0)
				{
					for(int i=0; i<wheelSteps; i++) scale *= 1 + MOUSE_ZOOM_SPEED;
				}
				else
				{
					for(int i=0; i<wheelSteps; i++) scale *= 1/(1 + MOUSE_ZOOM_SPEED);
				}
				
				_gestureZoomDesc.phase = ZoomPhase.ZOOM_MOVED;
				// A fixed baseline of 10 expresses the wheel scale as a distance ratio; the touch
				// fields keep their values from the last pinch.
				_gestureZoomDesc.prevTouchDeltaMag = 10;
				_gestureZoomDesc.touchDeltaMag = 10*scale;
				_gestureZoomDesc.deltaMagnitudeDiff = _gestureZoomDesc.prevTouchDeltaMag - _gestureZoomDesc.touchDeltaMag;
				
				OnGestureZoom(ref _gestureZoomDesc);
			}
			else if(_gestureZoomDesc.phase != ZoomPhase.ZOOM_ENDED)
			{
				_gestureZoomDesc.phase = ZoomPhase.ZOOM_ENDED;
				OnGestureZoom(ref _gestureZoomDesc);
			}	
		}
	}
	#endregion
}
#endregion
