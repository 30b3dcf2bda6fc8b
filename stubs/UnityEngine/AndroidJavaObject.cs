// Stand-in for the Unity engine: UnityEngine.AndroidJavaObject and AndroidJavaClass, the bridge to
// Android's Java classes. There is no Java here: calls do nothing and return the type's default, and
// the raw object is the null pointer.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
