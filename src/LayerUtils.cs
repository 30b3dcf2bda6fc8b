using UnityEngine;

/// <summary>
/// Layer helpers for whole hierarchies.
/// </summary>
public static class LayerUtils
{
	/// <summary>
	/// Puts the object and every object under it on the layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject gameObject, int layer)
	{
		gameObject.layer = layer;

		Transform parent = gameObject.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			SetLayerRecursively(parent.GetChild(i).gameObject, layer);
		}
	}
}
