/*
 * Shop tile for building a room of the inspector-set roomType. ShowInternal reads the level-1
 * price and construction time from the balconomy data, picks the price icon from the cost category
 * and compares the owned resource with the cost. It shows either the owned count against the limit
 * for the current throne level, or the throne level that unlocks the room, greys the tile
 * accordingly and loads a scaled room preview once. A click checks the room limit, a free builder
 * and storage before creating the room and closing the shop. The info button opens a level-1 info
 * popup.
 */
using UnityEngine;
using static DataManager;
using System;

/// <summary>
/// Attach this script to gameObject and set it up in inspector as needed
/// This button handles ShopPopup RoomTab purchase
/// </summary>
public class ShopRoomButton : BaseButton
{
    /// <summary>
    /// can be accessed via editor
    /// </summary>
	public CastleDataManager.CastleData.RoomType  roomType = CastleDataManager.CastleData.RoomType.THRONE;
	public GameObject roomLabel;
	public GameObject priceLabel;
    public GameObject priceIco;
	public GameObject infoButton;
	public GameObject roomLimitLabel;
    public GameObject constructionTimeLabel;
    
    private GameObject CastleRoomInstance;

    public Color redTextColor = new Color((float)233 / 255f, (float)39 / 255f, (float)68 / 255f);
    public Color orangeTextColor = new Color((float)250 / 255f, (float)130 / 255f, (float)86 / 255f);
    public Color greenTextColor = new Color((float)86 / 255f, (float)250 / 255f, (float)150 / 255f);


    protected override void Start()
    {
		base.Start();
	 	// Room clicks come through GUIWidgetInput rather than BaseButton's click event. OnDestroy
	 	// detaches them only if that component is still present.
	 	this.GetComponent<GUIWidgetInput>().onClick += OnRoomButtonClick;

        infoButton.GetComponent<BaseButton>().OnClickAction += OnInfoButtonClicked;
	}
	
