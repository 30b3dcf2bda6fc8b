using System;
using UnityEngine;

public class LootCartNotificationControl : BaseButton
{
	public class OnRoomDeselectedEvent
	{
	}

	private bool _bEnabled;

	public GameObject selected;

	public GameObject noselected;

	public GameObject goldLabel;

	public GameObject manaLabel;

	public MainSceneLayout mainSceneLayoutRef;

	protected override void Awake()
	{
		base.Awake();
		// Runs before Start, so the control always starts in the unselected look.
		this.OnSelected(this._bEnabled);
	}

	protected override void Start()
	{
		base.Start();
		// Forces the selected view off right away, whatever Awake's fade left behind.
		this.selected.GetComponent<BaseControlContainer>().Activate(false);
		Singleton.SiEventManager.RegisterEventHandler<LootCartNotificationControl.OnRoomDeselectedEvent>(new SiEventManager.SiEventHandler<LootCartNotificationControl.OnRoomDeselectedEvent>(this.OnRoomDeselected));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton.IsValid)
		{
			Singleton.SiEventManager.UnregisterEventHandler<LootCartNotificationControl.OnRoomDeselectedEvent>(new SiEventManager.SiEventHandler<LootCartNotificationControl.OnRoomDeselectedEvent>(this.OnRoomDeselected));
		}
	}

	private void OnRoomDeselected(LootCartNotificationControl.OnRoomDeselectedEvent obj)
	{
		this.OnSelected(false);
	}

	protected override void Update()
	{
		base.Update();
		if (this._bEnabled)
		{
			this.UpdateCountOfResources();
		}
	}

	public void OnSelected(bool select)
	{
		this._bEnabled = select;
		if (this._bEnabled)
		{
			this.noselected.GetComponent<BaseControlContainer>().Hide(0.2f);
			this.selected.GetComponent<BaseControlContainer>().Show(0.2f);
			// The layout is told only on selection, not on deselection.
			this.mainSceneLayoutRef.LootCartNotificationSelected();
		}
		else
		{
			this.noselected.GetComponent<BaseControlContainer>().Show(0.2f);
			this.selected.GetComponent<BaseControlContainer>().Hide(0.2f);
		}
	}

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
		// Each time the control is shown, it comes back unselected.
		this.OnSelected(false);
	}

	private void UpdateCountOfResources()
	{
		int quantityOfResourcesInLootCart = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.GOLD);
		int quantityOfResourcesInLootCart2 = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.MANA);
		int numberOfDefeatedCastles = Singleton.DataManager.ProfileManager.Viewer.GetNumberOfDefeatedCastles();
		// The cap is production rate × defeated castles × fill time; a rate of 10 with 3 castles
		// and a fill time of 8 gives 240.
		int num = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * (float)numberOfDefeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());
		int num2 = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * (float)numberOfDefeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());
		DateTime realUtcTime = Singleton.TimeMachine.GetRealUtcTime();
		// Elapsed real hours since the last collection, counted in UTC.
		double totalHours = realUtcTime.Subtract(Singleton.DataManager.ProfileManager.Viewer.GetLastLootCartCollectedTimestamp()).TotalHours;
		// The stored amount plus the hours' production; a rate of 10, 3 castles and 2 hours adds
		// 60 to the stored amount.
		int num3 = (int)((double)quantityOfResourcesInLootCart + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * (float)numberOfDefeatedCastles * totalHours);
		int num4 = (int)((double)quantityOfResourcesInLootCart2 + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * (float)numberOfDefeatedCastles * totalHours);
		// Clamping keeps the shown amount between 0 and the cart's capacity.
		num3 = Mathf.Clamp(num3, 0, num);
		num4 = Mathf.Clamp(num4, 0, num2);
		int freeSpaceOfResourceOfType = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.GOLD);
		int freeSpaceOfResourceOfType2 = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.MANA);
		TextFieldExtension component = this.goldLabel.GetComponent<TextFieldExtension>();
		TextFieldExtension component2 = this.manaLabel.GetComponent<TextFieldExtension>();
		component.SetNumber(num3, 100000000);
		component2.SetNumber(num4, 100000000);
		// A red amount means collecting now would pass the player's free storage space for that
		// resource.
		if (num3 > freeSpaceOfResourceOfType)
		{
			component.GetComponent<BaseGraphicControl>().SetColor(Color.red, false, true, false);
		}
		else
		{
			component.GetComponent<BaseGraphicControl>().RestoreTK2DDefaultColor(true);
		}
		if (num4 > freeSpaceOfResourceOfType2)
		{
			component2.GetComponent<BaseGraphicControl>().SetColor(Color.red, false, true, false);
		}
		else
		{
			component2.GetComponent<BaseGraphicControl>().RestoreTK2DDefaultColor(true);
		}
	}

	protected override void PressActionInternal(GUIWidgetInput.PressDesc pressDesc)
	{
		base.PressActionInternal(pressDesc);
		// Selecting is blocked while a new room is placed or a room is dragged; clearing the room
		// selection first keeps only one thing selected.
		if (!this._bEnabled && !Singleton.CastleManager.IsNewRoomOnScene() && !Singleton.CastleManager.IsRoomDragInProgress())
		{
			Singleton.CastleManager.RoomSelectHandler(null);
			this.OnSelected(true);
		}
	}
}
