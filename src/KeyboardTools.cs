/// <summary>
/// Forces any active text edit to end through the global input handler's keyboard.
/// </summary>
public static class KeyboardTools
{
	public static void StopEditText()
	{
		Singleton.InputHandler.Keyboard.ForceEndEditText();
	}
}
