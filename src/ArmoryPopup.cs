using UnityEngine;
using System.Collections;

//! The armory popup shows all the available ammo to production and person who produces ammo.
public class ArmoryPopup : BasePopup
{
    //! Progress bar showing used ammo slots.
	public GameObject  AmmoSlotsProgressBar;
    //! Protuction projectile controls.
	public GameObject  ProductionContainer;
    //! Queue container.
	public GameObject  QueueContainer;
    //! Empty queue label.
	public GameObject  EmptyQueueLabel;
    //! Arrow button for moving comprehensive queue to the left.
   	public GameObject  QueueLeftArrowButton;
    //! Arrow button for moving comprehensive queue to the right.
	public GameObject  QueueRightArrowButton;
    //! Premium button for skipping the waiting time on production.
	public GameObject  PremiumButton;
    //! Button for shortening the waiting time on production by watching videos.
    public GameObject VideoButton;
    //! List contains layout desc for every available projectile.
    public GameObject ProductionProjectilesLayoutDesc;
    //! List contains layout desc for every possible slot in queue.
    public GameObject QueueProjectilesLayoutDesc;
    //! Text field for mana.
    public GameObject ManaContainer;
    //! Text field for gems
    public GameObject GemsContainer;
    //! Go to storage button
    public GameObject StorageButton;
    //! Container for timer controls
    public GameObject TimerContainer;

    //! Instance of room data.
    private DataManager.CastleDataManager.CastleData.RoomData _roomRef;
	//! Time to the end of the production.
	private TextFieldExtension totalTimeLabel;

    //!  Offset in the queue of the first element showed.
    private int _iQueueShowedPositionStart = 0; 

    //! Array of controls for production.
    private GameObject[] ProjectileProductionControlTab;
    //! Array of controls for queue.
    private GameObject[] ProjectileQueueControlTab;
	//! Const defines max size of the queue container.
	const int AMMO_QUEUE_SIZE = 5;
    //! Used to show images for projectile selection/cancelation.
    private bool _bShowInfoButtons;

    //! Class is containing params used while showing this popup
    public class ArmoryPopupParams : PopupParams
    {
        public DataManager.CastleDataManager.CastleData.RoomData RoomRef; //!< Reference to the menager room.
        public bool ShowInfoButtons; //!< If True shows displays gem selection images for the popup.

        /*! 
         * Constructor
         * \param roomReference Reference to the room in the player castles list.
		 * \param showInfoButtons Info buttons which can be used to select stone on order in the armory popup.
		 */
        public ArmoryPopupParams(DataManager.CastleDataManager.CastleData.RoomData roomReference, bool showInfoButtons = true, float fadeTime = DEFAULT_FADE_TIME) :
            base(fadeTime)
        {
            RoomRef = roomReference;
            ShowInfoButtons = showInfoButtons;
        }
    }
    
    protected override void Awake()
    {
        base.Awake();

        //0. Prepare ProductionProjectilesLayoutDesc objects
        ProductionProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref ProjectileProductionControlTab);

