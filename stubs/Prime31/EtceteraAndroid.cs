// Stand-in for the Prime31 Etcetera plugin (Android): local notifications.
// Scheduled notifications are kept in a list (StandInScheduledNotifications) and removed when
// cancelled; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class EtceteraAndroid
	{
		static readonly List<AndroidNotificationConfiguration> _scheduled = new List<AndroidNotificationConfiguration>();
		static int _lastId;

		public static IList<AndroidNotificationConfiguration> StandInScheduledNotifications
		{
			get { return _scheduled.AsReadOnly(); }
		}

		// Returns the notification's id, which cancelNotification takes.
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			if (config.requestCode == 0)
				config.requestCode = ++_lastId;
			else if (config.requestCode > _lastId)
				_lastId = config.requestCode;
			// A notification scheduled with the id of a pending one replaces it.
			_scheduled.RemoveAll(n => n.requestCode == config.requestCode);
			_scheduled.Add(config);
			Debug.Log("[EtceteraAndroid] scheduled notification " + config.requestCode + " in " + config.secondsFromNow + " s: " + config.title);
			return config.requestCode;
		}

		public static void cancelNotification(int notificationId)
		{
			int removed = _scheduled.RemoveAll(n => n.requestCode == notificationId);
			Debug.Log("[EtceteraAndroid] cancelled notification " + notificationId + (removed == 0 ? " (none pending)" : string.Empty));
		}
	}
}
