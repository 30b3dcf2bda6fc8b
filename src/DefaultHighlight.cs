/*
 * Tints one sprite through a small state machine driven by real time. onShowHighlight saves the
 * sprite's colour when idle and starts a fade-in lasting about a third of a second. The sprite
 * then blinks or holds the highlight colour. onHideHighlight fades back from the current progress
 * to the saved colour and returns to idle.
 */
using UnityEngine;

public class DefaultHighlight : MonoBehaviour {

	public tk2dSprite spriteToHighlight;
	
	public bool blink = true;
	
	public Color colorForSprite;
	
	private Color _savedColor;
	
	private float _blinkSpeed = 4.666f;
	
	private float _accumulatedTime = 0;
	
	private float _fadeProgress = 0;
	
	public enum State{
		
		DO_NOTHING, FADE_IN_COLOR, FADING_IN_COLOR, SHOW_BLINK_COLOR, SHOW_CONSTANT_COLOR,
	FADE_OUT_COLOR
	}
	private State _state = State.DO_NOTHING;

	// Use this for initialization
	void Start () {
		
	}
	
	public void onShowHighlight(){
		if(_state == State.FADE_OUT_COLOR)
		{
			// Snaps back to the saved colour before restarting; SaveOriginalColor keeps the
			// earlier colour because the state is not idle.
			spriteToHighlight.color = _savedColor;
		}
		SaveOriginalColor();
		if(_state == State.DO_NOTHING || _state == State.FADE_OUT_COLOR)
		{
			_state = State.FADE_IN_COLOR;
		}
	}
	
	public void onHideHighlight(){
		if(_state == State.DO_NOTHING)
		{
			return;
		}
		_state = State.FADE_OUT_COLOR;
	}
	
	private void SaveOriginalColor()
	{
		if(_state != State.DO_NOTHING){
			return;
		}
		_savedColor = spriteToHighlight.color;
		// Copies the sprite's alpha into the highlight colour so that the tint never changes
		// transparency.
		colorForSprite.a = spriteToHighlight.color.a;
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(_state)
		{
		case State.DO_NOTHING:
			break;
		case State.FADE_IN_COLOR:
			_fadeProgress = 0f;
			_accumulatedTime = 0f;
			_state = State.FADING_IN_COLOR;
			break;
		case State.FADING_IN_COLOR:
			_fadeProgress += Singleton.TimeMachine.deltaTimeReal*3.0f;
			
			if(_fadeProgress < 1.0f)
			{
				_fadeProgress = Mathf.Clamp01(_fadeProgress);
				spriteToHighlight.color = Color.Lerp(
					_savedColor, colorForSprite, _fadeProgress);
			}else{
				spriteToHighlight.color = colorForSprite;
				if(blink)
				{
					_state = State.SHOW_BLINK_COLOR;
				}else {
					_state = State.SHOW_CONSTANT_COLOR;
				}
			}
			break;
		case State.SHOW_BLINK_COLOR:
			_accumulatedTime += Singleton.TimeMachine.deltaTimeReal;
			// Progress starts at 1 when _accumulatedTime is 0 and swings between 0 and 1 with a
			// period of about 2π/4.666 ≈ 1.35 s.
			_fadeProgress = (Mathf.Cos((_accumulatedTime)*_blinkSpeed )+1.0f)*0.5f;
			_fadeProgress = Mathf.Clamp01(_fadeProgress);
			spriteToHighlight.color = Color.Lerp(
				_savedColor, colorForSprite, _fadeProgress);
			break;
		case State.SHOW_CONSTANT_COLOR:
			break;
		case State.FADE_OUT_COLOR:
			// Starts from whatever progress was reached, so hiding mid-blink fades out from that
			// point.
			_fadeProgress -= Singleton.TimeMachine.deltaTimeReal*3.0f;
			if(_fadeProgress > 0.0f)
			{
				_fadeProgress = Mathf.Clamp01(_fadeProgress);
				spriteToHighlight.color = Color.Lerp(
					_savedColor, colorForSprite, _fadeProgress);
			}else{
				spriteToHighlight.color = _savedColor;
				_state = State.DO_NOTHING;
			}
			break;
		}
		
	}
}
