/// <summary>
/// Notification provider base.
/// </summary>
using UnityEngine;

/// <summary>
/// Default provider whose methods do nothing; a subclass overrides both to reach a platform
/// notification service.
/// </summary>
public class NotificationProviderBase
{
	#region INITIALIZATION
	
	public NotificationProviderBase()
	{
	}
	
	#endregion
	
	#region PUBLIC_METHODS
	
	public virtual void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, int badgeCount, string sound, string launchImage)
	{
	}
	
	public virtual void CancelAllLocalNotifications()
	{
	}

	#endregion PUBLIC_METHODS
}
