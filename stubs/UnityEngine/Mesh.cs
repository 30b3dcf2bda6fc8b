// Stand-in for the Unity engine: UnityEngine.Mesh and MeshFilter. A mesh holds its arrays and works
// out its bounds from its vertices; nothing is drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];

		public Bounds bounds;

		// Setting the vertices recomputes the bounds, as in the engine.
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set { _triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name + " Instance";
			m._vertices = (Vector3[])_vertices.Clone();
			m._uv = (Vector2[])_uv.Clone();
			m._triangles = (int[])_triangles.Clone();
			m.bounds = bounds;
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh _shared;
		bool _ownInstance;

		public Mesh sharedMesh
		{
			get { return _shared; }
			set { _shared = value; _ownInstance = false; }
		}

		// The filter's own mesh: a new empty one when none is set, else a copy of the shared one on
		// the first read.
		public Mesh mesh
		{
			get
			{
				if (!_ownInstance)
				{
					_shared = _shared != null ? _shared.Copy() : new Mesh();
					_ownInstance = true;
				}
				return _shared;
			}
			set { _shared = value; _ownInstance = true; }
		}
	}
}
