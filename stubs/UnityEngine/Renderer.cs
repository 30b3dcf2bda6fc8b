// Stand-in for the Unity engine: UnityEngine.Renderer and its kinds (MeshRenderer, SpriteRenderer,
// LineRenderer). Nothing is drawn; they hold their materials and settings.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool _ownInstance;

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				Material[] copy = _materials.Length == 0 ? new Material[1] : (Material[])_materials.Clone();
				copy[0] = value;
				_materials = copy;
				_ownInstance = false;
			}
		}

		// A copy, as in the engine: writing into the returned array changes nothing.
		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; _ownInstance = false; }
		}

		// The renderer's own material: the first read replaces the shared material with a copy.
		public Material material
		{
			get
			{
				if (!_ownInstance)
				{
					Material shared = sharedMaterial;
					Material copy = shared != null ? new Material(shared) : new Material(Shader.Find("Standard"));
					copy.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
					sharedMaterial = copy;
					_ownInstance = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; _ownInstance = true; }
		}

		// World bounds; with nothing drawn they are a point at the transform's position.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class MeshRenderer : Renderer
	{
		// The MeshFilter's mesh bounds carried into world space, when there is one.
		public override Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null) return base.bounds;
				Bounds local = mesh.bounds;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			Vector3[] copy = (Vector3[])_positions.Clone();
			copy[index] = position;
			_positions = copy;
		}
	}
}
