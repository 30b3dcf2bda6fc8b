using System;
using System.Collections.Generic;

/// <summary>
/// The entries of the fight history that the notification popup lists, one per fight, seen from
/// the local player's side (see FightNotificationLogic).
/// </summary>
public static class NotificationCategoryHelper
{
	/// <summary>
	/// One fight: the opponent, the result for the local player and what the fight moved.
	/// Timestamp is in UTC; Replay holds the recorded fight as the server keeps it (base64), empty
	/// when none was sent.
	/// </summary>
	public class SingleNotification
	{
		public NotificationPopup.EResult ResultType;
		public NotificationPopup.ENotificationCategory Category;
		public string PlayerId;
		public string PlayerName;
		public string PlayerClan;
		public int PlayerTrophies;
		public List<PlayerJSONProfile.CastleData.AmmoStoredData> AmmoList;
		public int Gold;
		public int Mana;
		public DateTime Timestamp;
		public int TrophiesGet;
		public int Percentage;
		public int StarCount;
		public string Replay;
		public bool Revenged;
		public string FightId;

		public SingleNotification(NotificationPopup.EResult result, NotificationPopup.ENotificationCategory category, string playerId, string playerName, string playerClan, int playerTrophies, List<PlayerJSONProfile.CastleData.AmmoStoredData> ammoList, int gold, int mana, DateTime timestamp, int trophiesGet, int percentage, int starCount, string replay, bool revenged, string fightId)
		{
			ResultType = result;
			Category = category;
			PlayerId = playerId;
			PlayerName = playerName;
			PlayerClan = playerClan;
			PlayerTrophies = playerTrophies;
			AmmoList = ammoList;
			Gold = gold;
			Mana = mana;
			Timestamp = timestamp;
			TrophiesGet = trophiesGet;
			Percentage = percentage;
			StarCount = starCount;
			Replay = replay;
			Revenged = revenged;
			FightId = fightId;
		}

		/// <summary>
		/// Only a defence not yet avenged can be answered with a revenge attack.
		/// </summary>
		public bool CanRevenge()
		{
			return Category == NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE && !Revenged;
		}

		public bool HasReplay()
		{
			return !string.IsNullOrEmpty(Replay);
		}
	}
}
