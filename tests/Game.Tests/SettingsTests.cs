/*
 * Exercises the files the data managers write: application settings with their built-in default,
 * temporary data saved encrypted with a backup, and credentials with a backup copy and an
 * encrypted form. Each step damages or removes a file, then reads it through a newly built
 * manager. That way the result comes from disk and not from the singleton's memory. The files are
 * written back afterwards so the shared managers stay usable.
 */
using System.IO;
using Xunit;

/// <summary>Application settings, temporary data and credentials files.</summary>
public class SettingsTests
{
	[Fact]
	public void SettingsTemporaryDataAndCredentialsAreSavedAndReadBack()
	{
		GameRun.Start();

		// The saved settings file wins over the built-in default; without it the default is read.
		string settingsFile = DataManager.PathData.ApplicationSettingsFilePath;
		string savedSettings = File.ReadAllText(settingsFile);
		string host = Singleton.ApplicationSettings.GetString(ApplicationSettingsManager.Settings.m_serverHost, null);
		// The current host appears quoted in the saved file, so it was read from there.
		Assert.Contains("\"" + host + "\"", savedSettings);
		File.Delete(settingsFile);
		// Built while the settings file is absent; the file is put back right after
		// initialization.
		ApplicationSettingsManager builtIn = new ApplicationSettingsManager();
		builtIn.Initialize();
		File.WriteAllText(settingsFile, savedSettings);
		Assert.Equal("SD", builtIn.GetString(ApplicationSettingsManager.Settings.m_qualitySettings, null));
		Assert.NotEqual(host, builtIn.GetString(ApplicationSettingsManager.Settings.m_serverHost, host));

		// Temporary data: saved encrypted with the previous file as backup, read back by a new manager.
		DataManager.TemporaryDataManager temporary = Singleton.DataManager.TemporaryManager;
		temporary.Writer.SetLastDefeatedUserId("first");
		temporary.SaveImmediatelyTemporaryData();
		temporary.Writer.SetLastDefeatedUserId("second");
		temporary.SaveImmediatelyTemporaryData();
		// After the second save, the encrypted file holds no plain "second".
		Assert.DoesNotContain("second", File.ReadAllText(DataManager.PathData.TemporaryDataFilePathEcr));
		// Damaging the current file makes a fresh load fall back to the backup, which holds the
		// previous save, "first".
		File.WriteAllText(DataManager.PathData.TemporaryDataFilePathEcr, "damaged");
		Assert.Equal("first", LoadTemporary().Viewer.GetLastDefeatedUserId());
		// Saving again writes a good current file, which a fresh load then reads.
		temporary.SaveImmediatelyTemporaryData();
		Assert.Equal("second", LoadTemporary().Viewer.GetLastDefeatedUserId());
		// Cleared so the saved id does not carry over into other tests.
		temporary.Writer.SetLastDefeatedUserId(string.Empty);
		temporary.SaveImmediatelyTemporaryData();

		// Credentials saved at sign-in, with a backup; a damaged file is restored from the backup.
		string id = Singleton.DataManager.Credentials.Id;
		Assert.False(string.IsNullOrEmpty(id));
		Assert.True(File.Exists(DataManager.PathData.CredentialsDataFileCopy));
		// Saving again copies the saved credentials over the backup first.
		Singleton.DataManager.Credentials.Save();
		// An unclosed root element cannot be parsed, so the new manager takes the id from the
		// backup and writes the main file again.
		File.WriteAllText(DataManager.PathData.CredentialsDataFile, "<credentialsRoot");
		Assert.Equal(id, new DataManager.CredentialsManager().Id);
		Assert.Contains(id, File.ReadAllText(DataManager.PathData.CredentialsDataFile));
	}

	[Fact]
	public void EncryptedCredentialsAreReadAndSavedAgainAsPlainXml()
	{
		GameRun.Start();
		string plain = File.ReadAllText(DataManager.PathData.CredentialsDataFile);
		// Parsed with NO_ENCRYPTION because the saved file is plain XML.
		DataStructures.CredentialsRootData data = XMLSerializer.DeserializeFromXMLString<DataStructures.CredentialsRootData>(plain, Usefull.Crypto.ECryptoKey.NO_ENCRYPTION);
		try
		{
			File.Delete(DataManager.PathData.CredentialsDataFile);
			File.Delete(DataManager.PathData.CredentialsDataFileCopy);
			// Only the encrypted file remains, written with DEFAULT_KEY.
			XMLSerializer.SerializeToXML(data, DataManager.PathData.CredentialsDataFileEcr, Usefull.Crypto.ECryptoKey.DEFAULT_KEY);
			Assert.Equal(data.CloudCredentials.id, new DataManager.CredentialsManager().Id);
			// Reading the encrypted file removes it and saves the credentials as plain XML again,
			// which the copy shows.
			Assert.False(File.Exists(DataManager.PathData.CredentialsDataFileEcr));
			Assert.Contains(data.CloudCredentials.id, File.ReadAllText(DataManager.PathData.CredentialsDataFileCopy));
		}
		finally
		{
			File.WriteAllText(DataManager.PathData.CredentialsDataFile, plain);
		}
	}

	/// <summary>
	/// A separate manager loaded lazily from disk, so the assertions see what was saved and not the
	/// shared manager's memory.
	/// </summary>
	static DataManager.TemporaryDataManager LoadTemporary()
	{
		DataManager.TemporaryDataManager manager = new DataManager.TemporaryDataManager();
		manager.LazyLoadTemporaryData();
		return manager;
	}
}
