using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 10 and 11: scouting an enemy castle and fighting a battle against it.
/// </summary>
public class BattleTests
{
	static int Gold { get { return Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceManager.ResourceType.GOLD); } }

	/// <summary>
	/// A battle against an opponent of the map: started on the server, a shot takes a stored
	/// projectile, an archer of the castle shoots the catapult, the rooms knocked out give the damage
	/// percent, the stars and the enemy's gold and mana, and the end of the castle ends the battle
	/// with EndBattle and its summary.
	/// </summary>
	[Fact]
	public void ABattleIsFoughtAndEndsWithItsSummary()
	{
		using (Scenes.Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent();
			int gold = Gold, trophies = Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies(), mark = GameRun.Mark();
			Scenes.Attack(target.user._id);
			Assert.True(GameRun.Reached(mark, "/postStartBattle "));
			Assert.Equal(target.user.username, Singleton.BattleManager.GetEnemyPlayerName());
			Singleton.BattleManager.BeginBattle();

			string ammo = Singleton.CatapultManager.currentlyUsedAmmo;
			int stored = Singleton.ProjectileManager.GetAmmoAmount(ammo);
			GameObject shot = Scenes.Shoot();
			Assert.NotNull(shot);
			Assert.Equal(stored - 1, Singleton.ProjectileManager.GetAmmoAmount(ammo));
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postFightShootProjectile "), 300));

			float hp = Singleton.CatapultManager.GetHpLeft();
			Scenes.AddRoom("ARCHER");
			Assert.True(GameRun.RunUntil(() => Singleton.CatapultManager.GetHpLeft() < hp, 400), "the archer did not hit the catapult");

			List<float> damage = new List<float>();
			List<int> stars = new List<int>();
			BattleManager.BattleDamageCountChange onDamage = d => damage.Add(d);
			BattleManager.BattleStarsCountChange onStars = n => stars.Add(n);
			Singleton.BattleManager.OnBattleDamageCountChange += onDamage;
			Singleton.BattleManager.OnBattleStarsCountChange += onStars;
			try
			{
				shot.SendMessage("OnTriggerEnter2D", Scenes.Tile(Scenes.Room(DataManager.CastleDataManager.CastleData.RoomType.BUILDER)));
				GameRun.Frames(2);
				Assert.True(shot == null, "the shot did not explode on the castle");
				List<GameObject> rooms = Singleton.CastleManager.myCastle.Rooms.OrderBy(r => r.GetComponent<BaseRoom>().RoomType == DataManager.CastleDataManager.CastleData.RoomType.THRONE).ToList();
				for (int i = 0; i < rooms.Count; i++)
					Scenes.Hit(rooms[i], 10000f);
			}
			finally
			{
				Singleton.BattleManager.OnBattleDamageCountChange -= onDamage;
				Singleton.BattleManager.OnBattleStarsCountChange -= onStars;
			}
			int count = Singleton.CastleManager.myCastle.Rooms.Count;
			Assert.Equal(Enumerable.Range(1, count).Select(i => 100 * i / count), damage.Select(d => (int)d));
			Assert.Equal(new[] { 1, 2, 3 }, stars);
			Assert.Equal(target.user.gold, Singleton.ResourceManager.GoldLooted);
			Assert.Equal(target.user.mana, Singleton.ResourceManager.ManaLooted);

			// The castle is down: once the shots are gone the battle ends by itself.
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postEndBattle "), 600), "the battle did not end");
			Assert.Contains("\"stars\":3", Scenes.Body(mark, "/postEndBattle "));
			// The fight's worth (10 on the server) and the stars of the damage; the throne's star wins no trophy.
			Assert.Equal(trophies + 10 + 2, Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
			Assert.Equal(Math.Min(gold + target.user.gold, Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceManager.ResourceType.GOLD)), Gold);
			SummaryPopup summary = Scenes.Summary();
			Assert.Equal("100%", summary.damageResult.GetTextFromLabel());
			Assert.Equal(target.user.gold.ToString(), summary.goldLabel.GetTextFromLabel());
		}
	}

	/// <summary>
	/// A battle given up with less than half of the castle down wins no star: the loot of a
	/// storage room is given back, no trophy is won and the opponent is not beaten by it.
	/// </summary>
	[Fact]
	public void ABattleGivenUpUnderHalfWinsNothing()
	{
		using (Scenes.Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent();
			int gold = Gold, trophies = Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies(), mark = GameRun.Mark();
			Scenes.Attack(target.user._id);
			Singleton.BattleManager.BeginBattle();
			Scenes.Hit(Scenes.Room(DataManager.CastleDataManager.CastleData.RoomType.BUILDER), 10000f);
			Scenes.Hit(Scenes.Room(DataManager.CastleDataManager.CastleData.RoomType.THRONE), 20f);
			Assert.True(Singleton.ResourceManager.GoldLooted > 0);
			Scenes.End();
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postEndBattle "), 300));
			string body = Scenes.Body(mark, "/postEndBattle ");
			Assert.Contains("\"stars\":0", body);
			Assert.Contains("\"lootList\":[{\"resourceType\":\"GOLD\",\"quantity\":0},{\"resourceType\":\"MANA\",\"quantity\":0}]", body);
			Assert.Equal(trophies, Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
			Assert.Equal(gold, Gold);
			Assert.Equal(target.defeated, Singleton.DataManager.ProfileManager.JSONData.map.Find(s => s.locationId == target.locationId).defeated);
		}
	}

	/// <summary>
	/// Scouting an opponent of the map: its profile is fetched, its castle shown with the gold and
	/// mana that can be looted from it, and the scout screen's battle button attacks it.
	/// </summary>
	[Fact]
	public void AScoutedCastleShowsItsLootAndIsAttackedFromThere()
	{
		using (Scenes.Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent();
			int mark = GameRun.Mark();
			Usefull.Request.GetUserData(target.user._id, BattleUserLogic.OnScoutUserDataComplete, BattleUserLogic.OnBattleUserDataError);
			Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_SCOUT), "no scout scene");
			Assert.True(GameRun.Reached(mark, "/getUserData "));
			Assert.Equal(target.user._id, Singleton.BattleManager.ScoutedUserId);
			ScoutSceneLayout layout = UnityEngine.Object.FindObjectOfType<ScoutSceneLayout>();
			Assert.Equal(target.user.gold.ToString(), layout.EnemyGold.CurrentAmountLabel.GetTextFromLabel());
			Assert.Equal(target.user.mana.ToString(), layout.EnemyMana.CurrentAmountLabel.GetTextFromLabel());

			layout.myButtons.First(b => b.name == "buttonBattle").GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_BATTLE), "no battle from the scout scene");
			Assert.Contains(target.user._id, Scenes.Body(mark, "/postStartBattle "));
			Assert.Equal(target.user.username, Singleton.BattleManager.GetEnemyPlayerName());
		}
	}
}

