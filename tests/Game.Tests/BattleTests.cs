using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using Res = ResourceManager.ResourceType;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;

/// <summary>
/// Scouting an enemy castle and fighting a battle against it.
/// </summary>
public class BattleTests
{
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
			PlayerJSONProfile.MapSlot target = Scenes.Opponent(true);
			int gold = CastleTests.Have(Res.GOLD), trophies = Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies(), mark = GameRun.Mark();
			Scenes.Attack(target.user._id);
			Assert.True(GameRun.Reached(mark, "/postStartBattle "));
			BattleSceneLayout layout = UnityEngine.Object.FindObjectOfType<BattleSceneLayout>();
			Assert.Equal(target.user.username, layout.EnemyBanner.GetComponent<BaseControlContainer>().GetChildByName("enemyName").GetComponent<TextFieldExtension>().GetTextFromLabel());
			layout.myButtons.First(b => b.name == "StartBattleButton").GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(Singleton.BattleManager.isBattleInProgress());

			string ammo = Singleton.CatapultManager.currentlyUsedAmmo;
			int stored = Singleton.ProjectileManager.GetAmmoAmount(ammo);
			GameObject shot = Scenes.Shoot();
			Assert.NotNull(shot);
			Assert.Equal(stored - 1, Singleton.ProjectileManager.GetAmmoAmount(ammo));
			Assert.True(GameRun.Posted(mark, "postFightShootProjectile"));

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
				shot.SendMessage("OnTriggerEnter2D", Scenes.Tile(Scenes.Room(RoomType.BUILDER)));
				GameRun.Frames(2);
				Assert.True(shot == null, "the shot did not explode on the castle");
				List<GameObject> rooms = Singleton.CastleManager.myCastle.Rooms.OrderBy(r => r.GetComponent<BaseRoom>().RoomType == RoomType.THRONE).ToList();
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
			Assert.StartsWith("  100%", layout.DamageResult.GetTextFromLabel());
			Assert.Equal(target.user.gold, Singleton.ResourceManager.GoldLooted);
			Assert.Equal(target.user.mana, Singleton.ResourceManager.ManaLooted);

			// The castle is down: once the shots are gone the battle ends by itself.
			Assert.True(GameRun.RunUntil(() => GameRun.Reached(mark, "/postEndBattle "), 600), "the battle did not end");
			Assert.Contains("\"stars\":3", GameRun.Requests(mark).Last(r => r.Contains("/postEndBattle ")));
			// The fight's worth (10 on the server) and the stars of the damage; the throne's star wins no trophy.
			Assert.Equal(trophies + 10 + 2, Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
			Assert.Equal(Math.Min(gold + target.user.gold, Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(Res.GOLD)), CastleTests.Have(Res.GOLD));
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
			PlayerJSONProfile.MapSlot target = Scenes.Opponent(true);
			int gold = CastleTests.Have(Res.GOLD), trophies = Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies(), mark = GameRun.Mark();
			Scenes.Attack(target.user._id);
			Singleton.BattleManager.BeginBattle();
			Scenes.Hit(Scenes.Room(RoomType.BUILDER), 10000f);
			Scenes.Hit(Scenes.Room(RoomType.THRONE), 20f);
			Assert.True(Singleton.ResourceManager.GoldLooted > 0);
			Scenes.End();
			Assert.True(GameRun.Posted(mark, "postEndBattle"));
			string body = GameRun.Requests(mark).Last(r => r.Contains("/postEndBattle "));
			Assert.Contains("\"stars\":0", body);
			Assert.Contains("\"lootList\":[{\"resourceType\":\"GOLD\",\"quantity\":0},{\"resourceType\":\"MANA\",\"quantity\":0}]", body);
			Assert.Equal(trophies, Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
			Assert.Equal(gold, CastleTests.Have(Res.GOLD));
			Assert.Equal(target.defeated, Singleton.DataManager.ProfileManager.JSONData.map.Find(s => s.locationId == target.locationId).defeated);
		}
	}

