using System;
using UnityEngine;
using static DataManager.CastleDataManager;

/// <summary>
/// A castle room in the main (edit) scene: it ends its construction, answers the Info and Options
/// buttons of the options bar and keeps the upgrade hint that floats over the room. CastleManager
/// drives it; the options bar reads it.
/// </summary>
public class BaseRoomEdit : BaseFunctionalRoom
{
	/// <summary>
	/// The upgrade hint over this room, made from TempRoomEditProperties.notificationPrefab. It
	/// lives under the scene layout, not under the room, so it is destroyed with the room by hand.
	/// </summary>
	public GameObject upgradeNotificationGO;

	private bool _bUpgradeNotificationRegistered;

	public override void Start()
	{
		base.Start();
		RegisterRoomInput();
		CreateUpgradeNotification();
	}

	protected override void OnDestroy()
	{
		GUIWidgetInput roomInput = GetComponent<GUIWidgetInput>();
		if (roomInput != null)
		{
			roomInput.onClick -= OnRoomClick;
			roomInput.onDragDrop -= OnRoomDragDrop;
		}

		if (_bUpgradeNotificationRegistered && Singleton.IsValid)
		{
			Singleton.SiEventManager.UnregisterEventHandler<UpgradeNotificationButton.UpgradeNotificationEvents>(OnUpgradeNotificationEvent);
		}

		if (upgradeNotificationGO != null)
		{
			GameObject.Destroy(upgradeNotificationGO);
		}
		base.OnDestroy();
	}

	void LateUpdate()
	{
		// Follows the room after this frame's camera movement, like the loot cart's button.
		if (upgradeNotificationGO != null)
		{
			upgradeNotificationGO.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(GetUpgradeNotificationAnchor());
		}
	}

	/// <summary>
	/// Called by CastleManager every frame while the room is being built; the room shows nothing of
	/// the time left.
	/// </summary>
	public void UpdateConstuctionTime(TimeSpan remainingTime)
	{
	}

	/// <summary>
	/// Takes the scaffolding down. With particles the board plays its end effect and removes itself
	/// after its delay; without (a cancelled build) it goes at once.
	/// </summary>
	public void FinishConstruction(bool spawnParticles = true)
	{
		if (_constructionDecorPrefab != null)
		{
			ConstructionBoard board = _constructionDecorPrefab.GetComponent<ConstructionBoard>();
			if (spawnParticles && board != null)
			{
				board.SpawnEndContructionParticles();
			}
			else
			{
				GameObject.Destroy(_constructionDecorPrefab);
			}
			_constructionDecorPrefab = null;
		}

		_isUnderConstruction = false;
	}

	public virtual string GetUpgradeDescription()
	{
		return string.Empty;
	}