/// <summary>
/// The battle, scout, replay and map scenes and the prefabs they load are engine assets: these are
/// their objects in the plainest form the scripts read, with the real classes.
/// </summary>
internal static class Scenes
{
	static bool s_Registered;
	static tk2dSpriteCollectionData s_Atlas;

	static string s_Log = Environment.GetEnvironmentVariable("BJ_PROBE");
	internal static void Log()
	{
		if (s_Log == null || s_Registered) return;
		File.WriteAllText(s_Log, "");
		Application.logMessageReceived += (c, st, t) => { if (t != LogType.Log) File.AppendAllText(s_Log, "[" + t + "] " + c + (t == LogType.Exception ? "\n" + st : "") + "\n"); };
	}

	internal static void Note(string s) { if (s_Log != null) File.AppendAllText(s_Log, "PROBE: " + s + "\n"); }
	internal static void Note(int mark) { lock (GameRun.Server.Requests) foreach (string r in GameRun.Server.Requests.Skip(mark)) if (!r.Contains("health")) Note(r.Substring(0, Math.Min(150, r.Length))); }

	/// <summary>
	/// The running game in MAIN with the scenes registered, played by a player past the tutorial;
	/// disposing gives the tutorial state back and returns to MAIN.
	/// </summary>
	internal static IDisposable Start()
	{
		GameRun.Start();
		Log();
		Register();
		if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
			new Game(0).Dispose();
		Game game = new Game(Singleton.DataManager.ProfileManager.JSONData.currentTutorialState);
		Singleton.DataManager.ProfileManager.JSONData.currentTutorialState = (int)TutorialManager.ETutorialState.TUTORIAL_END;
		return game;
	}

	sealed class Game : IDisposable
	{
		readonly int _tutorial;

