using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 9: the world map. The other scenes and the helpers are those of BattleTests (Scenes).
/// </summary>
public class MapTests
{
	static bool s_Registered;

	/// <summary>
	/// The map scene: its map of slots and clouds, its top bar, the slot popup, and the prefabs
	/// the map loads.
	/// </summary>
	static IDisposable Start()
	{
		IDisposable game = Scenes.Start();
		if (s_Registered)
			return game;
		s_Registered = true;
		GameObject bonus = Scenes.Prefab("MapBonusConrol", typeof(GUIWidgetInput), typeof(BaseButton));
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/MapBonusConrol", bonus);
		TextParticle text = Scenes.Prefab("TextParticle", typeof(TextParticle), typeof(UIScaler)).GetComponent<TextParticle>();
		text.textMesh = Scenes.Label(text.gameObject, "text").gameObject;
		text.backgroundBaloon = Scenes.Go(text.gameObject, "baloon", typeof(tk2dSlicedSprite), typeof(BaseControl)).GetComponent<tk2dSlicedSprite>();
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/TextParticle", text.gameObject);
		PriceControl price = Scenes.Prefab("PriceControlMapCloud", typeof(PriceControl)).GetComponent<PriceControl>();
		price.priceLabel = Scenes.Label(price.gameObject, "price").gameObject;
		price.priceIco = Scenes.Go(price.gameObject, "ico");
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/PriceControlMapCloud", price.gameObject);
		EngineLoop.RegisterScene("MAP", () =>
		{
			Scenes.Cameras();
			Scenes.Go(null, "particleContainer", typeof(ParticleContainer));
			MapSlotContextPopup popup = Scenes.Popup<MapSlotContextPopup>(Scenes.Popups(), PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP);
			popup.myButtons = new[] { "buttonAttack", "buttonScout", "buttonFindNew", "buttonProfile" }.Select(b => Scenes.Button(popup.gameObject, b)).ToArray();
			popup.conqueredCastleContainer = Scenes.Go(popup.gameObject, "conquered", typeof(BaseControl));
			popup.enemyCastleContainer = Scenes.Go(popup.gameObject, "enemy", typeof(BaseControl));
			Scenes.Labels(popup, "tributeGoldText", "tributeManaText", "enemyGoldText", "enemyManaText", "userNameLabel", "playerTitleLabel");
			popup.enemyPagonControl = Scenes.Pagon(popup.gameObject);
			popup.PriceContainer = Scenes.Go(popup.gameObject, "price", typeof(BaseControlContainer));
			Scenes.Label(popup.PriceContainer, "premiumButtonTextLabel");

			MapSceneLayout layout = Scenes.Go(null, "MapSceneLayout", typeof(MapSceneLayout)).GetComponent<MapSceneLayout>();
			layout.ProfileButton = Scenes.Button(layout.gameObject, "buttonProfile");
			Scenes.Label(layout.ProfileButton, "profileNameLabel");
			Scenes.Label(layout.ProfileButton, "playerTitleLabel");
			layout.TrophiesButton = Scenes.Button(layout.gameObject, "buttonTrophies");
			Scenes.Label(layout.TrophiesButton, "buttonTrophiesAmountLabel");
			layout.PlayerPagon = Scenes.Pagon(layout.gameObject);
			layout.GoldButton = Scenes.Resource(layout.gameObject, "buttonGold").gameObject;
			layout.ManaButton = Scenes.Resource(layout.gameObject, "buttonMana").gameObject;
			layout.RubyButton = Scenes.Resource(layout.gameObject, "buttonGems").gameObject;
			layout.NotificationButton = Scenes.Button(layout.gameObject, "buttonNotification");
			layout.MyCastleButton = Scenes.Button(layout.gameObject, "buttonMyCastle");

			GameObject map = Scenes.Go(null, "map", typeof(MapManager));
			for (int i = 0; i < 5; i++)
			{
				MapSlot slot = Scenes.Go(map, "slot" + i, typeof(GUIWidgetInput), typeof(MapSlot)).GetComponent<MapSlot>();
				slot.iSlotID = i;
				slot.slotIco = Scenes.Go(slot.gameObject, "ico", typeof(tk2dSprite), typeof(BaseControl), typeof(DropBehaviour));
				slot.slotNameControl = Scenes.Go(slot.gameObject, "name", typeof(BaseControl));
				slot.slotLabel = Scenes.Label(slot.gameObject, "label").gameObject;
				slot.slotLabelBackground = Scenes.Go(slot.gameObject, "labelBackground", typeof(tk2dSlicedSprite));
				slot.slotPagon = Scenes.Pagon(slot.gameObject);
			}
			CloudContainer clouds = Scenes.Go(map, "clouds", typeof(CloudContainer)).GetComponent<CloudContainer>();
			clouds.clouds = new MapCloud[6];
			for (int i = 0; i < clouds.clouds.Length; i++)
			{
				clouds.clouds[i] = Scenes.Go(clouds.gameObject, "cloud" + i, typeof(GUIWidgetInput), typeof(MapCloud)).GetComponent<MapCloud>();
				clouds.clouds[i].iCloudID = i;
				clouds.clouds[i].cloudLabel = Scenes.Label(clouds.clouds[i].gameObject, "label").gameObject;
				Scenes.Go(clouds.clouds[i].gameObject, "cloudSprite", typeof(MeshRenderer), typeof(BaseGraphicControl));
			}
		});
		return game;
	}

