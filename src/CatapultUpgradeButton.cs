/*
 * Drives one catapult upgrade button. InitCatapultUpgradeButton reads the player's research level
 * for UpgradeType and looks up the next level in the balance data. It then picks one of three
 * displays: a cost (white or redText), a workshop-level requirement, or nothing when no further
 * level exists. It also subscribes to resource count changes so the cost colour follows the
 * player's resources, and OnDestroy removes that handler. A tap on a greyed-out button repeats the
 * requirement as on-screen messages.
 */
using UnityEngine;

public class CatapultUpgradeButton : BaseButton
{
	/// <summary>
	/// Selects which research entry and balance rows the button reads; its ToString() is both the
	/// key matched against upgradeId and the id passed to every balance lookup.
	/// </summary>
	public CatapultManager.CatapultUpgradeType UpgradeType;

	public GameObject NextLevelBadge;

	public GameObject CostBadge;

	public GameObject RequirementBadge;

	public TextFieldExtension LevelText;

	public TextFieldExtension CostText;

	public TextFieldExtension RequirementText;

	public tk2dSprite CostIco;

	public tk2dSlicedSprite Backgroung;

	public tk2dSprite IcoGraphic;

	/// <summary>
	/// Colour for an unaffordable cost and for the requirement text; white (1,1,1) is used when the
	/// cost can be paid.
	/// </summary>
	[SerializeField]
	public Color redText;

	public CatapultUpgradeButton()
	{
	}

	/// <summary>
	/// Call after UpgradeType and the badge references are set. roomId names the castle room whose
	/// Level is compared with the upgrade's workshop requirement, and whose BalconomyId appears in
	/// the requirement text.
	/// </summary>
	public void InitCatapultUpgradeButton(string roomId)
	{
		DataManager.CastleDataManager.CastleData.RoomData workshopRoom = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(roomId);
		// Only buttons that went through this method receive
		// ResourceManager_OnResourceCountChanged; OnDestroy removes the handler again.
		Singleton.ResourceManager.OnResourceCountChanged += new ResourceManager.ResourceCountChanged(ResourceManager_OnResourceCountChanged);
		IcoGraphic.SetSprite(this.GetSpriteNameFromUpgradeType(this.UpgradeType));
		// The next level is the stored research level plus one; e.g. upgradeLevel 2 gives
		// nextLevel 3, which must exist in the balance data for the button to offer anything.
		int nextLevel = Singleton.DataManager.ProfileManager.JSONData.castle.catapultResearchList.Find((PlayerJSONProfile.CastleData.CatapultResearchData x) => x.upgradeId == this.UpgradeType.ToString()).upgradeLevel + 1;
		if (Singleton.DataManager.BalconomyManager.Viewer.IsLevelUpgradeExist(nextLevel, this.UpgradeType.ToString()))
		{
			this.LevelText.SetTextOnLabel(nextLevel.ToString(), true, false, false, false);
			// Same next level as nextLevel, recomputed; the workshop room's Level must be high
			// enough for it.
			if (Singleton.DataManager.BalconomyManager.Viewer.IsWorkshopLevelIsHighEnoughToUpgradeThisStat(workshopRoom.Level, Singleton.DataManager.ProfileManager.JSONData.castle.catapultResearchList.Find((PlayerJSONProfile.CastleData.CatapultResearchData x) => x.upgradeId == this.UpgradeType.ToString()).upgradeLevel + 1, this.UpgradeType.ToString()))
			{
				this.RequirementBadge.GetComponent<BaseControl>().Activate(false);
				this.CostBadge.GetComponent<BaseControl>().Activate(true);
				int costOfThisUpgrade = Singleton.DataManager.BalconomyManager.Viewer.GetCostOfThisUpgrade(nextLevel, this.UpgradeType.ToString());
				this.CostText.SetTextAndUpdateControlWidth(costOfThisUpgrade.ToString(), 10f, this.CostText.gameObject);
				this.CostIco.SetSprite(this.GetCostIcoFromUpgradeType(this.UpgradeType));
				ResourceManager.ResourceType costCurrencyTypeOfThisUpgrade = Singleton.DataManager.BalconomyManager.Viewer.GetCostCurrencyTypeOfThisUpgrade(this.UpgradeType.ToString());
				// Affordable and unaffordable costs differ only in text colour; in both cases the
				// button is not greyed, so a shortage never reaches GreyedOutClickActionInternal.
				if (Singleton.ResourceManager.GetQuantityOfResourceOfType(costCurrencyTypeOfThisUpgrade) >= costOfThisUpgrade)
				{
					this.CostText.GetComponent<BaseGraphicControl>().SetColor(new Color(1f, 1f, 1f), true, true, false);
					this.CostBadge.GetComponent<BaseControlContainer>().AlignControls(false);
					base.gameObject.GetComponent<BaseButton>().SetGrayedOut(false);
				}
				else
				{
					this.CostText.GetComponent<BaseGraphicControl>().SetColor(this.redText, true, true, false);
					this.CostBadge.GetComponent<BaseControlContainer>().AlignControls(false);
					base.gameObject.GetComponent<BaseButton>().SetGrayedOut(false);
				}
			}
			else
			{
				this.CostBadge.GetComponent<BaseControl>().Activate(false);
				this.RequirementBadge.GetComponent<BaseControl>().Activate(true);
				this.RequirementText.GetComponent<BaseGraphicControl>().SetColor(this.redText, true, true, false);
				// Builds e.g. "Level 4 <BalconomyId> <REQUIREDLABEL text>", where 4 is the
				// workshop level the balance data asks for nextLevel.
				this.RequirementText.SetTextAndUpdateControlWidth(string.Concat(new string[]
				{
					"Level ",
					Singleton.DataManager.BalconomyManager.Viewer.GetWorkshopLevelNeededForThisUpgrade(nextLevel, this.UpgradeType.ToString()).ToString(),
					" ",
					workshopRoom.BalconomyId,
					" ",
					Singleton.TextManager.GetText("REQUIREDLABEL")
				}), 10f, this.CostText.gameObject);
				this.RequirementBadge.GetComponent<BaseControlContainer>().AlignControls(false);
				base.gameObject.GetComponent<BaseButton>().SetGrayedOut(true);
			}
		}
		else
		{
			// No balance entry for nextLevel: every badge is hidden and the button greyed. A tap
			// then shows no messages, because GreyedOutClickActionInternal makes the same check
			// and returns.
			this.NextLevelBadge.GetComponent<BaseControl>().Activate(false);
			this.CostBadge.GetComponent<BaseControl>().Activate(false);
			this.RequirementText.GetComponent<BaseControl>().Activate(false);
			base.gameObject.GetComponent<BaseButton>().SetGrayedOut(true);
		}
	}

