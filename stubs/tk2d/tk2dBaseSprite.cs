// Stand-in for the 2D Toolkit (tk2d) library: tk2dBaseSprite, the base of every sprite component.
// Plain: nothing is drawn. It keeps its collection, sprite id, colour and scale, and gives bounds
// from the current sprite definition and its scale.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = new Vector3(1f, 1f, 1f);
	[SerializeField] protected int _spriteId = 0;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	/// An id outside the collection is clamped to its range, as the library does.
	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = collection != null && collection.Count > 0 ? Mathf.Clamp(value, 0, collection.Count - 1) : value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return collection != null && _spriteId >= 0 && _spriteId < collection.Count ? collection.spriteDefinitions[_spriteId] : null; }
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return CurrentSprite;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName)
	{
		int id = collection != null ? collection.GetSpriteIdByName(spriteName, -1) : -1;
		if (id == -1)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		SetSprite(id);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}

	/// The collection changes only when it holds a sprite of that name.
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		int id = newCollection.GetSpriteIdByName(spriteName, -1);
		if (id == -1)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		SetSprite(newCollection, id);
		return true;
	}

	/// Local bounds: the definition's bounds times scale; empty bounds without a definition.
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return def == null ? new Bounds(Vector3.zero, Vector3.zero) : ScaleBounds(def.boundsData);
	}

	private Bounds ScaleBounds(Vector3[] data)
	{
		return new Bounds(
			new Vector3(data[0].x * _scale.x, data[0].y * _scale.y, data[0].z * Mathf.Abs(_scale.z)),
			new Vector3(data[1].x * Mathf.Abs(_scale.x), data[1].y * Mathf.Abs(_scale.y), data[1].z * Mathf.Abs(_scale.z)));
	}

	/// Local bounds of a sprite drawn at dimensions (pixels) from its lower left corner (the
	/// library's default anchor), as sliced and tiled sprites are; the current definition's texel
	/// size turns pixels into units.
	protected Bounds GetDimensionBounds(Vector2 dimensions)
	{
		tk2dSpriteDefinition def = CurrentSprite;
		Vector2 texel = def != null ? def.texelSize : new Vector2(1f, 1f);
		Vector3 size = new Vector3(dimensions.x * texel.x * _scale.x, dimensions.y * texel.y * _scale.y, 0f);
		return new Bounds(size * 0.5f, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
	}
}
