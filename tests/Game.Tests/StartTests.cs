using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Start and sign in.</summary>
public class StartTests
{
	/// The credentials as a new start reads them from the saved file.
	static void AssertSaved(DataManager.CredentialsManager credentials)
	{
		DataManager.CredentialsManager saved = new DataManager.CredentialsManager();
		Assert.Equal(credentials.Name, saved.Name);
		Assert.Equal(credentials.Password, saved.Password);
	}

	[Fact]
	public void StartSignsInInstallsProfileAndEconomyAndSavesCredentials()
	{
		GameRun.Start();
		Assert.True(GameRun.Reached(0, "POST /v4/init"));

		DataManager.CredentialsManager credentials = Singleton.DataManager.Credentials;
		PlayerJSONProfile profile = Singleton.DataManager.ProfileManager.JSONData;
		Assert.True(profile.IsLogIn);
		Assert.Equal(credentials.Name, profile.userId);
		Assert.Equal(GameRun.Server.Profile(credentials.Name)["_id"].ToString(), credentials.Id);
		Assert.Equal(5, Singleton.DataManager.BalconomyManager.Data.economy.playerSearchCost);
		Assert.False(string.IsNullOrEmpty(Singleton.ServerManager.UserAccessToken));

		Assert.False(string.IsNullOrEmpty(credentials.Password));
		AssertSaved(credentials);
	}

	/// <summary>
	/// A sign-in refused for a wrong version, or for a reason that no other case takes, is told to
	/// the player, and the answer restarts the game instead of leaving the loading screen up.
	/// </summary>
	[Fact]
	public void OtherSignInErrorsAreShownAndRestartTheGame()
	{
		GameRun.Start();
		MessagePopup message = Singleton.GuiManager.Popups.MessagePopup;
		// Only its error handler is used: the start scene of the running game is gone.
		ApplicationStart start = new GameObject("ApplicationStart").AddComponent<ApplicationStart>();
		Object.DestroyImmediate(start.gameObject);
		foreach (string[] error in new[] { new[] { "VALIDATION_ERROR", "Update required" }, new[] { "BLOCKED_USER", Singleton.TextManager.GetText("SERVER_SYNC_PROBLEM") } })
		{
			start.OnInitError(JsonUtility.FromJson<ErrorDataJSON>("{\"error\":{\"type\":\"" + error[0] + "\"}}"));
			Assert.True(GameRun.RunUntil(message.IsShow, 60), error[0] + " was not shown");
			Assert.Equal(error[1], message.titleLabel.realText);
			int mark = GameRun.Mark();
			message.myButtons.First(b => b.name == "buttonOK").GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAIN), "no castle after the restart");
			Assert.True(GameRun.Reached(mark, "/v4/init "), "no new sign-in");
		}
	}

	[Fact]
	public void RefusedSignInClearsCredentialsAndSignsInAgain()
	{
		GameRun.Start();
		DataManager.CredentialsManager credentials = Singleton.DataManager.Credentials;
		string name = credentials.Name;
		credentials.ModifyCloudCredentials(null, null, null, "wrong", credentials.IsSecured, string.Empty);
		credentials.Save();

		// A restart (as ServerManager.ResetApplication asks it) signs in with what is saved.
		int mark = GameRun.Mark();
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_APPLICATION_START);
		Assert.True(GameRun.RunUntil(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_APPLICATION_START, 60));
		Assert.True(GameRun.RunUntil(StartScene.IsMainLoaded, 1200), "MAIN was not loaded again");

		string[] inits = GameRun.Requests(mark).Where(r => r.StartsWith("POST /v4/init")).ToArray();
		Assert.Equal(2, inits.Length);
		Assert.Contains("\"userId\":\"" + name + "\"", inits[0]);
		Assert.Contains("\"password\":\"wrong\"", inits[0]);
		Assert.Contains("\"userId\":\"\"", inits[1]);
		Assert.Contains("\"password\":\"\"", inits[1]);

		Assert.NotEqual(name, credentials.Name);
		Assert.NotEqual("wrong", credentials.Password);
		Assert.Equal(credentials.Name, Singleton.DataManager.ProfileManager.JSONData.userId);
		AssertSaved(credentials);
		// The backup copy holds the cleared credentials now; leave it as a normal start does.
		credentials.Save();
	}
}
