/*
 * Drives one projectile tile in the GUI, and ControlMode decides how the tile looks and behaves.
 * SetProjectileData stores the projectile and calls InitControl. InitControl fills the amount,
 * level, sprite and price, then PrepareProjectileControlForMode turns each part of the tile on or
 * off for the mode. Each frame, Update uses the same data to redraw the production progress bar or
 * the battle cooldown curtain. Clicks, held presses and the destroy and info buttons become
 * events, manager calls or popups, again chosen by mode.
 */
using UnityEngine;


public class ProjectileControl: BaseButton
{
    #region Reference game objects
    public GameObject DestroyProjectileButton;
    public GameObject InfoButton;

    public GameObject BottomBannerContainer;
    public GameObject ProjectileSprite;
    public GameObject ProjectileAmountTextLabel;
    public GameObject ProjectileLevelTextLabel;
    public GameObject ProjectileResourcePriceTextLabel;
    public GameObject ProjectileResourcePriceSprite;
    public GameObject ProgressBarControl;
    public GameObject ProjectileCooldownCurtain;
	#endregion

    #region variables
    /// <summary>
    /// The mode must be set before SetProjectileData or InitControl runs with data, because both
    /// the price shown and the parts activated are chosen from it at init time.
    /// </summary>
    public enum ProjectileControlMode { PRODUCTION_QUEUE, PRODUCTION_SELECTION, AMMO_STORAGE, BATTLE_SCENE_PROJECTILE_BUTTON, LABORATORY_SELECTION, PROFILE_POPUP };
    public ProjectileControlMode ControlMode = ProjectileControlMode.PRODUCTION_SELECTION;
    /// <summary>
    /// Stays null until SetProjectileData is called. While it is null, Update returns early and
    /// InitControl leaves every label untouched.
    /// </summary>
    private ProjectileManager.BaseProjectileData _projectileData = null;
    #endregion

    #region fast production control
    /// <summary>
    /// Seconds a press must be held before repeats begin; after that, one action fires every
    /// PressActionBetweenTicksTime seconds. With 1.0 and 0.1, holding for two seconds fires once on
    /// press, once near one second, and then about ten more times.
    /// </summary>
    public float PressActionSpeedUpDelay = 1.0f;
    public float PressActionBetweenTicksTime = 0.1f;
    /// <summary>
    /// Countdown shared by the production-selection press handler and the destroy button press
    /// handler. Each of them resets it on PRESS.
    /// </summary>
    private float _pressActionDelay = 0.0f;
    #endregion

    #region UnityMonoBehaviour


    protected override void Awake()
    {
        base.Awake();
    }


    protected override void Start()
    {
        base.Start();
    }


    protected override void Update()
    {
        base.Update();

        if (_projectileData == null)
        {
            return;
        }
				
		// Production state
        if (ControlMode == ProjectileControlMode.PRODUCTION_QUEUE)
        {
            // Projectile production progress
            if (_projectileData.ProductionTimeLeftInSeconds > 0.0f)
            {
                // Update progress bar
                if (ProgressBarControl.GetComponent<BaseControl>().IsActive() == true)
                {
                    // The bar is only fed while it is active. A queue entry whose bar was never
                    // enabled through EnableProductionProgressBar stays hidden even while its time
                    // counts down.
                    ProgressBarControl.GetComponent<ProgressBarControl>().SetRemainingTime(System.TimeSpan.FromSeconds(_projectileData.ProductionTimeLeftInSeconds), _projectileData.GetProductionTime());
                }
            }
            else
            {
                // Once production time reaches zero, the bar is switched off.
                ProgressBarControl.GetComponent<BaseControl>().Activate(false);
            }

        }
		
		// Battle scene usage
		if( ControlMode == ProjectileControlMode.BATTLE_SCENE_PROJECTILE_BUTTON)
        {
			// Cooldown
			if(_projectileData.CooldownTimeLeft > 0.0f)
			{
                // Enable curtain
                ProjectileCooldownCurtain.GetComponent<BaseGraphicControl>().Activate(true);
				SetGrayedOut(true);
			
				// The curtain height follows the fraction of cooldown left, and Mathf.Lerp clamps
				// that fraction to 0..1. With 3 of 10 seconds left the fraction is 0.3, giving a
				// height of 60.6 at the fixed width of 200.
				ProjectileCooldownCurtain.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(200.0f, Mathf.Lerp(0.0f, 202.0f, _projectileData.CooldownTimeLeft/_projectileData.CooldownTimeValue));
			}
			else
			{
                // Ungraying and hiding the curtain repeat every frame while there is no cooldown.
                SetGrayedOut(false);
                // Disable curtain
                ProjectileCooldownCurtain.GetComponent<BaseGraphicControl>().Activate(false);
			}
		}
    }

