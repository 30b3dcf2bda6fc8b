/*
 * Builds a DebugPopup with its five buttons, clicks each through its GUIWidgetInput and checks
 * that a post to the matching debug route was made. It also checks that the test server's JSON
 * profile changed as expected: gems up 5000, ammunition added, upgraded and downgraded back, and
 * every stored projectile cleared.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>The debug popup's server calls.</summary>
public class DebugTests
{
	static int Stored(JsonObject profile)
	{
		return profile["castle"]["ammoStoredList"].AsArray().Sum(a => (int)a["projectileAmount"]);
	}

	static int[] Levels(JsonObject profile)
	{
		return profile["castle"]["ammoLevelsList"].AsArray().Select(a => (int)a["projectileLevel"]).ToArray();
	}

	[Fact]
	public void DebugButtonsReachTheServerAndChangeTheProfile()
	{
		GameRun.Start();
		// The popup as the debug build's prefab holds it: its buttons, clicked through their input.
		DebugPopup popup = SceneKit.Asleep("DebugPopup", typeof(DebugPopup)).GetComponent<DebugPopup>();
		popup.popupType = PopupManager.EPopupType.DEBUG_POPUP;
		popup.myButtons = new[] { "CheatButton", "AddAllProjectilesButton", "UpgradeProjectilesButton", "DowngradeProjectilesButton", "ClearAllProjectilesButton" }
			.Select(name => SceneKit.Button(popup.gameObject, name)).ToArray();
		popup.gameObject.SetActive(true);
		GameRun.Frames(1);

		JsonObject server = GameRun.Server.Profile(Singleton.DataManager.Credentials.Name);
		int gems = Singleton.DataManager.ProfileManager.Viewer.GetHard();
		int serverGems = (int)server["currency"]["hard"];
		int stored = Stored(server);
		int[] levels = Levels(server);
		// Takes a mark, clicks, requires a post to debug/route after that mark, and then reads the
		// server profile again rather than relying on the object read earlier.
		System.Func<string, string, JsonObject> click = (button, route) =>
		{
			int mark = GameRun.Mark();
			popup.myButtons.First(b => b.name == button).GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(GameRun.Posted(mark, "debug/" + route), route + " did not reach the server");
			return GameRun.Server.Profile(Singleton.DataManager.Credentials.Name);
		};

		server = click("CheatButton", "AddGems");
		Assert.Equal(gems + 5000, Singleton.DataManager.ProfileManager.Viewer.GetHard());
		Assert.Equal(serverGems + 5000, (int)server["currency"]["hard"]);

		server = click("AddAllProjectilesButton", "AddProjectiles");
		// Ten projectiles per ammunition entry: with 3 entries in the levels list, stored grows by
		// 30.
		Assert.Equal(stored + 10 * levels.Length, Stored(server));

		server = click("UpgradeProjectilesButton", "UpgradeProjectiles");
		int[] upgraded = Levels(server);
		// Each level may rise by 0 or 1, but at least one must rise; the downgrade must then give
		// back exactly the starting levels, compared index by index.
		Assert.True(upgraded.Zip(levels, (a, b) => a - b).All(d => d == 0 || d == 1) && upgraded.Sum() > levels.Sum());
		server = click("DowngradeProjectilesButton", "DowngradeProjectiles");
		Assert.Equal(levels, Levels(server));

		server = click("ClearAllProjectilesButton", "RemoveProjectiles");
		Assert.Equal(0, Stored(server));
		Assert.Empty(Singleton.DataManager.CastleManager.Viewer.GetAmmoStoredList());
		Object.Destroy(popup.gameObject);
	}
}