        //1. Prepare ProductionQueueLayoutDesc objects
        QueueProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref ProjectileQueueControlTab);
    }

    protected override void Start()
    {
        base.Start();
    }
    
    protected override void Update()
    {
        base.Update();

        UpdateTotalTimeLabel();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    //! Show popup
    public override void ShowWindow(BasePopup.PopupParams showParams)
    {
        base.ShowWindow(showParams);
        // All three values come from the same cast, so showParams must be an ArmoryPopupParams.
        ShowWindowInternal(((ArmoryPopupParams)showParams).RoomRef, ((ArmoryPopupParams)showParams).ShowInfoButtons, ((ArmoryPopupParams)showParams).fFadingTime);
    }


    //! Internal implementation. Show popup.
    protected void ShowWindowInternal(DataManager.CastleDataManager.CastleData.RoomData armoryRef, bool showInfoButtons, float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);

        //Save armory data.
        _roomRef = armoryRef;

        // Popup title label
        GameObject popupTitle = popupBaseControls.GetComponent<PopupBaseControl>().popupLabel;
        // The title is built as the room name, "(", the level text, the level number and ")".
        popupTitle.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton<TextManager>.Instance.GetText("ROOM_ARMORY") +
                                                                     "(" + Singleton<TextManager>.Instance.GetText("LEVELINFO") + _roomRef.Level.ToString() + ")",
                                                                     true);

        // Armory time to finish label 
        _bShowInfoButtons = showInfoButtons;

        //0. Display "Time to the end" logic
        GameObject totalTimeToFinishLabelRef = TimerContainer.GetComponent<BaseControlContainer>().GetChildByName("TimeToFinishLabel");
        // Update reads totalTimeLabel every frame, so it has to be assigned here before the
        // countdown runs.
        totalTimeLabel = TimerContainer.GetComponent<BaseControlContainer>().GetChildByName("TimeCounterLabel").GetComponent<TextFieldExtension>();
        totalTimeToFinishLabelRef.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton<TextManager>.Instance.GetText("ARMORYTIMETOFINISH"), true);

        //1. Prepare all objects at the armory popup.
        PrepareWindowObjects(_bShowInfoButtons);
        // The queue is refreshed after the production controls, and it also refreshes the premium
        // and video buttons.
        UpdateProductionQueueControls();

        RefreshResourceLabels();

        //X. Register needed event handlers
        Singleton<ProjectileManager>.Instance.OnStorageAmmoChangeEvent -= OnPlayerAmmoChange;
        // Removing before adding keeps a single subscription even if the popup is shown again
        // without being hidden.
        Singleton<ProjectileManager>.Instance.OnStorageAmmoChangeEvent += OnPlayerAmmoChange;

        Singleton<ResourceManager>.Instance.OnResourceCountChanged -= OnResourceCountChanged;
        // Same remove-then-add pattern, so OnResourceCountChanged is registered only once.
        Singleton<ResourceManager>.Instance.OnResourceCountChanged += OnResourceCountChanged;

        Singleton<AdsManager>.Instance.onVideoAdPrepared -= OnVideoAdAvailable;
        // Same remove-then-add pattern for the ad-prepared event.
        Singleton<AdsManager>.Instance.onVideoAdPrepared += OnVideoAdAvailable;

        Singleton<AdsManager>.Instance.onVideoAdClosed -= OnVideoAdClosed;
        // Same remove-then-add pattern for the ad-closed event.
        Singleton<AdsManager>.Instance.onVideoAdClosed += OnVideoAdClosed;

        Singleton<SiEventManager>.Instance.UnregisterEventHandler<ProjectileManager.ProjectileProductionEvent>(OnProductionProjectileEvent);
        // Unregistering first keeps a single production event handler across repeated shows.
        Singleton<SiEventManager>.Instance.RegisterEventHandler<ProjectileManager.ProjectileProductionEvent>(OnProductionProjectileEvent);

        //show and hide storage button during tutorial
        if (Singleton<DataManager>.Instance.ProfileManager.Viewer.IsTutorialInProgress())
        {
            // The storage button is hidden while the tutorial is in progress.
            StorageButton.GetComponent<BaseControl>().Activate(false);
        }
        else
        {
            StorageButton.GetComponent<BaseControl>().Activate(true);
        }
    }
    
    //! Override this function to implement custom internal hiding implementation
    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal(fadingTime);

        // Drops the handlers registered in ShowWindowInternal so a hidden armory stops reacting to
        // ammo, ad and production events.
        Singleton<ProjectileManager>.Instance.OnStorageAmmoChangeEvent -= OnPlayerAmmoChange;
        Singleton<AdsManager>.Instance.onVideoAdPrepared -= OnVideoAdAvailable;
        Singleton<AdsManager>.Instance.onVideoAdClosed -= OnVideoAdClosed;
        Singleton<SiEventManager>.Instance.UnregisterEventHandler<ProjectileManager.ProjectileProductionEvent>(OnProductionProjectileEvent);
    }
	

    //! Internal function used to initialize all windows projectile lists and dispaly information.
    private void PrepareWindowObjects(bool showInfo)
    {
		//1. Display "number of slots" logic
		UpdateAmmoSlotsLabel();
        
        //2. Display projectile - available for production - production controls. (Stones!)
        System.Collections.Generic.List<ProjectileManager.ProjectileProducibility> productionProjectileList = Singleton<ProjectileManager>.Instance.GetProductionListForArmoryLevel(_roomRef.Level);

        // Free space is total capacity minus stored and in-production ammo; for example, 50 - 20 -
        // 10 = 20.
        int spaceLeftInCastle = Singleton<DataManager>.Instance.CastleManager.Viewer.GetTotalAmmoCapacity() -
                                Singleton<DataManager>.Instance.CastleManager.Viewer.GetAmmoCapacityInStorage() -
                                Singleton<DataManager>.Instance.CastleManager.Viewer.GetAmmoCapacityInProduction();
            
       // If the list size does not match the number of controls, nothing is updated and the
       // controls keep their previous data.
       if (productionProjectileList.Count != ProjectileProductionControlTab.Length)
            return;

        for (int i=0; i<ProjectileProductionControlTab.Length; i++)
        {
            ProjectileProductionControlTab[i].GetComponent<ProjectileControl>().SetProjectileData(productionProjectileList[i].projectileData);

            // A projectile is greyed out if it cannot be produced or needs more space than is
            // left; needing exactly the space left still fits.
            if (!productionProjectileList[i].Productibility || productionProjectileList[i].projectileData.SpaceRequirement > spaceLeftInCastle) //Element cannot be produced
            {
                ProjectileProductionControlTab[i].GetComponent<BaseControl>().SetGrayedOut(true);
            }
            else
            {
                ProjectileProductionControlTab[i].GetComponent<BaseControl>().SetGrayedOut(false);
            }

            // Info buttons follow the showInfo flag passed when the popup is shown.
            ProjectileProductionControlTab[i].GetComponent<ProjectileControl>().InfoButton.GetComponent<BaseControl>().Activate(showInfo);
        }
    }

    /// Refresh values on resource labels 
    private void RefreshResourceLabels()
    {
        if(ManaContainer != null)
        {
            ManaContainer.GetComponent<ResourceControl>().SetResourceButton(Singleton<ResourceManager>.Instance.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA), Singleton<ResourceManager>.Instance.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA));
        }

        if(GemsContainer != null)
        {
            // Gems are passed a capacity of 0, while mana gets its storage capacity.
            GemsContainer.GetComponent<ResourceControl>().SetResourceButton(Singleton<ResourceManager>.Instance.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY), 0);
            // The parent container is realigned because the gems value can change the control's
            // size.
            GemsContainer.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
        }
    }

	/*! Internal fucntion used to refresh Ammo slots label. */
	private void UpdateAmmoSlotsLabel()
    {
        // Used slots count both stored ammo and ammo in production; for example, 20 + 10 of 50.
        AmmoSlotsProgressBar.GetComponent<ProgressBarControl>().SetFormatedFilling(Singleton<DataManager>.Instance.CastleManager.Viewer.GetAmmoCapacityInStorage()
            + Singleton<DataManager>.Instance.CastleManager.Viewer.GetAmmoCapacityInProduction(),
                                                                                     Singleton<DataManager>.Instance.CastleManager.Viewer.GetTotalAmmoCapacity());
    }

    //! Internal function used to update queue projectiles
    private void UpdateProductionQueueControls()
    {
        // Get data from the projectile manager
        System.Collections.Generic.List<ProjectileManager.BaseProjectileData> projectilesProductionQueue = Singleton<ProjectileManager>.Instance.GetProductionQueue();

		//1. If conditial operator answers that there are some gameObjects in the production queue...
		if (projectilesProductionQueue.Count > 0)
		{
			//1.A Manage arrows left-right lela visibility
			if (projectilesProductionQueue.Count - _iQueueShowedPositionStart > AMMO_QUEUE_SIZE)
				QueueLeftArrowButton.GetComponent<BaseControl>().Activate(true);				
			else
				QueueLeftArrowButton.GetComponent<BaseControl>().Activate(false);

			// The two arrows depend on _iQueueShowedPositionStart; the left arrow shows when more
			// than AMMO_QUEUE_SIZE items lie past the offset.
			if (_iQueueShowedPositionStart > 0)
				QueueRightArrowButton.GetComponent<BaseControl>().Activate(true);
			else
				QueueRightArrowButton.GetComponent<BaseControl>().Activate(false);
                
            //1.B Manage container visibility
            EmptyQueueLabel.GetComponent<BaseControl>().Activate(false);

			//1.C Make sure that everything that should be visible is visible and
			//	  the projectile queue content starts with right element.	
			for (int i=0; i < ProjectileQueueControlTab.Length; i++)
			{
				// This holds when i + offset is below the queue count; for example, with count 7,
				// offset 2 and 5 controls, queue items 2 to 6 are shown.
				if (projectilesProductionQueue.Count -1 -i - _iQueueShowedPositionStart >= 0)
				{	
                    ProjectileQueueControlTab[i].GetComponent<BaseControl>().Show();
                    
                    ProjectileQueueControlTab[i].GetComponent<ProjectileControl>().SetProjectileData(projectilesProductionQueue[i + _iQueueShowedPositionStart]);
                }
				else
				{
                    ProjectileQueueControlTab[i].GetComponent<BaseControl>().Hide();
				}

                //Enable/disable progress bar for first slot
                ProjectileQueueControlTab[i].GetComponent<ProjectileControl>().EnableProductionProgressBar(i == 0);
			}
		}
		else
		{
			QueueLeftArrowButton.GetComponent<BaseControl>().Activate(false);
			QueueRightArrowButton.GetComponent<BaseControl>().Activate(false);

			for (int i=0; i < ProjectileQueueControlTab.Length; i++)
			{
                ProjectileQueueControlTab[i].GetComponent<BaseControl>().Hide();
            }

            EmptyQueueLabel.GetComponent<BaseControl>().Activate(true);
        }

        // Both buttons depend on the total production time, so they are refreshed whenever the
        // queue changes.
        UpdatePremiumButton();
        UpdateVideoAdButton();
    }

    /// Display - or not - premium button
    private void UpdatePremiumButton()
    {
        //When armory popup is showing it means production is enabled, so the premium button should be enabled at this moment

        //enable the premium button - showing premium button means that the production must be enabled (by code)
        PremiumButton.GetComponent<PremiumButton>().ButtonState = global::PremiumButton.EPremiumButtonState.FINISH_IMMEDIATLY_PRODUCTION;

        // The premium button is shown only while some production time is left.
        float totalProductionTime = Singleton<ProjectileManager>.Instance.GetTotalProductionTime();

        //okay so we have to display the premium button so lets set it up and show it
        if(totalProductionTime > 0)
        {
            PremiumButton.GetComponent<BaseControl>().Show();

            //Display premium button
            PremiumButton.GetComponent<PremiumButton>().SetPremiumButton(totalProductionTime, "armoryProductionFinish");
        }
        else
        {
            //hide premium button
            PremiumButton.GetComponent<BaseControl>().Hide();
        }
    }

    /// Display - or not - video ad button
    private void UpdateVideoAdButton()
    {
        float totalProductionTime = Singleton<ProjectileManager>.Instance.GetTotalProductionTime();

        //okay so we have to display the video ad button so lets set it up and show it
        if (!Singleton<DataManager>.Instance.ProfileManager.Viewer.IsTutorialInProgress() &&
            totalProductionTime > 0 &&
            Singleton<AdsManager>.Instance.IsVideoAdAvailable())
        {
            VideoButton.GetComponent<BaseControl>().Show();

            // This logs every time the button is shown, which happens on each queue refresh and
            // each ad-prepared event.
            Singleton<BIManager>.Instance.LogEvent(BIManager.TRANSACTION_BAEVENT.BOOST_AMMO_PRODUCTION_FOR_AD_WATCH, "BOOST AMMO FOR AD", "BUTTON SHOW", 1);
        }
        else
        {
            //hide video ad button
            VideoButton.GetComponent<BaseControl>().Hide();
        }
    }

    //! Update total time counter
    private void UpdateTotalTimeLabel()
    {
        //Take the full production queue production time.
        float remainingTime = Singleton<ProjectileManager>.Instance.GetTotalProductionTime();

        //Display only if the value in the queue is higher than zero
        if (remainingTime > 0)    
        {
            // Adding 1 second rounds up; for example, 59.4 s becomes 60.4 s and is shown as
            // 00:01:00.
            System.TimeSpan span = System.TimeSpan.FromSeconds(remainingTime + 1); //+1 in case the remaining time isn't an integer

            totalTimeLabel.SetTextOnLabel(span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2"), true);
        }
        else
        {
            // When nothing is being produced, the counter shows zero.
            totalTimeLabel.SetTextOnLabel("00:00:00", true);
        }
    }

    //! Event handler for player ammo change
    private void OnPlayerAmmoChange(System.Collections.Generic.List<ProjectileManager.BaseProjectileData> playerStoredProjectilesList)
    {
        UpdateAmmoSlotsLabel();
    }

    ///When any resource count is changed
    private void OnResourceCountChanged()
    {
        RefreshResourceLabels();
    }
    
	//! Button click event
	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		switch (button.name)
		{
			case "LeftArrowButton":
				// The left arrow moves the shown window one item further into the queue.
				_iQueueShowedPositionStart = _iQueueShowedPositionStart + 1;
				UpdateProductionQueueControls();	
				break;

			case "RightArrowButton":
				// The right arrow moves the window one item back toward the start of the queue.
				_iQueueShowedPositionStart = _iQueueShowedPositionStart - 1;
				UpdateProductionQueueControls();
				break;

			case "buttonPremium":
				PremiumButton.GetComponent<PremiumButton>().ShowPopup();
				break;
            case "StorageButton":
                    Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.AMMO_STORAGE_POPUP,
                                                 new AmmoStoragePopup.AmmoStoragePopupParams(DEFAULT_FADE_TIME), true, false);
                break;
            case "buttonVideo":
                    // The boost is logged only if an ad actually started; the reward comes later,
                    // in OnVideoAdClosed.
                    bool wasVideoAdShowed = Singleton<AdsManager>.Instance.TryToShowVideoAd();
                    if (wasVideoAdShowed)
                    {
                        Singleton<BIManager>.Instance.LogEvent(BIManager.TRANSACTION_BAEVENT.BOOST_AMMO_PRODUCTION_FOR_AD_WATCH, "BOOST AMMO FOR AD", "PLAY VIDEO", 1);
                    }
			    	break;

			default:
				break;
		}
    }
    /// Button greyed out click event

    protected override void OnWindowGreyedOutButtonClick(GameObject button)
    {
        base.OnWindowGreyedOutButtonClick(button);

        switch (button.name)
        {
            case "buttonPremium":
                // Clicking the greyed-out premium button only shows a red message.
                Usefull.ShortCalls.ShowSimpleMessageText(Singleton<TextManager>.Instance.GetText("MESSAGEPOPUPTITLE_16"), Color.red);
                break;

            default:
                break;
        }
    }
    #region Tutorial support

    //modify projectile button
    public void TutorialModifyProjectileButton(ProjectileManager.ProjectileGenericType type, TutorialManager.ETutorialControlType tutorialControlType, int productionCount)
    {
        for (int i = 0; i < ProjectileProductionControlTab.Length; ++i)
        {
            // Only the first control with a matching generic type is changed, and then the method
            // returns.
            if (ProjectileProductionControlTab[i].GetComponent<ProjectileControl>().GetProjectileData().GetProjectileGenericType() == type)
            {
                TutorialControl tutorialControl = ProjectileProductionControlTab[i].GetComponent<TutorialControl>();
                if (tutorialControl == null)
                {
                    // TutorialControl is added when it is missing, so repeated calls reuse the
                    // same component.
                    tutorialControl = ProjectileProductionControlTab[i].AddComponent<TutorialControl>();
                }
                tutorialControl.tutorialControlType = tutorialControlType;
                // Writes the amount into the data object held by the control.
                ProjectileProductionControlTab[i].GetComponent<ProjectileControl>().GetProjectileData().Amount = productionCount;
                return;
            }
        }
    }

    #endregion

    //! Ammo production globa event handler
    private void OnProductionProjectileEvent(ProjectileManager.ProjectileProductionEvent productionEvent)
    {
        switch(productionEvent.ProjectileProductionEventType)
        {
            case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_ADDED_TO_QUEUE:
                // Adding to the queue is what starts production in ProjectileManager.
                Singleton<ProjectileManager>.Instance.ProduceProjectile(productionEvent.ProducedProjectile);
                break;
            
            case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_REMOVED_FROM_QUEUE:
                int position = Singleton<ProjectileManager>.Instance.GetProjectilePositionInQueue(productionEvent.ProducedProjectile);
                
                // A position of -1 means the projectile is not in the queue, so there is nothing
                // to cancel.
                if (position != -1)
                {
                    Singleton<ProjectileManager>.Instance.CancelProducingProjectile(productionEvent.ProducedProjectile, position);
                }
                break;

            case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_PRODUCED:
                // A finished projectile needs no action here beyond the shared refresh below.
                break;
        }

        // After every production event the queue and the greying are recomputed, because free
        // space changes.
        UpdateProductionQueueControls();
        PrepareWindowObjects(_bShowInfoButtons);

        // The profile is saved immediately after each production event.
        Singleton<DataManager>.Instance.ProfileManager.PushImmediatelyProfileData();
    }

    private void OnVideoAdAvailable()
    {
        UpdateVideoAdButton();
    }

    private void OnVideoAdClosed(AdsManager.VideoAdShowResultEnum result)
    {
        // The production time is reduced only for a rewarded result; every other result just gets
        // logged.
        if (result == AdsManager.VideoAdShowResultEnum.VIDEO_AD_REWARD)
        {
            //user showed the video ad and we're good to go with the reward, which is shortened ammo production time
            float percentReducedTime = Singleton<DataManager>.Instance.BalconomyManager.Viewer.GetVideoAdAmmoProductionTimeReduce();
            Singleton<ProjectileManager>.Instance.ReduceProductionTimeByPercentage(percentReducedTime);
        }

        //Log result no matter what result
        Debug.Log("OnVideoAdClosed: " + result);
        // Every close result is logged, rewarded or not.
        Singleton<BIManager>.Instance.LogEvent(BIManager.TRANSACTION_BAEVENT.BOOST_AMMO_PRODUCTION_FOR_AD_WATCH, "BOOST AMMO FOR AD", "RESULT: " + result, 1);
    }
}
