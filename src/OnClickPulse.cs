/*
 * Plays a short grow-and-shrink pulse on this object when CallPulse is invoked, scaling its
 * tk2dSprite from a captured default scale and passing the same multiplier to every
 * BaseGraphicControl found on it or its children. A pulse in progress is not restarted; a new one
 * starts only when progress lies outside 0 to 1.
 */
using UnityEngine;

public class OnClickPulse : MonoBehaviour 
{
	public float pulseTime = 0.5f;
	public float pulseStrength = 0.7f;

	private float _pulseProgress = -1f;
	private float _myScale;

	private Vector3 _defaultScale3f;
	private GameObject _senderButton;
	
	public void CallPulse()
	{
		onButtonClickAction(this.gameObject);
	}

	void onButtonClickAction(GameObject go)
	{
		_senderButton = go;
		
		if( _pulseProgress < 0f || _pulseProgress > 1f )
		{
			_myScale = 1f;
			
			if( go.GetComponent<tk2dSprite>() )
			{
				_defaultScale3f = _senderButton.GetComponent<tk2dSprite>().scale;
			}
			_pulseProgress = 0f;
		}
	}

	void Update()
	{
		if( _senderButton != null && _pulseProgress <= 1f )
		{
			_pulseProgress += Singleton.TimeMachine.deltaTimeReal / pulseTime;
			// The first half eases up to 1 + pulseStrength and the second half eases back, so
			// pulseStrength 0.7 peaks at 1.7; the clamp keeps the multiplier within that range.
			if( _pulseProgress < 0.5f )
			{
				_myScale = 1f + MathUtils.Progress.Slowdown(_pulseProgress*2f) * pulseStrength;
			}
			else
			{
				_myScale = 1f + (1f-MathUtils.Progress.Accelerated((_pulseProgress-0.5f)*2f)) * pulseStrength;
			}
			_myScale = Mathf.Clamp(_myScale, 1f, 1f + pulseStrength);
			
			if( _senderButton.GetComponent<tk2dSprite>() )
			{
				_senderButton.GetComponent<tk2dSprite>().scale = new Vector3(_defaultScale3f.x * _myScale, _defaultScale3f.y * _myScale, _defaultScale3f.z );
			}
			
			for( int i=0; i<_senderButton.GetComponentsInChildren<BaseGraphicControl>().Length; i++ )
			{
				_senderButton.GetComponentsInChildren<BaseGraphicControl>()[i].SetTK2DScaleMultiplier(_myScale, _myScale);
			}
			
		}
	}
}
