/*
 * Tracks every popup window under this object, decides which one may be on screen, and queues the
 * rest. A popup is registered either as a scene child at Start or as a lazily loaded proxy made by
 * ShowPopup, and each one sits in allPopups and, unless it is a bar, in allPopupsExceptBars.
 * ShowPopup shows a popup at once only when no non-bar popup of the same or a higher EPopupLevel
 * is showing; otherwise the popup goes to the back of popupsList, and PopupHided later moves the
 * head of that queue onto the screen. After popups change, ShowBackgroundMask recomputes the
 * foremost popup, which drives the dimming mask, the GUI_MENU layer, and focus gain and loss.
 * GetLabelBounds measures text by copying a label's settings onto an off-screen reference label.
 */
using System;
using System.Collections.Generic;
using static Usefull;
using Color = UnityEngine.Color;
using UnityEngine;

public class PopupManager : BaseControlContainer
{
	/// <summary>
	/// Declaration order is the priority: every level check compares levels with &gt;=, so
	/// LEVEL_BARS ranks lowest and LEVEL_CURTAIN ranks above every other level.
	/// </summary>
	public enum EPopupLevel
	{
		LEVEL_BARS, // bottomBar, topBar and ammoTip
		LEVEL_0, // Blackout
		LEVEL_1, // About, Settings
		LEVEL_2, // Highscores, Reward   
		LEVEL_3, // dialogLevel1
		LEVEL_4, // dialogLevel2
		LEVEL_5, // StartBox
		LEVEL_6, // Home
		LEVEL_CURTAIN, // BlockCurtain
	}
	
	/// <summary>
	/// GetPopupDescriptor has no case for VIDEO_WINDOW, so it gets an empty descriptor, and
	/// ShowPopup returns without showing it when no instance is registered.
	/// </summary>
	public enum EPopupType
	{
		BLOCK_CURTAIN          					= 0,
		MESSAGE_POPUP          					= 1,
		SHOP_POPUP             					= 2,
		USERNAME_POPUP		 					= 3,
		AMMO_STORAGE_POPUP     					= 4,
		ARMORY_POPUP		   					= 5,
		INFO_POPUP = 6,
		FIND_USER_POPUP	= 7,
		SUMMARY_POPUP          					= 8,
		LABORATORY_POPUP       					= 9,
		CATAPULT_WORKSHOP_POPUP					= 10,
		UPGRADE_POPUP							= 11,
		CANTOR_POPUP							= 12,
		NOTIFICATION_POPUP						= 13,
		MAP_SLOT_CONTEXT_POPUP					= 14,
		STORY_CHARACTER_TEXT_POPUP				= 15,
		PROFILE_POPUP							= 16,
		DEFENCE_RAPORT_POPUP                    = 17,
		
		VIDEO_WINDOW							= 28,
		// test things
		
		DEBUG_POPUP								= 42,
	}
    
	
	/// <summary>
	/// Pairs a popup type with its stacking level and, for lazily loaded popups, the window name
	/// that BasePopupProxy loads.
	/// </summary>
	public class PopupDescriprtor
	{
		public EPopupType ePopupType;
		public EPopupLevel ePopupLevel;
		public string windowName;
		
		/// <summary>
		/// Leaves windowName null, so IsLazyLoaded is false; the enum fields keep their zero
		/// values, BLOCK_CURTAIN and LEVEL_BARS.
		/// </summary>
		public PopupDescriprtor()
		{
		}
		
		public PopupDescriprtor(EPopupType eType, EPopupLevel eLevel, string window = null)
		{
			ePopupType = eType;
			ePopupLevel = eLevel;
			windowName = window;
		}
		
		public bool IsLazyLoaded()
		{
			return windowName != null;
		}
	}
	
	/// <summary>
	/// One entry of the waiting queue. It is a struct, so ReplacePopupProxy writes a whole new
	/// element back rather than editing one in place.
	/// </summary>
	private struct PopupWithParams
	{
		public BasePopup				popup;
		public BasePopup.PopupParams 	popupParams;
	}
	
	/// <summary>
	/// Start uses this without a null check, so it must be assigned by then; ShowBackgroundMask
	/// returns early when it is null.
	/// </summary>
	public	GameObject			backgroundMask;
	
	/// <summary>
	/// Alpha is 0xB4/255, about 0.706; ShowBackgroundMask uses it in every scene type except
	/// SCENE_OTHER, which gets plain black at 0.7 alpha.
	/// </summary>
	private Color 				_cDarkerMaskColor = new Color(0, 0, 0, 0xB4 / 255.0f);

	/// <summary>
	/// Created once in Start and parked at x = 1000000 so that its text is never visible; only
	/// GetLabelBounds and CopyLabelParameters use it.
	/// </summary>
	private GameObject referLabel = null; // referential label for char bounds
	private TextMesh referLabelMesh = null;
	private TextFieldExtension referLabelExtension = null;
	
