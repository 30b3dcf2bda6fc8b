/*
 * Runs the world map scene against the in-process server. Start opens a scene session and, once
 * per run, registers the prefabs the map loads and a MAP scene builder that sets up the top bar,
 * five slots and six clouds. Map opens that scene and waits for its refresh post. One test checks
 * that the refreshed slots mirror the profile's map data, that clouds are uncovered for gold only
 * within reach, and that the slot popup buys a new opponent for gems. The other beats a slot in
 * battle, collects its gem reward and follows the loot cart back in the castle scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneKit;
using static UiKit;
using Res = ResourceManager.ResourceType;

/// <summary>
/// The world map. The other scenes are those of BattleTests (Scenes).
/// </summary>
public class MapTests
{
	/// <summary>
	/// Registrations outlive a single test, so after the first Start this flag skips them.
	/// </summary>
	static bool s_Registered;

	/// <summary>
	/// The map scene: its map of slots and clouds, its top bar, the slot popup, and the prefabs
	/// the map loads.
	/// </summary>
	static IDisposable Start()
	{
		// The session is opened on every call, and disposing the returned object ends it.
		IDisposable game = Scenes.Start();
		if (s_Registered)
			return game;
		s_Registered = true;
		RegisterPrefab("Prefabs/GUI/Controls/MapBonusConrol", typeof(GUIWidgetInput), typeof(BaseButton));
		// Each prefab is built as a GameObject, its fields are wired, and it is then registered
		// under the resource path the game loads it from.
		TextParticle text = Prefab("TextParticle", typeof(TextParticle), typeof(UIScaler)).GetComponent<TextParticle>();
		text.textMesh = Label(text.gameObject, "text").gameObject;
		text.backgroundBaloon = Go(text.gameObject, "baloon", typeof(tk2dSlicedSprite), typeof(BaseControl)).GetComponent<tk2dSlicedSprite>();
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/TextParticle", text.gameObject);
		PriceControl price = Prefab("PriceControlMapCloud", typeof(PriceControl)).GetComponent<PriceControl>();
		price.priceLabel = Label(price.gameObject, "price").gameObject;
		price.priceIco = Go(price.gameObject, "ico");
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/PriceControlMapCloud", price.gameObject);
		PopupPrefab<MapSlotContextPopup>(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, (go, popup) =>
		{
			// The buttons keep this order, and the tests find them by name.
			popup.myButtons = new[] { "buttonAttack", "buttonScout", "buttonFindNew", "buttonProfile" }.Select(b => Button(go, b)).ToArray();
			popup.conqueredCastleContainer = Go(go, "conquered", typeof(BaseControl));
			popup.enemyCastleContainer = Go(go, "enemy", typeof(BaseControl));
			Labels(popup, "tributeGoldText", "tributeManaText", "enemyGoldText", "enemyManaText", "userNameLabel", "playerTitleLabel");
			popup.enemyPagonControl = Pagon(go);
			popup.PriceContainer = Go(go, "price", typeof(BaseControlContainer));
			Label(popup.PriceContainer, "premiumButtonTextLabel");
		});
		// The builder runs every time MAP loads, so each visit gets fresh slots and clouds.
		EngineLoop.RegisterScene("MAP", () =>
		{
			Scenes.Cameras();
			Go(null, "particleContainer", typeof(ParticleContainer));

			MapSceneLayout layout = Go(null, "MapSceneLayout", typeof(MapSceneLayout)).GetComponent<MapSceneLayout>();
			layout.ProfileButton = Button(layout.gameObject, "buttonProfile");
			Label(layout.ProfileButton, "profileNameLabel");
			Label(layout.ProfileButton, "playerTitleLabel");
			layout.TrophiesButton = Button(layout.gameObject, "buttonTrophies");
			Label(layout.TrophiesButton, "buttonTrophiesAmountLabel");
			layout.PlayerPagon = Pagon(layout.gameObject);
			layout.GoldButton = Resource(layout.gameObject, "buttonGold").gameObject;
			layout.ManaButton = Resource(layout.gameObject, "buttonMana").gameObject;
			layout.RubyButton = Resource(layout.gameObject, "buttonGems").gameObject;
			layout.NotificationButton = Button(layout.gameObject, "buttonNotification");
			layout.MyCastleButton = Button(layout.gameObject, "buttonMyCastle");

			GameObject map = Go(null, "map", typeof(MapManager));
			// Five slots get ids 0 to 4, the same ids as the map data's locationId used to index
			// mapSlots.
			for (int i = 0; i < 5; i++)
			{
				MapSlot slot = Go(map, "slot" + i, typeof(GUIWidgetInput), typeof(MapSlot)).GetComponent<MapSlot>();
				slot.iSlotID = i;
				slot.slotIco = Go(slot.gameObject, "ico", typeof(tk2dSprite), typeof(BaseControl), typeof(DropBehaviour));
				slot.slotNameControl = Go(slot.gameObject, "name", typeof(BaseControl));
				slot.slotLabel = Label(slot.gameObject, "label").gameObject;
				slot.slotLabelBackground = Go(slot.gameObject, "labelBackground", typeof(tk2dSlicedSprite));
				slot.slotPagon = Pagon(slot.gameObject);
			}
			CloudContainer clouds = Go(map, "clouds", typeof(CloudContainer)).GetComponent<CloudContainer>();
			// Six clouds get ids 0 to 5, which covers the clicks on clouds 1 and 5.
			clouds.clouds = new MapCloud[6];
			for (int i = 0; i < clouds.clouds.Length; i++)
			{
				clouds.clouds[i] = Go(clouds.gameObject, "cloud" + i, typeof(GUIWidgetInput), typeof(MapCloud)).GetComponent<MapCloud>();
				clouds.clouds[i].iCloudID = i;
				clouds.clouds[i].cloudLabel = Label(clouds.clouds[i].gameObject, "label").gameObject;
				Go(clouds.clouds[i].gameObject, "cloudSprite", typeof(MeshRenderer), typeof(BaseGraphicControl));
			}
		});
		return game;
	}

	/// <summary>
	/// Reads the profile's current map, so calls made after a refresh see the new data. First
	/// throws if no slot has that id.
	/// </summary>
	static PlayerJSONProfile.MapSlot Slot(int locationId) { return Singleton.DataManager.ProfileManager.JSONData.map.First(s => s.locationId == locationId); }

	/// <summary>
	/// The map scene, as the castle's map button opens it (or the given button), once its refresh
	/// has reached the server.
	/// </summary>
	static MapManager Map(GameObject button = null)
	{
		// The mark is taken before the scene change, so only a refresh made by this visit counts.
		int mark = GameRun.Mark();
		if (button == null)
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAP);
		else
			button.GetComponent<GUIWidgetInput>().OnClick();
		Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAP), "no map scene");
		Assert.True(GameRun.Posted(mark, "refreshMap"));
		// A few frames pass so the scene can apply the refreshed data before the slots are read.
		GameRun.Frames(5);
		return UnityEngine.Object.FindObjectOfType<MapManager>();
	}

	/// <summary>
	/// The map refreshed from the server fills its slots; a cloud in the radar's range is
	/// uncovered for its gold, one beyond it is not; a slot's popup finds a new opponent for gems.
	/// </summary>
	[Fact]
	public void TheMapIsRefreshedACloudUncoveredAndANewOpponentFound()
	{
		using (Start())
		{
			int mark = GameRun.Mark();
			MapManager map = Map();
			foreach (PlayerJSONProfile.MapSlot data in Singleton.DataManager.ProfileManager.JSONData.map)
			{
				// A slot is active only when its map entry is occupied, and its label shows that
				// entry's user name.
				Assert.Equal(data.occupied, map.mapSlots[data.locationId].IsActive());
				Assert.Equal(data.user.username, map.mapSlots[data.locationId].slotLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
			}
			Assert.False(map.mapSlots[4].IsActive());

			// Cloud 1's price is read before the click so the gold drop can be checked exactly.
			int gold = CastleTests.Have(Res.GOLD), price = Singleton.DataViewer.EconomyData.GetCloudPrice(1);
			map.clouds[1].GetComponent<GUIWidgetInput>().OnClick();
			// Cloud 5 is beyond reach, so its click costs nothing and leaves it covered.
			map.clouds[5].GetComponent<GUIWidgetInput>().OnClick();
			Assert.Equal(gold - price, CastleTests.Have(Res.GOLD));
			Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(1));
			Assert.False(Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(5));
			Assert.True(GameRun.Posted(mark, "uncoverCloud"));
			// The last uncoverCloud request logged after the mark carries cloud id 1 in its body.
			Assert.Contains("\"id\":1,", GameRun.Requests(mark).Last(r => r.Contains("/uncoverCloud ")));

			PlayerJSONProfile.MapSlot slot = Scenes.Opponent(false);
			string old = slot.user._id;
			int gems = CastleTests.Have(Res.RUBY);
			// The popup is given the slot's own game object and data, and its labels are filled
			// from them.
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, new MapSlotContextPopup.MapSlotParams(map.mapSlots[slot.locationId].gameObject, slot), true);
			Assert.True(GameRun.RunUntil(() => Singleton.GuiManager.Popups.MapSlotContextPopup != null && Singleton.GuiManager.Popups.MapSlotContextPopup.IsShow()), "the slot's popup was not shown");
			MapSlotContextPopup popup = Singleton.GuiManager.Popups.MapSlotContextPopup;
			Assert.Equal(slot.user.username, popup.userNameLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
			popup.myButtons.First(b => b.name == "buttonFindNew").GetComponent<GUIWidgetInput>().OnClick();
			Assert.Equal(gems - Singleton.DataViewer.EconomyData.GetSearchNewPlayerPrice(), CastleTests.Have(Res.RUBY));
			// The new opponent comes from the server, so the wait here gets a longer limit.
			Assert.True(GameRun.RunUntil(() => Slot(slot.locationId).user._id != old, 300), "no new opponent");
			Assert.True(GameRun.Reached(mark, "/findNewPlayer "));
			// The slot label is refreshed with the new opponent's name.
			Assert.Equal(Slot(slot.locationId).user.username, map.mapSlots[slot.locationId].slotLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
		}
	}

	/// <summary>
	/// A slot beaten in battle shows its gems, which a press collects; back at the castle the loot
	/// cart comes for the beaten castle and is collected into storage, what does not fit staying in it.
	/// </summary>
	[Fact]
	public void ABeatenSlotGivesItsGemsAndTheLootCartComesForIt()
	{
		using (Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent(true);
			Scenes.Attack(target.user._id);
			// Every room is hit for 10000, and the assertion below expects the slot to come back
			// defeated.
			Singleton.BattleManager.BeginBattle();
			foreach (GameObject room in Singleton.CastleManager.myCastle.Rooms.ToList())
				Scenes.Hit(room, 10000f);
			// The summary's first button is the one Map clicks to reach the map.
			GameObject ok = Scenes.End().myButtons[0];

			int mark = GameRun.Mark();
			MapManager map = Map(ok);
			PlayerJSONProfile.MapSlot beaten = Slot(target.locationId);
			Assert.True(beaten.defeated);
			int rubies = beaten.rubies, gems = CastleTests.Have(Res.RUBY);
			Assert.True(rubies > 0);
			// The reward button is built from the MapBonusConrol prefab under the beaten slot and
			// is found by that name prefix.
			GameObject bonus = map.mapSlots[target.locationId].GetComponentsInChildren<BaseButton>().First(b => b.name.StartsWith("MapBonusConrol")).gameObject;
			// A RELEASE press is sent straight to the widget, and it collects the slot's rubies.
			bonus.GetComponent<GUIWidgetInput>().onPress(new GUIWidgetInput.PressDesc { go = bonus, pressState = GUIWidgetInput.PressDesc.PressState.RELEASE });
			Assert.Equal(gems + rubies, CastleTests.Have(Res.RUBY));
			Assert.Equal(0, Slot(target.locationId).rubies);
			Assert.True(GameRun.Posted(mark, "postCollectReward"));

			// The first castle beaten starts the cart's wait; its hours are taken as passed.
			Singleton.DataManager.ProfileManager.Writer.SetLastLootCartSeenTimestamp(Singleton.TimeMachine.GetRealUtcTime().AddHours(-Singleton.DataManager.BalconomyManager.Viewer.GetTimeToShowLootCart() - 1));
			// When MAIN loads, the hook builds the loot cart objects into it. It is removed
			// straight after, so later scene loads are left alone.
			Action<Scene, LoadSceneMode> addCart = (scene, loadMode) => { if (scene.name == "MAIN") LootCart(); };
			SceneManager.sceneLoaded += addCart;
			try
			{
				Assert.True(Scenes.Leave(), "not back in MAIN");
			}
			finally
			{
				SceneManager.sceneLoaded -= addCart;
			}
			// The cart was built by the hook during Leave, so it can be found once the scene is
			// back.
			GameObject cart = GameObject.Find("lootCart");
			try
			{
				// The client posts ShowLootCart with showed true once the cart has come.
				Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/ShowLootCart {\"showed\":true"), 300), "the loot cart did not come");
				Assert.True(GameRun.RunUntil(() => GameObject.Find("resourceNotification") != null, 300), "no loot cart notification");
				// Collecting fills storage up to its free space, so gold rises by exactly that and
				// the rest stays in the cart.
				int gold = CastleTests.Have(Res.GOLD), free = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(Res.GOLD);
				cart.GetComponent<LootCartBehavior>().CollectResourcesFromLootCart();
				Assert.Equal(gold + free, CastleTests.Have(Res.GOLD));
				Assert.True(Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.GOLD) > 0);
				Assert.True(GameRun.Posted(mark, "postLootCartCollect"));
			}
			finally
			{
				// The castle scene's cart and HUD objects are removed even when an assertion
				// fails.
				foreach (string name in new[] { "lootCart", "MainSceneLayout" })
				UnityEngine.Object.Destroy(GameObject.Find(name));
			}
		}
	}

	/// <summary>
	/// The loot cart of the castle scene and the castle's HUD it puts its button under (the HUD's
	/// own widgets are not built, so it stays disabled).
	/// </summary>
	static void LootCart()
	{
		// The HUD exists only as the parent for the cart's button, and it stays disabled.
		Go(null, "MainSceneLayout", typeof(MainSceneLayout)).GetComponent<MainSceneLayout>().enabled = false;
		LootCartBehavior cart = Go(null, "lootCart", typeof(LootCartBehavior)).GetComponent<LootCartBehavior>();
		// A linear curve and a half-second trip keep the cart's arrival within the waits above.
		cart.locationLootCart = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		cart.fTravelTimeMax = 0.5f;
		cart.resources = Go(cart.gameObject, "resources", typeof(MeshRenderer), typeof(BaseGraphicControl));
		cart.notificationAnchor = Go(cart.gameObject, "anchor");
		// The notification is a prefab whose selected and unselected states and resource labels
		// are wired here before the cart takes it.
		LootCartNotificationControl notification = Prefab("LootCartNotification", typeof(GUIWidgetInput), typeof(LootCartNotificationControl)).GetComponent<LootCartNotificationControl>();
		notification.selected = Go(notification.gameObject, "selected", typeof(BaseControlContainer));
		notification.noselected = Go(notification.gameObject, "noselected", typeof(BaseControlContainer));
		notification.goldLabel = Label(notification.gameObject, "gold").gameObject;
		notification.manaLabel = Label(notification.gameObject, "mana").gameObject;
		cart.notificationPrefab = notification.gameObject;
	}
}
