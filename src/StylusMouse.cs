/*
 * Simulates stylus hover with the mouse. Holding LeftShift moves the action from exit to enter and
 * then to move, releasing it returns the action to exit, and the position is the mouse's.
 */
using UnityEngine;

public class StylusMouse : IStylusDevice
{
	private bool hasPendingEvent;

	private StylusAction _prevAction = StylusAction.HOVER_EXIT;

	public void Initialize()
	{
	}

	public bool HasPendingEvent()
	{
		return hasPendingEvent;
	}

	public StylusState GetStylusState()
	{
		// Reading clears the pending flag; the action stays until Update changes it.
		hasPendingEvent = false;
		return new StylusState(_prevAction, Input.mousePosition);
	}

	public void Update()
	{
		// Each held frame raises a pending event, while a release raises one only on the change to
		// exit.
		if (Input.GetKey(KeyCode.LeftShift))
		{
			if (_prevAction == StylusAction.HOVER_EXIT)
			{
				_prevAction = StylusAction.HOVER_ENTER;
			}
			else if (_prevAction == StylusAction.HOVER_ENTER)
			{
				_prevAction = StylusAction.HOVER_MOVE;
			}
			hasPendingEvent = true;
		}
		else
		{
			if (_prevAction == StylusAction.HOVER_EXIT)
			{
				return;
			}
			_prevAction = StylusAction.HOVER_EXIT;
			hasPendingEvent = true;
		}
	}
}
