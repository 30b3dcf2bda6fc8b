using UnityEngine;
using static Usefull;

//! Basic, mandatory popup class. Contains methods needed by any popup class to use PopupManager properly.
public class BasePopup : BaseControlContainer
{
    //! Class is containing params used while showing this popup
    public class PopupParams
    {
        public float fFadingTime; //!<Fading time in seconds.

        public PopupParams(float fadeTime)
        {
            fFadingTime = fadeTime;
        }
    };

    /// Determine if banner should be visible or not by current popup
    public enum BannerVisiblity
    {
        ALWAYS_VISIBLE,     //Keep banner always visible
        BIG_SCREEN_VISIBLE, //Only show bannver only on big-screen control (like gallery view, map view)
        NOT_VISIBLE         //Banner should not be visible
    }

    public GameObject[] myButtons;                                      //! Array of buttons used in this popup.
    public GameObject popupBaseControls;                                //! Reference to the PopupBaseControls

    public PopupManager.EPopupType popupType;                           //! Selectable type of popup - need it to retrieve popup descriptor
    public PopupManager.PopupDescriprtor descriptor;                    //! Descriptor is containing all parameters of popup - important all of then.

    protected bool _bHasFocus = false;             //! Is in focus - media controls works only if the popup is on the top of the stack.
    public bool maskEnable = true;                 //! Hide the background mask when this popup hides
    protected bool _bEnableSelfHiding = true;      //! Set it to "Enable self hidding" while instantiating window

    protected bool _bWindowWasHidedOnUserDemand = true;                  //! The window was hided because used clicked bar button or pressed Escape

    public string BaseLayer { get; private set; }

    /////////////////////////////////////////////////////////
    protected override void Awake()
    {
        // The descriptor is fetched before base.Awake so that it is already set while the base
        // class initialises.
        descriptor = PopupManager.GetPopupDescriptor(popupType);
        base.Awake();

        // BaseLayer keeps the layer name this popup had when it woke.
        BaseLayer = LayerMask.LayerToName(gameObject.layer);
    }

    protected override void Start()
    {
        base.Start();

        // Cleared again in ShowWindowInternal and set only in OnUserClosePopup.
        _bWindowWasHidedOnUserDemand = false;

        // Obtain refrences to every window buttons
        foreach (GameObject button in myButtons)
        {
            // Entries without a BaseButton component are skipped and get no click handlers.
            BaseButton myButton = button.GetComponent<BaseButton>();
            if ( myButton != null )
            {
                myButton.OnClickAction += OnWindowButtonClick;
                myButton.OnGreyedOutClickAction += OnWindowGreyedOutButtonClick;
            }
        }

        // Initialize common popup controls
        if (popupBaseControls != null)
        {
            popupBaseControls.GetComponent<PopupBaseControl>().InitWindowBaseControls();
            // The close request from the base controls is routed to OnUserClosePopup, which is
            // removed again in OnDestroy.
            popupBaseControls.GetComponent<PopupBaseControl>().OnUserClosePopupEvent += OnUserClosePopup;
        }
        else if (GetType() != typeof(BasePopupProxy))
        {
            // BasePopupProxy is allowed to have no base controls, so it gets no warning.
            DebugUtils.LogWarning("Popup doesn't have base controls | Popup Name = " + name);
        }
    }

    protected override void OnDestroy()
    {
        if (popupBaseControls != null)
        {
            popupBaseControls.GetComponent<PopupBaseControl>().OnUserClosePopupEvent -= OnUserClosePopup;
        }

        //Unregister buttons action
        foreach (GameObject button in myButtons)
        {
            // Buttons may already be destroyed when this runs, so null entries are skipped.
            if (button == null)
                continue;
            BaseButton myButton = button.GetComponent<BaseButton>();
            if (myButton != null)
            {
                myButton.OnClickAction -= OnWindowButtonClick;
                myButton.OnGreyedOutClickAction -= OnWindowGreyedOutButtonClick;
            }
        }

        base.OnDestroy();
    }

    /// Function to show popup. Use in child class to show desired popup - this function won't work for you
    public virtual void ShowWindow(BasePopup.PopupParams showParams)
    {
    }

    /// Internal function. Show popup and update its controls.
    protected virtual void ShowWindowInternal(float fadingTime)
    {
        //Default implementation.
        Show(fadingTime);

        // Unlike Start, this uses popupBaseControls with no null check, so a shown popup must have
        // it.
        popupBaseControls.GetComponent<PopupBaseControl>().RefreshCloseButton();

        // The flag is reset on every show so it reflects only the latest close.
        _bWindowWasHidedOnUserDemand = false;

        LogPopupShowBIEvent();
    }

    //! Override this function to implement custom internal hiding implementation
    protected override void HideInternal(float fadingTime)
    {
        //to prevent weird behaviours
        if (GetVisibilityState() == VisibilityState.HIDE)
        {
            // An already hidden popup returns early, so the manager and the background mask are
            // not notified twice.
            return;
        }

        if (Singleton<GuiManager>.Instance.Popups != null)
        {
            // The popup manager is told before the hide starts; PopupHided follows when the hide
            // completes.
            Singleton<GuiManager>.Instance.Popups.HidePopup(this);
        }

        base.HideInternal(fadingTime);

        if (Singleton<GuiManager>.Instance.Popups != null && maskEnable)
        {
            // The background mask is hidden only when maskEnable is set.
            Singleton<GuiManager>.Instance.Popups.ShowBackgroundMask(false, fadingTime);
        }
    }

