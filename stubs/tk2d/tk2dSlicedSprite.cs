// Stand-in for the 2D Toolkit (tk2d) library: tk2dSlicedSprite, a nine-sliced sprite stretched to
// dimensions (pixels). Plain: it keeps its dimensions, anchor and borders and gives bounds from them.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public float borderTop = 0.2f;
	public float borderBottom = 0.2f;
	public float borderLeft = 0.2f;
	public float borderRight = 0.2f;

	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] private Anchor _anchor = Anchor.LowerLeft;

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}

	public Anchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	public override Bounds GetBounds()
	{
		return GetDimensionBounds(_dimensions, _anchor);
	}

	public override Bounds GetUntrimmedBounds()
	{
		return GetDimensionBounds(_dimensions, _anchor);
	}
}