	#region popupsList
	
	/// <summary>
	/// Stays null until Start. Entries are first in, first out: ShowPopup appends, PopupHided takes
	/// only index 0, and HideCurtain or ReplacePopupProxy may remove or swap entries in the middle.
	/// </summary>
	private List<PopupWithParams>	popupsList = null;
	/// <summary>
	/// Holds bars and proxies as well; GetPopup returns the first entry of a type from this list.
	/// </summary>
	private List<BasePopup>			allPopups = new List<BasePopup>();
	private List<BasePopup>			allPopupsExceptBars = new List<BasePopup>();
	/// <summary>
	/// Changes only in ShowBackgroundMask, where it is set to GetForemostPopup.
	/// </summary>
	public BasePopup				currentPopup			{get; private set;}
	#endregion
	
	/// <summary>
	/// These handles are set only by SetPopupHandler. BlockCurtain in particular is dereferenced
	/// without a null check by GetForemostPopup, CanIShowThisPopup, HideCurtain and part of
	/// ShowPopup, so it must be registered before those run.
	/// </summary>
	public BlockCurtain 				BlockCurtain			{get; private set;}
	public MessagePopup 				MessagePopup			{get; private set;}
	public ShopPopup					ShopPopup				{get; private set;}
	public AmmoStoragePopup	 			AmmoStoragePopup		{get; private set;}
	public ArmoryPopup					ArmoryPopup				{get; private set;}
	public InfoPopup 					InfoPopup		  		{get; private set;}
	public FindUserPopup				FindUserPopup			{get; private set;}
	public SummaryPopup					SummaryPopup			{get; private set;}
	public LaboratoryPopup				LaboratoryPopup			{get; private set;}
	public CatapultWorkshopPopup		CatapultWorkshopPopup	{get; private set;}
	public UpgradePopup					UpgradePopup			{get; private set;}
	public CantorPopup					CantorPopup				{get; private set;}
	public DebugPopup					DebugPopup				{get; private set;}
	public NotificationPopup			NotificationPopup		{get; private set;}
	public MapSlotContextPopup			MapSlotContextPopup		{get; private set;}
	public UsernamePopup				UsernamePopup			{get; private set;}
	public StoryCharacterTextPopup		StoryCharacterTextPopup	{get; private set;}
	public ProfilePopup                 ProfilePopup            { get; private set; }
	public DefenceRaportPopup           DefenceRaportPopup       { get; private set; }

	/// <summary>
	/// Parents the go to popup manager and applies needed bindings.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="popupType">Popup type.</param>
	public void LinkPopupToParent(GameObject go, EPopupType popupType)
	{
		// Setting transform.parent keeps the world transform and so changes localScale; saving and
		// restoring the scale keeps the popup at its prefab size under this parent.
		Vector3 v3ParentScale = go.transform.localScale;
		go.transform.parent = transform;
		go.transform.localScale = v3ParentScale;
		Singleton.SiEventManager.RaiseSiEvent(GUIClippingViewport.ClippingEvents.EventType.REFRESH);
		// Only the typed handle is set here; this method does not add the popup to allPopups.
		SetPopupHandler(go, popupType);
	}
	
