/*
 * Drives one castle slot on the map: it shows the owner's name and castle icon, plays a drop-in
 * animation when a slot becomes newly occupied, and lets the player collect rubies from defeated
 * slots. SetSlot stores the slot data that the click handlers and CollectBonus read later, so for
 * any slot other than slot 0 it has to run before a click. Slot 0 is filled in Start from the
 * viewer's own profile, not from slot data. Ruby collection starts either from a click on the slot
 * or from a release on the bonus control that SetSlot creates, and both paths end in CollectBonus.
 */
using System;
using UnityEngine;

using static MathUtils;

public class MapSlot : BaseButton
{
	public GameObject slotIco;
	public GameObject slotNameControl;
	public GameObject slotLabel;
	public GameObject slotLabelBackground;
	
	public GameObject slotPagon;
	
	/// <summary>
	/// Position of this slot: 0 is the viewer's own slot, and any negative value makes SetSlot hide
	/// the slot without storing data.
	/// </summary>
	public int					iSlotID                                     = -1;
	
	/// <summary>
	/// Stays null until SetSlot runs with a non-negative id; an unoccupied slot still stores its
	/// data, so HasSlotData then returns true.
	/// </summary>
	private PlayerJSONProfile.MapSlot 	_slotData	= null;
	
	/// <summary>
	/// Created once by SetSlot for a defeated slot that has rubies, and destroyed there when a
	/// defeated slot has none.
	/// </summary>
	private GameObject 			MapBonusControl	= null;
	
	
	#region protected methods
	
	protected override void Start ()
	{
		base.Start();
		
		if (iSlotID==0) // Left Player Profile is always Viewer
		{
			slotLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateSlicedSize(Singleton.DataManager.ProfileManager.Viewer.GetPlayerName(),false,20f, slotLabelBackground.GetComponent<tk2dSlicedSprite>());
			
			// The throne room level is zero-padded to two digits, so level 3 gives
			// "user_Castle_03".
			string sIcoSprite = "user_Castle_" + String.Format("{0:00}",Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel());
			Usefull.Sprite.ChangeSprite(slotIco, sIcoSprite);
		}
		
		// Every slot hides its rank emblem at start, and nothing in this class turns it back on.
		slotPagon.GetComponent<PagonControl>().Activate(false);
	}
	
