/// <summary>
/// Application settings, read once at start from XML: the file saved under the persistent data path
/// when there is a readable one, else the default built into the game. A setting is looked up by
/// its name in Settings; one missing from both gives the caller's default.
/// </summary>
public class ApplicationSettingsManager
{
	/// <summary>
	/// The prefix tells where a setting is kept: b_ a flag in the int list (0 or 1), m_ a string.
	/// m_serverHost names the game server to use instead of the production one.
	/// m_bundlesHost names the host to download bundles from instead of the game's own.
	/// </summary>
	public enum Settings
	{
		b_showMemInfo,
		m_qualitySettings,
		m_serverHost,
		m_bundlesHost
	}

	private DataStructures.ApplicationSettingsData _settingsData;

	public void Initialize()
	{
		_settingsData = null;

		if (System.IO.File.Exists(DataManager.PathData.ApplicationSettingsFilePath))
		{
			_settingsData = XMLSerializer.DeserializeFromXMLFile<DataStructures.ApplicationSettingsData>(DataManager.PathData.ApplicationSettingsFilePath, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
		}

		if (_settingsData == null)
		{
			_settingsData = XMLSerializer.DeserializeFromXMLTextAsset<DataStructures.ApplicationSettingsData>(DataManager.PathData.ApplicationSettingsDefaultFilePath, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
		}

		if (_settingsData == null)
		{
			DebugUtils.LogError("No application settings could be read, defaults are used");
			_settingsData = new DataStructures.ApplicationSettingsData();
		}
	}

	public bool GetBool(Settings setting, bool defaultValue)
	{
		if (_settingsData.Ints != null)
		{
			DataStructures.ApplicationSettingsDataTypeInt entry = _settingsData.Ints.Find(x => x.key == setting.ToString());
			if (entry != null)
			{
				return entry.value != 0;
			}
		}
		return defaultValue;
	}

	public string GetString(Settings setting, string defaultValue)
	{
		if (_settingsData.Strings != null)
		{
			DataStructures.ApplicationSettingsDataTypeString entry = _settingsData.Strings.Find(x => x.key == setting.ToString());
			if (entry != null)
			{
				return entry.value;
			}
		}
		return defaultValue;
	}
}