		public Game(int tutorial) { _tutorial = tutorial; }

		public void Dispose()
		{
			Singleton.DataManager.ProfileManager.JSONData.currentTutorialState = _tutorial;
			if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE)
			{
				Singleton.BattleManager.EndBattle();
				GameRun.RunUntil(() => Singleton.GuiManager.Popups.SummaryPopup.IsShow(), 120);
			}
			Singleton.ReplayManager.PauseReplaying();
			if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
				GameRun.RunUntil(() => Leave(), 60);
		}
	}

	static void Register()
	{
		if (s_Registered)
			return;
		s_Registered = true;
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
		s_Atlas = EngineLoop.CreatePrefab("Atlas").AddComponent<tk2dSpriteCollectionData>();
		s_Atlas.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "image", boundsData = new[] { Vector3.zero, Vector3.one }, untrimmedBoundsData = new[] { Vector3.zero, Vector3.one } } };
		foreach (string type in Enum.GetNames(typeof(DataManager.CastleDataManager.CastleData.RoomType)))
		{
			GameObject room = EngineLoop.CreatePrefab(type);
			BaseRoomBattle script = room.AddComponent<BaseRoomBattle>();
			room.AddComponent<BaseRoomHelper>();
			GameObject tile = Go(room, "a1", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(TileJoint), typeof(BaseRoomTile));
			tile.layer = LayerMask.NameToLayer("ROOM_TILE");
			tile.GetComponent<BaseRoomTile>().RoomTile = Go(tile, "RoomTile", typeof(MeshFilter), typeof(BaseDestructibleControl));
			script.RoomGrid = new[] { tile };
			script.RoomDecor = new GameObject[0];
			EngineLoop.RegisterResource("Prefabs/Common/Objects/Play/Rooms/" + type, room);
		}
		foreach (string name in new[] { "FastHitParticle", "Puff_01", "Puff_03", "Punch_03", "arrowHitCatapultParticle", "cannonballHitCatapultParticle", "particleManaSmoke", "rocketFlyParticle", "tutorialMapParticle" })
			EngineLoop.RegisterResource("Prefabs/Castle/Particles/" + name, Prefab(name, typeof(ParticleControl)));
		GameObject explosion = Prefab("Explosion", typeof(ExplosionDamageObject));
		foreach (string name in new[] { "FastProjectile", "BigProjectile" })
		{
			GameObject projectile = Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AttributeProjectile));
			projectile.GetComponent<AttributeProjectile>().projectileSprite = Go(projectile, "sprite");
			projectile.GetComponent<AttributeProjectile>().DamageObject = explosion;
			EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/" + name, projectile);
		}
		GameObject arrow = Prefab("DefenceArrowProjectile", typeof(ArrowProjectile));
		arrow.GetComponent<ArrowProjectile>().sprite = Go(arrow, "sprite");
		EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/Defence/DefenceArrowProjectile", arrow);
		EngineLoop.RegisterResource("Prefabs/Castle/Tools/ReplayEvent", EngineLoop.CreatePrefab("ReplayEvent"));

		EngineLoop.RegisterScene("BATTLE", () =>
		{
			GameObject catapult = new GameObject("catapult");
			catapult.transform.position = new Vector3(10f, 5f, 0f);
			BaseCatapultControl control = catapult.AddComponent<BaseCatapultControl>();
			control.PivotPosition = Go(catapult, "pivot").transform;
			control.PivotPosition.localPosition = new Vector3(0f, 2f, 0f);
			catapult.AddComponent<BaseCatapultHelper>().catapultCollections = new List<tk2dSpriteCollectionData>();
			catapult.AddComponent<CatapultRecorder>().arm = control.arm = Go(catapult, "arm");
			Castle();
			PopupManager summary = Popups();
			SummaryPopup popup = Popup<SummaryPopup>(summary, PopupManager.EPopupType.SUMMARY_POPUP);
			popup.myButtons = new[] { Button(popup.gameObject, "buttonOK") };
			popup.stars = new[] { Go(popup.gameObject, "star1"), Go(popup.gameObject, "star2"), Go(popup.gameObject, "star3") };
			popup.playerPagon = Pagon(popup.gameObject);
			popup.enemyPagon = Pagon(popup.gameObject);
			popup.damageResult = Label(popup.gameObject, "damage");
			popup.playerName = Label(popup.gameObject, "player");
			popup.playerClanName = Label(popup.gameObject, "playerClan");
			popup.enemyName = Label(popup.gameObject, "enemy");
			popup.enemyClanName = Label(popup.gameObject, "enemyClan");
			popup.goldLabel = Label(popup.gameObject, "gold");
			popup.manaLabel = Label(popup.gameObject, "mana");
			popup.trophiesLabel = Label(popup.gameObject, "trophies");
			popup.awardsLabel = Label(popup.gameObject, "awards");
		});
		EngineLoop.RegisterScene("SCOUT", () =>
		{
			Castle();
			Popups();
			ScoutSceneLayout layout = Go(null, "ScoutSceneLayout", typeof(ScoutSceneLayout)).GetComponent<ScoutSceneLayout>();
			layout.EnemyGold = Resource(layout.gameObject, "enemyGold");
			layout.EnemyMana = Resource(layout.gameObject, "enemyMana");
			layout.PlayerGold = Resource(layout.gameObject, "buttonGold").gameObject;
			layout.PlayerMana = Resource(layout.gameObject, "buttonMana").gameObject;
			layout.PlayerRuby = Resource(layout.gameObject, "buttonGems").gameObject;
			layout.InfoLabel = Go(layout.gameObject, "InfoLabel", typeof(MainSceneRoomInfoLabel));
			layout.myButtons = new[] { Button(layout.gameObject, "buttonMap"), Button(layout.gameObject, "buttonBattle") };
		});
		GameObject bonus = Prefab("MapBonusConrol", typeof(GUIWidgetInput), typeof(BaseButton));
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/MapBonusConrol", bonus);
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/FlyingResourceControl", Prefab("FlyingResourceControl", typeof(FlyingResourceControl), typeof(ComponentRenderPriorityOffset)));
		TextParticle text = Prefab("TextParticle", typeof(TextParticle), typeof(UIScaler)).GetComponent<TextParticle>();
		text.GetComponent<UIScaler>().scaleMultiplierCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
		text.textMesh = Label(text.gameObject, "text").gameObject;
		text.backgroundBaloon = Go(text.gameObject, "baloon", typeof(tk2dSlicedSprite), typeof(BaseControl)).GetComponent<tk2dSlicedSprite>();
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/TextParticle", text.gameObject);
		PriceControl price = Prefab("PriceControlMapCloud", typeof(PriceControl)).GetComponent<PriceControl>();
		price.alignedControls = new GameObject[0];
		price.priceLabel = Label(price.gameObject, "price").gameObject;
		price.priceIco = Go(price.gameObject, "ico");
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/PriceControlMapCloud", price.gameObject);
		EngineLoop.RegisterScene("MAP", () =>
		{
			Cameras();
			new GameObject("particleContainer").AddComponent<ParticleContainer>().particles = new GameObject[0];
			MapSlotContextPopup popup = Popup<MapSlotContextPopup>(Popups(), PopupManager.EPopupType.MAP_SLOT_CONTEXT_POPUP);
			popup.myButtons = new[] { "buttonAttack", "buttonScout", "buttonFindNew", "buttonProfile" }.Select(b => Button(popup.gameObject, b)).ToArray();
			popup.conqueredCastleContainer = Go(popup.gameObject, "conquered", typeof(BaseControl));
			popup.enemyCastleContainer = Go(popup.gameObject, "enemy", typeof(BaseControl));
			popup.tributeGoldText = Label(popup.gameObject, "tributeGold").gameObject;
			popup.tributeManaText = Label(popup.gameObject, "tributeMana").gameObject;
			popup.enemyGoldText = Label(popup.gameObject, "enemyGold").gameObject;
			popup.enemyManaText = Label(popup.gameObject, "enemyMana").gameObject;
			popup.userNameLabel = Label(popup.gameObject, "userName").gameObject;
			popup.playerTitleLabel = Label(popup.gameObject, "playerTitle").gameObject;
			popup.enemyPagonControl = Pagon(popup.gameObject);
			popup.PriceContainer = Go(popup.gameObject, "price", typeof(BaseControlContainer));
			popup.PriceContainer.GetComponent<BaseControlContainer>().alignedControls = new GameObject[0];
			Label(popup.PriceContainer, "premiumButtonTextLabel");

			MapSceneLayout layout = Go(null, "MapSceneLayout", typeof(MapSceneLayout)).GetComponent<MapSceneLayout>();
			layout.myButtons = new GameObject[0];
			layout.ProfileButton = Button(layout.gameObject, "buttonProfile");
			Label(layout.ProfileButton, "profileNameLabel");
			Label(layout.ProfileButton, "playerTitleLabel");
			layout.TrophiesButton = Button(layout.gameObject, "buttonTrophies");
			Label(layout.TrophiesButton, "buttonTrophiesAmountLabel");
			layout.PlayerPagon = Pagon(layout.gameObject);
			layout.GoldButton = Resource(layout.gameObject, "buttonGold").gameObject;
			layout.ManaButton = Resource(layout.gameObject, "buttonMana").gameObject;
			layout.RubyButton = Resource(layout.gameObject, "buttonGems").gameObject;
			layout.NotificationButton = Button(layout.gameObject, "buttonNotification");
			layout.MyCastleButton = Button(layout.gameObject, "buttonMyCastle");

			GameObject map = Go(null, "map", typeof(MapManager));
			map.GetComponent<MapManager>().alignedControls = new GameObject[0];
			for (int i = 0; i < 5; i++)
			{
				MapSlot slot = Go(map, "slot" + i, typeof(GUIWidgetInput), typeof(MapSlot)).GetComponent<MapSlot>();
				slot.iSlotID = i;
				slot.slotIco = Go(slot.gameObject, "ico", typeof(tk2dSprite), typeof(BaseControl), typeof(DropBehaviour));
				slot.slotNameControl = Go(slot.gameObject, "name", typeof(BaseControl));
				slot.slotLabel = Label(slot.gameObject, "label").gameObject;
				slot.slotLabelBackground = Go(slot.gameObject, "labelBackground", typeof(tk2dSlicedSprite));
				slot.slotPagon = Pagon(slot.gameObject);
			}
			CloudContainer clouds = Go(map, "clouds", typeof(CloudContainer)).GetComponent<CloudContainer>();
			clouds.alignedControls = new GameObject[0];
			clouds.clouds = new MapCloud[6];
			for (int i = 0; i < clouds.clouds.Length; i++)
			{
				clouds.clouds[i] = Go(clouds.gameObject, "cloud" + i, typeof(GUIWidgetInput), typeof(MapCloud)).GetComponent<MapCloud>();
				clouds.clouds[i].iCloudID = i;
				clouds.clouds[i].alignedControls = new GameObject[0];
				clouds.clouds[i].cloudLabel = Label(clouds.clouds[i].gameObject, "label").gameObject;
				Go(clouds.clouds[i].gameObject, "cloudSprite", typeof(MeshRenderer), typeof(BaseGraphicControl));
			}
		});
		EngineLoop.RegisterScene("REPLAY", () =>
		{
			GameObject catapult = new GameObject("catapult");
			catapult.AddComponent<CatapultPlayer>().arm = Go(catapult, "arm");
			Castle();
			Popup<NotificationPopup>(Popups(), PopupManager.EPopupType.NOTIFICATION_POPUP);
		});
	}

	/// <summary>The enemy castle, the cache its debris goes to, the particles, the cameras.</summary>
	static void Castle()
	{
		GameObject castle = new GameObject("castle");
		castle.transform.position = new Vector3(60f, 2f, 0f);
		Castle script = castle.AddComponent<Castle>();
		script.Rooms = new List<GameObject>();
		script.FlagPrefab = EngineLoop.CreatePrefab("Flag");
		castle.AddComponent<CastleHelper>().clickCatcher = Go(castle, "clickCatcher", typeof(GUIWidgetInput));
		new GameObject("DestroyCache").AddComponent<DestroyCache>();
		new GameObject("particleContainer").AddComponent<ParticleContainer>().particles = new GameObject[0];
		Cameras();
	}

	internal static void Cameras()
	{
		foreach (string name in new[] { "GameCamera", "GUICamera" })
		{
			GameObject camera = Go(null, name, typeof(Camera));
			camera.GetComponent<Camera>().orthographic = true;
			BaseCamera script = camera.AddComponent<BaseCamera>();
			script.linearCurve = script.accelerateCurve = script.slowdownCurve = script.acceleratedSlowdownCurve = script.shakeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		}
		GameObject.Find("GameCamera").tag = "MainCamera";
	}

	/// <summary>The popup manager of the scene, with the block curtain.</summary>
	internal static PopupManager Popups()
	{
		GameObject go = new GameObject("PopupManager");
		PopupManager manager = go.AddComponent<PopupManager>();
		manager.alignedControls = new GameObject[0];
		manager.backgroundMask = Go(go, "mask", typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(BaseGraphicControl));
		BlockCurtain curtain = Popup<BlockCurtain>(manager, PopupManager.EPopupType.BLOCK_CURTAIN);
		curtain.RotateCircle = Go(curtain.gameObject, "circle", typeof(RotateBehaviour));
		curtain.infoLabel = Label(curtain.gameObject, "info").gameObject;
		return manager;
	}

	internal static T Popup<T>(PopupManager manager, PopupManager.EPopupType type) where T : BasePopup
	{
		T popup = Go(manager.gameObject, type.ToString(), typeof(T)).GetComponent<T>();
		popup.popupType = type;
		popup.alignedControls = popup.myButtons = new GameObject[0];
		popup.popupBaseControls = Go(popup.gameObject, "base", typeof(PopupBaseControl));
		PopupBaseControl controls = popup.popupBaseControls.GetComponent<PopupBaseControl>();
		controls.popupLabel = Label(popup.popupBaseControls, "label").gameObject;
		controls.popupBackground = Go(popup.popupBaseControls, "background", typeof(tk2dSlicedSprite));
		controls.topWindowBackground = Go(popup.popupBaseControls, "top", typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(BaseGraphicControl));
		return popup;
	}

	internal static ResourceControl Resource(GameObject parent, string name)
	{
		ResourceControl control = Go(parent, name, typeof(BaseControlContainer), typeof(ResourceControl)).GetComponent<ResourceControl>();
		control.CurrentAmountLabel = Label(control.gameObject, "amount");
		Go(control.gameObject, "resourceIco", typeof(MeshRenderer), typeof(BaseGraphicControl));
		return control;
	}

	internal static GameObject Button(GameObject parent, string name)
	{
		return Go(parent, name, typeof(GUIWidgetInput), typeof(BaseButton));
	}

	internal static GameObject Pagon(GameObject parent)
	{
		PagonControl pagon = Go(parent, "pagon", typeof(PagonControl)).GetComponent<PagonControl>();
		pagon.ico1 = Go(pagon.gameObject, "ico1", typeof(BaseControl));
		pagon.ico2 = Go(pagon.gameObject, "ico2", typeof(BaseControl));
		pagon.ico3 = Go(pagon.gameObject, "ico3", typeof(BaseControl));
		pagon.icoSlot1 = pagon.icoSlot2a = pagon.icoSlot2b = pagon.icoSlot3a = pagon.icoSlot3b = pagon.icoSlot3c = Go(pagon.gameObject, "slot");
		return pagon.gameObject;
	}

	internal static TextFieldExtension Label(GameObject parent, string name)
	{
		GameObject label = Go(parent, name, typeof(MeshRenderer), typeof(TextMesh), typeof(BaseGraphicControl));
		label.GetComponent<TextMesh>().font = new Font();
		return label.AddComponent<TextFieldExtension>();
	}

	internal static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = EngineLoop.CreatePrefab(name);
		foreach (Type component in components)
			prefab.AddComponent(component);
		return prefab;
	}

	internal static GameObject Go(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		foreach (Type component in components)
			go.AddComponent(component);
		return go;
	}

	/// <summary>An opponent on the map refreshed from the server: one not beaten yet, the richest.</summary>
	internal static PlayerJSONProfile.MapSlot Opponent()
	{
		bool done = false;
		Usefull.Request.GetRefreshMap(r => { MapLogic.OnMapRefreshComplete(r); done = true; });
		Assert.True(GameRun.RunUntil(() => done, 300), "no map");
		return Singleton.DataManager.ProfileManager.JSONData.map.Where(s => s.occupied).OrderBy(s => s.defeated).ThenByDescending(s => s.user.gold).First();
	}

	/// <summary>The body of the last request to the route since the mark.</summary>
	internal static string Body(int mark, string route)
	{
		lock (GameRun.Server.Requests)
			return GameRun.Server.Requests.Skip(mark).Last(r => r.Contains(route));
	}

	internal static GameObject Room(DataManager.CastleDataManager.CastleData.RoomType type)
	{
		return Singleton.CastleManager.myCastle.Rooms.First(r => r.GetComponent<BaseRoom>().RoomType == type);
	}

	internal static Collider2D Tile(GameObject room)
	{
		return room.GetComponent<BaseRoom>().RoomGrid[0].GetComponent<Collider2D>();
	}

	/// <summary>Asks the server for a battle against the user, as the map slot's attack button does, and waits for the battle scene.</summary>
	internal static void Attack(string userId)
	{
		Usefull.Request.PostStartBattle(userId, string.Empty, BattleUserLogic.OnBattleUserDataComplete, BattleUserLogic.OnBattleUserDataError);
		Assert.True(Loaded(ScenesManager.ESceneType.SCENE_BATTLE), "no battle scene");
	}

	/// <summary>Runs frames until a scene change to the type has ended (OnSceneLoad END).</summary>
	internal static bool Loaded(ScenesManager.ESceneType type)
	{
		bool loaded = false;
		ScenesManager.LevelStateCallback onLoad = (scene, phase) => loaded |= scene == type && phase == ScenesManager.LevelStatePhase.END;
		Singleton.ScenesManager.OnSceneLoad += onLoad;
		GameRun.RunUntil(() => loaded, 900);
		Singleton.ScenesManager.OnSceneLoad -= onLoad;
		return loaded && (type == ScenesManager.ESceneType.SCENE_MAP || Singleton.CastleManager.IsFullyInitialized());
	}

	/// <summary>Pulls the catapult's arm back and lets go, as a drag on the catapult does over a few frames.</summary>
	internal static GameObject Shoot()
	{
		GUIWidgetInput input = Singleton.CatapultManager.Catapult.GetComponent<GUIWidgetInput>();
		Vector3 pivot = Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().PivotPosition.position;
		GUIWidgetInput.DragDesc drag = new GUIWidgetInput.DragDesc { dragState = GUIWidgetInput.DragDesc.DragState.DRAG_START, v3PositionWorld = pivot - new Vector3(0.5f, 0f, 0f) };
		input.onDragDrop(drag);
		GameRun.Frames(15);
		drag.dragState = GUIWidgetInput.DragDesc.DragState.DRAG;
		drag.v3PositionWorld = pivot - new Vector3(2f, 1f, 0f);
		input.onDragDrop(drag);
		GameRun.Frames(15);
		drag.dragState = GUIWidgetInput.DragDesc.DragState.DROP;
		input.onDragDrop(drag);
		return Singleton.CatapultManager.Projectile;
	}

	/// <summary>Ends the battle, as its end button does, and waits for the summary it shows.</summary>
	internal static SummaryPopup End()
	{
		Singleton.BattleManager.EndBattle();
		return Summary();
	}

	internal static SummaryPopup Summary()
	{
		SummaryPopup summary = Singleton.GuiManager.Popups.SummaryPopup;
		Assert.True(GameRun.RunUntil(() => summary.IsShow(), 120), "no summary");
		return summary;
	}

	/// <summary>Damage to each tile of the room, as a projectile's hit deals it.</summary>
	internal static void Hit(GameObject room, float damage)
	{
		foreach (GameObject tile in room.GetComponent<BaseRoom>().RoomGrid)
			tile.GetComponent<BaseRoomTile>().ApplyDamageAndForce(damage, Vector2.zero);
	}

	/// <summary>A room of the type put into the enemy castle, as the castle loader puts them.</summary>
	internal static GameObject AddRoom(string type)
	{
		GameObject room = Singleton.DataManager.PrefabLoader.InstiantiateRoomPrefabInCurrentThemeForMode(type);
		room.transform.parent = Singleton.CastleManager.myCastle.transform;
		DataManager.CastleDataManager.CastleData.RoomType roomType = (DataManager.CastleDataManager.CastleData.RoomType)Enum.Parse(typeof(DataManager.CastleDataManager.CastleData.RoomType), type);
		room.GetComponent<BaseRoom>().Initialize(type + "Test", DataManager.CastleDataManager.GetRoomId(roomType), roomType, 1, false);
		return room;
	}

	/// <summary>Back to the player's own castle in MAIN, as the summary's and the replay's way out do.</summary>
	internal static bool Leave()
	{
		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
		return Loaded(ScenesManager.ESceneType.SCENE_MAIN);
	}
}
