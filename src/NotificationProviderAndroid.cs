/// <summary>
/// Notification provider android.
/// </summary>
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Keeps the id returned for each scheduled notification so it can cancel them later, even after a
/// restart, by way of a binary cache file.
/// </summary>
public class NotificationProviderAndroid : NotificationProviderBase
{
	#region INITIALIZATION
	
	public NotificationProviderAndroid() : base()
	{
		_notificationIds = new List<int> ();
		LoadLastNotificationIds ();
	}

	#endregion
	
	#region PROPERTIES
	
	/// <summary>
	/// Ids of notifications scheduled and not yet cancelled. The constructor loads them from the
	/// cache, so the list may hold ids from a previous session.
	/// </summary>
	private List<int> _notificationIds;
	
	#endregion
	
	#region PUBLIC_METHODS
	
	public override void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, int badgeCount, string sound, string launchImage)
	{
		base.ScheduleLocalNotification(secondsFromNow, title, subtitle, badgeCount, sound, launchImage);

		// Only the delay, title and subtitle reach the Android configuration; badgeCount, sound
		// and launchImage are not used here.
		Prime31.AndroidNotificationConfiguration androidNotificationConfiguration = new Prime31.AndroidNotificationConfiguration((long) secondsFromNow, title, subtitle, string.Empty);

		_notificationIds.Add (Prime31.EtceteraAndroid.scheduleNotification(androidNotificationConfiguration));
	}
	
	public override void CancelAllLocalNotifications()
	{
		base.CancelAllLocalNotifications ();
		
		foreach (int notificationId in _notificationIds)
		{
			EtceteraAndroid.cancelNotification(notificationId);
		}
		
		// Emptied so that later cancels and saves don't repeat these ids.
		_notificationIds.Clear ();
	}
	
	#endregion PUBLIC_METHODS

	#region SERIALIZATION

	/// <summary>
	/// The cache is a bare sequence of 32-bit ints with no header, and reading stops at the end of
	/// the stream. An exception is logged, and the ids read before it are kept.
	/// </summary>
	private void LoadLastNotificationIds()
	{
		string path = DataManager.PathData.NotificationCachePath + "notificationCache.dat";
		if (File.Exists (path)) 
		{
			try
			{
				BinaryReader tempBinReader = new BinaryReader(File.OpenRead(path));
				while (tempBinReader.BaseStream.Position < tempBinReader.BaseStream.Length)
				{
					_notificationIds.Add(tempBinReader.ReadInt32());
				} 
				tempBinReader.Close ();
			}
			catch (System.Exception ex)
			{
				DebugUtils.Log(ex);
			}
		}
	}

	/// <summary>
	/// Replaces the cache file with the current id list; an empty list leaves an empty file.
	/// Failures are logged, not rethrown.
	/// </summary>
	public void SaveNotificationIds()
	{
		string path = DataManager.PathData.NotificationCachePath + "notificationCache.dat";
		if (File.Exists (path)) 
		{
			File.Delete(path);
		}

		try
		{
			BinaryWriter binWriter = new BinaryWriter(File.Create(path));
			foreach(int id in _notificationIds)
			{
				binWriter.Write(id);
			}
			binWriter.Close ();
		}
		catch (System.Exception ex)
		{
			DebugUtils.Log(ex);
		}
	}

	#endregion SERIALIZATION
}
