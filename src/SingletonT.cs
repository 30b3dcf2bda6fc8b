using System;
using System.Reflection;

/// <summary>
/// Singleton&lt;T&gt;.Instance is the service of type T that Singleton exposes, e.g.
/// Singleton&lt;TextManager&gt;.Instance is Singleton.TextManager. The property is found once per
/// type, by its type.
/// </summary>
public static class Singleton<T> where T : class
{
	private static readonly PropertyInfo _serviceProperty = Array.Find(typeof(Singleton).GetProperties(BindingFlags.Public | BindingFlags.Static), x => x.PropertyType == typeof(T));

	public static T Instance
	{
		get { return (T)_serviceProperty.GetValue(null, null); }
	}
}
