/*
 * Builds the gesture chain and the camera selector, ties handler registration to the scene
 * manager's level phases, and drives per-frame polling. On BEGIN it wires Slide, Swipe, Zoom and
 * CameraSelector to their sources and enables input. On END it disables input first, so Tap's
 * TAP_UP events still reach the subscribers, and then clears every handler list. LateUpdate runs
 * the camera selector after the frame's updates.
 */
using UnityEngine;

public class InputHandler
{
	private Gestures.Tap _tapGesture;
	private Gestures.Slide _slideGesture;
	private Gestures.Swipe _swipeGesture;
	private Gestures.Zoom _zoomGestures;
	
	private CameraSelector _cameraSelector;
	
	private KeyboardManager _keyboardInput;
	
	private DeviceSensors _deviceSensors = new DeviceSensors();
	
	public InputHandler()
	{
		Enable = true;
		
		_tapGesture = new Gestures.Tap();
		_slideGesture  = new Gestures.Slide(_tapGesture);
		
		_swipeGesture  = new Gestures.Swipe(_slideGesture);
		_zoomGestures = new Gestures.Zoom(_tapGesture);
			
		_keyboardInput = new KeyboardManager();
		_cameraSelector = new CameraSelector(_tapGesture);
		
		// No gesture handlers are wired until the first BEGIN phase arrives.
		Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
	
	}
	
	public Gestures.Tap TapGesture 
	{ 
		get{ return _tapGesture; } 
	}
	public Gestures.Slide SlideGesture
	{
		get{ return _slideGesture; }
	}
	public Gestures.Swipe SwipeGesture
	{
		get{ return _swipeGesture; }
	}
	public Gestures.Zoom ZoomGesture
	{
		get{ return _zoomGestures; }
	}
	public CameraSelector CameraSelector
	{
		get{ return _cameraSelector; }
	}

	public DeviceSensors DeviceSensors
 	{ 
		get{ return _deviceSensors; } 
	}

	public KeyboardManager Keyboard
	{
		get{ return _keyboardInput; }
	}
	
	public bool Enable{ get; private set; }


	~InputHandler()
	{
		_keyboardInput = null;
		_deviceSensors = null;
		_zoomGestures = null;
		_swipeGesture = null;
		_slideGesture = null;
		_tapGesture = null;
		_cameraSelector = null;
	}
	
	private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if(phase == ScenesManager.LevelStatePhase.BEGIN)
		{ 
			_slideGesture.RegisterAllEventHandlers(_tapGesture);
			_swipeGesture.RegisterAllEventHandlers(_slideGesture);
			_zoomGestures.RegisterAllEventHandlers(_tapGesture);
			_cameraSelector.RegisterAllEventHandlers(_tapGesture);
			 
			EnableInput();		
		}
		else if(phase == ScenesManager.LevelStatePhase.END)
		{
			DisableInput();
			_tapGesture.UnregisterAllEventHandlers();
			_slideGesture.UnregisterAllEventHandlers();
			_swipeGesture.UnregisterAllEventHandlers();
			_zoomGestures.UnregisterAllEventHandlers();
			_cameraSelector.UnregisterAllEventHandlers();
		}
	}
	
	/// <summary>
	/// Only Tap's flag is forwarded; Slide, Swipe and Zoom keep their own Enable state.
	/// </summary>
	public void EnableInput()
	{
		Enable = true;
_tapGesture.EnableInput();
	}
	
	public void DisableInput()
	{
		Enable = false;
		_tapGesture.DisableInput();
	}
	
	public void Update()
	{
		// The keyboard is polled even while input is disabled.
		_keyboardInput.Update();
		if( ! Enable ) return;
		
		_tapGesture.Update();
		// Zoom runs after Tap so that its finger count includes this frame's downs and ups.
		_zoomGestures.Update();
	}

	public void LateUpdate()
	{
		if( ! Enable ) return;
		
		_cameraSelector.Update();
	}
}
