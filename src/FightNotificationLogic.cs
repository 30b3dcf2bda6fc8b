/*
 * Turns a fight history reply into notification lists for the attack and defence categories. Each
 * reply replaces the lists. GetList returns them by category, and any other category gets the
 * inbox list, which this code only ever creates empty. Fights newer than the last notification
 * seen raise the new-notification flag, and a newer defence also sets the defence alert.
 */
using System;
using System.Collections.Generic;

public static class FightNotificationLogic
{
	private static List<NotificationCategoryHelper.SingleNotification> _listNotificationAttack = new List<NotificationCategoryHelper.SingleNotification>();

	private static List<NotificationCategoryHelper.SingleNotification> _listNotificationDefence = new List<NotificationCategoryHelper.SingleNotification>();

	private static List<NotificationCategoryHelper.SingleNotification> _listNotificationInbox = new List<NotificationCategoryHelper.SingleNotification>();

	public static void OnGetFightHistoryComplete(ServerRequest request)
	{
		ListOfFightNotifications data = request.GetData<ListOfFightNotifications>();
		DateTime lastNotificationVisible = Singleton.DataManager.ProfileManager.Viewer.GetLastNotificationVisible();
		// New list objects are created on each reply, so lists returned earlier by GetList keep
		// their old entries.
		_listNotificationAttack = new List<NotificationCategoryHelper.SingleNotification>();
		_listNotificationDefence = new List<NotificationCategoryHelper.SingleNotification>();
		_listNotificationInbox = new List<NotificationCategoryHelper.SingleNotification>();
		foreach (FightNotification fight in data.fights)
		{
			DateTime fightTime = Usefull.Time.GetUTCTimeFromNixTimestamp(fight.timestamp);
			// Only fights strictly later than the last notification seen count as new.
			if (DateTime.Compare(fightTime, lastNotificationVisible) > 0)
			{
				NewNotificationIndicatorControl.bNewNotification = true;
				if (!fight.IsAttack())
				{
					Singleton.DataManager.TemporaryManager.Writer.SetDefenceNotificationAlert(true);
				}
			}
			// The result is LOSS unless IsBattleWin holds for this user's side.
			NotificationPopup.EResult result = NotificationPopup.EResult.LOSS;
			if (fight.IsBattleWin())
			{
				result = NotificationPopup.EResult.WIN;
			}
			// Attack entries show the defender as the other party with the attacker's earnings,
			// and defence entries show the reverse. Both carry the gold and mana from the resource
			// list.
			if (fight.IsAttack())
			{
				NotificationCategoryHelper.SingleNotification attackNotification = new NotificationCategoryHelper.SingleNotification(result, NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK, fight.defender.userId, fight.defender.username, string.Empty, fight.defenderTrophies, fight.ammoList, fight.GetResources("GOLD"), fight.GetResources("MANA"), fightTime, fight.attackerEarn, fight.percent, fight.stars, fight.replay, fight.revenge, fight._id);
				_listNotificationAttack.Add(attackNotification);
			}
			else
			{
				NotificationCategoryHelper.SingleNotification defenceNotification = new NotificationCategoryHelper.SingleNotification(result, NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE, fight.attacker.userId, fight.attacker.username, string.Empty, fight.attackerTrophies, fight.ammoList, fight.GetResources("GOLD"), fight.GetResources("MANA"), fightTime, fight.defenderEarn, fight.percent, fight.stars, fight.replay, fight.revenge, fight._id);
				_listNotificationDefence.Add(defenceNotification);
			}
		}
	}

	public static List<NotificationCategoryHelper.SingleNotification> GetList(NotificationPopup.ENotificationCategory category)
	{
		if (category == NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK)
		{
			return _listNotificationAttack;
		}
		if (category == NotificationPopup.ENotificationCategory.NOTIFICATION_DEFENCE)
		{
			return _listNotificationDefence;
		}
		return _listNotificationInbox;
	}
}
