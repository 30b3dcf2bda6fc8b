// Stand-in for the Unity engine: UnityEngine.AssetBundle. A bundle is read from its file (or given
// bytes) and holds them; the engine's assets inside cannot be rebuilt, so it yields none.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		byte[] _bytes;

		AssetBundle(string bundleName, byte[] bytes)
		{
			name = bundleName;
			_bytes = bytes;
		}

		// Null when the file is missing or empty, as in the engine.
		public static AssetBundle LoadFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
			byte[] data = File.ReadAllBytes(path);
			return data.Length == 0 ? null : new AssetBundle(Path.GetFileName(path), data);
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null || binary.Length == 0 ? null : new AssetBundle(string.Empty, binary);
		}

		public bool Contains(string name) { return false; }
		public Object LoadAsset(string name) { return null; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public Object[] LoadAllAssets() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			_bytes = null;
		}
	}
}
