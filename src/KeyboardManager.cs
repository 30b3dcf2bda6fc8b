/// <summary>
/// Front for text editing that always uses the touch-screen implementation. EditText marks the
/// label as in edit mode before delegating, and ForceEndEditText and Update pass straight through.
/// GetImplementation exposes the implementation so callers can subscribe to OnEditComplete.
/// </summary>
public class KeyboardManager
{
	private IKeyboard _keyboardImplementation;

	public KeyboardManager()
	{
		_keyboardImplementation = new KeyboardIOSAndroid();
	}

	public void EditText(TextFieldExtension textLabel, bool bShowCurrentText = false, bool bSecurity = false, bool bShowTopBar = false, bool emailKeyboard = false, bool upperCase = false)
	{
		textLabel.isInEditMode = true;
		_keyboardImplementation.EditText(textLabel, bShowCurrentText, bSecurity, bShowTopBar, emailKeyboard, upperCase);
	}

	public void ForceEndEditText()
	{
		_keyboardImplementation.ForceEndEditText();
	}

	public void Update()
	{
		_keyboardImplementation.Update();
	}

	public IKeyboard GetImplementation()
	{
		return _keyboardImplementation;
	}
}
