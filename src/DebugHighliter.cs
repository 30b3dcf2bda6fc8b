/*
 * Tints every tk2dSprite under this object with one color and later restores the colors they had
 * when Start ran. Start caches the sprites and their original colors once and subscribes to the
 * event manager. Until Start runs, ShowColor and RemoveColor return without doing anything.
 * Incoming events carrying SHOW_COLOR or REMOVE_COLOR are routed to those two methods.
 */
using UnityEngine;

public class DebugHighliter : MonoBehaviour 
{
	class DebugHighliterSiEvent
	{
		public enum DebugHighliterAction { SHOW_COLOR, REMOVE_COLOR };
		public DebugHighliterSiEvent (DebugHighliterAction action, Color color){		_action = action; _color = color;	}
		public DebugHighliterAction _action { get; private set; }
		public Color _color { get; private set; }
	}
	// == PRIVATE ==
	bool _started = false;
	tk2dSprite[] spritesToHighlight;
	Color[] _savedColors;

	// CALLBACKS
	public void Start()
	{
		// Start is public, so it can be called directly; this flag stops a second call from
		// re-reading colors that may already be tinted and from registering the handler twice.
		if ( _started ) return;
		spritesToHighlight = gameObject.GetComponentsInChildren<tk2dSprite>();
		_savedColors = new Color[spritesToHighlight.Length];
		for ( int i = 0; i < spritesToHighlight.Length; i++ )
		{
			_savedColors[i] = spritesToHighlight[i].color;
		}

		Singleton.SiEventManager.RegisterEventHandler<DebugHighliterSiEvent>( OnDebugHighliterSiEvent );

		_started = true;
	}

	void OnDebugHighliterSiEvent( DebugHighliterSiEvent siEvent )
	{
		switch ( siEvent._action )
		{
		case DebugHighliterSiEvent.DebugHighliterAction.SHOW_COLOR:
			ShowColor( siEvent._color );
			break;

		case DebugHighliterSiEvent.DebugHighliterAction.REMOVE_COLOR:
			RemoveColor();
			break;
		}
	}
	
	public void ShowColor( Color color )
	{
		if ( spritesToHighlight == null ) return;
		for ( int i = 0; i < spritesToHighlight.Length; i++ )
		{
			spritesToHighlight[i].color = color;
		}
	}
	public void RemoveColor()
	{
		if ( spritesToHighlight == null ) return;
		for ( int i = 0; i < spritesToHighlight.Length; i++ )
		{
			// _savedColors is filled in the same order as spritesToHighlight, so index i restores
			// the color that sprite had at Start.
			spritesToHighlight[i].color = _savedColors[i];
		}
	}
}
