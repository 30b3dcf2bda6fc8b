/*
 * Edits a TextFieldExtension from physical keyboard input polled each frame. EditText records the
 * label, its text and its colour and disables slide gestures. Update appends typed characters,
 * handles Backspace, commits on Return and reverts on Escape, while blinking the cursor. EndEdit
 * restores the label and raises the finish event. Only one label is edited at a time, and starting
 * on another label commits the current edit.
 */
using UnityEngine;

public class KeyboardPC : IKeyboard
{
	private bool _bEdit;

	private bool _bBackSpaceWasUsedInThisFrame;

	private Color _orginalTextColor;

	public override void EditText(TextFieldExtension textLabel, bool bShowCurrentText = false, bool bSecurity = false, bool bShowTopBar = false, bool emailKeyboard = false, bool upperCase = false)
	{
		if (_bEdit && textLabel != _editedLabel)
		{
			EndEdit(true);
		}
		if (!_bEdit)
		{
			TextFieldExtension textFieldExtension = textLabel;
			if (textFieldExtension != null)
			{
				if (textFieldExtension.IsEmpty())
				{
					bShowCurrentText = false;
				}
				_editedLabel = textLabel;
				_orginalText = textFieldExtension.realText;
				// Saved so that Escape can restore the colour the label had before editing.
				_orginalTextColor = textFieldExtension.GetColor();
				if (bSecurity || !bShowCurrentText)
				{
					_orginalText = string.Empty;
				}
				_editedText = _orginalText;
				_bEdit = true;
				_bSecurity = bSecurity;
				_bUpperCaseOnly = upperCase;
				// Equal to the blink time, so the first Update toggles the blink and redraws at
				// once.
				_fCursorBlinkProgress = 0.5f;
				Singleton.InputHandler.SlideGesture.DisableInput();
			}
			else
			{
				Debug.LogWarning("F: " + Time.frameCount + " Label Hasn't got extension component");
			}
		}
	}

	public override void ForceEndEditText()
	{
		if (_bEdit)
		{
			EndEdit(true);
		}
	}

	public override void Update()
	{
		if (_bEdit)
		{
			// A snapshot taken before this frame's handling. A deletion sets the flag, which
			// blocks deleting on the next frame and is cleared at that frame's end, so Backspace
			// removes at most one character every two frames.
			bool bBackSpaceWasUsedInThisFrame = _bBackSpaceWasUsedInThisFrame;
			_fCursorBlinkProgress += Singleton.TimeMachine.deltaTimeReal;
			bool bBlinkToggled = false;
			if (_fCursorBlinkProgress > _fCursorBlinkTime)
			{
				bBlinkToggled = true;
				_bBlink = !_bBlink;
				_fCursorBlinkProgress = 0f;
			}
			// Keys are examined only while some key is held, or when a blink toggle forces a
			// redraw.
			if (Input.anyKey || bBlinkToggled)
			{
				if (Input.anyKeyDown)
				{
					SoundManager.PlaySFX("fxTutorialLoginText", false, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
				}
				if (Input.GetKey(KeyCode.Return))
				{
					EndEdit(true);
				}
				else if (Input.GetKey(KeyCode.Escape))
				{
					EndEdit(false);
				}
				else if (Input.GetKey(KeyCode.Backspace) || Input.inputString.Equals("\b"))
				{
					if (Input.GetKeyDown(KeyCode.Backspace) || Input.inputString.Equals("\b"))
					{
						if (_editedText.Length > 0 && !_bBackSpaceWasUsedInThisFrame)
						{
							_bBackSpaceWasUsedInThisFrame = true;
							_editedText = _editedText.Remove(_editedText.Length - 1, 1);
							_editedLabel.SetTextOnLabel(_editedText, false, true, _bBlink, _bSecurity);
						}
					}
				}
				else if (_editedText.Length < _editedLabel.GetMaxChars())
				{
					// The limit is checked before the whole frame's input string is appended. Text
					// shows red while it is being typed.
					string sTypedText = ValidateString(Input.inputString);
					if (_bUpperCaseOnly)
					{
						sTypedText = sTypedText.ToUpper();
					}
					_editedText += sTypedText;
					_editedLabel.SetColor(Color.red, false);
					_editedLabel.SetTextOnLabel(_editedText, false, true, _bBlink, _bSecurity);
				}
			}
			// Clears the flag only if it was already set when the frame began.
			if (bBackSpaceWasUsedInThisFrame)
			{
				_bBackSpaceWasUsedInThisFrame = false;
			}
		}
	}

	/// <summary>
	/// Commit keeps the typed text; cancel brings back the saved text and colour. The label is then
	/// reset to its base colour, leaves edit mode through the finish event, and _bEdit drops so a
	/// new edit can start.
	/// </summary>
	private void EndEdit(bool bResult)
	{
		string sLabelText;
		if (bResult)
		{
			sLabelText = _editedText;
			_editedLabel.SetColor(_editedLabel.baseColor, true);
		}
		else
		{
			sLabelText = _orginalText;
			_editedLabel.SetColor(_orginalTextColor, true);
		}
		_editedLabel.SetColor(_editedLabel.baseColor, false);
		_editedLabel.SetTextOnLabel(sLabelText, false, false, false, _bSecurity);
		IKeyboard.EditLabelResult editResult = default(IKeyboard.EditLabelResult);
		editResult.bChanged = bResult;
		editResult.sLabelText = sLabelText;
		CallOnEditFinishEvent(editResult);
		_editedLabel = null;
		_bEdit = false;
	}

	private string ValidateString(string stIn)
	{
		int lastSurrogateIndex = -1;
		for (int i = 0; i < stIn.Length; i++)
		{
			if (stIn[i] == '\uD83C' || stIn[i] == '\uD83D')
			{
				lastSurrogateIndex = i;
			}
		}
		if (lastSurrogateIndex != -1 && stIn.Length - lastSurrogateIndex >= 2)
		{
			stIn = stIn.Remove(lastSurrogateIndex, 2);
			stIn = stIn.Insert(lastSurrogateIndex, "�");
			stIn = ValidateString(stIn);
		}
		return stIn;
	}
}
