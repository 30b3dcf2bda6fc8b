/*
 * Drives a popup that previews the next level of either a projectile or a castle room and lets the
 * player pay for it. ShowWindow receives the two optional targets and fills the stat rows, price
 * and requirement area through one of two Prepare paths. It then subscribes to resource count
 * changes, so the price tint and button state are refreshed by the matching SetPriceButton
 * overload. The Prepare step must run before SetPriceButton, because it stores the next level's
 * cost in upgradeCost. For rooms it also creates the preview prefab that OnHideCompleted later
 * removes. If a purchase fails while the exchange popup is open, the same purchase is retried
 * after a successful exchange.
 */
using UnityEngine;
using System;
using static DataManager.BalconomyDataManager;
using static DataManager.CastleDataManager;
using System.Collections.Generic;
using System.Linq;
using static DataManager;

/// <summary>
/// Handles upgrades of projectiles, castle rooms or the throne room.
/// This also includes the work and heal rooms.
/// </summary>
public class UpgradePopup : BasePopup
{
	#region Definitions
	/// <summary>
	/// Carries the popup's two optional targets. Either may be null, and when both are set the
	/// projectile is the one shown.
	/// </summary>
	public class UpgradePopupParams : PopupParams
	{
		public ProjectileManager.BaseProjectileData projectileData;
		public CastleData.RoomData roomData;

		/// <summary>
		/// The argument order is room data first, projectile second. fadeTime is passed on to the
		/// base parameters.
		/// </summary>
		public UpgradePopupParams(CastleData.RoomData RoomData, ProjectileManager.BaseProjectileData ProjectileType ,float fadeTime=0.2f):base(fadeTime)
		{
			this.roomData = RoomData;
			this.projectileData = ProjectileType;
		}
			
	}
	#endregion

	#region Public Parameters
	/// <summary>
	/// Holds the projectile icon. The room path hides it and shows an instantiated room prefab
	/// instead, so each path sets its scale again.
	/// </summary>
	public GameObject DescribedObjectSprite;
	/// <summary>
	/// Rows in both stat containers are addressed by fixed index, so primary alignedControls must
	/// hold at least four rows and secondary at least three.
	/// </summary>
	public BaseControlContainer PrimaryStatsContainer;
	public BaseControlContainer SecondaryStatsContainer;	
	public BaseControlContainer RequirementContainer;
	public GameObject BuildTimeText;
	public GameObject CostText;
	public GameObject resourceSprite;
	public GameObject UpgradeButton;
	public GameObject DescriptionText;
	/// <summary>
	/// Its position is where the room preview prefab is placed.
	/// </summary>
	public Transform RoomPrefabDestination;
	public tk2dSpriteCollectionData ProjectileAtlasRef;
	/// <summary>
	/// Holds the room preview instance while a room upgrade is shown. It is created in
	/// PrepareWindowForRoomDescription and destroyed in OnHideCompleted.
	/// </summary>
	public GameObject CastleRoomRef;
	/// <summary>
	/// Tint for the cost text when the held amount of the cost resource is lower than upgradeCost.
	/// </summary>
	public Color NoResourcesColor = new Color(0.925f, 0.113f, 0.337f);
	#endregion Public Parameters

	#region Private Parameters
	/// <summary>
	/// Cost of the next level. It is stored by the Prepare methods and read by both SetPriceButton
	/// overloads, including when they run again from the resource event.
	/// </summary>
	private int upgradeCost;
	/// <summary>
	/// Chooses which target the resource event and the buy flow act on. It is left unchanged if
	/// ShowWindowInternal gets neither target.
	/// </summary>
	private bool isRoomUpgrade;
	ProjectileManager.BaseProjectileData projectileData;
	CastleData.RoomData roomData;

	#endregion Private Parameters
	
