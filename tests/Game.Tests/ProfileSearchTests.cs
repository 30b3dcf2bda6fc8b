/*
 * Tests the profile popup and the find-user popup against the in-process game server, and checks
 * the filter string a page query builds. The profile test edits the server's profile data, builds
 * the popup's labels, pagon and projectile controls by hand, and waits for the fetched values to
 * appear. The search test types a name on the touch keyboard, checks that a cancelled entry sends
 * nothing, and checks that the find button sends exactly one battle request for that name. The
 * helpers at the end build the projectile control prefab and read a label's text.
 */
using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using Object = UnityEngine.Object;

public class ProfileSearchTests
{
	/// <summary>As from the map: only the user's id is known, the profile is fetched and shown.</summary>
	[Fact]
	public void FetchedProfileIsShownWithItsRank()
	{
		GameRun.Start();
		// The server's profile node is edited in place, and the popup's fetch returns these
		// values, as the assertions below expect.
		JsonNode opponent = GameRun.Server.Profile("Old Tom");
		opponent["trophies"] = 210;
		opponent["stats"]["attacksWon"] = 7;
		opponent["stats"]["defencesWon"] = 5;
		opponent["stats"]["attacksLost"] = 1;
		opponent["stats"]["defencesLost"] = 2;
		opponent["castle"]["ammoLevelsList"][0]["projectileLevel"] = 3;
		// The projectile prefab must be registered before the popup is shown, because the popup
		// creates its projectile controls from it.
		ProjectileControlPrefab();

		ProfilePopup popup = Asleep("ProfilePopup", typeof(ProfilePopup)).GetComponent<ProfilePopup>();
		GameObject root = popup.gameObject;
		Frame(popup);
		popup.AvailableProjectilesLayoutDesc = Go(root, "Projectiles").AddComponent<ProjectileControlLayoutDesc>();
		// Two controls are requested; the test then reads the first of them, named
		// ProjectileControl0, which is looked up directly under the popup's root.
		popup.AvailableProjectilesLayoutDesc.controlsCount = 2;
		popup.AvailableProjectilesLayoutDesc.projectilesControlType = ProjectileControl.ProjectileControlMode.PROFILE_POPUP;
		popup.PlayerPagon = Pagon(root);
		PagonControl pagon = popup.PlayerPagon.GetComponent<PagonControl>();
		Labels(popup, "UserName", "UserID", "UserTitle", "UserTrophies");
		GameObject stats = Go(root, "Stats", typeof(BaseControlContainer));
		popup.DefensesWonLabel = Label(stats, "DefensesWon").gameObject;
		popup.AttacksWonLabel = Label(stats, "AttacksWon").gameObject;
		popup.DefensesLostLabel = Label(stats, "DefensesLost").gameObject;
		popup.AttacksLostLabel = Label(stats, "AttacksLost").gameObject;
		popup.SummaryWonLabel = Label(stats, "SummaryWon").gameObject;
		popup.SummaryLostLabel = Label(stats, "SummaryLost").gameObject;
		popup.AmmoUsedLabel = Label(stats, "AmmoUsed").gameObject;
		popup.WinsStreakLabel = Label(stats, "WinsStreak").gameObject;
		popup.ThreeStarsWinsLabel = Label(stats, "ThreeStarsWins").gameObject;
		root.SetActive(true);
		try
		{
			int mark = GameRun.Mark();
			popup.ShowWindow(new ProfilePopup.ProfilePopupParams(null, opponent["userId"].GetValue<string>(), 0f));
			// Waits up to 600 frames, the default, until the name label shows the fetched name,
			// which shows the reply has been applied.
			Assert.True(GameRun.RunUntil(() => Text(popup.UserName) == "Old Tom"), "the fetched profile was not shown");
			Assert.True(GameRun.Reached(mark, "/v4/getUserData"));
			Assert.Equal("210", Text(popup.UserTrophies));
			// Wins add up to 7 attacks + 5 defences = 12, and losses to 1 + 2 = 3.
			Assert.Equal(new[] { "12", "3" }, new[] { Text(popup.SummaryWonLabel), Text(popup.SummaryLostLabel) });
			// 210 trophies reach rank 5 (a rank for every 50): second tier, two icons.
			Assert.Equal(Singleton.TextManager.GetText("PLAYERTITLE_5"), Text(popup.UserTitle));
			Assert.Equal("pagonBackground02", SpriteName(pagon.pagonBackground));
			Assert.Equal("pagonIco02", SpriteName(pagon.ico2));
			Assert.True(pagon.ico2.activeSelf);
			Assert.False(pagon.ico3.activeSelf);
			// The projectiles are the shown player's.
			ProjectileManager.BaseProjectileData shown = root.transform.Find("ProjectileControl0").GetComponent<ProjectileControl>().GetProjectileData();
			// The shown projectile belongs to the opponent and has the level 3 that was set in the
			// opponent's first ammo entry.
			Assert.Equal(new object[] { opponent["userId"].GetValue<string>(), "fast", 3 }, new object[] { shown.OwnerID, shown.ID, shown.Level });
			// The rank's first boundary, and the last rank beyond the last boundary.
			Assert.Equal(new[] { 1, 2, (int)AchievementManager.EAchievementType.COUNT + 1 }, Array.ConvertAll(new[] { 49, 50, int.MaxValue }, Singleton.DataViewer.EconomyData.GetPlayerRankByTrophies));
		}
		finally
		{
			// Destroying the root also removes every label and control built under it.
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
		RegisterPrefab("Prefabs/GUI/Popups/_keyboardMask", typeof(BaseControl));
		// The popup prefab gets an input button that holds the edit label, and a find button; the
		// find button is myButtons[1], which is clicked below.
		PopupPrefab<FindUserPopup>(PopupManager.EPopupType.FIND_USER_POPUP, (go, popup) =>
		{
			popup.enterUserName = Button(go, "enterUserName");
			Label(popup.enterUserName, "editLabel");
			popup.myButtons = new[] { popup.enterUserName, Button(go, "buttonFind") };
		});
		PopupManager popups = Singleton.GuiManager.Popups;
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
			// Cancelling the keyboard leaves the popup shown; Assert.Single below would fail if
			// this cancelled entry had sent a request of its own.
			TouchScreenKeyboard.Cancel();
			GameRun.Frames(2);
			Assert.True(find.IsShow());

			find.enterUserName.GetComponent<GUIWidgetInput>().OnClick();
			TouchScreenKeyboard.TypeText("Nobody");
			GameRun.Frames(1);
			find.myButtons[1].GetComponent<GUIWidgetInput>().OnClick();
			// Right after the click, before any frame runs, the popup is already hiding and the
			// block curtain is rising.
			Assert.True(find.IsHideOrHideInProgress());
			Assert.True(popups.BlockCurtain.IsShowOrShowInProgress());
			Assert.True(GameRun.RunUntil(() => popups.BlockCurtain.IsHided()), "the search curtain stayed up");
			Assert.Single(GameRun.Requests(mark), r => r.Contains("/v4/postStartBattle") && r.Contains("\"enemyId\":\"Nobody\""));
			// No player has that name, so once the curtain comes down the game is still in the
			// MAIN scene.
			Assert.Equal(ScenesManager.ESceneType.SCENE_MAIN, Singleton.ScenesManager.GetSceneType());
		}
		finally
		{
			HidePopups();
		}
	}

