/*
 * Shows the laboratory for one castle room, with a list of projectile controls for the room's
 * level, a research panel or a hint panel, and mana and gem counters. Showing passes in a
 * LaboratoryPopupParams that carries the room. ShowWindowInternal stores the room, fills the
 * controls and subscribes to research and resource events, and HideInternal drops those
 * subscriptions. While research runs and its panel is shown, Update refreshes the countdown and
 * the gem price for finishing at once. The InstantFinish button hands that price to the cantor
 * popup, and Awake must fill the control tab before any window preparation indexes it.
 */
using System;
using UnityEngine;
using static Usefull;

// Ingame lab manager
public class LaboratoryPopup : BasePopup
{
    #region Types
    /// <summary>
    /// Show parameters that add the laboratory room to the base fade time, and ShowWindow casts its
    /// argument to this type.
    /// </summary>
    public class LaboratoryPopupParams : BasePopup.PopupParams
    {
        public DataManager.CastleDataManager.CastleData.RoomData LaboratoryRoomRef;
        
        public LaboratoryPopupParams(DataManager.CastleDataManager.CastleData.RoomData laboratoryRoomReference, float fadeTime = 0.2f)
            : base (fadeTime)
        {
            LaboratoryRoomRef = laboratoryRoomReference;
        }
    }
    #endregion
    
    public GameObject ResearchContainer;
    public GameObject ProductionContainer;
    public GameObject HintContainer;

    public GameObject ProductionProjectilesLayoutDesc;
    
    // Research progress dial
    public TextFieldExtension timeToGo;
    
    public TextFieldExtension upgradeLabel;
    public tk2dSprite upgradedIco;
    
    public TextFieldExtension HardCostLabel;
    
    public GameObject ManaContainer;
    public GameObject GemsContainer;
    
    // Data handling
    public DataManager.CastleDataManager.CastleData.RoomData laboratoryRoomRef;
    private GameObject[] ProjectileProductionControlTab = null;
    
