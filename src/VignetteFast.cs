/*
 * Applies a full-screen vignette: each rendered frame is blitted through a material built lazily
 * from curShader, with VignettePower and MaxRange passed as shader floats. Without a shader the
 * frame is copied unchanged. The material is destroyed on disable and rebuilt on next use.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VignetteFast : MonoBehaviour 
{
	public Shader curShader;
	public float VignettePower;
	public float MaxRange;

	private Material curMaterial;

	Material material 
	{
		get 
		{
			if(curMaterial == null )
			{
				curMaterial = new Material(curShader);
				curMaterial.hideFlags = HideFlags.HideAndDontSave;		
			}
			return curMaterial;
		}
	}

	void Start() 
	{
		if(!SystemInfo.supportsImageEffects)
		{
			this.enabled = false;
			return ;
		}
	}
	
	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{	
		if(curShader != null)
		{
			material.SetFloat("_VignettePower", this.VignettePower);
			material.SetFloat("_MaxRange", this.MaxRange);
			Graphics.Blit(sourceTexture, destTexture, material);
		}
		else
		{
			Graphics.Blit(sourceTexture, destTexture);
		}
	}
	
	void OnDisable() 
	{
		if(curMaterial)
		{
			DestroyImmediate(curMaterial);
		}
	}
}
