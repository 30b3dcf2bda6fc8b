/*
 * Each test starts from CastleTests.Home and ages the castle's timestamps through the data writer
 * instead of waiting; Now(s) adds s seconds to real UTC time, so Now(-3600) puts a last collect an
 * hour back. Gem payments open the cantor popup through ShowCantor and are confirmed with
 * CastleTests.Pay, while other purchases go straight through the shopping mall. A GameRun mark is
 * taken before the actions, and GameRun.Posted then checks that each named server call was sent
 * after it.
 */
using System;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;
using RoomData = DataManager.CastleDataManager.CastleData.RoomData;
using ProductionRoomData = DataManager.CastleDataManager.CastleData.ProductionRoomData;
using Res = ResourceManager.ResourceType;

/// <summary>
/// Production and collection, the gem exchange, ammunition research and production,
/// and the catapult's upgrade, in the castle of CastleTests.Main.
/// </summary>
public class EconomyTests
{
	static DataManager.CastleDataManager.CastleDataWriter Writer
	{
		get { return Singleton.DataManager.CastleManager.Writer; }
	}

	/// <summary>
	/// Negative seconds give the past, so Now(-2) stamps an event two seconds ago.
	/// </summary>
	static DateTime Now(double seconds)
	{
		return Singleton.TimeMachine.GetRealUtcTime().AddSeconds(seconds);
	}

