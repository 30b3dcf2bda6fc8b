using UnityEngine;

/// <summary>
/// Root of every GUI control. A control is active or inactive (its GameObject is switched on or
/// off), enabled or disabled, greyed out or not, and shown or hidden: Show and Hide move a progress
/// from 0 (hidden) to 1 (shown) over a fade time in real time, and ShowProgress hands each step to
/// the subclass that draws it.
/// </summary>
public class BaseControl : MonoBehaviour
{
	public enum VisibilityState
	{
		SHOW,
		SHOW_IN_PROGRESS,
		HIDE,
		HIDE_IN_PROGRESS
	}

	public delegate void HideCompleteHandler();

	/// <summary>
	/// Raised after OnHideCompleted, each time a hide finishes.
	/// </summary>
	public event HideCompleteHandler OnHideCompleteEvent = delegate { };

	/// <summary>
	/// Fade used by Show() and Hide() without an argument, the same as the popups use.
	/// </summary>
	public const float DEFAULT_FADE_TIME = 0.2f;

	/// <summary>
	/// The container that registered this control with AddControl; null for a free control.
	/// </summary>
	[HideInInspector]
	public BaseControlContainer owner;

	/// <summary>
	/// Set in the editor on controls that a forced debug layout of their container leaves out.
	/// </summary>
	public bool temporaryDisabled = false;

	/// <summary>
	/// A control placed in a scene or prefab is visible until something hides it.
	/// </summary>
	protected VisibilityState _visibilityState = VisibilityState.SHOW;

	/// <summary>
	/// 0 is hidden, 1 is shown. Moves at 1 / _fFadeTime per second while a show or hide runs.
	/// </summary>
	private float _fShowProgress = 1f;
	private float _fFadeTime = 0f;

	private bool _bEnabled = true;
	private bool _bGrayedOut = false;

