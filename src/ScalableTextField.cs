/*
 * Grows a sliced background's height to fit a text field's rendered text, with padding and a
 * minimum height; Start sets a single space so the background is sized from the first frame.
 */
using UnityEngine;

public class ScalableTextField : BaseControlContainer
{
	public GameObject fieldText;

	public GameObject textFieldBackgraund;

	public float fieldMinHeight = 100f;

	public float fieldBoundSize = 20f;

	public ScalableTextField()
	{
	}

	protected override void Start()
	{
		base.Start();
		SetFieldText(" ");
	}

	public void SetFieldText(string sText)
	{
		fieldText.GetComponent<TextFieldExtension>().SetTextOnLabel(sText, false, false, false, false);
		fieldText.GetComponent<BaseGraphicControl>().SetColor(fieldText.GetComponent<TextFieldExtension>().baseColor, true, true, false);
		// Text height in local units plus fieldBoundSize above and below; e.g. bounds 0.6 at
		// lossyScale.y 0.01 gives 60 + 40 = 100, exactly fieldMinHeight.
		float backgroundHeight = fieldText.gameObject.GetComponent<Renderer>().bounds.size.y / fieldText.gameObject.transform.lossyScale.y + fieldBoundSize * 2f;
		if (backgroundHeight < fieldMinHeight)
		{
			backgroundHeight = fieldMinHeight;
		}
		Vector2 dimensions = textFieldBackgraund.GetComponent<tk2dSlicedSprite>().dimensions;
		dimensions.y = backgroundHeight;
		textFieldBackgraund.GetComponent<tk2dSlicedSprite>().dimensions = dimensions;
	}

	public Vector2 GetSize()
	{
		return textFieldBackgraund.GetComponent<tk2dSlicedSprite>().dimensions;
	}
}
