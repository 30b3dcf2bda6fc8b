/*
 * Feeds synthetic touches and mouse wheel values through Input into the game loop one frame at a
 * time. It checks what the gesture recognisers, the castle camera operator, the pinch zoom helper
 * and a button widget make of them. Feed sets the touches for exactly one frame, and an empty Feed
 * is a frame with no fingers, which gestures need in order to finish. Each test unsubscribes its
 * handlers and clears the touches in finally so that the next test starts with no fingers down.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;

public class InputTests
{
	[Fact]
	public void TouchesAndWheelBecomeTapSlideSwipeAndZoomEvents()
	{
		GameRun.Start();
		InputHandler input = Singleton.InputHandler;
		List<string> events = new List<string>();
		// Every handler records its event as a short string, so the whole order of events is
		// checked with one Equal.
		Gestures.Tap.TapGestureHandler onTap = (ref Gestures.Tap.TapDescription d) => events.Add(d.tapState + " " + d.tapId);
		Gestures.Slide.GestureSlideHandler onSlide = (ref Gestures.Slide.GestureSlideDesc d) => events.Add(d.slidePhase + " " + d.screenPositionDelta.x);
		Gestures.Swipe.GestureSwipeHandler onSwipe = (ref Gestures.Swipe.GestureSwipeDesc d) => events.Add(d.swipeDirection.ToString());
		// Rounding to hundredths keeps small float differences out of the string comparison.
		Gestures.Zoom.GestureZoomHandler onZoom = (ref Gestures.Zoom.GestureZoomDesc d) => events.Add(d.phase + " " + Mathf.Round(d.deltaMagnitudeDiff * 100f) / 100f);
		input.TapGesture.OnTapGesture += onTap;
		input.SlideGesture.OnGestureSlide += onSlide;
		input.SwipeGesture.OnGestureSwipe += onSwipe;
		input.ZoomGesture.OnGestureZoom += onZoom;
		try
		{
			// Fingers another test may have left down are lifted first.
			Feed(Finger(0, 0, 0, TouchPhase.Canceled), Finger(1, 0, 0, TouchPhase.Canceled));
			// An empty frame lets the cancelled fingers finish their gestures before the event
			// list is cleared.
			Feed();
			events.Clear();
			Feed(Finger(0, 100, 100, TouchPhase.Began));
			Feed(Finger(0, 400, 120, TouchPhase.Moved));
			Feed(Finger(0, 400, 120, TouchPhase.Ended));
			Feed();
			// The finger moves 300 pixels right (100 to 400). That gives one moved slide of 300
			// and a right swipe after the tap is released, and the ended slide reports 0.
			Assert.Equal(new[] { "TAP_DOWN 0", "SLIDE_BEGAN 0", "SLIDE_MOVED 300", "TAP_UP 0", "SWIPE_RIGHT", "SLIDE_ENDED 0" }, events);

			// A short drag is no swipe.
			events.Clear();
			Feed(Finger(0, 100, 100, TouchPhase.Began));
			Feed(Finger(0, 150, 150, TouchPhase.Moved));
			Feed(Finger(0, 150, 150, TouchPhase.Ended));
			Feed();
			// A 50-pixel move on each axis is too short to count as a swipe.
			Assert.DoesNotContain(events, e => e.StartsWith("SWIPE"));

			events.Clear();
			// The fingers start 200 pixels apart and close to 100 apart, so the moved and ended
			// zoom events report a difference of 100.
			Feed(Finger(0, 540, 360, TouchPhase.Began), Finger(1, 740, 360, TouchPhase.Began));
			Feed(Finger(0, 590, 360, TouchPhase.Moved), Finger(1, 690, 360, TouchPhase.Moved));
			Feed(Finger(0, 590, 360, TouchPhase.Ended), Finger(1, 690, 360, TouchPhase.Ended));
			Feed();
			// Taps and slides also fire for these fingers, so only the zoom events are compared.
			Assert.Equal(new[] { "ZOOM_BEGAN 0", "ZOOM_MOVED 100", "ZOOM_ENDED 100" }, events.FindAll(e => e.StartsWith("ZOOM")));

			events.Clear();
			// The wheel value alone starts a zoom. The two frames give one moved and one ended
			// event carrying the same value.
			Input.SetAxis("Mouse ScrollWheel", 0.3f);
			Feed();
			Feed();
			Assert.Equal(new[] { "ZOOM_MOVED -1.58", "ZOOM_ENDED -1.58" }, events);
		}
		finally
		{
			input.TapGesture.OnTapGesture -= onTap;
			input.SlideGesture.OnGestureSlide -= onSlide;
			input.SwipeGesture.OnGestureSwipe -= onSwipe;
			input.ZoomGesture.OnGestureZoom -= onZoom;
			// SetTouches with no arguments clears the touches for the frames that follow.
			Input.SetTouches();
		}
	}

	[Fact]
	public void SlideAndPinchMoveTheCameraWithinItsBounds()
	{
		GameRun.Start();
		// The castle scene's game camera, with the curves its prefab gives it, and a camera operator.
		Assert.True(Scenes.Leave());
		BaseCamera baseCamera = Singleton.CameraManager.GameCamera;
		Camera camera = baseCamera.GetComponent<Camera>();
		// Linear curves make the camera's eased moves predictable within the frame counts used
		// below.
		baseCamera.linearCurve = baseCamera.accelerateCurve = baseCamera.slowdownCurve = baseCamera.acceleratedSlowdownCurve = baseCamera.shakeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// The object is created inactive so the operator's zoom limits and bounds are set before
		// it wakes up.
		GameObject operatorGO = Asleep("CameraOperator");
		MainMenuCameraOperator cameraOperator = operatorGO.AddComponent<MainMenuCameraOperator>();
		cameraOperator.zoomMin = 5f;
		cameraOperator.zoomMax = 20f;
		cameraOperator.cameraBoundsMinXY = new Vector2(-50f, -20f);
		cameraOperator.cameraBoundsMaxXY = new Vector2(50f, 20f);
		operatorGO.SetActive(true);
		try
		{
			GameRun.Frames(1);
			// What CameraManager does at the beginning of every scene.
			Singleton.CameraManager.RefreshCameraReferences();
			Assert.Same(baseCamera, Singleton.CameraManager.GameCamera);
			Singleton.CameraManager.MainMenuCameraOperator.Initialize(Singleton.CameraManager.GameCamera, Singleton.CameraManager.GUICamera);
			// The camera starts at zoomMin.
			Assert.Equal(5f, camera.orthographicSize);
			// The camera's half width is orthographicSize times this aspect. At size 5 that is
			// 8.889 units, so its left edge meets the -50 bound when the centre is at -41.111.
			float aspect = 1280f / 720f;

			// 100 pixels at 10 world units per 720 pixels; the world follows the finger.
			float x = camera.transform.position.x;
			Feed(Finger(0, 100, 360, TouchPhase.Began));
			Feed(Finger(0, 200, 360, TouchPhase.Moved));
			Assert.Equal(x - 100f * 10f / 720f, camera.transform.position.x, 3);
			// A drag out to 4000 pixels overshoots the bounds. After 60 frames the camera has
			// settled with its left edge on -50.
			Feed(Finger(0, 4000, 360, TouchPhase.Moved));
			Feed(Finger(0, 4000, 360, TouchPhase.Ended));
			Feed();
			GameRun.Frames(60);
			Assert.Equal(-50f + 5f * aspect, camera.transform.position.x, 3);

			// Fingers moving together zoom out, up to the largest view the bounds allow.
			Feed(Finger(0, 440, 360, TouchPhase.Began), Finger(1, 840, 360, TouchPhase.Began));
			Feed(Finger(0, 590, 360, TouchPhase.Moved), Finger(1, 690, 360, TouchPhase.Moved));
			Feed(Finger(0, 590, 360, TouchPhase.Ended), Finger(1, 690, 360, TouchPhase.Ended));
			Feed();
			Assert.Equal(20f, camera.orthographicSize);
			Assert.Equal(-50f + 20f * aspect, camera.transform.position.x, 3);
			// Spreading from 100 to 1000 pixels apart zooms in as far as zoomMin 5.
			Feed(Finger(0, 590, 360, TouchPhase.Began), Finger(1, 690, 360, TouchPhase.Began));
			Feed(Finger(0, 140, 360, TouchPhase.Moved), Finger(1, 1140, 360, TouchPhase.Moved));
			Feed(Finger(0, 140, 360, TouchPhase.Ended), Finger(1, 1140, 360, TouchPhase.Ended));
			Assert.Equal(5f, camera.orthographicSize);
		}
		finally
		{
			Input.SetTouches();
			Object.Destroy(operatorGO);
			Assert.True(Scenes.Leave());
		}
	}

	[Fact]
	public void PinchToZoomKeepsTheWorldPointUnderTheFingers()
	{
		GameRun.Start();
		GameObject go = new GameObject("PinchCamera");
		go.AddComponent<Camera>().orthographicSize = 5f;
		PinchToZoom pinch = go.AddComponent<PinchToZoom>();
		try
		{
			// Midpoint 72 pixels right of the centre at 5 / 360 units per pixel: the point under it
			// is at x = 1; when the fingers move back to the centre the camera follows by one unit.
			Vector3 first = pinch.GetZoomPosition(Finger(0, 612, 360, TouchPhase.Began), Finger(1, 812, 360, TouchPhase.Began));
			Vector3 moved = pinch.GetZoomPosition(Finger(0, 540, 360, TouchPhase.Moved), Finger(1, 740, 360, TouchPhase.Moved));
			// The first call only sets the point under the fingers, so the camera does not move.
			Assert.Equal(0f, first.x, 4);
			Assert.Equal(1f, moved.x, 4);
			// Ending the pinch clears that point, so the same fingers start again from 0.
			pinch.ZoomProgres(false);
			Assert.Equal(0f, pinch.GetZoomPosition(Finger(0, 540, 360, TouchPhase.Moved), Finger(1, 740, 360, TouchPhase.Moved)).x, 4);
		}
		finally
		{
			Object.Destroy(go);
		}
	}

	/// <summary>
	/// The selector's click reaches the widget's callback and its button; taps are not picked by
	/// physics in the stand-in, so the click starts at the widget.
	/// </summary>
	[Fact]
	public void ClickedButtonGetsItsActionUnlessDisabledOrGreyedOut()
	{
		GameRun.Start();
		// Button builds an object carrying a GUIWidgetInput and a BaseButton.
		GameObject go = Button(null, "buttonTest");
		GUIWidgetInput widget = go.GetComponent<GUIWidgetInput>();
		BaseButton button = go.GetComponent<BaseButton>();
		List<string> actions = new List<string>();
		button.OnClickAction += b => actions.Add("click " + b.name);
		button.OnGreyedOutClickAction += b => actions.Add("greyed " + b.name);
		try
		{
			widget.OnClick();
			button.SetGrayedOut(true);
			widget.OnClick();
			button.SetGrayedOut(false);
			button.Enable(false);
			widget.OnClick();
			button.Enable(true);
			button.Hide(0f);
			widget.OnClick();
			// Only the plain click and the greyed-out click reach an action. The disabled and the
			// hidden button give none.
			Assert.Equal(new[] { "click buttonTest", "greyed buttonTest" }, actions);
		}
		finally
		{
			Object.Destroy(go);
		}
	}

	/// <summary>
	/// Only id, position and phase are set, and every other Touch field keeps its default.
	/// </summary>
	static Touch Finger(int id, float x, float y, TouchPhase phase)
	{
		Touch t = new Touch();
		t.fingerId = id;
		t.position = new Vector2(x, y);
		t.phase = phase;
		return t;
	}

	/// <summary>The touches for the next frame, then the frame.</summary>
	static void Feed(params Touch[] touches)
	{
		// The touches are set before the frame runs, so the frame sees them.
		Input.SetTouches(touches);
		GameRun.Frames(1);
	}
}
