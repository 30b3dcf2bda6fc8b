/*
 * Shows a price as a number beside a currency icon, styles it for the given price type, then
 * re-aligns both.
 */
using UnityEngine;
using static MathUtils;

public class PriceControl : BaseControlContainer
{
	public GameObject			priceLabel;
	public GameObject			priceIco;

	public enum PriceType
	{	CLOUD
	}
	
	#region Protected methods
	
	protected override void Start ()
	{
		base.Start();
	}
	
	public void SetPrice(int iPrice, ResourceManager.ResourceType currencyType, PriceType priceType)
	{
		priceLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(iPrice.ToString(),30f,priceLabel);
		
		// Currency types other than GOLD, MANA and RUBY leave the icon unchanged.
		switch (currencyType)
		{
		case ResourceManager.ResourceType.GOLD: 	Usefull.Sprite.ChangeSprite(priceIco, "gold"); 	break;
		case ResourceManager.ResourceType.MANA: 	Usefull.Sprite.ChangeSprite(priceIco, "mana"); 	break;
		case ResourceManager.ResourceType.RUBY: 	Usefull.Sprite.ChangeSprite(priceIco, "ruby"); 	break;
		}
		
		
		// CLOUD is the only declared price type, so the smaller label, colour and 0.8 icon scale
		// apply on every call with a declared value.
		if (priceType==PriceType.CLOUD)
		{
			priceLabel.GetComponent<TextMesh>().characterSize = 14;
			priceLabel.GetComponent<BaseGraphicControl>().SetColor256(150,120,25);
			priceIco.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
		
		// This runs last so that alignment sees the new label width and icon scale.
		AlignControls();
	}
	#endregion
	
	
}
