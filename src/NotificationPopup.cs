using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fight history: one tab for the player's attacks and one for the defences of the castle,
/// each a list of fights from FightNotificationLogic. A defence can be answered with a revenge
/// attack or opened as a report, and a recorded fight can be watched as a replay.
/// </summary>
public class NotificationPopup : BasePopup
{
	#region Definitions

	public enum ENotificationCategory
	{
		NOTIFICATION_ATTACK,
		NOTIFICATION_DEFENCE
	}

	/// <summary>
	/// The result for the local player (see FightNotification.IsBattleWin).
	/// </summary>
	public enum EResult
	{
		WIN,
		LOSS
	}

	public class NotificationPopupParams : PopupParams
	{
		public ENotificationCategory eCategory;

		public NotificationPopupParams(ENotificationCategory category, float fadeTime = 0.2f) : base(fadeTime)
		{
			eCategory = category;
		}
	}

	#endregion

	#region Inspector
	/// <summary>
	/// The list, aligned top to bottom. Each entry is a copy of entryTemplate, which holds the
	/// labels "PlayerNameLabel", "ResultLabel", "TrophiesLabel", "GoldLabel", "ManaLabel",
	/// "TimeLabel", the buttons "buttonRevenge", "buttonReplay", "buttonReport" and any number of
	/// NotificationProjectileElementControl for the ammunition used.
	/// </summary>
	public BaseControlContainer entriesContainer;
	public GameObject entryTemplate;
	public GameObject emptyListLabel;
	#endregion

	private ENotificationCategory _currentCategory = ENotificationCategory.NOTIFICATION_ATTACK;
	private bool _bShowOnSceneChange = false;
	private List<GameObject> _entries = new List<GameObject>();
	private Dictionary<GameObject, NotificationCategoryHelper.SingleNotification> _entryButtons = new Dictionary<GameObject, NotificationCategoryHelper.SingleNotification>();

	#region MonoBehaviour

