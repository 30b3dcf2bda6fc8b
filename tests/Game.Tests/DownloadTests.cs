using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DownloadTests
{
	// Points the program at a bundle list and a bundles host, read again the way the code reads them
	// (the list from the resources, the host from the saved application settings), and starts the
	// required downloads over.
	static void UseBundles(string bundleList, string settingsXml)
	{
		EngineLoop.RegisterResource(DataManager.PathData.BundleConfigXMLPath, bundleList == null ? null : new TextAsset(bundleList));
		typeof(DataManager.BundlesDataManager).GetField("_data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Singleton.DataManager.Bundles, null);
		File.WriteAllText(DataManager.PathData.ApplicationSettingsFilePath, settingsXml);
		Singleton.ApplicationSettings.Initialize();
		Singleton.RequiredDownloadsManager.Initialize();
	}

	[Fact]
	public void RequiredBundlesAreFetchedAndCachedWithProgress()
	{
		GameRun.Start();
		string host = Path.Combine(Path.GetTempPath(), "bundles-" + Guid.NewGuid().ToString("N"));
		string folder = Path.Combine(host, "666", new BundlesDownloader().GetBuildTargetInRuntime(), BundlesDownloader.BUNDLE_VERSION.ToString());
		Directory.CreateDirectory(folder);
		foreach (string bundle in new[] { "menu.unity3d", "menu_hd.unity3d" })
			using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, bundle), ZipArchiveMode.Create))
				zip.CreateEntry("atlas.txt");
		string settings = File.ReadAllText(DataManager.PathData.ApplicationSettingsFilePath);
		int completed = 0;
		Action onCompleted = () => completed++;
		Singleton.RequiredDownloadsManager.OnAllDownloadsCompleted += onCompleted;
		try
		{
			// An HD bundle is left out on an SD device, a missing one is not cached, an embedded one is not fetched.
			UseBundles("<bundleChecksums><bundles><bundle file=\"menu.unity3d\" /><bundle file=\"menu_hd.unity3d\" bundleType=\"hd\" />" +
				"<bundle file=\"level.unity3d\" /><bundle file=\"shared.unity3d\" embedded=\"true\" /></bundles></bundleChecksums>",
				settings.Replace("</listString>", "<string key=\"m_bundlesHost\" value=\"" + new Uri(host).AbsoluteUri + "\" /></listString>"));
			Assert.True(Singleton.RequiredDownloadsManager.IsDownloading);
			Assert.Equal(0f, Singleton.RequiredDownloadsManager.GetProgress());
			Assert.True(GameRun.RunUntil(() => completed > 0, 300));

			Assert.False(Singleton.RequiredDownloadsManager.IsDownloading);
			Assert.Equal(1f, Singleton.RequiredDownloadsManager.GetProgress());
			string url = new Uri(folder).AbsoluteUri + "/";
			Assert.True(Caching.IsVersionCached(url + "menu.unity3d", BundlesDownloader.BUNDLE_VERSION));
			Assert.False(Caching.IsVersionCached(url + "menu_hd.unity3d", BundlesDownloader.BUNDLE_VERSION));
			Assert.False(Caching.IsVersionCached(url + "level.unity3d", BundlesDownloader.BUNDLE_VERSION));
			Assert.False(Caching.IsVersionCached(url + "shared.unity3d", BundlesDownloader.BUNDLE_VERSION));
		}
		finally
		{
			Singleton.RequiredDownloadsManager.OnAllDownloadsCompleted -= onCompleted;
			UseBundles(null, settings);
			Directory.Delete(host, true);
		}
		Assert.Equal(1, completed);
	}
}
