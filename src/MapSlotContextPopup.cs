/*
 * Shows a popup next to a map slot's castle and turns its button clicks into server requests. For
 * a defeated slot it shows tribute rates; otherwise it shows the enemy player's stats. ShowWindow
 * unpacks a MapSlotParams and passes its map object and slot data to ShowWindowInternal, which
 * stores them in _mapSlot and _slotData. OnWindowButtonClick later reads both fields, so it relies
 * on an earlier show of a non-empty slot.
 */
using UnityEngine;
using System;

public class MapSlotContextPopup : BasePopup
{
	private const float POPUP_FADE_TIME = 0.2f;

	/// <summary>
	/// Carries the map slot object the popup is placed beside and that slot's profile data; the
	/// fade time defaults to POPUP_FADE_TIME.
	/// </summary>
	public class MapSlotParams : PopupParams
	{
		public GameObject 		MapObject;
		public PlayerJSONProfile.MapSlot slotData; 
		
		public MapSlotParams(GameObject MapObjectToShowContext, PlayerJSONProfile.MapSlot mapSlotData, float fadeTime = POPUP_FADE_TIME) : base(fadeTime)
		{
			MapObject   = MapObjectToShowContext;
			slotData	= mapSlotData;
		}
	}
	
	/// <summary>
	/// Subtracted from the clamp limits in ShowWindowInternal, so the popup stays that far inside
	/// the screen edge on each side.
	/// </summary>
	public float leftMargin;
	public float rightMargin;
	public float topMargin;
	public float bottomMargin;
	
	public GameObject conqueredCastleContainer;
	public GameObject enemyCastleContainer;
	public GameObject tributeGoldText;
	public GameObject tributeManaText;
	public GameObject enemyGoldText;
	public GameObject enemyManaText;
	public GameObject enemyPagonControl;
	public GameObject PriceContainer;
	public GameObject userNameLabel;
	public GameObject playerTitleLabel;
	
	private GameObject _mapSlot;
	private PlayerJSONProfile.MapSlot _slotData;
	private TextFieldExtension _priceTextLabel;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow (showParams);
		
