/*
 * Drives the platform touch-screen keyboard for one TextFieldExtension at a time. EditText commits
 * any edit on a different label, opens the keyboard with a mask object loaded from Resources and
 * disables slide gestures. Update then mirrors the keyboard text into the label each frame,
 * replacing surrogate pairs, forcing upper case when asked and blinking the cursor. The edit ends
 * in EndEdit when the keyboard closes, is cancelled or is forced shut; EndEdit restores the label,
 * raises the finish event and destroys the mask.
 */
using System;
using UnityEngine;

public class KeyboardIOSAndroid : IKeyboard
{
	private bool _bEmail;

	private TouchScreenKeyboard _touchKeyboard;

	private GameObject _keyboardMask;

	public override void EditText(TextFieldExtension textLabel, bool bShowCurrentText = false, bool bSecurity = false, bool bShowTopBar = false, bool emailKeyboard = false, bool upperCase = false)
	{
		// Opening on another label while one is active commits the current text first.
		if (_touchKeyboard != null && textLabel != _editedLabel)
		{
			EndEdit(true);
		}
		if (_touchKeyboard == null)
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
				// Secure or hidden-text edits start blank, so cancelling them restores an empty
				// string rather than the label's prior text.
				if (bSecurity || !bShowCurrentText)
				{
					_orginalText = string.Empty;
				}
				_editedText = _orginalText;
				_bSecurity = bSecurity;
				_bEmail = emailKeyboard;
				_bUpperCaseOnly = upperCase;
				// The text field above the keyboard is hidden unless bShowTopBar is set.
				TouchScreenKeyboard.hideInput = !bShowTopBar;
				TouchScreenKeyboardType type = TouchScreenKeyboardType.Default;
				if (_bEmail)
				{
					type = TouchScreenKeyboardType.EmailAddress;
				}
				_keyboardMask = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GUI/Popups/_keyboardMask")) as GameObject);
				if (Singleton.IsValid && Singleton.GuiManager.Popups != null)
				{
					_keyboardMask.transform.parent = Singleton.GuiManager.Popups.transform;
				}
				_keyboardMask.transform.localScale = Vector3.one;
				_keyboardMask.GetComponent<BaseControl>().InitControl(false);
				_keyboardMask.GetComponent<BaseControl>().Activate(true);
				DebugUtils.Log("Open Keyboard");
				// Arguments: no autocorrection, single line, secure per _bSecurity, no alert, and
				// the original text as placeholder.
				_touchKeyboard = TouchScreenKeyboard.Open(_editedText, type, false, false, _bSecurity, false, _orginalText);
				Singleton.InputHandler.SlideGesture.DisableInput();
			}
		}
	}

	public override void ForceEndEditText()
	{
		if (_touchKeyboard != null)
		{
			_touchKeyboard.active = false;
			DebugUtils.Log("Close Keyboard (Force End Edit)");
			EndEdit(true);
		}
	}

	public override void Update()
	{
		if (_touchKeyboard != null)
		{
			if (_touchKeyboard.active)
			{
				_fCursorBlinkProgress += Singleton.TimeMachine.deltaTimeReal;
				bool bBlinkToggled = false;
				if (_fCursorBlinkProgress > _fCursorBlinkTime)
				{
					bBlinkToggled = true;
					_bBlink = !_bBlink;
					_fCursorBlinkProgress = 0f;
				}
				// Input past the label's limit is rolled back to the last accepted text rather
				// than truncated.
				if (_touchKeyboard.text.Length > _editedLabel.GetMaxChars())
				{
					_touchKeyboard.text = _editedText;
				}
				else
				{
					string sKeyboardText = ValidateString(_touchKeyboard.text);
					if (_bUpperCaseOnly)
					{
						sKeyboardText = sKeyboardText.ToUpper();
					}
					// The label is redrawn on a text change or a blink toggle, but the sound plays
					// only on a real change.
					if (bBlinkToggled || !_editedText.Equals(sKeyboardText))
					{
						if (!_editedText.Equals(sKeyboardText))
						{
							SoundManager.PlaySFX("fxTutorialLoginText", false, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
						}
						_editedText = sKeyboardText;
						_editedLabel.SetTextOnLabel(_editedText, false, true, bBlinkToggled, _bSecurity);
					}
				}
			}
			else if (!_touchKeyboard.wasCanceled)
			{
				// A keyboard that closed without being cancelled counts as finished and commits.
				DebugUtils.Log("Close Keyboard (Keyboard Deactivated)");
				EndEdit(true);
			}
			// This null check is needed because the commit above clears _touchKeyboard.
			if (_touchKeyboard != null && _touchKeyboard.wasCanceled)
			{
				DebugUtils.Log("Close Keyboard (Canceled)");
				EndEdit(false);
			}
		}
	}

	/// <summary>
	/// True commits _editedText and false restores _orginalText. The references are cleared only
	/// after the event fires, so CallOnEditFinishEvent can still reach the label.
	/// </summary>
	private void EndEdit(bool bResult)
	{
		DebugUtils.Log("Keyboard End Edit: Result = " + bResult);
		string sLabelText;
		if (bResult)
		{
			sLabelText = _editedText;
		}
		else
		{
			sLabelText = _orginalText;
		}
		_editedLabel.SetColor(_editedLabel.baseColor, true);
		_editedLabel.SetTextOnLabel(sLabelText, false, false, false, _bSecurity);
		IKeyboard.EditLabelResult editResult = default(IKeyboard.EditLabelResult);
		editResult.bChanged = bResult;
		editResult.sLabelText = sLabelText;
		CallOnEditFinishEvent(editResult);
		_editedLabel = null;
		_touchKeyboard = null;
		if (_keyboardMask != null)
		{
			UnityEngine.Object.Destroy(_keyboardMask);
		}
	}

	/// <summary>
	/// Replaces the last two-unit pair that starts with high surrogate U+D83C or U+D83D by the
	/// replacement character, then recurses until none remain. For example, "ab" followed by a
	/// two-unit emoji becomes "ab" plus one replacement character. If the last such unit is the
	/// final character, the string is returned unchanged.
	/// </summary>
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
