/*
 * Shows or hides an indicator from a static flag. A value set before the indicator starts is kept
 * and applied in Start, and later values update the most recently started instance.
 */
using UnityEngine;

public class NewNotificationIndicatorControl : BaseControlContainer
{
	
	private static bool _bNewNotification = false;
	
	private static GameObject _instance = null;
	
	public static bool bNewNotification
	{
		set { 
			_bNewNotification = value;
			if (_instance!=null)
			{
			_instance.GetComponent<BaseControl>().Activate(_bNewNotification);
			}
		}
	}
	
	#region Protected methods
	
	// Use this for initialization
	protected override void Start () {
	base.Start();
	
	_instance = gameObject;
		Activate(_bNewNotification);
	}
	
	#endregion
	
}