		// A params object of any other type makes these casts throw InvalidCastException.
		ShowWindowInternal(((MapSlotParams)showParams).MapObject, ((MapSlotParams)showParams).slotData, ((MapSlotParams)showParams).fFadingTime);
	}

	protected void ShowWindowInternal(GameObject MapObject, PlayerJSONProfile.MapSlot slotData, float fFadeTime)
	{
		const bool REQUIRED_VALUE = true; // All should return true
		base.ShowWindowInternal (fFadeTime);
		
		_mapSlot = MapObject;
		_slotData = slotData;
		
		// A slot counts as empty when there is no slot data, no user, or a user whose _id is null
		// or empty.
		bool slotIsEmpty = (_slotData == null || _slotData.user == null || string.IsNullOrEmpty(_slotData.user._id) == REQUIRED_VALUE);
		
		if(slotIsEmpty)
		{
			Debug.LogWarning("Empty Slot -Hide context popup immediate !");
			// Hide does not stop this method, so return after it.
			Hide(0f);
			return;
		}
		
		//Converting from zoomed to nonzoomed coordinates
		Vector3 screenPosition = Singleton.CameraManager.GameCamera.WorldToVirtualScreenPosition(_mapSlot.transform.position);
		
		// Each limit is half the space left around the popup background in the GUI camera's
		// virtual size, giving a range centred on zero. For example, a virtual width of 1024, a
		// background width of 400 and a leftMargin of 12 give MinX = (1024 - 400) / 2 - 12 = 300,
		// so x cannot go below -300.
		float MinX = (Singleton.CameraManager.GUICamera.GetVirtualWidth()  - popupBaseControls.GetComponent<PopupBaseControl>().popupBackground.GetComponent<tk2dSlicedSprite>().dimensions.x) / 2.0f;
		float MinY = (Singleton.CameraManager.GUICamera.GetVirtualHeight() - popupBaseControls.GetComponent<PopupBaseControl>().popupBackground.GetComponent<tk2dSlicedSprite>().dimensions.y) / 2.0f;
		float MaxX = (Singleton.CameraManager.GUICamera.GetVirtualWidth()  - popupBaseControls.GetComponent<PopupBaseControl>().popupBackground.GetComponent<tk2dSlicedSprite>().dimensions.x) / 2.0f;
		float MaxY = (Singleton.CameraManager.GUICamera.GetVirtualHeight() - popupBaseControls.GetComponent<PopupBaseControl>().popupBackground.GetComponent<tk2dSlicedSprite>().dimensions.y) / 2.0f;
		
		MinX -= leftMargin;
		MaxX -= rightMargin;
		MinY -= bottomMargin;
		MaxY -= topMargin;
		
		// The slot's virtual screen position is clamped, so the popup sits near the castle but
		// never past the margins.
		screenPosition.x = Mathf.Clamp(screenPosition.x, -MinX, MaxX);
		screenPosition.y = Mathf.Clamp(screenPosition.y, -MinY, MaxY);
		
		Usefull.SetLocalPosition(gameObject, screenPosition);
		
		// A defeated slot shows the loot-cart gold and mana production rates instead of enemy
		// stats.
		if(_slotData.defeated)
		{
			conqueredCastleContainer.GetComponent<BaseControl>().Activate(REQUIRED_VALUE);
			enemyCastleContainer.GetComponent<BaseControl>().Activate(false);

			tributeGoldText.GetComponent<TextFieldExtension>().SetTextOnLabel("+" + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate(), REQUIRED_VALUE);
			tributeManaText.GetComponent<TextFieldExtension>().SetTextOnLabel("+" + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate(), REQUIRED_VALUE);
			
			popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("CONQUERED_LABEL"), REQUIRED_VALUE);
			
			popupBaseControls.GetComponent<PopupBaseControl>().topWindowBackground.GetComponent<BaseGraphicControl>().SetColor256(79, 196, 239);
		}
		else
		{
			// slotIsEmpty is always false in this branch, because empty slots returned earlier.
			// The grayed-out calls below therefore enable Attack and Scout, and enable Find New
			// for users without BOSS in their profileType.
			conqueredCastleContainer.GetComponent<BaseControl>().Activate(false);
			enemyCastleContainer.GetComponent<BaseControl>().Activate(REQUIRED_VALUE);
			
			//This is not so helpful and unchengable but it overrides grayedOut state every time.
			//Grayed out state should be set once when popup initializes.
			GetChildByName("buttonAttack" ).GetComponent<BaseButton>().SetGrayedOut(slotIsEmpty);
			GetChildByName("buttonScout"  ).GetComponent<BaseButton>().SetGrayedOut(slotIsEmpty);
			
			if(_slotData.user.profileType.Contains("BOSS"))
			{
				//Apply tutorial mod
				GetChildByName("buttonFindNew").GetComponent<BaseButton>().SetGrayedOut(REQUIRED_VALUE);
			}
			else
			{
				GetChildByName("buttonFindNew").GetComponent<BaseButton>().SetGrayedOut(slotIsEmpty);
			}
			
			enemyPagonControl.GetComponent<PagonControl>().SetPagon(_slotData.user.trophies);
			
			enemyGoldText.GetComponent<TextFieldExtension>().SetNumber(_slotData.user.gold, 100000000);
			enemyManaText.GetComponent<TextFieldExtension>().SetNumber(_slotData.user.mana, 100000000);
			
			userNameLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(_slotData.user.username, REQUIRED_VALUE); // false for all params
			playerTitleLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(_slotData.user.trophies), REQUIRED_VALUE);
			popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("ENEMY_CASTLE_LABEL"), REQUIRED_VALUE);
			
			popupBaseControls.GetComponent<PopupBaseControl>().topWindowBackground.GetComponent<BaseGraphicControl>().SetColor256(205, 85, 74);
		}
		
		// Runs for both branches, so the Find New price is refreshed on every show. AlignControls
		// is then called on the container after the label width changes.
		_priceTextLabel = PriceContainer.GetComponent<BaseControlContainer>().GetChildByName("premiumButtonTextLabel").GetComponent<TextFieldExtension>();
		_priceTextLabel.SetTextAndUpdateControlWidth(Singleton.DataViewer.EconomyData.GetSearchNewPlayerPrice().ToString(), 10, _priceTextLabel.gameObject);
		PriceContainer.GetComponent<BaseControlContainer>().AlignControls(false);
	}
	
	/// <summary>
	/// ShowWindowInternal resets these states on every show of an enemy slot, so this must be
	/// called after the popup is shown.
	/// </summary>
	public void TutorialEnableAttackButtonOnly()
	{
		GetChildByName("buttonAttack" ).GetComponent<BaseButton>().SetGrayedOut(false);
		GetChildByName("buttonFindNew").GetComponent<BaseButton>().SetGrayedOut(true);
		GetChildByName("buttonScout"  ).GetComponent<BaseButton>().SetGrayedOut(true);
	}
	
	/// <summary>
	/// Dispatches on the clicked GameObject's name.
	/// </summary>
	protected override void	OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);
		
		switch(button.name)
		{
		case "buttonAttack":
			
			// Attack does nothing unless the button is enabled and at least one projectile is in
			// storage. When both hold, it sends the battle request, fades the popup, shows the
			// search curtain and logs an attack-from-map event.
			if(!button.GetComponent<BaseButton>().IsGrayedOut() && Singleton.ProjectileManager.HasPlayerAnyProjectilesInStorage())
			{
				Usefull.Request.PostStartBattle(
					_slotData.user._id, //Forcing attack 
					string.Empty,
					new ServerRequestComplete(BattleUserLogic.OnBattleUserDataComplete),
					new ServerRequestError(BattleUserLogic.OnBattleUserDataError));
				
				Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, POPUP_FADE_TIME);
				Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
				Singleton.BIManager.LogEvent<BIManager.USER_ATTACK_BAEVENT>(BIManager.USER_ATTACK_BAEVENT.ATTACK_FROM_MAP);
			}
			break;
		case "buttonScout":
			
			// Scout uses its own completion callback but shares the battle error callback.
			if(!button.GetComponent<BaseButton>().IsGrayedOut())
			{
				Usefull.Request.GetUserData(
					_slotData.user._id,
					new ServerRequestComplete(BattleUserLogic.OnScoutUserDataComplete),
					new ServerRequestError(BattleUserLogic.OnBattleUserDataError));
				
				Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, POPUP_FADE_TIME);
				Usefull.ShortCalls.ShowCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE); 
			}
			break;
		case "buttonFindNew":
			
			
			// Only when the purchase check returns true is the server asked for a new player in
			// this slot, with a map refresh on completion and no error callback.
			if( Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(new PriceBonusData(_mapSlot.GetComponent<MapSlot>().iSlotID, 
																	Singleton.DataViewer.EconomyData.GetSearchNewPlayerPrice(), 
																	PriceBonusData.PBDType.PBD_SEARCH_PLAYER)))
			{
				ServerApi.PostFindNewPlayer(_mapSlot.GetComponent<MapSlot>().iSlotID, new ServerRequestComplete(MapLogic.OnMapRefreshComplete), null);
				
				Hide(POPUP_FADE_TIME);
			}
			break;
			
		case "buttonProfile":
			
			// While the tutorial is in progress, the profile button does nothing.
			if(!Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.PROFILE_POPUP, new ProfilePopup.ProfilePopupParams(null, _slotData.user.userId, POPUP_FADE_TIME), true);
			
			break;
		default:
			break;
		}
	}
}