	protected override void ShowInternal(float fadingTime)
    {
		base.ShowInternal(fadingTime);


        BalconomyDataManager.RoomLevel rLvlData = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(CastleDataManager.GetRoomId(roomType), 1);
        BalconomyDataManager.RoomDefinition rDef = Singleton.DataManager.BalconomyManager.Viewer.GetRoomDefinition(CastleDataManager.GetRoomId(roomType));
     
        priceLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(rLvlData.costValue.ToString(), 0, priceLabel);

        int _resourceAmount = 0;
        // An unknown category leaves the icon unchanged and the owned amount at 0, so any positive
        // cost shows red.
        switch (rDef.buyCostCategoryId)
        {
            case "resourceMana" :
                Usefull.Sprite.ChangeSprite(priceIco, "mana", string.Empty);
                _resourceAmount = Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA);
                break;
            case "resourceGold" :
                Usefull.Sprite.ChangeSprite(priceIco, "gold", string.Empty);
                _resourceAmount = Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD);
                break;
            case "resourceRuby" :
                Usefull.Sprite.ChangeSprite(priceIco, "ruby", string.Empty);
                _resourceAmount = Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY);
                break;
        }
        
        if (_resourceAmount < rLvlData.costValue)
        {
            priceLabel.GetComponent<BaseGraphicControl>().SetColor(redTextColor, true);
        }
        else
        {
            priceLabel.GetComponent<BaseGraphicControl>().SetColor(Color.white, true);
        }
        priceLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls(false);

        roomLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(rDef.name, true);


        int limit = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(CastleDataManager.GetRoomId(roomType),
                                                                                               Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel());

        string label = string.Empty;
        // A zero limit at the current throne level sends the tile to the unlock branch instead of
        // showing a count.
        if (limit != 0)
        {
            // For example, 2 rooms owned with a limit of 3 shows a green "2/3" and leaves the tile
            // active; at 3/3 it is greyed out.
            label = Singleton.DataManager.CastleManager.Viewer.GetRoomTypeCountInCastle(roomType) + "/" + limit.ToString();
            roomLimitLabel.GetComponent<BaseGraphicControl>().SetColor(greenTextColor, true);
            roomLimitLabel.GetComponent<TextMesh>().characterSize = 10f;

            if (Singleton.DataManager.CastleManager.Viewer.GetRoomTypeCountInCastle(roomType) >= limit)
            {
                this.gameObject.GetComponent<BaseControlContainer>().SetGrayedOut(true);
            }
            else
            {
                this.gameObject.GetComponent<BaseControlContainer>().SetGrayedOut(false);
            }
            Usefull.SetLocalPosition(roomLimitLabel, new Vector3(200f, 135f, 0f));
        }
        else
        {
            int throneMaxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelData(CastleDataManager.GetRoomId(CastleDataManager.CastleData.RoomType.THRONE)).level;
            int labelLevel = 0;
            
            // Finds the lowest throne level with a positive limit for this room type. Limits 0, 0,
            // 1 at levels 1 to 3 give 3; if no level qualifies, labelLevel stays 0.
            for (int i = 1; i <= throneMaxLevel; i++)
            {
                if (Singleton.DataManager.BalconomyManager.Viewer.GetRoomLimitForThroneAtLevel(CastleDataManager.GetRoomId(roomType), i) > 0)
                {
                    labelLevel = i;
                    break;
                }
            }
            
            label = Singleton.TextManager.GetText("UPGRADEREQUIREMENT") + labelLevel;

            // The label reads, for example, "Level 3 Throne Room " followed by the required text.
            // In this branch the tile is always greyed out.
            label = "Level " + labelLevel + " Throne Room " + Singleton.TextManager.GetText("REQUIREDLABEL");

            roomLimitLabel.GetComponent<BaseGraphicControl>().SetColor(orangeTextColor, true);
            roomLimitLabel.GetComponent<TextMesh>().characterSize = 8f;
            this.gameObject.GetComponent<BaseControlContainer>().SetGrayedOut(true);
            Usefull.SetLocalPosition(roomLimitLabel, new Vector3(0f, 0f, 0f));
        }
        roomLimitLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(label, true);


		string constructionTimeText = GetFormattedTimeString(Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelConstructionTime(CastleDataManager.GetRoomId(roomType), 1));
		constructionTimeLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(constructionTimeText, true);

        // Reads the grey state set above, so the construction time shows only on tiles that can be
        // bought.
        GetChildByName("constructionTimeContainer").GetComponent<BaseControl>().Activate(!this.gameObject.GetComponent<BaseControl>().IsGrayedOut());

        // The preview is created on the first show and reused on later shows.
        if (CastleRoomInstance == null)
        {
            LoadRoomPrefab();
        }

        // During the tutorial the info button is greyed out.
        if (Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
        {
            infoButton.GetComponent<BaseControl>().SetGrayedOut(true);
        }
        else
        {
            infoButton.GetComponent<BaseControl>().SetGrayedOut(false);
        }
	}
	
	protected override void OnDestroy()
    {
		base.OnDestroy();

        infoButton.GetComponent<BaseButton>().OnClickAction -= OnInfoButtonClicked;

		if (this.GetComponent<GUIWidgetInput>() != null) {
			this.GetComponent<GUIWidgetInput>().onClick -= OnRoomButtonClick;
		}
	}
	
	protected override void Update()
    {
		base.Update();
	}

    private void OnRoomButtonClick(GameObject button)
    {
        // Both guards return silently, and any room type other than BUILDER also needs a free
        // builder.
        if (Singleton.CastleManager.IsRoomTypeLimitReached(roomType))
        {
            return;
        }

        if (roomType != CastleDataManager.CastleData.RoomType.BUILDER && !Singleton.CastleManager.IsAnyBuilderFree(true))
        {
            return;
        }

        // If ShoppingMall reports the storages can hold the level-1 room data, the room is created
        // and the shop closed; otherwise a red MORESTORAGE message is shown.
        PriceBonusData roomPbd = new PriceBonusData(roomType, PriceBonusData.PBDType.PBD_ROOM, 1);
        if (Singleton.ShoppingMall.AreStoragesCapableOfHold(roomPbd) == true)
        {
            Singleton.CastleManager.InstantiateNewRoom(button.GetComponent<ShopRoomButton>().roomType);
            Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.SHOP_POPUP, 0.2f);
        }
        else
        {
            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MORESTORAGE"), Color.red);
        }
	}

    private void OnInfoButtonClicked(GameObject button)
    {
        // Builds level-1 room data so the info popup describes the room at its first level.
        CastleDataManager.CastleData.RoomData lvl1rData = new CastleDataManager.CastleData.RoomData(roomType, 1, 666);
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.INFO_POPUP, new InfoPopup.InfoPopupParams(lvl1rData,0.2f));
    }

    private void LoadRoomPrefab()
    {
        CastleRoomInstance = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(this.roomType.ToString(), true);
        CastleRoomInstance.transform.parent = this.transform;
        Usefull.SetLocalPosition(CastleRoomInstance,new Vector3(0f,0f));

        // The preview scale of 40 drops to 30 for rooms wider than 3 or at least 3 tall. Width 2
        // and height 3 gives 30, while width 3 and height 2 keeps 40.
        float previewScale = 40f;

        if (CastleRoomInstance.GetComponent<GuiRoom>().RoomWidth > 3)
        {
            previewScale = 30f;
        }

        if (CastleRoomInstance.GetComponent<GuiRoom>().RoomHeight == 3)
        {
            previewScale = 30f;
        }

        if (CastleRoomInstance.GetComponent<GuiRoom>().RoomHeight > 3)
        {
            previewScale = 30f;
        }

        CastleRoomInstance.transform.localScale = new Vector3(previewScale, previewScale, 1f);
        BaseControlContainer.StaticAddControlToParent(CastleRoomInstance.GetComponent<BaseControl>());
    }

	private string GetFormattedTimeString(int seconds)
    {
		// A zero time is shown as "1s" rather than as an empty string.
		if (seconds == 0) {
			seconds++; //for labeling
		}
		
		// Zero units are skipped: 3725 seconds gives "1h 2m 5s" and 3600 gives "1h ".
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(seconds);
		
		string formattedTime = string.Empty;
		if (timeSpan.Days > 0) {
			formattedTime += timeSpan.Days + "d ";
		}
		if (timeSpan.Hours > 0) {
			formattedTime += timeSpan.Hours + "h ";
		}
		if (timeSpan.Minutes > 0) {
			formattedTime += timeSpan.Minutes + "m ";
		}
		if (timeSpan.Seconds > 0) {
			formattedTime += timeSpan.Seconds + "s";
		}
		return formattedTime;
    }
}
