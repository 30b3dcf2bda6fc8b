/*
 * Holds the server API's route segments and turns a segment into a request path. GetPathRoute
 * prefixes a segment with the API version from ServerSetup, or with /debug/ when asked.
 * ServerManager compares request URLs against the routes for PostInit and GetServerTime to
 * recognise init requests.
 */
using UnityEngine;

public static class ServerPath
{
	/// <summary>
	/// With an ApiVersion of v2, "init" becomes /v2/init. With debug set to true, "AddGems" becomes
	/// /debug/AddGems and the version is not used.
	/// </summary>
	public static string GetPathRoute(string path, bool debug = false)
	{
		if (debug)
		{
			return "/debug/" + path;
		}
		else
		{
			return "/" + ServerSetup.ApiVersion + "/" + path;
		}
	}
	/// <summary>
	/// Changing a value here changes the route GetPathRoute builds from it. For PostInit and
	/// GetServerTime, that route is also what isInitRequest compares against.
	/// </summary>
	public static string RESTUser = "users";

	public static string GetServerTime = "getServerTime";
	/// <summary>
	/// Unlike the other entries, this value already starts with a slash and spans several path
	/// levels.
	/// </summary>
	public static string GetServerHealthCheck = "/_internal/server/health/HEALTH_CHECK_KEY";

	public static string GetFightHistory = "getFightHistory";
	public static string GetReplay = "getReplay";
	public static string GetRefreshMap = "refreshMap";
	public static string GetUserData = "getUserData";
	public static string GetEnemyData = "getEnemyData";

	public static string PostFightHistory = "postFightHistory";

	public static string PostUserLogin = "auth";
	public static string PostFindNewPlayer = "findNewPlayer";
	public static string PostUncoverCloud = "uncoverCloud";
	public static string PostReplay = "postReplay";
	public static string PostInit = "init";

	public static string PostStartBattle = "postStartBattle";
	public static string PostFightDealedDamage = "postFightDealedDamage";
	public static string PostFightStars = "postFightStars";
	public static string PostFightShootProjectile = "postFightShootProjectile";
	public static string PostFightStealResources = "postFightStealResources";
	public static string PostEndBattle = "postEndBattle";
	public static string PostDisplayName = "postDisplayName";
	public static string PostLootCartCollect = "postLootCartCollect";
	
	public static string PutUserUpdate = "userUpdate";

	public static string PostCollectReward = "postCollectReward";
	public static string PostIAPVerify = "iap/verify";
	
	public static string PostFinishBuildingImmediately = "FinishBuildingImmediately";

	public static string PostBoostProduction = "BoostProduction";
	
	public static string PostFinishResearchProjectileImmediately = "FinishResearchProjectileImmediately";

	public static string PostFinishAmmoProduction = "FinishAmmoProduction";

	public static string PostExchangeResources = "ExchangeResources";
	
	public static string PostBuyRoom = "BuyRoom";
	
	public static string PostCancelBuildingRoom = "CancelBuildingRoom";

	public static string PostCollectResourceFromCollectors = "CollectResourceFromCollectors";
	
	public static string PostUpgradeRoom = "UpgradeRoom";

	public static string PostProduceAmmo = "ProduceAmmo";

	public static string PostResearchProjectile = "ResearchProjectile";

	public static string PostCancelAmmoProduction = "CancelAmmoProduction";
	
	public static string PostDestroyFortification = "DestroyFortification";
	
	public static string PostFinishBuilding = "FinishBuilding";
	
	public static string PostSetRoomPosition = "SetRoomPosition";

	public static string PostFlipFortification = "FlipFortification";

	public static string PostFinishResearchProjectile = "FinishResearchProjectile";

	public static string PostFinishProjectile = "FinishProjectile";

	public static string PostRemoveProjectile= "RemoveProjectile";

	public static string PostStoryProgress = "StoryProgress";
	
	public static string PostTutorialProgress = "TutorialProgress";

	public static string PostGetStatistics = "GetStatistics";

	public static string PostLastNotificationVisible = "LastNotificationVisible";

	public static string PostShowLootCart = "ShowLootCart";

	public static string PostFinishAmmoCommercial = "postFinishAmmoCommercial";
	public static string GetBalconomy = "getBalconomy";
	public static string PostBalconomy = "postBalconomy";

	public static string PostCastleChange = "changeCastle";

	/// <summary>
	/// Same value as PostCastleChange, so the routes built through GetPathRoute differ only when
	/// the debug prefix is used.
	/// </summary>
	public static string PostDebugCastleChange = "changeCastle";
	/// <summary>
	/// These entries are named Get or Post, but GetPathRoute adds the /debug/ prefix only when its
	/// debug argument is true.
	/// </summary>
	public static string GetDebugRemoveProjectiles = "RemoveProjectiles";
	public static string GetDebugAddProjectiles = "AddProjectiles";
	public static string GetDebugUpgradeProjectiles = "UpgradeProjectiles";
	public static string GetDebugDowngradeProjectiles = "DowngradeProjectiles";
	public static string PostDebugAddGems = "AddGems";
}
