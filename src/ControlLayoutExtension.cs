using UnityEngine;

/// <summary>
/// Pins the control to a scene edge, with fAllignOffset pulling it inward.
/// </summary>
public class ControlLayoutExtension : MonoBehaviour 
{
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
			float val = 0f;
			switch( allignType )
			{
			case EAllignType.SCENE_TOP:
			{
				// Dividing by the container multiplier turns the scene-space edge into this scaled
				// object's local units.
				val = Usefull.Sprite.GetSceneSize().y/2f - fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    val /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(this.gameObject.transform.localPosition.x, val, 0f));
				break;
			}
			case EAllignType.SCENE_BOTTOM:
			{
				val = -Usefull.Sprite.GetSceneSize().y/2f + fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    val /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(this.gameObject.transform.localPosition.x, val, 0f));
				break;
			}
			case EAllignType.SCENE_LEFT:
			{
				val = -Usefull.Sprite.GetSceneSize().x/2f + fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
					val /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(val, this.gameObject.transform.localPosition.y, 0f));
				break;
			}
			case EAllignType.SCENE_RIGHT:
			{
				val = Usefull.Sprite.GetSceneSize().x/2f - fAllignOffset;
				if (GetComponent<BaseControlContainer>() != null)
				    val /= GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
				Usefull.SetLocalPosition(this.gameObject, new Vector3(val, this.gameObject.transform.localPosition.y, 0f));
				break;
			}
			}
		}
	}

}