	static int Have(ResourceManager.ResourceType type) { return Singleton.ResourceManager.GetQuantityOfResourceOfType(type); }

	static PlayerJSONProfile.MapSlot Slot(int locationId) { return Singleton.DataManager.ProfileManager.JSONData.map.First(s => s.locationId == locationId); }

	/// <summary>
	/// The map scene, as the castle's map button opens it (or the given button), once its refresh
	/// has reached the server.
	/// </summary>
	static MapManager Map(GameObject button = null)
	{
		int mark = GameRun.Mark();
		if (button == null)
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAP);
		else
			button.GetComponent<GUIWidgetInput>().OnClick();
		Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAP), "no map scene");
		Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/refreshMap "), 300));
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
				Assert.Equal(data.occupied, map.mapSlots[data.locationId].IsActive());
				Assert.Equal(data.user.username, map.mapSlots[data.locationId].slotLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
			}
			Assert.False(map.mapSlots[4].IsActive());

			int gold = Have(ResourceManager.ResourceType.GOLD), price = Singleton.DataViewer.EconomyData.GetCloudPrice(1);
			map.clouds[1].GetComponent<GUIWidgetInput>().OnClick();
			map.clouds[5].GetComponent<GUIWidgetInput>().OnClick();
			Assert.Equal(gold - price, Have(ResourceManager.ResourceType.GOLD));
			Assert.True(Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(1));
			Assert.False(Singleton.DataManager.ProfileManager.Viewer.IsCloudUncovered(5));
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/uncoverCloud "), 300));
			Assert.Contains("\"id\":1,", Scenes.Body(mark, "/uncoverCloud "));

			PlayerJSONProfile.MapSlot slot = Scenes.Opponent(false);
			string old = slot.user._id;
			int gems = Have(ResourceManager.ResourceType.RUBY);
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, new MapSlotContextPopup.MapSlotParams(map.mapSlots[slot.locationId].gameObject, slot), true);
			MapSlotContextPopup popup = Singleton.GuiManager.Popups.MapSlotContextPopup;
			Assert.Equal(slot.user.username, popup.userNameLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
			popup.myButtons.First(b => b.name == "buttonFindNew").GetComponent<GUIWidgetInput>().OnClick();
			Assert.Equal(gems - Singleton.DataViewer.EconomyData.GetSearchNewPlayerPrice(), Have(ResourceManager.ResourceType.RUBY));
			Assert.True(GameRun.RunUntil(() => Slot(slot.locationId).user._id != old, 300), "no new opponent");
			Assert.True(GameRun.Reached(mark, "/findNewPlayer "));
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
			Singleton.BattleManager.BeginBattle();
			foreach (GameObject room in Singleton.CastleManager.myCastle.Rooms.ToList())
				Scenes.Hit(room, 10000f);
			GameObject ok = Scenes.End().myButtons[0];

			int mark = GameRun.Mark();
			MapManager map = Map(ok);
			PlayerJSONProfile.MapSlot beaten = Slot(target.locationId);
			Assert.True(beaten.defeated);
			int rubies = beaten.rubies, gems = Have(ResourceManager.ResourceType.RUBY);
			Assert.True(rubies > 0);
			GameObject bonus = map.mapSlots[target.locationId].GetComponentsInChildren<BaseButton>().First(b => b.name.StartsWith("MapBonusConrol")).gameObject;
			bonus.GetComponent<GUIWidgetInput>().onPress(new GUIWidgetInput.PressDesc { go = bonus, pressState = GUIWidgetInput.PressDesc.PressState.RELEASE });
			Assert.Equal(gems + rubies, Have(ResourceManager.ResourceType.RUBY));
			Assert.Equal(0, Slot(target.locationId).rubies);
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postCollectReward "), 300));

			// The first castle beaten starts the cart's wait; its hours are taken as passed.
			Singleton.DataManager.ProfileManager.Writer.SetLastLootCartSeenTimestamp(Singleton.TimeMachine.GetRealUtcTime().AddHours(-Singleton.DataManager.BalconomyManager.Viewer.GetTimeToShowLootCart() - 1));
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
			GameObject cart = GameObject.Find("lootCart");
			try
			{
				Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/ShowLootCart {\"showed\":true"), 300), "the loot cart did not come");
				Assert.True(GameRun.RunUntil(() => GameObject.Find("resourceNotification") != null, 300), "no loot cart notification");
				int gold = Have(ResourceManager.ResourceType.GOLD), free = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.GOLD);
				cart.GetComponent<LootCartBehavior>().CollectResourcesFromLootCart();
				Assert.Equal(gold + free, Have(ResourceManager.ResourceType.GOLD));
				Assert.True(Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.GOLD) > 0);
				Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postLootCartCollect "), 300));
			}
			finally
			{
				foreach (string name in new[] { "lootCart", "MainSceneLayout", "GameCamera", "GUICamera" })
				UnityEngine.Object.Destroy(GameObject.Find(name));
			}
		}
	}

	/// <summary>
	/// The loot cart of the castle scene, the cameras and the castle's HUD it puts its button under
	/// (the HUD's own widgets are not built, so it stays disabled).
	/// </summary>
	static void LootCart()
	{
		Scenes.Cameras();
		Scenes.Go(null, "MainSceneLayout", typeof(MainSceneLayout)).GetComponent<MainSceneLayout>().enabled = false;
		LootCartBehavior cart = Scenes.Go(null, "lootCart", typeof(LootCartBehavior)).GetComponent<LootCartBehavior>();
		cart.locationLootCart = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		cart.fTravelTimeMax = 0.5f;
		cart.resources = Scenes.Go(cart.gameObject, "resources", typeof(MeshRenderer), typeof(BaseGraphicControl));
		cart.notificationAnchor = Scenes.Go(cart.gameObject, "anchor");
		LootCartNotificationControl notification = Scenes.Prefab("LootCartNotification", typeof(GUIWidgetInput), typeof(LootCartNotificationControl)).GetComponent<LootCartNotificationControl>();
		notification.selected = Scenes.Go(notification.gameObject, "selected", typeof(BaseControlContainer));
		notification.noselected = Scenes.Go(notification.gameObject, "noselected", typeof(BaseControlContainer));
		notification.goldLabel = Scenes.Label(notification.gameObject, "gold").gameObject;
		notification.manaLabel = Scenes.Label(notification.gameObject, "mana").gameObject;
		cart.notificationPrefab = notification.gameObject;
	}
}