	protected override void Start()
	{
		base.Start();
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}

	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		}
		ClearEntries();
		base.OnDestroy();
	}

	#endregion

	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		// Any other PopupParams subtype throws an InvalidCastException here.
		ShowWindowInternal(((NotificationPopupParams)showParams).eCategory, showParams.fFadingTime);
	}

	/// <summary>
	/// Opening the history marks every fight up to now as seen, so they raise no new-notification
	/// flag when the history is fetched again.
	/// </summary>
	protected void ShowWindowInternal(ENotificationCategory category, float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);

		Singleton.DataManager.ProfileManager.Writer.SetLastNotificationVisible(Singleton.TimeMachine.GetRealUtcTime());
		NewNotificationIndicatorControl.bNewNotification = false;

		ShowCategory(category);
	}

	/// <summary>
	/// After a revenge battle or a replay the player comes back to the main scene, and the history
	/// opens again on the tab it was left on.
	/// </summary>
	public void RegisterOnSceneChangeToShow()
	{
		_bShowOnSceneChange = true;
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (!_bShowOnSceneChange || sceneType != ScenesManager.ESceneType.SCENE_MAIN || phase != ScenesManager.LevelStatePhase.END)
		{
			return;
		}
		_bShowOnSceneChange = false;
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopupParams(_currentCategory, 0.2f));
	}

	#region List

	private void ShowCategory(ENotificationCategory category)
	{
		_currentCategory = category;
		ClearEntries();

		List<NotificationCategoryHelper.SingleNotification> notifications = FightNotificationLogic.GetList(category);
		for (int i = 0; i < notifications.Count; i++)
		{
			CreateEntry(notifications[i], i);
		}
		entriesContainer.AlignControls();

		if (emptyListLabel != null)
		{
			emptyListLabel.GetComponent<BaseControl>().Activate(notifications.Count == 0);
		}
	}

	private void CreateEntry(NotificationCategoryHelper.SingleNotification notification, int index)
	{
		GameObject entry = Instantiate(entryTemplate);
		entry.name = "notification_" + index;
		entry.transform.parent = entriesContainer.transform;
		entry.transform.localScale = Vector3.one;
		entry.transform.localPosition = Vector3.zero;

		BaseControlContainer entryControl = entry.GetComponent<BaseControlContainer>();
		entriesContainer.AddControl(entryControl);
		entryControl.Activate(true);
		entryControl.InitControl();
		_entries.Add(entry);

		SetEntryText(entryControl, "PlayerNameLabel", notification.PlayerName, false);
		SetEntryText(entryControl, "ResultLabel", GetResultTextKey(notification), true);
		SetEntryText(entryControl, "TrophiesLabel", notification.TrophiesGet.ToString(), false);
		SetEntryText(entryControl, "GoldLabel", notification.Gold.ToString(), false);
		SetEntryText(entryControl, "ManaLabel", notification.Mana.ToString(), false);
		SetEntryText(entryControl, "TimeLabel", GetTimeSinceText(Singleton.TimeMachine.GetRealUtcTime().Subtract(notification.Timestamp)), false);

		// Ammunition slots beyond the fight's list are switched off.
		NotificationProjectileElementControl[] projectileElements = entry.GetComponentsInChildren<NotificationProjectileElementControl>(true);
		for (int i = 0; i < projectileElements.Length; i++)
		{
			bool bUsed = notification.AmmoList != null && i < notification.AmmoList.Count;
			BaseControl elementControl = projectileElements[i].GetComponent<BaseControl>();
			if (elementControl != null)
			{
				elementControl.Activate(bUsed);
			}
			if (bUsed)
			{
				projectileElements[i].SetProjectile(notification.AmmoList[i]);
			}
		}

		SetEntryButton(entryControl, "buttonRevenge", notification, notification.CanRevenge());
		SetEntryButton(entryControl, "buttonReplay", notification, notification.HasReplay());
		SetEntryButton(entryControl, "buttonReport", notification, notification.Category == ENotificationCategory.NOTIFICATION_DEFENCE);
	}

	private void SetEntryText(BaseControlContainer entryControl, string labelName, string text, bool bReadFromLockit)
	{
		GameObject label = entryControl.GetChildByName(labelName);
		if (label != null)
		{
			label.GetComponent<TextFieldExtension>().SetTextOnLabel(text, bReadFromLockit);
		}
	}

	private void SetEntryButton(BaseControlContainer entryControl, string buttonName, NotificationCategoryHelper.SingleNotification notification, bool bAvailable)
	{
		GameObject button = entryControl.GetChildByName(buttonName);
		if (button == null)
		{
			return;
		}
		button.GetComponent<BaseControl>().Activate(bAvailable);
		if (bAvailable)
		{
			button.GetComponent<BaseButton>().OnClickAction += OnEntryButtonClick;
			_entryButtons[button] = notification;
		}
	}

	private void ClearEntries()
	{
		foreach (KeyValuePair<GameObject, NotificationCategoryHelper.SingleNotification> pair in _entryButtons)
		{
			if (pair.Key != null)
			{
				pair.Key.GetComponent<BaseButton>().OnClickAction -= OnEntryButtonClick;
			}
		}
		_entryButtons.Clear();

		for (int i = 0; i < _entries.Count; i++)
		{
			if (_entries[i] != null)
			{
				entriesContainer.RemoveControl(_entries[i].GetComponent<BaseControl>());
				Destroy(_entries[i]);
			}
		}
		_entries.Clear();
	}

	/// <summary>
	/// Text keys per tab and result, e.g. "NOTIFATTACK_WIN" or "NOTIFDEFENCE_LOSS".
	/// </summary>
	private static string GetResultTextKey(NotificationCategoryHelper.SingleNotification notification)
	{
		string side = notification.Category == ENotificationCategory.NOTIFICATION_DEFENCE ? "NOTIFDEFENCE_" : "NOTIFATTACK_";
		return side + notification.ResultType.ToString();
	}

	/// <summary>
	/// Same form as the defence report: non-zero days, hours and minutes, then the "ago" text; under
	/// a minute the label stays empty. For example 1 day and 5 minutes gives "1d 5m " plus the text.
	/// </summary>
	private static string GetTimeSinceText(TimeSpan timeSince)
	{
		string text = string.Empty;
		if (timeSince.Days != 0)
			text += timeSince.Days.ToString() + "d ";
		if (timeSince.Hours != 0)
			text += timeSince.Hours.ToString() + "h ";
		if (timeSince.Minutes != 0)
			text += timeSince.Minutes.ToString() + "m ";
		if (!string.IsNullOrEmpty(text))
			text += Singleton.TextManager.GetText("NOTIFTIMESTAMP");
		return text;
	}

	#endregion

	#region Buttons

	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		switch (button.name)
		{
			case "buttonAttack":
				ShowCategory(ENotificationCategory.NOTIFICATION_ATTACK);
				break;
			case "buttonDefence":
				ShowCategory(ENotificationCategory.NOTIFICATION_DEFENCE);
				break;
			case "_closeButton":
				Hide(0.2f);
				break;
			default:
				break;
		}
	}

	private void OnEntryButtonClick(GameObject button)
	{
		NotificationCategoryHelper.SingleNotification notification;
		if (!IsEnabled() || !_entryButtons.TryGetValue(button, out notification))
		{
			return;
		}

		switch (button.name)
		{
			case "buttonRevenge":
				Revenge(notification);
				break;
			case "buttonReplay":
				WatchReplay(notification);
				break;
			case "buttonReport":
				Hide(0.2f);
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.DEFENCE_RAPORT_POPUP, new DefenceRaportPopup.DefenceRaportPopupParams(notification, 0.2f), true);
				break;
		}
	}

	/// <summary>
	/// Attacks the player who attacked this castle. The fight id tells the server which defence is
	/// answered; the BattleUserLogic callbacks take over as for any attack. Ammunition is needed,
	/// as on the map.
	/// </summary>
	private void Revenge(NotificationCategoryHelper.SingleNotification notification)
	{
		if (!Singleton.ProjectileManager.HasPlayerAnyProjectilesInStorage())
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_13"), Color.red);
			return;
		}

		_currentCategory = ENotificationCategory.NOTIFICATION_DEFENCE;
		Hide(0.2f);
		Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
		Usefull.Request.PostStartBattle(notification.PlayerId, notification.FightId, OnRevengeUserDataComplete, BattleUserLogic.OnBattleUserDataError);
		Singleton.BIManager.LogEvent<BIManager.USER_ATTACK_BAEVENT>(BIManager.USER_ATTACK_BAEVENT.ATTACK_FROM_REVENGE);
	}

	/// <summary>
	/// The castle pull marks every attack NORMAL, so the revenge is marked after it, before the
	/// battle scene loads.
	/// </summary>
	private static void OnRevengeUserDataComplete(ServerRequest request)
	{
		BattleUserLogic.OnBattleUserDataComplete(request);
		Singleton.BattleManager.BattleType = BattleManager.BattleTypeEnum.REVENGE;
	}

	/// <summary>
	/// The recorded fight comes with the history as base64; it is loaded into the replay manager
	/// and the replay scene shows it on the castle stored in the recording.
	/// </summary>
	private void WatchReplay(NotificationCategoryHelper.SingleNotification notification)
	{
		byte[] replayBytes = null;
		try
		{
			replayBytes = Convert.FromBase64String(notification.Replay);
		}
		catch (FormatException)
		{
			DebugUtils.LogWarning("Replay of fight " + notification.FightId + " is not base64");
		}

		if (replayBytes == null || !Singleton.ReplayManager.InitializeReplayFromByteArray(replayBytes))
		{
			Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("REPLAYNOTAVAILABLE"), Color.red);
			return;
		}

		Hide(0.2f);
		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_REPLAY);
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_REPLAY);
	}

	#endregion
}
