/*
 * Drives the map screen's top bar. It fills in the profile name, title, trophy count, the
 * PlayerPagon control and the gold, mana and ruby counters from the shared managers, and turns
 * button clicks into popups or a scene change. Start subscribes to the profile refresh and
 * resource count events, then does one fill straight away. OnDestroy removes both handlers. A
 * profile refresh repaints everything, while a resource change repaints only the counters. While
 * the tutorial flag is set, clicks still reach the base handler but open nothing.
 */
using UnityEngine;
using static Usefull;
using Color = UnityEngine.Color;

public class MapSceneLayout : SceneGuiLayoutBase
{
	public GameObject ProfileButton;

	public GameObject TrophiesButton;

	public GameObject PlayerPagon;

	public GameObject GoldButton;

	public GameObject ManaButton;

	public GameObject RubyButton;

	public GameObject NotificationButton;

	public GameObject MyCastleButton;

	public GameObject FlyingResourceControlPrefab;

	private const float MAX_TIMER_FILLING_BAR_WIDTH = 345f;

	private const string RANDOM_USER_SEARCH_QUERY = "random";

	public Color NoResourcesColor = new Color(0.925f, 0.113f, 0.337f);

	/// <summary>
	/// Set only through SetTutorialInProgressFlag. When it is true, OnPageButtonClick returns right
	/// after the base call.
	/// </summary>
	private bool _bIsTutorialInProgress;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
		Singleton.ResourceManager.OnResourceCountChanged += ResourceManager_OnResourceCountChanged;
		// This direct call paints the current values at once, so the labels do not wait for the
		// first event.
		OnUpdateProfile();
	}

	protected override void OnDestroy()
	{
		// Unsubscribing is skipped when Singleton.IsValid is false, so no manager is reached
		// through an invalid singleton.
		if (Singleton.IsValid)
		{
			Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
			Singleton.ResourceManager.OnResourceCountChanged -= ResourceManager_OnResourceCountChanged;
		}
		base.OnDestroy();
	}

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
	}

	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void Update()
	{
		base.Update();
	}

	private void OnProfileDataRefresh(PlayerJSONProfile profileData)
	{
		OnUpdateProfile();
	}

	private void ResourceManager_OnResourceCountChanged()
	{
		// Resource events pass true for the spinner flag; profile refreshes pass false.
		UpdateResources(true);
	}

	public void SetTutorialInProgressFlag(bool inProgress)
	{
		_bIsTutorialInProgress = inProgress;
	}

	private void OnUpdateProfile()
	{
		// The trophy count is read three times: for the title looked up in the economy data, for
		// the trophies label and for the PlayerPagon control.
		ProfileButton.GetComponent<BaseButton>().GetChildByName("profileNameLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataManager.ProfileManager.Viewer.GetPlayerName());
		ProfileButton.GetComponent<BaseButton>().GetChildByName("playerTitleLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies()));
		TrophiesButton.GetComponent<BaseButton>().GetChildByName("buttonTrophiesAmountLabel").GetComponent<TextFieldExtension>().SetNumber(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies(), 100000000);
		PlayerPagon.GetComponent<PagonControl>().SetPagon(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
		UpdateResources(false);
	}

	/// <summary>
	/// Gold and mana show quantity against storage capacity, while ruby is given 0 as its capacity.
	/// </summary>
	private void UpdateResources(bool texSpinnerEnabled)
	{
		GoldButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD), texSpinnerEnabled);
		ManaButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.MANA), Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.MANA), texSpinnerEnabled);
		RubyButton.GetComponent<ResourceControl>().SetResourceButton(Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.RUBY), 0, texSpinnerEnabled);
	}

	public void GreyOutAllButtons(bool activate)
	{
		// Every entry of myButtons needs a BaseControl component, because the GetComponent result
		// is used without a check.
		for (int i = 0; i < myButtons.Length; i++)
		{
			myButtons[i].GetComponent<BaseControl>().SetGrayedOut(activate);
		}
	}

	public void ActivateTutorialLayout(bool active)
	{
		// Only the profile, trophies, notification and castle buttons are switched. The resource
		// buttons stay active, but their clicks are still dropped by the tutorial flag check.
		if (active)
		{
			ProfileButton.GetComponent<BaseControl>().Activate(false);
			TrophiesButton.GetComponent<BaseControl>().Activate(false);
			NotificationButton.GetComponent<BaseControl>().Activate(false);
			MyCastleButton.GetComponent<BaseControl>().Activate(false);
		}
		else
		{
			ProfileButton.GetComponent<BaseControl>().Activate(true);
			TrophiesButton.GetComponent<BaseControl>().Activate(true);
			NotificationButton.GetComponent<BaseControl>().Activate(true);
			MyCastleButton.GetComponent<BaseControl>().Activate(true);
		}
	}

	protected override void OnPageButtonClick(GameObject button)
	{
		base.OnPageButtonClick(button);
		// The base handler runs before this check, so the tutorial flag blocks only the actions
		// below it.
		if (_bIsTutorialInProgress)
		{
			return;
		}
		switch (button.name)
		{
		case "buttonGold":
			// The three resource buttons open the same treasures shop category and differ only in
			// the second argument.
			ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, -1420, false, 0.2f), true);
			break;
		case "buttonMana":
			ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, -2000, false, 0.2f), true);
			break;
		case "buttonGems":
			ShortCalls.ShowPopup(PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams(ShopPopup.EShopCategory.SHOP_TREASURES, 0, false, 0.2f), true);
			break;
		case "buttonProfile":
			ShortCalls.ShowPopup(PopupManager.EPopupType.PROFILE_POPUP, new ProfilePopup.ProfilePopupParams(Singleton.DataManager.ProfileManager.JSONData, Singleton.DataManager.ProfileManager.Viewer.GetPlayerID(), 0.2f), false);
			break;
		// Accepted but does nothing.
		case "buttonTrophies":
			break;
		case "buttonNotification":
			// Clears the static new-notification flag on NewNotificationIndicatorControl before
			// opening the attack notifications popup.
			NewNotificationIndicatorControl.bNewNotification = false;
			ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK, 0.2f), false);
			break;
		case "buttonMyCastle":
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			break;
		}
	}
}