	protected override void OnDestroy()
	{
		// Checking Singleton.IsValid first means ResourceManager is only touched while the
		// singleton is still valid.
		if (Singleton.IsValid)
		{
			Singleton.ResourceManager.OnResourceCountChanged -= new ResourceManager.ResourceCountChanged(ResourceManager_OnResourceCountChanged);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Only the cost colour is refreshed here; the badges, the workshop requirement and the greyed
	/// state stay as InitCatapultUpgradeButton left them. Returns early when no next level exists,
	/// since no cost is shown then.
	/// </summary>
	private void ResourceManager_OnResourceCountChanged()
	{
		int nextLevel = Singleton.DataManager.ProfileManager.JSONData.castle.catapultResearchList.Find((PlayerJSONProfile.CastleData.CatapultResearchData x) => x.upgradeId == this.UpgradeType.ToString()).upgradeLevel + 1;
		if (!Singleton.DataManager.BalconomyManager.Viewer.IsLevelUpgradeExist(nextLevel, this.UpgradeType.ToString()))
		{
			return;
		}
		int costOfThisUpgrade = Singleton.DataManager.BalconomyManager.Viewer.GetCostOfThisUpgrade(nextLevel, this.UpgradeType.ToString());
		ResourceManager.ResourceType costCurrencyType = Singleton.DataManager.BalconomyManager.Viewer.GetCostCurrencyTypeOfThisUpgrade(this.UpgradeType.ToString());
		if (Singleton.ResourceManager.GetQuantityOfResourceOfType(costCurrencyType) >= costOfThisUpgrade)
		{
			this.CostText.GetComponent<BaseGraphicControl>().SetColor(new Color(1f, 1f, 1f), true, true, false);
		}
		else
		{
			this.CostText.GetComponent<BaseGraphicControl>().SetColor(this.redText, true, true, false);
		}
	}

	/// <summary>
	/// Maps the currency string from the balance data to a cost icon sprite name; an unrecognised
	/// currency gives an empty name.
	/// </summary>
	private string GetCostIcoFromUpgradeType(CatapultManager.CatapultUpgradeType type)
	{
		switch (Singleton.DataManager.BalconomyManager.Viewer.GetCostCurrencyStringOfThisUpgrade(type.ToString()))
		{
			case "resourceMana":
				return "mana";
			case "resourceGold":
				return "gold";
			case "resourceHard":
				return "ruby";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// RANGE uses the "CatapultStrength" sprite; any value other than the three listed yields an
	/// empty name.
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
		return string.Empty;
	}

	public override void SetGrayedOut(bool bGrayOut)
	{
		base.SetGrayedOut(bGrayOut);
	}

	protected override void ClickActionInternal()
	{
		base.ClickActionInternal();
		if (Singleton.GuiManager.Popups.CatapultWorkshopPopup.IsShowOrShowInProgress())
		{
		}
	}

	protected override void GreyedOutClickActionInternal()
	{
		base.GreyedOutClickActionInternal();
		// A button greyed for a missing workshop level shows the reason as three red messages, the
		// last one giving the required workshop level.
		int nextLevel = Singleton.DataManager.ProfileManager.JSONData.castle.catapultResearchList.Find((PlayerJSONProfile.CastleData.CatapultResearchData x) => x.upgradeId == this.UpgradeType.ToString()).upgradeLevel + 1;
		// Without a next level there is no requirement to report, so the tap shows nothing beyond
		// the base action.
		if (!Singleton.DataManager.BalconomyManager.Viewer.IsLevelUpgradeExist(nextLevel, this.UpgradeType.ToString()))
		{
			return;
		}
		int workshopLevelNeededForThisUpgrade = Singleton.DataManager.BalconomyManager.Viewer.GetWorkshopLevelNeededForThisUpgrade(nextLevel, this.UpgradeType.ToString());
		Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_11"), Color.red);
		Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MAINUPGRADEINFO_2"), Color.red);
		Usefull.ShortCalls.ShowSimpleMessageText(string.Concat(Singleton.TextManager.GetText("CATAPULTUPGRADEREQ"), " ", workshopLevelNeededForThisUpgrade), Color.red);
	}
}
