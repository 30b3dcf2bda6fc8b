/*
 * Replaces the attached mesh with a two-triangle quad, two units wide and two high. The Origin
 * field picks where the quad sits relative to the object's origin. The mesh also gets a 10000-unit
 * bounding box, so bounds-based culling practically never hides it.
 */
using UnityEngine;

public class SkyBox : MonoBehaviour
{
    public enum EMeshOrigin
    {
        CENTER,
        TOP,
        BOTTOM,
    }

    public EMeshOrigin Origin;

    private void Start()
    {
        _SetupMesh();
    }

    private void _SetupMesh()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        Vector3[] vertices = GetMeshVerticles(Origin);
        Vector2[] uvs = new Vector2[4];
        int[] triangles = new int[6];

        // UV (0,1) is the texture's top-left, matching vertex 0 at the top-left of every layout,
        // so the image appears upright.
        uvs[0] = new Vector2(0.0f, 1f);
        uvs[1] = new Vector2(1f, 1f);
        uvs[2] = new Vector2(1f, 0.0f);
        uvs[3] = new Vector2(0.0f, 0.0f);

        // Triangles (0,1,2) and (3,0,2) split the quad along the diagonal from vertex 0 to vertex
        // 2, and both wind the same way, so the quad has a single front face.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 3;
        triangles[4] = 0;
        triangles[5] = 2;

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        mesh.bounds = new Bounds(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(10000f, 10000f, 10000f));
    }

    Vector3[] GetMeshVerticles( EMeshOrigin origin )
    {
        // Vertices go top-left, top-right, bottom-right, bottom-left, and the layouts differ only
        // by a vertical shift. TOP puts the origin on the top edge with the quad hanging down to y
        // = -2; BOTTOM puts it on the bottom edge, reaching up to y = 2. Any unlisted value falls
        // back to the centred layout.
        Vector3[] vertices = new Vector3[ 4 ];

        switch( origin )
        {
        case EMeshOrigin.CENTER:
        default:
            vertices[ 0 ] = new Vector3( -1f,   1f, 0.0f );
            vertices[ 1 ] = new Vector3(  1f,   1f, 0.0f );
            vertices[ 2 ] = new Vector3(  1f,  -1f, 0.0f );
            vertices[ 3 ] = new Vector3( -1f,  -1f, 0.0f );
            break;

        case EMeshOrigin.TOP:
            vertices[ 0 ] = new Vector3( -1f,   0f, 0.0f );
            vertices[ 1 ] = new Vector3(  1f,   0f, 0.0f );
            vertices[ 2 ] = new Vector3(  1f,  -2f, 0.0f );
            vertices[ 3 ] = new Vector3( -1f,  -2f, 0.0f );
            break;

        case EMeshOrigin.BOTTOM:
            vertices[ 0 ] = new Vector3( -1f,   2f, 0.0f );
            vertices[ 1 ] = new Vector3(  1f,   2f, 0.0f );
            vertices[ 2 ] = new Vector3(  1f,   0f, 0.0f );
            vertices[ 3 ] = new Vector3( -1f,   0f, 0.0f );
            break;
        }

        return vertices;
    }
}
