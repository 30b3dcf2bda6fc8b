// Stand-in for the Unity engine: UnityEngine.Resources. Text assets are read from the program's
// Resources folder, <path>.(txt|xml|json|bytes|csv|…); an asset registered by the host or a
// test (EngineLoop.RegisterResource) is returned as it is; any other asked type is a blank
// placeholder of that type (a GameObject prefab for GameObject or Object). Loads are cached.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string s_Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<Object> s_Loaded = new HashSet<Object>(ReferenceEqualityComparer.Instance);

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			path = Normalize(path);
			string key = path + "|" + type.FullName;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && !cached.m_Destroyed) return cached;

			Object asset = FromRegistered(path, type);
			if ((object)asset == null && type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null)
				{
					asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = LastSegment(path);
				}
			}
			if ((object)asset == null)
			{
				if (type == typeof(TextAsset)) return null;
				// When nothing is registered or found, a new blank object of the asked type is
				// returned. Unity's Resources.Load returns null for a missing asset, and this stub
				// still does so for TextAsset requests.
				asset = Placeholder(path, type);
				if ((object)asset == null) return null;
			}
			s_Cache[key] = asset;
			s_Loaded.Add(asset);
			return asset;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			ResourceRequest r = new ResourceRequest();
			// The asset is loaded at once, and the request is already done when it is returned,
			// where Unity loads in the background and completes the request on a later frame.
			r.m_Asset = Load(path, typeof(Object));
			r.Complete();
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			// Nothing is unloaded here; the operation is only marked complete, where Unity frees
			// assets that nothing references.
			op.Complete();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload) { Forget(assetToUnload); }

		public static Object GetBuiltinResource(Type type, string path)
		{
			Object o = EngineLoop.CreateObject(type) as Object;
			if ((object)o != null) o.name = Path.GetFileNameWithoutExtension(path);
			return o;
		}

		// Every object of the type, active or not, in a scene or a prefab or loaded.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> all = EngineLoop.AllObjects(type);
			if (!typeof(Object).IsAssignableFrom(type)) return all.ToArray();
			Array arr = Array.CreateInstance(type, all.Count);
			for (int i = 0; i < all.Count; i++) arr.SetValue(all[i], i);
			return (Object[])arr;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }

		// ---- internals ----

		internal static void Register(string path, Object asset)
		{
			path = Normalize(path);
			if ((object)asset == null) s_Registered.Remove(path);
			else s_Registered[path] = asset;
			List<string> stale = new List<string>();
			foreach (string k in s_Cache.Keys) if (k.StartsWith(path + "|", StringComparison.OrdinalIgnoreCase)) stale.Add(k);
			foreach (string k in stale) s_Cache.Remove(k);
		}

		internal static bool IsLoadedAsset(Object o) { return s_Loaded.Contains(o); }

		internal static void Forget(Object o)
		{
			if ((object)o == null || !s_Loaded.Remove(o)) return;
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_Cache) if (ReferenceEquals(kv.Value, o)) keys.Add(kv.Key);
			foreach (string k in keys) s_Cache.Remove(k);
		}

		static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

		static string LastSegment(string path)
		{
			int i = path.LastIndexOf('/');
			return i < 0 ? path : path.Substring(i + 1);
		}

		static Object FromRegistered(string path, Type type)
		{
			Object o;
			if (!s_Registered.TryGetValue(path, out o) || o.m_Destroyed) return null;
			if (type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if ((object)go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			string name = LastSegment(path);
			if (type == typeof(Object) || type == typeof(GameObject)) return EngineLoop.CreatePrefab(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				return EngineLoop.CreatePrefab(name).AddComponent(type);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			Object o = EngineLoop.CreateObject(type) as Object;
			if ((object)o != null) o.name = name;
			return o;
		}

		// The file for a resource path, with a text extension; names match case-insensitively as
		// the engine's packed resources do.
		static string FindFile(string path)
		{
			string root = s_Root;
			if (!Directory.Exists(root)) return null;
			foreach (string ext in s_TextExtensions)
			{
				string exact = Path.Combine(root, path + ext);
				if (File.Exists(exact)) return exact;
			}
			string[] parts = path.Split('/');
			string dir = root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string next = null;
				foreach (string d in Directory.GetDirectories(dir))
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (next == null) return null;
				dir = next;
			}
			string last = parts[parts.Length - 1];
			foreach (string ext in s_TextExtensions)
				foreach (string f in Directory.GetFiles(dir))
					if (string.Equals(Path.GetFileName(f), last + ext, StringComparison.OrdinalIgnoreCase)) return f;
			return null;
		}
	}
}
