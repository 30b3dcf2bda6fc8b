// The start scene, as the engine would load it: ApplicationStart with its SingletonGORef prefab
// holding Singleton, the CallStateBridgeGORef prefab and loadingLayoutRef. Scenes are engine assets
// and are not written; this builds, in their plainest form and with the real classes, the objects
// that the scripts on the way to MAIN read, and registers the other scenes (the start scene itself,
// loaded again on a restart, ShareScene, MAIN) and the prefabs they load.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class StartScene
{
	static tk2dSpriteCollectionData s_Atlas;
	static ScenesManager s_Watched;
	static ScenesManager.ESceneType? s_Loaded;

	/// <summary>
	/// Whether the last scene change that ScenesManager finished (OnSceneLoad END) went to MAIN.
	/// </summary>
	public static bool IsMainLoaded()
	{
		ScenesManager scenes = Singleton.ScenesManager;
		if (scenes != null && scenes != s_Watched)
		{
			s_Watched = scenes;
			s_Loaded = null;
			scenes.OnSceneLoad += (type, phase) => { if (phase == ScenesManager.LevelStatePhase.END) s_Loaded = type; };
		}
		return s_Loaded == ScenesManager.ESceneType.SCENE_MAIN && scenes.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN;
	}

	/// <summary>
	/// Registers the scenes and prefabs, then loads the start scene as the engine does at launch
	/// (it is built on the next frame).
	/// </summary>
	public static void Build()
	{
		// One full-screen image for every plain sprite.
		s_Atlas = EngineLoop.CreatePrefab("Atlas").AddComponent<tk2dSpriteCollectionData>();
		s_Atlas.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition { name = "image",
			boundsData = new Vector3[] { Vector3.zero, new Vector3(1024f, 768f, 0f) },
			untrimmedBoundsData = new Vector3[] { Vector3.zero, new Vector3(1024f, 768f, 0f) } } };

		GameObject singletonPrefab = EngineLoop.CreatePrefab("Singleton");
		singletonPrefab.AddComponent<Singleton>();
		GameObject callStatePrefab = EngineLoop.CreatePrefab("CallStateBridge");
		EngineLoop.RegisterScene("APPLICATION_START", () =>
		{
			ApplicationStart start = new GameObject("ApplicationStart").AddComponent<ApplicationStart>();
			start.SingletonGORef = singletonPrefab;
			start.CallStateBridgeGORef = callStatePrefab;
			start.loadingLayoutRef = LoadingLayout();
		});
		EngineLoop.RegisterScene("ShareScene", () => new GameObject("SharedScene").AddComponent<SharedSceneContainer>());
		EngineLoop.RegisterScene("MAIN", MainScene);
		RoomPrefabs();

		GameObject curtain = EngineLoop.CreatePrefab("Curtain");
		curtain.AddComponent<BaseControlContainer>().alignedControls = new GameObject[0];
		Child(curtain, "loadingSprite").AddComponent<tk2dSprite>().Collection = s_Atlas;
		EngineLoop.RegisterResource("Prefabs/Curtains/Curtain", curtain);

		SceneManager.LoadScene("APPLICATION_START");
	}

	// The castle scene: the castle the rooms are laid in and the cache their debris goes to.
	static void MainScene()
	{
		Castle castle = new GameObject("castle").AddComponent<Castle>();
		castle.Rooms = new List<GameObject>();
		castle.FlagPrefab = EngineLoop.CreatePrefab("flag");
		castle.GridLayoutSprite = Child(castle.gameObject, "GridLayoutSprite");
		castle.GridLayoutSprite.AddComponent<tk2dTiledSprite>().Collection = s_Atlas;
		new GameObject("DestroyCache").AddComponent<DestroyCache>();
	}

	// Each room type's edit prefab, with the room script that handles its kind (production, storage,
	// armory …; BaseRoomEdit where no script of its own is named); no tiles or decor.
	static void RoomPrefabs()
	{
		Dictionary<string, Type> types = new Dictionary<string, Type> {
			{ "THRONE", typeof(HearthRoomEdit) }, { "TAX_COLLECTOR", typeof(TaxCollectorRoomEdit) },
			{ "ALCHEMICAL_WORKSHOP", typeof(BaseResourceProductionRoomEdit) }, { "TREASURY_VAULT", typeof(TreasuryVaultRoomEdit) },
			{ "MANA_POTION_STORAGE", typeof(BaseResourceStorageRoomEdit) }, { "ARMORY", typeof(ArmoryRoomEdit) },
			{ "AMMO_STORAGE", typeof(AmmoStorageRoomEdit) }, { "DEFENCE_FIELD_SPEED", typeof(RoomDefenceFieldSpeedEdit) } };
		foreach (string type in Enum.GetNames(typeof(DataManager.CastleDataManager.CastleData.RoomType)))
		{
			Type script;
			if (!types.TryGetValue(type, out script))
				script = type.StartsWith("FORTIFICATIONS") ? typeof(ReinforcementRoomEdit) : type.StartsWith("SHOOTING") ? typeof(BaseShootingRoomEdit) : typeof(BaseRoomEdit);
			GameObject prefab = EngineLoop.CreatePrefab(type);
			BaseRoom room = (BaseRoom)prefab.AddComponent(script);
			room.RoomGrid = new GameObject[0];
			room.RoomDecor = new GameObject[0];
			prefab.AddComponent<BaseRoomHelper>();
			EngineLoop.RegisterResource("Prefabs/Common/Objects/Edit/Rooms/" + type, prefab);
		}
	}

	static LoadingSceneLayout LoadingLayout()
	{
		GameObject go = new GameObject("LoadingSceneLayout");
		LoadingSceneLayout layout = go.AddComponent<LoadingSceneLayout>();
		layout.myButtons = new GameObject[0];
		layout.alignedControls = new GameObject[0];
		layout.loadingSprite = Child(go, "loadingSprite");
		layout.loadingSprite.AddComponent<tk2dSprite>().Collection = s_Atlas;
		layout.LoadingLabel = Child(go, "LoadingLabel");
		layout.LoadingLabel.SetActive(false);
		layout.LoadingTipLabel = Child(go, "LoadingTipLabel");

		GameObject bar = Child(go, "LoadingProgressControl");
		layout.LoadingProgressControl = bar.AddComponent<ProgressBarControl>();
		layout.LoadingProgressControl.alignedControls = new GameObject[0];
		layout.LoadingProgressControl.ControlSize = new Vector2(600f, 40f);
		layout.LoadingProgressControl.ProgressFrame = SlicedChild(bar, "ProgressFrame");
		layout.LoadingProgressControl.ProgressBackground = SlicedChild(bar, "ProgressBackground");
		layout.LoadingProgressControl.ProgressSprite = SlicedChild(bar, "ProgressSprite");
		return layout;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static GameObject SlicedChild(GameObject parent, string name)
	{
		GameObject child = Child(parent, name);
		child.AddComponent<tk2dSlicedSprite>().Collection = s_Atlas;
		return child;
	}
}