	static void ShowCantor(CantorPopup.CantorPopupMode mode, PriceBonusData price)
	{
		Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.CANTOR_POPUP, new CantorPopup.CantorPopupParams(mode, price));
	}

	[Fact]
	public void GoldGrowsUpToTheRoomsCapacityAndIsCollectedIntoStorage()
	{
		CastleTests.Home();
		CantorPopup cantor = CastleTests.Cantor();
		GameObject room = CastleTests.Room("taxCollector2");
		ProductionRoomData tax = (ProductionRoomData)CastleTests.Viewer.GetRoomByName("taxCollector2");
		float rate = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(tax.BalconomyId, tax.Level).productionRate;
		int capacity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(tax.BalconomyId, tax.Level, "GOLD");
		int mark = GameRun.Mark();

		// A boost that ended two hours ago keeps the room at its plain rate for the next checks.
		Writer.SetBoostFinishTime(tax, Now(-7200));
		Writer.SetProductionRoomResourceQuantity(tax, 0);
		Writer.SetProductionRoomLastCollectTime(tax, Now(-2));
		// From empty, two seconds of production give at least 2 * rate, and the bound of 3 * rate
		// allows for time passing during the test; with a rate of 1.5 the room holds 3 to 4.5.
		Assert.InRange(Singleton.CastleManager.GetProductionRoomResourceQuantity(tax), 2 * rate, 3 * rate);
		Writer.SetProductionRoomLastCollectTime(tax, Now(-3600));
		// An hour is expected to fill the room, so the quantity stops at capacity.
		Assert.Equal(capacity, Singleton.CastleManager.GetProductionRoomResourceQuantity(tax));

		// Collected, the gold goes to storage as far as it fits; the rest stays in the room.
		int gold = CastleTests.Have(Res.GOLD);
		int free = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(Res.GOLD);
		// Storage is left 100 short of full, so the collect moves only 100; with a capacity of
		// 500, 400 stays in the room.
		Singleton.ResourceManager.AddResourceToStorage(Res.GOLD, free - 100);
		room.GetComponent<BaseResourceProductionRoomEdit>().CollectButtonHandler();
		Assert.Equal(0, Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(Res.GOLD));
		Assert.Equal(capacity - 100, tax.ResourceToCollect.Quantity);
		// Gold goes back to its starting amount so the next collect has room; the upper bound
		// below allows for gold produced between the two collects, up to capacity.
		Singleton.ResourceManager.RemoveResourceQuantity(Res.GOLD, CastleTests.Have(Res.GOLD) - gold);
		room.GetComponent<BaseResourceProductionRoomEdit>().CollectButtonHandler();
		Assert.InRange(CastleTests.Have(Res.GOLD), gold + capacity - 100, gold + capacity);
		Assert.Equal(0, tax.ResourceToCollect.Quantity);
		Assert.True(GameRun.Posted(mark, "CollectResourceFromCollectors"));

		// With more in storage than it holds, a collect takes nothing from storage or the room.
		int before = CastleTests.Have(Res.GOLD);
		// The writer puts gold 500 past storage capacity, and a collect must then leave both
		// storage and the room untouched.
		Writer.AddResourceQuantity("GOLD", Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(Res.GOLD) + 500);
		int over = CastleTests.Have(Res.GOLD);
		Writer.SetProductionRoomLastCollectTime(tax, Now(-3600));
		room.GetComponent<BaseResourceProductionRoomEdit>().CollectButtonHandler();
		Assert.Equal(over, CastleTests.Have(Res.GOLD));
		Assert.Equal(capacity, Singleton.CastleManager.GetProductionRoomResourceQuantity(tax));
		Singleton.ResourceManager.RemoveResourceQuantity(Res.GOLD, over - before);

		// Boosted for gems, as the premium button offers it, the room produces twice as fast.
		Singleton.CastleManager.RoomSelectHandler(null);
		Singleton.CastleManager.RoomSelectHandler(room);
		int gems = CastleTests.Have(Res.RUBY);
		PriceBonusData boost = new PriceBonusData(tax.Type, PriceBonusData.PBDType.PBD_BOOST, tax.Level);
		ShowCantor(CantorPopup.CantorPopupMode.BOOST, boost);
		CastleTests.Pay(cantor);
		Assert.Equal(gems - boost.Price, CastleTests.Have(Res.RUBY));
		Assert.True(Singleton.CastleManager.IsProductionRoomAlreadyBoosted(tax));
		Writer.SetProductionRoomLastCollectTime(tax, Now(-2));
		// Doubled, two seconds count as four: at least 4 * rate, with one rate of margin.
		Assert.InRange(Singleton.CastleManager.GetProductionRoomResourceQuantity(tax), 4 * rate, 5 * rate);
		Assert.True(GameRun.Posted(mark, "BoostProduction"));
	}

	[Fact]
	public void ExchangeButtonBuysAShareOfTheStorageForItsGemPrice()
	{
		CastleTests.Home();
		// The exchange button is assembled by hand, with mana, a 10% fill rate, a price label
		// inside a BaseControlContainer child and an amount label, and it is activated only once
		// all are set.
		ShopExchangeButton button = Asleep("exchange", typeof(GUIWidgetInput), typeof(ShopExchangeButton)).GetComponent<ShopExchangeButton>();
		button.resourceType = PriceBonusData.ResourceType.MANA;
		button.FillRate = 0.1f;
		button.priceLabel = Label(Go(button.gameObject, "price", typeof(BaseControlContainer)), "label").gameObject;
		button.resourceAmountLabel = Label(button.gameObject, "amount");
		button.gameObject.SetActive(true);
		GameRun.Frames(1);

		int mana = CastleTests.Have(Res.MANA), gems = CastleTests.Have(Res.RUBY);
		// Mana is emptied so the amount bought can be read straight from the storage total.
		Singleton.ResourceManager.RemoveResourceQuantity(Res.MANA, mana);
		// Ten per cent of mana capacity, truncated: a capacity of 12345 buys 1234.
		int amount = (int)(Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(Res.MANA) * 0.1f);
		int mark = GameRun.Mark();
		button.Show(0f);
		button.GetComponent<GUIWidgetInput>().OnClick();
		Assert.Equal(amount, CastleTests.Have(Res.MANA));
		Assert.Equal(gems - Singleton.DataViewer.EconomyData.GetExchangeRescourcesGemsCost(amount), CastleTests.Have(Res.RUBY));
		Assert.True(GameRun.Posted(mark, "ExchangeResources"));
		// amount is already stored, so adding mana - amount returns mana to its starting level.
		Singleton.ResourceManager.AddResourceToStorage(Res.MANA, mana - amount);
		UnityEngine.Object.Destroy(button.gameObject);
	}

	[Fact]
	public void AmmunitionIsResearchedProducedFinishedCancelledAndRemoved()
	{
		CastleTests.Home();
		CantorPopup cantor = CastleTests.Cantor();
		ProjectileManager projectiles = Singleton.ProjectileManager;
		string owner = Singleton.DataManager.Credentials.Id;
		int mark = GameRun.Mark();
		Singleton.ResourceManager.AddResourceToStorage(Res.MANA, 1000);

		// Research, bought as the upgrade popup buys it, then finished at once for gems.
		int level = CastleTests.Viewer.GetProjectileLevel("big"), mana = CastleTests.Have(Res.MANA);
		PriceBonusData research = new PriceBonusData(new ProjectileManager.BaseProjectileData("big", 1, level + 1, owner), PriceBonusData.PBDType.PBD_RESEARCH);
		// Together the purchase and ResearchProjectileLevel charge the research price and start a
		// timed research of the next level.
		Assert.True(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(research));
		projectiles.ResearchProjectileLevel("big");
		Assert.Equal(mana - research.Price, CastleTests.Have(Res.MANA));
		Assert.True(projectiles.IsSomethingResearchingNow() && projectiles.GetResearchRemainingTime().TotalSeconds > 0);
		int gems = CastleTests.Have(Res.RUBY);
		// The gem cost for finishing at once is worked out from the seconds still remaining, and
		// that is the price the popup is given.
		int cost = Singleton.DataViewer.EconomyData.GetImmediateFinishGemsConst((float)projectiles.GetResearchRemainingTime().TotalSeconds);
		ShowCantor(CantorPopup.CantorPopupMode.IMMEDIATLY_FINISH_UPGRADE, new PriceBonusData(cost, "big", PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_RESEARCH));
		CastleTests.Pay(cantor);
		Assert.Equal(level + 1, CastleTests.Viewer.GetProjectileLevel("big"));
		Assert.False(projectiles.IsSomethingResearchingNow());
		Assert.Equal(gems - cost, CastleTests.Have(Res.RUBY));
		Assert.True(GameRun.Posted(mark, "ResearchProjectile") && GameRun.Posted(mark, "FinishResearchProjectileImmediately") && GameRun.Posted(mark, "FinishResearchProjectile"));

		// Two produced for their price; one is cancelled with its price back, the other takes its
		// production time.
		ProjectileManager.BaseProjectileData one = new ProjectileManager.BaseProjectileData("big", 1, level + 1, owner);
		int price = new PriceBonusData(one, PriceBonusData.PBDType.PBD_PROJECTILE).Price;
		int stored = projectiles.GetAmmoAmount("big");
		mana = CastleTests.Have(Res.MANA);
		projectiles.ProduceProjectile(one);
		projectiles.ProduceProjectile(new ProjectileManager.BaseProjectileData(one));
		Assert.Equal(mana - 2 * price, CastleTests.Have(Res.MANA));
		// Cancelling the first queue entry refunds one price, so mana ends at mana - price.
		projectiles.CancelProducingProjectile(projectiles.GetProductionQueue()[0], 0);
		Assert.Equal(mana - price, CastleTests.Have(Res.MANA));
		GameRun.Frames(2);
		// No time has passed, so nothing has finished and the store still holds stored.
		Assert.Equal(stored, projectiles.GetAmmoAmount("big"));
		// Moving the start timestamp back by one production time makes the remaining projectile
		// due, and it is stored within two frames.
		Writer.SetAmmoProductionStartTimestamp(Now(-one.GetProductionTime()));
		GameRun.Frames(2);
		Assert.Equal(stored + 1, projectiles.GetAmmoAmount("big"));
		Assert.True(GameRun.Posted(mark, "ProduceAmmo") && GameRun.Posted(mark, "CancelAmmoProduction") && GameRun.Posted(mark, "FinishProjectile"));

		// One more, finished at once for gems; then one stored projectile is removed.
		projectiles.ProduceProjectile(new ProjectileManager.BaseProjectileData(one));
		ShowCantor(CantorPopup.CantorPopupMode.IMMEDIATLY_FINISH_PRODUCTION, new PriceBonusData(1, "big", PriceBonusData.PBDType.PBD_IMMEDIATE_FINISH_PRODUCTION));
		CastleTests.Pay(cantor);
		Assert.Equal(stored + 2, projectiles.GetAmmoAmount("big"));
		Assert.False(projectiles.IsSomethingProducingNow());
		projectiles.RemoveProjectileFromStorage("big");
		Assert.Equal(stored + 1, projectiles.GetAmmoAmount("big"));
		Assert.True(GameRun.Posted(mark, "FinishAmmoProduction") && GameRun.Posted(mark, "RemoveProjectile"));
	}

	[Fact]
	public void CatapultIsUpgradedWithItsWorkshop()
	{
		CastleTests.Home();
		CastleManager castle = Singleton.CastleManager;
		Singleton.ResourceManager.AddResourceToStorage(Res.GOLD, 2000);
		int mark = GameRun.Mark();

		// The throne allows a workshop of level 2 from its own level 2.
		GameObject throne = CastleTests.Room("throneHall0");
		// This runs only when the throne is below level 2, so the test works whether or not the
		// throne was upgraded before.
		if (Singleton.DataManager.CastleManager.Viewer.GetThroneRoomLevel() < 2)
			Upgrade(throne);
		GameObject workshop = CastleTests.Put(RoomType.CATAPULT_WORKSHOP);
		// Placement is confirmed and every construction is finished at once, and the workshop
		// should then report level 1 within 30 frames.
		castle.ConfirmNewRoomPlacement();
		castle.DebugFinishAllConstructions();
		Assert.True(GameRun.RunUntil(() => CastleTests.Viewer.GetCatapultWorkshopRoomLevel() == 1, 30));

		// The upgrade costs the workshop's next level and gives the catapult that level's stats.
		int gold = CastleTests.Have(Res.GOLD);
		Upgrade(workshop);
		Assert.Equal(gold - Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData("catapultWorkshop", 2).costValue, CastleTests.Have(Res.GOLD));
		Assert.Equal(2, CastleTests.Viewer.GetCatapultWorkshopRoomLevel());
		// A bare catapult with its helper is given to the catapult manager, and ResetCatapult is
		// expected to set its hit points to the HEALTH stat for level 2.
		GameObject catapult = new GameObject("catapult");
		catapult.AddComponent<BaseCatapultHelper>();
		Singleton.CatapultManager.Catapult = catapult;
		Singleton.CatapultManager.ResetCatapult();
		Assert.Equal(Singleton.DataManager.BalconomyManager.Viewer.GetCatapultStatAtLevel(2, "HEALTH"), Singleton.CatapultManager.GetHpLeft());
		Assert.True(GameRun.Posted(mark, "UpgradeRoom"));
		UnityEngine.Object.Destroy(catapult);
	}

	/// <summary>As the upgrade popup's buy button, then the construction time passed.</summary>
	static void Upgrade(GameObject room)
	{
		RoomData data = CastleTests.Viewer.GetRoomByName(room.GetComponent<BaseRoom>().GetRoomName());
		// Stops early if no builder is free or the room can't be upgraded, before any gold is
		// spent.
		Assert.True(Singleton.CastleManager.IsAnyBuilderFree(false) && Singleton.CastleManager.CanRoomBeUpdated(data));
		Assert.True(Singleton.ShoppingMall.IDecideToBuyThisPreciousPriceBonusData(new PriceBonusData(data.Type, PriceBonusData.PBDType.PBD_ROOM_UPGRADE, data.Level + 1)));
		// Between them, the purchase and UpgradeRoom charge the next level's cost; the writer then
		// finishes the construction at once.
		Singleton.CastleManager.UpgradeRoom(room);
		Singleton.DataManager.CastleManager.Writer.ImmediatlyFinishBuildingRoom(data.Name);
		Assert.True(GameRun.RunUntil(() => !data.IsUnderConstruction, 30));
	}
}