	#region MonoBehaviour

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		if (_visibilityState == VisibilityState.SHOW_IN_PROGRESS)
		{
			_fShowProgress = Mathf.Clamp01(_fShowProgress + GetFadeStep());
			ShowProgress(_fShowProgress);
			if (_fShowProgress >= 1f)
			{
				_visibilityState = VisibilityState.SHOW;
				OnShowCompleted();
			}
		}
		else if (_visibilityState == VisibilityState.HIDE_IN_PROGRESS)
		{
			_fShowProgress = Mathf.Clamp01(_fShowProgress - GetFadeStep());
			ShowProgress(_fShowProgress);
			if (_fShowProgress <= 0f)
			{
				_visibilityState = VisibilityState.HIDE;
				OnHideCompleted();
				OnHideCompleteEvent();
			}
		}
	}

	/// <summary>
	/// A destroyed control leaves its container, so the container stops passing calls to it.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (owner != null)
		{
			owner.RemoveControl(this);
		}
	}

	#endregion MonoBehaviour

	/// <summary>
	/// Readies a control made or refilled at run time, before its own Start has run. It takes its
	/// owner's visibility at once, so a control added to a hidden container stays hidden and one
	/// added to a shown container is shown. bInitState is for subclasses that refill their content
	/// (see ProjectileControl); the base has no content of its own.
	/// </summary>
	public virtual void InitControl(bool bInitState = false)
	{
		if (owner == null)
		{
			return;
		}
		BaseControl ownerControl = owner;
		_visibilityState = ownerControl._visibilityState;
		_fShowProgress = ownerControl._fShowProgress;
		_fFadeTime = ownerControl._fFadeTime;
		ShowProgress(_fShowProgress);
	}

	#region Activate

	public void Activate(bool active = true)
	{
		ActivateInternal(active);
	}

	/// <summary>
	/// Switches the GameObject on or off. An activated control is shown at once; a deactivated one
	/// counts as hidden, so a later Show fades it in from nothing.
	/// </summary>
	protected virtual void ActivateInternal(bool active)
	{
		if (active)
		{
			gameObject.SetActive(true);
			SetVisibilityAtOnce(true);
		}
		else
		{
			SetVisibilityAtOnce(false);
			gameObject.SetActive(false);
		}
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	#endregion

	#region Enable

	public void Enable(bool bEnable = true)
	{
		EnableInternal(bEnable);
	}

	/// <summary>
	/// A disabled control stays visible; buttons and popups ignore input while it is disabled.
	/// </summary>
	protected virtual void EnableInternal(bool bEnable)
	{
		_bEnabled = bEnable;
	}

	public bool IsEnabled()
	{
		return _bEnabled;
	}

	#endregion

	#region Grey out

	/// <summary>
	/// The look changes only when the state does, since some controls set it every frame.
	/// </summary>
	public virtual void SetGrayedOut(bool bGrayOut)
	{
		if (_bGrayedOut == bGrayOut)
		{
			return;
		}
		_bGrayedOut = bGrayOut;
		OnGrayedOut(bGrayOut);
	}

	public virtual void OnGrayedOut(bool bGrayOut)
	{
	}

	public bool IsGrayedOut()
	{
		return _bGrayedOut;
	}

	#endregion

	#region Show / Hide

	/// <summary>
	/// An inactive control is switched on first and fades in from hidden.
	/// </summary>
	public void Show(float fadingTime = DEFAULT_FADE_TIME)
	{
		if (!IsActive())
		{
			gameObject.SetActive(true);
		}
		ShowInternal(fadingTime);
	}

	/// <summary>
	/// HideInternal runs even when the control is already hidden, so overrides can check it.
	/// </summary>
	public void Hide(float fadingTime = DEFAULT_FADE_TIME)
	{
		HideInternal(fadingTime);
	}

	/// <summary>
	/// The fade starts from the current progress, so a show that interrupts a hide takes only the
	/// time left. A fade time of 0 or less completes at once.
	/// </summary>
	protected virtual void ShowInternal(float fadingTime)
	{
		if (_visibilityState == VisibilityState.SHOW)
		{
			return;
		}
		_fFadeTime = fadingTime;
		_visibilityState = VisibilityState.SHOW_IN_PROGRESS;
		if (fadingTime <= 0f)
		{
			_fShowProgress = 1f;
			ShowProgress(_fShowProgress);
			_visibilityState = VisibilityState.SHOW;
			OnShowCompleted();
		}
	}

	protected virtual void HideInternal(float fadingTime)
	{
		if (_visibilityState == VisibilityState.HIDE)
		{
			return;
		}
		_fFadeTime = fadingTime;
		_visibilityState = VisibilityState.HIDE_IN_PROGRESS;
		if (fadingTime <= 0f)
		{
			_fShowProgress = 0f;
			ShowProgress(_fShowProgress);
			_visibilityState = VisibilityState.HIDE;
			OnHideCompleted();
			OnHideCompleteEvent();
		}
	}

	/// <summary>
	/// Called with each step of a show or hide, from 0 (hidden) to 1 (shown).
	/// </summary>
	protected virtual void ShowProgress(float fShowProgress)
	{
	}

	protected virtual void OnShowCompleted()
	{
	}

	protected virtual void OnHideCompleted()
	{
	}

	public VisibilityState GetVisibilityState()
	{
		return _visibilityState;
	}

	public bool IsShow()
	{
		return _visibilityState == VisibilityState.SHOW;
	}

	public bool IsHided()
	{
		return _visibilityState == VisibilityState.HIDE;
	}

	public bool IsShowOrShowInProgress()
	{
		return _visibilityState == VisibilityState.SHOW || _visibilityState == VisibilityState.SHOW_IN_PROGRESS;
	}

	public bool IsHideOrHideInProgress()
	{
		return _visibilityState == VisibilityState.HIDE || _visibilityState == VisibilityState.HIDE_IN_PROGRESS;
	}

	#endregion

	/// <summary>
	/// Sets shown or hidden with no fade and no completion callbacks.
	/// </summary>
	private void SetVisibilityAtOnce(bool bShown)
	{
		_visibilityState = bShown ? VisibilityState.SHOW : VisibilityState.HIDE;
		_fShowProgress = bShown ? 1f : 0f;
		ShowProgress(_fShowProgress);
	}

	/// <summary>
	/// GUI fades run in real time, so they go on while the game time is slowed or stopped.
	/// </summary>
	private float GetFadeStep()
	{
		if (_fFadeTime <= 0f)
		{
			return 1f;
		}
		float deltaTime = Singleton.IsValid ? Singleton.TimeMachine.deltaTimeReal : Time.unscaledDeltaTime;
		return deltaTime / _fFadeTime;
	}
}