	#region Public Methods
	/// <summary>
	/// Subscribes to resource changes only after the window has been filled, so the first refresh
	/// already has upgradeCost and the target set. The matching unsubscribe is in OnHideCompleted
	/// and OnDestroy.
	/// </summary>
	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		ShowWindowInternal(((UpgradePopupParams)showParams).projectileData, ((UpgradePopupParams)showParams).roomData, ((UpgradePopupParams)showParams).fFadingTime);
		Singleton.ResourceManager.OnResourceCountChanged += ResourceManager_OnResourceCountChanged;
	}

	/// <summary>
	/// Alignes all budy controls so that they are aligned in list
	/// </summary>
	protected void ShowWindowInternal(ProjectileManager.BaseProjectileData ProjectileType, CastleData.RoomData RoomData,float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);

		///Deactivate all stat template objects
		for (int i = 0; i < PrimaryStatsContainer.alignedControls.Length; i++)
		{
			// Every row starts hidden because the Prepare methods only activate the rows they
			// fill. Without this, rows from a previous showing, such as a room's damage row, would
			// stay visible for a target that has no such stat.
			PrimaryStatsContainer.alignedControls[i].GetComponent<BaseControl>().Activate(false);
		}
		for (int i = 0; i < SecondaryStatsContainer.alignedControls.Length; i++)
		{
			SecondaryStatsContainer.alignedControls[i].GetComponent<BaseControl>().Activate(false);
		}



		// A projectile takes precedence. Room data is only looked at when no projectile is given.
		if (ProjectileType != null)
		{
			Debug.Log(ProjectileType.ID);
			PrepareWindowForProjectileDescription(ProjectileType);
			isRoomUpgrade = false;
		}
		else
		{
			if (RoomData != null)
			{
				PrepareWindowForRoomDescription(RoomData);
				isRoomUpgrade = true;
			}

		}

		///Aligns align container. Not grid container. Yet.
		SecondaryStatsContainer.AlignControls(false);
		// Alignment runs after the Prepare step so it sees the final set of active rows.
		PrimaryStatsContainer.AlignControls(false);
	}

	protected override void OnHideCompleted()
	{
		// This unsubscribe pairs with the subscription in ShowWindow, so a hidden popup no longer
		// reacts to resource changes.
		Singleton.ResourceManager.OnResourceCountChanged -= ResourceManager_OnResourceCountChanged;
		// The preview prefab is taken out of this object's control container before it is
		// destroyed.
		if(CastleRoomRef != null)
		{
			gameObject.GetComponent<BaseControlContainer>().RemoveControl(CastleRoomRef.GetComponent<BaseControl>());
			GameObject.Destroy(CastleRoomRef);
		}
		base.OnHideCompleted();
	}

	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void OnDestroy()
	{
		// Covers destruction without a completed hide, where OnHideCompleted would not have
		// removed the handler.
		if(Singleton.IsValid)
		{
			Singleton.ResourceManager.OnResourceCountChanged -= ResourceManager_OnResourceCountChanged;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Fills the window for a projectile from its current, next and maximum level data. The three
	/// primary rows show current, next and max values, while the three secondary rows show
	/// next-level values only.
	/// </summary>
	void PrepareWindowForProjectileDescription(ProjectileManager.BaseProjectileData ProjectileType)
	{
		projectileData = ProjectileType;

		// Every level lookup, like the research list match later, uses the raw ID returned by
		// GetRawProjectileID rather than the stored ID.
		ProjectileLevel level = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(ProjectileType.ID), ProjectileType.Level);
		ProjectileLevel newLevel = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(ProjectileType.ID), ProjectileType.Level + 1);
		ProjectileLevel maxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileMaxLevelData(Singleton.ProjectileManager.GetRawProjectileID(ProjectileType.ID));

		// Time and cost both come from the next level. upgradeCost must be set before
		// SetPriceButton reads it.
		SetBuildTime(newLevel.researchTime);
		upgradeCost = newLevel.researchCost;
		SetPriceButton(ProjectileType);

		DescribedObjectSprite.GetComponent<BaseGraphicControl>().Activate(true);
		Usefull.Sprite.SetSprite(ProjectileAtlasRef, DescribedObjectSprite, ProjectileType.SpriteId);
		// The icon is drawn at 2.5 times its size here, and the room path sets it back to 1.
		DescribedObjectSprite.GetComponent<tk2dSprite>().scale = new Vector3(2.5f, 2.5f, 1f);
		popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(ProjectileType.GetProjectileUpgradeLabel(), false, false, false, false);
		// The description field is hidden because the projectile path fills no upgrade
		// description.
		DescriptionText.GetComponent<BaseControl>().Activate(false);

		//AttackPower
		PrimaryStatsContainer.alignedControls[0].GetComponent<BaseControl>().Activate(true);
		PrimaryStatControl attackPowerControl = PrimaryStatsContainer.alignedControls[0].GetComponent<PrimaryStatControl>();
		attackPowerControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_1"));
		attackPowerControl.SetCurrentUpgradedMaxText(level.damageValue, newLevel.damageValue, maxLevel.damageValue);

		//Health
		PrimaryStatsContainer.alignedControls[1].GetComponent<BaseControl>().Activate(true);
		PrimaryStatControl healthControl = PrimaryStatsContainer.alignedControls[1].GetComponent<PrimaryStatControl>();
		healthControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_9"));
		healthControl.SetCurrentUpgradedMaxText(level.healthPoints, newLevel.healthPoints, maxLevel.healthPoints);

		//AttackCost
		PrimaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
		PrimaryStatControl attackCostControl = PrimaryStatsContainer.alignedControls[2].GetComponent<PrimaryStatControl>();
		attackCostControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_3"));
		attackCostControl.SetCurrentUpgradedMaxText(level.costValue, newLevel.costValue, maxLevel.costValue);
		//Attack Lootsize
		SecondaryStatsContainer.alignedControls[0].GetComponent<BaseControl>().Activate(true);
		SecondaryStatControl lootSizeControl = SecondaryStatsContainer.alignedControls[0].GetComponent<SecondaryStatControl>();
		lootSizeControl.SetSecondaryStat(Singleton.TextManager.GetText("STATSINFO_4"), newLevel.storageSpace.ToString());

		//ReloadTime
		SecondaryStatsContainer.alignedControls[1].GetComponent<BaseControl>().Activate(true);
		SecondaryStatControl reloadTimeControl = SecondaryStatsContainer.alignedControls[1].GetComponent<SecondaryStatControl>();
		// The next level's constructionTime is shown with an "s" suffix.
		reloadTimeControl.SetSecondaryStat(Singleton.TextManager.GetText("STATSINFO_5"), newLevel.constructionTime.ToString() + "s");

		//attackRange
		SecondaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
		SecondaryStatControl attackRangeControl = SecondaryStatsContainer.alignedControls[2].GetComponent<SecondaryStatControl>();
		attackRangeControl.SetSecondaryStat(Singleton.TextManager.GetText("STATSINFO_2"), newLevel.damageRange.ToString());
	}

	/// <summary>
	/// Fills the window for a room using current, next and maximum level data looked up by the
	/// room's BalconomyId. A preview prefab of the room at its next level replaces the icon. Stat
	/// rows appear only for stats the current level has, plus type-specific rows for the throne,
	/// catapult workshop and explorer.
	/// </summary>
	protected void PrepareWindowForRoomDescription(CastleData.RoomData RoomData)
	{
		roomData = RoomData;
		RoomLevel roomLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(RoomData.BalconomyId, RoomData.Level);
		RoomLevel newRoomLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(RoomData.BalconomyId, RoomData.Level + 1);
		RoomLevel roomMaxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelData(RoomData.BalconomyId);
		SetBuildTime(newRoomLevel.constructionTime);
		upgradeCost = newRoomLevel.costValue;
		SetPriceButton(RoomData);

		// The prefab is chosen by the room type's name and initialised at Level + 1, so the
		// preview shows the room after the upgrade. It is then parented to the popup and moved to
		// RoomPrefabDestination.
		CastleRoomRef = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(RoomData.Type.ToString(), true);
		CastleRoomRef.GetComponent<GuiRoom>().Initialize(RoomData.Name, RoomData.BalconomyId, RoomData.Type, RoomData.Level + 1, RoomData.IsUnderConstruction);
		CastleRoomRef.transform.parent = this.transform;
		CastleRoomRef.transform.position = RoomPrefabDestination.transform.position;
		// Scale per grid unit, shrunk for large rooms, with height taking priority over width.
		// Width 4 with height 2 gives 50, height 3 gives 40 at any width, and width 3 with height
		// 2 keeps 60.
		float unitWidth = 60;

		///Size controle for higher rooms
		if(CastleRoomRef.GetComponent<GuiRoom>().RoomWidth > 3)
		{
			unitWidth = 50;
		}
		if ( CastleRoomRef.GetComponent<GuiRoom>().RoomHeight >= 3)
		{
			unitWidth = 40;
		}

		CastleRoomRef.transform.localScale = new Vector3(unitWidth, unitWidth, 1);
		DescribedObjectSprite.GetComponent<BaseGraphicControl>().Activate(false);

		// Registers the preview as a control. OnHideCompleted removes it from the container again.
		BaseControlContainer.StaticAddControlToParent(CastleRoomRef.GetComponent<BaseControl>());
		DescribedObjectSprite.GetComponent<tk2dSprite>().scale = new Vector3(1f, 1f, 1f);

		// The label names the next level, so a level 2 room reads "... to level 3 ?".
		string popupLabelText = "Upgrade " + Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(RoomData.BalconomyId) + " to level " + (RoomData.Level+1) + " ?";
		popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(popupLabelText, false, false, false, false);

		// The upgrade description comes from the live room object matching this RoomData, not from
		// level data. An empty or null result hides the description field.
		string upgradeEffectDescription = Singleton.CastleManager.GetRoomObjectFromRoomDataRef(RoomData).GetComponent<BaseRoomEdit>().GetUpgradeDescription();
		///Get description text if exists
		if (!string.IsNullOrEmpty(upgradeEffectDescription))
		{
			DescriptionText.GetComponent<BaseControl>().Activate(true);
			DescriptionText.GetComponent<TextFieldExtension>().SetTextOnLabel(upgradeEffectDescription, true, false, false, false);
		}
		else
		{
			DescriptionText.GetComponent<BaseControl>().Activate(false);
		}



		//Health
		PrimaryStatsContainer.alignedControls[0].GetComponent<BaseControl>().Activate(true);
		PrimaryStatControl healthControl = PrimaryStatsContainer.alignedControls[0].GetComponent<PrimaryStatControl>();
		healthControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_9"));
		healthControl.SetCurrentUpgradedMaxText(roomLevel.hitpoints, newRoomLevel.hitpoints, roomMaxLevel.hitpoints);

		// Rows are gated on the current level's values, so a stat that is zero now stays hidden
		// even if the next level has it.
		if (roomLevel.capacity != 0)
		{
			//Capacity
			PrimaryStatsContainer.alignedControls[1].GetComponent<BaseControl>().Activate(true);
			PrimaryStatControl capacityControl = PrimaryStatsContainer.alignedControls[1].GetComponent<PrimaryStatControl>();
			// The throne room shows two capacities instead of one: gold in slot 1 and mana in slot
			// 2. Each is the throne resource capacity at the current, next and max level.
			if (RoomData.Type == CastleData.RoomType.THRONE)
			{
				capacityControl.SetStatDescription(Singleton.TextManager.GetText("RESOURCENAMEGOLD"));
				capacityControl.SetCurrentUpgradedMaxText(Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.GOLD.ToString(), RoomData.Level), 
															 Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.GOLD.ToString(), newRoomLevel.level), 
															 Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.GOLD.ToString(), roomMaxLevel.level));

				PrimaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
				PrimaryStatControl manaControl = PrimaryStatsContainer.alignedControls[2].GetComponent<PrimaryStatControl>();
				manaControl.SetStatDescription(Singleton.TextManager.GetText("RESOURCENAMEMANA"));
				manaControl.SetCurrentUpgradedMaxText(Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.MANA.ToString(), RoomData.Level),
															 Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.MANA.ToString(), newRoomLevel.level),
															 Singleton.DataManager.BalconomyManager.Viewer.GetThroneResourceCapacity(ResourceManager.ResourceType.MANA.ToString(), roomMaxLevel.level));
			}
			else
			{
				capacityControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_6"));
				capacityControl.SetCurrentUpgradedMaxText(roomLevel.capacity, newRoomLevel.capacity, roomMaxLevel.capacity);
			}
		}

		// Slot 2 is shared by the throne mana row, this production row, the catapult health row
		// and the radar row. When more than one applies, the block that runs last sets the text.
		if (roomLevel.productionRate != 0)
		{
			//Reload-Time
			PrimaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
			PrimaryStatControl reloadTimeControl = PrimaryStatsContainer.alignedControls[2].GetComponent<PrimaryStatControl>();
			reloadTimeControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_7"));
			// Each rate is multiplied by 60 twice, that is by 3600, before display. For example, a
			// rate of 2 shows as 7200.
			reloadTimeControl.SetCurrentUpgradedMaxProductionText((roomLevel.productionRate * 60 ) * 60, (newRoomLevel.productionRate * 60) * 60, (roomMaxLevel.productionRate * 60) * 60);
		}

		if (roomLevel.damageValue != 0)
		{
			//damage
			PrimaryStatsContainer.alignedControls[3].GetComponent<BaseControl>().Activate(true);
			PrimaryStatControl damageControl = PrimaryStatsContainer.alignedControls[3].GetComponent<PrimaryStatControl>();
			damageControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_8"));
			damageControl.SetCurrentUpgradedMaxText(roomLevel.damageValue, newRoomLevel.damageValue, roomMaxLevel.damageValue);
		}

		// The catapult workshop shows catapult health, looked up by the level numbers of the
		// current, next and max level records.
		if (RoomData.Type == CastleData.RoomType.CATAPULT_WORKSHOP) {
			//Display of health of Catapult
			PrimaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
			PrimaryStatControl catapultHealthControl = PrimaryStatsContainer.alignedControls[2].GetComponent<PrimaryStatControl>();
			catapultHealthControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_11"));

			//get the catapult health values
			int currentHealth = Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel (roomLevel.level, "HEALTH");
			int nextHealth = Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel (newRoomLevel.level, "HEALTH");
			int maxHealth = Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel (roomMaxLevel.level, "HEALTH");

			catapultHealthControl.SetCurrentUpgradedMaxText (currentHealth, nextHealth, maxHealth);
		}

		if (RoomData.Type == CastleData.RoomType.EXPLORER) {
			//display Radar range objects
			PrimaryStatsContainer.alignedControls[2].GetComponent<BaseControl>().Activate(true);
			PrimaryStatControl radarControl = PrimaryStatsContainer.alignedControls[2].GetComponent<PrimaryStatControl>();
			radarControl.SetStatDescription(Singleton.TextManager.GetText("STATSINFO_12"));

			// One is subtracted from each cloud range before display, so a range of 3 shows as 2.
			int currentRange = Singleton.DataManager.BalconomyManager.Viewer.GetRadarCloudRange (roomLevel.level) - 1;
			int nextRange = Singleton.DataManager.BalconomyManager.Viewer.GetRadarCloudRange (newRoomLevel.level) - 1;
			int maxRange = Singleton.DataManager.BalconomyManager.Viewer.GetRadarCloudRange (roomMaxLevel.level) - 1;

			radarControl.SetCurrentUpgradedMaxText (currentRange, nextRange, maxRange);
		}

		if (roomLevel.effectRange != 0)
		{
			//Effect range
			SecondaryStatsContainer.alignedControls[1].GetComponent<BaseControl>().Activate(true);
			SecondaryStatControl effectRangeControl = SecondaryStatsContainer.alignedControls[1].GetComponent<SecondaryStatControl>();
			// Shown as the current range plus the gain at the next level. For example, 4 now and 6
			// next reads "4+2".
			float effectRangeBonus = newRoomLevel.effectRange - roomLevel.effectRange;
			effectRangeControl.SetSecondaryStat(Singleton.TextManager.GetText("STATSINFO_2"), roomLevel.effectRange.ToString() + "+" + effectRangeBonus.ToString());
		}
	}



	/// <summary>
	/// Formats a duration in seconds as days, hours, minutes and seconds, skipping zero parts. 3725
	/// gives "1h 2m 5s", 90061 gives "1d 1h 1m 1s", 3600 gives "1h " with a trailing space, and 0
	/// gives "0s".
	/// </summary>
	public void SetBuildTime(int time)
	{
		TimeSpan span = System.TimeSpan.FromSeconds(time);
		string timeString = String.Empty;

		if (span.Days != 0) timeString = timeString + span.Days + "d ";
		if (span.Hours != 0) timeString = timeString + span.Hours + "h ";
		if (span.Minutes != 0) timeString = timeString + span.Minutes + "m ";
		if (span.Seconds != 0) timeString = timeString + span.Seconds + "s";
		if (timeString.Length == 0 ) timeString = "0s";

		BuildTimeText.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(timeString, 2, BuildTimeText);
		// The parent container is realigned because the text width has just changed.
		BuildTimeText.transform.parent.GetComponent<BaseControlContainer>().AlignControls(false);
	}

	/// <summary>
	/// Re-runs the price display for the current target so the cost tint and button state follow
	/// resource changes. upgradeCost itself is not recalculated here.
	/// </summary>
	void ResourceManager_OnResourceCountChanged()
	{
		if (isRoomUpgrade)
		{
			SetPriceButton(roomData);
		}
		else
		{
			SetPriceButton(projectileData);
		}
		
	}

	/// <summary>
	/// Room version of the price display. It sets the cost text, resource icon, tint and button
	/// width, and decides whether the button is enabled, using upgradeCost from
	/// PrepareWindowForRoomDescription.
	/// </summary>
	void SetPriceButton(CastleData.RoomData roomSelected)
	{
		RoomLevel nextRoomLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(roomSelected.BalconomyId, roomSelected.Level + 1);
		RoomDefinition roomDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetRoomDefinition(roomSelected.BalconomyId);

		resourceSprite.GetComponent<BaseControl>().Activate(true);
		// The tint is reset to white first, so a red tint from an earlier call clears once enough
		// resources are held.
		CostText.GetComponent<BaseGraphicControl>().SetColor(new Color(1f, 1f, 1f, 1f), true, true, false);

		// When no next level data is returned, only the icon activation and white reset happen.
		// The cost text and button keep their previous state.
		if (nextRoomLevel == null)
		{
			Debug.LogWarning("Next level data is empty");
		}
		else
		{
			CostText.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(upgradeCost.ToString(), 10f, CostText);
			// Only mana, gold and ruby are matched, and any other category leaves the icon as it
			// was and the text white. The tint applies only when the cost is strictly greater than
			// the held amount, so an exact match counts as affordable.
			switch (roomDefinition.upgradeCostCategoryId)
			{
				case "resourceMana":
					Usefull.Sprite.ChangeSprite(resourceSprite, "mana", string.Empty);
					if (upgradeCost > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA))
					{
						CostText.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor, true, true, false);
					}
					break;

				case "resourceGold":
					Usefull.Sprite.ChangeSprite(resourceSprite, "gold", string.Empty);
					if (upgradeCost > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD))
					{
						CostText.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor, true, true, false);
					}
					break;

				case "resourceRuby":
					Usefull.Sprite.ChangeSprite(resourceSprite, "ruby", string.Empty);
					if (upgradeCost > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY))
					{
						CostText.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor, true, true, false);
					}
					break;
			}

			// AlignControls returns the width of the cost row, and the background is sized to that
			// width plus 40 so it wraps the text and icon.
			float buttonWidth = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("Cost").GetComponent<BaseControlContainer>().AlignControls(false);
			tk2dSlicedSprite bg = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("Background").GetComponent<tk2dSlicedSprite>();
			bg.dimensions = new Vector2(buttonWidth + 40, bg.dimensions.y);

				// If the castle manager rejects the upgrade, the button is greyed. The requirement
				// area then names the throne room level needed for the next room level.
				if (Singleton.CastleManager.CanRoomBeUpdated(roomSelected))
				{
					UpgradeButton.GetComponent<BaseControl>().SetGrayedOut(false);
					RequirementContainer.Activate(false);
				}
				else
				{
					UpgradeButton.GetComponent<BaseControl>().SetGrayedOut(true);
					RequirementContainer.GetChildByName("RequirementLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("UPGRADENOTE"), true, false, false, false);
					RequirementContainer.Activate(true);
					int needLvl = Singleton.DataManager.BalconomyManager.Viewer.GetThroneRoomLevelNeedeedForRoomOnLevel(roomSelected.BalconomyId, nextRoomLevel.level);
					RequirementContainer.GetChildByName("RequirementLabelDesc").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("UPGRADEREQUIREMENT")+ " " + needLvl+". ", true, false, false, false);
				}
		}		
	}

	/// <summary>
	/// Projectile version of the price display, with the same cost, icon and width handling. Only
	/// mana and gold are matched here, and the button state depends on running research and the
	/// laboratory level.
	/// </summary>
	void SetPriceButton(ProjectileManager.BaseProjectileData projectileSelected)
	{
		ProjectileDefinition projDefinition = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDefinition(Singleton.ProjectileManager.GetRawProjectileID(projectileSelected.ID));
		ProjectileLevel nextProjectileLevel = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(Singleton.ProjectileManager.GetRawProjectileID(projectileSelected.ID), projectileSelected.Level + 1);

		resourceSprite.GetComponent<BaseControl>().Activate(true);
		CostText.GetComponent<BaseGraphicControl>().SetColor(new Color (1f,1f,1f), true, true, false);

		if (nextProjectileLevel == null)
		{
			Debug.LogWarning("Next level data is empty");
		}
		else
		{
			CostText.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(upgradeCost.ToString(), 10f, CostText);
			switch (projDefinition.costCategoryId)
			{
				case "resourceMana":
					Usefull.Sprite.ChangeSprite(resourceSprite, "mana", string.Empty);
					if (upgradeCost > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA))
					{
						CostText.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor, true, true, false);
					}
					break;

				case "resourceGold":
					Usefull.Sprite.ChangeSprite(resourceSprite, "gold", string.Empty);
					if (upgradeCost > Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD))
					{
						CostText.GetComponent<BaseGraphicControl>().SetColor(NoResourcesColor, true, true, false);
					}
					break;
			}

			float buttonWidth = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("Cost").GetComponent<BaseControlContainer>().AlignControls(false);
			tk2dSlicedSprite bg = UpgradeButton.GetComponent<BaseControlContainer>().GetChildByName("Background").GetComponent<tk2dSlicedSprite>();
			bg.dimensions = new Vector2(buttonWidth+40,bg.dimensions.y);

			// Any running research greys the button and shows a warning before the lab level is
			// checked at all.
			if(Singleton.ProjectileManager.IsSomethingResearchingNow())
			{
				UpgradeButton.GetComponent<BaseControl>().SetGrayedOut(true);
				RequirementContainer.GetChildByName("RequirementLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("UPGRADENOTE"), true, false, false, false);
				RequirementContainer.GetChildByName("RequirementLabelDesc").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("AMMOUPGRADEWARNING"), true, false, false, false);
				RequirementContainer.Activate(true);
			}
			else
			{
				// The lab level comes from the room currently selected in edit mode, so this path
				// needs such a room to be selected.
				CastleData.RoomData roomLabData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(Singleton.CastleManager.GetSelectedRoomInEdit().GetRoomName());
				List<ProjectileManager.ProjectileProducibility> researchList = Singleton.ProjectileManager.GetResearchListForLabLevel(roomLabData.Level);
				// Looks for this projectile's entry in the lab's research list. If none matches,
				// the button and requirement area keep whatever state they had.
				for (int i = 0; i < researchList.Count; i++)
				{
					if(researchList[i].projectileData.ID == Singleton.ProjectileManager.GetRawProjectileID(projectileSelected.ID))
					{
						if(researchList[i].Productibility)
						{
							RequirementContainer.Activate(false);
							UpgradeButton.GetComponent<BaseControl>().SetGrayedOut(false);
						}
						else
						{
							UpgradeButton.GetComponent<BaseControl>().SetGrayedOut(true);
							RequirementContainer.GetChildByName("RequirementLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("UPGRADENOTE"), true, false, false, false);
							RequirementContainer.Activate(true);
							// Names the lab level needed for the next projectile level.
							int needLvl =  Singleton.DataManager.BalconomyManager.Viewer.GetLaboratoryRoomLevelNeedeedForProjectileOnLevel( Singleton.ProjectileManager.GetRawProjectileID(projectileSelected.ID), nextProjectileLevel.level);
							RequirementContainer.GetChildByName("RequirementLabelDesc").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_10") + " " + needLvl + ". ", true, false, false, false);
						}
						break;
					}
				}
			}
		}
	}
			
	/// <summary>
	/// Acts on the close and buy buttons by name. Any other name gets only the base handling.
	/// </summary>
	protected override void OnWindowButtonClick(GameObject button)
	{
		///Call in case of callconfiguration on on windowbaseclass
		base.OnWindowButtonClick(button);

		// Check if event was called from a specific buttom
		switch(button.name)
		{
			///CloseButton
		case "_closeButton":
			Hide(0.2f);
			break;


		///Start all Upgrade things
		case "BuyUpgrade":
			if (isRoomUpgrade)
			{
				// A room upgrade goes ahead only when IsAnyBuilderFree returns true. Otherwise
				// this branch does nothing further.
				if (Singleton.CastleManager.IsAnyBuilderFree(true))
				{
					// Prices the room type at its next level.
					PriceBonusData priceDate = new PriceBonusData(roomData.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, roomData.Level + 1);
					// When the purchase fails and the exchange popup is shown or showing, this
					// popup waits for the exchange to finish. CantorPopup_OnExchangeComplete then
					// retries the purchase.
					if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(priceDate))
					{
						Singleton.CastleManager.UpgradeRoom(Singleton.CastleManager.GetRoomObjectFromRoomDataRef(roomData));
						Hide(0.2f);
					}
					else if (Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress())
					{
						Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete += CantorPopup_OnExchangeComplete;
					}
				}
			}
			else
			{
				// A projectile record one level up is built only to price the research. The
				// research itself is started by ID.
				ProjectileManager.BaseProjectileData projectile = new ProjectileManager.BaseProjectileData(projectileData.ID, 1, projectileData.Level + 1, Singleton.DataManager.Credentials.Id);
				PriceBonusData priceBonusData = new PriceBonusData(projectile, PriceBonusData.PBDType.PBD_RESEARCH);
				if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(priceBonusData))
				{
					Singleton.ProjectileManager.ResearchProjectileLevel(projectileData.ID);
					Hide(0.2f);
				}
				else if (Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress())
				{
					Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete += CantorPopup_OnExchangeComplete;
				}
			}
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Unsubscribes first so the handler runs once per failed purchase, then repeats the same
	/// purchase if the exchange succeeded. A failed exchange leaves the popup open.
	/// </summary>
	void CantorPopup_OnExchangeComplete(bool success)
	{
		Singleton.GuiManager.Popups.CantorPopup.OnExchangeComplete -= CantorPopup_OnExchangeComplete;
		if (success)
		{
			if (isRoomUpgrade)
			{
				PriceBonusData priceDate = new PriceBonusData(roomData.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, roomData.Level + 1);
				if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(priceDate))
				{
					Singleton.CastleManager.UpgradeRoom(Singleton.CastleManager.GetRoomObjectFromRoomDataRef(roomData));
					Hide(0.2f);
				}
			}
			else
			{
				ProjectileManager.BaseProjectileData projectile = new ProjectileManager.BaseProjectileData(projectileData.ID, 1, projectileData.Level + 1, Singleton.DataManager.Credentials.Id);
				PriceBonusData priceBonusData = new PriceBonusData(projectile, PriceBonusData.PBDType.PBD_RESEARCH);
				if (Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(priceBonusData))
				{
					Singleton.ProjectileManager.ResearchProjectileLevel(projectileData.ID);
					Hide(0.2f);
				}
			}
		}
	}

	/// <summary>
	/// Message is sended to the control, that was button clicked. Checks in its switch.
	/// Shows a message when the grayed out upgrade button is clicked.
	/// </summary>
	/// <param name="button"></param>
	protected override void OnWindowGreyedOutButtonClick(GameObject button)
	{
		///Call in case of callconfiguration on on windowbaseclass
		base.OnWindowGreyedOutButtonClick(button);

		// Check if event was called from a specific buttom
		switch(button.name)
		{
			// A click on the greyed-out buy button shows a red message instead of purchasing.
			case "BuyUpgrade":
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_17"), Color.red);
				break;
				
			default:
				break;
		}
	}
	#endregion Public Methods
}
