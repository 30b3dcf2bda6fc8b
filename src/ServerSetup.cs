using UnityEngine;

/// <summary>
/// Resolves the backend host, API version and tokens. The host and API token are computed on first
/// use and cached.
/// </summary>
public static class ServerSetup
{
	private static string encryptedApiToken = "ENCRYPTED_API_TOKEN_PLACEHOLDER";
	private static string hostname = string.Empty;
	
	private static string apiToken;
	private static string userToken;
	

	public static string Hostname
	{
		get
		{
			// The host is chosen once, on the first read, and reused afterwards.
			if (hostname == string.Empty)
				hostname = GetServerHostname();

			return hostname;
		}
	}

	public static string ApiVersion
	{
		get{ return "v4"; }
	}

	public static string ApiToken
	{
		get
		{
			// Decrypted on first access, then cached.
			if (string.IsNullOrEmpty (apiToken) == true)
				apiToken = Usefull.Crypto.DecryptFromBase64String(encryptedApiToken);

			return apiToken;
		}
	}

	public static string UserToken
	{
		// Never returns null. An unset token reads as an empty string.
		get { if(userToken == null) userToken = string.Empty; return userToken; }
		set { userToken = value; }
	}
	private static string GetServerHostname()
	{
		// A server named in the application settings stands before the game's own hosts.
		if (!IsThisAProductionServer())
		{
			return GetSettingsHostname();
		}

		if (IsThisAProductionServer())
		{
			return "https://production.castle-api.example";
		}
		else
		{
			return "https://testing.castle-api.example";
		}
	}

	/// <summary>
	/// False when the application settings name a server (a local or test one, reached over plain
	/// http); ServerRequest takes its scheme from this.
	/// </summary>
	public static bool IsThisAProductionServer()
	{
		return string.IsNullOrEmpty(GetSettingsHostname());
	}

	private static string GetSettingsHostname()
	{
		return Singleton.ApplicationSettings != null ? Singleton.ApplicationSettings.GetString(ApplicationSettingsManager.Settings.m_serverHost, null) : null;
	}
	
}
