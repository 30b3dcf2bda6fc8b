/*
 * Turns each server call of the game into one static method. Every method builds a ServerRequest
 * through Create, Post or Get, which resolve the route with ServerPath.GetPathRoute and attach the
 * callbacks. It then adds a body or parameters and passes the request to SendAsUser, which adds
 * the bearer token. Only the sign-in and the health check go out at once, without a token. The
 * shared state is the static _stackedRequests list together with the SendStackedRequests handler
 * on ServerManager.OnUserLoginComplete. The handler is subscribed exactly while the list holds
 * anything, and SendAsUser, SendStackedRequests and ClearStackedRequest keep that rule between
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static partial class Usefull
{
	/// <summary>
	/// One call per server route of ServerPath: each builds the ServerRequest with its route,
	/// method, body and parameters and sends it through Singleton.ServerManager's queue. Calls made
	/// before the sign-in has given a user token are stacked and sent once the user has logged in;
	/// a restart of the server manager drops them. A class rather than a static class only so that
	/// ServerApi can name the same calls.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// Requests waiting for a token, kept in call order so they are sent in that order. Each
		/// body is built before the request lands here, so a stacked request carries the values
		/// from the moment of the call, not from the moment of sending.
		/// </summary>
		private static List<ServerRequest> _stackedRequests = new List<ServerRequest>();

		#region Sending
		/// <summary>
		/// Common builder. Passing debug as true asks ServerPath.GetPathRoute for the debug form of
		/// the route, as the calls in the Debug region do. The callbacks may be null, which Post
		/// and Get pass by default.
		/// </summary>
		private static ServerRequest Create(string route, string method, ServerRequestComplete onComplete, ServerRequestError onError, bool debug = false)
		{
			return new ServerRequest(ServerPath.GetPathRoute(route, debug), method).OnComplete(onComplete).OnError(onError);
		}

		/// <summary>
		/// Post and Get differ only in the HTTP method. The callbacks default to null, so calls
		/// whose answer is not needed can leave them out.
		/// </summary>
		private static ServerRequest Post(string route, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			return Create(route, "POST", onComplete, onError);
		}

		private static ServerRequest Get(string route, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			return Create(route, "GET", onComplete, onError);
		}

		/// <summary>
		/// Sends with the user's token, or stacks the request while there is none yet.
		/// </summary>
		private static void SendAsUser(ServerRequest request)
		{
			// An empty token counts as no token, the same as null.
			if (string.IsNullOrEmpty(ServerSetup.UserToken))
			{
				// The handler is subscribed only when the first request is stacked. One login
				// event then sends the whole batch once, and later requests only join the list.
				if (_stackedRequests.Count == 0)
				{
					Singleton.ServerManager.OnUserLoginComplete += SendStackedRequests;
				}
				_stackedRequests.Add(request);
				return;
			}

			// The token goes in the standard Authorization header with the Bearer scheme.
			request.AddHeader("Authorization", "Bearer " + ServerSetup.UserToken);
			request.Send();
		}

		private static void SendStackedRequests()
		{
			// The handler is removed and the list swapped for a new one before the loop.
			// SendAsUser may stack a request again if the token is still empty, and adding to the
			// list being enumerated would throw InvalidOperationException. In that case the first
			// re-stacked request subscribes the handler anew.
			Singleton.ServerManager.OnUserLoginComplete -= SendStackedRequests;
			List<ServerRequest> stacked = _stackedRequests;
			_stackedRequests = new List<ServerRequest>();
			foreach (ServerRequest request in stacked)
			{
				SendAsUser(request);
			}
		}

		/// <summary>
		/// Drops every waiting request; their callbacks are not called from here. The handler is
		/// removed only when the list is non-empty, since that is the only time it is subscribed.
		/// </summary>
		public static void ClearStackedRequest()
		{
			if (_stackedRequests.Count > 0)
			{
				Singleton.ServerManager.OnUserLoginComplete -= SendStackedRequests;
				_stackedRequests.Clear();
			}
		}

		/// <summary>
		/// JsonUtility writes only [Serializable] types, so the castle's resource lists are copied
		/// into the profile's form.
		/// </summary>
		private static List<PlayerJSONProfile.CastleData.StorageResorcesData> ToJSONResources(List<DataManager.CastleDataManager.CastleData.StorageResorcesData> resources)
		{
			// Copies the type and quantity of each entry into a new list, and an empty list gives
			// an empty one. A null list throws NullReferenceException in the foreach, so
			// PostEndBattle needs both of its resource lists to be non-null.
			List<PlayerJSONProfile.CastleData.StorageResorcesData> jsonResources = new List<PlayerJSONProfile.CastleData.StorageResorcesData>();
			foreach (DataManager.CastleDataManager.CastleData.StorageResorcesData resource in resources)
			{
				jsonResources.Add(new PlayerJSONProfile.CastleData.StorageResorcesData() { resourceType = resource.ResourceType, quantity = resource.Quantity });
			}
			return jsonResources;
		}

		/// <summary>
		/// JsonUtility writes public fields under their own names, so these field names are the
		/// body's keys, and renaming one changes what the server receives. The items of
		/// productionRooms are written only if BattleManager.BattleProductionRoomData is itself
		/// [Serializable].
		/// </summary>
		[Serializable]
		private class FightStealResourcesRequestData
		{
			public string resourceType = string.Empty;
			public int resourceQuantity;
			public int outstandingQuantity;
			public List<BattleManager.BattleProductionRoomData> productionRooms;
		}

		/// <summary>
		/// The same rule holds here: the field names are the keys of the end-of-battle body.
		/// </summary>
		[Serializable]
		private class EndBattleRequestData
		{
			public List<PlayerJSONProfile.CastleData.StorageResorcesData> lootList;
			public List<PlayerJSONProfile.CastleData.StorageResorcesData> outstandingList;
			public int stars;
			public int percent;
			public List<BattleManager.BattleProductionRoomData> productionRooms;
		}
		#endregion

		#region Sign-in and server
		/// <summary>
		/// The sign-in itself goes without a user token; it is the call that gives one.
		/// </summary>
		public static void PostInit(string loginPasswordJSON, ServerRequestComplete onComplete, ServerRequestError onError)
		{
			// The body is the caller's JSON string as it stands. The request is sent at once, with
			// no Authorization header.
			Post(ServerPath.PostInit, onComplete, onError).Add(loginPasswordJSON).Send();
		}

		/// <summary>
		/// The health route is a full path of its own, outside the versioned routes.
		/// </summary>
		public static void GetServerHealthCheck(ServerRequestComplete onComplete, ServerRequestError onError)
		{
			// It also skips SendAsUser, so it runs even before sign-in and is never stacked.
			new ServerRequest(ServerPath.GetServerHealthCheck, "GET").OnComplete(onComplete).OnError(onError).Send();
		}

		public static void GetUserData(string userId, ServerRequestComplete onComplete, ServerRequestError onError = null)
		{
			// The id is escaped before it becomes a query parameter, so a space or an ampersand
			// stays part of one value: "a b&c" is sent as "a%20b%26c".
			SendAsUser(Get(ServerPath.GetUserData, onComplete, onError).AddParams("userId", Uri.EscapeDataString(userId)));
		}

		public static void PutUserUpdate(string profileJSON, ServerRequestComplete onComplete, ServerRequestError onError)
		{
			// There is no Put helper, so the method name is given to Create directly.
			SendAsUser(Create(ServerPath.PutUserUpdate, "PUT", onComplete, onError).Add(profileJSON));
		}

		public static void PostDisplayName(string username, ServerRequestComplete onComplete, ServerRequestError onError)
		{
			SendAsUser(Post(ServerPath.PostDisplayName, onComplete, onError).Add("username", username));
		}

		public static void PostIAPVerify(Hashtable receipt, ServerRequestComplete onComplete, ServerRequestError onError)
		{
			// The receipt Hashtable is handed to Add as the body.
			SendAsUser(Post(ServerPath.PostIAPVerify, onComplete, onError).Add(receipt));
		}

		public static void PostTutorialProgress(int tutorialState, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// The body comes from ServerManager's request data class. Only the argument is passed
			// here; the key names are set in that class.
			SendAsUser(Post(ServerPath.PostTutorialProgress, onComplete, onError).Add(ServerManager.TutorialProgressRequestData.GetRequestBody(tutorialState)));
		}

		public static void PostStoryProgress(string eventId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostStoryProgress, onComplete, onError).Add(ServerManager.StoryProgressRequestData.GetRequestBody(eventId)));
		}

		public static void PostLastNotificationVisible(long timestamp, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostLastNotificationVisible, onComplete, onError).Add(ServerManager.LastNotificationVisibleRequestData.GetRequestBody(timestamp)));
		}
		#endregion

		#region Map
		public static void GetRefreshMap(ServerRequestComplete onComplete, ServerRequestError onError = null)
		{
			SendAsUser(Get(ServerPath.GetRefreshMap, onComplete, onError));
		}

		public static void PostFindNewPlayer(int locationId, ServerRequestComplete onComplete, ServerRequestError onError = null)
		{
			// A single key and value is added directly, with no request data class.
			SendAsUser(Post(ServerPath.PostFindNewPlayer, onComplete, onError).Add("locationId", locationId));
		}

		public static void PostUncoverCloud(int cloudId, int goldPrice, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostUncoverCloud, onComplete, onError).Add(ServerManager.UncoverCloudRequestData.GetRequestBody(cloudId, goldPrice)));
		}

		public static void PostCollectReward(int locationId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostCollectReward, onComplete, onError).Add("locationId", locationId));
		}

		public static void PostShowLootCart(bool showed, long seenTimestamp, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostShowLootCart, onComplete, onError).Add(ServerManager.ShowLootCartRequestData.GetRequestBody(showed, seenTimestamp)));
		}

		public static void PostLootCartCollect(string lootCartJSON, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostLootCartCollect, onComplete, onError).Add(lootCartJSON));
		}
		#endregion

		#region Battle
		/// <summary>
		/// enemyId is the opponent's id or name, or "random"; revengeFightId names the fight being
		/// avenged, empty for none.
		/// </summary>
		public static void PostStartBattle(string enemyId, string revengeFightId, ServerRequestComplete onComplete, ServerRequestError onError)
		{
			// Both keys are always sent. With no fight to avenge, revengeFightId is sent as given,
			// empty.
			SendAsUser(Post(ServerPath.PostStartBattle, onComplete, onError).Add("enemyId", enemyId).Add("revengeFightId", revengeFightId));
		}

		public static void PostFightShootProjectile(string projectileId, int projectileLevel, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFightShootProjectile, onComplete, onError).Add("projectileId", projectileId).Add("projectileLevel", projectileLevel));
		}

		public static void PostFightDealedDamage(int percent, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFightDealedDamage, onComplete, onError).Add("percent", percent));
		}

		public static void PostFightStars(int stars, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFightStars, onComplete, onError).Add("stars", stars));
		}

		public static void PostFightStealResources(string resourceType, int resourceQuantity, int outstandingQuantity, List<BattleManager.BattleProductionRoomData> productionRooms, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// The body is the JSON of the private class above, so that class's field names decide
			// the keys.
			FightStealResourcesRequestData data = new FightStealResourcesRequestData() { resourceType = resourceType, resourceQuantity = resourceQuantity, outstandingQuantity = outstandingQuantity, productionRooms = productionRooms };
			SendAsUser(Post(ServerPath.PostFightStealResources, onComplete, onError).Add(JsonUtility.ToJson(data)));
		}

		public static void PostEndBattle(List<DataManager.CastleDataManager.CastleData.StorageResorcesData> lootList, List<DataManager.CastleDataManager.CastleData.StorageResorcesData> outstandingList, int stars, int percent, List<BattleManager.BattleProductionRoomData> productionRooms, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// lootList and outstandingList go through ToJSONResources, while productionRooms goes
			// in unchanged.
			EndBattleRequestData data = new EndBattleRequestData() { lootList = ToJSONResources(lootList), outstandingList = ToJSONResources(outstandingList), stars = stars, percent = percent, productionRooms = productionRooms };
			SendAsUser(Post(ServerPath.PostEndBattle, onComplete, onError).Add(JsonUtility.ToJson(data)));
		}

		public static void PostReplay(ReplayWebData replayData, ServerRequestComplete onComplete, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostReplay, onComplete, onError).Add(JsonUtility.ToJson(replayData)));
		}

		public static void GetFightHistory(ServerRequestComplete onComplete, ServerRequestError onError = null)
		{
			SendAsUser(Get(ServerPath.GetFightHistory, onComplete, onError));
		}
		#endregion

		#region Castle rooms
		public static void PostBuyRoom(string roomType, string resourceType, string clientBuildingStartTimestamp, int resourceQuantity, Vector2 position, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostBuyRoom, onComplete, onError).Add(ServerManager.BuyRoomRequestData.GetRequestBody(roomType, resourceType, clientBuildingStartTimestamp, resourceQuantity, position)));
		}

		public static void PostUpgradeRoom(string roomId, string clientBuildingStartTimestamp, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostUpgradeRoom, onComplete, onError).Add(ServerManager.UpgradeRoomRequestData.GetRequestBody(roomId, clientBuildingStartTimestamp)));
		}

		public static void PostFinishBuilding(string roomId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFinishBuilding, onComplete, onError).Add(ServerManager.FinishBuildingRequestData.GetRequestBody(roomId)));
		}

		public static void PostFinishBuildingImmediately(string roomId, int hardSpend, double minutesToFinishConstruction, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// The caller works out hardSpend; this method only forwards it together with the
			// remaining minutes.
			SendAsUser(Post(ServerPath.PostFinishBuildingImmediately, onComplete, onError).Add(ServerManager.FinishBuildingImmediatelyRequestData.GetRequestBody(roomId, hardSpend, minutesToFinishConstruction)));
		}

		public static void PostCancelBuildingRoom(string roomId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostCancelBuildingRoom, onComplete, onError).Add(ServerManager.CancelBuildingRoomRequestData.GetRequestBody(roomId)));
		}

		public static void PostSetRoomPosition(string roomId, Vector2 position, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostSetRoomPosition, onComplete, onError).Add(ServerManager.SetRoomPositionRequestData.GetRequestBody(roomId, position)));
		}

		public static void PostCollectResourceFromCollectors(string roomId, string resourceType, int resourceQuantity, long collectTimestamp, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostCollectResourceFromCollectors, onComplete, onError).Add(ServerManager.CollectResourceFromCollectorsRequestData.GetRequestBody(roomId, resourceType, resourceQuantity, collectTimestamp)));
		}

		public static void PostBoostProduction(string roomId, int hardSpend, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostBoostProduction, onComplete, onError).Add(ServerManager.BoostProductionRequestData.GetRequestBody(roomId, hardSpend)));
		}

		public static void PostExchangeResources(int hardSpend, string resourceType, int resourceQuantity, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostExchangeResources, onComplete, onError).Add(ServerManager.ExchangeResourcesRequestData.GetRequestBody(hardSpend, resourceType, resourceQuantity)));
		}

		public static void PostDestroyFortification(string roomId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostDestroyFortification, onComplete, onError).Add(ServerManager.DestroyFortificationRequestData.GetRequestBody(roomId)));
		}

		public static void PostFlipFortification(string roomId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFlipFortification, onComplete, onError).Add(ServerManager.FlipFortificationRequestData.GetRequestBody(roomId)));
		}

		public static void PostCastleChange(string castleType, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostCastleChange, onComplete, onError).Add("castleType", castleType));
		}
		#endregion

		#region Ammunition
		/// <summary>
		/// The server counts single projectiles, so produce, cancel, finish and remove each stand
		/// for one unit.
		/// </summary>
		public static void PostProduceAmmo(string projectileId, string productionStartTimestamp, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostProduceAmmo, onComplete, onError).Add(ServerManager.ProduceAmmoRequestData.GetRequestBody(projectileId, productionStartTimestamp, 1)));
		}

		public static void PostCancelAmmoProduction(string projectileId, int indexInProductionQueue, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostCancelAmmoProduction, onComplete, onError).Add(ServerManager.CancelAmmoProductionRequestData.GetRequestBody(projectileId, indexInProductionQueue, 1)));
		}

		public static void PostFinishProjectile(string projectileId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// The tutorial flag is read when this method is called. If the request is stacked, the
			// server still gets the value from that moment, not from when the request is finally
			// sent.
			bool isTutorialOn = Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress();
			SendAsUser(Post(ServerPath.PostFinishProjectile, onComplete, onError).Add(ServerManager.FinishProjectileRequestData.GetRequestBody(projectileId, 1, isTutorialOn)));
		}

		public static void PostRemoveProjectile(string projectileId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostRemoveProjectile, onComplete, onError).Add(ServerManager.RemoveProjectileRequestData.GetRequestBody(projectileId, 1)));
		}

		/// <summary>
		/// Here the remaining time is given in seconds, unlike the minutes of the building and
		/// research calls.
		/// </summary>
		public static void PostFinishAmmoProduction(int hardSpend, double secondsToFinishAmmoProduction, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFinishAmmoProduction, onComplete, onError).Add(ServerManager.FinishAmmoProductionRequestData.GetRequestBody(hardSpend, secondsToFinishAmmoProduction)));
		}

		public static void PostFinishAmmoCommercial(int reducedTimeInSeconds, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFinishAmmoCommercial, onComplete, onError).Add(ServerManager.ReduceProductionTimeRequestData.GetRequestBody(reducedTimeInSeconds)));
		}

		public static void PostResearchProjectile(string projectileId, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostResearchProjectile, onComplete, onError).Add(ServerManager.ResearchProjectileRequestData.GetRequestBody(projectileId)));
		}

		public static void PostFinishResearchProjectile(ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFinishResearchProjectile, onComplete, onError).Add(ServerManager.FinishResearchProjectileRequestData.GetRequestBody()));
		}

		public static void PostFinishResearchProjectileImmediately(int hardSpend, double minutesToFinishResearch, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			SendAsUser(Post(ServerPath.PostFinishResearchProjectileImmediately, onComplete, onError).Add(ServerManager.FinishResearchProjectileImmediatelyRequestData.GetRequestBody(hardSpend, minutesToFinishResearch)));
		}
		#endregion

		#region Debug
		public static void PostDebugAddGems(int gems, ServerRequestComplete onComplete = null, ServerRequestError onError = null)
		{
			// Debug calls pass debug as true, so the route comes from the debug branch of
			// GetPathRoute. They still go through SendAsUser and need a token like any other call.
			SendAsUser(Create(ServerPath.PostDebugAddGems, "POST", onComplete, onError, true).Add("gems", gems));
		}

		public static void GetDebugAddProjectiles(ServerRequestComplete onComplete, ServerRequestError onError)
		{
			SendAsUser(Create(ServerPath.GetDebugAddProjectiles, "GET", onComplete, onError, true));
		}

		public static void GetDebugRemoveProjectiles(ServerRequestComplete onComplete, ServerRequestError onError)
		{
			SendAsUser(Create(ServerPath.GetDebugRemoveProjectiles, "GET", onComplete, onError, true));
		}

		public static void GetDebugUpgradeProjectiles(ServerRequestComplete onComplete, ServerRequestError onError)
		{
			SendAsUser(Create(ServerPath.GetDebugUpgradeProjectiles, "GET", onComplete, onError, true));
		}

		public static void GetDebugDowngradeProjectiles(ServerRequestComplete onComplete, ServerRequestError onError)
		{
			SendAsUser(Create(ServerPath.GetDebugDowngradeProjectiles, "GET", onComplete, onError, true));
		}
		#endregion
	}
}
