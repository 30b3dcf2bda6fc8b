/*
 * Cycles the red, green and blue of the object's BaseGraphicControl between colorFrom and colorTo,
 * spending fPulsePeriodTime in each direction, once EnablePulse(true) has looked up the control.
 * Enabling does not reset _fProgress here, so a pulse that is stopped and enabled again continues
 * from its last progress.
 */
using UnityEngine;

public class PulseColorBehaviour : MonoBehaviour 
{
	public enum PulseState
	{
		IDLE,
		COLOR_UP,
		COLOR_DOWN
	};

	public Color colorFrom = Color.black;
	public Color colorTo = Color.white;

	public float fPulsePeriodTime = 1f;
	private float _fProgress;

	private PulseState _currentState;
	private Color _curreentColor;
	private BaseGraphicControl _graphicControl;

	void Start()
	{
		// If EnablePulse already started pulsing before Start ran, that state is kept.
		if( _currentState != PulseState.IDLE )
			return;

		_fProgress = 0f;

		_currentState = PulseState.IDLE;
	}

	public void EnablePulse( bool bEnable, bool bUseDefaultColor = true )
	{
		_graphicControl = this.gameObject.GetComponent<BaseGraphicControl>();
		if (bUseDefaultColor && _graphicControl != null)
		{
			colorFrom = _graphicControl.GetTK2DDefaultColor();
		}
		
		if (bEnable) 
		{
			_currentState = PulseState.COLOR_UP;
		}
		else
		{
			_currentState = PulseState.IDLE;

			// return default color
			if (_graphicControl != null)
				_graphicControl.RestoreTK2DDefaultColor(true);
		}
		
		// A period of 0 or less overrides the state chosen above back to IDLE.
		if( fPulsePeriodTime <= 0f )
		{
			_currentState = PulseState.IDLE;
			DebugUtils.LogWarning("Period must be greater than 0");
		}
	}

	void Update () 
	{
		if( _currentState == PulseState.IDLE )
		{
			return;
		}

		if( _currentState == PulseState.COLOR_UP )
		{
			_fProgress += Singleton.TimeMachine.deltaTimeReal;
		}
		else if( _currentState == PulseState.COLOR_DOWN )
		{
			_fProgress -= Singleton.TimeMachine.deltaTimeReal;
		}
	
		if( _fProgress >= fPulsePeriodTime )
		{
			_fProgress = fPulsePeriodTime;
			_currentState = PulseState.COLOR_DOWN;
		}
		else if( _fProgress <= 0f )
		{
			_fProgress = 0f;
			_currentState = PulseState.COLOR_UP;
		}

		float ft = _fProgress/fPulsePeriodTime;
		
		// color interpolate
		_curreentColor.r = Mathf.Lerp ( colorFrom.r, colorTo.r, ft );
		_curreentColor.g = Mathf.Lerp ( colorFrom.g, colorTo.g, ft );
		_curreentColor.b = Mathf.Lerp ( colorFrom.b, colorTo.b, ft );

		_graphicControl.SetColor(_curreentColor, false, true);
	}
}
