// Stand-in for the game's server: the users and their profiles in memory, sign-in, and the reads
// of profile, map and economy data that the routes (Routes.cs) share.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class User
	{
		public string Id;
		public string Password;
		public string Token = "";
		public JsonObject Profile;
		/// The battle started by postStartBattle and closed by postEndBattle.
		public Fight Fight;
	}

	public partial class Game
	{
		private const string ApiPrefix = "/v4/";
		private const string DebugPrefix = "/debug/";
		private const string HealthPrefix = "/_internal/server/health/";
		public const string TimeFormat = "dd/MM/yyyy HH:mm:ss";

		private readonly JsonObject _balconomy;
		private readonly JsonObject _serverData;
		private readonly List<User> _users = new List<User>();
		private readonly List<JsonObject> _fights = new List<JsonObject>();
		private readonly Dictionary<string, string> _replays = new Dictionary<string, string>();
		private readonly Random _random = new Random();
		private int _nextPlayer = 1;

		public Game(JsonObject balconomy, JsonObject serverData)
		{
			_balconomy = balconomy;
			_serverData = serverData;

			// The opponents are users like any other, only nobody signs in as them.
			foreach (JsonNode opponent in serverData["opponents"].AsArray())
			{
				User user = CreateUser("", "");
				user.Profile["username"] = Str(opponent, "username");
				user.Profile["trophies"] = Int(opponent, "trophies");
			}
		}

		/// <summary>Every request that reached the server: method, path and body.</summary>
		public readonly System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();

		/// <summary>While set, the server is lost: it stops listening, so connections are refused.</summary>
		public bool Down
		{
			get { return !Listener.IsListening; }
			set { if (value) Listener.Stop(); else Listener.Start(); }
		}

		internal System.Net.HttpListener Listener;

		/// <summary>The profile the server holds for a user named by id, sign-in or display name.</summary>
		public JsonObject Profile(string name)
		{
			return FindUser(name)?.Profile;
		}

		/// <summary>
		/// The request is recorded once handled, so whoever sees it in Requests also sees what it
		/// changed.
		/// </summary>
		public Reply Handle(string method, string path, NameValueCollection query, string authorization, string body)
		{
			try
			{
				return Route(method, path, query, authorization, body);
			}
			finally
			{
				lock (Requests) Requests.Add(method + " " + path + " " + body);
			}
		}

		private Reply Route(string method, string path, NameValueCollection query, string authorization, string body)
		{
			if (path.StartsWith(HealthPrefix))
			{
				return Reply.Ok();
			}

			bool debug = path.StartsWith(DebugPrefix);
			if (!debug && !path.StartsWith(ApiPrefix))
			{
				return Reply.Error(404, "URI_NOT_FOUND", "No route " + path, path);
			}

			string route = path.Substring(debug ? DebugPrefix.Length : ApiPrefix.Length);
			JsonObject data = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();

			if (route == "init" && method == "POST" && !debug)
			{
				return Init(data, path);
			}

			User user = FindByToken(authorization);
			if (user == null)
			{
				return Reply.Error(401, "UNAUTHORIZED", "Not signed in", path);
			}

			return debug ? HandleDebug(route, user, data, path) : HandleRoute(method, route, user, data, query, path);
		}

		#region Users
		private User CreateUser(string userId, string email)
		{
			int number = _nextPlayer++;
			User user = new User();
			user.Id = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
			user.Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
			user.Profile = _serverData["newProfile"].DeepClone().AsObject();
			user.Profile["_id"] = user.Id;
			user.Profile["userId"] = string.IsNullOrEmpty(userId) ? "player" + number : userId;
			user.Profile["email"] = email;
			foreach (JsonNode ammo in Castle(user.Profile)["ammoStoredList"].AsArray())
			{
				ammo["ownerId"] = user.Id;
			}
			_users.Add(user);
			return user;
		}

		/// <summary>
		/// An empty name (a first start, or credentials the client has cleared) makes a new
		/// account; a known name needs its password; an unknown name is refused like a wrong
		/// password, so the client clears its credentials and asks again.
		/// </summary>
		private Reply Init(JsonObject data, string path)
		{
			string userId = Str(data, "userId");
			string email = Str(data, "email");
			string password = Str(data, "password");

			User user;
			if (string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(email))
			{
				user = CreateUser("", "");
			}
			else
			{
				user = _users.FirstOrDefault(u => Str(u.Profile, "userId") == userId || (userId == "" && Str(u.Profile, "email") == email));
				if (user == null || user.Password != password)
				{
					return Reply.Error(401, "AUTH_FAILED", "Wrong user name or password", path);
				}
			}

			user.Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			FillMap(user);

			JsonObject reply = new JsonObject();
			reply["user"] = OwnProfile(user);
			reply["balconomy"] = _balconomy.DeepClone();
			reply["password"] = user.Password;
			reply["access_token"] = user.Token;
			return Reply.Json(reply);
		}

		private User FindByToken(string authorization)
		{
			const string bearer = "Bearer ";
			if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith(bearer))
			{
				return null;
			}
			string token = authorization.Substring(bearer.Length);
			return _users.FirstOrDefault(u => u.Token != "" && u.Token == token);
		}

		/// <summary>
		/// A user named by its id, its sign-in name or its display name.
		/// </summary>
		private User FindUser(string name)
		{
			return _users.FirstOrDefault(u => u.Id == name)
				?? _users.FirstOrDefault(u => Str(u.Profile, "userId") == name)
				?? _users.FirstOrDefault(u => Str(u.Profile, "username") == name);
		}

		/// The profile as its owner gets it; the password travels only in InitData.
		private static JsonObject OwnProfile(User user)
		{
			JsonObject profile = user.Profile.DeepClone().AsObject();
			profile["password"] = "";
			return profile;
		}

		/// Another player's profile: the castle and the stats, without the map, the clouds or the
		/// email.
		private static JsonObject PublicProfile(User user)
		{
			JsonObject profile = OwnProfile(user);
			profile["email"] = "";
			profile["map"] = new JsonArray();
			profile["cloud"] = new JsonArray();
			return profile;
		}

		/// How the map shows an opponent (BasicEnemyUserData).
		private JsonObject EnemyData(User user)
		{
			JsonObject throne = Rooms(user.Profile).FirstOrDefault(r => Str(r, "roomType") == "THRONE");
			return new JsonObject
			{
				["_id"] = user.Id,
				["userId"] = Str(user.Profile, "userId"),
				["username"] = Str(user.Profile, "username"),
				["clan_name"] = "",
				["profileType"] = "PLAYER",
				["gold"] = ResourceQuantity(user.Profile, "GOLD"),
				["mana"] = ResourceQuantity(user.Profile, "MANA"),
				["trophies"] = Int(user.Profile, "trophies"),
				["throneLevel"] = throne != null ? Int(throne, "roomLevel") : 0,
				["level"] = 0
			};
		}
		#endregion

		#region Map
		/// <summary>
		/// Slots 1 up to the radar's range for the explorer room's level; a free slot gets an
		/// opponent that is not on the map yet; its gems come once it is beaten.
		/// </summary>
		private void FillMap(User user)
		{
			JsonArray map = user.Profile["map"].AsArray();
			int explorerLevel = Rooms(user.Profile).Where(r => Str(r, "roomType") == "EXPLORER").Select(r => Int(r, "roomLevel")).DefaultIfEmpty(0).Max();
			JsonNode radar = _balconomy["balance"]["radarRanges"].AsArray().FirstOrDefault(r => Int(r, "level") == explorerLevel);
			int slots = radar != null ? Int(radar, "slotRange") : 0;

			for (int slot = 1; slot <= slots; slot++)
			{
				JsonObject entry = map.Select(n => n.AsObject()).FirstOrDefault(s => Int(s, "locationId") == slot);
				if (entry == null)
				{
					entry = new JsonObject { ["locationId"] = slot, ["occupied"] = false, ["defeated"] = false, ["rubies"] = 0 };
					map.Add(entry);
				}
				if (!Bool(entry, "occupied"))
				{
					PutOpponent(user, entry);
				}
			}
		}

		private void PutOpponent(User user, JsonObject slot)
		{
			HashSet<string> onMap = new HashSet<string>(user.Profile["map"].AsArray().Where(s => s["user"] != null).Select(s => Str(s["user"], "_id")));
			List<User> free = _users.Where(u => u != user && !onMap.Contains(u.Id)).ToList();
			if (free.Count == 0)
			{
				return;
			}
			slot["user"] = EnemyData(free[_random.Next(free.Count)]);
			slot["occupied"] = true;
			slot["defeated"] = false;
			slot["rubies"] = 0;
		}

		/// The map, and the loot cart with what the profile says was left in it.
		private static JsonObject MapData(User user)
		{
			JsonObject lootCart = user.Profile["lootCart"].AsObject();
			JsonArray left = lootCart["lootCartResourcesList"] as JsonArray ?? new JsonArray();
			return new JsonObject
			{
				["map"] = user.Profile["map"].DeepClone(),
				["lootCart"] = new JsonObject
				{
					["goldInLootCart"] = left.Where(r => Str(r, "resourceType") == "GOLD").Sum(r => Int(r, "quantity")),
					["manaInLootCart"] = left.Where(r => Str(r, "resourceType") == "MANA").Sum(r => Int(r, "quantity")),
					["lastLootCartCollectedTimestamp"] = (long)Num(lootCart, "lastLootCartCollectedTimestamp")
				}
			};
		}
		#endregion

		#region Profile and economy reads
		public static string Str(JsonNode node, string key)
		{
			JsonNode value = node[key];
			if (value == null)
			{
				return "";
			}
			return value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
		}

		public static double Num(JsonNode node, string key)
		{
			JsonNode value = node[key];
			return value == null ? 0 : double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture);
		}

		public static int Int(JsonNode node, string key)
		{
			return (int)Math.Round(Num(node, key));
		}

		public static bool Bool(JsonNode node, string key)
		{
			JsonNode value = node[key];
			return value != null && value.GetValueKind() == JsonValueKind.True;
		}

		private static JsonObject Castle(JsonObject profile)
		{
			return profile["castle"].AsObject();
		}

		private static IEnumerable<JsonObject> Rooms(JsonObject profile)
		{
			return Castle(profile)["roomsList"].AsArray().Select(n => n.AsObject());
		}

		private static JsonObject Room(JsonObject profile, string name)
		{
			JsonObject room = Rooms(profile).FirstOrDefault(r => Str(r, "name") == name);
			if (room == null)
			{
				throw new ArgumentException("No room " + name);
			}
			return room;
		}

		private static int ResourceQuantity(JsonObject profile, string type)
		{
			return Castle(profile)["resourcesList"].AsArray().Where(r => Str(r, "resourceType") == type).Sum(r => Int(r, "quantity"));
		}

		/// <summary>
		/// Adds (or, negative, takes) gold, mana or rubies; RUBY is the hard currency, whose
		/// spending is counted. Nothing goes below zero.
		/// </summary>
		private static void AddResource(JsonObject profile, string type, int amount)
		{
			if (type == "RUBY")
			{
				JsonObject currency = profile["currency"].AsObject();
				currency["hard"] = Math.Max(0, Int(currency, "hard") + amount);
				if (amount < 0)
				{
					currency["hardSpent"] = Int(currency, "hardSpent") - amount;
				}
				return;
			}

			JsonArray list = Castle(profile)["resourcesList"].AsArray();
			JsonObject entry = list.Select(n => n.AsObject()).FirstOrDefault(r => Str(r, "resourceType") == type);
			if (entry == null)
			{
				entry = new JsonObject { ["resourceType"] = type, ["quantity"] = 0 };
				list.Add(entry);
			}
			entry["quantity"] = Math.Max(0, Int(entry, "quantity") + amount);
		}

		/// The economy's cost category ("resourceGold" …) as a resource type.
		private static string CostResource(string costCategory)
		{
			switch (costCategory)
			{
				case "resourceMana": return "MANA";
				case "resourceRuby":
				case "resourceHard": return "RUBY";
				default: return "GOLD";
			}
		}

		private string RoomId(string roomType)
		{
			JsonNode id = _serverData["roomIds"][roomType];
			if (id == null)
			{
				throw new ArgumentException("Unknown room type " + roomType);
			}
			return id.GetValue<string>();
		}

		private JsonNode Find(string list, string section, string idKey, string id)
		{
			return _balconomy[section][list].AsArray().FirstOrDefault(n => Str(n, idKey) == id);
		}

		/// The room's level entry of the economy, or null past its last level.
		private JsonNode RoomLevel(string roomId, int level)
		{
			JsonNode param = Find("roomParams", "balance", "id", roomId);
			return param == null ? null : param["roomLevels"].AsArray().FirstOrDefault(l => Int(l, "level") == level);
		}

		private JsonNode ProjectileLevel(string projectileId, int level)
		{
			JsonNode param = Find("projectileParams", "balance", "id", RawProjectileId(projectileId));
			return param == null ? null : param["projectileLevels"].AsArray().FirstOrDefault(l => Int(l, "level") == level);
		}

		private string ProjectileCostResource(string projectileId)
		{
			JsonNode definition = Find("projectilesDefinitions", "config", "id", RawProjectileId(projectileId));
			return CostResource(definition == null ? "" : Str(definition, "costCategoryId"));
		}

		/// As the client reads it: the part before the first underscore.
		private static string RawProjectileId(string projectileId)
		{
			return projectileId.Split('_')[0];
		}

		private static int AmmoLevel(JsonObject profile, string projectileId)
		{
			JsonNode entry = Castle(profile)["ammoLevelsList"].AsArray().FirstOrDefault(a => Str(a, "projectileId") == projectileId);
			return entry == null ? 1 : Int(entry, "projectileLevel");
		}

		public static string Now()
		{
			return DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture);
		}

		public static long UnixNow()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
		#endregion
	}
}
