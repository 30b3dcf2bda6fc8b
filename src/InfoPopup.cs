/*
 * Fills one reused popup with a projectile's or a castle room's details. ShowWindow unpacks the
 * InfoPopupParams. ShowWindowInternal hides every stat row, hands the data to
 * PrepareWindowForProjectile or PrepareWindowForRoom, and aligns both containers last. The Prepare
 * methods set the label, description and sprite, read this level's and the top level's data from
 * the balconomy viewer, and switch on only the rows they fill.
 */
using UnityEngine;
using static DataManager.BalconomyDataManager;
using static DataManager.CastleDataManager;

/// <summary>
/// Read-only description of a projectile or a castle room at its level: name, description text
/// and its stats against the highest level. Opened from the shop and the ammunition buttons.
/// </summary>
public class InfoPopup : BasePopup
{
	#region Definitions
	/// <summary>
	/// Each constructor sets only one of the two fields and leaves the other null. If a caller sets
	/// both public fields, ShowWindowInternal uses the projectile and ignores the room.
	/// </summary>
	public class InfoPopupParams : PopupParams
	{
		public ProjectileManager.BaseProjectileData projectileData;
		public CastleData.RoomData roomData;

		public InfoPopupParams(ProjectileManager.BaseProjectileData ProjectileData, float fadeTime = 0.2f) : base(fadeTime)
		{
			projectileData = ProjectileData;
		}

		public InfoPopupParams(CastleData.RoomData RoomData, float fadeTime = 0.2f) : base(fadeTime)
		{
			roomData = RoomData;
		}
	}
	#endregion

