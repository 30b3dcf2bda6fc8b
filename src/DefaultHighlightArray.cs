/*
 * Tints several sprites together, pairing each sprite with the colour at the same index in
 * colorsForSprites, which must be at least as long. Start saves the original colours. Fading
 * oscillates between the saved and highlight colours, and stopping fades back to the saved colours
 * before returning to idle.
 */
using UnityEngine;

public class DefaultHighlightArray : MonoBehaviour {

	public tk2dSprite[] spritesToHighlight;
	
	public Color[] colorsForSprites;
	
	private Color[] _savedColors;
	
	private float speed = 4.666f;
	
	private float t=0;
	
	private float progress=0;
	
	private float minimum = 0;
	
	public enum State{
		
		IDLE, REQUEST_START_FADING, FADING, REQUEST_STOP_FADING
	}
	private State _state = State.IDLE;
	
	
	// Use this for initialization
	void Start () {
		_savedColors = new Color[spritesToHighlight.Length];
		SaveOriginalColors();
	}
	
	private void onShowHighlight(){
		if(_state != State.IDLE)
		{
			for(int i=0; i < spritesToHighlight.Length; i++)
			{
				// Restores the untinted colours first so that SaveOriginalColors does not capture
				// a half-tinted colour as the original.
				spritesToHighlight[i].color = _savedColors[i];
			}
		}
		SaveOriginalColors();
		_state = State.REQUEST_START_FADING;
	}
	
	private void onHideHighlight(){
		_state = State.REQUEST_STOP_FADING;
	}
	
	private void SaveOriginalColors()
	{
		for(int i=0; i < spritesToHighlight.Length; i++)
		{
			_savedColors[i] = spritesToHighlight[i].color;
			colorsForSprites[i].a = spritesToHighlight[i].color.a;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(_state)
		{
		case State.REQUEST_START_FADING:
			t = 0;
			progress = 0f;
			_state = State.FADING;
			break;
		case State.FADING:
			t += Singleton.TimeMachine.deltaTimeReal;
			
			// With minimum 0, progress is 0.5 at t = 0 and swings between minimum and 1.
			progress = minimum + (Mathf.Sin((t)*speed )+1.0f)*(1.0f-minimum)*0.5f;
			
			for(int i=0; i < spritesToHighlight.Length; i++)
			{
				spritesToHighlight[i].color = Color.Lerp(
					_savedColors[i], colorsForSprites[i], progress);
			}

			break;
		case State.REQUEST_STOP_FADING:
			// Falls at 3 per real second from the last fading value, so stopping near the peak
			// takes about a third of a second.
			progress-=Singleton.TimeMachine.deltaTimeReal*3.0f;
			if(progress > 0.0f)
			{
				for(int i=0; i < spritesToHighlight.Length; i++)
				{
					spritesToHighlight[i].color = Color.Lerp(
						_savedColors[i], colorsForSprites[i], progress);
				}
			}else{
				for(int i=0; i < spritesToHighlight.Length; i++){
					spritesToHighlight[i].color = _savedColors[i];
				}
				_state = State.IDLE;
			}
			break;
		}
		
	}
}
