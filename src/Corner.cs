/*
 * Names the four corners of a rectangle; __COUNT equals four.
 */
using UnityEngine;

public class Corner
{
	public enum Position
	{
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
		__COUNT
	}
}
