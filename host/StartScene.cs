// The start scene, as the engine would load it: ApplicationStart with its SingletonGORef prefab
// holding Singleton, the CallStateBridgeGORef prefab and loadingLayoutRef. Scenes are engine assets
// and are not written; this builds, in their plainest form and with the real classes, the objects
// that the scripts on the way to MAIN and in it read, and registers the other scenes (the start
// scene itself, loaded again on a restart, ShareScene with the GUI, MAIN) and the prefabs they load.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneKit;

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
		EngineLoop.RegisterScene("ShareScene", SharedScene);
		EngineLoop.RegisterScene("MAIN", MainScene);
		RoomPrefabs();

		GameObject curtain = Prefab("Curtain", typeof(BaseControlContainer));
		Go(curtain, "loadingSprite", typeof(tk2dSprite)).GetComponent<tk2dSprite>().Collection = s_Atlas;
		EngineLoop.RegisterResource("Prefabs/Curtains/Curtain", curtain);

		SceneManager.LoadScene("APPLICATION_START");
	}

	// The shared scene's GUI, which GuiManager holds while the game runs: the popup manager with its
	// background mask, block curtain and message popup, and the message manager with its message
	// prefab; the popup manager loads the reference label.
	static void SharedScene()
	{
		new GameObject("SharedScene").AddComponent<SharedSceneContainer>();
		RegisterPrefab("Prefabs/GUI/Controls/ReferLabel", typeof(TextMesh), typeof(BaseGraphicControl), typeof(TextFieldExtension));
		GameObject popups = Go(null, "PopupManager", typeof(PopupManager));
		popups.GetComponent<PopupManager>().backgroundMask = Go(popups, "mask", typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(BaseGraphicControl));
		BlockCurtain curtain = Popup<BlockCurtain>(popups, PopupManager.EPopupType.BLOCK_CURTAIN);
		curtain.RotateCircle = Go(curtain.gameObject, "circle", typeof(RotateBehaviour));
		curtain.infoLabel = Label(curtain.gameObject, "info").gameObject;
		MessagePopup message = Popup<MessagePopup>(popups, PopupManager.EPopupType.MESSAGE_POPUP);
		Labels(message, "titleLabel", "messageLabel");
		message.questionButtons = Go(message.gameObject, "questionButtons", typeof(BaseControlContainer));
		message.infoButtons = Go(message.gameObject, "infoButtons", typeof(BaseControlContainer));
		message.myButtons = new[] { Button(message.questionButtons, "buttonYes"), Button(message.questionButtons, "buttonNo"), Button(message.infoButtons, "buttonOK") };

		MessageManager messages = Go(null, "Messages", typeof(BaseControlContainer), typeof(MessageManager)).GetComponent<MessageManager>();
		messages.MessagePrefab = Prefab("Message", typeof(BaseControlContainer), typeof(MessageTextControl));
		messages.MessagePrefab.GetComponent<MessageTextControl>().TextLabel = new List<TextFieldExtension> { Label(messages.MessagePrefab, "Label") };
	}

	// The castle scene: the castle the rooms are laid in, the cache their debris goes to, and the
	// game and GUI cameras CameraManager finds by name; the game camera looks at the part of the
	// grid the first castle leaves free, where a new room is put down.
	static void MainScene()
	{
		Castle castle = new GameObject("castle").AddComponent<Castle>();
		castle.Rooms = new List<GameObject>();
		castle.FlagPrefab = EngineLoop.CreatePrefab("flag");
		castle.GridLayoutSprite = Go(castle.gameObject, "GridLayoutSprite", typeof(tk2dTiledSprite));
		castle.GridLayoutSprite.GetComponent<tk2dTiledSprite>().Collection = s_Atlas;
		new GameObject("DestroyCache").AddComponent<DestroyCache>();
		GameObject gameCamera = Go(null, "GameCamera", typeof(Camera), typeof(BaseCamera));
		gameCamera.tag = "MainCamera";
		gameCamera.transform.position = new Vector3(32f, 8f, -10f);
		foreach (GameObject camera in new[] { gameCamera, Go(null, "GUICamera", typeof(Camera), typeof(BaseCamera)) })
			camera.GetComponent<Camera>().orthographic = true;
	}

	// Each room type's edit prefab, with the room script that handles its kind (production, storage,
	// armory …; BaseRoomEdit where no script of its own is named), the tap input CastleManager
	// answers, and a tile for each of the 4 x 4 grid cells it covers, made by the room's own
	// BaseRoomHelper as in the editor; and the scaffolding a room under construction shows.
	static void RoomPrefabs()
	{
		Dictionary<string, Type> types = new Dictionary<string, Type> {
			{ "THRONE", typeof(HearthRoomEdit) }, { "TAX_COLLECTOR", typeof(TaxCollectorRoomEdit) },
			{ "ALCHEMICAL_WORKSHOP", typeof(BaseResourceProductionRoomEdit) }, { "TREASURY_VAULT", typeof(TreasuryVaultRoomEdit) },
			{ "MANA_POTION_STORAGE", typeof(BaseResourceStorageRoomEdit) }, { "ARMORY", typeof(ArmoryRoomEdit) },
			{ "AMMO_STORAGE", typeof(AmmoStorageRoomEdit) }, { "DEFENCE_FIELD_SPEED", typeof(RoomDefenceFieldSpeedEdit) } };
		GameObject tile = Prefab("tile", typeof(Rigidbody2D));
		foreach (string type in Enum.GetNames(typeof(DataManager.CastleDataManager.CastleData.RoomType)))
		{
			Type script;
			if (!types.TryGetValue(type, out script))
				script = type.StartsWith("FORTIFICATIONS") ? typeof(ReinforcementRoomEdit) : type.StartsWith("SHOOTING") ? typeof(BaseShootingRoomEdit) : typeof(BaseRoomEdit);
			GameObject prefab = Prefab(type, script, typeof(BaseRoomHelper), typeof(ComponentRenderPriorityOffset), typeof(GUIWidgetInput));
			BaseRoomHelper helper = prefab.GetComponent<BaseRoomHelper>();
			helper.BaseRoomTilePrefab = tile;
			helper.FillInterior = true;
			helper.GenerateBaseRoomPrefab();
			EngineLoop.RegisterResource("Prefabs/Common/Objects/Edit/Rooms/" + type, prefab);
		}
		RegisterPrefab("Prefabs/Common/Objects/Edit/Decors/ConstructionDecor", typeof(tk2dSprite), typeof(ConstructionBoard));
	}

	static LoadingSceneLayout LoadingLayout()
	{
		GameObject go = Go(null, "LoadingSceneLayout", typeof(LoadingSceneLayout));
		LoadingSceneLayout layout = go.GetComponent<LoadingSceneLayout>();
		layout.loadingSprite = Go(go, "loadingSprite", typeof(tk2dSprite));
		layout.loadingSprite.GetComponent<tk2dSprite>().Collection = s_Atlas;
		layout.LoadingLabel = Go(go, "LoadingLabel");
		layout.LoadingLabel.SetActive(false);
		layout.LoadingTipLabel = Go(go, "LoadingTipLabel");

		GameObject bar = Go(go, "LoadingProgressControl", typeof(ProgressBarControl));
		layout.LoadingProgressControl = bar.GetComponent<ProgressBarControl>();
		layout.LoadingProgressControl.ControlSize = new Vector2(600f, 40f);
		layout.LoadingProgressControl.ProgressFrame = SlicedChild(bar, "ProgressFrame");
		layout.LoadingProgressControl.ProgressBackground = SlicedChild(bar, "ProgressBackground");
		layout.LoadingProgressControl.ProgressSprite = SlicedChild(bar, "ProgressSprite");
		return layout;
	}

	static GameObject SlicedChild(GameObject parent, string name)
	{
		GameObject child = Go(parent, name, typeof(tk2dSlicedSprite));
		child.GetComponent<tk2dSlicedSprite>().Collection = s_Atlas;
		return child;
	}
}
