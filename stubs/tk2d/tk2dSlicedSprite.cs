// Stand-in for the 2D Toolkit (tk2d) library: tk2dSlicedSprite, a nine-sliced sprite stretched to
// dimensions (pixels). Plain: it keeps its dimensions and left border and gives bounds from them.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public float borderLeft = 0.2f;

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
