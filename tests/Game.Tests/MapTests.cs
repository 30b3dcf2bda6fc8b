using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;

/// <summary>
/// Job 9: the world map. The scenes are those of BattleTests (Scenes).
/// </summary>
public class MapTests
{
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
		using (Scenes.Start())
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

			PlayerJSONProfile.MapSlot slot = Scenes.Opponent();
			string old = slot.user._id;
			int gems = Have(ResourceManager.ResourceType.RUBY);
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP, new MapSlotContextPopup.MapSlotParams(map.mapSlots[slot.locationId].gameObject, slot), true);
			MapSlotContextPopup popup = Singleton.GuiManager.Popups.MapSlotContextPopup;
			Assert.Equal(slot.user.username, popup.userNameLabel.GetComponent<TextFieldExtension>().GetTextFromLabel());
			popup.myButtons.First(b => b.name == "buttonFindNew").GetComponent<GUIWidgetInput>().OnClick();
			GameRun.Frames(30);
			Assert.Equal(gems - Singleton.DataViewer.EconomyData.GetSearchNewPlayerPrice(), Have(ResourceManager.ResourceType.RUBY));
			GameRun.Frames(30);
			Scenes.Note("old " + old + " " + slot.locationId + " " + slot.defeated); Scenes.Note(mark);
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
		using (Scenes.Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent();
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
		notification.alignedControls = new GameObject[0];
		notification.selected = Scenes.Go(notification.gameObject, "selected", typeof(BaseControlContainer));
		notification.noselected = Scenes.Go(notification.gameObject, "noselected", typeof(BaseControlContainer));
		notification.selected.GetComponent<BaseControlContainer>().alignedControls = notification.noselected.GetComponent<BaseControlContainer>().alignedControls = new GameObject[0];
		notification.goldLabel = Scenes.Label(notification.gameObject, "gold").gameObject;
		notification.manaLabel = Scenes.Label(notification.gameObject, "mana").gameObject;
		cart.notificationPrefab = notification.gameObject;
	}
}
