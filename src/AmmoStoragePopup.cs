using UnityEngine;

//! Popup which shows Ammo Storage.
public class AmmoStoragePopup : BasePopup
{
	//! Progress bar showing number of projectile slots in the storage.
	public GameObject AmmoProgressBar;
	//! The label which appear only if the projectiles list is empty. 
	public GameObject NoProjectilesText;
	//! Container created to facilitate hiding the projectile controls.
	public GameObject AmmoTypesContainer;
	//! Layout description of all projectile controls available for production.
	public GameObject StorageProjectilesLayoutDesc;
	//! Projectile controls available for production tab.
	private GameObject[] StorageProductionControlTab;
	
	//! Class is containing params used while showing this popup
	public class AmmoStoragePopupParams : PopupParams
	{
		public AmmoStorageRoomEdit StorageRoomRef; //!< Reference to the Ammo Storage room edit.

		//! Constructor
		public AmmoStoragePopupParams(float fadeTime = DEFAULT_FADE_TIME) :
			base(fadeTime)
		{

		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// InstantiateProjectileControls fills StorageProductionControlTab once; its length caps
		// how many stored projectiles can be shown.
		StorageProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref StorageProductionControlTab);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	//! Function to show Ammo Storage popup.
	public override void ShowWindow(BasePopup.PopupParams showParams)
	{
		base.ShowWindow(showParams);
		// The cast needs AmmoStoragePopupParams; any other PopupParams type throws
		// InvalidCastException here.
		ShowWindowInternal(((AmmoStoragePopupParams)showParams).fFadingTime);
	}
	
	//! Internal implementation. Function to show Ammo Storage popup
	protected override void ShowWindowInternal(float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);

		popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().
			SetTextOnLabel(Singleton<TextManager>.Instance.GetText("ROOM_AMMOSTORAGE"), true);

		UpdateWindowObjects();
		// Subscribed on every show and removed in HideInternal, so the two must stay paired or the
		// handler runs once per extra subscription.
		Singleton<ProjectileManager>.Instance.OnStorageAmmoChangeEvent += OnPlayerAmmoChange;
	}

	//! Override this function to implement custom internal hiding implementation
	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
		// Matches the subscription added in ShowWindowInternal.
		Singleton<ProjectileManager>.Instance.OnStorageAmmoChangeEvent -= OnPlayerAmmoChange;
	}

	//! Internal function. Refresh on-screen values.
	private void UpdateWindowObjects()
	{
		// The bar counts only ammo already in storage against total capacity, not ammo still in
		// production.
		AmmoProgressBar.GetComponent<ProgressBarControl>().SetFormatedFilling(
			Singleton<DataManager>.Instance.CastleManager.Viewer.GetAmmoCapacityInStorage(),
			Singleton<DataManager>.Instance.CastleManager.Viewer.GetTotalAmmoCapacity());

		// Get data from the projectile manager
		System.Collections.Generic.List<ProjectileManager.BaseProjectileData> playerStoredProjectilesList = Singleton<ProjectileManager>.Instance.GetPlayerProjectilesList();

		//----------------
		// Projectile list
		//----------------
		if (playerStoredProjectilesList.Count == 0)
		{
			NoProjectilesText.GetComponent<BaseControl>().Activate(true);
		}
		else
		{
			NoProjectilesText.GetComponent<BaseControl>().Activate(false);
		}

		// Controls past the list count are deactivated; for example, 3 stored projectiles and 6
		// controls fill controls 0 to 2 and hide 3 to 5.
		for (int i=0; i<StorageProductionControlTab.Length; i++)
		{
			if (i < playerStoredProjectilesList.Count)
			{
				StorageProductionControlTab[i].GetComponent<BaseControl>().Activate(true);
				StorageProductionControlTab[i].GetComponent<ProjectileControl>().SetProjectileData(playerStoredProjectilesList[i]);
			}
			else
			{
				StorageProductionControlTab[i].GetComponent<BaseControl>().Activate(false);
			}

		}

	}
	
	//! Event handler for player ammo change
	private void OnPlayerAmmoChange(System.Collections.Generic.List<ProjectileManager.BaseProjectileData> playerStorageAmmoList)
	{
		// The passed list is not used; the data is read again from ProjectileManager.
		UpdateWindowObjects();
	}
	
	//! Button click event
	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		switch (button.name)
		{
			case "ArmoryButton":
					// Opens the armory for the room found by the id "armory", with info buttons
					// shown.
					Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.ARMORY_POPUP, 
						new ArmoryPopup.ArmoryPopupParams(Singleton<DataManager>.Instance.CastleManager.Viewer.GetRoomByID("armory"), true, DEFAULT_FADE_TIME), true, false);
				break;
			default:
				break;
		}
	}
}
