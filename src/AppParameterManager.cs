using UnityEngine;

/// <summary>
/// Reads the parameters the application was opened with. A link that starts or resumes the game
/// leaves its query in PlayerPrefs under "urlparameters"; ApplicationStart deletes the key once the
/// game has started.
/// </summary>
public class AppParameterManager
{
	private const string URL_PARAMETERS_KEY = "urlparameters";

	public void Initialize()
	{
		ReadUrlParameters();
	}

	public void OnApplicationPause(bool pause)
	{
		// A link can also bring the application back from the background.
		if (!pause)
		{
			ReadUrlParameters();
		}
	}

	private void ReadUrlParameters()
	{
		string urlParameters = PlayerPrefs.GetString(URL_PARAMETERS_KEY, string.Empty);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			DebugUtils.Log("Application opened with parameters: " + urlParameters);
		}
	}
}
