/*
 * Checks sign-in at start: the init request, the profile, economy and access token it installs,
 * and the credentials written to disk. A refused sign-in is produced by saving a wrong password
 * and restarting from the application start scene. The test then reads the requests recorded since
 * the mark.
 */
using System.Linq;
using Xunit;

/// <summary>Start and sign in.</summary>
public class StartTests
{
	/// The credentials as a new start reads them from the saved file.
	static void AssertSaved(DataManager.CredentialsManager credentials)
	{
		// A new manager reads from the saved file, so a matching name and password prove the file
		// holds them.
		DataManager.CredentialsManager saved = new DataManager.CredentialsManager();
		Assert.Equal(credentials.Name, saved.Name);
		Assert.Equal(credentials.Password, saved.Password);
	}

	[Fact]
	public void StartSignsInInstallsProfileAndEconomyAndSavesCredentials()
	{
		GameRun.Start();
		// Mark 0 covers every request since the run started.
		Assert.True(GameRun.Reached(0, "POST /v4/init"));

		DataManager.CredentialsManager credentials = Singleton.DataManager.Credentials;
		PlayerJSONProfile profile = Singleton.DataManager.ProfileManager.JSONData;
		Assert.True(profile.IsLogIn);
		Assert.Equal(credentials.Name, profile.userId);
		// The credential id is the _id of the server's profile.
		Assert.Equal(GameRun.Server.Profile(credentials.Name)["_id"].ToString(), credentials.Id);
		Assert.Equal(5, Singleton.DataManager.BalconomyManager.Data.economy.playerSearchCost);
		Assert.False(string.IsNullOrEmpty(Singleton.ServerManager.UserAccessToken));

		Assert.False(string.IsNullOrEmpty(credentials.Password));
		AssertSaved(credentials);
	}

	[Fact]
	public void RefusedSignInClearsCredentialsAndSignsInAgain()
	{
		GameRun.Start();
		DataManager.CredentialsManager credentials = Singleton.DataManager.Credentials;
		string name = credentials.Name;
		// Only the password is changed, to a value the server refuses; IsSecured is passed through
		// unchanged.
		credentials.ModifyCloudCredentials(null, null, null, "wrong", credentials.IsSecured, string.Empty);
		// Saved so the restart signs in with the wrong password.
		credentials.Save();

		// A restart (as ServerManager.ResetApplication asks it) signs in with what is saved.
		int mark = GameRun.Mark();
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_APPLICATION_START);
		Assert.True(GameRun.RunUntil(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_APPLICATION_START, 60));
		// The limit of 1200 covers the whole sign-in, the retry and the load of MAIN.
		Assert.True(GameRun.RunUntil(StartScene.IsMainLoaded, 1200), "MAIN was not loaded again");

		// Two init requests are expected: the first with the saved name and the wrong password,
		// the second with both fields empty after the refusal cleared them.
		string[] inits = GameRun.Requests(mark).Where(r => r.StartsWith("POST /v4/init")).ToArray();
		Assert.Equal(2, inits.Length);
		Assert.Contains("\"userId\":\"" + name + "\"", inits[0]);
		Assert.Contains("\"password\":\"wrong\"", inits[0]);
		Assert.Contains("\"userId\":\"\"", inits[1]);
		Assert.Contains("\"password\":\"\"", inits[1]);

		// The retry produced new credentials, and both the profile and the saved file follow them.
		Assert.NotEqual(name, credentials.Name);
		Assert.NotEqual("wrong", credentials.Password);
		Assert.Equal(credentials.Name, Singleton.DataManager.ProfileManager.JSONData.userId);
		AssertSaved(credentials);
		// The backup copy holds the cleared credentials now; leave it as a normal start does.
		credentials.Save();
	}
}