	public void RoomInfoButtonHandler()
	{
		CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName);
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.INFO_POPUP, new InfoPopup.InfoPopupParams(roomData, 0.2f));
	}

	#region Options button
	/// <summary>
	/// The laboratory and the catapult workshop have a work popup of their own; the armory and the
	/// ammo storage have their own room classes. A room still at level 0 has nothing to work with.
	/// </summary>
	public virtual bool ShouldOptionsBeAvaliable()
	{
		if (_roomLevel == 0)
		{
			return false;
		}

		return _roomType == CastleData.RoomType.LABORATORY || _roomType == CastleData.RoomType.CATAPULT_WORKSHOP;
	}

	public virtual string GetOptionsButtonText()
	{
		switch (_roomType)
		{
			case CastleData.RoomType.LABORATORY:
				return Singleton.TextManager.GetText("ROOM_LABORATORY");
			case CastleData.RoomType.CATAPULT_WORKSHOP:
				return Singleton.TextManager.GetText("ROOM_CATAPULTWORKSHOP");
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// The icon on the Options button carries the room's balconomy id, e.g. "laboratory".
	/// </summary>
	public string GetOptionsIconSpriteName()
	{
		return _balconomyRoomId;
	}

	public virtual void RoomOptionsButtonHandler()
	{
		CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName);

		switch (_roomType)
		{
			case CastleData.RoomType.LABORATORY:
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.LABORATORY_POPUP, new LaboratoryPopup.LaboratoryPopupParams(roomData, 0.2f));
				break;
			case CastleData.RoomType.CATAPULT_WORKSHOP:
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CATAPULT_WORKSHOP_POPUP, new CatapultWorkshopPopup.CatapultWorkshopPopupParams(roomData, 0.2f));
				break;
		}
	}
	#endregion

	#region Room input
	/// <summary>
	/// In the main scene a tap on the room selects it and a drag moves it; CastleManager decides
	/// what the tap or drag means (select, deselect, move the selected room, snap and save it).
	/// </summary>
	private void RegisterRoomInput()
	{
		GUIWidgetInput roomInput = GetComponent<GUIWidgetInput>();
		if (roomInput == null || Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
		{
			return;
		}

		roomInput.onClick += OnRoomClick;
		roomInput.onDragDrop += OnRoomDragDrop;
	}

	private void OnRoomClick(GameObject go)
	{
		Singleton.CastleManager.RoomSelectHandler(gameObject);
	}

	/// <summary>
	/// The drag position keeps the point where the room was grabbed, so it is the room's new centre.
	/// Only a drag that CastleManager started (on the selected room) is dropped.
	/// </summary>
	private void OnRoomDragDrop(GUIWidgetInput.DragDesc dragDesc)
	{
		switch (dragDesc.dragState)
		{
			case GUIWidgetInput.DragDesc.DragState.DRAG_START:
				Singleton.CastleManager.RoomDragStartHandler(gameObject);
				break;
			case GUIWidgetInput.DragDesc.DragState.DRAG:
				Singleton.CastleManager.RoomDragHandler(gameObject, dragDesc.v3ObjectDragPointPositionWithOffset);
				break;
			case GUIWidgetInput.DragDesc.DragState.DROP:
				if (Singleton.CastleManager.IsRoomDragInProgress())
				{
					Singleton.CastleManager.RoomDropHandler(gameObject, dragDesc.v3ObjectDragPointPositionWithOffset);
				}
				break;
		}
	}
	#endregion

	#region Upgrade hint
	/// <summary>
	/// Made only in the main scene, for a room prefab whose TempRoomEditProperties names a
	/// notification prefab; it starts hidden and answers the layout's show and hide events.
	/// </summary>
	private void CreateUpgradeNotification()
	{
		if (upgradeNotificationGO != null || Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
		{
			return;
		}

		TempRoomEditProperties properties = GetComponent<TempRoomEditProperties>();
		MainSceneLayout mainSceneLayout = FindObjectOfType<MainSceneLayout>();
		if (properties == null || properties.notificationPrefab == null || mainSceneLayout == null)
		{
			return;
		}

		upgradeNotificationGO = Instantiate(properties.notificationPrefab);
		upgradeNotificationGO.transform.parent = mainSceneLayout.transform;
		upgradeNotificationGO.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(GetUpgradeNotificationAnchor());
		upgradeNotificationGO.name = "upgradeNotification";
		upgradeNotificationGO.GetComponent<UpgradeNotificationButton>().SetParentRoom(gameObject);
		upgradeNotificationGO.GetComponent<BaseControl>().InitControl(true);
		upgradeNotificationGO.GetComponent<BaseControl>().Activate(false);

		Singleton.SiEventManager.RegisterEventHandler<UpgradeNotificationButton.UpgradeNotificationEvents>(OnUpgradeNotificationEvent);
		_bUpgradeNotificationRegistered = true;
	}

	/// <summary>
	/// The hint shows only over a finished room that the throne allows to grow; hiding is for all.
	/// </summary>
	private void OnUpgradeNotificationEvent(UpgradeNotificationButton.UpgradeNotificationEvents notificationEvent)
	{
		if (upgradeNotificationGO == null)
		{
			return;
		}

		if (notificationEvent.eventType == UpgradeNotificationButton.UpgradeNotificationEvents.EventType.SHOW)
		{
			CastleData.RoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName);
			if (roomData != null && !roomData.IsUnderConstruction && Singleton.CastleManager.CanRoomBeUpdated(roomData))
			{
				upgradeNotificationGO.GetComponent<BaseControl>().Show(notificationEvent.transitionTime);
			}
		}
		else
		{
			upgradeNotificationGO.GetComponent<BaseControl>().Hide(notificationEvent.transitionTime);
		}
	}

	/// <summary>
	/// The middle of the room's top edge.
	/// </summary>
	private Vector3 GetUpgradeNotificationAnchor()
	{
		return transform.position + new Vector3(0f, RoomHeight * BaseRoom.RoomGridSize * 0.5f, 0f);
	}
	#endregion
}
