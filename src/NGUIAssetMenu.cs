/*
 * Defines several popups built on BasePopup, each shown by a ShowWindow override that casts the
 * generic PopupParams to its own nested params type and passes those fields to ShowWindowInternal.
 * Button presses reach OnWindowButtonClick and are told apart by the GameObject name.
 * BasePopupProxy stands in for a popup whose prefab is not yet loaded: on show it loads the prefab
 * from Resources behind a LATE_LOAD curtain, hands the instance to the popup manager in its place,
 * shows it and destroys itself. BlockCurtain is that blocking overlay, with a spinner, a
 * type-dependent label and a 30-second self-hide. CantorPopup asks the player to pay for resources
 * or instant completion, sends a server request and applies the change locally.
 * CatapultWorkshopPopup and DebugPopup cover a workshop screen and a set of debug actions.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Placeholder registered under a popup type until the real prefab is loaded; it owns no UI and is
/// destroyed once the loaded popup has replaced it.
/// </summary>
public class BasePopupProxy : BasePopup
{
    /// <summary>
    /// Optional callback, read from the proxy that ReplacePopupProxy returns and called right after
    /// the loaded popup's ShowWindow; a null value skips it.
    /// </summary>
    public PopupLoaded popupLoaded;

    /// <summary>
    /// Prepares the proxy without a prefab: it copies the type and descriptor into the base fields
    /// and starts it in the HIDE state, so the first ShowWindow passes the in-progress guard.
    /// </summary>
    public void InitParameters(PopupManager.PopupDescriprtor descriptor, PopupParams popupParams = null)
    {
        base.popupType = descriptor.ePopupType;
        base.descriptor = descriptor;
        _visibilityState = VisibilityState.HIDE;
        // The proxy has no buttons of its own, so it gets an empty array.
        myButtons = new GameObject[0];
    }

    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);

        // A second show request while the load is still running only logs a warning, so one show
        // never loads two copies of the prefab.
        if (_visibilityState == VisibilityState.SHOW_IN_PROGRESS)
        {
            DebugUtils.LogWarning("Trying to show popup for a second time:" + popupType);
            return;
        }
        _visibilityState = VisibilityState.SHOW_IN_PROGRESS;

        // The coroutine runs on Singleton.Instance, not on this proxy, because LoadPopupAsync
        // destroys the proxy's GameObject before it ends, and Unity stops coroutines owned by a
        // destroyed object.
        Singleton.Instance.StartCoroutine(LoadPopupAsync(showParams));
    }

    /// <summary>
    /// Loads, instantiates and registers a popup ahead of use without showing it or raising a
    /// curtain; the instance is hidden at once and added through AddPopup. If no popup manager
    /// exists by then, the instance is destroyed.
    /// </summary>
    public static IEnumerator PreloadWindowCoroutine(PopupManager.PopupDescriprtor descriptor)
    {
        GameObject go = null;
        // The prefab path is PopupsPath followed by the descriptor's windowName; yielding on the
        // request suspends the coroutine until the asset is loaded.
        ResourceRequest resourceRequest = Resources.LoadAsync(DataManager.PathData.PopupsPath + descriptor.windowName);
        yield return resourceRequest;
        go = Instantiate(resourceRequest.asset) as GameObject;
        // Unity gives clones a "(Clone)" suffix, so the instance is renamed to the asset's name.
        go.name = resourceRequest.asset.name;

        // Registration and hiding wait until the end of the frame in which the instance was
        // created.
        yield return new WaitForEndOfFrame();

        if (go != null && Singleton.GuiManager.Popups != null)
        {
            BasePopup basePopup = go.GetComponent<BasePopup>();
            // Hide(0f) hides with no fade, so the preloaded popup never appears on screen.
            basePopup.Hide(0f);
            Singleton.GuiManager.Popups.LinkPopupToParent(go, descriptor.ePopupType);
            Singleton.GuiManager.Popups.AddPopup(basePopup);
        }
        else if (go != null)
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Replaces this proxy with the real popup: it raises a curtain, loads and instantiates the
    /// prefab, links the instance under its parent, swaps it for the proxy in the manager, then
    /// shows it. The steps run in this order, so the curtain is down before the real window
    /// appears.
    /// </summary>
    private IEnumerator LoadPopupAsync(PopupParams popupParams = null)
    {
        // The curtain is raised here and lowered on both the success and the failure branch, so it
        // never stays up after the load ends.
        bool bShowCurtain = true;
        if (bShowCurtain)
        {
            // LATE_LOAD is one of the curtain types that BlockCurtain shows with no label text,
            // only the spinner.
            Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.LATE_LOAD);
        }

        // The descriptor is fetched again by popupType rather than read from the stored descriptor
        // field.
        PopupManager.PopupDescriprtor descriptor = PopupManager.GetPopupDescriptor(base.popupType);
        GameObject go = null;
        ResourceRequest resourceRequest = Resources.LoadAsync(DataManager.PathData.PopupsPath + descriptor.windowName);
        yield return resourceRequest;
        go = Instantiate(resourceRequest.asset) as GameObject;
        go.name = resourceRequest.asset.name;

        yield return new WaitForEndOfFrame();

        if (go != null && Singleton.GuiManager.Popups != null)
        {
            BasePopup basePopup = go.GetComponent<BasePopup>();
            // The instance starts hidden so it is invisible until ShowWindow runs below.
            basePopup.Hide(0f);
            Singleton.GuiManager.Popups.LinkPopupToParent(go, base.popupType);
            // The manager hands back the proxy it replaced; its popupLoaded callback is still
            // needed, so the proxy is destroyed only after the callback has run.
            BasePopupProxy proxy = Singleton.GuiManager.Popups.ReplacePopupProxy(basePopup, base.popupType, popupParams);

            if (bShowCurtain)
            {
                Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.LATE_LOAD);
            }

            // The real popup receives the same params the proxy was shown with.
            basePopup.ShowWindow(popupParams);

            if (proxy.popupLoaded != null)
            {
                proxy.popupLoaded();
            }
            Destroy(proxy.gameObject);

            // The background mask is raised only if the popup is still showing or about to show
            // once its ShowWindow and the callback have run, and it fades over the params'
            // fFadingTime.
            if (basePopup.IsShowOrShowInProgress())
            {
                Singleton.GuiManager.Popups.ShowBackgroundMask(true, popupParams.fFadingTime, false);
            }
        }
        else
        {
            // With no popup manager there is nowhere to register the instance, so it is destroyed
            // and the curtain lowered.
            if (go != null)
            {
                Destroy(go);
            }

            if (bShowCurtain)
            {
                Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.LATE_LOAD);
            }
        }
    }
}

/// <summary>
/// Full-screen blocking overlay. Each show sets a curtain type that picks the label text, starts
/// the spinner and resets a timer. Update hides the curtain once that timer passes
/// BLOCK_CURTAIN_TIMEOUT.
/// </summary>
public class BlockCurtain : BasePopup
{
    #region Classes

    /// <summary>
    /// Carries the curtain type chosen by the caller; the fade time defaults to 0.2.
    /// </summary>
    public class BlockCurtainParams : PopupParams
    {
        public ECurtainType eCurtainType;

        public BlockCurtainParams(ECurtainType eType, float fadeTime = 0.2f) : base(fadeTime)
        {
            eCurtainType = eType;
        }
    }

    #endregion

    #region Enums

    /// <summary>
    /// ShowWindowInternal gives its own text only to CURTAIN_PROFILE_SYNC,
    /// LEVEL_EDIT_WINDOW_PUBLISH_REPUBLISH and the two SHARE_GAME values, and hides the label for
    /// LATE_LOAD and LATE_LOAD_PAGES. Every other value gets the default wait text.
    /// </summary>
    public enum ECurtainType
    {
        CURTAIN_DEFAULT = 0,
        CURTAIN_SEARCH_BATTLE = 1,
        CURTAIN_PROFILE_SYNC = 2,
        PROMOTE_LEVEL = 5,
        RESTORE_PURCHASES = 8,
        WAIT_FOR_DEEP_PUSH = 9,
        PROFILE_WINDOW_BLOCK_USER = 11,
        REPORT_WINDOW_SEND = 12,
        SHARE_WINDOW_SEND = 13,
        ADS_MANAGER_SHOW_ADS = 16,
        ADS_MANAGER_SHOW_VIDEO = 18,
        SHOPPING_MALL_TRY_TO_BUY_IN_APP = 19,
        LEVEL_WINDOW_PUBLISH_REPUBLISH = 20,
        LEVEL_WINDOW_AUTO_PUBLISH = 21,
        LEVEL_WINDOW_ON_UNPUBLISH = 23,
        LEVEL_EDIT_WINDOW_PUBLISH_REPUBLISH = 24,
        LOGIN_WINDOW_CREATE_USER = 30,
        LOGIN_WINDOW_PLAYED_BEFORE_LOGIN = 31,
        LOGIN_WINDOW_SECURE_ACCOUNT = 32,
        LOGIN_WINDOW_FACEBOOK_CREATE_LOGIN = 34,
        SHARE_GAME_ON_FACEBOOK = 35,
        SHARE_GAME_ON_TWITTER = 36,
        WAIT_FOR_LOGIN_BEFORE_PUSH_HANDLE = 52,
        LATE_LOAD = 53,
        LATE_LOAD_PAGES = 54,
        WAIT_FOR_REPLAY = 55,
        WAIT_FOR_PROFANITY_CHECK = 56,
        GET_USER_PROFILE = 57
    }

    #endregion

    #region Constants

    /// <summary>
    /// Seconds of showing after which Update hides the curtain on its own.
    /// </summary>
    private const float BLOCK_CURTAIN_TIMEOUT = 30f;

    #endregion

    #region Fields

    public GameObject infoLabel;

    /// <summary>
    /// Type from the latest show; GetCurtainType still returns it after the curtain is hidden.
    /// </summary>
    private ECurtainType _currentCurtainType;
    /// <summary>
    /// Time accumulated by Update while shown, reset to zero at each show.
    /// </summary>
    private float _fCurtainShowTime = 0f;

    /// <summary>
    /// Spinner object; rotation is turned on in ShowWindowInternal and off in HideInternal.
    /// </summary>
    public GameObject RotateCircle;

    #endregion
    
    #region Unity

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion

    #region Public

    public override void ShowWindow(BasePopup.PopupParams showParams)
    {
        base.ShowWindow(showParams);

        // Both casts require showParams to be a BlockCurtainParams; any other PopupParams subtype
        // throws InvalidCastException.
        ShowWindowInternal(((BlockCurtainParams)showParams).fFadingTime, ((BlockCurtainParams)showParams).eCurtainType);
    }

    #endregion

    #region Protected

    /// <summary>
    /// Stores the type, starts the spinner, picks a localisation key for the label and restarts the
    /// timeout count.
    /// </summary>
    protected void ShowWindowInternal(float fFadeTime, ECurtainType eType)
    {
        base.ShowWindowInternal(fFadeTime);

        _currentCurtainType = eType;

        RotateCircle.GetComponent<RotateBehaviour>().EnableRotate(true);

        //-- Set info text
        string sInfoTextKey = string.Empty;
        // For example, CURTAIN_PROFILE_SYNC yields "POPBLOCKSYNC", while an unlisted value such as
        // RESTORE_PURCHASES falls through to default and yields "POPBLOCKWAIT".
        switch (_currentCurtainType)
        {
            case ECurtainType.CURTAIN_PROFILE_SYNC:
                sInfoTextKey = "POPBLOCKSYNC";
                break;

            // The two late-load types map to an empty key, so the label is switched off below and
            // only the spinner shows.
            case ECurtainType.LATE_LOAD:
                sInfoTextKey = string.Empty;
                break;

            case ECurtainType.LATE_LOAD_PAGES:
                sInfoTextKey = string.Empty;
                break;

            case ECurtainType.LEVEL_EDIT_WINDOW_PUBLISH_REPUBLISH:
                sInfoTextKey = "TUTPUBLISH";
                break;

            case ECurtainType.SHARE_GAME_ON_FACEBOOK:
                sInfoTextKey = "TUTFACEBOOK";
                break;

            case ECurtainType.SHARE_GAME_ON_TWITTER:
                sInfoTextKey = "TUTTWITTER";
                break;

            case ECurtainType.CURTAIN_DEFAULT:
            default:
                sInfoTextKey = "POPBLOCKWAIT";
                break;
        }

        // The label is activated only when a key was chosen; an empty key deactivates it, so text
        // from a previous show cannot linger.
        if (sInfoTextKey != string.Empty)
        {
            infoLabel.SetActive(true);
            infoLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(sInfoTextKey, true);
        }
        else
        {
            infoLabel.SetActive(false);
        }
        //-----
        _fCurtainShowTime = 0f;
    }

    /// <summary>
    /// The spinner stops before the base hide starts its fade.
    /// </summary>
    protected override void HideInternal(float fFadeTime)
    {
        RotateCircle.GetComponent<RotateBehaviour>().EnableRotate(false);

        base.HideInternal(fFadeTime);
    }

    /// <summary>
    /// Counts real delta time while shown or showing, and hides the curtain once the count passes
    /// the timeout.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (IsShowOrShowInProgress())
        {
            _fCurtainShowTime += Singleton.TimeMachine.deltaTimeReal;

            float fBlockCurtainTimeout = BLOCK_CURTAIN_TIMEOUT;
            // The comparison is strict: at exactly 30 s nothing happens, and the first frame past
            // 30 s calls Hide(0.2f). The count is reset only at the next show.
            if (_fCurtainShowTime > fBlockCurtainTimeout)
            {
                Hide(0.2f);
            }
        }
    }

    /// <summary>
    /// Lets callers check which operation the curtain is blocking for.
    /// </summary>
    public ECurtainType GetCurtainType()
    {
        return _currentCurtainType;
    }

    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);
    }

    #endregion
}

/// <summary>
/// Confirmation popup for paid actions. The mode decides the title, the message and the target
/// room. The price comes from PriceBonusData, with an icon for its resource type. A confirmed
/// purchase sends a request and applies the change locally, and every hide reports the outcome
/// through OnExchangeComplete.
/// </summary>
public class CantorPopup : BasePopup
{
    /// <summary>
    /// EXCHANGE buys missing resources. FREE_BUILDER, BOOST and the three IMMEDIATLY_FINISH modes
    /// pay to speed up or complete work.
    /// </summary>
    public enum CantorPopupMode
    {
        EXCHANGE = 0,
        FREE_BUILDER = 1,
        BOOST = 2,
        IMMEDIATLY_FINISH_BUILDING = 3,
        IMMEDIATLY_FINISH_PRODUCTION = 4,
        IMMEDIATLY_FINISH_UPGRADE = 5
    }

    /// <summary>
    /// Mode plus price data; Pdb supplies the price, price type, value and value type used by the
    /// popup.
    /// </summary>
    public class CantorPopupParams : PopupParams
    {
        public CantorPopupMode PopupMode;
        public PriceBonusData Pdb;

        public CantorPopupParams(CantorPopupMode mode, PriceBonusData pdb, float fadeTime = 0.2f)
            : base(fadeTime)
        {
            Pdb = pdb;
            PopupMode = mode;
        }
    }

    public delegate void CantorExchangeDelegate(bool success);
    /// <summary>
    /// The empty delegate means the event is never null, so HideInternal can invoke it with no
    /// subscribers.
    /// </summary>
    public event CantorExchangeDelegate OnExchangeComplete = delegate { };

    //Model
    private bool _blWindowCloseResult = false;

    public GameObject TitleLabel;
    public GameObject MessageLabel;
    public tk2dSprite CostIco;
    public TextFieldExtension CostLabel;
    private CantorPopupMode _popupMode;
    private PriceBonusData _pdb;

    /// <summary>
    /// Room the purchase acts on. EXCHANGE and IMMEDIATLY_FINISH_PRODUCTION never set it, and the
    /// BOOST and finish modes set it only when a room is selected in edit; otherwise it keeps its
    /// value from an earlier show.
    /// </summary>
    private DataManager.CastleDataManager.CastleData.RoomData _roomRef;


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);

        ShowWindowInternal(((CantorPopupParams)showParams).PopupMode, ((CantorPopupParams)showParams).Pdb, ((CantorPopupParams)showParams).fFadingTime);
    }

    /// <summary>
    /// Resets the close result to false on every show, so a hide without a confirmed purchase
    /// reports false.
    /// </summary>
    protected void ShowWindowInternal(CantorPopupMode mode, PriceBonusData pdb, float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);

        _pdb = pdb;
        _popupMode = mode;
        _blWindowCloseResult = false;

        switch (mode)
        {
            case CantorPopupMode.EXCHANGE:
                string resourceName = "";
                // Gold and mana get a localised name; any other value type leaves resourceName
                // empty.
                switch (pdb.ResourceTypeOfValue)
                {
                    case PriceBonusData.ResourceType.GOLD:
                        resourceName = Singleton.TextManager.GetText("RESOURCENAMEGOLD");
                        break;
                    case PriceBonusData.ResourceType.MANA:
                        resourceName = Singleton.TextManager.GetText("RESOURCENAMEMANA");
                        break;
                }

                TitleLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("BUYMISSRES1") + resourceName.ToLower(), true);
                // With Value 150 and a localised gold name "Gold", the message reads the
                // BUYMISSRES2 text followed by " 150 gold?".
                MessageLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("BUYMISSRES2") + " " + pdb.Value.ToString() + " " + resourceName.ToLower() + "?", true);
                break;

            case CantorPopupMode.FREE_BUILDER:
                TitleLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_4"), true);
                MessageLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_4"), true);
                // FREE_BUILDER targets the room returned by GetMostAdvancedInConstructionRoomData.
                _roomRef = Singleton.CastleManager.GetMostAdvancedInConstructionRoomData();
                break;

            case CantorPopupMode.BOOST:
                TitleLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_18"), true);
                MessageLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_8"), true);
                // BOOST targets the room selected in edit, found by name in the castle data
                // viewer.
                if(Singleton.CastleManager.GetSelectedRoomInEdit() != null)
                    _roomRef = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(Singleton.CastleManager.GetSelectedRoomInEdit().GetRoomName());
                break;

            case CantorPopupMode.IMMEDIATLY_FINISH_BUILDING:
            case CantorPopupMode.IMMEDIATLY_FINISH_PRODUCTION:
            case CantorPopupMode.IMMEDIATLY_FINISH_UPGRADE:
                TitleLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_19"), true);
                MessageLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_9"), true);
                if (Singleton.CastleManager.GetSelectedRoomInEdit() != null)
                    _roomRef = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(Singleton.CastleManager.GetSelectedRoomInEdit().GetRoomName());
                break;
        }

        _popupMode = mode;

        // The icon follows the price's resource type; types other than gold, mana and ruby leave
        // the sprite as it was.
        switch (_pdb.ResourceTypeOfPrice)
        {
            case PriceBonusData.ResourceType.GOLD:
                Usefull.Sprite.ChangeSprite(CostIco, "gold");
                break;
            case PriceBonusData.ResourceType.MANA:
                Usefull.Sprite.ChangeSprite(CostIco, "mana");
                break;
            case PriceBonusData.ResourceType.RUBY:
                Usefull.Sprite.ChangeSprite(CostIco, "ruby");
                break;
        }
        // The price text is written with a width update, then the parent container realigns its
        // controls to fit the new width.
        CostLabel.SetTextAndUpdateControlWidth(_pdb.Price.ToString(), 10f, CostLabel.gameObject);
        CostLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls(false);
    }

    /// <summary>
    /// Only "BuyResources" is handled here; all other names go to the base handler alone.
    /// </summary>
    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);

        switch (button.name)
        {
            case "BuyResources":
                // The purchase goes ahead only if IDecideToBuyThisPreciousPriceBonusData returns
                // true. Each mode then posts a request with null callbacks and applies the same
                // change locally at once, without waiting for a reply.
                if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(_pdb))
                {

                    switch (_popupMode)
                    {
                        case CantorPopupMode.EXCHANGE:
                            Usefull.Request.PostExchangeResources(_pdb.Price, _pdb.ResourceTypeOfValue.ToString(), _pdb.Value, null, null);
                            break;
                        case CantorPopupMode.FREE_BUILDER:
                            {
                                // The remaining minutes are read before
                                // ImmediatelyCompleteRoomConstruction, so the request carries the
                                // time that was left.
                                double minutesRemaining = Singleton.CastleManager.GetRemainingRoomConstructionTime(_roomRef).TotalMinutes;
                                Usefull.Request.PostFinishBuildingImmediately(_roomRef.Name, _pdb.Price, minutesRemaining, null, null);
                                Singleton.CastleManager.ImmediatelyCompleteRoomConstruction(_roomRef);
                            } break;
                        case CantorPopupMode.BOOST:
                            Usefull.Request.PostBoostProduction(_roomRef.Name, _pdb.Price, null, null);
                            Singleton.CastleManager.BoostProduction(_roomRef);
                            break;
                        case CantorPopupMode.IMMEDIATLY_FINISH_BUILDING:
                            {
                                double minutesRemaining = Singleton.CastleManager.GetRemainingRoomConstructionTime(_roomRef).TotalMinutes;
                                Usefull.Request.PostFinishBuildingImmediately(_roomRef.Name, _pdb.Price, minutesRemaining, null, null);

                                Singleton.CastleManager.ImmediatelyCompleteRoomConstruction(_roomRef);
                            }
                            break;
                        case CantorPopupMode.IMMEDIATLY_FINISH_PRODUCTION:
                            {
                                // Production time comes back as a double from
                                // GetTotalProductionTime, while the other modes take TotalMinutes
                                // from a TimeSpan.
                                double minutesRemaining = Singleton.ProjectileManager.GetTotalProductionTime();
                                Usefull.Request.PostFinishAmmoProduction(_pdb.Price, minutesRemaining, null, null);

                                Singleton.ProjectileManager.ImmediatelyFinishProduction();
                            }
                            break;
                        case CantorPopupMode.IMMEDIATLY_FINISH_UPGRADE:
                            {
                                double minutesRemaining = Singleton.ProjectileManager.GetResearchRemainingTime().TotalMinutes;
                                Usefull.Request.PostFinishResearchProjectileImmediately(_pdb.Price, minutesRemaining, null, null);

                                Singleton.ProjectileManager.ImmediateFinishResearch();
                            }
                            break;
                    }

                    // Setting the result before Hide lets HideInternal report true to
                    // OnExchangeComplete.
                    _blWindowCloseResult = true;
                    GetComponent<BasePopup>().Hide(0.2f);
                }
                else
                {
                    // When the purchase check fails, the popup stays open and the result stays
                    // false.
                    switch (_popupMode)
                    {
                        case CantorPopupMode.EXCHANGE:
                            _blWindowCloseResult = false;
                            break;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// The event fires after the base hide on every hide. Closing without buying, for example,
    /// reports false.
    /// </summary>
    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal(fadingTime);
        OnExchangeComplete(_blWindowCloseResult);
    }
}

/// <summary>
/// Popup for a catapult workshop room. Each show stores the room, titles the window with the room's
/// level and resets the hint and production containers; while the production container is visible,
/// Update keeps the hard-cost label in step.
/// </summary>
public class CatapultWorkshopPopup : BasePopup
{
    public class CatapultWorkshopPopupParams : PopupParams
    {
        public DataManager.CastleDataManager.CastleData.RoomData CatapultWorkshopRef;

        public CatapultWorkshopPopupParams(DataManager.CastleDataManager.CastleData.RoomData CatapultWorkshopReference, float fadeTime = 0.2f)
            : base(fadeTime)
        {
            CatapultWorkshopRef = CatapultWorkshopReference;
        }
    }

	public GameObject HintContainer;
	public GameObject ProductionContainer;

    public BaseButton healthButton;
    public BaseButton rangeButton;
    public BaseButton capacityButton;
    public TextFieldExtension timeToGo;
    public TextFieldExtension upgradeLabel;

    public tk2dSprite upgradedIco;
    public TextFieldExtension HardCostLabel;

    /// <summary>
    /// Room from the most recent show; it is replaced on every ShowWindowInternal.
    /// </summary>
    public DataManager.CastleDataManager.CastleData.RoomData catapultRoomRef;

    #region Unity

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region Public

    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);

        ShowWindowInternal(((CatapultWorkshopPopupParams)showParams).CatapultWorkshopRef, ((CatapultWorkshopPopupParams)showParams).fFadingTime);
    }

    /// <summary>
    /// The title is the ROOM_CATAPULTWORKSHOP text, then "(", the LEVELINFO text, the level and
    /// ")"; at level 3 it ends in "3)".
    /// </summary>
    protected void ShowWindowInternal(DataManager.CastleDataManager.CastleData.RoomData catapultWorkshopRef, float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);

        this.catapultRoomRef = catapultWorkshopRef;

        popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("ROOM_CATAPULTWORKSHOP") + "(" + Singleton.TextManager.GetText("LEVELINFO") + catapultWorkshopRef.Level + ")", true);

        PrepareWindow();
    }

    /// <summary>
    /// While the production container shows, the label is rewritten only when its text differs from
    /// the cost, which saves a width update and realign on most frames.
    /// </summary>
    protected override void Update()
    {
        base.Update();

		if (ProductionContainer.GetComponent<BaseControlContainer>().IsShow())
		{
            int hardCost = 0;
			// The label's TextMesh text must parse as an integer; int.Parse throws FormatException
			// otherwise.
			if (hardCost != int.Parse(HardCostLabel.gameObject.GetComponent<TextMesh>().text))
			{
				HardCostLabel.SetTextAndUpdateControlWidth(hardCost.ToString(), 10f, HardCostLabel.gameObject);
				HardCostLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls(false);
			}
		}
    }

    /// <summary>
    /// Runs the container calls in a fixed order: production is initialised, deactivated, shown and
    /// hidden, while the hint is hidden and then shown. The last calls leave the hint container
    /// shown and the production container hidden.
    /// </summary>
    public void PrepareWindow()
    {
		ProductionContainer.GetComponent<BaseControl>().InitControl(false);
		ProductionContainer.GetComponent<BaseControl>().Activate(false);
		HintContainer.GetComponent<BaseControl>().Hide(0.2f);

		ProductionContainer.GetComponent<BaseControl>().Show(0.2f);
		ProductionContainer.GetComponent<BaseControl>().Hide(0.2f);
		HintContainer.GetComponent<BaseControl>().Show(0.2f);
    }

	/// <summary>
	/// Builds a compact duration, leaving out zero days, hours and minutes: 1 h 0 m 5 s gives "1h
	/// 5s" and 90 s gives "1m 30s". Seconds are added whenever they are not negative, so a zero
	/// span gives "0s".
	/// </summary>
	public void SetRemainingTime(System.TimeSpan remainingTime)
	{
		string s = "";
		if (remainingTime.Days != 0)
			s = s + remainingTime.Days + "d ";
			
		if (remainingTime.Hours != 0)
			s = s + remainingTime.Hours + "h ";
		
		if (remainingTime.Minutes != 0)
			s = s + remainingTime.Minutes + "m ";
			
		if (remainingTime.Seconds >= 0)
			s = s + remainingTime.Seconds + "s";
			
		timeToGo.SetTextOnLabel(s, true);
	}

    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal(fadingTime);
    }

    #endregion

    #region Private

    /// <summary>
    /// Maps an upgrade type to a sprite name; RANGE uses "CatapultStrength", and any unlisted type
    /// yields an empty string.
    /// </summary>
    private string GetSpriteNameFromUpgradeType(CatapultManager.CatapultUpgradeType type)
    {
        switch (type)
        {
            case CatapultManager.CatapultUpgradeType.CAPACITY:
                return "CatapultCapacity";
            case CatapultManager.CatapultUpgradeType.HEALTH:
                return "CatapultHealth";
            case CatapultManager.CatapultUpgradeType.RANGE:
                return "CatapultStrength";
        }
        return String.Empty;
    }

    private void HandleInstantFinish()
    {
    }

    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);

        switch (button.name)
        {
            case "InstantFinish":

                break;
            default:
                break;
        }
    }

    #endregion
}

/// <summary>
/// Developer popup whose buttons trigger test actions. Most actions pair a server request with the
/// matching local change, and some also hide the popup or change scene.
/// </summary>
public class DebugPopup : BasePopup
{
    public BaseControlContainer ButtonContainer;

    /// <summary>
    /// Fills myButtons before base.Start runs: every BaseButton under ButtonContainer, with the
    /// popup's close button in the extra last slot. Five buttons give an array of six, with the
    /// close button at index 5. Without a container the array is left as it was.
    /// </summary>
    protected override void Start()
    {
        if (ButtonContainer != null)
        {
            BaseButton[] aButtons = ButtonContainer.GetComponentsInChildren<BaseButton>();
            myButtons = new GameObject[aButtons.Length + 1];
            for (int i = 0; i < aButtons.Length; i++)
            {
                myButtons[i] = aButtons[i].gameObject;
            }
            myButtons[myButtons.Length - 1] = popupBaseControls.GetComponent<PopupBaseControl>().popupCloseButton;
        }

        base.Start();
    }
    public override void ShowWindow(PopupParams showParams)
    {
        base.ShowWindow(showParams);

        // showParams must be a DebugParams, or the cast throws InvalidCastException.
        ShowWindowInternal(((DebugParams)showParams).fFadingTime);
    }

    protected override void ShowWindowInternal(float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);
    }

    protected override void OnWindowButtonClick(GameObject button)
    {
        base.OnWindowButtonClick(button);

        switch (button.name)
        {
            case "_closeButton":
                Hide(0.2f);
                break;

            // Skips the tutorial only if a TutorialManager exists in the scene; otherwise the
            // press does nothing.
            case "TutorialSkipButton":

                TutorialManager tutorialManager = GameObject.FindObjectOfType<TutorialManager>();
                if (tutorialManager != null)
                {
                    tutorialManager.SkipTutorialToPhase(TutorialManager.ETutorialState.TUTORIAL_END);
                }
                break;

            case "FinishBuildingsButton":

                Singleton.CastleManager.DebugFinishAllConstructions();

                break;

            // Sends a castle change request with null callbacks and closes the popup; the local
            // castle is not touched here.
            case "SetMediumCastleButton":

                Usefull.Request.PostCastleChange("MIDRANGE",null,null);
                Hide(0.2f);
                break;

            case "SetHighEndCastleButton":

                Usefull.Request.PostCastleChange("HIGHEND", null, null);
                Hide(0.2f);
                break;

            // Each projectile button sends its debug request with null callbacks and applies the
            // same change locally right away.
            case "AddAllProjectilesButton":
                Usefull.Request.GetDebugAddProjectiles(null, null);
                Singleton.ProjectileManager.DebugAddAllAmmo(10);
                break;

            case "ClearAllProjectilesButton":
                Usefull.Request.GetDebugRemoveProjectiles(null, null);
                Singleton.ProjectileManager.DestroyAllProjectiles();
                break;
            case "UpgradeProjectilesButton":
                Usefull.Request.GetDebugUpgradeProjectiles(null, null);
                Singleton.ProjectileManager.DebugUpgradeAllProjectiles();
                break;
            case "DowngradeProjectilesButton":
                Usefull.Request.GetDebugDowngradeProjectiles(null, null);
                Singleton.ProjectileManager.DebugDownGradeAllProjectiles();
                break;
            // The popup closes and the search curtain goes up before the random battle request;
            // the BattleUserLogic callbacks handle the reply.
            case "buttonBattle":
                Hide(0.2f);
                Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
                Usefull.Request.PostStartBattle("random", string.Empty, BattleUserLogic.OnBattleUserDataComplete, BattleUserLogic.OnBattleUserDataError);
                break;

            // Sets the castle source to the profile and the battle type to TEST. It then builds
            // enemy data from the player's own id, name and profile name, with "No clan" and zero
            // values, before switching to the battle scene.
            case "TestMyCaste":
                Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
                Singleton.BattleManager.BattleType = BattleManager.BattleTypeEnum.TEST;

                {
                    BasicEnemyUserData basicEnemyUserData = BasicEnemyUserData.FabricateBaseEnemyUserData(
                        Singleton.DataManager.Credentials.Id,
                        Singleton.DataManager.Credentials.Name,
						Singleton.DataManager.ProfileManager.Viewer.GetPlayerName(),
                        "No clan",
                        string.Empty,
                        0,
                        0,
                        0,
                        0,
                        0);
                    Singleton.BattleManager.SetEnemyProfileData(basicEnemyUserData, 0, string.Empty);
                }

                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE);
                
                break;

            case "buttonFind":
                Hide(0.2f);
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.FIND_USER_POPUP, new FindUserPopup.FindUserParams(0.2f));
                break;

            case "StopTimerButton":
                Singleton.BattleManager.EnableTimer(false);
                break;

            // Adds 5000 hard currency on the server and the same amount locally.
            case "CheatButton":
                Usefull.Request.PostDebugAddGems(5000, null, null);
                Singleton.ResourceManager.AddHardCurrency(5000);
                break;

            // Flips the server profile-update flag and shows its new state on the button's label,
            // if the button has one.
            case "UpdateServerButton":
                Singleton.ServerManager.debugUpdateProfile = !Singleton.ServerManager.debugUpdateProfile;
                TextFieldExtension label = button.GetComponentInChildren<TextFieldExtension>();
                if (label != null)
                {
                    if (Singleton.ServerManager.debugUpdateProfile)
                    {
                        label.SetTextOnLabel("UPDATE SERVER: ON", true);
                    }
                    else
                    {
                        label.SetTextOnLabel("UPDATE SERVER: OFF", true);
                    }
                }
                break;

            // Sends a custom exception to Crashlytics.
            case "CrashButton":
                Fabric.Crashlytics.Crashlytics.RecordCustomException("Test exception", "Test reason", "empty");
                break;
            case "VideoAdButton":
                    Singleton.AdsManager.TryToShowVideoAd();
                break;

            default:
                break;
        }
    }

    #region Classes

    /// <summary>
    /// Carries only the fade time, which defaults to 0.2.
    /// </summary>
    public class DebugParams : PopupParams
    {
        public DebugParams(float fadeTime = 0.2f)
            : base(fadeTime)
        {
        }
    }

    #endregion
}
