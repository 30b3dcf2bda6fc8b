/*
 * Stylus reading, read-only from outside, that pairs a hover action with a screen position; the
 * default is hover exit at the origin.
 */
using UnityEngine;

public class StylusState
{
	public Vector2 XY { get; private set; }

	public StylusAction Action { get; private set; }

	public StylusState()
	{
		Action = StylusAction.HOVER_EXIT;
		XY = Vector2.zero;
	}

	public StylusState(StylusAction act, Vector2 pos)
	{
		Action = act;
		XY = pos;
	}
}
