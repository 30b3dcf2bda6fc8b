/*
 * Places the object's local position on one edge of the scene at Start, using the scene size from
 * Usefull.Sprite and an inward offset, and ResetLayout can be called again to reapply it. Only the
 * coordinate along the chosen edge's axis is replaced, the other local coordinate is kept, and z
 * is set to 0.
 */
using UnityEngine;

public class ControlLayoutExtension : MonoBehaviour 
{
	/// <summary>
	/// NONE leaves the position untouched.
	/// </summary>
	public EAllignType allignType = EAllignType.NONE;
	public float fAllignOffset = 0f;

	public enum EAllignType
	{
		NONE = 0,

		SCENE_TOP,
		SCENE_BOTTOM,
		SCENE_LEFT,
		SCENE_RIGHT
	};

	public void Start()
	{
		ResetLayout();
	}

	public void ResetLayout()
	{
		if( allignType != EAllignType.NONE )
		{
			float edgePosition = 0f;
			switch( allignType )
			{
			case EAllignType.SCENE_TOP:
			{
				// The edge is half the scene height minus the offset, so a positive fAllignOffset
				// pulls the object inward: a scene 960 tall with offset 40 gives 440. When a
				// BaseControlContainer sits on the same object, this is divided by its device
				// scale multiplier, for example 440 / 2 = 220 local units; the other three cases
				// follow the same pattern.
				edgePosition = Usefull.Sprite.GetSceneSize().y/2f - fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    edgePosition /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(this.gameObject.transform.localPosition.x, edgePosition, 0f));
				break;
			}
			case EAllignType.SCENE_BOTTOM:
			{
				edgePosition = -Usefull.Sprite.GetSceneSize().y/2f + fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    edgePosition /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(this.gameObject.transform.localPosition.x, edgePosition, 0f));
				break;
			}
			case EAllignType.SCENE_LEFT:
			{
				edgePosition = -Usefull.Sprite.GetSceneSize().x/2f + fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
					edgePosition /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(edgePosition, this.gameObject.transform.localPosition.y, 0f));
				break;
			}
			case EAllignType.SCENE_RIGHT:
			{
				edgePosition = Usefull.Sprite.GetSceneSize().x/2f - fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    edgePosition /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(edgePosition, this.gameObject.transform.localPosition.y, 0f));
				break;
			}
			}
		}
	}

}
