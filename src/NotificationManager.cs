/// <summary>
/// Notification manager.
/// </summary>
using UnityEngine;
using static DataManager;

public class NotificationManager
{
	#region CONTANTS

	/// <summary>
	/// Delay for the reminder that every collect pass schedules: 3600 seconds, one hour after the
	/// app is paused or closed.
	/// </summary>
	private const int SECONDS_TO_SHOW_COME_BACK_MESSAGE = 3600;

	#endregion CONSTANTS

	#region PROPERTIES

	/// <summary>
	/// Set to a NotificationProviderAndroid in Initialize, and CollectAndScheduleNotification casts
	/// it back to that type to save ids, so putting a different provider here would make that cast
	/// throw.
	/// </summary>
	private NotificationProviderBase _baseProvider;

	#endregion PROPERTIES

	#region INITIALIZATION

	public NotificationManager ()
	{
	}

	/// <summary>
	/// Must run before any other method here, since every event handler uses the provider created
	/// below.
	/// </summary>
	public void Initialize()
	{
		_baseProvider = new NotificationProviderAndroid ();
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}

	#endregion INITIALIZATION

	#region EVENTS

	/// <summary>
	/// Reacts only to the first main-scene load after Initialize: it unsubscribes itself, then
	/// cancels notifications left over from earlier sessions, whose ids the provider reloaded from
	/// its cache.
	/// </summary>
	public void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		if (scene == ScenesManager.ESceneType.SCENE_MAIN)
		{
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
			_baseProvider.CancelAllLocalNotifications ();
		}
	}

	public void OnApplicationPause(bool pause)
	{
		// True when the app goes to the background: it schedules reminders; false, on return,
		// clears them.
		if (pause)
		{
			CollectAndScheduleNotification();
		}
		else
		{
			_baseProvider.CancelAllLocalNotifications();
		}
	}
	
	/// <summary>
	/// Cancelling first means only the notifications scheduled by the next call survive the quit;
	/// their ids are then written to the cache for the next launch.
	/// </summary>
	public void OnApplicationQuit()
	{
		Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		_baseProvider.CancelAllLocalNotifications ();
		CollectAndScheduleNotification ();
	}

	#endregion EVENTS

	#region PUBLIC_METHODS

	/// <summary>
	/// Returns without scheduling or saving ids when the castle viewer is not initialized.
	/// Otherwise it schedules a notification for each room still building, for projectile
	/// production and research, one for the production room that fills last, and the come-back
	/// reminder, then persists all ids.
	/// </summary>
	public void CollectAndScheduleNotification()
	{
		if (!Singleton.DataManager.CastleManager.Viewer.IsInitialized())
		{
			return;
		}

		//Scheduling notification for room contructions and upgrades
		int seconds = 0;
		var roomsUnderConstructionList = Singleton.DataManager.CastleManager.Viewer.GetUnderConstructionRoomsList ();
		foreach (CastleDataManager.CastleData.RoomData room in roomsUnderConstructionList)
		{
			seconds = (int)Singleton.CastleManager.GetRemainingRoomConstructionTime(room).TotalSeconds;
			if (seconds > 0)
			{
				// Level 0 means a first build. Otherwise the text shows the level being reached,
				// e.g. a level 2 room being upgraded reads 3.
				if (room.Level == 0)
				{
					string text = Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(room.BalconomyId) + Singleton.TextManager.GetText("ROOM_BUILT_SUBTITLE");
					_baseProvider.ScheduleLocalNotification(seconds, Singleton.TextManager.GetText("ROOM_BUILT_TITLE"), text, 1, string.Empty, string.Empty);	
				}
				else
				{
					string text = Singleton.DataManager.BalconomyManager.Viewer.GetRoomFullName(room.BalconomyId) + Singleton.TextManager.GetText("ROOM_UPGRADED_SUBTITLE") + (room.Level + 1);
					_baseProvider.ScheduleLocalNotification(seconds, Singleton.TextManager.GetText("ROOM_UPGRADED_TITLE"), text, 1, string.Empty, string.Empty);	
				}
			}
		}

		//Scheduling notification for projectile production
		if (Singleton.ProjectileManager.IsSomethingProducingNow ())
		{
			seconds = (int)Singleton.ProjectileManager.GetTotalProductionTime();
			if (seconds > 0)
			{
				_baseProvider.ScheduleLocalNotification(seconds, Singleton.TextManager.GetText("PROJECTILE_READY_TITLE"), Singleton.TextManager.GetText("PROJECTILE_READY_SUBTITLE"), 1, string.Empty, string.Empty);
			}
		}

		//Scheduling notification for research
		if (Singleton.ProjectileManager.IsSomethingResearchingNow ())
		{
			seconds = (int)Singleton.ProjectileManager.GetResearchRemainingTime().TotalSeconds;
			if (seconds > 0)
			{
				_baseProvider.ScheduleLocalNotification(seconds, Singleton.TextManager.GetText("RESEARCH_READY_TITLE"), Singleton.TextManager.GetText("RESEARCH_READY_SUBTITLE"), 1, string.Empty, string.Empty);
			}
		}

		//Scheduling notification for production rooms
		seconds = 0;
		// Seconds was reset to 0 above and now serves as a running maximum, so only one
		// notification is scheduled, for the room that takes longest to fill.
		var productionRoomsList = Singleton.DataManager.CastleManager.Viewer.GetProductionRoomsList();
		foreach (CastleDataManager.CastleData.ProductionRoomData room in productionRoomsList)
		{
			if (!room.IsUnderConstruction)
			{
				BalconomyDataManager.RoomLevel roomLevelData = Singleton.DataManager.BalconomyManager.Viewer.GetRoomLevelData(room.BalconomyId, room.Level);
				int maxResourceQuantityToCollect = roomLevelData.capacity - room.ResourceToCollect.Quantity;
				// Time to fill the remaining capacity, e.g. capacity 100, 40 held, rate 2 gives
				// (100 - 40) / 2 = 30 seconds.
				int secondsToFillUp = (int)(maxResourceQuantityToCollect / roomLevelData.productionRate);
				if (secondsToFillUp > seconds)
				{
					seconds = secondsToFillUp;
				}
			}
		}

		if (seconds > 0)
		{
			_baseProvider.ScheduleLocalNotification(seconds, Singleton.TextManager.GetText("PRODUCTION_ROOM_FILLED_TITLE"), Singleton.TextManager.GetText("PRODUCTION_ROOM_FILLED_SUBTITLE"), 1, string.Empty, string.Empty);
		}

		// Badge 0 here, unlike the task notifications, which pass 1.
		_baseProvider.ScheduleLocalNotification (SECONDS_TO_SHOW_COME_BACK_MESSAGE, Singleton.TextManager.GetText ("COME_BACK_TITLE"), Singleton.TextManager.GetText ("COME_BACK_SUBTITLE"), 0, string.Empty, string.Empty);

		((NotificationProviderAndroid)_baseProvider).SaveNotificationIds ();
	}

	#endregion PUBLIC_METHODS
}
