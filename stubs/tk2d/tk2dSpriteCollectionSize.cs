// Stand-in for the 2D Toolkit (tk2d) library: tk2dSpriteCollectionSize, how texture pixels map to
// local units when a collection is built at runtime (Explicit: orthoSize units cover half of
// targetHeight pixels).
public class tk2dSpriteCollectionSize
{
	public float orthoSize = 1f;
	public float height = 2f;

	public static tk2dSpriteCollectionSize Explicit(float orthoSize, float targetHeight)
	{
		return new tk2dSpriteCollectionSize { orthoSize = orthoSize, height = targetHeight };
	}

	/// Local units per pixel.
	public float UnitsPerPixel { get { return orthoSize / (height * 0.5f); } }
}
