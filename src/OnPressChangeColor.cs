/*
 * Tints a button while it is pressed and restores it on release. The sprite on the object itself
 * gets pressedColor and its previous color is remembered. Each BaseGraphicControl on it or its
 * children is either shifted from its default color or set to pressedColor. Release relies on a
 * preceding press, because the sprite color is only captured there.
 */
using UnityEngine;

public class OnPressChangeColor : MonoBehaviour {

	public Color pressedColor = Color.gray;
	public Color pressedColorText = Color.black;
	public bool bUseDefaultPressColor = true;	// turning off means using defined pressed color

	private Color _myColor;

	void onButtonPressAction(GameObject go)
	{
		if( go.GetComponent<tk2dSprite>() )
		{
			_myColor = go.GetComponent<tk2dSprite>().color;
			go.GetComponent<tk2dSprite>().color = pressedColor;
		}

		for( int i=0; i<go.GetComponentsInChildren<BaseGraphicControl>().Length; i++ )
		{
			BaseGraphicControl graphicObject = go.GetComponentsInChildren<BaseGraphicControl>()[i];
			if( bUseDefaultPressColor )
			{
				// The default press color passes -0.3 to Usefull.Color.SetHSV_AddValue, starting
				// from the control's default color.
				Color c = Usefull.Color.SetHSV_AddValue( graphicObject.GetTK2DDefaultColor(), -0.3f );

				graphicObject.SetColor (c, false, true );
			}
			else
			{
				graphicObject.SetColor (pressedColor, false, true );
			}
		}
	}

	void onButtonReleaseAction(GameObject go)
	{
		if( go.GetComponent<tk2dSprite>() )
		{
			go.GetComponent<tk2dSprite>().color = _myColor;
		}

		for( int i=0; i<go.GetComponentsInChildren<BaseGraphicControl>().Length; i++ )
		{
			go.GetComponentsInChildren<BaseGraphicControl>()[i].RestoreTK2DDefaultColor(true);
		}
	}

}