	/// <summary>
	/// Types with no case, such as VIDEO_WINDOW, leave every handle unchanged. A second popup of
	/// the same type overwrites the earlier handle.
	/// </summary>
	private void SetPopupHandler(GameObject go, EPopupType popupType)
	{
		switch (popupType)
		{
		case EPopupType.BLOCK_CURTAIN:						BlockCurtain					= go.GetComponent<BlockCurtain>();					break;
		case EPopupType.MESSAGE_POPUP:						MessagePopup	 				= go.GetComponent<MessagePopup>();					break;
		case EPopupType.SHOP_POPUP:							ShopPopup						= go.GetComponent<ShopPopup>();						break;
		case EPopupType.AMMO_STORAGE_POPUP:					AmmoStoragePopup				= go.GetComponent<AmmoStoragePopup>();				break;
		case EPopupType.ARMORY_POPUP:						ArmoryPopup						= go.GetComponent<ArmoryPopup>();					break;
		case EPopupType.INFO_POPUP:							InfoPopup						= go.GetComponent<InfoPopup>();						break;
		case EPopupType.FIND_USER_POPUP:					FindUserPopup					= go.GetComponent<FindUserPopup>();					break;
		case EPopupType.SUMMARY_POPUP:						SummaryPopup					= go.GetComponent<SummaryPopup>();					break;
		case EPopupType.LABORATORY_POPUP:					LaboratoryPopup					= go.GetComponent<LaboratoryPopup>();				break;
		case EPopupType.CATAPULT_WORKSHOP_POPUP:			CatapultWorkshopPopup			= go.GetComponent<CatapultWorkshopPopup>();			break;
		case EPopupType.UPGRADE_POPUP:						UpgradePopup					= go.GetComponent<UpgradePopup>();					break;
		case EPopupType.CANTOR_POPUP:						CantorPopup						= go.GetComponent<CantorPopup>();					break;
		case EPopupType.NOTIFICATION_POPUP:					NotificationPopup				= go.GetComponent<NotificationPopup>();				break;
		case EPopupType.DEBUG_POPUP:						DebugPopup						= go.GetComponent<DebugPopup>();					break;
		case EPopupType.MAP_SLOT_CONTEXT_POPUP:				MapSlotContextPopup				= go.GetComponent<MapSlotContextPopup>();			break;
		case EPopupType.USERNAME_POPUP:						UsernamePopup					= go.GetComponent<UsernamePopup>(); 				break;
		case EPopupType.PROFILE_POPUP:						ProfilePopup					= go.GetComponent<ProfilePopup>();                  break;
		case EPopupType.STORY_CHARACTER_TEXT_POPUP:			StoryCharacterTextPopup			= go.GetComponent<StoryCharacterTextPopup>();		break;
		case EPopupType.DEFENCE_RAPORT_POPUP:               DefenceRaportPopup              = go.GetComponent<DefenceRaportPopup>();            break;
		default: break;
		}
	}
	/// <summary>
	/// Any child without a BasePopup component is skipped; each popup found gets its typed handle
	/// set and is added to both lists as its level allows.
	/// </summary>
	private void AddStaticPopups()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			BasePopup popup = transform.GetChild(i).GetComponent<BasePopup>();
			if (popup == null)
				continue;
			
