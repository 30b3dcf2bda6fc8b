using System.Collections.Generic;
using System.IO;

public partial class DataManager
{
	/// <summary>
	/// Queries on the bundle list (PathData.BundleConfigXMLPath). A bundle is either embedded in the
	/// application or downloaded, and is found by its file name whatever path or address is given.
	/// </summary>
	public partial class BundlesDataManager
	{
		public bool UsesAssetBundles()
		{
			return Data.BundlesList.Count > 0;
		}

		public bool UsesDownloadableBundles()
		{
			return GetBundlesOfDownloadableBundles().Count > 0;
		}

		public List<BundleCRCData> GetBundlesOfDownloadableBundles()
		{
			return Data.BundlesList.FindAll(x => !x.IsEmbedded);
		}

		public bool IsBundleEmbedded(string bundlePath)
		{
			BundleCRCData bundle = FindBundle(bundlePath);
			return bundle != null && bundle.IsEmbedded;
		}

		public bool IsBundleDownloadable(string bundlePath)
		{
			BundleCRCData bundle = FindBundle(bundlePath);
			return bundle != null && !bundle.IsEmbedded;
		}

		private BundleCRCData FindBundle(string bundlePath)
		{
			string fileName = Path.GetFileName(bundlePath);
			return Data.BundlesList.Find(x => x.File == fileName);
		}
	}
}
