using UnityEngine;

/// <summary>
/// Rescales this transform from the ratio of game to GUI camera ortho sizes, weighted by a curve
/// over the game camera's zoom range.
/// </summary>
public class UIScaler : MonoBehaviour 
{	
	public enum ScalerCameraComparisonMode
	{
		GUI_TO_GAME_CAMERA_PROPORTION,
		GAME_TO_GUI_CAMERA_PROPORTION
	}
	
	public AnimationCurve scaleMultiplierCurve;

	public ScalerCameraComparisonMode  comparisonMode = 
		ScalerCameraComparisonMode.GAME_TO_GUI_CAMERA_PROPORTION; 
	
	// Allows per-instance control over the final scale adjustment.
	public float curveScaleMultiplier = 1.0f;
	
	bool _bEnabled = true;

	public bool Enabled
	{
		get 
		{
			return _bEnabled;
		}
		
		// Disabling resets the scale to one; UpdateScale then returns at once, so the reset scale
		// stays.
		set 
		{
			_bEnabled = value;
			
			if(_bEnabled == false)
			{
				// Reset scale.
				this.transform.localScale = Vector3.one;
			}
			
			UpdateScale();
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// For some reason on level transition reloading, the camera instances go null. Positioning
		// the scripts later, after other early loading scripts also prevents the problem.
		// Perhaps there is a some race issue taking place. The camera instances go to null
		// after everything loaded, which causes scaling changes to not refresh things.
		if(Singleton.CameraManager.GameCamera == null || Singleton.CameraManager.GUICamera == null)
		{
			Singleton.CameraManager.RefreshCameraReferences();
		}
		
		// Double safe new Refresh call will allow UIScaler objects to come 
		// on on individual levels where the init order is a little different.
		
		if(Singleton.CameraManager.GameCamera != null && Singleton.CameraManager.GUICamera != null)
		{
			// Only subscribes when both cameras exist here; if either is still missing the scaler
			// never hooks the zoom change and never rescales.
			Singleton.CameraManager.GameCamera.onCameraOrthoChange += OnCameraOrthoChange;
			UpdateScale();
		}
	}
	
	private void OnDestroy()
	{
		if(Singleton.IsValid && Singleton.CameraManager.GameCamera != null)
		{
			Singleton.CameraManager.GameCamera.onCameraOrthoChange -= OnCameraOrthoChange;
		}
	}

	private void OnCameraOrthoChange()
	{
		UpdateScale();
	}
	
	private void UpdateScale()
	{
		// Early aborts are possible if we're not enabled.
		if(!Enabled)
		{
			return;
		}		
		
		if(Singleton.CameraManager.GameCamera == null || Singleton.CameraManager.GUICamera == null)
		{
			return;
		}	
		
		// Generalized scale lerp over to an arbitrary curve so we can find a combined function
		// that represents the distances between the two and allow cameras to make independent
		// decisions on how to scale UI art in relationship to one another.
		
		var gameCamera = Singleton.CameraManager.GameCamera;
		
		float fGameOrtho = gameCamera.GetCurrentOrthoSize();
		float fGameMinOrtho = gameCamera.GetMinOrthoSize();
		float fGameMaxOrtho = gameCamera.GetMaxOrthoSize();
		
		// Normalized zoom: 0 at minimum ortho, 1 at maximum, e.g. size 7 within 5..10 gives 0.4.
		// Equal min and max divide by zero.
		float fLerpPos = (fGameOrtho -  fGameMinOrtho) / (fGameMaxOrtho - fGameMinOrtho);

		float fScaleMultiplier = scaleMultiplierCurve.Evaluate(fLerpPos);
		
		// Simple adjust each ortho at once independently...
		
		float fScale = 1.0f;
		
		// Example: game ortho 10 and GUI ortho 5 give 2 here, or 0.5 in the other mode.
		if(comparisonMode == ScalerCameraComparisonMode.GAME_TO_GUI_CAMERA_PROPORTION)
		{
			fScale =  Singleton.CameraManager.GameCamera.GetCurrentOrthoSize() /
		      			Singleton.CameraManager.GUICamera.GetCurrentOrthoSize();
		}
		else if(comparisonMode == ScalerCameraComparisonMode.GUI_TO_GAME_CAMERA_PROPORTION)
		{
			fScale = Singleton.CameraManager.GUICamera.GetCurrentOrthoSize() / 
					Singleton.CameraManager.GameCamera.GetCurrentOrthoSize();
		}
		
		// Final scale is camera ratio times curve value times the per-instance multiplier, e.g. 2
		// * 0.75 * 1 = 1.5.
		fScale *= fScaleMultiplier * curveScaleMultiplier;
		
		// Limitation: Will trash any other surface scaling we'd like to do.
	  	gameObject.transform.localScale = new Vector3(fScale, fScale, 1.0f);
	}
}
