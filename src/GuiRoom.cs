/*
 * A BaseRoom subtype that adds no members of its own.
 */
using UnityEngine;

public class GuiRoom : BaseRoom
	{
		public GuiRoom ()
		{
		}
	}
