/*
 * Reads and writes the "_Color" property of the sibling MeshRenderer's material; with no renderer,
 * setting does nothing and getting returns black.
 */
using UnityEngine;

public class BaseMesh : MonoBehaviour
{
	private MeshRenderer _meshRenderer;

	private void Awake ()
	{
		_meshRenderer = GetComponent<MeshRenderer>();
	}

	public virtual void SetColor( Color newColor )
	{
		if( _meshRenderer != null )
		{
			_meshRenderer.material.SetColor( "_Color", newColor );
		}
	}
	
	public virtual Color GetColor()
	{
		if( _meshRenderer != null )
		{
			return _meshRenderer.material.GetColor("_Color");
		}
		
		return Color.black;
	}
}