			SetPopupHandler(popup.gameObject, popup.popupType);
			AddPopup(popup);
		}
	}
	
	/// <summary>
	/// Every listed type has a window name, so ShowPopup can create a proxy and load it on demand.
	/// </summary>
	public static PopupDescriprtor GetPopupDescriptor(EPopupType eType)
	{
		switch (eType)
		{
		case EPopupType.BLOCK_CURTAIN:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_CURTAIN, "BlockCurtain");
		case EPopupType.MESSAGE_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_6, "MessagePopup");
		case EPopupType.SHOP_POPUP:					return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "ShopPopup");
		case EPopupType.AMMO_STORAGE_POPUP:			return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "AmmoStoragePopup");
		case EPopupType.ARMORY_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "ArmoryPopup");
		case EPopupType.INFO_POPUP:					return new PopupDescriprtor(eType, EPopupLevel.LEVEL_2, "InfoPopup");
		case EPopupType.FIND_USER_POPUP:			return new PopupDescriprtor(eType, EPopupLevel.LEVEL_3, "FindUserPopup");
		case EPopupType.SUMMARY_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "SummaryPopup");
		case EPopupType.LABORATORY_POPUP:			return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "LaboratoryPopup");
		case EPopupType.CATAPULT_WORKSHOP_POPUP:	return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "CatapultWorkshopPopup");
		case EPopupType.UPGRADE_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_2, "UpgradePopup");
		case EPopupType.CANTOR_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_3, "CantorPopup");
		case EPopupType.DEBUG_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_CURTAIN, "DebugPopup");
		case EPopupType.NOTIFICATION_POPUP:			return new PopupDescriprtor(eType, EPopupLevel.LEVEL_2, "NotificationPopup");
		case EPopupType.MAP_SLOT_CONTEXT_POPUP:		return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "MapSlotContextPopup");
		case EPopupType.USERNAME_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_3, "UsernamePopup");
		case EPopupType.STORY_CHARACTER_TEXT_POPUP:	return new PopupDescriprtor(eType, EPopupLevel.LEVEL_2, "StoryCharacterTextPopup");
		case EPopupType.PROFILE_POPUP:				return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "ProfilePopup");
		case EPopupType.DEFENCE_RAPORT_POPUP:		return new PopupDescriprtor(eType, EPopupLevel.LEVEL_1, "DefenceRaportPopup");
		}
		
		// Unlisted types get an empty descriptor, which CreatePopupProxy treats as not loadable
		// and answers with null.
		return new PopupDescriprtor();
	}
	
	#region Unity callbacks
	
	protected override void Start()
	{
		base.Start();
	
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
		// PreloadWindow reads this reference and returns early while it is still null, so
		// preloading does nothing before this Start has run.
		Singleton.GuiManager.Popups = this;
		
		// Must exist before AddStaticPopups, and before any ShowPopup or HideCurtain call, since
		// those read the queue.
		popupsList = new List<PopupWithParams>();

		AddStaticPopups();
		
		// create refer label
		if (referLabel == null)
		{
			referLabel = Instantiate(Resources.Load("Prefabs/GUI/Controls/ReferLabel")) as GameObject;
			referLabel.transform.parent = this.transform;
			referLabel.transform.localScale = Vector3.one;
			referLabel.transform.localPosition = new Vector3(1000000, 0, -100);
			referLabelMesh = referLabel.GetComponent<TextMesh>();
			referLabelExtension = referLabel.GetComponent<TextFieldExtension>();
		}
		
		// set mask
		Usefull.Sprite.SetSpriteToFullscreen(backgroundMask.GetComponent<tk2dSlicedSprite>(), 3.0f);
		backgroundMask.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		backgroundMask.GetComponent<BaseGraphicControl>().Hide(0.0f);
		// Hides the mask again, this time with bForce set, and hides every registered popup at
		// once, bars included.
		HideAllPopups();
	}
	

	/// <summary>
	/// Bars go only into allPopups. The level checks and the mask logic use
	/// allPopupsExceptBars, so bars never block other popups or keep the mask up.
	/// </summary>
	public void AddPopup(BasePopup popup)
	{
		// The render queue is set once, when the popup is registered, before it is ever shown.
		ComponentRenderPriorityOffset renderPriorityOffset = popup.GetComponent<ComponentRenderPriorityOffset>();
		if (renderPriorityOffset != null)
		{
			renderPriorityOffset.SetRenderQueueValue();
		}
		
		allPopups.Add(popup);

		if (popup.descriptor.ePopupLevel != EPopupLevel.LEVEL_BARS)
		{
			allPopupsExceptBars.Add(popup);
		}
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// The singleton check keeps teardown from touching managers that are already gone.
	/// </summary>
	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
		}
		base.OnDestroy();
	}
	
	#endregion
	
	#region LiveCycle
	
	private void	OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		// Only the SHOW_ON_NEW_LEVEL phase clears the screen; other scene close phases leave
		// popups as they are.
		if (phase != ScenesManager.LevelStatePhase.SHOW_ON_NEW_LEVEL)
			return;
		
		HideAllPopups();
	}
	
	private void	HideAllPopups(float fFadeTime = 0.0f)
	{
		// bForce makes the mask hide even before the popups it covers have hidden.
		ShowBackgroundMask(false, fFadeTime, true);

		foreach (BasePopup popup in allPopups)
			popup.Hide(fFadeTime);
	}

	/// <summary>
	/// Leaves the mask, the queue and the bars as they are; null entries are skipped.
	/// </summary>
	public void		HideAllPopupsExceptBars(float fFadeTime = 0.0f)
	{
		for (int i = 0; i < allPopupsExceptBars.Count; ++i)
		{
			if (allPopupsExceptBars[i]!=null)
			allPopupsExceptBars[i].Hide(fFadeTime);
		}
	}
	
	#endregion
	
	/// <summary>
	/// The type check is exact, so only a bare BasePopupProxy collects the callback. A popup that
	/// is already real gets the callback run at once, synchronously.
	/// </summary>
	public void RegisterLoadedCallback(EPopupType popupType, PopupLoaded popupLoadedCallback)
	{
		BasePopup popup = GetPopup(popupType);
		if (popup.GetType() == typeof(BasePopupProxy))
		{
			((BasePopupProxy)popup).popupLoaded += popupLoadedCallback;
		}
		else
		{
			popupLoadedCallback();
		}
	}
	
	/// <summary>
	/// A missing popup is ignored; if the popup is already real there is nothing to remove, and the
	/// call only logs.
	/// </summary>
	public void UnregisterLoadedCallback(EPopupType popupType, PopupLoaded popupLoadedCallback)
	{
		BasePopup popup = GetPopup(popupType);
		if (popup == null)
		{
			return;
		}
		if (popup.GetType() == typeof(BasePopupProxy))
		{
			((BasePopupProxy)popup).popupLoaded -= popupLoadedCallback;
			DebugUtils.Log("Successfully unregistered callback:" + popupType);
		}
		else
		{
			DebugUtils.Log("Trying to unregister callback for already-loaded popup:" + popupType);
		}
	}
	
	/// <summary>
	/// The proxy is parented here but not added to the lists; ShowPopup does that next with
	/// AddPopup.
	/// </summary>
	private BasePopup CreatePopupProxy(EPopupType popupType, BasePopup.PopupParams popupParams = null)
	{
		PopupDescriprtor descriptor = GetPopupDescriptor(popupType);
		if (!descriptor.IsLazyLoaded())
		{
			return null;
		}
		GameObject hiddenWindow = new GameObject("proxyPopup");
		hiddenWindow.transform.parent = transform;
		BasePopupProxy proxyPopup = hiddenWindow.AddComponent<BasePopupProxy>();
		proxyPopup.InitParameters(descriptor, popupParams);
		return proxyPopup;
	}
	
	/// <summary>
	/// Preloads given popup in background
	/// </summary>
	/// <param name="ePopupType">Popup type.</param>
	public static void PreloadWindow(EPopupType ePopupType)
	{
		if (Singleton.GuiManager.Popups == null)
		{
			return;
		}
		
		BasePopup popup = Singleton.GuiManager.Popups.GetPopup(ePopupType);
		if (popup != null)	// popup is already loaded so there's no point in preloading it
		{
			return;
		}
		PopupDescriprtor popupDescriptor = GetPopupDescriptor(ePopupType);
		Singleton.Instance.StartCoroutine(BasePopupProxy.PreloadWindowCoroutine(popupDescriptor));
	}

    /// <summary>
    /// With bForce, a popup that cannot be shown is still queued, and a blocking popup in front of
    /// it may be hidden so that the queue can move on.
    /// </summary>
    public void ShowPopup(EPopupType popupType, BasePopup.PopupParams popupParams = null, bool bForce = false)
    {
        BasePopup popup = GetPopup(popupType);
        if (popup == null)		// should be only proxies here
        {
            // For example, a VIDEO_WINDOW request with no instance gets null here and is dropped,
            // since it has no window name.
            popup = CreatePopupProxy(popupType, popupParams);
            if (popup == null)
            {
                return;
            }
            AddPopup(popup);
        }
        else
        {
            // GetPopup returned the first registered entry of this type, so when that entry is a
            // proxy this loop finds it: a second ShowPopup for a popup still loading always stops
            // here with a warning.
            if (popup.GetComponent<BasePopupProxy>() != null)	// check if there is already a popup instance on popup list
            {
                for (int i = 0; i < allPopups.Count; i++)
                {
                    if (allPopups[i].popupType == popupType && allPopups[i].GetComponent<BasePopupProxy>() != null)
                    {
                        DebugUtils.LogWarning("Try to show popup, that is already on popup list, as a proxy. Chesk if ShowPopup isn't call twice");
                        return;
                    }
                }
            }

            // A level-0 popup that is already visible or fading in is not shown again or queued.
            if (popup.descriptor.ePopupLevel == EPopupLevel.LEVEL_0 && popup.IsShowOrShowInProgress()) // if popup is blackout shown already
            {
                return;
            }
        }

        // Example: with the LEVEL_3 CantorPopup showing, a LEVEL_2 InfoPopup is refused and
        // queued, while a LEVEL_1 ShopPopup shown under a LEVEL_2 popup is refused as well; a
        // LEVEL_3 popup over a visible LEVEL_1 popup is shown at once.
        bool showPopup = CanIShowThisPopup(popup.descriptor.ePopupLevel);
        if (showPopup)
        {
            ShowPopupAndMask(popup, popupParams);
        }
        else
        {
            if (popupType == EPopupType.BLOCK_CURTAIN && BlockCurtain.IsShowOrShowInProgress())
            {
                BlockCurtain.ECurtainType curtainType = (popupParams as BlockCurtain.BlockCurtainParams).eCurtainType;
                for (int i = 0; i < popupsList.Count; i++)
                {
                    if (popupsList[i].popup.popupType == EPopupType.BLOCK_CURTAIN)
                    {
                    }
                }
            }
            // dodawanie do kolejki
            PopupWithParams queuedPopup;
            // Refused popups always go to the back of the queue together with their parameters,
            // which PopupHided later passes to ShowPopupAndMask.
            queuedPopup.popup = popup;
            queuedPopup.popupParams = popupParams;
            popupsList.Add(queuedPopup);
            ShowPopupQueue();
        }

        if (bForce && !showPopup)
        {
            // pop-upy są pokazywane z force zwykle z przycisku back. Powinien zostać ukryty pop-up o wyższym priorytecie od nowego pop-upa (inny niż cieniowanie lub curtain)
            BasePopup foremostPopup = GetForemostPopup();
            // The curtain and level-6 popups are never hidden this way, and a popup whose level is
            // below the new one's is left alone too.
            if (foremostPopup != null && foremostPopup.descriptor.ePopupLevel >= popup.descriptor.ePopupLevel &&
               foremostPopup.descriptor.ePopupLevel != EPopupLevel.LEVEL_CURTAIN &&
               foremostPopup.descriptor.ePopupLevel != EPopupLevel.LEVEL_6)
            {
                foremostPopup.Hide(0.2f);
            }
        }
    }
	
	/// <summary>
	/// Hides every non-bar entry of the type, not only the first; bars are never matched.
	/// </summary>
	public void HidePopupIfExists(EPopupType popupType, float fFadeTime = 0.2f)
    {
        for (int i = 0; i < allPopupsExceptBars.Count; i++)
        {
            if (allPopupsExceptBars[i]!=null)
			if (allPopupsExceptBars[i].GetComponent<BasePopup>().popupType == popupType)
            {
                allPopupsExceptBars[i].GetComponent<BaseControl>().Hide(fFadeTime);
            }
        }
    }
	
	/// <summary>
	/// Hides the popup without any parameters (Deprecated).
	/// </summary>
	/// <param name="popup">Popup.</param>
	public void HidePopup(BasePopup popup)
	{
	}
	
	/// <summary>
	/// Hides the curtain outright when nothing is queued. Otherwise it hides the curtain only when
	/// its current type matches, and failing that removes the first queued curtain request of that
	/// type.
	/// </summary>
	public void HideCurtain(BlockCurtain.ECurtainType eCurtainType)
	{
		if (popupsList.Count == 0)
		{
			BlockCurtain.Hide(0.2f);
		}
		else
		{
			// check if we want hide current curtain
			if (BlockCurtain.IsShowOrShowInProgress() && BlockCurtain.GetCurtainType() == eCurtainType)
			{
				BlockCurtain.Hide(0.2f);
			}
			else
			{
				// remove given curtain type from queue
				for (int i = 0; i < popupsList.Count; i++)
				{
					if (popupsList[i].popup.popupType == EPopupType.BLOCK_CURTAIN)
					{
						if ((popupsList[i].popupParams as BlockCurtain.BlockCurtainParams).eCurtainType == eCurtainType)
						{
							popupsList.RemoveAt(i);
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Checks only the head of the queue, so a head that is still blocked holds back every entry
	/// after it, even ones that could be shown. At most one queued popup is shown per call.
	/// </summary>
	public void PopupHided(BasePopup popup)
	{
		if (popupsList.Count > 0)
		{
			PopupWithParams queuedPopup = popupsList[0];
			
			bool doShowPopup = CanIShowThisPopup(queuedPopup.popup.descriptor.ePopupLevel);
			if (doShowPopup)
			{
				// The entry is dequeued before it is shown, so the queue log shows the remaining
				// count.
				popupsList.RemoveAt(0);
				ShowPopupQueue();
				
				ShowPopupAndMask(queuedPopup.popup, queuedPopup.popupParams);
			}
		}
	}
	
	/// <summary>
	/// Removes the first entry of the type from each list and puts the given popup in every queued
	/// entry of that type, with the new parameters. The entry replaced is expected to be a proxy;
	/// the return value is null when no entry matched.
	/// </summary>
	public BasePopupProxy ReplacePopupProxy(BasePopup popup, EPopupType popupType, BasePopup.PopupParams popupParams)
	{
		BasePopup oldPopupProxy = null;
		for (int i = 0; i < allPopups.Count; ++i)
		{
			if (allPopups[i].popupType == popupType)
			{
				oldPopupProxy = allPopups[i];
				allPopups.Remove(oldPopupProxy);
				break;
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; ++i)
		{
			if (allPopupsExceptBars[i].popupType == popupType)
			{
				oldPopupProxy = allPopupsExceptBars[i];
				allPopupsExceptBars.Remove(oldPopupProxy);
				break;
			}
		}
		for (int i = 0; i < popupsList.Count; ++i)
		{
			if (popupsList[i].popup.popupType == popupType)
			{
				oldPopupProxy = popupsList[i].popup;
				PopupWithParams popupWithParams;
				popupWithParams.popup = popup;
				popupWithParams.popupParams = popupParams;
				popupsList[i] = popupWithParams;
			}
		}
		// The replacement is registered after the removals, so GetPopup finds it rather than the
		// old entry.
		AddPopup(popup);
		return (BasePopupProxy)oldPopupProxy;
	}

	private void ShowPopupAndMask(BasePopup popup, BasePopup.PopupParams popupParams)
	{
		popup.ShowWindow(popupParams);
		// A proxy only starts loading, so the mask waits until the real popup is shown.
		if (popup.GetType() == typeof(BasePopupProxy))
		{
			return;
		}
		
		if (popup.descriptor.ePopupType == EPopupType.BLOCK_CURTAIN && (popupParams as BlockCurtain.BlockCurtainParams).eCurtainType == BlockCurtain.ECurtainType.LATE_LOAD_PAGES)
			return;

		// The mask follows a popup only when that popup has maskEnable set and is actually showing
		// or fading in, using its own fade time.
		if (popup.maskEnable)
		{
			if (popup.IsShowOrShowInProgress())
			{
				ShowBackgroundMask(true, popupParams.fFadingTime);
			}
		}
	}
	
	/// <summary>
	/// The mask hides only when no non-bar popup is showing or fading in, and it shows only when it
	/// is down and bShow is set. Every call also recomputes the foremost popup and hands focus to
	/// it.
	/// </summary>
	public void ShowBackgroundMask(bool bShow, float fFadeTime, bool bForce = false)
	{
		if (backgroundMask == null)
			return;
		if (!bShow && bForce)
		{
			backgroundMask.GetComponent<BaseGraphicControl>().Hide(fFadeTime);
		}
		// Runs even after a forced hide, so a mask already fading out counts as not shown and is
		// not hidden twice.
		if (backgroundMask.GetComponent<BaseGraphicControl>().IsShowOrShowInProgress())
		{
			if (CanIHideMask())
			{
				backgroundMask.GetComponent<BaseGraphicControl>().Hide(fFadeTime);
			}
		}
		else
		{
			if (bShow)
			{
				backgroundMask.GetComponent<BaseGraphicControl>().Show(fFadeTime);
			}
		}
		
		BasePopup oldCurrentPopup = currentPopup;
		currentPopup = GetForemostPopup();
		
		if (currentPopup != null)
		{
			// Hidden popups, apart from the curtain, are moved back to GUI_MENU as well as the
			// foremost one and the mask.
			for (int i = 0; i < allPopupsExceptBars.Count; ++i)
			{
				if (allPopupsExceptBars[i].descriptor.ePopupType != EPopupType.BLOCK_CURTAIN && allPopupsExceptBars[i].IsHideOrHideInProgress())
				{
					LayerUtils.SetLayerRecursively(allPopupsExceptBars[i].gameObject, LayerMask.NameToLayer("GUI_MENU"));		
				}
			}
			LayerUtils.SetLayerRecursively(currentPopup.gameObject, LayerMask.NameToLayer("GUI_MENU"));		
			LayerUtils.SetLayerRecursively(backgroundMask, LayerMask.NameToLayer("GUI_MENU"));	
			// Puts the mask at the foremost popup's depth on z, so that it sits with that popup.
			backgroundMask.transform.position = new Vector3(0, 0, currentPopup.transform.position.z);
            if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_OTHER)
            {
                backgroundMask.GetComponent<BaseGraphicControl>().SetColor(_cDarkerMaskColor, true, true, false);
            }
            else
            {
                Color c = Color.black;
                c.a = 0.7f;
                backgroundMask.GetComponent<BaseGraphicControl>().SetColor(c, true, true, false);
            }
			
			// Called on every recompute, even when the foremost popup has not changed; OnFocusLost
			// runs only when it has.
			currentPopup.OnFocusGain();
		}
		
		if (oldCurrentPopup != null && oldCurrentPopup != currentPopup)
		{
			oldCurrentPopup.OnFocusLost();
		}
	}
	
	/// <summary>
	/// Returns the shown BlockCurtain first, then the first shown popup in list order at LEVEL_6,
	/// then LEVEL_5 and so on down to LEVEL_0. Popups other than BlockCurtain whose level is
	/// LEVEL_CURTAIN, such as DebugPopup, are never returned.
	/// </summary>
	private BasePopup GetForemostPopup()
	{
		// reverse iteration - level_curtain z 6 popup z 5 popup ....
		//  czyli curtain, messagebox, startbox .... dialog, page bez wzgledu czy inne popup'y na ocenach
		// if no popup appropriate level return null
		
		if (BlockCurtain.IsShowOrShowInProgress())
		{
			return BlockCurtain;
		}
		
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_6 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_5 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_4 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_3 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_2 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_1 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel == EPopupLevel.LEVEL_0 && allPopupsExceptBars[i].IsShowOrShowInProgress())
			{
				return allPopupsExceptBars[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Bars always pass. The curtain passes only when it is not already up. Any other level is
	/// refused while any non-bar popup at that level or higher is showing or fading in; since
	/// LEVEL_CURTAIN ranks highest, a visible curtain blocks every level except bars.
	/// </summary>
	private bool CanIShowThisPopup(EPopupLevel popupLevel)
	{
		if (popupLevel == EPopupLevel.LEVEL_BARS)
		{
			return true;
		}
		else if (popupLevel == EPopupLevel.LEVEL_CURTAIN)
		{
			return (!BlockCurtain.IsShowOrShowInProgress());
		}
		
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].descriptor.ePopupLevel >= popupLevel)
			{
				if (allPopupsExceptBars[i].IsShowOrShowInProgress() == true)
				{
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Any showing or fading-in popup keeps the mask up, whether or not that popup uses the mask.
	/// </summary>
	private bool CanIHideMask()
	{
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].IsShowOrShowInProgress() == true)
			{
					return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Counts every state except HIDE, so popups that are fading in or out count as shown.
	/// </summary>
	public bool IsAnyPopupShown()
	{
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i].GetVisibilityState() != BaseControl.VisibilityState.HIDE)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlike IsAnyPopupShown, this counts only popups fully in the SHOW state, so fading popups do
	/// not count.
	/// </summary>
	public bool IsAnyPopupShownExcept(BasePopup exceptPopup)
	{
		for (int i = 0; i < allPopupsExceptBars.Count; i++)
		{
			if (allPopupsExceptBars[i] != null)
			if (allPopupsExceptBars[i] != exceptPopup && allPopupsExceptBars[i].GetVisibilityState() == BaseControl.VisibilityState.SHOW)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns bars and proxies as well; for duplicate types the first entry wins.
	/// </summary>
	public BasePopup GetPopup(EPopupType popupType)
	{
		for (int i = 0; i < allPopups.Count; ++i)
		{
			if (allPopups[i].popupType == popupType)
			{
				return allPopups[i];
			}
		}
		return null;
	}
	
	public int GetQueueLength()
	{
		return popupsList.Count;
	}
	
	public bool IsAnyPopupShownOrInQueue()
	{
		if (IsAnyPopupShown())
			return true;
		
		if (popupsList.Count > 0)
			return true;
		return false;
	}
	
	void ShowPopupQueue()
	{
		if (popupsList.Count > 0)
			DebugUtils.Log("firstPopupFromQueue = " + popupsList[0].popup.name + "     | Queue Count = " + popupsList.Count);
		else
			DebugUtils.Log("Queue Count = " + popupsList.Count);
	}
	
	/// <summary>
	/// Returns the size in renderer units times 100. With sText set, the text is laid out on the
	/// reference label using the target's limits and then read back from it.
	/// </summary>
	public Vector2 GetLabelBounds(TextMesh labelMesh, TextFieldExtension labelExtension, string sText = null)
	{
		string textForCalculator;
		if (sText == null)
		{
			textForCalculator = labelMesh.text;
		}
		else
		{
			CopyLabelParameters(labelMesh, labelExtension);
			referLabelExtension.SetTextOnLabel(sText, true, false, false, false);
			textForCalculator = referLabelMesh.text;
		}
		// Edge spaces are handled only for single-line text; multi-line text is measured as it is.
		bool isSingleLine = (textForCalculator.IndexOf('\n') < 0);
		bool hasSpaceAtStart = false;
		bool hasSpaceAtEnd = false;
		if (isSingleLine)
		{
			hasSpaceAtStart = textForCalculator.StartsWith(" ");
			hasSpaceAtEnd = textForCalculator.EndsWith(" ");
		}
		// space in middle must remain
		
		if (referLabelMesh != null)
		{
			// The reference label is used when the target is inactive or its text has an edge
			// space; otherwise the target's own renderer bounds are returned at the end.
			if (!labelMesh.gameObject.GetComponent<BaseControl>().IsActive() || hasSpaceAtStart || hasSpaceAtEnd)
			{
				if (sText == null)
				{
					CopyLabelParameters(labelMesh, labelExtension);
				}
				float dotWidth = 0.0f;
				// Each edge space is padded with a dot whose width is subtracted again. For " 12 "
				// the label measures ".12.", minus two dot widths.
				if (hasSpaceAtStart || hasSpaceAtEnd)
				{
					referLabelMesh.text = ".";
					dotWidth = referLabelMesh.GetComponent<Renderer>().bounds.size.x;
					if (hasSpaceAtStart)
					{
						textForCalculator = "." + textForCalculator;
					}
					if (hasSpaceAtEnd)
					{
						textForCalculator = textForCalculator + ".";
					}
				}
				referLabelMesh.text = textForCalculator;
				Vector2 bounds = referLabelMesh.GetComponent<Renderer>().bounds.size;
				if (hasSpaceAtStart)
				{
					bounds.x -= dotWidth;
				}
				if (hasSpaceAtEnd)
				{
					bounds.x -= dotWidth;
				}
				// Dividing by 0.01 gives the same factor of 100 as the fallback below.
				return bounds / 0.01f;
			}
		}

		return labelMesh.GetComponent<Renderer>().bounds.size / 0.01f; 
	}
	
	/// <summary>
	/// copies parameters beetween labels
	/// </summary>
	private void CopyLabelParameters(TextMesh labelMesh, TextFieldExtension labelExtension)
	{
		if (referLabelMesh.characterSize != labelMesh.characterSize)
		{
			referLabelMesh.characterSize = labelMesh.characterSize;
		}
		if (referLabelMesh.fontSize != labelMesh.fontSize)
		{
			referLabelMesh.fontSize = labelMesh.fontSize;
		}
		if (referLabelMesh.fontStyle != labelMesh.fontStyle)
		{
			referLabelMesh.fontStyle = labelMesh.fontStyle;
		}
		if (referLabelMesh.font != labelMesh.font)
		{
			referLabelMesh.font = labelMesh.font;
		}
		referLabelExtension.maxWidth = labelExtension.maxWidth;
		referLabelExtension.maxChars = labelExtension.maxChars;
		referLabelExtension.maxLines = labelExtension.maxLines;
		// The reference label lives under this manager, so its local scale is the target's world
		// scale times 100; a target lossy scale of 0.01 gives a local scale of 1.
		referLabel.transform.localScale = new Vector3(labelMesh.transform.lossyScale.x / 0.01f, labelMesh.transform.lossyScale.y / 0.01f, 1.0f);
	}
}