	#region Public Parameters
	public GameObject DescribedObjectSprite;
	public BaseControlContainer PrimaryStatsContainer;
	public BaseControlContainer SecondaryStatsContainer;
	public GameObject DescriptionText;
	public tk2dSpriteCollectionData ProjectileAtlasRef;
	#endregion

	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		// Any other PopupParams subtype throws an InvalidCastException here.
		ShowWindowInternal(((InfoPopupParams)showParams).projectileData, ((InfoPopupParams)showParams).roomData, showParams.fFadingTime);
	}

	/// <summary>
	/// The stat rows are switched off first; each description switches on the rows it fills, and
	/// the containers are aligned over those.
	/// </summary>
	protected void ShowWindowInternal(ProjectileManager.BaseProjectileData projectileData, CastleData.RoomData roomData, float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);

		// Every row is switched off first because the popup is reused. Otherwise a room shown
		// earlier would leave its capacity or damage row on under a projectile.
		for (int i = 0; i < PrimaryStatsContainer.alignedControls.Length; i++)
		{
			PrimaryStatsContainer.alignedControls[i].GetComponent<BaseControl>().Activate(false);
		}
		for (int i = 0; i < SecondaryStatsContainer.alignedControls.Length; i++)
		{
			SecondaryStatsContainer.alignedControls[i].GetComponent<BaseControl>().Activate(false);
		}

		// With both fields null no branch runs. The label, description and sprite then keep
		// whatever the last showing set, and only the stat rows are hidden.
		if (projectileData != null)
		{
			PrepareWindowForProjectile(projectileData);
		}
		else if (roomData != null)
		{
			PrepareWindowForRoom(roomData);
		}

		SecondaryStatsContainer.AlignControls(false);
		PrimaryStatsContainer.AlignControls(false);
	}

	private void PrepareWindowForProjectile(ProjectileManager.BaseProjectileData projectile)
	{
		string rawId = Singleton.ProjectileManager.GetRawProjectileID(projectile.ID);
		ProjectileLevel level = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileLevelData(rawId, projectile.Level);
		ProjectileLevel maxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetProjectileMaxLevelData(rawId);

		SetLabel(projectile.GetProjectileName());
		SetDescription(Singleton.DataManager.BalconomyManager.Viewer.GetProjectileDescriptionText(rawId));

		DescribedObjectSprite.GetComponent<BaseControl>().Activate(true);
		Usefull.Sprite.SetSprite(ProjectileAtlasRef, DescribedObjectSprite, projectile.SpriteId);

		// The label, description and sprite are set before this check. A projectile with no level
		// data still shows its name and picture, with every stat row hidden.
		if (level == null || maxLevel == null)
		{
			DebugUtils.LogWarning("InfoPopup - no level data for " + rawId + " level " + projectile.Level);
			return;
		}

		// Primary rows compare this level with the top level through SetMinMaxText; row 3 stays
		// off for projectiles.
		SetPrimaryStat(0, "STATSINFO_1", level.damageValue, maxLevel.damageValue);
		SetPrimaryStat(1, "STATSINFO_9", level.healthPoints, maxLevel.healthPoints);
		SetPrimaryStat(2, "STATSINFO_3", level.costValue, maxLevel.costValue);

		// Secondary rows show only this level's value, as plain text; a construction time of 30 is
		// written "30s".
		SetSecondaryStat(0, "STATSINFO_4", level.storageSpace.ToString());
		SetSecondaryStat(1, "STATSINFO_5", level.constructionTime.ToString() + "s");
		SetSecondaryStat(2, "STATSINFO_2", level.damageRange.ToString());
	}

	/// <summary>
	/// Rows are filled only for the stats the room has at its level (a stat of 0 stays hidden).
	/// Production is shown per hour, so a rate of 0.5 a second is shown as 1800.
	/// </summary>
	private void PrepareWindowForRoom(CastleData.RoomData room)
	{
		RoomLevel level = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(room.BalconomyId, room.Level);
		RoomLevel maxLevel = Singleton.DataManager.BalconomyManager.Viewer.GetRoomMaxLevelData(room.BalconomyId);

		// For a room at level 3 the label reads its full name, then " (", the LEVELINFO text, "3"
		// and ")".
		SetLabel(Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(room.BalconomyId) + " (" + Singleton.TextManager.GetText("LEVELINFO") + room.Level + ")");
		SetDescription(Singleton.DataManager.BalconomyManager.Viewer.GetRoomDescription(room.BalconomyId));

		// Rooms show no sprite. The object is switched off so that a projectile's picture from an
		// earlier showing does not remain.
		DescribedObjectSprite.GetComponent<BaseControl>().Activate(false);

		if (level == null || maxLevel == null)
		{
			DebugUtils.LogWarning("InfoPopup - no level data for " + room.BalconomyId + " level " + room.Level);
			return;
		}

		// Hit points are shown for every room. The other rows test only this level's value, so a
		// stat that is 0 here stays hidden even if the top level has it.
		SetPrimaryStat(0, "STATSINFO_9", level.hitpoints, maxLevel.hitpoints);
		if (level.capacity != 0)
		{
			SetPrimaryStat(1, "STATSINFO_6", level.capacity, maxLevel.capacity);
		}
		if (level.productionRate != 0)
		{
			// Production goes through ActivatePrimaryStat so that it can use SetProductionText
			// instead of SetMinMaxText.
			PrimaryStatControl productionControl = ActivatePrimaryStat(2, "STATSINFO_7");
			productionControl.SetProductionText(level.productionRate * 60 * 60, maxLevel.productionRate * 60 * 60);
		}
		if (level.damageValue != 0)
		{
			SetPrimaryStat(3, "STATSINFO_8", level.damageValue, maxLevel.damageValue);
		}
		if (level.effectRange != 0)
		{
			SetSecondaryStat(1, "STATSINFO_2", level.effectRange.ToString());
		}
	}

	private void SetLabel(string text)
	{
		popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(text, false);
	}

	/// <summary>
	/// The balconomy holds a text key; an empty one hides the description.
	/// </summary>
	private void SetDescription(string descriptionId)
	{
		if (string.IsNullOrEmpty(descriptionId))
		{
			DescriptionText.GetComponent<BaseControl>().Activate(false);
			return;
		}
		DescriptionText.GetComponent<BaseControl>().Activate(true);
		DescriptionText.GetComponent<TextFieldExtension>().SetTextOnLabel(descriptionId, true);
	}

	/// <summary>
	/// Switches a primary row on and sets its caption to the translated text of statTextKey. It
	/// returns the row's control so the caller picks how the values are written. An index at or
	/// past alignedControls.Length throws IndexOutOfRangeException.
	/// </summary>
	private PrimaryStatControl ActivatePrimaryStat(int index, string statTextKey)
	{
		PrimaryStatsContainer.alignedControls[index].GetComponent<BaseControl>().Activate(true);
		PrimaryStatControl control = PrimaryStatsContainer.alignedControls[index].GetComponent<PrimaryStatControl>();
		control.SetStatDescription(Singleton.TextManager.GetText(statTextKey));
		return control;
	}

	private void SetPrimaryStat(int index, string statTextKey, float value, float maxValue)
	{
		ActivatePrimaryStat(index, statTextKey).SetMinMaxText(value, maxValue);
	}

	private void SetSecondaryStat(int index, string statTextKey, string value)
	{
		SecondaryStatsContainer.alignedControls[index].GetComponent<BaseControl>().Activate(true);
		SecondaryStatsContainer.alignedControls[index].GetComponent<SecondaryStatControl>().SetSecondaryStat(Singleton.TextManager.GetText(statTextKey), value);
	}

	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		// Only the close button is handled here; any other button gets only the base class's
		// handling.
		switch (button.name)
		{
			case "_closeButton":
				Hide(0.2f);
				break;
			default:
				break;
		}
	}
}