	/// <summary>
	/// A phrase for the query tests only: an empty name yields an empty string, and any other name
	/// yields "q=" followed by that name.
	/// </summary>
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
		// A UTC time adds qts, the whole number of seconds since the Unix epoch, after the paging
		// parameters.
		Assert.Equal("q=rob&per_page=20&page=2&qts=" + (long)(utc - DateTime.UnixEpoch).TotalSeconds,
			new PageQuery<NamePhrase>(new NamePhrase { Name = "rob" }, utc, 20, 2).FilterString);
		// The same moment, marked as local time, gives no qts part at all.
		Assert.Equal("q=rob&per_page=10&page=1", new PageQuery<NamePhrase>(new NamePhrase { Name = "rob" }, DateTime.SpecifyKind(utc, DateTimeKind.Local), 10, 1).FilterString);
		// An empty phrase empties the whole filter, including the paging parameters.
		Assert.Equal(string.Empty, new PageQuery<NamePhrase>(new NamePhrase { Name = "" }, utc, 10, 1).FilterString);
	}

	/// <summary>The control a projectile is shown with, with the parts its modes switch.</summary>
	static void ProjectileControlPrefab()
	{
		// The prefab has every part that the control's modes switch between; the parts are set on
		// its fields before the prefab is registered.
		GameObject control = Prefab("ProjectileControl", typeof(GUIWidgetInput), typeof(ProjectileControl), typeof(ComponentRenderPriorityOffset));
		ProjectileControl projectile = control.GetComponent<ProjectileControl>();
		projectile.DestroyProjectileButton = Button(control, "destroy");
		projectile.InfoButton = Button(control, "info");
		projectile.BottomBannerContainer = Go(control, "banner", typeof(BaseControl));
		projectile.ProjectileSprite = Sprite(control, "sprite").gameObject;
		projectile.ProjectileAmountTextLabel = Label(control, "amount").gameObject;
		projectile.ProjectileLevelTextLabel = Label(Go(control, "level", typeof(BaseControl)), "levelLabel").gameObject;
		GameObject price = Go(control, "price", typeof(BaseControlContainer));
		projectile.ProjectileResourcePriceTextLabel = Label(price, "priceLabel").gameObject;
		projectile.ProjectileResourcePriceSprite = Sprite(price, "priceSprite", "mana").gameObject;
		projectile.ProgressBarControl = Go(control, "progress", typeof(BaseControl));
		projectile.ProjectileCooldownCurtain = Go(control, "curtain", typeof(BaseControl));
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/ProjectileControl", control);
	}

	static string Text(GameObject label)
	{
		// Returns realText from the label's TextFieldExtension, the value the assertions compare.
		return label.GetComponent<TextFieldExtension>().realText;
	}
}
