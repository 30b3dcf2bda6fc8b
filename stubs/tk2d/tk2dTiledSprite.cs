// Stand-in for the 2D Toolkit (tk2d) library: tk2dTiledSprite, a sprite repeated over dimensions
// (pixels). Plain: it keeps its dimensions and gives bounds from them.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}

	public override Bounds GetBounds()
	{
		return GetDimensionBounds(_dimensions);
	}
}