    #region Lifecycle
    protected override void Awake ()
    {
        base.Awake ();
        // Fills ProjectileProductionControlTab through the ref argument, and PrepareWindowObjects
        // later indexes into this array.
        ProductionProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref ProjectileProductionControlTab);
    }
    
    protected override void OnDestroy ()
    {
        base.OnDestroy ();
    }
    
    protected override void Update ()
    {
        base.Update ();
        
        // Research managing
        if (Singleton.ProjectileManager.IsSomethingResearchingNow() == true && ResearchContainer.GetComponent<BaseControlContainer>().IsShow() == true)
        {
            // Set remaining reserach time
            SetRemainingTime(Singleton.ProjectileManager.GetResearchRemainingTime());
            
            // Check price
            int HardCost = Singleton.DataViewer.EconomyData.GetImmediateFinishGemsConst((float)Singleton.ProjectileManager.GetResearchRemainingTime().TotalSeconds);
            // Only rewrites the label when the price changed, so the control width and layout are
            // not redone every frame; the current label text must parse as an integer.
            if(HardCost != int.Parse(HardCostLabel.gameObject.GetComponent<TextMesh>().text))
            {
                HardCostLabel.SetTextAndUpdateControlWidth(HardCost.ToString(), 10f, HardCostLabel.gameObject);
                // The new text can change the label width, so the parent container realigns its
                // children.
                HardCostLabel.gameObject.transform.parent.gameObject.GetComponent<BaseControlContainer> ().AlignControls ();
            }
        }
    }

    // Show on window initializing routine
    public override void ShowWindow(BasePopup.PopupParams showParams)
    {
        base.ShowWindow(showParams);
        // The argument must be a LaboratoryPopupParams, or the cast throws InvalidCastException
        // before anything is shown.
        ShowWindowInternal(((LaboratoryPopupParams)showParams).LaboratoryRoomRef,
			((LaboratoryPopupParams)showParams).fFadingTime);
    }

    protected void ShowWindowInternal(DataManager.CastleDataManager.CastleData.RoomData laboratoryRef, float fFadeTime)
    {
        base.ShowWindowInternal(fFadeTime);

        // Stored before PrepareWindowObjects, which reads this room's Level to choose the research
        // list.
        laboratoryRoomRef = laboratoryRef;
        
        // Init own properties
        popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("ROOM_LABORATORY") + "(" + Singleton.TextManager.GetText("LEVELINFO") + laboratoryRef.Level.ToString() + ")");
        
        PrepareWindowObjects();
        RefreshResourceLabels();
        
        // Subscribe for events
        Singleton.ProjectileManager.OnAmmoResearchEvent -= OnAmmoResearchEvent;
        // Removing before adding leaves exactly one handler when the window is shown again without
        // being hidden in between.
        Singleton.ProjectileManager.OnAmmoResearchEvent += OnAmmoResearchEvent;
        
        Singleton.ResourceManager.OnResourceCountChanged -= OnResourceCountChanged;
        Singleton.ResourceManager.OnResourceCountChanged += OnResourceCountChanged;
    }

    protected override void HideInternal(float fadingTime)
    {
        base.HideInternal(fadingTime);
        
        // Unsubscribes only while Singleton reports itself valid, so a hide during teardown does
        // not reach the managers.
        if (Singleton.IsValid == true)
        {
            // Unsubsribe from events
            Singleton.ProjectileManager.OnAmmoResearchEvent -= OnAmmoResearchEvent;
            
            Singleton.ResourceManager.OnResourceCountChanged -= OnResourceCountChanged;
        }
    }
    
    #endregion
    
    #region EventHandling
    private void RefreshResourceLabels()
    {
        ManaContainer.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA), false);
        // Gems are passed a capacity of 0, unlike mana, which gets its real storage capacity.
        GemsContainer.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY), 0, false);
        GemsContainer.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
    }
    #endregion
    
    #region WindowRoutines
    public void PrepareWindowObjects()
    {
        // Entries for the current lab level; entry i drives control i of the tab.
        System.Collections.Generic.List<ProjectileManager.ProjectileProducibility> researchList = Singleton.ProjectileManager.GetResearchListForLabLevel(laboratoryRoomRef.Level);
        
        // One control per research entry; the tab filled in Awake must hold at least researchList.Count
        // controls or indexing throws.
        for(int i=0;i<researchList.Count;i++)
        {
            // Projektily do vyroby
            ProjectileProductionControlTab[i].GetComponent<ProjectileControl> ().SetProjectileData (researchList [i].projectileData);
            DataManager.BalconomyDataManager.ProjectileLevel productionTop = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileMaxLevelData (Singleton.ProjectileManager.GetRawProjectileID (researchList [i].projectileData.ID));
            
            // A control is enabled only if the projectile is producible, below its maximum level
            // and nothing is being researched; e.g. level 3 with a maximum of 5 is enabled when
            // idle, while level 5 with a maximum of 5 is grayed out.
            if( researchList [i].Productibility && productionTop.level > researchList [i].projectileData.Level && 
               (Singleton.ProjectileManager.IsSomethingResearchingNow() == false))
            {
                ProjectileProductionControlTab[i].GetComponent<BaseControl>().SetGrayedOut(false);
            }
            else
            {
                ProjectileProductionControlTab[i].GetComponent<BaseControl>().SetGrayedOut(true);
                // The grayed-out control is still explicitly enabled after being grayed.
                ProjectileProductionControlTab[i].GetComponent<BaseControl>().Enable(true);
            }
        }
        
        // Set state of research panel
        if(Singleton.ProjectileManager.IsSomethingResearchingNow() == true)
        {
            // While research runs, the research panel is reinitialised and deactivated before its
            // labels are filled.
            ResearchContainer.GetComponent<BaseControl>().InitControl(false);
            ResearchContainer.GetComponent<BaseControl>().Activate(false);
            
            // Research info
            DataManager.CastleDataManager.CastleData.AmmoResearchData ammoData = Singleton.DataManager.CastleManager.Viewer.GetResearchData ();
            // Name and level come from the stored research record, and the raw ID is derived from
            // its projectile ID for the name lookup.
            upgradeLabel.SetTextOnLabel(Singleton.DataManager.BalconomyManager.Viewer.GetProjectileName(Singleton.ProjectileManager.GetRawProjectileID(ammoData.projectileId)) + " (Level "+ammoData.projectileLevel+")");
            
            // Get Sprite name
            ProjectileManager.BaseProjectileData tempProjectile = new ProjectileManager.BaseProjectileData(ammoData.projectileId, 1, (short)ammoData.projectileLevel, Singleton.DataManager.Credentials.Id);
            // Set Sprite
            upgradedIco.SetSprite(tempProjectile.SpriteId);
            
            // Hide hint container
            HintContainer.GetComponent<BaseControl>().Hide(0.2f);
            // Only one of the research panel and the hint panel is visible at a time, and both
            // switch with a 0.2 second fade.
            ResearchContainer.GetComponent<BaseControl>().Show(0.2f);
        }
        else
        {
            ResearchContainer.GetComponent<BaseControl>().Hide(0.2f);
            HintContainer.GetComponent<BaseControl>().Show(0.2f);
        }
    }
    
    /// <summary>
    /// Builds a compact countdown that leaves out zero days, hours and minutes; e.g. 3605 seconds
    /// gives "1h 5s" and 90061 seconds gives "1d 1h 1m 1s".
    /// </summary>
    public void SetRemainingTime(TimeSpan remainingTime)
    {
        string text = string.Empty;
        if(remainingTime.Days != 0)
        {
            text += remainingTime.Days + "d ";
        }
        if(remainingTime.Hours != 0)
        {
            text += remainingTime.Hours + "h ";
        }
        if(remainingTime.Minutes != 0)
        {
            text += remainingTime.Minutes + "m ";
        }
        // Seconds of a non-negative span are never below zero, so the seconds part is always
        // appended even when it is 0, e.g. "2m 0s".
        if(remainingTime.Seconds >= 0)
        {
        text += remainingTime.Seconds + "s";
        }
        
        this.timeToGo.SetTextOnLabel(text);
    }
    #endregion
    #region Events
    private void OnAmmoResearchEvent()
    {
        // Any research event rebuilds the whole list and panel, because availability of every
        // control depends on whether research is running.
        PrepareWindowObjects();
    }
    
    private void OnResourceCountChanged()
    {
        // Redraws both resource counters, since the event does not say which resource changed.
        RefreshResourceLabels();
    }
    #endregion
    #region GUIEventHandling
    private void HandleInstantFinish()
    {
        Singleton.ProjectileManager.ImmediateFinishResearch();
    }
    #endregion
    #region Overrided GUIsystem
    protected override void OnWindowButtonClick (GameObject button)
    {
        base.OnWindowButtonClick (button);
        switch( button.name)
        {
            case "InstantFinish":
                // Same gem cost formula as the per-frame label in Update, based on the remaining
                // research seconds.
                int cost = Singleton.DataViewer.EconomyData.GetImmediateFinishGemsConst((float)Singleton.ProjectileManager.GetResearchRemainingTime().TotalSeconds);
                // The price record names the research as "{id}_level{level}", so projectile 7 at
                // level 2 becomes "7_level2".
                PriceBonusData priceBonusM = new PriceBonusData(cost, 
                                                               String.Format("{0}_level{1}",Singleton.DataManager.CastleManager.Viewer.GetResearchData().projectileId 
                                                                                               , Singleton.DataManager.CastleManager.Viewer.GetResearchData().projectileLevel),
                                                               PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_RESEARCH);
                // The purchase itself is left to the cantor popup in immediate-finish mode; this
                // handler only opens it with the price.
                Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP, new CantorPopup.CantorPopupParams(CantorPopup.CantorPopupMode.IMMEDIATLY_FINISH_UPGRADE, priceBonusM) , false);
            break;
            default:
            break;
        }
    }
    #endregion
}
