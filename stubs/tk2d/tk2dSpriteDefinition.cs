// Stand-in for the 2D Toolkit (tk2d) library: tk2dSpriteDefinition, one sprite of a collection.
// boundsData and untrimmedBoundsData hold { center, size } in local units; uvs holds the four
// corners (lower left, lower right, upper left, upper right).
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public enum FlipMode { None, Tk2d }

	public string name = string.Empty;
	public Vector3[] boundsData = new Vector3[2];
	public Vector3[] untrimmedBoundsData = new Vector3[2];
	// Local units per texture pixel. A new definition counts one unit per pixel.
	public Vector2 texelSize = new Vector2(1f, 1f);
	public Vector2[] uvs = new Vector2[4];
	public FlipMode flipped = FlipMode.None;

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
	}
}
