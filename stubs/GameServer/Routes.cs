// Stand-in for the game's server: the routes of ServerPath. Each applies to the user's profile
// what the client posts (the bodies of ServerManager's request data classes and Usefull.Request)
// and answers with the shape the client parses, or {"status":"OK"} where it parses nothing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// A battle between postStartBattle and postEndBattle.
	public class Fight
	{
		public JsonObject Record;
		public User Defender;
		public int Trophies;
	}

	public partial class Game
	{
		private const string NotBuilding = "01/01/0001 00:00:00";

		private Reply HandleRoute(string method, string route, User user, JsonObject data, NameValueCollection query, string path)
		{
			JsonObject profile = user.Profile;
			JsonObject castle = Castle(profile);

			switch (route)
			{
				#region Profile
				case "getUserData":
				{
					User other = FindUser(query["userId"] ?? "");
					if (other == null)
					{
						return Reply.Error(404, "RESOURCE_NOT_FOUND", "No user " + query["userId"], path);
					}
					return Reply.Json(other == user ? OwnProfile(user) : PublicProfile(other));
				}
				case "userUpdate":
				{
					// The whole profile as the client holds it; who the user is stays the server's.
					JsonObject posted = data;
					foreach (string key in new[] { "_id", "userId", "email", "password" })
					{
						posted[key] = profile[key].DeepClone();
					}
					user.Profile = posted;
					return Reply.Ok();
				}
				case "postDisplayName":
				{
					string username = Str(data, "username").Trim();
					if (username.Length == 0 || username.Length > 32)
					{
						return Reply.Error(400, "VALIDATION_ERROR", "A display name has 1 to 32 characters", path);
					}
					profile["username"] = username;
					return Reply.Ok();
				}
				case "TutorialProgress":
					profile["currentTutorialState"] = Int(data, "tutorialState");
					return Reply.Ok();
				case "StoryProgress":
				{
					JsonArray story = castle["storyProgressList"].AsArray();
					JsonNode entry = story.FirstOrDefault(s => Str(s, "eventId") == Str(data, "eventId"));
					if (entry == null)
					{
						story.Add(new JsonObject { ["eventId"] = Str(data, "eventId"), ["occured"] = false, ["eventCounter"] = 1 });
					}
					else
					{
						entry["eventCounter"] = Int(entry, "eventCounter") + 1;
					}
					return Reply.Ok();
				}
				case "LastNotificationVisible":
					profile["last_notification_visible"] = (long)Num(data, "timestamp");
					return Reply.Ok();
				case "iap/verify":
					// Billing answers unpaid: no receipt is valid here.
					return Reply.Json(new JsonObject { ["valid"] = false, ["status"] = "NOT_VALID" });
				#endregion

				#region Map
				case "refreshMap":
					FillMap(user);
					// The opponents already on the map are shown as they are now.
					foreach (JsonNode slot in profile["map"].AsArray().Where(s => s["user"] != null && FindUser(Str(s["user"], "_id")) != null))
					{
						slot["user"] = EnemyData(FindUser(Str(slot["user"], "_id")));
					}
					return Reply.Json(MapData(user));
				case "findNewPlayer":
				{
					JsonObject slot = MapSlot(profile, Int(data, "locationId"));
					AddResource(profile, "RUBY", -Int(_balconomy["economy"], "playerSearchCost"));
					// The slot's own opponent counts as on the map, so another one is put in its
					// place; with nobody else free the slot keeps it.
					PutOpponent(user, slot);
					return Reply.Json(MapData(user));
				}
				case "uncoverCloud":
				{
					JsonArray clouds = profile["cloud"].AsArray();
					int id = Int(data, "id");
					if (!clouds.Any(c => c.GetValue<int>() == id))
					{
						clouds.Add(id);
					}
					AddResource(profile, "GOLD", -Int(data, "goldPrice"));
					return Reply.Ok();
				}
				case "postCollectReward":
				{
					JsonObject slot = MapSlot(profile, Int(data, "locationId"));
					AddResource(profile, "RUBY", Int(slot, "rubies"));
					slot["rubies"] = 0;
					return Reply.Ok();
				}
				case "ShowLootCart":
					profile["lootCart"]["lootCartShowed"] = Bool(data, "showed");
					profile["lootCart"]["lastLootCartSeenTimestamp"] = (long)Num(data, "seenTimestamp");
					return Reply.Ok();
				case "postLootCartCollect":
					AddResource(profile, "GOLD", Int(data, "goldCollected"));
					AddResource(profile, "MANA", Int(data, "manaCollected"));
					profile["lootCart"]["lastLootCartCollectedTimestamp"] = UnixNow();
					return Reply.Ok();
				#endregion

				#region Battle
				case "postStartBattle":
					return StartBattle(user, data, path);
				case "postFightShootProjectile":
				{
					Fight fight = CurrentFight(user);
					string id = Str(data, "projectileId");
					int level = Int(data, "projectileLevel");
					TakeStoredAmmo(profile, id, level);
					JsonArray used = fight.Record["ammoList"].AsArray();
					JsonNode entry = used.FirstOrDefault(a => Str(a, "projectileId") == id && Int(a, "projectileLevel") == level);
					if (entry == null)
					{
						used.Add(new JsonObject { ["projectileId"] = id, ["ownerId"] = user.Id, ["projectileLevel"] = level, ["projectileAmount"] = 1 });
					}
					else
					{
						entry["projectileAmount"] = Int(entry, "projectileAmount") + 1;
					}
					return Reply.Ok();
				}
				case "postFightDealedDamage":
					CurrentFight(user).Record["percent"] = Int(data, "percent");
					return Reply.Ok();
				case "postFightStars":
					CurrentFight(user).Record["stars"] = Int(data, "stars");
					return Reply.Ok();
				case "postFightStealResources":
					SetQuantity(CurrentFight(user).Record["resourcesList"].AsArray(), Str(data, "resourceType"), Int(data, "resourceQuantity"));
					return Reply.Ok();
				case "postEndBattle":
					EndBattle(user, data);
					return Reply.Ok();
				case "postReplay":
				{
					string id = Str(data, "fightHistory");
					JsonObject record = _fights.FirstOrDefault(f => Str(f, "_id") == id);
					if (record == null)
					{
						return Reply.Error(404, "RESOURCE_NOT_FOUND", "No fight " + id, path);
					}
					_replays[id] = Str(data, "replay");
					// The history carries the replay itself (base64), as the client's reports read it.
					record["replay"] = _replays[id];
					return Reply.Ok();
				}
				case "getFightHistory":
				{
					string me = Str(profile, "userId");
					JsonArray fights = new JsonArray();
					foreach (JsonObject record in _fights.Where(f => Str(f["attacker"], "userId") == me || Str(f["defender"], "userId") == me).Reverse())
					{
						fights.Add(record.DeepClone());
					}
					return Reply.Json(new JsonObject { ["fights"] = fights });
				}
				#endregion

				#region Rooms
				case "BuyRoom":
				{
					JsonArray positions = castle["layout"][Int(castle, "activeLayout")]["rooms"].AsArray();
					int layoutId = NextLayoutId(positions);
					string roomType = Str(data, "roomType");
					castle["roomsList"].AsArray().Add(NewRoom(RoomId(roomType) + layoutId, roomType, 0, layoutId, Str(data, "clientBuilidingStartTimestamp")));
					SetPosition(positions, layoutId, Num(data, "xPosition"), Num(data, "yPosition"));
					AddResource(profile, Str(data, "resourceType"), -Int(data, "resourceQuantity"));
					return Reply.Ok();
				}
				case "UpgradeRoom":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					room["buildingStartTimestamp"] = Str(data, "clientBuilidingStartTimestamp");
					SpendRoomLevel(profile, room, Int(room, "roomLevel") + 1, -1);
					return Reply.Ok();
				}
				case "FinishBuilding":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					room["roomLevel"] = Int(room, "roomLevel") + 1;
					room["buildingStartTimestamp"] = NotBuilding;
					if (IsProduction(room))
					{
						room["lastCollectTime"] = Now();
					}
					return Reply.Ok();
				}
				case "CancelBuildingRoom":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					// The level being built is given back.
					SpendRoomLevel(profile, room, Int(room, "roomLevel") + 1, 1);
					if (Int(room, "roomLevel") > 0)
					{
						room["buildingStartTimestamp"] = NotBuilding;
					}
					else
					{
						RemoveRoom(castle, room);
					}
					return Reply.Ok();
				}
				case "SetRoomPosition":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					SetPosition(castle["layout"][Int(castle, "activeLayout")]["rooms"].AsArray(), Int(room, "layoutID"), Num(data, "xPosition"), Num(data, "yPosition"));
					return Reply.Ok();
				}
				case "CollectResourceFromCollectors":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					DateTime collected = DateTimeOffset.FromUnixTimeSeconds((long)Num(data, "collectTimestamp")).UtcDateTime;
					AddResource(profile, Str(data, "resourceType"), Int(data, "resourceQuantity"));
					// What did not fit in the storage stays in the room.
					room["resourceProdQuantity"] = Math.Max(0, RoomStock(room, collected) - Int(data, "resourceQuantity"));
					room["lastCollectTime"] = collected.ToString(TimeFormat, CultureInfo.InvariantCulture);
					return Reply.Ok();
				}
				case "BoostProduction":
					AddResource(profile, "RUBY", -Int(data, "hardSpend"));
					Room(profile, Str(data, "roomId"))["boostFinishTime"] = DateTime.UtcNow.AddDays(1).ToString(TimeFormat, CultureInfo.InvariantCulture);
					return Reply.Ok();
				case "ExchangeResources":
					AddResource(profile, "RUBY", -Int(data, "hardSpend"));
					AddResource(profile, Str(data, "resourceType"), Int(data, "resourceQuantity"));
					return Reply.Ok();
				case "FinishBuildingImmediately":
				case "FinishAmmoProduction":
				case "FinishResearchProjectileImmediately":
					// Only the rubies: the client follows with FinishBuilding, FinishProjectile or
					// FinishResearchProjectile.
					AddResource(profile, "RUBY", -Int(data, "hardSpend"));
					return Reply.Ok();
				case "DestroyFortification":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					// A tenth of the room's price comes back, as ReinforcementRoomEdit counts it.
					JsonNode levelData = RoomLevel(RoomId(Str(room, "roomType")), Int(room, "roomLevel"));
					JsonNode definition = Find("roomsDefinitions", "config", "id", RoomId(Str(room, "roomType")));
					if (levelData != null && definition != null)
					{
						AddResource(profile, CostResource(Str(definition, "buyCostCategoryId")), (int)Math.Round(Int(levelData, "costValue") * 0.1));
					}
					RemoveRoom(castle, room);
					return Reply.Ok();
				}
				case "FlipFortification":
				{
					JsonObject room = Room(profile, Str(data, "roomId"));
					string type = Str(room, "roomType");
					room["roomType"] = type.Contains("LEFT") ? type.Replace("LEFT", "RIGHT") : type.Replace("RIGHT", "LEFT");
					return Reply.Ok();
				}
				case "changeCastle":
					return ChangeCastle(profile, data, path);
				#endregion

				#region Ammunition
				case "ProduceAmmo":
				{
					string id = Str(data, "projectileId");
					int amount = Math.Max(1, Int(data, "projectileAmount"));
					JsonArray queue = castle["ammoProductionList"].AsArray();
					if (queue.Count == 0)
					{
						castle["ammoProductionStartTimestamp"] = Str(data, "productionStartTimestamp");
					}
					JsonNode last = queue.Count > 0 ? queue[queue.Count - 1] : null;
					if (last != null && Str(last, "projectileId") == id)
					{
						last["projectileAmount"] = Int(last, "projectileAmount") + amount;
					}
					else
					{
						queue.Add(new JsonObject { ["projectileId"] = id, ["projectileAmount"] = amount });
					}
					SpendAmmo(profile, id, -amount);
					return Reply.Ok();
				}
				case "CancelAmmoProduction":
				{
					JsonArray queue = castle["ammoProductionList"].AsArray();
					int index = Int(data, "indexInProductionQueue");
					string id = Str(data, "projectileId");
					if (index < 0 || index >= queue.Count || Str(queue[index], "projectileId") != id)
					{
						return Reply.Error(400, "INVALID_PARAMETERS", "No " + id + " at " + index + " in the production queue", path);
					}
					TakeFromQueue(queue, index, Math.Max(1, Int(data, "projectileAmount")));
					SpendAmmo(profile, id, 1);
					return Reply.Ok();
				}
				case "FinishProjectile":
				{
					string id = Str(data, "projectileId");
					JsonArray queue = castle["ammoProductionList"].AsArray();
					int index = queue.Select(q => Str(q, "projectileId")).ToList().IndexOf(id);
					if (index >= 0)
					{
						TakeFromQueue(queue, index, 1);
					}
					AddStoredAmmo(castle, id, AmmoLevel(profile, id), user.Id, Math.Max(1, Int(data, "projectileAmount")));
					castle["ammoProductionStartTimestamp"] = queue.Count > 0 ? Now() : "";
					return Reply.Ok();
				}
				case "RemoveProjectile":
					for (int i = Math.Max(1, Int(data, "projectileAmount")); i > 0; i--)
					{
						TakeStoredAmmo(profile, Str(data, "projectileId"), -1);
					}
					return Reply.Ok();
				case "postFinishAmmoCommercial":
				{
					DateTime start;
					if (DateTime.TryParseExact(Str(castle, "ammoProductionStartTimestamp"), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
					{
						castle["ammoProductionStartTimestamp"] = start.AddSeconds(-Int(data, "reducedTime")).ToString(TimeFormat, CultureInfo.InvariantCulture);
					}
					return Reply.Ok();
				}
				case "ResearchProjectile":
				{
					string id = Str(data, "projectileId");
					int level = AmmoLevel(profile, id) + 1;
					JsonNode next = ProjectileLevel(id, level);
					if (next == null)
					{
						return Reply.Error(400, "INVALID_PARAMETERS", id + " has no level " + level, path);
					}
					AddResource(profile, ProjectileCostResource(id), -Int(next, "researchCost"));
					castle["ammoResearch"] = new JsonObject { ["projectileId"] = id, ["projectileLevel"] = level, ["researchStartTimestamp"] = Now() };
					return Reply.Ok();
				}
				case "FinishResearchProjectile":
				{
					JsonNode research = castle["ammoResearch"];
					string id = research == null ? "" : Str(research, "projectileId");
					if (id != "")
					{
						SetAmmoLevel(castle, id, Int(research, "projectileLevel"));
					}
					castle["ammoResearch"] = new JsonObject { ["projectileId"] = "", ["projectileLevel"] = 0, ["researchStartTimestamp"] = "" };
					return Reply.Ok();
				}
				#endregion
			}

			return Reply.Error(404, "URI_NOT_FOUND", "No route " + method + " " + path, path);
		}

		private Reply HandleDebug(string route, User user, JsonObject data, string path)
		{
			JsonObject profile = user.Profile;
			JsonObject castle = Castle(profile);

			switch (route)
			{
				case "AddGems":
					AddResource(profile, "RUBY", Int(data, "gems"));
					return Reply.Ok();
				case "AddProjectiles":
					// As the client's DebugAddAllAmmo(10): ten of every projectile at its level.
					foreach (JsonNode ammo in castle["ammoLevelsList"].AsArray())
					{
						AddStoredAmmo(castle, Str(ammo, "projectileId"), Int(ammo, "projectileLevel"), Str(profile, "userId"), 10);
					}
					return Reply.Ok();
				case "RemoveProjectiles":
					castle["ammoStoredList"] = new JsonArray();
					return Reply.Ok();
				case "UpgradeProjectiles":
				case "DowngradeProjectiles":
				{
					bool up = route == "UpgradeProjectiles";
					foreach (JsonNode ammo in castle["ammoLevelsList"].AsArray())
					{
						int level = Int(ammo, "projectileLevel") + (up ? 1 : -1);
						if (up ? ProjectileLevel(Str(ammo, "projectileId"), level) != null : level >= 1)
						{
							ammo["projectileLevel"] = level;
						}
					}
					return Reply.Ok();
				}
			}

			return Reply.Error(404, "URI_NOT_FOUND", "No debug route " + path, path);
		}

		#region Battle
		/// <summary>
		/// The opponent is named by id or name, or "random"; the answer is the client's
		/// BattleUserLogic.BattleUserData.
		/// </summary>
		private Reply StartBattle(User user, JsonObject data, string path)
		{
			string enemyId = Str(data, "enemyId");
			User enemy;
			if (enemyId == "random")
			{
				List<User> others = _users.Where(u => u != user).ToList();
				enemy = others.Count > 0 ? others[_random.Next(others.Count)] : null;
			}
			else
			{
				enemy = FindUser(enemyId);
			}
			if (enemy == null || enemy == user)
			{
				return Reply.Error(404, "RESOURCE_NOT_FOUND", "No opponent " + enemyId, path);
			}

			string revengeId = Str(data, "revengeFightId");
			JsonObject avenged = _fights.FirstOrDefault(f => Str(f, "_id") == revengeId);
			if (avenged != null)
			{
				avenged["revenge"] = true;
			}

			Fight fight = new Fight { Defender = enemy, Trophies = Int(_serverData, "trophiesPerWin") };
			fight.Record = new JsonObject
			{
				["_id"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant(),
				["attacker"] = new JsonObject { ["userId"] = Str(user.Profile, "userId"), ["username"] = Str(user.Profile, "username") },
				["defender"] = new JsonObject { ["userId"] = Str(enemy.Profile, "userId"), ["username"] = Str(enemy.Profile, "username") },
				["timestamp"] = UnixNow(),
				["ammoList"] = new JsonArray(),
				["attackerTrophies"] = Int(user.Profile, "trophies"),
				["defenderTrophies"] = Int(enemy.Profile, "trophies"),
				["attackerEarn"] = 0,
				["defenderEarn"] = 0,
				["replay"] = "",
				["resourcesList"] = new JsonArray(),
				["stars"] = 0,
				["percent"] = 0,
				["revenge"] = avenged != null
			};
			user.Fight = fight;

			return Reply.Json(new JsonObject
			{
				["user"] = PublicProfile(enemy),
				["enemy"] = EnemyData(enemy),
				["fightHistory"] = Str(fight.Record, "_id"),
				["trophies"] = fight.Trophies
			});
		}

		/// <summary>
		/// The attacker gets the loot and the trophies (the fight's worth plus the damage stars, when
		/// any was won; the throne star earns none, as in the client's BattleManager.EndBattle), the defender loses what was taken from its storage and production rooms;
		/// both get the fight in their history and stats.
		/// </summary>
		private void EndBattle(User user, JsonObject data)
		{
			Fight fight = CurrentFight(user);
			JsonObject record = fight.Record;
			JsonObject attacker = user.Profile;
			JsonObject defender = fight.Defender.Profile;

			int stars = Int(data, "stars");
			int damageStars = (Int(data, "percent") >= 50 ? 1 : 0) + (Int(data, "percent") == 100 ? 1 : 0);
			int earn = damageStars > 0 ? fight.Trophies + damageStars : 0;
			record["stars"] = stars;
			record["percent"] = Int(data, "percent");
			record["timestamp"] = UnixNow();
			record["attackerEarn"] = earn;
			record["defenderEarn"] = -earn;
			record["resourcesList"] = data["lootList"] != null ? data["lootList"].DeepClone() : new JsonArray();

			foreach (JsonNode loot in record["resourcesList"].AsArray())
			{
				AddResource(attacker, Str(loot, "resourceType"), Int(loot, "quantity"));
			}
			if (data["outstandingList"] != null)
			{
				foreach (JsonNode taken in data["outstandingList"].AsArray())
				{
					AddResource(defender, Str(taken, "resourceType"), -Int(taken, "quantity"));
				}
			}
			if (data["productionRooms"] != null)
			{
				foreach (JsonNode looted in data["productionRooms"].AsArray())
				{
					JsonObject room = Rooms(defender).FirstOrDefault(r => Str(r, "name") == Str(looted, "roomId"));
					if (room != null)
					{
						room["resourceProdQuantity"] = Math.Max(0, Int(room, "resourceProdQuantity") - Int(looted, "resourcesQuantity"));
					}
				}
			}

			attacker["trophies"] = Int(attacker, "trophies") + earn;
			defender["trophies"] = Math.Max(0, Int(defender, "trophies") - earn);

			JsonObject attackerStats = attacker["stats"].AsObject();
			JsonObject defenderStats = defender["stats"].AsObject();
			Increment(attackerStats, stars > 0 ? "attacksWon" : "attacksLost", 1);
			Increment(defenderStats, stars > 0 ? "defencesLost" : "defencesWon", 1);
			attackerStats["winsStreak"] = stars > 0 ? Int(attackerStats, "winsStreak") + 1 : 0;
			Increment(attackerStats, "threeStarsWins", stars >= 3 ? 1 : 0);
			Increment(attackerStats, "projectilesUsed", record["ammoList"].AsArray().Sum(a => Int(a, "projectileAmount")));

			if (stars > 0)
			{
				foreach (JsonNode slot in attacker["map"].AsArray().Where(s => s["user"] != null && Str(s["user"], "_id") == fight.Defender.Id))
				{
					// A won battle leaves gems on the slot for the winner to collect (MapSlot).
					slot["rubies"] = Int(_serverData, "rubiesPerWin");
					slot["defeated"] = true;
				}
			}

			_fights.Add(record);
			user.Fight = null;
		}

		private static Fight CurrentFight(User user)
		{
			if (user.Fight == null)
			{
				throw new InvalidOperationException("No battle in progress");
			}
			return user.Fight;
		}
		#endregion

		#region Rooms and ammunition
		private static JsonObject NewRoom(string name, string roomType, int level, int layoutId, string buildingStart)
		{
			return new JsonObject
			{
				["name"] = name, ["roomType"] = roomType, ["roomLevel"] = level, ["layoutID"] = layoutId, ["resourceProdQuantity"] = 0,
				["buildingStartTimestamp"] = buildingStart, ["lastCollectTime"] = "", ["boostFinishTime"] = "",
				["startTime"] = "", ["endTime"] = "", ["upgradeType"] = ""
			};
		}

		/// As the client's CastleDataViewer.GetNextLayoutId: the first gap in the sorted room ids.
		private static int NextLayoutId(JsonArray positions)
		{
			int next = 0;
			foreach (int id in positions.Select(p => Int(p, "roomID")).OrderBy(i => i))
			{
				if (id > next)
				{
					return next;
				}
				next++;
			}
			return next;
		}

		private static void SetPosition(JsonArray positions, int layoutId, double x, double y)
		{
			JsonNode entry = positions.FirstOrDefault(p => Int(p, "roomID") == layoutId);
			if (entry == null)
			{
				entry = new JsonObject { ["roomID"] = layoutId };
				positions.Add(entry);
			}
			entry["position"] = new JsonObject { ["x"] = x, ["y"] = y };
		}

		private static void RemoveRoom(JsonObject castle, JsonObject room)
		{
			castle["roomsList"].AsArray().Remove(room);
			foreach (JsonNode layout in castle["layout"].AsArray())
			{
				JsonArray positions = layout["rooms"].AsArray();
				foreach (JsonNode position in positions.Where(p => Int(p, "roomID") == Int(room, "layoutID")).ToList())
				{
					positions.Remove(position);
				}
			}
		}

		/// <summary>
		/// As CastleManager counts it: the room's stock plus what it produced since the last collect
		/// (twice the rate while boosted), up to the room's capacity.
		/// </summary>
		private int RoomStock(JsonObject room, DateTime now)
		{
			JsonNode levelData = RoomLevel(RoomId(Str(room, "roomType")), Int(room, "roomLevel"));
			if (levelData == null)
			{
				return Int(room, "resourceProdQuantity");
			}
			DateTime last, boostEnd;
			DateTime.TryParseExact(Str(room, "lastCollectTime"), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out last);
			DateTime.TryParseExact(Str(room, "boostFinishTime"), TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out boostEnd);
			DateTime boostedUntil = boostEnd < last ? last : boostEnd > now ? now : boostEnd;
			double boosted = (boostedUntil - last).TotalSeconds;
			double normal = (now - boostedUntil).TotalSeconds;
			double produced = Math.Floor((normal + 2 * boosted) * Num(levelData, "productionRate"));
			return (int)Math.Min(Int(levelData, "capacity"), Int(room, "resourceProdQuantity") + produced);
		}

		private static bool IsProduction(JsonObject room)
		{
			string type = Str(room, "roomType");
			return type == "TAX_COLLECTOR" || type == "ALCHEMICAL_WORKSHOP";
		}

		/// <summary>
		/// Takes (sign -1) or gives back (sign 1) the price of a room's level, in the resource its
		/// definition names: the buy price for a new room, the upgrade price otherwise.
		/// </summary>
		private void SpendRoomLevel(JsonObject profile, JsonObject room, int level, int sign)
		{
			string roomId = RoomId(Str(room, "roomType"));
			JsonNode levelData = RoomLevel(roomId, level);
			JsonNode definition = Find("roomsDefinitions", "config", "id", roomId);
			if (levelData == null || definition == null)
			{
				return;
			}
			string category = Str(definition, Int(room, "roomLevel") == 0 ? "buyCostCategoryId" : "upgradeCostCategoryId");
			AddResource(profile, CostResource(category), sign * Int(levelData, "costValue"));
		}

		private Reply ChangeCastle(JsonObject profile, JsonObject data, string path)
		{
			JsonNode level = _serverData["castleLevels"][Str(data, "castleType")];
			if (level == null)
			{
				return Reply.Error(400, "INVALID_PARAMETERS", "No castle " + Str(data, "castleType"), path);
			}
			foreach (JsonObject room in Rooms(profile).Where(r => Int(r, "roomLevel") > 0))
			{
				int target = level.GetValue<int>();
				while (target > 1 && RoomLevel(RoomId(Str(room, "roomType")), target) == null)
				{
					target--;
				}
				room["roomLevel"] = target;
			}
			return Reply.Ok();
		}

		/// Takes (amount negative) or gives back the production price of a projectile.
		private void SpendAmmo(JsonObject profile, string projectileId, int amount)
		{
			JsonNode levelData = ProjectileLevel(projectileId, AmmoLevel(profile, projectileId));
			if (levelData != null)
			{
				AddResource(profile, ProjectileCostResource(projectileId), amount * Int(levelData, "costValue"));
			}
		}

		private static void TakeFromQueue(JsonArray queue, int index, int amount)
		{
			JsonNode entry = queue[index];
			entry["projectileAmount"] = Int(entry, "projectileAmount") - amount;
			if (Int(entry, "projectileAmount") <= 0)
			{
				queue.RemoveAt(index);
				// Neighbours of the same projectile join, as in the client's queue.
				for (int i = queue.Count - 1; i >= 1; i--)
				{
					if (Str(queue[i], "projectileId") == Str(queue[i - 1], "projectileId"))
					{
						queue[i - 1]["projectileAmount"] = Int(queue[i - 1], "projectileAmount") + Int(queue[i], "projectileAmount");
						queue.RemoveAt(i);
					}
				}
			}
		}

		private static void AddStoredAmmo(JsonObject castle, string projectileId, int level, string ownerId, int amount)
		{
			JsonArray stored = castle["ammoStoredList"].AsArray();
			JsonNode entry = stored.FirstOrDefault(a => Str(a, "projectileId") == projectileId && Int(a, "projectileLevel") == level);
			if (entry == null)
			{
				stored.Add(new JsonObject { ["projectileId"] = projectileId, ["ownerId"] = ownerId, ["projectileLevel"] = level, ["projectileAmount"] = amount });
			}
			else
			{
				entry["projectileAmount"] = Int(entry, "projectileAmount") + amount;
			}
		}

		/// One stored projectile of this id (and level, unless -1) is taken out.
		private static void TakeStoredAmmo(JsonObject profile, string projectileId, int level)
		{
			JsonArray stored = Castle(profile)["ammoStoredList"].AsArray();
			JsonNode entry = stored.FirstOrDefault(a => Str(a, "projectileId") == projectileId && (level < 0 || Int(a, "projectileLevel") == level))
				?? stored.FirstOrDefault(a => Str(a, "projectileId") == projectileId);
			if (entry == null)
			{
				return;
			}
			entry["projectileAmount"] = Int(entry, "projectileAmount") - 1;
			if (Int(entry, "projectileAmount") <= 0)
			{
				stored.Remove(entry);
			}
		}

		/// The researched level, also for the stored projectiles of that id.
		private static void SetAmmoLevel(JsonObject castle, string projectileId, int level)
		{
			foreach (JsonNode entry in castle["ammoLevelsList"].AsArray().Where(a => Str(a, "projectileId") == projectileId))
			{
				entry["projectileLevel"] = level;
			}
			JsonNode stored = castle["ammoStoredList"].AsArray().FirstOrDefault(a => Str(a, "projectileId") == projectileId);
			if (stored != null)
			{
				stored["projectileLevel"] = level;
			}
		}

		private static JsonObject MapSlot(JsonObject profile, int locationId)
		{
			JsonNode slot = profile["map"].AsArray().FirstOrDefault(s => Int(s, "locationId") == locationId);
			if (slot == null)
			{
				throw new ArgumentException("No map slot " + locationId);
			}
			return slot.AsObject();
		}

		private static void SetQuantity(JsonArray resources, string type, int quantity)
		{
			JsonNode entry = resources.FirstOrDefault(r => Str(r, "resourceType") == type);
			if (entry == null)
			{
				resources.Add(new JsonObject { ["resourceType"] = type, ["quantity"] = quantity });
			}
			else
			{
				entry["quantity"] = quantity;
			}
		}

		private static void Increment(JsonObject values, string key, int amount)
		{
			values[key] = Int(values, key) + amount;
		}
		#endregion
	}
}
