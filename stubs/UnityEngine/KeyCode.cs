// Stand-in for the Unity engine: UnityEngine.KeyCode, the keys that are called, with the engine's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace = 8, Return = 13, Escape = 27, A = 97, X = 120,
		F4 = 285, F10 = 291, F11 = 292, LeftShift = 304, Mouse0 = 323
	}
}
