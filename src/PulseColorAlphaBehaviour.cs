/*
 * After EnablePulse(true), cycles the color of the object's BaseGraphicControl back and forth
 * between colorFrom and colorTo, spending fPulsePeriodTime in each direction. Color.Lerp blends
 * all four channels, alpha included. EnablePulse is also where the BaseGraphicControl is looked
 * up, and by default it replaces colorFrom with that control's default color.
 */
using UnityEngine;

public class PulseColorAlphaBehaviour : MonoBehaviour 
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

	void Awake()
	{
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
			_fProgress = 0f;

            // Calling Update here applies a color in the same frame instead of waiting for the
            // next one.
            Update();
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
		
		// Progress is clamped at each end and the direction flips there; with period 1, progress
		// 1.02 clamps to 1 and starts counting down.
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
		_curreentColor = Color.Lerp ( colorFrom, colorTo, ft );

		_graphicControl.SetColor(_curreentColor, true, true);
    }
}
