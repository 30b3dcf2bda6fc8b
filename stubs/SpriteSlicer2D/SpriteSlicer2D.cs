// Stand-in for the Sprite Slicer 2D library: SpriteSlicer2D. Plain: nothing is cut, so no slice
// info is added to the caller's list and the sprite is left as it was.
using System.Collections.Generic;
using UnityEngine;

public static class SpriteSlicer2D
{
	public static void SliceSprite(Vector3 worldStartPoint, Vector3 worldEndPoint, GameObject sprite, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo)
	{
	}

	public static void ExplodeSprite(GameObject sprite, int numCuts, float minCutArea, bool destroySlicedObjects, ref List<SpriteSlicer2DSliceInfo> slicedObjectInfo)
	{
	}
}
