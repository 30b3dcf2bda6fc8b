/// <summary>
/// Keeps the player's sign-in in the platform's cloud key store (iCloud on iOS). This build has no
/// such store: nothing is ever being synchronized and the credentials stay in the local
/// credentials file that CredentialsManager writes.
/// </summary>
public static class iCloudHelper
{
	/// <summary>
	/// True while credentials are being pulled from the cloud store; the start waits for it.
	/// </summary>
	public static bool DuringSync
	{
		get { return false; }
	}

	public static void SaveCredentials(string name, string password, string id, bool isFacebookUser, bool isSecured)
	{
		DebugUtils.Log("iCloudHelper: no cloud key store on this platform, credentials of " + name + " kept locally only");
	}
}