	/// <summary>
	/// The special shots act by their kind: a cluster splits into its shots when released, a sponge
	/// bounces off the castle once before it explodes, a fire shot leaves a fire that burns out.
	/// </summary>
	[Theory]
	[InlineData("cluster")]
	[InlineData("sponge")]
	[InlineData("fire")]
	public void SpecialShotsActByTheirKind(string ammo)
	{
		using (Scenes.Start())
		{
			Singleton.ProjectileManager.DebugAddSpecifiedAmmo(ammo, 1);
			Scenes.Attack(Scenes.Opponent(true).user._id);
			Singleton.BattleManager.BeginBattle();
			Singleton.CatapultManager.ChangeCurrentlyUsedAmmoType(ammo);
			GameObject shot = Scenes.Shoot();
			Collider2D tile = Scenes.Tile(Scenes.Room(RoomType.BUILDER));
			if (ammo == "cluster")
				Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<ClusterProjectile>().Count(c => c.transform.parent == shot.transform.parent));
			else if (ammo == "sponge")
			{
				shot.SendMessage("OnCollisionEnter2D", new Collision2D { collider = tile });
				GameRun.Frames(10);
				Assert.True(shot != null, "the sponge did not bounce");
				shot.SendMessage("OnCollisionEnter2D", new Collision2D { collider = tile });
				GameRun.Frames(1);
				Assert.True(shot == null, "the sponge did not explode");
			}
			else
			{
				shot.SendMessage("OnTriggerEnter2D", tile);
				GameRun.Frames(1);
				FireDamageObject fire = UnityEngine.Object.FindObjectOfType<FireDamageObject>();
				Assert.NotNull(fire);
				Assert.True(GameRun.RunUntil(() => fire == null, (int)(fire.fDuration * 60) + 30), "the fire did not burn out");
			}
		}
	}

	/// <summary>A freeze on a tile that is not in a room in battle ends at once and leaves the tile's damage as it was.</summary>
	[Fact]
	public void AFreezeOutsideARoomInBattleLeavesTheTilesDamage()
	{
		GameRun.Start();
		GameObject notARoom = Go(null, "notARoom");
		BaseRoomTile tile = Go(notARoom, "tile", typeof(BaseRoomTile)).GetComponent<BaseRoomTile>();
		tile.ApplyEffect(Go(null, "freeze", typeof(tk2dSprite), typeof(FreezeEffect)));
		Assert.Equal(1f, tile.fDamageMultiplier);
		UnityEngine.Object.Destroy(notARoom);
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
			PlayerJSONProfile.MapSlot target = Scenes.Opponent(true);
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
			Assert.Contains(target.user._id, GameRun.Requests(mark).Last(r => r.Contains("/postStartBattle ")));
			Assert.Equal(target.user.username, Singleton.BattleManager.GetEnemyPlayerName());
		}
	}
}

/// <summary>
/// The battle, scout and replay scenes and the prefabs they load are engine assets: these are
/// their objects in the plainest form the scripts read, with the real classes (MapTests adds the
/// map scene).
/// </summary>
internal static class Scenes
{
	static bool s_Registered;

