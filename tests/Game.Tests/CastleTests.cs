using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;
using RoomData = DataManager.CastleDataManager.CastleData.RoomData;
using Res = ResourceManager.ResourceType;

/// <summary>
/// The castle of the profile in the MAIN scene, and building, moving, upgrading,
/// finishing and cancelling its rooms.
/// </summary>
public class CastleTests
{
	static bool s_Loaded;

	/// <summary>The host's MAIN scene with the profile's castle loaded (GameRun.Start has dropped a new room left being put down).</summary>
	internal static Castle Home()
	{
		GameRun.Start();
		Castle old = Singleton.CastleManager.myCastle;
		if (!s_Loaded || old == null || Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN
			|| Singleton.CastleManager.GetCastleSource() != CastleManager.CastleSource.CASTLE_FROM_PROFILE)
		{
			s_Loaded = true;
			Assert.True(Scenes.Leave(), "no castle in MAIN");
		}
		return Singleton.CastleManager.myCastle;
	}

	internal static GameObject Room(string name)
	{
		return Singleton.CastleManager.myCastle.Rooms.First(r => r.GetComponent<BaseRoom>().GetRoomName() == name);
	}

	internal static DataManager.CastleDataManager.CastleDataViewer Viewer
	{
		get { return Singleton.DataManager.CastleManager.Viewer; }
	}

	internal static int Have(Res type)
	{
		return Singleton.ResourceManager.GetQuantityOfResourceOfType(type);
	}

	/// <summary>Selects the room and drags it to the place through its input, as a tap and a drag on it do.</summary>
	internal static void Drag(GameObject room, Vector3 to)
	{
		GUIWidgetInput input = room.GetComponent<GUIWidgetInput>();
		if (!Singleton.CastleManager.IsThisGOisSelectedRoom(room))
			input.OnClick();
		foreach (GUIWidgetInput.DragDesc.DragState state in new[] { GUIWidgetInput.DragDesc.DragState.DRAG_START, GUIWidgetInput.DragDesc.DragState.DRAG, GUIWidgetInput.DragDesc.DragState.DROP })
			input.onDragDrop(new GUIWidgetInput.DragDesc { dragState = state, v3ObjectDragPointPositionWithOffset = to });
	}

	/// <summary>A room bought with the shop's room button, dragged to the first free place of the grid.</summary>
	internal static GameObject Put(RoomType type)
	{
		Singleton.CastleManager.RoomSelectHandler(null);
		GameObject shop = new GameObject("ShopRoomButton", typeof(GUIWidgetInput));
		ShopRoomButton button = shop.AddComponent<ShopRoomButton>();
		button.roomType = type;
		button.infoButton = Go(shop, "info", typeof(BaseButton));
		GameRun.Frames(1);
		shop.GetComponent<GUIWidgetInput>().OnClick();
		UnityEngine.Object.Destroy(shop);
		GameRun.Frames(1);
		Assert.True(Singleton.CastleManager.IsNewRoomOnScene(), "the shop put no room on the scene");
		GameObject room = Singleton.CastleManager.myCastle.Rooms.Last();
		// The host's rooms cover 4 x 4 cells of 2 units.
		for (int y = 4; y <= 20; y += 4)
			for (int x = 4; x <= 36; x += 4)
				if (!Singleton.CastleManager.myCastle.Rooms.Any(r => r != room && Math.Abs(r.transform.position.x - x) < 8f && Math.Abs(r.transform.position.y - y) < 8f))
				{
					Drag(room, new Vector3(x, y, 0f));
					return room;
				}
		throw new InvalidOperationException("no free place left on the grid");
	}

