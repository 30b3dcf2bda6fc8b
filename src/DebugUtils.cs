using UnityEngine;

/// <summary>
/// Logging used by the whole game; every call goes to the engine log.
/// </summary>
public static class DebugUtils
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}

	/// <summary>
	/// Names from the root down to the object, joined by the separator, e.g. "Popups->Shop->Label".
	/// </summary>
	public static string GetFullPathForObject(Transform objectTransform, string separator)
	{
		string path = objectTransform.name;
		for (Transform parent = objectTransform.parent; parent != null; parent = parent.parent)
		{
			path = parent.name + separator + path;
		}
		return path;
	}
}
