/*
 * Moves the object by moveVector every frame and wraps it to the opposite side once it has fully
 * left the scene. The object's size comes from a BaseControlExtension's controlSize when present,
 * otherwise from the tk2dSprite's untrimmed bounds.
 */
using UnityEngine;

public class SimpleMovingBehaviour : MonoBehaviour {

	public Vector2 moveVector = Vector2.zero;
	public bool jumpAfterSceneBorder = true;
	
	private Vector2 _v2ObjectSize = Vector2.zero;
	private Vector2 _v2SceneSize = Vector2.zero;
	// Use this for initialization
	void Start () 
	{
		BaseControlExtension controlExtension = GetComponent<BaseControlExtension>();
		if( controlExtension != null )
		{
			DebugUtils.Log("null");
			_v2ObjectSize = controlExtension.controlSize;
		}
		else
		{
            tk2dSprite sprite = GetComponent<tk2dSprite>();
            if (sprite != null)
            {
                Vector3 boundSize = sprite.CurrentSprite.GetUntrimmedBounds().size;
                _v2ObjectSize = new Vector2(boundSize.x, boundSize.y);
            }
		}
		_v2SceneSize = Usefull.Sprite.GetSceneSize();
	}
	
	// Update is called once per frame
	void Update () {
		
		// The wrap limit is half of the scene size plus the object size; for example, scene width
		// 960 and object width 100 wrap once |x| > 530, mirroring x to -x, while the new Vector3
		// sets z to 0.
		if (Mathf.Abs(gameObject.transform.localPosition.x) > (_v2SceneSize.x + _v2ObjectSize.x) / 2.0f)
		{
			Usefull.SetLocalPosition( this.gameObject, new Vector3(-(gameObject.transform.localPosition.x), gameObject.transform.localPosition.y) );
		}
		
		if(  Mathf.Abs(gameObject.transform.localPosition.y) > (_v2SceneSize.y + _v2ObjectSize.y) / 2.0f)
		{
			Usefull.SetLocalPosition( this.gameObject, new Vector3(gameObject.transform.localPosition.x, -(gameObject.transform.localPosition.y)) );
		}

		Usefull.MoveLocalPosition( this.gameObject, this.moveVector );
	}
}
