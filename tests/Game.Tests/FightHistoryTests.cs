/*
 * Runs the fight history end to end against the in-process game server. A second account signs in
 * and raids the player through raw server routes, and the player ends a battle of their own
 * through the client's request layer. The fetched history is then split by category and checked
 * field by field. The history popup and the defence report are built from prefabs registered here
 * and opened through the popup manager, with their posts checked against a request mark. Order
 * matters: the last seen time is set before the fights so they count as new, and the badge flags
 * are cleared just before the fetch so only the fetch can raise them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using Object = UnityEngine.Object;

public class FightHistoryTests
{
	/// <summary>
	/// A raider attacks the player's castle and the player attacks someone; the history is fetched
	/// and split into the player's attacks and defences, the defence's report is opened from the
	/// history, and opening the history posts the last seen time, so the fights raise no new flag
	/// when fetched again.
	/// </summary>
	[Fact]
	public void HistoryIsSplitReportShownAndLastSeenPosted()
	{
		GameRun.Start();
		// The player's name is what Raid receives as the enemy to attack.
		string me = Singleton.DataManager.Credentials.Name;
		// The history was last opened a minute ago.
		Singleton.DataManager.ProfileManager.Writer.SetLastNotificationVisible(Singleton.TimeMachine.GetRealUtcTime().AddMinutes(-1));
		// Two stars at 60%: one for the damage and the throne's, which wins no trophy.
		string raider = Raid(me, 2, 60, 300, 120);
		// The flag is set only in PostEndBattle's callback, which runs only after
		// PostStartBattle's reply has come back, so the wait below covers both requests.
		bool attacked = false;
		// The empty string fills the same slot as the empty revengeFightId in Raid. The attack
		// entry is later expected to report a percentage of 15 and a loss against Baron Grim.
		Usefull.Request.PostStartBattle(GameRun.Server.Profile("Baron Grim")["userId"].GetValue<string>(), string.Empty,
			r => Usefull.Request.PostEndBattle(new List<DataManager.CastleDataManager.CastleData.StorageResorcesData>(), new List<DataManager.CastleDataManager.CastleData.StorageResorcesData>(), 0, 15, new List<BattleManager.BattleProductionRoomData>(), done => attacked = true), null);
		// RunUntil steps the game until the condition holds or gives up and returns false.
		Assert.True(GameRun.RunUntil(() => attacked), "the player's attack did not end");

		// The new-notification badge of the castle's top bar.
		GameObject badge = Go(null, "newNotificationIndicator", typeof(NewNotificationIndicatorControl));
		// One frame lets the new indicator start before its static flag and the stored defence
		// alert are cleared, so any true value seen after FetchHistory was raised by the fetch.
		GameRun.Frames(1);
		NewNotificationIndicatorControl.bNewNotification = false;
		Singleton.DataManager.TemporaryManager.Writer.SetDefenceNotificationAlert(false);
		FetchHistory();
		// Each list is indexed at 0, so each must hold at least one fight or the test throws here.
		NotificationCategoryHelper.SingleNotification defence = FightNotificationLogic.GetList(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE)[0];
		NotificationCategoryHelper.SingleNotification attack = FightNotificationLogic.GetList(NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK)[0];
		// The fields are compared as object arrays so that one assertion shows every mismatch.
		// Gold, mana and stars are the 300, 120 and 2 passed to Raid, and a defence can be
		// revenged.
		Assert.Equal(new object[] { raider, NotificationPopup.EResult.LOSS, 300, 120, -11, 2, true }, new object[] { defence.PlayerName, defence.ResultType, defence.Gold, defence.Mana, defence.TrophiesGet, defence.StarCount, defence.CanRevenge() });
		// The player's own attack cannot be revenged.
		Assert.Equal(new object[] { "Baron Grim", NotificationPopup.EResult.LOSS, 15, false }, new object[] { attack.PlayerName, attack.ResultType, attack.Percentage, attack.CanRevenge() });
		// Both fights are newer than the last seen time, so the fetch turns the badge and the
		// defence popup flag on.
		Assert.True(badge.activeSelf);
		Assert.True(Singleton.DataManager.TemporaryManager.Viewer.IsThereDefenceNotificationToPopup());

		// The prefabs must exist before the first ShowPopup, since the popup manager loads them
		// then.
		HistoryPrefabs();
		PopupManager popups = Singleton.GuiManager.Popups;
		// The finally block removes the badge and hides every popup even when an assertion fails,
		// so later tests start clean.
		try
		{
			// Posted only looks at requests made after this mark, so earlier posts of the same
			// route do not count.
			int mark = GameRun.Mark();
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE, 0f));
			Assert.True(GameRun.RunUntil(() => popups.NotificationPopup != null && popups.NotificationPopup.IsShow()), "the history was not shown");
			// Opening the history posts the last seen time and clears the badge.
			Assert.True(GameRun.Posted(mark, "LastNotificationVisible"), "the last seen time was not posted");
			Assert.False(badge.activeSelf);
			// The raid is the only defence, so it is the first child of the entries container.
			GameObject entry = popups.NotificationPopup.entriesContainer.transform.GetChild(0).gameObject;
			Assert.Equal(raider, entry.transform.Find("PlayerNameLabel").GetComponent<TextFieldExtension>().realText);
			Assert.Equal(Singleton.TextManager.GetText("NOTIFDEFENCE_LOSS"), entry.transform.Find("ResultLabel").GetComponent<TextFieldExtension>().realText);
			// The replay button stays hidden for this entry.
			Assert.False(entry.transform.Find("buttonReplay").gameObject.activeSelf);

			// The click is delivered straight to the widget's OnClick, as the other buttons in
			// these tests are.
			entry.transform.Find("buttonReport").GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(GameRun.RunUntil(() => popups.DefenceRaportPopup != null && popups.DefenceRaportPopup.IsShow()), "the report was not shown");
			DefenceRaportPopup report = popups.DefenceRaportPopup;
			Assert.Equal(Singleton.TextManager.GetText("DEFENCELOSE"), report.ResultMainLabel.realText);
			Assert.Equal(new[] { raider, "300", "120", "-11", "60%" }, new[] { report.PlayerNameLabel.realText, report.LootedGoldLabel.realText, report.LootedManaLabel.realText, report.ResultTrophiesLabel.realText, report.ResultPrcentageLabel.realText });
			// Two stars earned show star01 and the third shows star02, matching the 2 stars passed
			// to Raid.
			Assert.Equal(new[] { "star01", "star01", "star02" }, report.ResultStars.ConvertAll(SpriteName).ToArray());
			Assert.Equal(report.backgroundLoseColor, report.BackgroundSprite.GetComponent<tk2dSlicedSprite>().color);
			// Opening the report clears the pending defence alert.
			Assert.False(Singleton.DataManager.TemporaryManager.Viewer.IsThereDefenceNotificationToPopup());

			// The last seen time posted above now covers both fights, so a second fetch leaves the
			// badge off.
			FetchHistory();
			Assert.False(badge.activeSelf);

			// Answered with a revenge from the history, the fight is a revenge to its end: the
			// summary's way out goes back to the history.
			using (Scenes.Start())
			{
				Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.NOTIFICATION_POPUP, new NotificationPopup.NotificationPopupParams(NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE, 0f));
				Assert.True(GameRun.RunUntil(() => popups.NotificationPopup.IsShow()), "the history was not shown");
				// One frame passes so the reopened history can lay out its entries before the
				// revenge button is found.
				GameRun.Frames(1);
				popups.NotificationPopup.entriesContainer.transform.GetChild(0).Find("buttonRevenge").GetComponent<GUIWidgetInput>().OnClick();
				Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_BATTLE), "no battle scene");
				Assert.Equal(BattleManager.BattleTypeEnum.REVENGE, Singleton.BattleManager.BattleType);
				// Scenes.End returns the battle summary, and its first button is the way out.
				Scenes.End().myButtons[0].GetComponent<GUIWidgetInput>().OnClick();
				Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAIN), "not back at the castle");
				// ShownAfterOthers waits until the history has come back once the other popups are
				// done.
				Assert.True(GameRun.RunUntil(() => ShownAfterOthers(popups.NotificationPopup)), "the history was not shown after the revenge");
			}
		}
		finally
		{
			Object.Destroy(badge);
			HidePopups();
		}
	}

	/// <summary>Another player, named Raider, attacks the castle and takes gold and mana.</summary>
	static string Raid(string defenderId, int stars, int percent, int gold, int mana)
	{
		// A new account signs in through the init route with empty credentials. The reply carries
		// a bearer token and a userId, which the raider's name is built from so that each raid
		// gets a different name as long as the ids differ.
		JsonNode signIn = JsonNode.Parse(GameRun.Server.Handle("POST", "/v4/init", new NameValueCollection(), null, "{\"userId\":\"\",\"email\":\"\",\"password\":\"\"}").Body);
		string auth = "Bearer " + signIn["access_token"].GetValue<string>();
		string name = "Raider" + signIn["user"]["userId"].GetValue<string>();
		// The display name is what the player's history later shows as the attacker.
		Server("postDisplayName", auth, new JsonObject { ["username"] = name });
		Server("postStartBattle", auth, new JsonObject { ["enemyId"] = defenderId, ["revengeFightId"] = "" });
		JsonArray loot = new JsonArray(new JsonObject { ["resourceType"] = "GOLD", ["quantity"] = gold }, new JsonObject { ["resourceType"] = "MANA", ["quantity"] = mana });
		// The stars, percent and loot list given here are the values the defence entry and the
		// report are checked against.
		Server("postEndBattle", auth, new JsonObject { ["stars"] = stars, ["percent"] = percent, ["lootList"] = loot });
		return name;
	}

	/// <summary>
	/// Posts the JSON body to a /v4 route under the given bearer token and fails the test on any
	/// status other than 200. The reply body is ignored.
	/// </summary>
	static void Server(string route, string auth, JsonObject body)
	{
		Assert.Equal(200, GameRun.Server.Handle("POST", "/v4/" + route, new NameValueCollection(), auth, body.ToJsonString()).Status);
	}

	static void FetchHistory()
	{
		bool fetched = false;
		// The reply goes to FightNotificationLogic, which fills the per-category lists that
		// GetList reads. The flag is set only after that call returns, so the wait covers the
		// whole handling.
		Usefull.Request.GetFightHistory(r => { FightNotificationLogic.OnGetFightHistoryComplete(r); fetched = true; });
		Assert.True(GameRun.RunUntil(() => fetched), "the fight history was not fetched");
	}

	/// <summary>The history's and the report's prefabs, which the popup manager loads when they are first shown.</summary>
	internal static void HistoryPrefabs()
	{
		// The notification popup gets an entries container, an empty-list label and a hidden entry
		// template. The template carries labels and buttons under the names the test later looks
		// up with Find.
		PopupPrefab<NotificationPopup>(PopupManager.EPopupType.NOTIFICATION_POPUP, (go, popup) =>
		{
			popup.entriesContainer = Go(go, "entries", typeof(BaseControlContainer)).GetComponent<BaseControlContainer>();
			popup.emptyListLabel = Label(go, "emptyListLabel").gameObject;
			GameObject templates = Go(go, "templates");
			// The templates holder is inactive, so the entry template itself is never shown.
			templates.SetActive(false);
			popup.entryTemplate = Go(templates, "entry", typeof(BaseControlContainer));
			foreach (string label in new[] { "PlayerNameLabel", "ResultLabel", "TrophiesLabel", "GoldLabel", "ManaLabel", "TimeLabel" })
			{
				Label(popup.entryTemplate, label);
			}
			foreach (string button in new[] { "buttonRevenge", "buttonReplay", "buttonReport" })
			{
				Button(popup.entryTemplate, button);
			}
		});
		// The report's labels are wired by name through Labels. Gold and mana each sit in their
		// own container.
		PopupPrefab<DefenceRaportPopup>(PopupManager.EPopupType.DEFENCE_RAPORT_POPUP, (go, popup) =>
		{
			Labels(popup, "ResultMainLabel", "PlayerNameLabel", "PlayerClanLabel", "PlayerTrophiesLabel", "ResultTrophiesLabel", "ResultPrcentageLabel", "TimeSinceLabel");
			popup.LootedGoldLabel = Label(Go(go, "gold", typeof(BaseControlContainer)), "LootedGoldLabel");
			popup.LootedManaLabel = Label(Go(go, "mana", typeof(BaseControlContainer)), "LootedManaLabel");
			popup.BackgroundSprite = Go(go, "background", typeof(tk2dSlicedSprite));
			// These two colours are what the background is compared against, green for a win and
			// red for a loss.
			popup.backgroundWinColor = Color.green;
			popup.backgroundLoseColor = Color.red;
			popup.ResultStars = new List<GameObject>();
			// Three star sprites, each able to show star01 or star02, back the three stars checked
			// after the report opens.
			for (int i = 0; i < 3; i++)
			{
				popup.ResultStars.Add(Sprite(go, "star" + i, "star01", "star02").gameObject);
			}
			popup.PagonControl = Pagon(go);
		});
	}
}
