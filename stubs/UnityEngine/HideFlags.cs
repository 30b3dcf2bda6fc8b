// Stand-in for the Unity engine: UnityEngine.HideFlags (editor visibility of objects; kept, not used).
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		HideAndDontSave = 61,
	}
}