	/// <summary>
	/// The running game in MAIN with the scenes registered, played by a player past the tutorial;
	/// disposing gives the tutorial state back and returns to MAIN.
	/// </summary>
	internal static IDisposable Start()
	{
		GameRun.Start();
		Register();
		// Projectiles to shoot, as the debug tools add them, whatever other tests have used.
		if (Singleton.ProjectileManager.GetAmmoAmount("fast") < 2)
			Singleton.ProjectileManager.DebugAddSpecifiedAmmo("fast", 2);
		if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
			new Game(Singleton.DataManager.ProfileManager.JSONData.currentTutorialState).Dispose();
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
				GameRun.RunUntil(() => Singleton.GuiManager.Popups.SummaryPopup != null && Singleton.GuiManager.Popups.SummaryPopup.IsShow(), 120);
			}
			Singleton.ReplayManager.PauseReplaying();
			if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN)
				GameRun.RunUntil(() => Leave(), 60);
			HidePopups();
		}
	}

	static void Register()
	{
		if (s_Registered)
			return;
		s_Registered = true;
		foreach (string type in Enum.GetNames(typeof(RoomType)))
		{
			GameObject room = Prefab(type, typeof(BaseRoomBattle), typeof(BaseRoomHelper));
			GameObject tile = Go(room, "a1", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(TileJoint), typeof(BaseRoomTile));
			tile.layer = LayerMask.NameToLayer("ROOM_TILE");
			tile.GetComponent<BaseRoomTile>().RoomTile = Go(tile, "RoomTile", typeof(MeshFilter), typeof(BaseDestructibleControl));
			room.GetComponent<BaseRoom>().RoomGrid = new[] { tile };
			EngineLoop.RegisterResource("Prefabs/Common/Objects/Play/Rooms/" + type, room);
		}
		foreach (string name in new[] { "FastHitParticle", "Puff_01", "Puff_03", "Punch_03", "arrowHitCatapultParticle", "cannonballHitCatapultParticle", "particleManaSmoke", "rocketFlyParticle", "tutorialMapParticle" })
			RegisterPrefab("Prefabs/Castle/Particles/" + name, typeof(ParticleControl));
		GameObject explosion = Prefab("Explosion", typeof(ExplosionDamageObject));
		foreach (string name in new[] { "FastProjectile", "BigProjectile" })
			EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/" + name, Projectile(typeof(AttributeProjectile), explosion));
		EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/ClusterProjectile", Projectile(typeof(ClusterProjectile), explosion));
		EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/SpongeProjectile", Projectile(typeof(SpongeProjectile), explosion));
		EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/FireProjectile", Projectile(typeof(FireProjectile), Prefab("Fire", typeof(FireDamageObject))));
		GameObject arrow = Prefab("DefenceArrowProjectile", typeof(ArrowProjectile));
		arrow.GetComponent<ArrowProjectile>().sprite = Go(arrow, "sprite");
		EngineLoop.RegisterResource("Prefabs/Castle/Projectiles/Defence/DefenceArrowProjectile", arrow);
		RegisterPrefab("Prefabs/Castle/Tools/ReplayEvent");

		GameObject flying = Prefab("FlyingResourceControl", typeof(FlyingResourceControl), typeof(ComponentRenderPriorityOffset));
		EngineLoop.RegisterResource("Prefabs/GUI/Controls/FlyingResourceControl", flying);
		PopupPrefab<SummaryPopup>(PopupManager.EPopupType.SUMMARY_POPUP, (go, popup) =>
		{
			popup.myButtons = new[] { Button(go, "buttonOK") };
			popup.stars = new[] { Go(go, "star1"), Go(go, "star2"), Go(go, "star3") };
			popup.playerPagon = Pagon(go);
			popup.enemyPagon = Pagon(go);
			Labels(popup, "damageResult", "playerName", "playerClanName", "enemyName", "enemyClanName", "goldLabel", "manaLabel", "trophiesLabel", "awardsLabel");
		});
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

			Go(null, "cameraOperator", typeof(BattleSceneCameraOperator)).GetComponent<BattleSceneCameraOperator>().zoomMax = 10f;
			BattleSceneLayout layout = Go(null, "BattleSceneLayout", typeof(BattleSceneLayout)).GetComponent<BattleSceneLayout>();
			Labels(layout, "EndBattleButtonText", "DamageResult", "CounterToBattleEnd", "CounterToBeginBattle");
			layout.myButtons = new[] { "StartBattleButton", "buttonEndBattle", "buttonQuit", "buttonReturn" }.Select(b => Button(layout.gameObject, b)).ToArray();
			layout.QuitButton = layout.myButtons[2];
			layout.ReturnToCatapultButton = layout.myButtons[3];
			layout.StartButtonContainer = Go(layout.gameObject, "start", typeof(BaseControlContainer));
			foreach (string name in new[] { "scorePoints", "CounterToBattleStart", "battleResults" })
				Go(layout.gameObject, name, typeof(BaseControl));
			layout.EnemyBanner = Go(layout.gameObject, "enemyBanner", typeof(BaseControlContainer));
			Go(layout.EnemyBanner, "background", typeof(tk2dSlicedSprite));
			Label(layout.EnemyBanner, "enemyName");
			Label(layout.EnemyBanner, "enemyTitle");
			Pagon(layout.EnemyBanner).name = "enemyPagon";
			layout.ProjectileSelectorContainer = Go(layout.gameObject, "selector", typeof(BaseControlContainer));
			Go(layout.ProjectileSelectorContainer, "ProjectileSprite", typeof(tk2dSprite), typeof(BaseControl));
			Go(layout.ProjectileSelectorContainer, "SelectProjectileLabel", typeof(BaseControl));
			layout.ProjectileButtonsContainer = Go(layout.gameObject, "projectiles", typeof(BaseControlContainer));
			layout.BattleProjectilesLayoutDesc = Go(layout.gameObject, "projectilesLayout", typeof(ProjectileControlLayoutDesc));
			layout.BattleProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().controlsCount = 0;
			layout.PlayerGold = Resource(layout.gameObject, "playerGold");
			layout.PlayerMana = Resource(layout.gameObject, "playerMana");
			layout.EnemyGold = Resource(layout.gameObject, "enemyGold");
			layout.EnemyMana = Resource(layout.gameObject, "enemyMana");
			Stars(layout.gameObject, out layout.StarsContainer, out layout.FlyingStarControl);
			layout.FlyingResourcePrefabRef = flying;
			layout.ProjectileIndicatorPrefabRef = Prefab("ProjectileIndicator", typeof(ProjectileIndicatorControl));
			layout.ProjectileIndicatorPrefabRef.GetComponent<ProjectileIndicatorControl>().IndicatorSprite = Go(layout.ProjectileIndicatorPrefabRef, "sprite", typeof(BaseControl));
		});
		EngineLoop.RegisterScene("SCOUT", () =>
		{
			Castle();
			ScoutSceneLayout layout = Go(null, "ScoutSceneLayout", typeof(ScoutSceneLayout)).GetComponent<ScoutSceneLayout>();
			layout.EnemyGold = Resource(layout.gameObject, "enemyGold");
			layout.EnemyMana = Resource(layout.gameObject, "enemyMana");
			layout.PlayerGold = Resource(layout.gameObject, "buttonGold").gameObject;
			layout.PlayerMana = Resource(layout.gameObject, "buttonMana").gameObject;
			layout.PlayerRuby = Resource(layout.gameObject, "buttonGems").gameObject;
			layout.InfoLabel = Go(layout.gameObject, "InfoLabel", typeof(MainSceneRoomInfoLabel));
			layout.myButtons = new[] { Button(layout.gameObject, "buttonMap"), Button(layout.gameObject, "buttonBattle") };
		});
		EngineLoop.RegisterScene("REPLAY", () =>
		{
			GameObject catapult = new GameObject("catapult");
			catapult.AddComponent<CatapultPlayer>().arm = Go(catapult, "arm");
			Castle();
			ReplaySceneLayout layout = Go(null, "ReplaySceneLayout", typeof(ReplaySceneLayout)).GetComponent<ReplaySceneLayout>();
			Labels(layout, "DamageResult", "EnemyNameText", "ReplayTimer", "PlayButtonLabel");
			layout.PlayerGold = Resource(layout.gameObject, "playerGold");
			layout.PlayerMana = Resource(layout.gameObject, "playerMana");
			layout.EnemyGold = Resource(layout.gameObject, "enemyGold");
			layout.EnemyMana = Resource(layout.gameObject, "enemyMana");
			layout.PagonControl = Pagon(layout.gameObject);
			Stars(layout.gameObject, out layout.StarsContainer, out layout.FlyingStarControl);
			layout.FlyingResourcePrefabRef = flying;
		});
	}

	static GameObject Projectile(Type type, GameObject damage)
	{
		GameObject projectile = Prefab(type.Name, typeof(Rigidbody2D), typeof(CircleCollider2D), type);
		AttributeProjectile script = (AttributeProjectile)projectile.GetComponent(type);
		script.projectileSprite = Go(projectile, "sprite");
		script.DamageObject = damage;
		if (script is ClusterProjectile)
			((ClusterProjectile)script).IsParentProjectile = true;
		if (script is SpongeProjectile)
			((SpongeProjectile)script).numBounces = 2;
		return projectile;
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
		Go(null, "particleContainer", typeof(ParticleContainer));
		Cameras();
	}

	/// <summary>The scene's game and GUI cameras.</summary>
	internal static void Cameras()
	{
		GameObject game = Go(null, "GameCamera", typeof(Camera), typeof(BaseCamera));
		game.GetComponent<Camera>().orthographic = true;
		game.tag = "MainCamera";
		Go(null, "GUICamera", typeof(Camera), typeof(BaseCamera)).GetComponent<Camera>().orthographic = true;
	}

	/// <summary>The stars a battle's layout fills and the star that flies to each.</summary>
	static void Stars(GameObject parent, out GameObject stars, out GameObject flying)
	{
		stars = Go(parent, "stars", typeof(BaseControlContainer));
		for (int i = 1; i <= 3; i++)
			Go(stars, "Star_" + i, typeof(tk2dSprite), typeof(PulseBehaviour));
		flying = Go(parent, "flyingStar", typeof(FlyingStarControl));
		flying.GetComponent<FlyingStarControl>().traceStar = Go(flying, "trace", typeof(tk2dSprite), typeof(BaseControl), typeof(PulseBehaviour));
	}

	/// <summary>
	/// An opponent on the map refreshed from the server: the richest with a name (players who
	/// signed in during the run may have none), beaten already or not as asked where both are there
	/// (the tests beat as few slots as they can, so others find unbeaten ones).
	/// </summary>
	internal static PlayerJSONProfile.MapSlot Opponent(bool beaten)
	{
		bool done = false;
		Usefull.Request.GetRefreshMap(r => { MapLogic.OnMapRefreshComplete(r); done = true; });
		Assert.True(GameRun.RunUntil(() => done, 300), "no map");
		return Singleton.DataManager.ProfileManager.JSONData.map.Where(s => s.occupied && s.user.username.Length > 0).OrderByDescending(s => s.user.gold).ThenBy(s => s.defeated != beaten).First();
	}

	internal static GameObject Room(RoomType type)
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
		Assert.True(GameRun.RunUntil(() => Singleton.GuiManager.Popups.SummaryPopup != null && Singleton.GuiManager.Popups.SummaryPopup.IsShow(), 120), "no summary");
		return Singleton.GuiManager.Popups.SummaryPopup;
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
		RoomType roomType = (RoomType)Enum.Parse(typeof(RoomType), type);
		room.GetComponent<BaseRoom>().Initialize(type + "Test", DataManager.CastleDataManager.GetRoomId(roomType), roomType, 1, false);
		return room;
	}

	/// <summary>
	/// Back to the player's own castle in MAIN, as the summary's and the replay's way out do; a
	/// change already running is let finish first.
	/// </summary>
	internal static bool Leave()
	{
		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
		ScenesManager.LevelStateCallback again = (scene, phase) =>
		{
			if (phase == ScenesManager.LevelStatePhase.END && scene != ScenesManager.ESceneType.SCENE_MAIN)
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
		};
		Singleton.ScenesManager.OnSceneLoad += again;
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
		bool loaded = Loaded(ScenesManager.ESceneType.SCENE_MAIN);
		Singleton.ScenesManager.OnSceneLoad -= again;
		return loaded;
	}
}