	public bool HasSlotData ()
	{
		return (_slotData!=null);
	}
	
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		if (MapBonusControl!=null)  {
			MapBonusControl.GetComponent<GUIWidgetInput>().onPress -= OnBonusControlPress;
		}
		
	}
	
	
	public void SetSlot(PlayerJSONProfile.MapSlot mapSlotData)
	{
		if (iSlotID<0)
		{
			Activate(false);
			return;
		}
		
		// True shows the label at once; false hides it so that OnDropComplete can fade it in after
		// the drop. The drop runs only when earlier data existed and was defeated or empty and the
		// new data is occupied and undefeated, so the first call never animates.
		Boolean delayShow = true;
		if (_slotData!=null)
		{
			if (_slotData.defeated || !_slotData.occupied)
			{
				if (mapSlotData.occupied && !mapSlotData.defeated)
				{
					slotIco.GetComponent<DropBehaviour>().Drop(true);
					// OnDropComplete removes itself from this event, so each drop triggers the
					// label fade exactly once.
					slotIco.GetComponent<DropBehaviour>().OnDropComplete += OnDropComplete;
					delayShow = false;
				}
			}
		}
		
		
		_slotData = mapSlotData;
		
		Activate(_slotData.occupied);
		
		if (!_slotData.occupied)
			return; // no need to fill data is slot is not occupied
		
		
		// An empty or null name is replaced in the stored data before it is shown.
		if (String.IsNullOrEmpty(_slotData.user.username))
		{
			_slotData.user.username = "Empty DisplayName";
		}
		
		slotLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateSlicedSize(_slotData.user.username, false, 20f, slotLabelBackground.GetComponent<tk2dSlicedSprite>());
		
		slotLabel.GetComponent<BaseGraphicControl>().Activate(delayShow);
		
		if (_slotData.defeated)
		{
			Usefull.Sprite.ChangeSprite(slotIco,"user_Tower");
			
			slotNameControl.GetComponent<BaseControl>().Activate(false);
			
			
			
			// check if slot has rubies
			if (_slotData.rubies>0)
			{
				if (MapBonusControl==null) {
					MapBonusControl = Instantiate(Resources.Load("Prefabs/GUI/Controls/MapBonusConrol")) as GameObject;
					MapBonusControl.transform.parent = gameObject.transform;
					Usefull.SetLocalPosition(MapBonusControl, new Vector3(0,0.8f,0));
					
					MapBonusControl.GetComponent<BaseButton>().OnPressAction += OnBonusControlPress;
					
					
				}
				
			}
			else
			{
				if (MapBonusControl!=null) {
					Destroy(MapBonusControl);
				}
			}
		}
		else
		{
			// Any profile type containing "BOSS" picks the boss castle set. Both branches pad the
			// throne level to two digits and pass "opponent_Castle_01" as the extra sprite name.
			if (_slotData.user.profileType.Contains("BOSS"))
			{
				string sIcoSprite = "boss_Castle_" + String.Format("{0:00}",_slotData.user.throneLevel);
				Usefull.Sprite.ChangeSprite(slotIco, sIcoSprite, "opponent_Castle_01");
				slotNameControl.GetComponent<BaseControl>().Activate(true);
			}
			else
			{
				string sIcoSprite = "opponent_Castle_" + String.Format("{0:00}",_slotData.user.throneLevel);
				Usefull.Sprite.ChangeSprite(slotIco, sIcoSprite, "opponent_Castle_01");
				slotNameControl.GetComponent<BaseControl>().Activate(true);
			}
			
		}
		
	}
	
	private void		OnDropComplete(GameObject go)
	{
		slotIco.GetComponent<DropBehaviour>().OnDropComplete -= OnDropComplete;
		
		slotLabel.GetComponent<BaseGraphicControl>().Show(0.2f);
		
	}
	
	
	// Each frame update
	protected override void Update()
	{
		base.Update();
	}
	
	
	
	
	/// <summary>
	/// Slot 0 goes to the main scene. Other slots act only when enabled: they open the context
	/// popup when no rubies are left and otherwise collect them, so a second click after collecting
	/// opens the popup.
	/// </summary>
	protected virtual void onButtonClickAction(GameObject go)
	{
		if (iSlotID==0) // Left Player Profile is always Viewer
		{
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
		}
		else if (IsEnabled())
		{
			// if slot has no rubies - just show profile
			if (_slotData.rubies == 0)
			{
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, new MapSlotContextPopup.MapSlotParams(gameObject,_slotData, 0.2f), true);
			}
			else
			{
				CollectBonus();
			}
		}
	}
	
	protected virtual void OnBonusControlPress(GUIWidgetInput.PressDesc pressDesc)
	{
		// Only the release phase collects, so one press-and-release collects once.
		if (pressDesc.pressState == GUIWidgetInput.PressDesc.PressState.RELEASE)
		{
			CollectBonus();
		}
	}
	
	/// <summary>
	/// The text particle shows the ruby count, and the count is saved before rubies is zeroed
	/// because the BI event comes after the reset. For 25 rubies the particle shows "25", 25 is
	/// added to hard currency and logged, and rubies becomes 0. The flying resource gets the
	/// "buttonGems" object as its argument, which is null if no such object exists.
	/// </summary>
	protected virtual void CollectBonus()
	{
		// Spawn Flying Ruby
		GameObject flyingResourceControlGO = Instantiate(Resources.Load("Prefabs/GUI/Controls/FlyingResourceControl")) as GameObject;
		flyingResourceControlGO.transform.parent = gameObject.transform;
		flyingResourceControlGO.transform.localPosition = Vector3.zero;
		flyingResourceControlGO.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
		
		
		GameObject gemsContainer = GameObject.Find("buttonGems");
		if (gemsContainer != null)
		{
			gemsContainer.GetComponent<BaseControlContainer>().GetChildByName("resourceIco");
		}
		
		
		SpawnFlyParticleText(_slotData.rubies.ToString(), ResourceManager.ResourceType.RUBY);
		
		flyingResourceControlGO.GetComponent<FlyingResourceControl>().Init(gemsContainer);
		
		// Request rubies from Server
		Singleton.ResourceManager.AddHardCurrency(_slotData.rubies);
		
		Singleton.DataManager.ProfileManager.Writer.CollectRewardFromSlot(_slotData.locationId);
		int collectedRubies = _slotData.rubies;
		// Zeroing here makes the next click on the slot open the popup instead of collecting
		// again.
		_slotData.rubies = 0;
		
		Usefull.Request.PostCollectReward(_slotData.locationId, null, null);
		
		
		// BI - log from which place player collected Gems
		Singleton.BIManager.LogEvent<BIManager.RESOURCE_COLLECT_BAEVENT>(BIManager.RESOURCE_COLLECT_BAEVENT.MAP_GEMS, "GEMS_AMOUNT", collectedRubies.ToString());
		
		
		// Hide Ruby Icon
		MapBonusControl.GetComponent<BaseControl>().Hide(0.2f);
		
	}
	
	
	private void		SpawnFlyParticleText(string textToShow, ResourceManager.ResourceType resType)
	{
		GameObject	textParticleGO = Instantiate(Resources.Load("Prefabs/GUI/Controls/TextParticle")) as GameObject;
		// The particle is parented to the scene's MapSceneLayout and placed at the slot's world
		// position mapped into GUI screen space.
		MapSceneLayout sceneLayout = FindObjectOfType(typeof(MapSceneLayout)) as MapSceneLayout;
		textParticleGO.transform.parent = sceneLayout.transform;
		
		textParticleGO.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(gameObject.transform.position);
		
		
		textParticleGO.GetComponent<TextParticle>().StartFlyEffect(textToShow, resType, gameObject, 1f, 0.3f);
	}
	#endregion
	
	
}
