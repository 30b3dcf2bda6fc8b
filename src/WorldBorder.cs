/*
 * Builds and maintains a single flat mesh that frames a rectangular playfield. It has a band
 * BORDERTHICKNESS wide around the rectangle and, outside that band, a wider skirt reaching to four
 * far corners. Start fills the vertex, UV and index arrays for a default 1×1 rectangle and hands
 * them to a new mesh. When the playfield changes, OnChangeSizeBegin marks which sides moved
 * compared with the stored rectangle, OnChangeSize rewrites and uploads only the vertices touching
 * those sides, and OnChangeSizeEnd stores the new rectangle. The three must therefore be called in
 * that order, and only after Start.
 */
using UnityEngine;

public class WorldBorder : MonoBehaviour
{
    private enum BorderSide
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
    }

    /// <summary>
    /// Every vertex lies in the plane z = 0.
    /// </summary>
    const float ZDEPTH = 0f;
    /// <summary>
    /// Width of the inner band, in the units of the playfield rectangle.
    /// </summary>
    const float BORDERTHICKNESS = 10f;
    /// <summary>
    /// Added on top of the band, so the far skirt corners lie BORDERTHICKNESS + ADDITIONALTHICKNESS
    /// = 50 units outside the playfield corner on both axes.
    /// </summary>
    const float ADDITIONALTHICKNESS = 40f;

    /// <summary>
    /// Created in Start; OnChangeSize writes to it, so it must not run before Start.
    /// </summary>
    private Mesh _mesh;

    /// <summary>
    /// The rectangle the current vertices were built from: OnChangeSizeBegin compares against it
    /// and OnChangeSizeEnd replaces it.
    /// </summary>
    private Rect _prevPlayfield = new Rect(0, 0, 1f, 1f);

    /// <summary>
    /// One flag per BorderSide, indexed by the enum's integer value, set in OnChangeSizeBegin and
    /// read in OnChangeSize.
    /// </summary>
    private bool[] _SidesToRecalculate = new bool[ 4 ];

    /// <summary>
    /// Vertex 0 to 3 run left to right along the band's top edge, 4 and 5 go down its right edge, 6
    /// to 9 run right to left along its bottom edge, and 10 and 11 go up its left edge, so 0 to 11
    /// form a clockwise ring. Vertex 12 to 15 are the playfield corners (top-left, top-right,
    /// bottom-right, bottom-left), and 16 to 19 are the far skirt corners in the same order.
    /// </summary>
    private Vector3[] _vertices = new Vector3[ 20 ];
    private Vector2[] _uv = new Vector2[ 20 ];
    /// <summary>
    /// Holds 33 triangles, 16 for the band and 17 for the skirt, which fill all 99 slots.
    /// </summary>
    private int[] _indices = new int[ 99 ];

    void Start()
    {
        // Indices do not depend on the rectangle, so they are generated once; later changes only
        // move vertices.
        _GenerateIndices();
        _GenerateVerts( _prevPlayfield );

        // Vertices are assigned before triangles because Unity rejects triangles that reference
        // vertices the mesh does not have yet.
        _mesh = new Mesh();
        _mesh.vertices = _vertices;
        _mesh.uv = _uv;
        _mesh.triangles = _indices;

        this.GetComponent< MeshFilter >().mesh = _mesh;
    }

    void OnChangeSizeBegin( Rect playfieldRect )
    {
        // A side is marked when its coordinate differs from the stored rectangle. Example: going
        // from the initial (0,0,1,1) to x 0, y 0, width 100, height 50 leaves xMin and yMin at 0,
        // so only RIGHT and TOP are marked.
        _SidesToRecalculate[ ( int ) BorderSide.LEFT   ] = !( playfieldRect.xMin == _prevPlayfield.xMin );
        _SidesToRecalculate[ ( int ) BorderSide.RIGHT  ] = !( playfieldRect.xMax == _prevPlayfield.xMax );
        _SidesToRecalculate[ ( int ) BorderSide.TOP    ] = !( playfieldRect.yMax == _prevPlayfield.yMax );
        _SidesToRecalculate[ ( int ) BorderSide.BOTTOM ] = !( playfieldRect.yMin == _prevPlayfield.yMin );
    }

    void OnChangeSizeEnd( Rect playfieldRect )
    {
        // Without this, the next Begin would compare against an outdated rectangle and mark the
        // wrong sides.
        _prevPlayfield = playfieldRect;
    }

    /// <summary>
    /// Each vertex depends on one x and one y coordinate, and it is rewritten by the block of every
    /// side whose coordinate it uses. Vertex 0 uses xMin and yMax, so the LEFT and TOP blocks both
    /// set it, to the same value. Vertices of unmarked sides keep their old positions, which still
    /// match because those coordinates did not change.
    /// </summary>
    void OnChangeSize( Rect playfieldRect )
    {
        if( _SidesToRecalculate[ ( int ) BorderSide.LEFT   ] == true )
        {
            // LEFT covers every vertex on x = xMin - BORDERTHICKNESS or x = xMin, plus the two
            // left skirt corners.
            _vertices[  0 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  1 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  8 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[  9 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[ 10 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH );
            _vertices[ 11 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 12 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 15 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin                  , ZDEPTH );

            // With xMin 0 and yMax 50, vertex 16 lands at (-50, 100).
            _vertices[ 16 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH );
            _vertices[ 19 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH );
        }

        if( _SidesToRecalculate[ ( int ) BorderSide.RIGHT  ] == true )
        {
            // RIGHT covers every vertex on x = xMax or x = xMax + BORDERTHICKNESS, plus the two
            // right skirt corners. Continuing the example, xMax 100 and yMax 50 put vertex 3 at
            // (110, 60).
            _vertices[  2 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  3 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  4 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH );
            _vertices[  5 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH );
            _vertices[  6 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[  7 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[ 13 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 14 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin                  , ZDEPTH );

            _vertices[ 17 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH );
            _vertices[ 18 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH );
        }

        if( _SidesToRecalculate[ ( int ) BorderSide.TOP    ] == true )
        {
            // TOP covers every vertex whose y is yMax or yMax + BORDERTHICKNESS, plus the two
            // upper skirt corners.
            _vertices[  0 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  1 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  2 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  3 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH );
            _vertices[  4 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 11 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 12 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax                  , ZDEPTH );
            _vertices[ 13 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax                  , ZDEPTH );

            _vertices[ 16 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH );
            _vertices[ 17 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH );
        }

        if( _SidesToRecalculate[ ( int ) BorderSide.BOTTOM ] == true )
        {
            // BOTTOM covers every vertex whose y is yMin or yMin - BORDERTHICKNESS, plus the two
            // lower skirt corners.
            _vertices[  5 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH );
            _vertices[  6 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[  7 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[  8 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[  9 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH );
            _vertices[ 10 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH );
            _vertices[ 14 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin                  , ZDEPTH );
            _vertices[ 15 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin                  , ZDEPTH );

            _vertices[ 18 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH );
            _vertices[ 19 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH );
        }

        // Only positions are uploaded again, and UVs and triangles stay as built in Start. Bounds
        // are recomputed so that culling follows the new extent.
        _mesh.vertices = _vertices;
        _mesh.RecalculateBounds();
    }

    void _GenerateVerts( Rect playfieldRect )
    {
        // Sets the same positions OnChangeSize writes, but for all sides at once, and adds UVs.
        // The playfield corners 12 to 15 get (1,0), and the ring corners 0, 3, 6 and 9 and the
        // skirt corners get (0,1). Points beside the playfield on the top and bottom edges get
        // (1,1), and those beside it on the left and right edges get (0,0).
        _vertices[  0 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH ); _uv[  0 ] = new Vector2( 0f, 1f );
        _vertices[  1 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH ); _uv[  1 ] = new Vector2( 1f, 1f );
        _vertices[  2 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH ); _uv[  2 ] = new Vector2( 1f, 1f );
        _vertices[  3 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS, ZDEPTH ); _uv[  3 ] = new Vector2( 0f, 1f );
        _vertices[  4 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH ); _uv[  4 ] = new Vector2( 0f, 0f );
        _vertices[  5 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH ); _uv[  5 ] = new Vector2( 0f, 0f );
        _vertices[  6 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH ); _uv[  6 ] = new Vector2( 0f, 1f );
        _vertices[  7 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH ); _uv[  7 ] = new Vector2( 1f, 1f );
        _vertices[  8 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH ); _uv[  8 ] = new Vector2( 1f, 1f );
        _vertices[  9 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS, ZDEPTH ); _uv[  9 ] = new Vector2( 0f, 1f );
        _vertices[ 10 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMin                  , ZDEPTH ); _uv[ 10 ] = new Vector2( 0f, 0f );
        _vertices[ 11 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS, playfieldRect.yMax                  , ZDEPTH ); _uv[ 11 ] = new Vector2( 0f, 0f );
        _vertices[ 12 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMax                  , ZDEPTH ); _uv[ 12 ] = new Vector2( 1f, 0f );
        _vertices[ 13 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMax                  , ZDEPTH ); _uv[ 13 ] = new Vector2( 1f, 0f );
        _vertices[ 14 ] = new Vector3( playfieldRect.xMax                  , playfieldRect.yMin                  , ZDEPTH ); _uv[ 14 ] = new Vector2( 1f, 0f );
        _vertices[ 15 ] = new Vector3( playfieldRect.xMin                  , playfieldRect.yMin                  , ZDEPTH ); _uv[ 15 ] = new Vector2( 1f, 0f );

        _vertices[ 16 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH ); _uv[ 16 ] = new Vector2( 0f, 1f );
        _vertices[ 17 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, ZDEPTH ); _uv[ 17 ] = new Vector2( 0f, 1f );
        _vertices[ 18 ] = new Vector3( playfieldRect.xMax + BORDERTHICKNESS + ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH ); _uv[ 18 ] = new Vector2( 0f, 1f );
        _vertices[ 19 ] = new Vector3( playfieldRect.xMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, playfieldRect.yMin - BORDERTHICKNESS - ADDITIONALTHICKNESS, ZDEPTH ); _uv[ 19 ] = new Vector2( 0f, 1f );
    }

    void _GenerateIndices()
    {
        // index advances after every write, so each run of three consecutive entries is one
        // triangle.
        int index = 0;

        // The band comes first: eight quads of two triangles each, joining the ring 0 to 11 to the
        // playfield corners 12 to 15. This pair fills the top-left corner square between 0, 1, 12
        // and 11.
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 11;
        _indices[ index++ ] = 0;
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 12;
        _indices[ index++ ] = 11;
        // The top strip across the playfield width, quad 1, 2, 13, 12.
        _indices[ index++ ] = 2;
        _indices[ index++ ] = 12;
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 2;
        _indices[ index++ ] = 13;
        _indices[ index++ ] = 12;
        // The top-right corner square, 2, 3, 4, 13.
        _indices[ index++ ] = 3;
        _indices[ index++ ] = 13;
        _indices[ index++ ] = 2;
        _indices[ index++ ] = 3;
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 13;
        // The right strip, 4, 5, 14, 13.
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 14;
        _indices[ index++ ] = 13;
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 5;
        _indices[ index++ ] = 14;
        // The bottom-right corner square, 5, 6, 7, 14.
        _indices[ index++ ] = 5;
        _indices[ index++ ] = 7;
        _indices[ index++ ] = 14;
        _indices[ index++ ] = 5;
        _indices[ index++ ] = 6;
        _indices[ index++ ] = 7;
        // The bottom strip, 7, 8, 15, 14.
        _indices[ index++ ] = 8;
        _indices[ index++ ] = 15;
        _indices[ index++ ] = 14;
        _indices[ index++ ] = 8;
        _indices[ index++ ] = 14;
        _indices[ index++ ] = 7;
        // The bottom-left corner square, 8, 9, 10, 15.
        _indices[ index++ ] = 9;
        _indices[ index++ ] = 10;
        _indices[ index++ ] = 15;
        _indices[ index++ ] = 9;
        _indices[ index++ ] = 15;
        _indices[ index++ ] = 8;
        // The left strip, 10, 11, 12, 15, which closes the band.
        _indices[ index++ ] = 10;
        _indices[ index++ ] = 11;
        _indices[ index++ ] = 12;
        _indices[ index++ ] = 10;
        _indices[ index++ ] = 12;
        _indices[ index++ ] = 15;

        // The skirt comes next: triangles from ring points out to the far corners. Along the top
        // they fan to 16 and 17, on the right to 17 and 18, along the bottom to 18 and 19, and on
        // the left to 19 and 16.
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 0;
        _indices[ index++ ] = 16;
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 16;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 1;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 2;
        _indices[ index++ ] = 3;
        _indices[ index++ ] = 2;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 3;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 3;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 4;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 5;
        // On the right side, (5,17,18) spans the gap between the two right far corners.
        _indices[ index++ ] = 5;
        _indices[ index++ ] = 18;
        _indices[ index++ ] = 6;
        _indices[ index++ ] = 5;
        _indices[ index++ ] = 17;
        _indices[ index++ ] = 18;
        _indices[ index++ ] = 6;
        _indices[ index++ ] = 18;
        _indices[ index++ ] = 7;
        _indices[ index++ ] = 7;
        _indices[ index++ ] = 18;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 7;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 8;
        _indices[ index++ ] = 9;
        _indices[ index++ ] = 8;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 9;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 10;
        _indices[ index++ ] = 10;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 11;
        // (11,19,16) spans the whole left side between the far corners, and (11,16,0) closes the
        // skirt back at vertex 0.
        _indices[ index++ ] = 11;
        _indices[ index++ ] = 19;
        _indices[ index++ ] = 16;
        _indices[ index++ ] = 11;
        _indices[ index++ ] = 16;
        _indices[ index++ ] = 0;
    }
}
