// Stand-in for the Sprite Slicer 2D library: SpriteSlicer2DSliceInfo, the pieces of one sliced
// object.
using System.Collections.Generic;
using UnityEngine;

public class SpriteSlicer2DSliceInfo
{
	public List<GameObject> ChildObjects = new List<GameObject>();
}
