/*
 * Turns a curtain element into a rendered textured quad whose alpha follows the fade progress.
 * Initialize(desc) stores the description, then adds a MeshRenderer holding a copy of the
 * described material and a MeshFilter holding a quad built from the description's offset, size and
 * orientation. SetupMesh and SetupMaterial are virtual, so subclasses can change what gets built.
 * SetAlpha writes the material's _Alpha float, so fades driven by the base class show only once
 * Initialize has run.
 */
using UnityEngine;


public class CurtainImageElement : CurtainBaseElement
{

    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;

    public CurainElementInitDesc curtainElementDesc { get; private set; }


    public virtual Mesh SetupMesh()
    {
        return BuildMesh(curtainElementDesc.MeshOffsetFromBottomLeft, curtainElementDesc.MeshSize, curtainElementDesc.Reorient90ccw);
    }

    public virtual Material SetupMaterial()
    {
        return curtainElementDesc.Material;
    }


    public virtual void Initialize(CurainElementInitDesc initDesc)
    {
        curtainElementDesc = initDesc;

        InitializeMaterial();

        InitializeMesh();

    }

    void InitializeMesh()
    {
        _meshFilter = gameObject.AddComponent<MeshFilter>();
        _meshFilter.mesh = SetupMesh();
    }
    void InitializeMaterial()
    {
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();
        // The material is copied, so writing _Alpha or _UVScale through sharedMaterial changes
        // this element's renderer and not the material held in the description.
        _meshRenderer.sharedMaterial = new Material(SetupMaterial());
    }

    protected Mesh BuildMesh(Vector2 botttomLeftPoint, Vector2 size, bool reorient90CCW)
    {

        Mesh mesh = new Mesh();
        // Vertices

        float height = size.y;
        float width = size.x;

        Vector3[] vertices = new Vector3[4];
        Vector2[] uv = new Vector2[4];
        int[] triangles = new int[6];

        // Positions are shifted by -1, so a zero offset puts the bottom-left corner at (-1,-1);
        // with the default unit size the quad spans (-1,-1) to (0,0). The vertex order is
        // top-left, top-right, bottom-right, bottom-left.
        vertices[0] = new Vector3(-1 + botttomLeftPoint.x, -1 + botttomLeftPoint.y + height, 0);
        vertices[1] = new Vector3(-1 + botttomLeftPoint.x + width, -1 + botttomLeftPoint.y + height, 0);
        vertices[2] = new Vector3(-1 + botttomLeftPoint.x + width, -1 + botttomLeftPoint.y, 0);
        vertices[3] = new Vector3(-1 + botttomLeftPoint.x, -1 + botttomLeftPoint.y, 0);

        // The UV mapping of the rect
        if (reorient90CCW)
        {
            // Each vertex takes the UV of the corner clockwise from it. The texture's top-right
            // (1,1) therefore lands at the top-left vertex, which turns the image 90 degrees
            // counterclockwise.
            uv[0] = new Vector2(1, 1);
            uv[1] = new Vector2(1, 0);
            uv[2] = new Vector2(0, 0);
            uv[3] = new Vector2(0, 1);
        }
        else
        {
            uv[0] = new Vector2(0, 1);
            uv[1] = new Vector2(1, 1);
            uv[2] = new Vector2(1, 0);
            uv[3] = new Vector2(0, 0);
        }


        // Triangle order definition, clockwise
        // [0] Top Left, [1] Top Right, [2] Bottom Right, [3] Bottom Left 
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        // The second triangle 3,0,2 uses the same clockwise winding as 0,1,2, so both halves of
        // the quad face the same way.
        triangles[3] = 3;
        triangles[4] = 0;
        triangles[5] = 2;

        // Assign all info to the mesh
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        // The oversized bounds stop the camera from culling the quad by its real, much smaller
        // extent.
        mesh.bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(10000, 10000, 10000)); // Infinite Bounds Trick, sprites never clipped!

        return mesh;

    }

    public override void SetAlpha(float alpha)
    {
        if (_meshRenderer != null && _meshRenderer.sharedMaterial != null)
        {
            _meshRenderer.sharedMaterial.SetFloat("_Alpha", alpha);
        }

    }

    public override void SetUVScaling(float uvscaling)
    {
        _meshRenderer.sharedMaterial.SetFloat("_UVScale", uvscaling);
    }

}
