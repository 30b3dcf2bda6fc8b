/*
 * Base for text editing on a TextFieldExtension. Implementations open an editor, update it each
 * frame and finish through CallOnEditFinishEvent, which reports the result to OnEditComplete
 * subscribers. This base edits nothing and finishes at once.
 */
using UnityEngine;

public class IKeyboard
{
	public delegate void OnEditFinished(EditLabelResult editResult);

	public struct EditLabelResult
	{
		public bool bChanged;

		public string sLabelText;
	}

	/// <summary>
	/// Starts with an empty handler so invoking it needs no null check.
	/// </summary>
	public event OnEditFinished OnEditComplete = delegate
	{
	};

	protected TextFieldExtension _editedLabel;

	protected bool _bSecurity;

	protected bool _bUpperCaseOnly;

	protected bool _bBlink;

	protected float _fCursorBlinkProgress;

	protected float _fCursorBlinkTime = 0.5f;

	protected string _orginalText = string.Empty;

	protected string _editedText = string.Empty;

	public virtual void EditText(TextFieldExtension textLabel, bool bShowCurrentText = false, bool bSecurity = false, bool bShowTopBar = false, bool emailKeyboard = false, bool upperCase = false)
	{
		// Reports an unchanged, empty result immediately.
		EditLabelResult editResult = default(EditLabelResult);
		editResult.bChanged = false;
		editResult.sLabelText = string.Empty;
		CallOnEditFinishEvent(editResult);
	}

	public virtual void ForceEndEditText()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Subscribers run first; then the label leaves edit mode and slide-gesture input, which the
	/// implementations disable when editing starts, is turned back on.
	/// </summary>
	protected void CallOnEditFinishEvent(EditLabelResult editResult)
	{
		OnEditComplete(editResult);
		if (_editedLabel != null)
		{
			_editedLabel.isInEditMode = false;
		}
		Singleton.InputHandler.SlideGesture.EnableInput();
	}
}
