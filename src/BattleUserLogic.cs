using System;

/// <summary>
/// Answers of the opponent requests (start battle, scout): the opponent becomes the battle's
/// enemy and its castle is handed to the castle data pull, whose listeners load it and change the
/// scene.
/// </summary>
public static class BattleUserLogic
{
	/// <summary>
	/// Answer of postStartBattle: the opponent's profile with its castle, how the map shows the
	/// opponent, the fight's id on the server and the trophies the fight is worth.
	/// </summary>
	[Serializable]
	public class BattleUserData
	{
		public PlayerJSONProfile user;

		public BasicEnemyUserData enemy;

		public string fightHistory = string.Empty;

		public int trophies;
	}

	public static void OnBattleUserDataComplete(ServerRequest request)
	{
		BattleUserData data = request.GetData<BattleUserData>();

		Singleton.BattleManager.SetEnemyProfileData(data.enemy, data.trophies, data.fightHistory);
		PullEnemyCastle(data.user, DataManager.ProfileDataManager.ProfileDataPullUsage.BATTLE);
	}

	/// <summary>
	/// Answer of getUserData for scouting: the scouted profile, which a later attack from the
	/// scout scene names by its id.
	/// </summary>
	public static void OnScoutUserDataComplete(ServerRequest request)
	{
		PlayerJSONProfile profile = request.GetData<PlayerJSONProfile>();

		Singleton.BattleManager.ScoutedUserId = profile._id;
		PullEnemyCastle(profile, DataManager.ProfileDataManager.ProfileDataPullUsage.SCOUT);
	}

	/// <summary>
	/// No opponent to fight or scout: the search curtain comes down and the player stays where
	/// they were.
	/// </summary>
	public static void OnBattleUserDataError(ErrorDataJSON error)
	{
		DebugUtils.LogWarning("Opponent request refused: " + error.GetErrorInfo());
		Usefull.ShortCalls.HideCurtain(BlockCurtain.ECurtainType.CURTAIN_SEARCH_BATTLE);
	}

	private static void PullEnemyCastle(PlayerJSONProfile profile, DataManager.ProfileDataManager.ProfileDataPullUsage usage)
	{
		PlayerJSONProfile.CastleData castle = profile.castle;

		Singleton.DataManager.ProfileManager.CallOnCastleDataSyncPullEvent(castle.roomsList, castle.layout[castle.activeLayout], castle.resourcesList,
			DataManager.ProfileDataManager.ProfileDataPullResult.SYNC_PULL_SUCCESSFUL, usage);
	}
}
