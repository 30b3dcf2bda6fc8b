/*
 * Flips a boolean state on each click action and shows it by activating or deactivating the
 * assigned sprite; the State setter applies the same sprite update at once.
 */
using UnityEngine;

public class CheckBoxControl : BaseButton
{	
	public BaseGraphicControl sprite;
	private bool _state = false;
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		// Brings the sprite in line with the current state once the base button has started.
		UpdateState();
	}
	
	#region Properties And Methods
	void onButtonClickAction( GameObject go )
	{
		_state = !_state;
		
		UpdateState();
	}
	
	void UpdateState()
	{
		if( _state == true )
		{
			sprite.Activate( true );
		}
		else
		{
			sprite.Activate( false );
		}
	}
	#endregion
			
	#region Get And Set Methods
	#region State Accessors
	public bool State
	{	
		set
		{
			_state = value;
			UpdateState();
		}
		
		get
		{
			return _state;
		}
	}
	#endregion
	#endregion
}
