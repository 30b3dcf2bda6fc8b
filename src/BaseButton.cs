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
	public event GUIWidgetInput.OnPressDelegate OnPressAction = delegate { };

	/// <summary>
	/// Subclasses declare their own onButtonClickAction(GameObject), private or re-declared in each
	/// class, so it is reached by message, as the engine sends it.
	/// </summary>
	private const string CLICK_MESSAGE = "onButtonClickAction";

	private GUIWidgetInput _widgetInput;

	#region MonoBehaviour

	/// <summary>
	/// Wired on waking, so a click sent before the first Start (as the tutorial's skip does) still
	/// arrives. The GUIWidgetInput need not have woken yet.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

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
		OnPressAction(pressDesc);
	}
}
