using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ProfileSearchTests
{
	/// <summary>As from the map: only the user's id is known, the profile is fetched and shown.</summary>
	[Fact]
	public void FetchedProfileIsShownWithItsRank()
	{
		GameRun.Start();
		JsonNode opponent = GameRun.Server.Profile("Old Tom");
		opponent["trophies"] = 210;
		opponent["stats"]["attacksWon"] = 7;
		opponent["stats"]["defencesWon"] = 5;
		opponent["stats"]["attacksLost"] = 1;
		opponent["stats"]["defencesLost"] = 2;

		GameObject root = UiKit.Asleep("ProfilePopup");
		ProfilePopup popup = root.AddComponent<ProfilePopup>();
		UiKit.Frame(popup);
		popup.AvailableProjectilesLayoutDesc = UiKit.Node("Projectiles", root).AddComponent<ProjectileControlLayoutDesc>();
		popup.AvailableProjectilesLayoutDesc.controlsCount = 0;
		PagonControl pagon = UiKit.Pagon(root);
		popup.PlayerPagon = pagon.gameObject;
		popup.UserName = UiKit.Label("UserName", root).gameObject;
		popup.UserID = UiKit.Label("UserID", root).gameObject;
		popup.UserTitle = UiKit.Label("UserTitle", root).gameObject;
		popup.UserTrophies = UiKit.Label("UserTrophies", root).gameObject;
		GameObject stats = UiKit.Node("Stats", root, typeof(BaseControlContainer));
		popup.DefensesWonLabel = UiKit.Label("DefensesWon", stats).gameObject;
		popup.AttacksWonLabel = UiKit.Label("AttacksWon", stats).gameObject;
		popup.DefensesLostLabel = UiKit.Label("DefensesLost", stats).gameObject;
		popup.AttacksLostLabel = UiKit.Label("AttacksLost", stats).gameObject;
		popup.SummaryWonLabel = UiKit.Label("SummaryWon", stats).gameObject;
		popup.SummaryLostLabel = UiKit.Label("SummaryLost", stats).gameObject;
		popup.AmmoUsedLabel = UiKit.Label("AmmoUsed", stats).gameObject;
		popup.WinsStreakLabel = UiKit.Label("WinsStreak", stats).gameObject;
		popup.ThreeStarsWinsLabel = UiKit.Label("ThreeStarsWins", stats).gameObject;
		root.SetActive(true);
		try
		{
			int mark = GameRun.Mark();
			popup.ShowWindow(new ProfilePopup.ProfilePopupParams(null, opponent["userId"].GetValue<string>(), 0f));
			Assert.True(GameRun.RunUntil(() => Text(popup.UserName) == "Old Tom"), "the fetched profile was not shown");
			Assert.True(GameRun.Reached(mark, "/v4/getUserData"));
			Assert.Equal("210", Text(popup.UserTrophies));
			Assert.Equal(new[] { "12", "3" }, new[] { Text(popup.SummaryWonLabel), Text(popup.SummaryLostLabel) });
			// 210 trophies reach rank 5 (a rank for every 50): second tier, two icons.
			Assert.Equal(Singleton.TextManager.GetText("PLAYERTITLE_5"), Text(popup.UserTitle));
			Assert.Equal("pagonBackground02", UiKit.SpriteName(pagon.pagonBackground));
			Assert.Equal("pagonIco02", UiKit.SpriteName(pagon.ico2));
			Assert.True(pagon.ico2.activeSelf);
			Assert.False(pagon.ico3.activeSelf);
		}
		finally
		{
			Object.Destroy(root);
		}
	}

	/// <summary>
	/// A typed name is looked for as the opponent of a battle; a cancelled entry sends nothing, and
	/// a name nobody has brings the search curtain down and leaves the player where they were.
	/// </summary>
	[Fact]
	public void PlayerIsLookedForByTheTypedName()
	{
		GameRun.Start();
		UiKit.RegisterPrefab("Prefabs/GUI/Popups/_keyboardMask", typeof(BaseControl));
		UiKit.PopupPrefab<FindUserPopup>(PopupManager.EPopupType.FIND_USER_POPUP, (go, popup) =>
		{
			popup.enterUserName = UiKit.Node("enterUserName", go, typeof(GUIWidgetInput), typeof(BaseButton));
			UiKit.Label("editLabel", popup.enterUserName);
			popup.myButtons = new[] { popup.enterUserName, UiKit.Node("buttonFind", go, typeof(GUIWidgetInput), typeof(BaseButton)) };
		});
		PopupManager popups = UiKit.Popups();
		try
		{
			int mark = GameRun.Mark();
			Usefull.ShortCalls.ShowPopup(PopupManager.EPopupType.FIND_USER_POPUP, new FindUserPopup.FindUserParams(0f));
			Assert.True(GameRun.RunUntil(() => popups.FindUserPopup != null && popups.FindUserPopup.IsShow()));
			GameRun.Frames(1);
			FindUserPopup find = popups.FindUserPopup;
			find.enterUserName.GetComponent<GUIWidgetInput>().OnClick();
			TouchScreenKeyboard.TypeText("Nobody");
			GameRun.Frames(1);
			TouchScreenKeyboard.Cancel();
			GameRun.Frames(2);
			Assert.True(find.IsShow());

			find.enterUserName.GetComponent<GUIWidgetInput>().OnClick();
			TouchScreenKeyboard.TypeText("Nobody");
			GameRun.Frames(1);
			find.myButtons[1].GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(find.IsHideOrHideInProgress());
			Assert.True(popups.BlockCurtain.IsShowOrShowInProgress());
			Assert.True(GameRun.RunUntil(() => popups.BlockCurtain.IsHided()), "the search curtain stayed up");
			lock (GameRun.Server.Requests)
			{
				Assert.Single(GameRun.Server.Requests.GetRange(mark, GameRun.Server.Requests.Count - mark), r => r.Contains("/v4/postStartBattle") && r.Contains("\"enemyId\":\"Nobody\""));
			}
			Assert.Equal(ScenesManager.ESceneType.SCENE_MAIN, Singleton.ScenesManager.GetSceneType());
		}
		finally
		{
			UiKit.RemovePopups(popups);
		}
	}

	[Fact]
	public void RankGrowsWithTrophiesUpToTheLastRank()
	{
		GameRun.Start();
		DataManager.BalconomyDataManager.BalconomyDataViewer economy = Singleton.DataViewer.EconomyData;
		Assert.Equal(new[] { 1, 1, 2, 4 }, Array.ConvertAll(new[] { 0, 49, 50, 199 }, t => economy.GetPlayerRankByTrophies(t)));
		Assert.Equal((int)AchievementManager.EAchievementType.COUNT + 1, economy.GetPlayerRankByTrophies(int.MaxValue));
	}

	class NamePhrase : AbstractSearchPhrase<NamePhrase>
	{
		public string Name;
		public override string ToString() { return Name.Length == 0 ? string.Empty : "q=" + Name; }
	}

	[Fact]
	public void PageQueryAsksForItsPageOfResults()
	{
		GameRun.Start();
		DateTime utc = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
		Assert.Equal("q=rob&per_page=20&page=2&qts=" + (long)(utc - DateTime.UnixEpoch).TotalSeconds,
			new PageQuery<NamePhrase>(new NamePhrase { Name = "rob" }, utc, 20, 2).FilterString);
		Assert.Equal("q=rob&per_page=10&page=1", new PageQuery<NamePhrase>(new NamePhrase { Name = "rob" }, DateTime.SpecifyKind(utc, DateTimeKind.Local), 10, 1).FilterString);
		Assert.Equal(string.Empty, new PageQuery<NamePhrase>(new NamePhrase { Name = "" }, utc, 10, 1).FilterString);
	}

	static string Text(GameObject label)
	{
		return label.GetComponent<TextFieldExtension>().realText;
	}
}
