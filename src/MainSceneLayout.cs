/*
 * Drives the main castle-screen HUD. In Start it subscribes to profile, castle, resource and scene
 * events from the Singleton managers, and it answers them by rebuilding labels, resource buttons
 * and the context bar for the current room. Castle room events go either to RoomSelectionHandler,
 * which fills the options bar for a placed room, or to NewRoomButtonsHandler, which shows accept
 * and reject buttons around a room being placed. Both handlers store that room in _roomSelected,
 * which Update and LateUpdate read every frame to keep the buttons and info label above it on
 * screen. A small timed state machine in Update shows and later hides the upgrade indicator.
 * Button clicks arrive in OnPageButtonClick keyed by GameObject name, and they are ignored while
 * the tutorial flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainSceneLayout : SceneGuiLayoutBase {
    private const float MAX_TIMER_FILLING_BAR_WIDTH = 345.0f;
    /// <summary>
    /// Fade duration in seconds, sent with both the show and hide events of the upgrade indicator.
    /// </summary>
    private const float UPGRADE_NOTIFICATION_FADE = 1.0f;
    /// <summary>
    /// Seconds the upgrade indicator stays in WAIT_FOR_HIDE before Update raises the hide event.
    /// </summary>
    private const float UPGRADE_NOTIFICATION_SHOWTIME = 5.0f;
    /// <summary>
    /// Seconds between the end of main-scene loading and the upgrade indicator appearing.
    /// </summary>
    private const float UPGRADE_NOTIFICATION_DELAY_ONSCENE_START = 2.0f;
    private const string RANDOM_USER_SEARCH_QUERY = "random";
    /// <summary>
    /// States of the upgrade-indicator timer run by Update. NOTHING is idle. WAIT_FOR_SHOW counts
    /// the on-load delay. SHOW_WITHOUT_WAITING shows the indicator on the next frame. WAIT_FOR_HIDE
    /// counts the show time and then returns to NOTHING.
    /// </summary>
    private enum eUpgradeIcoState {
        NOTHING = 0,
        WAIT_FOR_SHOW,
        WAIT_FOR_HIDE,
        SHOW_WITHOUT_WAITING
    }

    /// <summary>
    /// Bar of per-room action buttons. Each handler switches its buttons on or off and then calls
    /// AlignControls on this bar once their states are final.
    /// </summary>
    public GameObject SelectedRoomOptionsBar = null;
    public GameObject InfoButton = null;
    public GameObject CancelButton = null;
    public GameObject UpgradeButton = null;
    public GameObject ProfileButton = null;
    public GameObject OptionsButton = null;    
    public GameObject PremiumButton = null;
    public GameObject CollectButton = null;
    public GameObject DestroyButton = null;
    public GameObject FlipButton = null;
    public GameObject LootCartCollectButton = null;
    
    public GameObject PlayerPagon = null;
    public GameObject BuildersCountLabel = null;
    public GameObject BuildersAvaliableIco = null;
    public GameObject TrophiesCountLabel = null;

    public GameObject GoldButton = null;
    public GameObject ManaButton = null;
    public GameObject RubyButton = null;

    /// <summary>
    /// Tint for the upgrade price label when the player holds less of the cost resource than the
    /// next level costs. SetPriceButton resets the label to white before choosing the tint.
    /// </summary>
    public Color NoResourcesColor = new Color(0.925f, 0.113f, 0.337f);

	public GameObject RoomAnchor = null; // container with all rooms

	public GameObject AcceptButton = null;
	public GameObject RejectButton = null;
	public GameObject InfoLabel = null;
	public GameObject TestButton = null;
	public GameObject MapButton = null;
	public GameObject ShopButton = null;
	public GameObject BuildersButton = null;
	public GameObject ShieldButton = null;
	public GameObject TrophiesButton = null;
	public GameObject NotificationButton = null;
	public GameObject HelpButton = null;

    /// <summary>
    /// Instantiated once per collected production room, parented to that room, and then initialised
    /// with the gold or mana button.
    /// </summary>
    public GameObject FlyingResourceControlPrefab = null;
    
    /// <summary>
    /// Room the HUD follows: either the selected placed room or the room being placed. When it is
    /// null, no room info label is tracked and UpdateNewRoomButtonsPositions returns early.
    /// UpdateRoomInfoLabelPosition, by contrast, expects it to be set.
    /// </summary>
    private GameObject _roomSelected = null;
    /// <summary>
    /// Set from outside through SetTutorialInProgressFlag. While it is true, OnPageButtonClick
    /// ignores every click after the base handler runs, and RefreshLayout keeps the help button
    /// off.
    /// </summary>
    private bool _bIsTutorialInProgress = false;   
    /// <summary>
    /// Time.time at which the current upgrade-indicator state began. Update compares it against the
    /// delay or show-time constant.
    /// </summary>
    private float _fTimestampUpgradeIco = 0.0f;
    private eUpgradeIcoState _upgradeIcoState = eUpgradeIcoState.NOTHING;

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Subscribes to manager events and then forces a known starting state: no room options or info
    /// label, accept and reject hidden, and every label filled from current data.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
        Singleton.CastleManager.OnCastleRoomEvent += OnCastleRefresh;
        Singleton.ResourceManager.OnResourceRoomCollected += OnResourceRoomCollected;
        Singleton.ResourceManager.OnResourceCountChanged += ResourceManager_OnResourceCountChanged;
        Singleton.DataManager.CastleManager.OnCastleDataRefresh += OnCastleDatRefresh;
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;

        // Null clears the options bar, the info label and _roomSelected. With bShow false, the
        // next call hides accept and reject and ignores its room argument.
        RoomSelectionHandler(null);
        NewRoomButtonsHandler(null, false, false);
        RefreshLayout();
    }

    /// <summary>
    /// Handlers are removed only while Singleton.IsValid is true, so no manager is reached through
    /// an invalid Singleton during teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        if (Singleton.IsValid)
        {
            Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
            Singleton.CastleManager.OnCastleRoomEvent -= OnCastleRefresh;
            Singleton.ResourceManager.OnResourceRoomCollected -= OnResourceRoomCollected;
            Singleton.ResourceManager.OnResourceCountChanged -= ResourceManager_OnResourceCountChanged;
            Singleton.DataManager.CastleManager.OnCastleDataRefresh -= OnCastleDatRefresh;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Show layout.
    /// </summary>
    /// <param name="fadingTime">Fading time.</param>
    protected override void ShowInternal(float fadingTime) {
        base.ShowInternal(fadingTime);
    	// Passing null also clears _roomSelected, so LateUpdate stops moving the info label until
    	// a room is selected again.
    	RoomSelectionHandler(null); // Hide options when returning to layout
    }

    /// <summary>
    /// Hide layout.
    /// </summary>
    /// <param name="fadingTime">Fading time.</param>
    protected override void HideInternal(float fadingTime) {
        base.HideInternal(fadingTime);
    }

    protected override void Update()
    {
        base.Update();

        // The accept and reject buttons are repositioned in both Update and LateUpdate. Unity runs
        // LateUpdate after every Update of the frame, so that second pass uses room and camera
        // positions already changed by other components.
        if (Singleton.CastleManager.IsNewRoomOnScene()) {
            UpdateNewRoomButtonsPositions();
        }

        // Worked example: the scene finishes loading at Time.time 10 and the state becomes
        // WAIT_FOR_SHOW. The first frame after 12 shows the indicator, stamps about 12 and moves
        // to WAIT_FOR_HIDE. The first frame after about 17 hides it and returns to NOTHING.
        switch (_upgradeIcoState) {
            case eUpgradeIcoState.WAIT_FOR_SHOW: {
                    if (Time.time - _fTimestampUpgradeIco > UPGRADE_NOTIFICATION_DELAY_ONSCENE_START) {
                        ShowUpgaradeIndicator();
                        _fTimestampUpgradeIco = Time.time;
                        _upgradeIcoState = eUpgradeIcoState.WAIT_FOR_HIDE;
                    }        
                    break;
                }

            // Entered from the builders button. It skips the on-load delay, shows the indicator at
            // once, and then runs the same show-time countdown as the delayed path.
            case eUpgradeIcoState.SHOW_WITHOUT_WAITING: {
                    ShowUpgaradeIndicator();
                    _fTimestampUpgradeIco = Time.time; 
                    _upgradeIcoState = eUpgradeIcoState.WAIT_FOR_HIDE;
                    break;
                }
            
            case eUpgradeIcoState.WAIT_FOR_HIDE: {
                    if (Time.time - _fTimestampUpgradeIco > UPGRADE_NOTIFICATION_SHOWTIME) {
                        HideUpgaradeIndicator();
                        _fTimestampUpgradeIco = Time.time;
                        _upgradeIcoState = eUpgradeIcoState.NOTHING;
                    }   
                    break;
                }
        }
    }

    protected void LateUpdate() {
        if (Singleton.CastleManager.IsNewRoomOnScene()) {
            UpdateNewRoomButtonsPositions();
        }

        // The info label follows a room only while one is stored, because
        // UpdateRoomInfoLabelPosition reads _roomSelected without checking it.
        if (_roomSelected != null) {
            UpdateRoomInfoLabelPosition();
        }
    }

    //----------------------------------------------
    //	Event Handlers
    //----------------------------------------------
    private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase) {
        // Only the END phase of loading the main scene is handled; every other scene and phase is
        // ignored.
        if (sceneType == ScenesManager.ESceneType.SCENE_MAIN) {
            if (phase == ScenesManager.LevelStatePhase.END) {       
                // The indicator is scheduled only outside the tutorial, when the castle object
                // exists and at least one builder is free. It then appears two seconds later
                // through Update.
                if (!Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress() && 
                    Singleton.CastleManager.myCastle != null &&
                    Singleton.CastleManager.IsAnyBuilderFree(false)) 
                {
                    _fTimestampUpgradeIco = Time.time;
                    _upgradeIcoState = eUpgradeIcoState.WAIT_FOR_SHOW;
                }            

                // A defence the player has not seen yet is reported on the way back to the castle.
                List<NotificationCategoryHelper.SingleNotification> defences = FightNotificationLogic.GetList(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE);
                // The popup needs both the temporary-data flag and at least one defence
                // notification. The count check guarantees First() never runs on an empty list.
                // With several notifications, the one with the largest Timestamp is shown.
                if (Singleton.DataManager.TemporaryManager.Viewer.IsThereDefenceNotificationToPopup() && defences.Count > 0) {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.DEFENCE_RAPORT_POPUP, new DefenceRaportPopup.DefenceRaportPopupParams(defences.OrderByDescending(x => x.Timestamp).First(), 0.2f), true);
                }
            }
        }
    }

    /// <summary>
    /// Any profile refresh rebuilds the whole HUD, just as resource-count changes and room-level
    /// castle refreshes do.
    /// </summary>
    private void OnProfileDataRefresh(PlayerJSONProfile profileData) {
        RefreshLayout();
    }

    //----------------------------------------------
    //	Layout Update
    //----------------------------------------------
    private void RefreshLayout() {
        // Player Name & Pagon & Title & team
        ProfileButton.GetComponent<BaseButton>().GetChildByName("playerNameLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataManager.ProfileManager.Viewer.GetPlayerName(), false, false, false, false);
        // RefreshLayout fills every HUD label from the managers' current data, so any event may
        // call it. The title shown here is looked up from the trophy count, the same value that
        // drives the trophies label and the pagon below.
        ProfileButton.GetComponent<BaseButton>().GetChildByName("playerTitleLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies()), false, false, false, false);

        // Builders
        BuildersCountLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.CastleManager.GetFreeBuildersCount() + "/" + Singleton.DataManager.CastleManager.Viewer.GetBuildersCount(), true, false, false, false);

        // Trophies
        TrophiesCountLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies().ToString(), true, false, false, false);

        // Pagon
        PlayerPagon.GetComponent<PagonControl>().SetPagon(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());

        // Resources
        UpdateResources(false);

        // New Items Indicator


        GameObject shopNotifIndicator = ShopButton.GetComponent<BaseControlContainer>().GetChildByName("notificationControl");
        // The shop's new-items mark mirrors a temporary-data flag. The shop button case clears
        // that flag, saves it at once and refreshes, which removes the mark.
        bool bShowInventoryNewItemsMark = Singleton.DataManager.TemporaryManager.Viewer.ShouldShowInventoryNewItemsMark();
        if (bShowInventoryNewItemsMark) {
            shopNotifIndicator.GetComponent<BaseControl>().Activate(true);
        }
        else {
            shopNotifIndicator.GetComponent<BaseControl>().Activate(false);
        }

        // The help button appears only when the balance config enables the support button and no
        // tutorial flag is set. ActivateTutorialLayout(false) does not turn it on again; only this
        // check does.
        if (Singleton.DataManager.BalconomyManager.Data.config.showSupportButton && !_bIsTutorialInProgress) {
            HelpButton.GetComponent<BaseControl>().Activate(true);
        }
        else {
            HelpButton.GetComponent<BaseControl>().Activate(false);
        }
    }

    /// <summary>
    /// Pushes the current quantity and storage capacity of gold and mana into their buttons, while
    /// ruby gets a capacity argument of 0. The spinner flag is passed through to each
    /// ResourceControl, and RefreshLayout always passes false.
    /// </summary>
    private void UpdateResources(bool texSpinnerEnabled)
    {
        // Gold
		GoldButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD), texSpinnerEnabled);
      
        // Mana
		ManaButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA), texSpinnerEnabled);
        
        // Ruby
		RubyButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY), 0, texSpinnerEnabled);
    }

    /// <summary>
    /// Shows a button to accept the Loot Cart collectable resources
    /// </summary>
    public void LootCartNotificationSelected()
    {
        // Reuses the room options bar for the loot cart. Every room button is switched off and
        // only the loot-cart collect button is switched on. _roomSelected and the info label are
        // left as they were.
        SelectedRoomOptionsBar.GetComponent<BaseControl>().Show(0.2f);
        InfoButton.GetComponent<BaseControl>().Activate(false);
        CancelButton.GetComponent<BaseControl>().Activate(false);
        PremiumButton.GetComponent<BaseControl>().Activate(false);
        UpgradeButton.GetComponent<BaseControl>().Activate(false);
        OptionsButton.GetComponent<BaseControl>().Activate(false);
        CollectButton.GetComponent<BaseControl>().Activate(false);
        DestroyButton.GetComponent<BaseControl>().Activate(false);
        FlipButton.GetComponent<BaseControl>().Activate(false);
        LootCartCollectButton.GetComponent<BaseControl>().Activate(true);
        SelectedRoomOptionsBar.GetComponent<BaseControlContainer>().AlignControls(false);
    }

    /// <summary>
    /// Fills the options bar for a placed room, or hides it when given null. Selection is also
    /// refused while a new room is being placed; that takes the hide branch and clears
    /// _roomSelected.
    /// </summary>
    private void RoomSelectionHandler(GameObject roomSelected) {
		if (roomSelected != null && !Singleton.CastleManager.IsNewRoomOnScene())
        {
            // Every button is switched off first and then only the applicable ones are switched
            // on, so no button carries over from the previously selected room. Info is shown for
            // every room.
            SelectedRoomOptionsBar.GetComponent<BaseControl>().Show(0.2f);
            CancelButton.GetComponent<BaseControl>().Activate(false);
            PremiumButton.GetComponent<BaseControl>().Activate(false);
            UpgradeButton.GetComponent<BaseControl>().Activate(false);
            OptionsButton.GetComponent<BaseControl>().Activate(false);
            CollectButton.GetComponent<BaseControl>().Activate(false);
            DestroyButton.GetComponent<BaseControl>().Activate(false);
            FlipButton.GetComponent<BaseControl>().Activate(false);
            LootCartCollectButton.GetComponent<BaseControl>().Activate(false);
            InfoButton.GetComponent<BaseControl>().Activate(true);

            // Castle data for the room is found by the room component's name. Its construction
            // state and type choose among the branches below.
            DataManager.CastleDataManager.CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(roomSelected.GetComponent<BaseRoom>().GetRoomName());
			_roomSelected = roomSelected;

            // Fortifications
            if (roomSelected.GetComponent<ReinforcementRoomEdit>() != null) {
                DestroyButton.GetComponent<BaseControl>().Activate(true);

                if (roomSelected.GetComponent<ReinforcementRoomEdit>().flipAble == true) {
                    FlipButton.GetComponent<BaseControl>().Activate(true);
                }
            }

            // Check if "Options" are avaliable
            if (roomSelected.GetComponent<BaseRoomEdit>().ShouldOptionsBeAvaliable()) {
                OptionsButton.GetComponent<BaseControl>().Activate(true);
                OptionsButton.GetComponent<BaseControlContainer>().GetChildByName("buttonTextLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(roomSelected.GetComponent<BaseRoomEdit>().GetOptionsButtonText(), false, false, false, false);
                Usefull.Sprite.ChangeSprite(OptionsButton.GetComponent<BaseControlContainer>().GetChildByName("buttonIconSprite"), roomSelected.GetComponent<BaseRoomEdit>().GetOptionsIconSpriteName());
            }

			// The three branches are exclusive. A room under construction shows Premium in
			// finish-now mode plus Cancel. A production room shows Upgrade, Premium in boost mode
			// and Collect. Any other room shows only Upgrade. SetPriceButton may still switch
			// Upgrade off when the level cap is reached.
			if (roomData.IsUnderConstruction) {
				PremiumButton.GetComponent<BaseControl>().Activate(true);
				SetPremiumButton(roomData, true);
				CancelButton.GetComponent<BaseControl>().Activate(true);
            }
            else if (roomSelected.GetComponent<BaseResourceProductionRoomEdit>() != null) {
                UpgradeButton.GetComponent<BaseControl>().Activate(true);
            	SetPriceButton(roomData);
            	PremiumButton.GetComponent<BaseControl>().Activate(true);
				SetPremiumButton(roomData, false);

            	GameObject resouceCollectButtonIconGO = CollectButton.GetComponent<BaseControlContainer>().GetChildByName("buttonIconSprite");
            	// The collect icon follows the room's resource. Any type other than mana or gold
            	// leaves the sprite set by an earlier selection.
            	switch (roomSelected.GetComponent<BaseResourceProductionRoomEdit>().GetTypeOfResourceFromThisRoom())
            	{
            		case ResourceManager.ResourceType.MANA:
                        Usefull.Sprite.ChangeSprite(resouceCollectButtonIconGO, "mana");
                        break;
            		case ResourceManager.ResourceType.GOLD:
                        Usefull.Sprite.ChangeSprite(resouceCollectButtonIconGO, "gold");
                        break;
            		default: 
            			break;
            	}
            	CollectButton.GetComponent<BaseControl>().Activate(true);
            }
            else {
				UpgradeButton.GetComponent<BaseControl>().Activate(true);
            	SetPriceButton(roomData);
            }

			SelectedRoomOptionsBar.GetComponent<BaseControlContainer>().AlignControls(false);

            // The label is filled and moved above the room before it fades in, so the fade starts
            // at the room's position.
            InfoLabel.GetComponent<MainSceneRoomInfoLabel>().SetInfo(roomSelected);
            UpdateRoomInfoLabelPosition();
            InfoLabel.GetComponent<BaseControl>().Show(0.2f);
        }
        else {
            // Reached on null or while a room is being placed. It hides the bar and label and
            // forgets the room, so LateUpdate then skips label tracking.
            SelectedRoomOptionsBar.GetComponent<BaseControl>().Hide(0.2f);
            InfoLabel.GetComponent<BaseControl>().Hide(0.2f);
            _roomSelected = null;
        }
    }

	/// <summary>
	/// Shows accept and reject around a room being placed, with Accept grayed out while the
	/// position is invalid. Hiding leaves _roomSelected alone; OnCastleRefresh and Start follow a
	/// hide with RoomSelectionHandler(null), which clears it.
	/// </summary>
	private void NewRoomButtonsHandler (GameObject roomGO, bool bShow, bool validPosition) {
		if (bShow) {
			AcceptButton.GetComponent<BaseControl>().Show(0.2f);
			RejectButton.GetComponent<BaseControl>().Show(0.2f);

			if (!validPosition) {
				AcceptButton.GetComponent<BaseControl>().SetGrayedOut(true);
			} else {
				AcceptButton.GetComponent<BaseControl>().SetGrayedOut(false);
			}

			// Storing the room makes Update and LateUpdate track it. The immediate call places the
			// buttons before their first rendered frame.
			_roomSelected = roomGO;
			UpdateNewRoomButtonsPositions();
		} else {
			AcceptButton.GetComponent<BaseControl>().Hide(0.2f);
			RejectButton.GetComponent<BaseControl>().Hide(0.2f);
		}
	}

	/// <summary>
	/// Projects two points one unit above the room's top, one unit right for Accept and one unit
	/// left for Reject. Each point goes from game-camera world space to screen space and then into
	/// GUI-camera world space. Only x and y follow the room; each button keeps its own z. Example:
	/// a room at x 5, y 0 with height 3 gives points (6, 4) and (4, 4) before projection.
	/// </summary>
	private void UpdateNewRoomButtonsPositions () {
		if (_roomSelected == null)
			return;

		float roomHeight = _roomSelected.GetComponent<BaseRoom>().RoomHeight;

		Vector3 roomCorner = _roomSelected.transform.position;
		roomCorner.y += roomHeight + 1;
		roomCorner.x += 1;

		Vector2 cornerTouchPosition = Singleton.CameraManager.GameCamera.WorldToScreenPosition(roomCorner);
        Vector3 cornerPosition = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(cornerTouchPosition);
		AcceptButton.transform.position = new Vector3(cornerPosition.x, cornerPosition.y, AcceptButton.transform.position.z);

		roomCorner = _roomSelected.transform.position;
		roomCorner.y += roomHeight + 1;
		roomCorner.x -= 1;

		cornerTouchPosition = Singleton.CameraManager.GameCamera.WorldToScreenPosition(roomCorner);
        cornerPosition = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(cornerTouchPosition);
		RejectButton.transform.position = new Vector3(cornerPosition.x, cornerPosition.y, RejectButton.transform.position.z);
	}

	/// <summary>
	/// Uses the same two-camera projection as the accept and reject buttons, but centred and half a
	/// unit above the room's top. A room at y 1 with height 2 projects from y 3.5. Both callers
	/// ensure _roomSelected is set first.
	/// </summary>
	private void UpdateRoomInfoLabelPosition () {
		float roomHeight = _roomSelected.GetComponent<BaseRoom>().RoomHeight;

		Vector3 roomCorner = _roomSelected.transform.position;
		roomCorner.y += roomHeight + .5f;

		Vector2 cornerTouchPosition = Singleton.CameraManager.GameCamera.WorldToScreenPosition(roomCorner);
        Vector2 cornerPosition = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(cornerTouchPosition);

		InfoLabel.transform.position = new Vector3(cornerPosition.x, cornerPosition.y, InfoLabel.transform.position.z);
	}

    //----------------------------------------------
    //	Castle Refresh State
    //----------------------------------------------
    private void OnCastleRefresh(CastleManager.RoomEventType eventState, GameObject roomRef) {
		// Selection, finished construction, upgrade and boost rebuild the options bar for roomRef,
		// while deselection and removal clear it. Moves during placement show accept and reject,
		// with Accept grayed on an invalid spot. Placed or canceled hides both button sets. Every
		// event, handled or not, ends in RefreshLayout.
		switch (eventState) {
			case CastleManager.RoomEventType.ROOM_SELECTED:
            case CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED:
            case CastleManager.RoomEventType.ROOM_UPGRADED:
            case CastleManager.RoomEventType.ROOM_BOOSTED:
				RoomSelectionHandler(roomRef);
				break;
			case CastleManager.RoomEventType.ROOM_DESELECTED:
            case CastleManager.RoomEventType.ROOM_REMOVED:
            	RoomSelectionHandler(null);
            	break;
            case CastleManager.RoomEventType.ROOM_MOVED_TO_VALID_POSITION:
				NewRoomButtonsHandler(roomRef, true, true);
				break;
			case CastleManager.RoomEventType.ROOM_MOVED_TO_INVALID_POSITION:
				NewRoomButtonsHandler(roomRef, true, false);
				break;
			case CastleManager.RoomEventType.ROOM_PLACED:
			case CastleManager.RoomEventType.ROOM_CANCELED:
				NewRoomButtonsHandler(roomRef, false, true);
                RoomSelectionHandler(null);
				break;
			default:
				break;
		}
        
		RefreshLayout();
    }

    //----------------------------------------------
    //	Refresers
    //----------------------------------------------
    private void SetPriceButton(DataManager.CastleDataManager.CastleData.RoomData roomSelected) {
        // Both children sit inside the button's ButtonContainer. The resource sprite is re-enabled
        // and the label reset to white each time, because a previous room may have switched it off
        // or tinted it.
        GameObject buttonPriceLabelGO = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("ButtonContainer").GetComponent<BaseControlContainer>().GetChildByName("buttonTextLabel");
        GameObject buttonResourcesSprite = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("ButtonContainer").GetComponent<BaseControlContainer>().GetChildByName("buttonResourcesSprite");
        buttonResourcesSprite.GetComponent<BaseControl>().Activate(true);

        buttonPriceLabelGO.GetComponent<BaseGraphicControl>().SetColor(new Color(1f, 1f, 1f));
		// Upgrade is hidden when the next level exceeds the cap allowed at the throne's maximum
		// level. Example: if the cap is 5 and the room is level 5, then 5 < 6, so Upgrade is
		// switched off and the bar realigned before returning.
		DataManager.BalconomyDataManager.RoomLevel maxThroneLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelData(DataManager.CastleDataManager.GetRoomId(DataManager.CastleDataManager.CastleData.RoomType.THRONE));
        if (Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelForThroneAtLevel(roomSelected.BalconomyId, maxThroneLevel.level) < (roomSelected.Level + 1)) {
            UpgradeButton.GetComponent<BaseControl>().Activate(false);
            SelectedRoomOptionsBar.GetComponent<BaseControlContainer>().AlignControls(false);
            return;
        }

        // The next level's cost is written to the label, which also updates the control's width to
        // fit the new text.
        DataManager.BalconomyDataManager.RoomLevel nextLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(roomSelected.BalconomyId, roomSelected.Level + 1);
		DataManager.BalconomyDataManager.RoomDefinition roomTypeDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetRoomDefinition(roomSelected.BalconomyId);
        int roomCost = nextLevel.costValue;
        buttonPriceLabelGO.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(roomCost.ToString(), 10.0f, buttonPriceLabelGO);

        // upgradeCostCategoryId picks both the sprite and the resource compared. A cost above the
        // held amount tints the label; for example, a cost of 500 with 300 mana held is tinted.
        // Any other category leaves the sprite from the previous room.
        switch (roomTypeDefinition.upgradeCostCategoryId) {
            case "resourceMana": {
                    Usefull.Sprite.ChangeSprite(buttonResourcesSprite, "mana");
                    if (nextLevel.costValue > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA)) {
                        buttonPriceLabelGO.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor);
                    }
                    break;
                }
        
            case "resourceGold": {
                    Usefull.Sprite.ChangeSprite(buttonResourcesSprite, "gold");
                    if (nextLevel.costValue > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD)) {
                        buttonPriceLabelGO.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor);
                    }
                    break;
                }
        }

        UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("ButtonContainer").GetComponent<BaseControlContainer>().AlignControls(false);
    }

	/// <summary>
	/// Sets the premium button to one of three modes and returns true while it stays active. With
	/// finishUpgrade true, it uses finish-now mode priced from the remaining construction seconds.
	/// Otherwise, for a room not under construction, a production room not yet boosted gets boost
	/// mode, and anything else gets already-boosted mode with the remaining boost time. Only a room
	/// under construction with finishUpgrade false deactivates the button and returns false. Both
	/// callers ignore the return value.
	/// </summary>
	private bool SetPremiumButton(DataManager.CastleDataManager.CastleData.RoomData roomSelected, bool finishUpgrade) {
		if (finishUpgrade) {
			PremiumButton.GetComponent<PremiumButton>().ButtonState = global::PremiumButton.EPremiumButtonState.FINISH_IMMEDIATLY_BUILDING_UPGRADE;
			PremiumButton.GetComponent<PremiumButton>().SetPremiumButton((float) Singleton.CastleManager.GetRemainingRoomConstructionTime(roomSelected).TotalSeconds, roomSelected.Type.ToString());
			return true;
        }
        if (roomSelected.IsUnderConstruction == false) {
        	DataManager.CastleDataManager.CastleData.ProductionRoomData productionRoom = roomSelected as DataManager.CastleDataManager.CastleData.ProductionRoomData;
        	if (productionRoom != null && Singleton.CastleManager.IsProductionRoomAlreadyBoosted (productionRoom) == false) {
				PriceBonusData productionBoostData = new PriceBonusData(productionRoom.Type, PriceBonusData.PBDType.PBD_BOOST, productionRoom.Level);
				PremiumButton.GetComponent<PremiumButton>().ButtonState = global::PremiumButton.EPremiumButtonState.BOOST_PRODUCTION;
				PremiumButton.GetComponent<PremiumButton>().SetPremiumButton (productionBoostData);
			} else {
				PremiumButton.GetComponent<PremiumButton>().ButtonState = global::PremiumButton.EPremiumButtonState.ALREADY_BOOSTED;
				PremiumButton.GetComponent<PremiumButton>().SetTimeLeft (Singleton.CastleManager.GetRemainingRoomBoostTime (productionRoom));
			}
			return true;
		} 
	
		PremiumButton.GetComponent<BaseControl>().Activate(false);
		
        return false;
    }

    /// <summary>
    /// Formats a span as at most its two largest non-zero units. For example: 1 day 3 hours gives
    /// "1d 3h ", 2 hours 0 minutes gives "2h ", 5 minutes 7 seconds gives "5m 7s", and a zero span
    /// gives "0s". Spans with days never show minutes or seconds.
    /// </summary>
    private string FormatTimeLabel(TimeSpan timeToFormat) {
        string labelText = "";

        if (timeToFormat.Days != 0) {
        	labelText = timeToFormat.Days + "d ";

        	if (timeToFormat.Hours != 0) {
        		labelText = labelText + timeToFormat.Hours + "h ";
        	}
        }
        else if (timeToFormat.Hours != 0) {
        	labelText = timeToFormat.Hours + "h ";

        	if (timeToFormat.Minutes != 0) {
        		labelText = labelText + timeToFormat.Minutes + "m ";
        	}
        }
        else if (timeToFormat.Minutes != 0) {
        	labelText = timeToFormat.Minutes + "m ";
        	if (timeToFormat.Seconds != 0) {
        		labelText = labelText + timeToFormat.Seconds + "s";
        	}
        }
        else {
            labelText = labelText + timeToFormat.Seconds + "s";
        }

    	return labelText;
    }

    private void OnResourceRoomCollected (BaseResourceProductionRoomEdit prodRoomRef) {
        // Creates a flying resource as a child of the collected room at its local origin and sets
        // its render queue. Init then receives the gold or mana button that matches the room's
        // resource.
        FlyingResourceControl flyingResource = Instantiate(FlyingResourceControlPrefab.gameObject).GetComponent<FlyingResourceControl>();
        flyingResource.gameObject.transform.parent = prodRoomRef.transform;
        flyingResource.gameObject.transform.localPosition = Vector3.zero;
        flyingResource.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
		switch (prodRoomRef.GetTypeOfResourceFromThisRoom ()) {
		case ResourceManager.ResourceType.GOLD:
			flyingResource.Init (GoldButton);
			break;
		case ResourceManager.ResourceType.MANA:
			flyingResource.Init (ManaButton);
			break;
		}
    }

    /// <summary>
    /// Only room-level or full castle refreshes rebuild the HUD; every other refresh type is
    /// ignored.
    /// </summary>
    private void OnCastleDatRefresh(DataManager.CastleDataManager.CastleRefreshDataType refreshedDataType) {
        if (refreshedDataType == DataManager.CastleDataManager.CastleRefreshDataType.ROOMS ||
            refreshedDataType == DataManager.CastleDataManager.CastleRefreshDataType.ALL) {
            RefreshLayout();   
        }
    }

	/// <summary>
	/// Applies one grayed-out state to every entry of myButtons: true grays them out and false
	/// restores them.
	/// </summary>
	public void GreyOutAllButtons(bool activate) {
		for (int counter = 0; counter < myButtons.Length; counter++) {
			myButtons[counter].GetComponent<BaseControl>().SetGrayedOut(activate);
		}
	}

    private void ResourceManager_OnResourceCountChanged() {
        RefreshLayout();
    }

    /// <summary>
    /// Only stores the flag. The help button follows it at the next RefreshLayout, and clicks are
    /// blocked from the next press.
    /// </summary>
    public void SetTutorialInProgressFlag(bool inProgress) {
        _bIsTutorialInProgress = inProgress;
    }

    /// <summary>
    /// Hides the main navigation buttons for the tutorial and shows them again afterwards. Help is
    /// hidden but not re-shown here.
    /// </summary>
    public void ActivateTutorialLayout (bool active) {
        if (active) {
			ProfileButton.GetComponent<BaseControl>().Activate(false);
			TestButton.GetComponent<BaseControl>().Activate(false);
			MapButton.GetComponent<BaseControl>().Activate(false);
			ShopButton.GetComponent<BaseControl>().Activate(false);
			BuildersButton.GetComponent<BaseControl>().Activate(false);
			ShieldButton.GetComponent<BaseControl>().Activate(false);
			TrophiesButton.GetComponent<BaseControl>().Activate(false);
			NotificationButton.GetComponent<BaseControl>().Activate(false);
			HelpButton.GetComponent<BaseControl>().Activate(false);
        } else {
			ProfileButton.GetComponent<BaseControl>().Activate(true);
			TestButton.GetComponent<BaseControl>().Activate(true);
			MapButton.GetComponent<BaseControl>().Activate(true);
			ShopButton.GetComponent<BaseControl>().Activate(true);
			BuildersButton.GetComponent<BaseControl>().Activate(true);
			ShieldButton.GetComponent<BaseControl>().Activate(true);
			TrophiesButton.GetComponent<BaseControl>().Activate(true);
			NotificationButton.GetComponent<BaseControl>().Activate(true);
		}
    }

    /// <summary>
    /// Both indicator helpers raise an event through SiEventManager that carries the shared fade
    /// time and a HIDE or SHOW type. No reference to the indicator itself is kept here.
    /// </summary>
    private void HideUpgaradeIndicator() {
        Singleton.SiEventManager.RaiseSiEvent(new UpgradeNotificationButton.UpgradeNotificationEvents(UPGRADE_NOTIFICATION_FADE, UpgradeNotificationButton.UpgradeNotificationEvents.EventType.HIDE));
    }

    private void ShowUpgaradeIndicator() {
        Singleton.SiEventManager.RaiseSiEvent(new UpgradeNotificationButton.UpgradeNotificationEvents(UPGRADE_NOTIFICATION_FADE, UpgradeNotificationButton.UpgradeNotificationEvents.EventType.SHOW));
    }

    //----------------------------------------------
    //	Page Button Handler
    //----------------------------------------------
    /// <summary>
    /// Handles Button's clicks and does basic sound of them.
    /// </summary>
    /// <param name="button">Clicked button reference.</param>
    protected override void OnPageButtonClick(GameObject button) {
        // The base handler runs even during the tutorial; only this class's actions are skipped.
        base.OnPageButtonClick(button);

        if (_bIsTutorialInProgress) {
            return;
        }

        // Dispatch is by GameObject name, so renaming a button in the scene disconnects it from
        // its case without any error.
        string buttonName = button.name;

        switch (buttonName) {
            case "buttonShop": {
                    // Any room being placed is aborted before the shop opens.
                    Singleton.CastleManager.AbortInsertingNewRoom();
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_MAIN, 0, true, 0.2f), true);
                    SoundManager.PlaySFX("fxGuiEnterShop");
                    // Opening the shop clears the new-items flag, saves temporary data at once and
                    // refreshes, which removes the shop mark.
                    bool bShowInventoryNewItemsMark = Singleton.DataManager.TemporaryManager.Viewer.ShouldShowInventoryNewItemsMark();
                    if (bShowInventoryNewItemsMark)
                    {
                        Singleton.DataManager.TemporaryManager.Writer.SetInventoryNewInventoryItemMarkToShow(false);
                        Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData();
						RefreshLayout();
                    }
                    break;
                }            

            case "buttonCancel": {
                    // Cancel and the other room actions below do nothing when no room is in edit.
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
					// The delegate is declared before it is assigned, so the lambda can refer to
					// itself. It unsubscribes after the first answer, yes or no, if Popups still
					// exists.
					MessagePopup.YesNoChoosen AskPlayerIfHesSure = null;
					AskPlayerIfHesSure = (bool bResult) => {
                        if (bResult) {
                            DataManager.CastleDataManager.CastleData.RoomData roomData = Singleton.CastleManager.GetSelectedRoomData();
                            if (roomData.IsUnderConstruction) {
				    			// The upgrade price for the next level is returned through the
				    			// shopping mall with factor 1.0, and then construction is
				    			// cancelled. For level 0, _roomSelected is cleared first.
				    			PriceBonusData upgradeBonusData = new PriceBonusData(roomData.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, roomData.Level + 1);
								Singleton.ShoppingMall.IDecideToReturnThisPreciousPriceBonusData(upgradeBonusData, 1.0f);
								if (roomData.Level == 0) // Was bought from the shop
								{
									_roomSelected = null;
								}
                                Singleton.CastleManager.CancelRoomConstruction(roomData);
                            }
                        }
                        if (Singleton.GuiManager.Popups != null) {
							Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= AskPlayerIfHesSure;
                        }
                    };
					Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += AskPlayerIfHesSure;
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP, new MessagePopup.MessageParams(MessagePopup.EMenuMassage.MESSAGE_CUSTOM, MessagePopup.EMessegeType.MESSAGE_QUESTION, "Building canceling", "Are You sure?", 0.2f));
                    break;
                }
        
        // Button's Edit Posibilities
            case "buttonFlip": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    ReinforcementRoomEdit reinformentRoom = Singleton.CastleManager.GetSelectedRoomInEdit().GetComponent<ReinforcementRoomEdit>();
                    if ( reinformentRoom != null) {
                        reinformentRoom.Flip();
                    }
                    break;
                }

            case "buttonDestroy": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    ReinforcementRoomEdit reinforcementRoom = Singleton.CastleManager.GetSelectedRoomInEdit().GetComponent<ReinforcementRoomEdit>();
                    if (reinforcementRoom != null) {
                        MessagePopup.YesNoChoosen AskPlayerIfCancel = null;
                        // Uses the same one-shot subscription as Cancel. The lambda captures the
                        // fortification that was selected when the button was pressed, not when
                        // the player answers.
                        AskPlayerIfCancel = (bool bResult) => {
                            if (bResult) {
                                reinforcementRoom.DestroyFortification();
                            }
                            if (Singleton.GuiManager.Popups != null) {
                                Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= AskPlayerIfCancel;
                            }
                        };
                        Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += AskPlayerIfCancel;
                        Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP, new MessagePopup.MessageParams(MessagePopup.EMenuMassage.MESSAGE_CUSTOM, MessagePopup.EMessegeType.MESSAGE_QUESTION, "Fortification destruction", "Are You sure?", 0.2f));
                    }
                    break;
                }

            case "buttonUpgrade": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    // The upgrade popup receives the selected room's data; everything else happens
                    // inside the popup.
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.UPGRADE_POPUP, new UpgradePopup.UpgradePopupParams(Singleton.CastleManager.GetSelectedRoomData(), null, 0.2f));
                    break;
                }

            case "buttonOptions": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    Singleton.CastleManager.GetSelectedRoomInEdit().RoomOptionsButtonHandler();
                    break;
                }

            case "buttonInfo": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    Singleton.CastleManager.GetSelectedRoomInEdit().RoomInfoButtonHandler();
                    break;
                }

            case "buttonPremium": {
                    // Premium acts on whatever mode SetPremiumButton last configured, and no
                    // selection check is made here.
                    PremiumButton.GetComponent<PremiumButton>().ShowPopup();
                    break;
                }

            case "buttonCollect": {
                    if (Singleton.CastleManager.GetSelectedRoomInEdit() == null) {
                        return;
                    }
                    Singleton.CastleManager.GetSelectedRoomInEdit().GetComponent<BaseResourceProductionRoomEdit>().CollectButtonHandler();
                    break;
                }

            case "buttonLootCartCollect": {

                    // The loot cart is looked up by scene object name on each press. The bar is
                    // hidden whether or not the cart was found.
                    GameObject lootCart = GameObject.Find("lootCart");
                    if (lootCart != null)
                    {
                        lootCart.GetComponent<LootCartBehavior>().CollectResourcesFromLootCart();
                    }

                    RoomSelectionHandler(null);
                    break;
                }

            case "buttonGold": {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, -1420, true, 0.2f), true); // Opens the store at Golds 
                    break;
                }
        
            case "buttonMana": {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, -2000, true, 0.2f), true); // Opens the store at Mana 
                    break;
                }

            case "buttonGems": {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, 0, true, 0.2f), true); // Opens the store at Gems
                    break;
                }

            case "buttonProfile": {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.PROFILE_POPUP, new ProfilePopup.ProfilePopupParams(Singleton.DataManager.ProfileManager.JSONData, Singleton.DataManager.ProfileManager.Viewer.GetPlayerID(), 0.2f));
                    break;
                }

            case "buttonBuilders": {
                    // With a free builder, the upgrade indicator shows at once unless its timer is
                    // already running. Without one, the resources shop opens.
                    if (Singleton.CastleManager.IsAnyBuilderFree(false)) {
                        if (_upgradeIcoState == eUpgradeIcoState.NOTHING) {
                            _fTimestampUpgradeIco = Time.time;
                            _upgradeIcoState = eUpgradeIcoState.SHOW_WITHOUT_WAITING;
                        }
                    } else {
                        Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_RESOURCES, 0, true, 0.2f));
                    }
                    break;
                }

            case "buttonShield": {
                    break;
                }

            case "buttonTrophies": {
                    break;
                }
        
            case "buttonNotification": {
                    // Clears the static new-notification flag before opening the notifications
                    // popup on the attack category.
                    NewNotificationIndicatorControl.bNewNotification = false;
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK, 0.2f));
                    break;
                }
			
			case "buttonMap": {
					// Logs a scene-enter event through BIManager before changing to the map scene.
					Singleton.BIManager.LogEvent<BIManager.SCENE_ENTER_BAEVENT>(BIManager.SCENE_ENTER_BAEVENT.MAP_SCENE);
					Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAP);

					break;
				}
			
			case "buttonAccept": {
					// Accept and reject only call the castle manager. The buttons are hidden by
					// OnCastleRefresh on ROOM_PLACED or ROOM_CANCELED, not here.
					Singleton.CastleManager.ConfirmNewRoomPlacement();
					break;
				}
			
			case "buttonReject": {
					Singleton.CastleManager.AbortInsertingNewRoom();
					break;
				}

		    case "buttonAddBuilders": {
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_RESOURCES, 0, true, 0.2f));
		    		break;
		    	}
		    case "buttonHelp": {
                    // Subscribed before the popup opens, and OnAskForContactSupport removes itself
                    // after any answer.
                    Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += OnAskForContactSupport;
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP, new MessagePopup.MessageParams(MessagePopup.EMenuMassage.MESSAGE_SEND_EMAIL_TO_SUPPORT, MessagePopup.EMessegeType.__MESSAGE_TYPE_COUNT, "", "", 0.2f));
		    		break;
		    	}
        }
    }

    /// <summary>
    /// On yes, builds the email description from the options data and opens the mail composer
    /// through the external utilities implementation. The handler always unsubscribes, so each
    /// press of Help handles exactly one answer.
    /// </summary>
    private void OnAskForContactSupport(bool bAnswer) {
        if (bAnswer) {
            DataManager.EmailDescription email = Singleton.DataManager.GetEmailDescriptionFromOptions();
            Singleton.ExternalUtillsManager.Implementation.showMailComposer(email);
        }

        Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= OnAskForContactSupport;
    }
}