	/// <summary>The cantor popup, loaded into the host's popup manager from its prefab.</summary>
	internal static CantorPopup Cantor()
	{
		if (Singleton.GuiManager.Popups.CantorPopup == null)
		{
			PopupPrefab<CantorPopup>(PopupManager.EPopupType.CANTOR_POPUP, (go, cantor) =>
			{
				cantor.myButtons = new[] { Button(go, "BuyResources") };
				Labels(cantor, "TitleLabel", "MessageLabel");
				cantor.CostIco = Go(go, "ico", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
				cantor.CostLabel = Label(Go(go, "cost", typeof(BaseControlContainer)), "price");
			});
			UiKit.Preload(PopupManager.EPopupType.CANTOR_POPUP);
		}
		return Singleton.GuiManager.Popups.CantorPopup;
	}

	/// <summary>The cantor's buy button, tapped once the popup is up.</summary>
	internal static void Pay(CantorPopup cantor)
	{
		Assert.True(GameRun.RunUntil(() => cantor.IsShow(), 60), "the cantor popup is not shown");
		cantor.myButtons[0].GetComponent<GUIWidgetInput>().OnClick();
	}

	[Fact]
	public void CastleOfTheProfileIsLaidOutOnTheGrid()
	{
		Castle castle = Home();
		PlayerJSONProfile.CastleData profile = Singleton.DataManager.ProfileManager.JSONData.castle;
		Assert.Equal(profile.roomsList.Count, castle.Rooms.Count);
		foreach (PlayerJSONProfile.CastleData.RoomData data in profile.roomsList)
		{
			GameObject room = Room(data.name);
			Vector2 position = profile.layout[0].rooms.First(p => p.roomID == data.layoutID).position;
			Assert.Equal(position, (Vector2)room.transform.localPosition);
			Assert.Equal(data.roomLevel, Viewer.GetRoomByName(data.name).Level);
		}
		Assert.Equal(profile.resourcesList.First(r => r.resourceType == "GOLD").quantity, Have(Res.GOLD));
	}

	[Fact]
	public void CastleTimesAreSavedAsTheyAreReadBackOnADeviceWithDotDates()
	{
		Home();
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		var dots = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		dots.DateTimeFormat.DateSeparator = ".";
		System.Globalization.CultureInfo.CurrentCulture = dots;
		try
		{
			Singleton.DataManager.ProfileManager.SyncPushProfileDataStart();
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
		// Read back as the castle's load reads them.
		PlayerJSONProfile.CastleData profile = Singleton.DataManager.ProfileManager.JSONData.castle;
		foreach (string time in profile.roomsList.Select(r => r.buildingStartTimestamp).Concat(new[] { profile.ammoProductionStartTimestamp }))
			DateTime.ParseExact(time, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void RoomsAreMovedBuiltFinishedUpgradedAndCancelled()
	{
		Home();
		CantorPopup cantor = Cantor();
		CastleManager castle = Singleton.CastleManager;
		int mark = GameRun.Mark();

		// A room dropped on a free place keeps it: posted, written and pushed to the profile.
		GameObject builder = Room("builder1");
		Drag(builder, new Vector3(30.6f, 20.3f, 0f));
		Assert.Equal(new Vector2(30f, 20f), (Vector2)builder.transform.localPosition);
		int layoutId = Viewer.GetRoomByName("builder1").RoomLayoutID;
		Assert.Equal(new Vector2(30f, 20f), Singleton.DataManager.ProfileManager.JSONData.castle.layout[0].rooms.First(p => p.roomID == layoutId).position);
		Assert.True(GameRun.Posted(mark, "SetRoomPosition"));

		// A new room costs its price and waits at level 0 for its builder.
		PriceBonusData price = new PriceBonusData(RoomType.TREASURY_VAULT, PriceBonusData.PBDType.PBD_ROOM);
		// Its price in hand, whatever earlier tests have spent.
		Singleton.ResourceManager.AddResourceToStorage(Res.MANA, price.Price);
		int mana = Have(Res.MANA);
		GameObject vaultRoom = Put(RoomType.TREASURY_VAULT);
		castle.ConfirmNewRoomPlacement();
		RoomData vault = Viewer.GetRoomByName(vaultRoom.GetComponent<BaseRoom>().GetRoomName());
		Assert.True(vault.Level == 0 && vault.IsUnderConstruction);
		Assert.Equal(mana - price.Price, Have(Res.MANA));
		Assert.True(GameRun.Posted(mark, "BuyRoom"));

		// With no builder free, the cantor finishes the newest construction for gems.
		int gems = Have(Res.RUBY);
		Assert.False(castle.IsAnyBuilderFree(true));
		Pay(cantor);
		Assert.True(vault.Level == 1 && !vault.IsUnderConstruction);
		Assert.True(gems > Have(Res.RUBY));
		Assert.True(GameRun.Posted(mark, "FinishBuildingImmediately") && GameRun.Posted(mark, "FinishBuilding"));

		// An upgrade, bought as the upgrade popup buys it, is cancelled with its price given back.
		GameObject throneRoom = Room("throneHall0");
		RoomData throne = Viewer.GetRoomByName("throneHall0");
		int level = throne.Level;
		PriceBonusData upgrade = new PriceBonusData(throne.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, level + 1);
		Singleton.ResourceManager.AddResourceToStorage(Res.GOLD, upgrade.Price);
		int gold = Have(Res.GOLD);
		Assert.True(castle.IsAnyBuilderFree(true) && castle.CanRoomBeUpdated(throne));
		Assert.True(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(upgrade));
		castle.UpgradeRoom(throneRoom);
		Assert.Equal(gold - upgrade.Price, Have(Res.GOLD));
		Assert.True(throne.IsUnderConstruction);
		Assert.True(GameRun.Posted(mark, "UpgradeRoom"));
		Singleton.ShoppingMall.IDecideToReturnThisPreciousPriceBonusData(upgrade, 1.0f);
		castle.CancelRoomConstruction(throne);
		Assert.True(throne.Level == level && !throne.IsUnderConstruction);
		Assert.Equal(gold, Have(Res.GOLD));
		Assert.True(GameRun.Posted(mark, "CancelBuildingRoom"));
	}

	[Fact]
	public void NoRoomIsPutOnAnotherNorBoughtWithoutItsPrice()
	{
		Home();
		CantorPopup cantor = Cantor();
		CastleManager castle = Singleton.CastleManager;
		int mark = GameRun.Mark();

		GameObject tax = Room("taxCollector2");
		Vector3 before = tax.transform.position;
		Drag(tax, Room("throneHall0").transform.position);
		Assert.Equal((Vector2)before, (Vector2)tax.transform.position);

		// Short of mana, the room is refused and the cantor offers the missing mana for gems.
		int mana = Have(Res.MANA), gems = Have(Res.RUBY);
		int price = new PriceBonusData(RoomType.TAX_COLLECTOR, PriceBonusData.PBDType.PBD_ROOM).Price;
		Singleton.ResourceManager.RemoveResourceQuantity(Res.MANA, mana - 50);
		Put(RoomType.TAX_COLLECTOR);
		castle.ConfirmNewRoomPlacement();
		Assert.True(castle.IsNewRoomOnScene());
		Assert.Equal(50, Have(Res.MANA));
		Assert.False(GameRun.Reached(mark, "/BuyRoom "));

		// Paid for, the exchange brings the mana at the economy's gem price and the room is bought.
		Pay(cantor);
		Assert.Equal(gems - Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(price - 50), Have(Res.RUBY));
		Assert.Equal(0, Have(Res.MANA));
		Assert.False(castle.IsNewRoomOnScene());
		Assert.True(GameRun.Posted(mark, "ExchangeResources") && GameRun.Posted(mark, "BuyRoom"));

		// Its construction cancelled, as the layout's cancel button does, the new room goes and its
		// price comes back.
		RoomData room = castle.GetSelectedRoomData();
		Singleton.ShoppingMall.IDecideToReturnThisPreciousPriceBonusData(new PriceBonusData(room.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, room.Level + 1), 1.0f);
		castle.CancelRoomConstruction(room);
		Assert.Null(Viewer.GetRoomByName(room.Name));
		Assert.Equal(price, Have(Res.MANA));
		Assert.True(GameRun.Posted(mark, "CancelBuildingRoom"));

		// Short again, the offer closed unpaid buys nothing, though the last offer was paid.
		Singleton.ResourceManager.RemoveResourceQuantity(Res.MANA, price - 50);
		gems = Have(Res.RUBY);
		Put(RoomType.TAX_COLLECTOR);
		castle.ConfirmNewRoomPlacement();
		Assert.True(GameRun.RunUntil(() => cantor.IsShow(), 60), "the cantor popup is not shown");
		int unpaid = GameRun.Mark();
		cantor.Hide(0f);
		Assert.False(GameRun.RunUntil(() => cantor.IsShow(), 30), "the cantor was offered again");
		Assert.Equal(new[] { 50, gems }, new[] { Have(Res.MANA), Have(Res.RUBY) });
		Assert.False(GameRun.Reached(unpaid, "/BuyRoom "));
		castle.AbortInsertingNewRoom();
		Singleton.ResourceManager.AddResourceToStorage(Res.MANA, mana - 50);
	}

	[Fact]
	public void FortificationIsFinishedFlippedAndDestroyed()
	{
		Home();
		CastleManager castle = Singleton.CastleManager;
		int mark = GameRun.Mark();
		Singleton.ResourceManager.AddResourceToStorage(Res.GOLD, new PriceBonusData(RoomType.FORTIFICATIONS_WALL_LEFT, PriceBonusData.PBDType.PBD_ROOM).Price);
		GameObject wall = Put(RoomType.FORTIFICATIONS_WALL_LEFT);
		castle.ConfirmNewRoomPlacement();
		int layoutId = castle.GetSelectedRoomData().RoomLayoutID;

		// The debug tool's finish-all ends every construction on the next castle update.
		castle.DebugFinishAllConstructions();
		Assert.True(GameRun.RunUntil(() => castle.GetSelectedRoomData().Level == 1, 30));
		Assert.True(GameRun.Posted(mark, "FinishBuilding"));

		wall.GetComponent<ReinforcementRoomEdit>().Flip();
		Assert.Equal(RoomType.FORTIFICATIONS_WALL_RIGHT, castle.GetSelectedRoomData().Type);
		Assert.Equal(layoutId, castle.GetSelectedRoomData().RoomLayoutID);
		Assert.True(GameRun.Posted(mark, "FlipFortification"));

		// Destroyed, a tenth of its price comes back.
		int gold = Have(Res.GOLD);
		string name = castle.GetSelectedRoomData().Name;
		castle.GetSelectedRoomInEdit().GetComponent<ReinforcementRoomEdit>().DestroyFortification();
		Assert.Null(Viewer.GetRoomByName(name));
		Assert.Equal(gold + new PriceBonusData(RoomType.FORTIFICATIONS_WALL_RIGHT, PriceBonusData.PBDType.PBD_ROOM).Price / 10, Have(Res.GOLD));
		Assert.True(GameRun.Posted(mark, "DestroyFortification"));
	}
}
