using UnityEngine;

/// <summary>
/// A control that takes clicks and presses from the GUIWidgetInput on its own GameObject. A click
/// on a greyed-out button goes to the greyed-out action instead of the click action. A disabled or
/// hidden button keeps its collider, so it drops the input itself.
/// </summary>
public class BaseButton : BaseControlContainer
{
	public delegate void ButtonActionHandler(GameObject button);

	/// <summary>
	/// Both start with an empty handler, so raising them needs no null check.
	/// </summary>
	public event ButtonActionHandler OnClickAction = delegate { };
	public event ButtonActionHandler OnGreyedOutClickAction = delegate { };

	/// <summary>
	/// Subclasses declare their own onButtonClickAction(GameObject), private or re-declared in each
	/// class, so it is reached by message, as the engine sends it.
	/// </summary>
	private const string CLICK_MESSAGE = "onButtonClickAction";

	private GUIWidgetInput _widgetInput;

	#region MonoBehaviour

	/// <summary>
	/// Wired in Start, when every component of the object has woken.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		_widgetInput = GetComponent<GUIWidgetInput>();
		if (_widgetInput != null)
		{
			_widgetInput.onClick += OnWidgetClick;
			_widgetInput.onPress += OnWidgetPress;
		}
	}

	protected override void OnDestroy()
	{
		if (_widgetInput != null)
		{
			_widgetInput.onClick -= OnWidgetClick;
			_widgetInput.onPress -= OnWidgetPress;
		}
		base.OnDestroy();
	}

	#endregion MonoBehaviour

	private bool TakesInput()
	{
		return IsEnabled() && !IsHideOrHideInProgress();
	}

	private void OnWidgetClick(GameObject go)
	{
		if (!TakesInput())
		{
			return;
		}

		if (IsGrayedOut())
		{
			GreyedOutClickActionInternal();
		}
		else
		{
			ClickActionInternal();
		}
	}

	/// <summary>
	/// A greyed-out button takes no presses; its click still reaches GreyedOutClickActionInternal.
	/// </summary>
	private void OnWidgetPress(GUIWidgetInput.PressDesc pressDesc)
	{
		if (!TakesInput() || IsGrayedOut())
		{
			return;
		}

		PressActionInternal(pressDesc);
	}

	protected virtual void ClickActionInternal()
	{
		SendMessage(CLICK_MESSAGE, gameObject, SendMessageOptions.DontRequireReceiver);
		OnClickAction(gameObject);
	}

	protected virtual void GreyedOutClickActionInternal()
	{
		OnGreyedOutClickAction(gameObject);
	}

	protected virtual void PressActionInternal(GUIWidgetInput.PressDesc pressDesc)
	{
	}
}
