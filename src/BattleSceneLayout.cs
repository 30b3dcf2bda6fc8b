/*
 * Drives the battle screen GUI. It builds one projectile control per slot, each with an empty-slot
 * sprite behind it. It listens to manager events to refresh the resource counters, damage, stars,
 * enemy banner and loaded ammo, and it swaps between the before-battle and in-battle control sets.
 * Start attaches the profile, ammo, scene, battle-data and loot handlers at once, but the damage,
 * stars, layout-change and catapult handlers are attached only when scene loading reaches END;
 * OnDestroy detaches all of them. Button clicks are routed by GameObject name to the battle and
 * catapult managers, and tutorial code toggles the quit and end-battle buttons through the public
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleSceneLayout : SceneGuiLayoutBase
{
    public GameObject ProjectileButtonsContainer;
    public GameObject ProjectileControlerPrefabRef;
    public GameObject ProjectileSelectorContainer;
    public GameObject StartButtonContainer;
    public GameObject FlyingResourcePrefabRef;
    public GameObject FlyingStarControl;
    public GameObject ReturnToCatapultButton;
    
    public TextFieldExtension EndBattleButtonText;
    public TextFieldExtension DamageResult;
    public TextFieldExtension CounterToBattleEnd;
    public TextFieldExtension CounterToBeginBattle;

    public GameObject EnemyBanner;

    public ResourceControl PlayerGold;
    public ResourceControl PlayerMana;
    public ResourceControl EnemyGold;
    public ResourceControl EnemyMana;
    
    public GameObject BattleProjectilesLayoutDesc;
    public GameObject StarsContainer;
    public GameObject WinScore;

    public GameObject ProjectileIndicatorPrefabRef;
    public GameObject QuitButton;
    
    public GameObject EmptyAmmoSlotSpritePrefab;

    //////////////////////////////////////////////////////////////////

    private float _fTimeBetweenResourcesFly = 1.5f;
    /// <summary>
    /// Holds the Time.time of the last flying-resource spawn, and stays -1 until the first one.
    /// OnLootChange compares against it so spawns are at least _fTimeBetweenResourcesFly (1.5 s)
    /// apart; loot updates that arrive sooner still refresh the counters.
    /// </summary>
    private float _lastFlyResourcesTime = -1;
    /// <summary>
    /// Holds the projectile slot controls, filled by InstantiateProjectileControls in Awake. Slot i
    /// shows entry i of the player's projectile list in RefreshProjectilesControlButtons.
    /// </summary>
    private GameObject[] ProjectileBatleControlTab;
    /// <summary>
    /// Set by tutorial code through SetTutorialInProgressFlag. While it is true,
    /// ChangeInBattleLayout leaves the end-battle button hidden.
    /// </summary>
    private bool _bIsTutorialInProgress = false;
    //////////////////////////////////////////////////////////////////


    protected override void Awake()
    {
        base.Awake ();
        // The layout descriptor creates the slot controls and hands the array back by ref, and
        // everything below in Awake depends on that array being filled.
        BattleProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref ProjectileBatleControlTab);

        float dimScale = BattleProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().controlScale;
        for(int i = 0; i < ProjectileBatleControlTab.Length; ++i)
        {
            // Each slot gets an empty-ammo sprite under the same parent at the same local
            // position, so a backing sprite sits at every slot whether or not its control is
            // active.
            GameObject slot = GameObject.Instantiate(EmptyAmmoSlotSpritePrefab);
            
            slot.transform.parent = ProjectileBatleControlTab[i].transform.parent;
            slot.transform.localPosition = ProjectileBatleControlTab[i].transform.localPosition;
            slot.transform.localScale = Vector3.one;
            
            // Only the sliced sprite's own scale uses the descriptor's controlScale; the transform
            // scale stays at one.
            slot.GetComponent<tk2dSlicedSprite>().scale = new Vector3(dimScale, dimScale, 1.0f);
        }
        
        // Appends the projectile controls after the existing myButtons entries. With 3 buttons and
        // 10 controls the merged array has 13 entries, and control i lands at index 3 + i.
        GameObject[] mergeContainer = new GameObject[myButtons.Length + ProjectileBatleControlTab.Length];
        for(int i = 0; i < myButtons.Length; ++i)
        {
            mergeContainer[i] = myButtons[i];
        }

        for(int i = 0; i < ProjectileBatleControlTab.Length; ++i)
        {
            mergeContainer[i + myButtons.Length] = ProjectileBatleControlTab[i];
        }

        myButtons = mergeContainer;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    #region Unity methods

    protected override void Start ()
    {
        base.Start ();
        // These handlers are attached immediately; the damage, stars, layout and catapult handlers
        // wait for OnSceneLoad.
        Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
        Singleton.ProjectileManager.OnStorageAmmoChangeEvent += OnPlayerAmmoChange;

        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        Singleton.BattleManager.ChangeBattleData += OnBattleChangeData;
        Singleton.ResourceManager.OnLootChange += OnLootChange;
        
        // A zero fade time sets the initial before-battle state instantly instead of animating it.
        ChangeBeforeBattleLayout(true, 0.0f);
        ChangeInBattleLayout(false, 0.0f);
        
        // Fills the slot controls from the player's current projectile list before any ammo-change
        // event arrives.
        RefreshProjectilesControlButtons();
    }
    
    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        switch(phase)
        {
        // Only the END phase is handled; any other phase passes through the switch with no effect.
        case ScenesManager.LevelStatePhase.END:
        {
            Singleton.BattleManager.OnBattleDamageCountChange += OnDamageChange;
            Singleton.BattleManager.OnBattleStarsCountChange += OnStarsChange;
            
            Singleton.BattleManager.ChangeBattleLayout += ChangeLayoutToBattle;
            
            Singleton.CatapultManager.OnProjectileLoaded += OnProjectileLoadedToCatapult;
            // Reads Catapult at this point, so the catapult object has to exist by the time the
            // END phase is reported.
            Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired += SpawnProjectileIndicator;
            
            // The handler unsubscribes itself, so the handlers above are attached once even if
            // more scene loads follow.
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
            
            break;
        }
        }
    }

    protected override void OnDestroy()
    {
        // When Singleton is not valid, no handler is detached and only the base cleanup runs.
        if(Singleton.IsValid)
        {
            Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
            Singleton.ProjectileManager.OnStorageAmmoChangeEvent -= OnPlayerAmmoChange;

            // Removing a delegate that was never added is a no-op in C#, so these removals work
            // whether or not OnSceneLoad ever reached END.
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;

            Singleton.BattleManager.OnBattleDamageCountChange -= OnDamageChange;
            Singleton.BattleManager.OnBattleStarsCountChange -= OnStarsChange;

            Singleton.BattleManager.ChangeBattleLayout -= ChangeLayoutToBattle;
            Singleton.BattleManager.ChangeBattleData -= OnBattleChangeData;
            Singleton.ResourceManager.OnLootChange -= OnLootChange;
         

            Singleton.CatapultManager.OnProjectileLoaded-= OnProjectileLoadedToCatapult;
            // Checks the catapult for null first, because calling GetComponent on a null reference
            // would throw a NullReferenceException.
            if(Singleton.CatapultManager.Catapult != null)
            {
                Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired -= SpawnProjectileIndicator;
            }
        }

        base.OnDestroy ();
    }

    //////////////////////////////////////////////////////////////////

    private void OnStarsChange(int countOfStars)
    {
        // A star count of zero or less changes nothing.
        if(countOfStars > 0)
        {
            EndBattleButtonText.SetTextOnLabel("BATTLEBTNEND", true, false, false, false);

            // Marks every star before the newest one as earned. With 3 stars, Star_1 and Star_2
            // get the star01 sprite, and Star_3 is handed to the flying star animation below.
            for(int y = 0; y < countOfStars - 1; ++y)
            {
                GameObject star = StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_" + (y + 1).ToString());
                Usefull.Sprite.ChangeSprite(star, "star01");
            }

            // Only counts 1 to 3 start the flying star; a higher count still marks stars but
            // animates none.
            switch(countOfStars)
            {
            case 1:
                {
                    FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_1"));
                    break;
                }
            case 2:
                {
                    FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_2"));
                    
                    break;
                }
            case 3:
                {
                    FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_3"));
                    break;
                }
            }
        }
    }

    private void OnDamageChange(float damageDealt)
    {
        // The format {0,5:0} rounds to a whole number right-aligned in five characters, so 42.6
        // becomes "   43", followed by a percent sign and the localized BATTLEINFO text.
        string damageText = string.Format("{0,5:0}% " + Singleton.TextManager.GetText("BATTLEINFO"), damageDealt);
        DamageResult.SetTextOnLabel(damageText, false, false, false, false);
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    void OnLootChange(int playerGold, int playerMana, int goldToSteal, int manaToSteal, int goldLooted, int manaLooted, BaseRoomBattle roomRef, int resourcesLootedFromRoom)
    {
        // The four counters are refreshed on every call; only the flying animation below is
        // throttled.
        PlayerGold.SetResourceButton(playerGold);
        PlayerMana.SetResourceButton(playerMana);
        EnemyGold.SetResourceButton(goldToSteal);
        EnemyMana.SetResourceButton(manaToSteal);

        // diffTime is the number of seconds since the last spawn. Before the first spawn it is set
        // to twice the gap (3 s), so the check passes. Example: a last spawn at 9.0 and a call at
        // 10.0 give 1.0, which is below 1.5, so nothing flies.
        float diffTime = 0.0f;
        if(_lastFlyResourcesTime > 0)
            diffTime = Time.time - _lastFlyResourcesTime;
        else
            diffTime = _fTimeBetweenResourcesFly * 2;

        // A null roomRef updates the counters without any animation. The timestamp is stored
        // before spawning, so the next spawn must wait the full gap.
        if(roomRef != null && diffTime > _fTimeBetweenResourcesFly)
        {
            _lastFlyResourcesTime = Time.time;
            
            FlyingResourceControl resource = GameObject.Instantiate(this.FlyingResourcePrefabRef.gameObject).GetComponent<FlyingResourceControl>();
            // The flying object is parented to the room at its local origin, then Init receives
            // the counter object that matches the room's resource type.
            resource.transform.parent = roomRef.transform;
            resource.transform.localPosition = Vector3.zero;
            resource.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
            
            switch(roomRef.GetTypeOfResourceFromThisRoom())
            {
            case ResourceManager.ResourceType.GOLD:
            {
                SoundManager.PlaySFX("fxGuiGoldCollect");
                resource.Init(PlayerGold.gameObject);
                break;
            }
                
            case ResourceManager.ResourceType.MANA:
            {
                SoundManager.PlaySFX("fxGuiManaCollect");
                resource.Init(PlayerMana.gameObject);
                break;
            }
                
            // A throne yields both resources, so both sounds play and a second flying object is
            // made for mana next to the gold one.
            case ResourceManager.ResourceType.THRONE:
            {
                SoundManager.PlaySFX("fxGuiGoldCollect");
                SoundManager.PlaySFX("fxGuiManaCollect");
                resource.Init(PlayerGold.gameObject);
                
                FlyingResourceControl manaResource = GameObject.Instantiate(this.FlyingResourcePrefabRef.gameObject).GetComponent<FlyingResourceControl>();
                manaResource.transform.parent = roomRef.transform;
                manaResource.transform.localPosition = Vector3.zero;
                manaResource.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
                manaResource.Init(PlayerMana.gameObject);
                
                break;
            }
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    protected override void ShowInternal(float fadingTime)
    {
        base.ShowInternal (fadingTime);
    }

    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal (fadingTime);
    }

    protected override void Update()
    {
        base.Update ();

        // Both counters are rewritten every frame from BattleManager's elapsed times, formatted by
        // GetTimeToShowFromSeconds.
        CounterToBeginBattle.SetTextOnLabel(Singleton.TextManager.GetText("BATTLECOUNTERTOBATTLE") + Usefull.Time.GetTimeToShowFromSeconds(Singleton.BattleManager.fElapsedTimeToBattle), false, false, false, false);
        string textCounter = Usefull.Time.GetTimeToShowFromSeconds(Singleton.BattleManager.fElapsedBattleTime);
        CounterToBattleEnd.SetTextOnLabel(textCounter, false, false, false, false);

        // The return-to-catapult button is shown only while a battle is in progress and the
        // catapult is off screen. Show or Hide is called on it every frame, so any other change to
        // it lasts only until the next Update.
        if(Singleton.GameManager.IsBattleInProgress() && !Singleton.CatapultManager.IsCatapultVisibleOnScreen())
        {
            ReturnToCatapultButton.GetComponent<BaseControl>().Show(DEFAULT_FADE_TIME);
        }
        else
        {
            ReturnToCatapultButton.GetComponent<BaseControl>().Hide(DEFAULT_FADE_TIME);
        }
    }
    #endregion
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private void OnProfileDataRefresh(PlayerJSONProfile profileData)
    {
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////
    
    private void OnPlayerAmmoChange(List<ProjectileManager.BaseProjectileData> playerStorageAmmoList)
    {
        // Any change to the storage ammo rebuilds every slot from the player's projectile list.
        RefreshProjectilesControlButtons();
    }

    private void OnProjectileLoadedToCatapult( ProjectileManager.BaseProjectileData projectile )
    {
        // A null projectile hides the selector sprite but leaves SelectProjectileLabel in whatever
        // state it was.
        if( projectile == null )
        {
            ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("ProjectileSprite").GetComponent<BaseControl>().Hide(DEFAULT_FADE_TIME);
        }
        else
        {
            ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("SelectProjectileLabel").GetComponent<BaseControl>().Show(DEFAULT_FADE_TIME);
            ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("ProjectileSprite").GetComponent<BaseControl>().Show(DEFAULT_FADE_TIME);
            // The selector sprite takes the loaded projectile's SpriteId.
            Usefull.Sprite.ChangeSprite( ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("ProjectileSprite").GetComponent<tk2dSprite>(), projectile.SpriteId);
        }
    }

    private void RefreshProjectilesControlButtons()
    {
        // Slots beyond the list length are deactivated: with 4 projectiles and 10 slots, slots 0
        // to 3 get data and slots 4 to 9 are turned off. Entries past the slot count are not
        // shown.
        List<ProjectileManager.BaseProjectileData> projectilesList = Singleton.ProjectileManager.GetPlayerProjectilesList();
        for(int i = 0; i < ProjectileBatleControlTab.Length; ++i)
        {
            if(i < projectilesList.Count)
            {
                ProjectileBatleControlTab[i].GetComponent<BaseControl>().Activate(true);
                ProjectileBatleControlTab[i].GetComponent<ProjectileControl>().SetProjectileData(projectilesList[i]);
            }
            else
            {
                ProjectileBatleControlTab[i].GetComponent<BaseControl>().Activate(false);
            }
        }
        
        // Alignment runs after the activation states change, so it lays out the current set of
        // active controls.
        ProjectileButtonsContainer.GetComponent<BaseControlContainer>().AlignControls(false);
    }
    
    private void OnBattleChangeData( BasicEnemyUserData data )
    {
        // The title is looked up from the enemy's trophy count, and the same count drives the
        // pagon control below.
        string title = Singleton.DataViewer.EconomyData.GetPlayerTitle(data.trophies);
        
        tk2dSlicedSprite background = EnemyBanner.GetComponent<BaseControlContainer>().GetChildByName("background").GetComponent<tk2dSlicedSprite>();
        // Sets the enemy name and resizes the banner background along with it.
        EnemyBanner.GetComponent<BaseControlContainer>().GetChildByName("enemyName").GetComponent<TextFieldExtension>().SetTextAndUpdateSlicedSize(data.username,false, 40, background);
        
        EnemyBanner.GetComponent<BaseControlContainer>().GetChildByName("enemyTitle").GetComponent<TextFieldExtension>().SetTextOnLabel(title);
        EnemyBanner.GetComponent<BaseControlContainer>().GetChildByName("enemyPagon").GetComponent<PagonControl>().SetPagon(data.trophies);
    }
    
    private void SpawnProjectileIndicator(GameObject projectileRef)
    {
        // Creates one indicator per fired projectile, parented to this layout and given the
        // layout's two anchors together with the projectile reference.
        GameObject projIndicator = GameObject.Instantiate(ProjectileIndicatorPrefabRef);
        projIndicator.transform.parent = this.transform;
		projIndicator.GetComponent<ProjectileIndicatorControl>().SetProjectileRef(projectileRef, bottomLefAnchor, topRightAnchor);
    }

    private void ChangeLayoutToBattle()
    {
        // Runs on BattleManager's ChangeBattleLayout event and uses the default fade for both
        // calls.
        ChangeBeforeBattleLayout(false);
        ChangeInBattleLayout(true);
    }

    private void ChangeBeforeBattleLayout(bool show, float time = DEFAULT_FADE_TIME)
    {
        BaseControl win = GetChildByName("scorePoints").GetComponent<BaseControl>();
        BaseControl banner = GetChildByName("enemyBanner").GetComponent<BaseControl>();
        BaseControl battleCounter = GetChildByName("CounterToBattleStart").GetComponent<BaseControl>();
        BaseControl quitBattleButton = GetChildByName("buttonQuit").GetComponent<BaseControl>();

        // The start button and the projectile selector are always in opposite states: when the
        // pre-battle set is shown the selector is hidden, and the reverse.
        if(show)
        {
            banner.Show(time);
            battleCounter.Show(time);
            quitBattleButton.Show(time);
            StartButtonContainer.GetComponent<BaseControl>().Show(time);
            ProjectileSelectorContainer.GetComponent<BaseControl>().Hide(time);

            // The scorePoints control is hidden for TEST battles even when the rest of the
            // pre-battle set is shown.
            if(Singleton.BattleManager.BattleType != BattleManager.BattleTypeEnum.TEST)
            {
                win.Show(time);
            }
            else
            {
                win.Hide(time);
            }
            
        }
        else
        {
            win.Hide(time);
            banner.Hide(time);
            battleCounter.Hide(time);
            quitBattleButton.Hide(time);
            StartButtonContainer.GetComponent<BaseControl>().Hide(time);
            ProjectileSelectorContainer.GetComponent<BaseControl>().Show(time);
        }
    }

    private void ChangeInBattleLayout(bool show, float time = DEFAULT_FADE_TIME)
    {
        BaseControl endBattle = GetChildByName("buttonEndBattle").GetComponent<BaseControl>();
        BaseControl battleResults = GetChildByName("battleResults").GetComponent<BaseControl>();

        if(show)
        {
            // During a tutorial the end-battle button is left hidden; TutorialShowEndBattleButton
            // can show or hide it separately.
            if(!_bIsTutorialInProgress)
            {
                endBattle.Show(time);
            }
            battleResults.Show(time);
            ReturnToCatapultButton.GetComponent<BaseControl>().Show(time);
            // The selector's sprite and label are deactivated here rather than faded.
            ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("ProjectileSprite").GetComponent<BaseControl>().Activate(false);
            ProjectileSelectorContainer.GetComponent<BaseControlContainer>().GetChildByName("SelectProjectileLabel").GetComponent<BaseControl>().Activate(false);
        }
        else
        {
            endBattle.Hide(time);
            battleResults.Hide(time);
            ReturnToCatapultButton.GetComponent<BaseControl>().Hide(time);
        }
    }

    public void TutorialAddComponentToProjectileButton( ProjectileManager.ProjectileGenericType type, TutorialManager.ETutorialControlType tutorialControlType)
    {
        // Tags the first slot whose projectile has the given generic type, then returns. An
        // existing TutorialControl is reused rather than a second one being added, and if no slot
        // matches, nothing changes.
        for(int i = 0; i < ProjectileBatleControlTab.Length; i++)
        {
            if(ProjectileBatleControlTab[i].GetComponent<ProjectileControl>().GetProjectileData().GetProjectileGenericType() == type)
            {
                TutorialControl control = ProjectileBatleControlTab[i].GetComponent<TutorialControl>();
                if(control == null)
                {
                    control = ProjectileBatleControlTab[i].AddComponent<TutorialControl>();
                }
                control.tutorialControlType = tutorialControlType;
                return;
            }
        }
    }

    public void SetTutorialInProgressFlag(bool inProgress)
    {
        _bIsTutorialInProgress = inProgress;
    }

    public void ActivateTutorialLayout(bool active)
    {
        if(active)
        {
            // The quit button is deactivated while the tutorial layout is active and reactivated
            // when it is turned off.
            QuitButton.GetComponent<BaseControl>().Activate(false);
        }
        else
        {
            QuitButton.GetComponent<BaseControl>().Activate(true);
        }
    }

    public void TutorialShowEndBattleButton( bool bShow )
    {
        BaseControl endBattle = GetChildByName("buttonEndBattle").GetComponent<BaseControl>();
        if(bShow)
        {
            endBattle.Show(DEFAULT_FADE_TIME);
        }
        else
        {
            endBattle.Hide(DEFAULT_FADE_TIME);
        }
    }
    
    protected override void OnPageButtonClick(GameObject button)
    {
        // Base handling runs first, and GameManager.OnGuiButtonPressed runs after the switch for
        // every button, including unmatched names.
        base.OnPageButtonClick(button);
        
        switch(button.name)
        {
        case "StartBattleButton":
            Singleton.BattleManager.BeginBattle();
            break;
        case "buttonEndBattle":
            Singleton.BattleManager.EndBattle();
            break;
        case "buttonQuit":
            {
                BaseControl battleCounter = GetChildByName("CounterToBattleStart").GetComponent<BaseControl>();
                // Unity's bool conversion treats a null or destroyed component as false, so the
                // hide is skipped in that case.
                if(battleCounter)
                {
                    battleCounter.Hide(DEFAULT_FADE_TIME);
                }
                Singleton.BattleManager.EndBattle();
                break;
            }
            
        case "buttonReturn":
            // Hidden with a 0.4 s fade; Update shows it again on a later frame while the battle
            // runs and the catapult stays off screen.
            ReturnToCatapultButton.GetComponent<BaseControl>().Hide(0.4f);
            break;
        // Clicks on projectile slots take no action here beyond the base call and the GameManager
        // notification.
        case "ProjectileControl0":
        case "ProjectileControl1":
        case "ProjectileControl2":
        case "ProjectileControl3":
        case "ProjectileControl4":
        case "ProjectileControl5":
        case "ProjectileControl6":
        case "ProjectileControl7":
        case "ProjectileControl8":
        case "ProjectileControl9":
            
            break;
        case "SelectedProjectile":
            {
                // Clicking the selected projectile asks the catapult manager to repeat the shot.
                Singleton.CatapultManager.RepeatShoot();
                break;
            }
        default:
            break;
        }

        Singleton.GameManager.OnGuiButtonPressed(button);
    }
}
