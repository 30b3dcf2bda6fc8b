/*
 * A selectable button that, while selected, recomputes every frame how much gold and mana the loot
 * cart holds and shows the totals, in red when they exceed free storage. Pressing it selects it
 * unless a room is being placed or dragged. An OnRoomDeselectedEvent, or showing the control,
 * returns it to unselected. The selected and unselected children swap with 0.2-second fades, and
 * selecting also notifies the main scene layout.
 */
using System;
using UnityEngine;

public class LootCartNotificationControl : BaseButton
{
	/// <summary>
	/// An empty message type: raising it through the event manager makes each registered instance
	/// deselect itself.
	/// </summary>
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
		// Applies the default unselected state before Start runs, so the unselected child is shown
		// from the outset.
		this.OnSelected(this._bEnabled);
	}

	protected override void Start()
	{
		base.Start();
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

	private void OnRoomDeselected(LootCartNotificationControl.OnRoomDeselectedEvent evt)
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
		this.OnSelected(false);
	}

	private void UpdateCountOfResources()
	{
		int goldInLootCart = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.GOLD);
		int manaInLootCart = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.MANA);
		int numberOfDefeatedCastles = Singleton.DataManager.ProfileManager.Viewer.GetNumberOfDefeatedCastles();
		// The cap is production rate times defeated castles times fill time; with a rate of 10, 3
		// castles and a fill time of 8, the cap is 240.
		int maxGoldInLootCart = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * (float)numberOfDefeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());
		int maxManaInLootCart = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * (float)numberOfDefeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());
		DateTime realUtcTime = Singleton.TimeMachine.GetRealUtcTime();
		double totalHours = realUtcTime.Subtract(Singleton.DataManager.ProfileManager.Viewer.GetLastLootCartCollectedTimestamp()).TotalHours;
		// The stored amount plus rate times castles times hours since the last collection; with 40
		// stored, a rate of 10, 3 castles and 2.5 hours, that is 40 + 75 = 115, truncated and then
		// clamped to 0..cap.
		int goldToCollect = (int)((double)goldInLootCart + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * (float)numberOfDefeatedCastles * totalHours);
		int manaToCollect = (int)((double)manaInLootCart + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * (float)numberOfDefeatedCastles * totalHours);
		goldToCollect = Mathf.Clamp(goldToCollect, 0, maxGoldInLootCart);
		manaToCollect = Mathf.Clamp(manaToCollect, 0, maxManaInLootCart);
		int freeGoldSpace = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.GOLD);
		int freeManaSpace = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.MANA);
		TextFieldExtension goldText = this.goldLabel.GetComponent<TextFieldExtension>();
		TextFieldExtension manaText = this.manaLabel.GetComponent<TextFieldExtension>();
		goldText.SetNumber(goldToCollect, 100000000);
		manaText.SetNumber(manaToCollect, 100000000);
		// Red warns that collecting now would go over storage; otherwise the label goes back to
		// its default colour.
		if (goldToCollect > freeGoldSpace)
		{
			goldText.GetComponent<BaseGraphicControl>().SetColor(Color.red, false, true, false);
		}
		else
		{
			goldText.GetComponent<BaseGraphicControl>().RestoreTK2DDefaultColor(true);
		}
		if (manaToCollect > freeManaSpace)
		{
			manaText.GetComponent<BaseGraphicControl>().SetColor(Color.red, false, true, false);
		}
		else
		{
			manaText.GetComponent<BaseGraphicControl>().RestoreTK2DDefaultColor(true);
		}
	}

	protected override void PressActionInternal(GUIWidgetInput.PressDesc pressDesc)
	{
		base.PressActionInternal(pressDesc);
		// A press selects only from the unselected state, and never while a new room is on the
		// scene or a room is being dragged.
		if (!this._bEnabled && !Singleton.CastleManager.IsNewRoomOnScene() && !Singleton.CastleManager.IsRoomDragInProgress())
		{
			Singleton.CastleManager.RoomSelectHandler(null);
			this.OnSelected(true);
		}
	}
}