    #endregion

    #region Control setup & handling

    protected override void ShowInternal(float fadingTime)
    {
        base.ShowInternal(fadingTime);

        // Removing the handler before adding it keeps a single subscription when the control is
        // shown again without a hide in between, so one press does not fire twice.
        DestroyProjectileButton.GetComponent<GUIWidgetInput>().onPress -= OnControlButtonPress;
        DestroyProjectileButton.GetComponent<GUIWidgetInput>().onPress += OnControlButtonPress;

        InfoButton.GetComponent<GUIWidgetInput>().onClick -= OnControlButtonClick;
        InfoButton.GetComponent<GUIWidgetInput>().onClick += OnControlButtonClick;

    }

    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal(fadingTime);

        // Handlers are detached on hide, so a hidden control ignores button input.
        DestroyProjectileButton.GetComponent<GUIWidgetInput>().onPress -= OnControlButtonPress;

        InfoButton.GetComponent<GUIWidgetInput>().onClick -= OnControlButtonClick;
    }


    public override void InitControl(bool bInitState = false)
    {
        base.InitControl(bInitState);

        // Refresh button state each time we init control
        
        if (_projectileData != null)
        {
            // amount
            ProjectileAmountTextLabel.GetComponent<TextFieldExtension>().SetNumber(_projectileData.Amount);
            // level
            ProjectileLevelTextLabel.GetComponent<TextFieldExtension>().SetNumber(_projectileData.Level);
            // sprite
            Usefull.Sprite.ChangeSprite(ProjectileSprite, _projectileData.SpriteId);

            // The current level data, next level data and definition are all looked up by the raw
            // projectile ID from ProjectileManager, and any of them may come back null.
            DataManager.BalconomyDataManager.ProjectileLevel projectileLevelData = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(_projectileData.ID), _projectileData.Level);
            DataManager.BalconomyDataManager.ProjectileLevel projectileNextLevelData = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(_projectileData.ID), _projectileData.Level + 1);

            DataManager.BalconomyDataManager.ProjectileDefinition projectileDefinitionData = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDefinition(Singleton.ProjectileManager.GetRawProjectileID(_projectileData.ID));

            // Prices are set only in laboratory and production-selection modes, and only when
            // current level data exists. In every other case the label keeps whatever number it
            // had before.
            if (projectileLevelData != null)
            {
                if (ControlMode == ProjectileControlMode.LABORATORY_SELECTION)
                {
                    // Price
                    if (projectileNextLevelData != null)
                    {
                        // In the laboratory the price is the research cost of the next level. At
                        // the last level, where no next level exists, the current level's research
                        // cost is shown instead.
                        ProjectileResourcePriceTextLabel.GetComponent<TextFieldExtension>().SetNumber(projectileNextLevelData.researchCost);
                    }
                    else
                    {
                        ProjectileResourcePriceTextLabel.GetComponent<TextFieldExtension>().SetNumber(projectileLevelData.researchCost);
                    }
                }
                else if (ControlMode == ProjectileControlMode.PRODUCTION_SELECTION)
                {
                    // Price
                    ProjectileResourcePriceTextLabel.GetComponent<TextFieldExtension>().SetNumber(projectileLevelData.costValue);
                }
            }

            if (projectileDefinitionData != null)
            {
                // The cost icon changes only for these two category ids. Any other id leaves the
                // sprite as it was.
                if (projectileDefinitionData.costCategoryId == "resourceMana")
                {
                    Usefull.Sprite.ChangeSprite(ProjectileResourcePriceSprite, "mana");
                }
                else if (projectileDefinitionData.costCategoryId == "resourceGold")
                {
                    Usefull.Sprite.ChangeSprite(ProjectileResourcePriceSprite, "gold");
                }

            }

            // Realign
            ProjectileResourcePriceTextLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();

            // Adjust button for production mode
            PrepareProjectileControlForMode();
        }

    }

    public override void SetGrayedOut(bool bGrayOut)
    {
        base.SetGrayedOut(bGrayOut);
        // The info button is ungrayed after the base call grays the whole control, so it stays
        // usable during a cooldown or any other grayed state.
        InfoButton.GetComponent<BaseControl>().SetGrayedOut(false);
    }



    /* Shows and hides the parts of the control that belong to the current mode */
    private void PrepareProjectileControlForMode()
    {

        // Info button is always inactive during init
        InfoButton.GetComponent<BaseControl>().Activate(false);

        // Level is shown only for projectiles with level > 1
        if (_projectileData.Level > 1)
        {
            ProjectileLevelTextLabel.transform.parent.GetComponent<BaseControl>().Activate(true);
        }
        else
        {
            ProjectileLevelTextLabel.transform.parent.GetComponent<BaseControl>().Activate(false);
        }

        // Progress bar is inactive by default
        ProgressBarControl.GetComponent<BaseControl>().Activate(false);



        // Parts not named in a case keep their earlier state. For example, the two selection modes
        // never touch BottomBannerContainer and never switch the price sprite on.
        switch (ControlMode)
        {
            case ProjectileControlMode.PRODUCTION_QUEUE:

                // Show remove button
                DestroyProjectileButton.GetComponent<BaseControl>().Activate(true);

                // Show proper banner
                BottomBannerContainer.GetComponent<BaseControl>().Activate(true);

                // Hide price
                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(false);
                ProjectileResourcePriceSprite.GetComponent<BaseControl>().Activate(false);

                // Show projectile amount
                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(true);

                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(false);

                break;

            case ProjectileControlMode.PRODUCTION_SELECTION:

                // Show price
                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(true);

                // Show info button
                InfoButton.GetComponent<BaseControl>().Activate(true);

                // Selection tiles have no remove button and show no amount.
                DestroyProjectileButton.GetComponent<BaseControl>().Activate(false);

                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(false);

                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(false);

                break;

            case ProjectileControlMode.LABORATORY_SELECTION:

                // Show price
                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(true);

                // Hide info button
                InfoButton.GetComponent<BaseControl>().Activate(false);

                DestroyProjectileButton.GetComponent<BaseControl>().Activate(false);

                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(false);

                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(false);

                break;

            case ProjectileControlMode.BATTLE_SCENE_PROJECTILE_BUTTON:

                BottomBannerContainer.GetComponent<BaseControl>().Activate(true);

                DestroyProjectileButton.GetComponent<BaseControl>().Activate(false);

                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(true);

                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(false);
                ProjectileResourcePriceSprite.GetComponent<BaseControl>().Activate(false);

                // In battle the curtain is switched on here, and Update then resizes it or hides
                // it according to the cooldown.
                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(true);

                break;

            case ProjectileControlMode.AMMO_STORAGE:

                BottomBannerContainer.GetComponent<BaseControl>().Activate(true);

                DestroyProjectileButton.GetComponent<BaseControl>().Activate(true);

                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(true);

                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(false);
                ProjectileResourcePriceSprite.GetComponent<BaseControl>().Activate(false);

                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(false);


                break;

            case ProjectileControlMode.PROFILE_POPUP:

                // The profile popup hides everything except the sprite and, for levels above 1,
                // the level label. The info button and progress bar were already turned off above.
                BottomBannerContainer.GetComponent<BaseControl>().Activate(false);

                DestroyProjectileButton.GetComponent<BaseControl>().Activate(false);

                ProjectileAmountTextLabel.GetComponent<BaseControl>().Activate(false);

                ProjectileResourcePriceTextLabel.GetComponent<BaseControl>().Activate(false);
                ProjectileResourcePriceSprite.GetComponent<BaseControl>().Activate(false);

                ProjectileCooldownCurtain.GetComponent<BaseControl>().Activate(false);


                break;

        }

    }
	
	
    public void SetProjectileData(ProjectileManager.BaseProjectileData ProjectileData)
    {
        _projectileData = ProjectileData;
        // Passing true re-initializes at once, so the labels, price and mode parts match the new
        // projectile right away.
        InitControl(true);
    }

    public ProjectileManager.BaseProjectileData GetProjectileData()
    {
        return _projectileData;
    }


    public void EnableProductionProgressBar(bool bEnable)
    {
        // Lets the owner show the queue bar. Update refreshes it only while it is active and
        // switches it off when production time reaches zero.
        ProgressBarControl.GetComponent<BaseControl>().Activate(bEnable);
    }

    #endregion

    #region Actions

    protected override void ClickActionInternal()
    {

        base.ClickActionInternal();

        switch (ControlMode)
        {
            // choosing projectile in play mode - click means selecting it for play usage
            case ProjectileControlMode.BATTLE_SCENE_PROJECTILE_BUTTON:

                // Makes this projectile the catapult's current ammo, selected by its raw
                // projectile ID.
                Singleton.CatapultManager.ChangeCurrentlyUsedAmmoType(Singleton.ProjectileManager.GetRawProjectileID(_projectileData.ID));
                SoundManager.PlaySFX("fxGuiBattleAmmoSelect", true);

                break;


            case ProjectileControlMode.LABORATORY_SELECTION:

                // The upgrade popup opens only if it is not already shown or opening, but the
                // sound plays on every click.
                if( !Singleton.GuiManager.Popups.UpgradePopup.IsShowOrShowInProgress() )
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.UPGRADE_POPUP, new UpgradePopup.UpgradePopupParams(null, _projectileData, 0.2f) );
                SoundManager.PlaySFX("fxGuiAmmoAdd");

                break;

            default :

                break;
        }

    }

    protected override void PressActionInternal(GUIWidgetInput.PressDesc pressDesc)
    {
        // Only production selection reacts to presses. Each press or repeat tick raises an
        // add-to-queue event rather than changing the queue directly.
        switch (ControlMode)
        {
            case ProjectileControlMode.PRODUCTION_SELECTION :

                switch (pressDesc.pressState)
                {
                    case GUIWidgetInput.PressDesc.PressState.PRESS:

                         Singleton.SiEventManager.RaiseSiEvent(new ProjectileManager.ProjectileProductionEvent(this._projectileData, ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_ADDED_TO_QUEUE));
                        SoundManager.PlaySFX("fxGuiAmmoAdd");

                        _pressActionDelay = PressActionSpeedUpDelay;

                        break;

                    case GUIWidgetInput.PressDesc.PressState.STILL_PRESSED:

                        // The countdown runs on TimeMachine.deltaTimeReal. When it reaches zero,
                        // one more projectile is added and the countdown restarts at the shorter
                        // tick time.
                        _pressActionDelay -= Singleton.TimeMachine.deltaTimeReal;
                        if (_pressActionDelay <= 0.0f)
                        {
                            Singleton.SiEventManager.RaiseSiEvent(new ProjectileManager.ProjectileProductionEvent(this._projectileData, ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_ADDED_TO_QUEUE));
                            SoundManager.PlaySFX("fxGuiAmmoAdd");
                            
                            _pressActionDelay = PressActionBetweenTicksTime;

                        }
                        break;

                    case GUIWidgetInput.PressDesc.PressState.RELEASE:

                        break;


                }

                break;


            default:
                break;
        }
        
    }

    protected override void GreyedOutClickActionInternal()
    {
        base.GreyedOutClickActionInternal();

        switch (ControlMode)
        {
            case ProjectileControlMode.BATTLE_SCENE_PROJECTILE_BUTTON:
                // A battle button that is grayed out shows a red message text instead of selecting
                // the ammo.
                Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_13"), Color.red);
                break;

            case ProjectileControlMode.PRODUCTION_SELECTION:

                // Free capacity is total capacity minus what is stored and what is in production.
                // With a total of 100, 60 stored and 30 in production, 10 is free: a projectile
                // needing 12 gets the first message and one needing 8 gets the second.
                if( ( _projectileData.SpaceRequirement >  Singleton.DataManager.CastleManager.Viewer.GetTotalAmmoCapacity() - (Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInStorage() + Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInProduction())) )
                {
                    Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_12"), Color.red);
                }
                else
                {
               Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_9"), Color.red);
                }
                break;

            case ProjectileControlMode.LABORATORY_SELECTION:
                // The laboratory acts the same grayed out as not: the upgrade popup still opens
                // and the sound still plays.
                if (!Singleton.GuiManager.Popups.UpgradePopup.IsShowOrShowInProgress())
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.UPGRADE_POPUP, new UpgradePopup.UpgradePopupParams(null, _projectileData, 0.2f));

                SoundManager.PlaySFX("fxGuiAmmoAdd");
                break;


            default:
                break;
        }

    }



    protected void OnControlButtonClick(GameObject button)
    {
        // Buttons are told apart by GameObject name, so renaming the object called "InfoButton"
        // stops the info popup from opening.
        switch (button.name)
        {
            case "InfoButton":

                switch (ControlMode)
                {
                    // The info popup opens only from these two modes, and
                    // PrepareProjectileControlForMode activates the info button only in production
                    // selection.
                    case ProjectileControlMode.PRODUCTION_SELECTION:
                    case ProjectileControlMode.LABORATORY_SELECTION:
                        Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.INFO_POPUP, new InfoPopup.InfoPopupParams(_projectileData, 0.2f));
                        break;

                }

                break;

                
        }
    }

    protected void OnControlButtonPress(GUIWidgetInput.PressDesc pressDesc)
    {
        // This matches the object name "ProjectileDestroyButton", not the field name
        // DestroyProjectileButton.
        switch (pressDesc.go.name)
        {
            case "ProjectileDestroyButton":

                switch (pressDesc.pressState)
                {
                    case GUIWidgetInput.PressDesc.PressState.PRESS:

                        SoundManager.PlaySFX("fxGuiAmmoRemove");

                        // In the queue, removal is raised as an event. In any other mode, such as
                        // ammo storage, the projectile is taken out of storage directly through
                        // ProjectileManager.
                        if (ControlMode == ProjectileControlMode.PRODUCTION_QUEUE)
                        {
                            Singleton.SiEventManager.RaiseSiEvent(new ProjectileManager.ProjectileProductionEvent(_projectileData, ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_REMOVED_FROM_QUEUE));
                        }
                        else
                        {
                            Singleton.ProjectileManager.RemoveProjectileFromStorage(_projectileData.ID);
                        }

                        // Removal uses the same hold timing as adding: repeats start after
                        // PressActionSpeedUpDelay, then come every PressActionBetweenTicksTime.
                        _pressActionDelay = PressActionSpeedUpDelay;
                        break;

                    case GUIWidgetInput.PressDesc.PressState.STILL_PRESSED:

                        _pressActionDelay -= Singleton.TimeMachine.deltaTimeReal;
                        if (_pressActionDelay <= 0.0f)
                        {
                            SoundManager.PlaySFX("fxGuiAmmoRemove");

                            if (ControlMode == ProjectileControlMode.PRODUCTION_QUEUE)
                            {
                                Singleton.SiEventManager.RaiseSiEvent(new ProjectileManager.ProjectileProductionEvent(_projectileData, ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_REMOVED_FROM_QUEUE));
                            }
                            else
                            {
                                Singleton.ProjectileManager.RemoveProjectileFromStorage(_projectileData.ID);
                            }

                            _pressActionDelay = PressActionBetweenTicksTime;

                             

                        }
                        break;

                    case GUIWidgetInput.PressDesc.PressState.RELEASE:
                        
                        break;
                }


              

                break;


         
        }


    }


    #endregion
}
