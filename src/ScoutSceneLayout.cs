/*
 * Drives the overlay shown while scouting another player's castle. It shows the player's gold,
 * mana and ruby, the enemy's lootable gold and mana, and an info label that follows a selected
 * room. Castle room events select or clear that room and refresh the counters, and LateUpdate
 * keeps the label over the room. The map button leaves for the map scene, and the battle button
 * sends a battle request against the scouted user.
 */
using System;
using UnityEngine;
using static Usefull;

public class ScoutSceneLayout : SceneGuiLayoutBase
{
	public ResourceControl EnemyGold;

	public ResourceControl EnemyMana;

	public GameObject PlayerGold;

	public GameObject PlayerMana;

	public GameObject PlayerRuby;

	public GameObject RoomAnchor;

	public GameObject InfoLabel;

	/// <summary>
	/// The room the info label is attached to, or null when nothing is selected. The label is moved
	/// only while this is set.
	/// </summary>
	private GameObject _roomSelected;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		Singleton.CastleManager.OnCastleRoomEvent += OnCastleRefresh;
		// Passing null hides the info label, so the screen opens with nothing selected.
		RoomSelectionHandler(null);
		RefreshLayout();
	}

	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.CastleManager.OnCastleRoomEvent -= OnCastleRefresh;
		}
		base.OnDestroy();
	}

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
		// Showing the layout again also clears any selection left over from before.
		RoomSelectionHandler(null);
	}

	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void Update()
	{
		base.Update();
	}

	protected void LateUpdate()
	{
		// LateUpdate runs after every Update of the frame, so the label uses the positions settled
		// for that frame.
		if (_roomSelected != null)
		{
			UpdateRoomInfoLabelPosition();
		}
	}

	private void OnProfileDataRefresh(PlayerJSONProfile profileData)
	{
		RefreshLayout();
	}

	private void RefreshLayout()
	{
		UpdateResources(false);
	}

	private void UpdateResources(bool texSpinnerEnabled)
	{
		PlayerGold.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD), texSpinnerEnabled);
		PlayerMana.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA), texSpinnerEnabled);
		PlayerRuby.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY), 0, texSpinnerEnabled);
		// Enemy loot is the total held in production rooms plus the stored quantity, shown with
		// capacity 0.
		EnemyGold.SetResourceButton(Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeTotalQuantityInProductionRooms("GOLD") + Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeQuantity("GOLD"), 0, false);
		EnemyMana.SetResourceButton(Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeTotalQuantityInProductionRooms("MANA") + Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeQuantity("MANA"), 0, false);
	}

	private void RoomSelectionHandler(GameObject roomSelected)
	{
		if (roomSelected != null)
		{
			// The room is stored before the position update, because that method reads
			// _roomSelected.
			_roomSelected = roomSelected;
			InfoLabel.GetComponent<MainSceneRoomInfoLabel>().SetInfo(roomSelected);
			UpdateRoomInfoLabelPosition();
			InfoLabel.GetComponent<BaseControl>().Show(0.2f);
		}
		else
		{
			InfoLabel.GetComponent<BaseControl>().Hide(0.2f);
			_roomSelected = null;
		}
	}

	private void UpdateRoomInfoLabelPosition()
	{
		float roomHeight = _roomSelected.GetComponent<BaseRoom>().RoomHeight;
		Vector3 position = _roomSelected.transform.position;
		// The anchor point is half a world unit above the room position plus its height, so a room
		// at y 2 with height 3 gives y 5.5. The game camera projects it to the screen and the GUI
		// camera maps it back into its own world, while the label keeps its z.
		position.y += roomHeight + 0.5f;
		Vector2 screenPosition = Singleton.CameraManager.GameCamera.WorldToScreenPosition(position);
		Vector2 guiWorldPosition = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(screenPosition);
		InfoLabel.transform.position = new Vector3(guiWorldPosition.x, guiWorldPosition.y, InfoLabel.transform.position.z);
	}

	/// <summary>
	/// Shows only the largest non-zero unit and, if it is non-zero, the next one down. For example,
	/// 1 day 0 hours gives "1d " with a trailing space, 2 hours 30 minutes gives "2h 30m ", and a
	/// zero span gives "0s".
	/// </summary>
	private string FormatTimeLabel(TimeSpan timeToFormat)
	{
		string text = string.Empty;
		if (timeToFormat.Days != 0)
		{
			text = timeToFormat.Days + "d ";
			if (timeToFormat.Hours != 0)
			{
				text = text + timeToFormat.Hours + "h ";
			}
		}
		else if (timeToFormat.Hours != 0)
		{
			text = timeToFormat.Hours + "h ";
			if (timeToFormat.Minutes != 0)
			{
				text = text + timeToFormat.Minutes + "m ";
			}
		}
		else if (timeToFormat.Minutes != 0)
		{
			text = timeToFormat.Minutes + "m ";
			if (timeToFormat.Seconds != 0)
			{
				text = text + timeToFormat.Seconds + "s";
			}
		}
		else
		{
			text += timeToFormat.Seconds + "s";
		}
		return text;
	}

	public void GreyOutAllButtons(bool activate)
	{
		for (int i = 0; i < myButtons.Length; i++)
		{
			myButtons[i].GetComponent<BaseControl>().SetGrayedOut(activate);
		}
	}

	private void OnCastleRefresh(CastleManager.RoomEventType eventState, GameObject roomRef)
	{
		// Events other than selection and deselection leave the selection as it is, but every
		// event refreshes the counters.
		switch (eventState)
		{
		case CastleManager.RoomEventType.ROOM_SELECTED:
			RoomSelectionHandler(roomRef);
			break;
		case CastleManager.RoomEventType.ROOM_DESELECTED:
			RoomSelectionHandler(null);
			break;
		}
		RefreshLayout();
	}

	protected override void OnPageButtonClick(GameObject button)
	{
		base.OnPageButtonClick(button);
		switch (button.name)
		{
		case "buttonMap":
			Singleton.BIManager.LogEvent(BIManager.SCENE_ENTER_BAEVENT.MAP_SCENE);
			Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAP);
			break;
		case "buttonBattle":
			// With no projectiles in storage the click does nothing. Otherwise the start battle
			// request is sent with the scouted user id, the search curtain is shown and the attack
			// is logged.
			if (Singleton.ProjectileManager.HasPlayerAnyProjectilesInStorage())
			{
				Usefull.Request.PostStartBattle(Singleton.BattleManager.ScoutedUserId, string.Empty, BattleUserLogic.OnBattleUserDataComplete, BattleUserLogic.OnBattleUserDataError);
				ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
				Singleton.BIManager.LogEvent(BIManager.USER_ATTACK_BAEVENT.ATTACK_FROM_SCOUT);
			}
			break;
		}
	}
}
