/*
 * Holds the settings for building one curtain quad: its material, whether its UVs animate, the
 * quad's size and offset, and whether the texture is turned 90 degrees counterclockwise. The short
 * constructor gives a unit-sized quad at zero offset with no rotation.
 */
using UnityEngine;

public struct CurainElementInitDesc
{
    public Material Material { get; private set; }
    public bool UvAnimated { get; private set; }
    public Vector2 MeshSize { get; set; }
    public Vector2 MeshOffsetFromBottomLeft { get; private set; }
    public bool Reorient90ccw { get; private set; }

    /// <summary>
    /// Chaining to this() zero-initialises the struct first, which older C# versions require before
    /// auto-property setters may be called in a struct constructor.
    /// </summary>
    public CurainElementInitDesc(Material mat, Vector2 meshSize, Vector2 meshOffsetFromBottomLeft, bool uvAnimated = false, bool reorient90ccw = false)
        : this()
    {
        UvAnimated = uvAnimated;
        Material = mat;
        MeshSize = meshSize;
        MeshOffsetFromBottomLeft = meshOffsetFromBottomLeft;
        Reorient90ccw = reorient90ccw;
    }

    public CurainElementInitDesc(Material mat, bool uvAnimated = false)
        : this()
    {
        UvAnimated = uvAnimated;
        Material = mat;
        MeshSize = Vector2.one;
        MeshOffsetFromBottomLeft = Vector2.zero;
        Reorient90ccw = false;
    }


}
