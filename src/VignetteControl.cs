/*
 * Stretches the sliced vignette sprite to cover the scene and applies vignetteColor.
 */
using UnityEngine;

public class VignetteControl : BaseGraphicControl 
{
	public Color vignetteColor = Color.black;
	
	protected override void Start()
	{
		base.Start();
		RefreshVignette();
	}
	
	public void RefreshVignette()
	{
		Vector2 itemSize = Usefull.Sprite.GetSceneSize();
		// Dividing by the sprite scale turns scene size into sprite dimensions, and 1.01 enlarges
		// them by 1%. A 20×10 scene at scale 2 gives 10.1×5.05.
		itemSize.x /= GetComponent<tk2dSlicedSprite>().scale.x;
		itemSize.y /= GetComponent<tk2dSlicedSprite>().scale.y;
		
		GetComponent<tk2dSlicedSprite>().dimensions = itemSize * 1.01f;
		
		SetColor(vignetteColor, true, true, true);
	}
}
