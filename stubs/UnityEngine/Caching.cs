// Stand-in for the Unity engine: UnityEngine.Caching, the record of downloaded asset bundles by url
// and version. Entries are added by the download (WWW.LoadFromCacheOrDownload) through Store.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Caching
	{
		static readonly Dictionary<string, HashSet<int>> s_Cached = new Dictionary<string, HashSet<int>>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			HashSet<int> versions;
			return url != null && s_Cached.TryGetValue(url, out versions) && versions.Contains(version);
		}

		public static bool MarkAsUsed(string url, int version) { return IsVersionCached(url, version); }

		public static bool CleanCache()
		{
			s_Cached.Clear();
			return true;
		}

		internal static void Store(string url, int version)
		{
			if (url == null) return;
			HashSet<int> versions;
			if (!s_Cached.TryGetValue(url, out versions)) s_Cached[url] = versions = new HashSet<int>();
			versions.Add(version);
		}
	}
}