    //! Override this function to add custom behaviour in content hiding completion
	protected override void OnHideCompleted()
	{
        //default implementation, in case some custom script will override OnHideCompleted, never forget to call it base.OnHideCompleted()
		base.OnHideCompleted ();

        if (Singleton<GuiManager>.Instance.Popups != null)
        {
            // Tells the manager that the hide has finished; overrides must call the base to keep
            // this.
            Singleton<GuiManager>.Instance.Popups.PopupHided(this);
        }
    }

    //! Event that should be handled in controllers by popups that can be hidden using OnClosePopup.
    protected virtual void OnUserClosePopup()
    {
        // With self-hiding off, a user close request is ignored here and a subclass has to handle
        // it.
        if (_bEnableSelfHiding)
        {
            // The flag is set before Hide so that the hide steps can tell a user close apart.
            _bWindowWasHidedOnUserDemand = true;
            Hide();
        }
    }

    //! Simple function to link params with the class
    public virtual void SetPopUpParams(params object[] paramsList)
    {
    }

    #region OnFocusGain/OnFocusLost Events

    //! Event called by popup manager, this popup has been moved to the top of the stack
    public void OnFocusGain()
    {
        // Repeated gain notifications are ignored, so OnFocusGainInternal runs only on a change.
        if (_bHasFocus)
            return;

        _bHasFocus = true;
        OnFocusGainInternal();
    }

    //! Override this method to implement custom OnFocusGain behaviour
    public virtual void OnFocusGainInternal()
    {
        //nothing passed
    }

    //! Event called by popup manager, this popup has been moved below an other popup, from now this popup is in background
    public void OnFocusLost()
    {
        // Repeated loss notifications are ignored, so OnFocusLostInternal runs only on a change.
        if (!_bHasFocus)
            return;

        _bHasFocus = false;
        OnFocusLostInternal();
    }

    //! Override this method to implement custom OnFocusLost behaviour
    public virtual void OnFocusLostInternal()
    {
         //nothing passed
    }

    #endregion	

    //! Button click event
    protected virtual void OnWindowButtonClick(GameObject button)
    {
        if (IsEnabled() == false)
            return;
    }

    //! Button greyed out click event
    protected virtual void OnWindowGreyedOutButtonClick(GameObject button)
    {
        if (IsEnabled() == false)
            return;
    }

    private void LogPopupShowBIEvent()
    {
        // Every popup type needs a case; block curtain, story text and video window log nothing on
        // purpose.
        switch (popupType)
        {
            case PopupManager.EPopupType.AMMO_STORAGE_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.AMMO_STORAGE, null, null, 1);
                break;
            case PopupManager.EPopupType.ARMORY_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.ARMORY, null, null, 1);
                break;
            case PopupManager.EPopupType.BLOCK_CURTAIN:
                break;
            case PopupManager.EPopupType.CANTOR_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.CANTOR, null, null, 1);
                break;
            case PopupManager.EPopupType.CATAPULT_WORKSHOP_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.CATAPULT_WORKSHOP, null, null, 1);
                break;
            case PopupManager.EPopupType.DEBUG_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.DEBUG, null, null, 1);
                break;
            case PopupManager.EPopupType.FIND_USER_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.FIND_USER, null, null, 1);
                break;
            case PopupManager.EPopupType.INFO_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.INFO, null, null, 1);
                break;
            case PopupManager.EPopupType.LABORATORY_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.LABORATORY, null, null, 1);
                break;
            case PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.MAP_SLOT_CONTEXT, null, null, 1);
                break;
            case PopupManager.EPopupType.MESSAGE_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.MESSAGE, null, null, 1);
                break;
            case PopupManager.EPopupType.NOTIFICATION_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.NOTIFICATION, null, null, 1);
                break;
            case PopupManager.EPopupType.PROFILE_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.PROFILE, null, null, 1);
                break;
            case PopupManager.EPopupType.SHOP_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.SHOP, null, null, 1);
                break;
            case PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP:
                break;
            case PopupManager.EPopupType.SUMMARY_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.BATTLE_SUMMARY, null, null, 1);
                break;
            case PopupManager.EPopupType.UPGRADE_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.UPGRADE, null, null, 1);
                break;
            case PopupManager.EPopupType.USERNAME_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.USERNAME, null, null, 1);
                break;
            case PopupManager.EPopupType.VIDEO_WINDOW:
                break;
            case PopupManager.EPopupType.DEFENCE_RAPORT_POPUP:
                Singleton<BIManager>.Instance.LogEvent(BIManager.POPUP_OPENED_BAEVENT.DEFENCE_RAPORT, null, null, 1);
                break;
            default:
                // Types without a case reach here and are only reported as an error, with no event
                // logged.
                DebugUtils.LogError("Undefined popup! Please add BI log to all popups!");
                break;
        }
    }
}
