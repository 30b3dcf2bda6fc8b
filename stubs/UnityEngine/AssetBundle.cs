// Stand-in for the Unity engine: UnityEngine.AssetBundle. A bundle holds the bytes it was made
// from; the engine's assets inside cannot be rebuilt, so it yields none.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		byte[] _bytes;

		AssetBundle(byte[] bytes) { _bytes = bytes; }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null || binary.Length == 0 ? null : new AssetBundle(binary);
		}

		public Object LoadAsset(string name) { return null; }
		public Object[] LoadAllAssets() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			_bytes = null;
		}
	}
}
