/*
 * Runs a first-time player through a scripted tutorial built as a state machine over
 * ETutorialState values. OnProcessStateAndPhase handles each state's INIT, PROGRESS and DEINIT
 * phases, usually by exposing one control or castle room under a pointer arrow and click mask. The
 * tutorial advances when OnTutorialButtonClick, castle room events, ammo production events,
 * projectile hits, camera moves, battle events or scene loads call SetState, mostly after checking
 * the current state. SetState writes every state except TUTORIAL_INIT to the player profile and
 * posts it. On a later start, ResolveKeyTutorialStateToStartFrom maps that saved value back to an
 * earlier checkpoint state. The machine is created only when the main scene finishes loading with
 * a fully initialized castle and a saved state other than TUTORIAL_END.
 */
using UnityEngine;



/// <summary>
/// Overrides the Awake, Start, Update and OnDestroy hooks of BaseControlContainer, and turns itself
/// on and off through Activate, both at tutorial start and at tutorial end.
/// </summary>
public class TutorialManager : BaseControlContainer {
	/// <summary>
	/// Set by SkipTutorialToPhase. While true, every pass of OnProcessStateAndPhase that is not cut
	/// short by the message popup check ends in SkipTutorialProgress, which clicks through states
	/// until _tutorialStateToReach is current.
	/// </summary>
	private bool _bSkipTutorial = false;

	/// <summary>
	/// Click mask for dialog states: any click on it advances a dialog. Some click branches compare
	/// button.name with "maskButton" to tell it apart from exposed controls, so the GameObject's
	/// name is part of the logic.
	/// </summary>
	public GameObject maskButton;
	/// <summary>
	/// Main speech box. It is shown through TutorialDialogBox.ShowTutotrialDialog(state) and hidden
	/// through BaseControl.Activate(false), usually in a dialog state's DEINIT.
	/// </summary>
	public GameObject dialogBox;
	/// <summary>
	/// Second speech box, used for DIALOG_BOX_4, DIALOG_BOX_5 and DIALOG_BOX_10. It stays up across
	/// DIALOG_BOX_4 until the DEINIT of DIALOG_BOX_5 hides it.
	/// </summary>
	public GameObject enemyDialogBox;
	/// <summary>
	/// Pointer that follows the exposed button or room through
	/// TutorialArrowControl.FollowObjectOnScene. Its UIScaler is enabled only in a few states, and
	/// those states reset localScale to Vector3.one around it.
	/// </summary>
	public GameObject arrowIco;
	/// <summary>
	/// Node handed to TutorialControl.SetGlobalRenderPriorityOffsetToObject for exposed and
	/// registered controls. RestoreDefaultRenderPriorityOffset undoes it when a control is
	/// released.
	/// </summary>
	public GameObject firstPlanNode;
	public GameObject secondPlanNode;
	/// <summary>
	/// Hand animation that TutorialHandControl attaches to the battle catapult during PULL_CATAPULT
	/// and detaches in that state's DEINIT.
	/// </summary>
	public GameObject handControl;
	/// <summary>
	/// Optional anchor. Start moves it to the bottom edge of the scene and keeps its z.
	/// </summary>
	public GameObject bottomAnchor;
	/// <summary>
	/// Prefabs for the scripted attack on the home castle. The catapult and the fast projectile are
	/// spawned at the fixed positions below, and a bolt is spawned at the ARCHER room for each
	/// crossbow shot.
	/// </summary>
	public GameObject EnemyCatapultPrefab;
	public GameObject TutorialCrossbowBoltPrefab;
	public GameObject TutoriaEnemyFastProjectilePrefab;

	/// <summary>
	/// Null until StartTutorialStateMachine runs. Update and OnSceneLoad check for null. GetState,
	/// SetState, OnPlayerAmmoChange and OnCastleRoomEvent dereference it directly, so they depend
	/// on being reached only after the machine exists.
	/// </summary>
	private StateMachine _stateMachine;
	/// <summary>
	/// Message added by PULL_CATAPULT, DESTROY_ARCHER or SELECT_QUICK_SHOT_BUTTON. Each of these
	/// states deletes it in its DEINIT when it is non-null.
	/// </summary>
	private MessageTextControl _msg;
	/// <summary>
	/// Created in ENEMY_CATAPULT and used as the target of every crossbow bolt. It is destroyed in
	/// ENEMY_CATAPULT_DESTROYED once its explosion particle stops.
	/// </summary>
	private GameObject _enemyCatapult;
	/// <summary>
	/// First enemy shot. The camera follows it on every PROGRESS of SHOTS_FIRED_1. The second shot
	/// lives only in a local variable.
	/// </summary>
	private GameObject _enemyProjectile;
	/// <summary>
	/// Explosion spawned on the catapult. ENEMY_CATAPULT_DESTROYED polls it and moves on when it is
	/// null or no longer playing.
	/// </summary>
	private ParticleControl _enemyCatapultDestroyParticle;
	/// <summary>
	/// Incremented on each INIT of CROSSBOW_ROOM_ATTACKS. OnTutorialProjectileHit ends the bolt
	/// volley when this counter equals 3.
	/// </summary>
	private int _crossbowShots;
	/// <summary>
	/// When true, OnSceneLoad deactivates this object instead of starting the tutorial, even if the
	/// saved progress is unfinished.
	/// </summary>
	private bool bDebugTutorialDisable = false;
	/// <summary>
	/// Running count of FAST ammo, stored plus queued. It is seeded when DIALOG_BOX_14 exits and
	/// adjusted by OnPlayerAmmoChange. A value of 20 or more means enough ammo is queued.
	/// </summary>
	private int _projectilesInProduction;
	/// <summary>
	/// Running count of FAST ammo in storage. It is seeded together with _projectilesInProduction,
	/// and reaching 20 moves the tutorial to DIALOG_BOX_15.
	/// </summary>
	private int _projectilesProduced;
	/// <summary>
	/// Target of a skip started by SkipTutorialToPhase. SkipTutorialProgress clears the skip flag
	/// as soon as this state is current.
	/// </summary>
	private ETutorialState _tutorialStateToReach = ETutorialState.TUTORIAL_END;

	/// <summary>
	/// Fixed world positions for the spawned enemy catapult and for the origins of the two enemy
	/// shots. All three objects are parented to the castle's parent transform before these
	/// positions are applied.
	/// </summary>
	private Vector3 ENEMY_CATAPULT_POSITION = new Vector3(40f, 5.8f, 0f);
	private Vector3 ENEMY_SHOT_ORIGIN_POINT_1 = new Vector3(20f, 20f, 0f);
	private Vector3 ENEMY_SHOT_ORIGIN_POINT_2 = new Vector3(20f, 26f, 0f);

	/// <summary>
	/// Tags carried by TutorialControl components. GetTutorialControl finds a scene control by
	/// matching one of these values, and click handlers compare the clicked control's tag to the
	/// one the current state expects.
	/// </summary>
	public enum ETutorialControlType {
		TUT_CREATE_NAME_BUTTON,
		TUT_SHOP_BUTTON,
		TUT_SHOP_CROSSBOW_ROOM_BUTTON,
		TUT_ACCEPT_ROOM_PLACEMENT_BUTTON,
		TUT_BOOST_ROOM_CONSTRUCTION_BUTTON,
		TUT_CONFIRM_CANTOR_PAY_BUTTON,
		TUT_ARMORY_BUTTON,
		TUT_FAST_PROJECTILE_BUTTON,
		TUT_BOOST_AMMO_PRODUCTION_BUTTON,
		TUT_MAP_BUTTON,
		TUT_MAP_ENEMY_BUTTON,
		TUT_MAP_ATTACK_BUTTON,
		TUT_BATTLE_START_BUTTON,
		TUT_BATTLE_QUICK_SHOT_BUTTON,
		TUT_MAP_MY_CASTLE_BUTTON,
		TUT_SHOP_FORTIFICATION_ROOM_BUTTON,
		MESSAGE_BUTTON,
		TUT_BATTLE_AMMO_BUTTON,
	}

	/// <summary>
	/// Tutorial steps. Their integer values are stored in the profile's currentTutorialState and
	/// passed to StateMachine, so reordering or inserting members changes what saved progress
	/// means. TUTORIAL_INIT is pinned to 0, which marks a fresh profile.
	/// </summary>
	public enum ETutorialState {
		TUTORIAL_INIT = 0,
		TUTORIAL_END,

		FIRST_TIME_PREPARE_FOR_TUTORIAL,

		DIALOG_BOX_1,
		LOGIN_WINDOW,
		DIALOG_BOX_2,
		DIALOG_BOX_3,
		DIALOG_BOX_4,
		DIALOG_BOX_5,
		DIALOG_BOX_6,
		OPEN_SHOP_1,
		SELECT_SHOP_ROOM_1,

		PLACE_ROOM_1,

		SELECT_CROSSBOW_ROOM,

		WAIT_FOR_ROOM_FINISH_1,

		CONFIRM_CANTOR_PAYMENT_1,
		DIALOG_BOX_21,
		OPEN_SHOP_2,
		SELECT_SHOP_ROOM_2,

		PLACE_ROOM_2,

		SELECT_FORTIFICATION_ROOF,

		WAIT_FOR_ROOM_FINISH_2,

		CONFIRM_CANTOR_PAYMENT_2,

		DIALOG_BOX_7,
		SHOTS_FIRED_1,
		SHOTS_FIRED_2,
		DIALOG_BOX_8,
		ENEMY_CATAPULT,
		CROSSBOW_ROOM_ATTACKS,	// 3 shots i.e
		ENEMY_CATAPULT_DESTROYED,
		DIALOG_BOX_9,
		DIALOG_BOX_10,
		DIALOG_BOX_11,
		DIALOG_BOX_12,
		DIALOG_BOX_13,
		DIALOG_BOX_14,

		SELECT_AMMO_FORGE_1,

		SELECT_AMMO_OPTION_1,
		SELECT_AMMO_PRODUCTION_1,

		WAIT_FOR_AMMO_FINISH_1,

		CONFIRM_CANTOR_PAYMENT_3,
		DIALOG_BOX_15,
		DIALOG_BOX_16,
		SELECT_MAP_BUTTON_1,
		WAIT_FOR_SCENE_CHANGE_1,

		SELECT_MAP_ENEMY_1,

		SELECT_ATTACK_BUTTON_1,
		WAIT_FOR_SCENE_CHANGE_2,

		SELECT_AMMO_1,

		PULL_CATAPULT,
		DESTROY_ARCHER,

		SELECT_QUICK_SHOT_BUTTON,
		WAIT_FOR_SCENE_CHANGE_3,
		DIALOG_BOX_17,
		DIALOG_BOX_18,
		SELECT_MY_CASTLE_BUTTON,
		WAIT_FOR_SCENE_CHANGE_4,
		DIALOG_BOX_19,
		DIALOG_BOX_20,
		DIALOG_BOX_22,

		/// <summary>
		/// Passed to the StateMachine constructor as its state count, so it must stay the last
		/// member.
		/// </summary>
		__TUTORIAL_STATE_COUNT
	}

	/// <summary>
	/// Only records the target and raises the flag. The actual clicking happens in later
	/// OnProcessStateAndPhase callbacks. Update calls this with TUTORIAL_END when F10 is pressed.
	/// </summary>
	public void SkipTutorialToPhase( ETutorialState stateToReach ) {
		_tutorialStateToReach = stateToReach;
		_bSkipTutorial = true;
	}

	/// <summary>
	/// Acts only on PROGRESS phases, so the current state's INIT has already exposed and hooked its
	/// control. Each case then fakes the input that state waits for. States with an empty case,
	/// such as LOGIN_WINDOW, SELECT_CROSSBOW_ROOM or the battle steps, are not advanced here and
	/// wait for real input or events.
	/// </summary>
	private void SkipTutorialProgress( StateMachine.StatePhaseDesc statePhaseDesc ) {
		ETutorialState state = (ETutorialState) statePhaseDesc.state;
		// The target check comes before the phase check, so the skip stops on the first callback
		// of the target state, even its INIT.
		if (state == _tutorialStateToReach ) {
			_bSkipTutorial = false;
			return;
		}
		if (statePhaseDesc.phase != StateMachine.StateMachinePhase.PROGRESS) {
			return;
		}

		GameObject go = null;
		switch (state) {
			case ETutorialState.TUTORIAL_INIT:
			case ETutorialState.FIRST_TIME_PREPARE_FOR_TUTORIAL:
			case ETutorialState.LOGIN_WINDOW:
				break;

			// Dialog states advance on any click, so the click handler is called directly with the
			// mask as the button.
			case ETutorialState.DIALOG_BOX_1:
			case ETutorialState.DIALOG_BOX_2:
			case ETutorialState.DIALOG_BOX_3:
			case ETutorialState.DIALOG_BOX_4:
			case ETutorialState.DIALOG_BOX_5:
			case ETutorialState.DIALOG_BOX_6:
			case ETutorialState.DIALOG_BOX_7:
			case ETutorialState.DIALOG_BOX_8:
			case ETutorialState.DIALOG_BOX_9:
			case ETutorialState.DIALOG_BOX_10:
			case ETutorialState.DIALOG_BOX_11:
			case ETutorialState.DIALOG_BOX_12:
			case ETutorialState.DIALOG_BOX_13:
			case ETutorialState.DIALOG_BOX_14:
			case ETutorialState.DIALOG_BOX_15:
			case ETutorialState.DIALOG_BOX_16:
			case ETutorialState.DIALOG_BOX_17:
			case ETutorialState.DIALOG_BOX_18:
			case ETutorialState.DIALOG_BOX_19:
			case ETutorialState.DIALOG_BOX_20:
				// Passing the mask makes the name checks in OnTutorialButtonClick's DIALOG_BOX_21,
				// DIALOG_BOX_7 and DIALOG_BOX_15 branches succeed as well.
				OnTutorialButtonClick(maskButton);
				break;



			// Fakes a tap through the widget's GUIWidgetInput.OnClick on the control found by its
			// tutorial tag. Any state change then comes from whatever that click triggers.
			case ETutorialState.OPEN_SHOP_1:
				go = GetTutorialControl(ETutorialControlType.TUT_SHOP_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			case ETutorialState.SELECT_SHOP_ROOM_1:
				go = GetTutorialControl(ETutorialControlType.TUT_SHOP_CROSSBOW_ROOM_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;


			// Accepting placement takes the same route as the player's own tap on the accept
			// button.
			case ETutorialState.PLACE_ROOM_1:
				go = GetTutorialControl(ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;


			case ETutorialState.SELECT_CROSSBOW_ROOM:
				break;
			case ETutorialState.WAIT_FOR_ROOM_FINISH_1:
				go = GetTutorialControl(ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			// The payment confirmation is faked here. The next state still depends on the cantor
			// popup hiding or on the construction-finished room event.
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_1:
				go = GetTutorialControl(ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			case ETutorialState.SELECT_AMMO_FORGE_1:
				break;



			case ETutorialState.SELECT_AMMO_OPTION_1:
				go = GetTutorialControl(ETutorialControlType.TUT_ARMORY_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;


			case ETutorialState.SELECT_AMMO_PRODUCTION_1:
				go = GetTutorialControl(ETutorialControlType.TUT_FAST_PROJECTILE_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			// Fakes a tap on the boost-production button. In OnTutorialButtonClick that tap leads
			// to CONFIRM_CANTOR_PAYMENT_3.
			case ETutorialState.WAIT_FOR_AMMO_FINISH_1:
				go = GetTutorialControl(ETutorialControlType.TUT_BOOST_AMMO_PRODUCTION_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_3:
				go = GetTutorialControl(ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;



			case ETutorialState.SELECT_MAP_BUTTON_1:
				go = GetTutorialControl(ETutorialControlType.TUT_MAP_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;
			case ETutorialState.SELECT_MAP_ENEMY_1:
				break;


			case ETutorialState.SELECT_ATTACK_BUTTON_1:
				go = GetTutorialControl(ETutorialControlType.TUT_MAP_ATTACK_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;


			// Pressing battle start is enough for OnTutorialButtonClick to leave SELECT_AMMO_1,
			// whether the tap is real or faked.
			case ETutorialState.SELECT_AMMO_1:
				go = GetTutorialControl(ETutorialControlType.TUT_BATTLE_START_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;


			// Battle steps need a real catapult drag and the ARCHER room's destruction, so a skip
			// cannot carry the tutorial through them.
			case ETutorialState.PULL_CATAPULT:
			case ETutorialState.DESTROY_ARCHER:
				break;


			case ETutorialState.SELECT_QUICK_SHOT_BUTTON:
				break;
			case ETutorialState.SELECT_MY_CASTLE_BUTTON:
				go = GetTutorialControl(ETutorialControlType.TUT_MAP_MY_CASTLE_BUTTON);
				go.GetComponent<GUIWidgetInput>().OnClick();
				break;

		}

	}

	protected override void Awake() {
		base.Awake();

	}

	/// <summary>
	/// Subscribes to scene loads so the tutorial can start after a load finishes. It also hides
	/// both dialog boxes, the arrow and the mask, and hooks the mask's click.
	/// </summary>
	protected override void Start() {
		base.Start();

		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;

		dialogBox.GetComponent<BaseControl>().Activate(false);
		enemyDialogBox.GetComponent<BaseControl>().Activate(false);
		arrowIco.GetComponent<BaseControl>().Activate(false);

		ShowMask(false, false);

		// The mask is hooked once here through GUIWidgetInput.onClick. Exposed buttons are hooked
		// and unhooked per state through BaseButton.OnClickAction instead.
		maskButton.GetComponent<GUIWidgetInput>().onClick += OnTutorialButtonClick;

		// Places the anchor at minus half the scene height. For example, a scene 20 units tall
		// puts it at y = -10, with its z unchanged.
		Vector2 sceneSize = Usefull.Sprite.GetSceneSize();
		if (bottomAnchor != null) {
			bottomAnchor.transform.localPosition =
				new Vector3(0f, -sceneSize.y / 2f, bottomAnchor.transform.localPosition.z);
		}
	}


	/// <summary>
	/// Detaches from the scene and castle events only while Singleton.IsValid is true. Removing
	/// OnCastleRoomEvent is harmless even if StartTutorialStateMachine never added it, because
	/// removing an unsubscribed delegate from a C# event does nothing.
	/// </summary>
	protected override void OnDestroy() {
		if (Singleton.IsValid) {
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
			Singleton.CastleManager.OnCastleRoomEvent -= OnCastleRoomEvent;
		}

		if (maskButton.GetComponent<GUIWidgetInput>() != null) {
			maskButton.GetComponent<GUIWidgetInput>().onClick -= OnTutorialButtonClick;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Reacts only to the END phase of a load. It first resumes any WAIT_FOR_SCENE_CHANGE state;
	/// otherwise it decides whether to start the tutorial in the main scene.
	/// </summary>
	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase) {
		if (phase == ScenesManager.LevelStatePhase.END) {
			if (_stateMachine != null) {
				// The four WAIT_FOR_SCENE_CHANGE states are left only here. For example, tapping
				// the map button sets WAIT_FOR_SCENE_CHANGE_1, and the map load ending moves on to
				// SELECT_MAP_ENEMY_1.
				ETutorialState state = (ETutorialState)_stateMachine.GetCurrentState();
				switch (state) {
					case ETutorialState.WAIT_FOR_SCENE_CHANGE_1:
						SetState(ETutorialState.SELECT_MAP_ENEMY_1);
						return;
					case ETutorialState.WAIT_FOR_SCENE_CHANGE_2:
						SetState(ETutorialState.SELECT_AMMO_1);
						return;
					case ETutorialState.WAIT_FOR_SCENE_CHANGE_3:
						SetState(ETutorialState.DIALOG_BOX_17);
						return;
					case ETutorialState.WAIT_FOR_SCENE_CHANGE_4:
						SetState(ETutorialState.DIALOG_BOX_19);
						return;
				}
			}

			// Starting requires the main scene, an existing castle and a fully initialized castle
			// manager, because the tutorial's INIT steps reach into castle rooms and the main
			// scene layout.
			if (	Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN &&
					Singleton.CastleManager.myCastle != null &&
					Singleton.CastleManager.IsFullyInitialized() == true ) {
				// A finished tutorial (saved as TUTORIAL_END) is never restarted; this object is
				// deactivated instead.
				if ( bDebugTutorialDisable == false && ( Singleton.DataManager.ProfileManager.JSONData.currentTutorialState != (int)ETutorialState.TUTORIAL_END ) ) {
					StartTutorialStateMachine();
				} else {
					// Saved TUTORIAL_END, or the debug flag, switches this tutorial object off
					// instead of starting it.
					Activate(false);
				}
			}
		}
	}

	/// <summary>
	/// Ticks the state machine every frame once it exists. F10 starts a skip to TUTORIAL_END.
	/// </summary>
	protected override void Update() {
		base.Update();

		if (_stateMachine != null) {
			_stateMachine.Update();
		}

		if (Input.GetKeyDown(KeyCode.F10) == true) {
			SkipTutorialToPhase(ETutorialState.TUTORIAL_END);
		}
	}

	/// <summary>
	/// The machine starts in phase mode PROGRESS and counts time in game time. The phase handler,
	/// the room-event handler and the ammo-event handler are attached before
	/// SetState(TUTORIAL_INIT), so the INIT callback of that first state already reaches
	/// OnProcessStateAndPhase.
	/// </summary>
	public void StartTutorialStateMachine() {
		_stateMachine = new StateMachine( (int)ETutorialState.__TUTORIAL_STATE_COUNT, StateMachine.StateMachinePhase.PROGRESS );
		_stateMachine.SetTimeMode( TimeMachine.TimeMode.GAME_TIME );

		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

		Singleton.CastleManager.OnCastleRoomEvent += OnCastleRoomEvent;
		// Ammo production events arrive here for the whole run, but OnPlayerAmmoChange acts on
		// them only in the five ammo-forge states.
		Singleton.SiEventManager.RegisterEventHandler<ProjectileManager.ProjectileProductionEvent> ( new SiEventManager.SiEventHandler<ProjectileManager.ProjectileProductionEvent>(OnPlayerAmmoChange) );

		// TUTORIAL_INIT is the one state SetState does not persist, so entering it leaves the
		// saved progress untouched for its INIT to read.
		SetState( ETutorialState.TUTORIAL_INIT );
	}








	
	/// <summary>
	/// The mask is activated with bEnableCollider itself, so ShowMask(true, false) deactivates it
	/// exactly as ShowMask(false) does.
	/// </summary>
	private void ShowMask( bool bShow, bool bEnableCollider = true ) {
		if (bShow == true) {
			maskButton.GetComponent<BaseButton>().Activate( bEnableCollider );
		} else {
			maskButton.GetComponent<BaseButton>().Activate (false);
		}
	}

	/// <summary>
	/// Resources.FindObjectsOfTypeAll also returns inactive objects, so controls on hidden popups
	/// can still be found. The first match wins, and a missing tag logs a warning and returns null.
	/// Every call repeats the search.
	/// </summary>
	private GameObject GetTutorialControl( ETutorialControlType controlType ) {

		TutorialControl[] tutorialControls = Resources.FindObjectsOfTypeAll<TutorialControl> ();

		foreach( TutorialControl control in tutorialControls ) {
			if( control.tutorialControlType == controlType ) {
				return control.gameObject;
			}
		}

		Debug.LogWarning ("Can't find tutorial control: " + controlType);
		return null;
	}

	/// <summary>
	/// Exposing shows the control, prepares it, lifts it to the front render priority and points
	/// the arrow at it, using the control's arrowOffsetY. Hiding reverses each step. The click
	/// handler is removed before it is added, so repeated entries into a state leave exactly one
	/// subscription.
	/// </summary>
	private void ExposeButtonForPress( bool bExpose, ETutorialControlType controlType, bool isButtonFromGameCameraSpace = false, bool showArrowLabel = false ) {
		GameObject goButton = GetTutorialControl (controlType);

		DebugUtils.Log ("Tutorial Button to press: " + goButton.name);

		if (bExpose == true) {
			goButton.GetComponent<BaseControl> ().Show (0.2f);
			goButton.GetComponent<TutorialControl> ().PrepareForTutorialState ();
			goButton.GetComponent<TutorialControl> ().SetGlobalRenderPriorityOffsetToObject( firstPlanNode );

			arrowIco.GetComponent<BaseControl>().Activate(true);

			// The last two arguments tell the arrow whether the target lives in game-camera space
			// and whether to show its label.
			arrowIco.GetComponent<TutorialArrowControl>().FollowObjectOnScene (goButton, goButton.GetComponent<TutorialControl> ().arrowOffsetY, isButtonFromGameCameraSpace, showArrowLabel);

			goButton.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
			goButton.GetComponent<BaseButton>().OnClickAction += OnTutorialButtonClick;

		} else {
			goButton.GetComponent<TutorialControl>().RestoreDefaultState ();
			goButton.GetComponent<TutorialControl> ().RestoreDefaultRenderPriorityOffset ();
			arrowIco.GetComponent<TutorialArrowControl>().FollowObjectOnScene(null, 0f, false, false);
			arrowIco.GetComponent<BaseControl>().Activate(false);

			goButton.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
		}
	}

	/// <summary>
	/// Like ExposeButtonForPress but silent: no Show, no arrow, only the render priority and the
	/// click hook. This lets a second control advance the state, as the battle ammo button does in
	/// SELECT_AMMO_1.
	/// </summary>
	private void RegisterButtonForPress( bool bRegister, ETutorialControlType controlType ) {
		GameObject goButton = GetTutorialControl (controlType);
		
		DebugUtils.Log ("Tutorial Button to press: " + goButton.name);
		
		if (bRegister == true) {
			goButton.GetComponent<TutorialControl> ().SetGlobalRenderPriorityOffsetToObject( firstPlanNode );
			
			goButton.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
			goButton.GetComponent<BaseButton>().OnClickAction += OnTutorialButtonClick;
		} else {
			goButton.GetComponent<TutorialControl> ().RestoreDefaultRenderPriorityOffset ();
			goButton.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
		}
	}

	/// <summary>
	/// Points the arrow at the room that CastleManager.TutorialGetRoomToSelect returns, with an
	/// offset of 250 and game-camera space. Taps on rooms are not hooked here; they reach the
	/// tutorial through OnCastleRoomEvent.
	/// </summary>
	private void ExposeCastleRoomForPress( bool bExpose, DataManager.CastleDataManager.CastleData.RoomType roomType ) {
		GameObject roomObject = Singleton.CastleManager.TutorialGetRoomToSelect (roomType);

		if (bExpose == true) {
			arrowIco.GetComponent<BaseControl>().Activate(true);
			arrowIco.GetComponent<TutorialArrowControl>().FollowObjectOnScene (roomObject, 250f, true);
		} else {
			arrowIco.GetComponent<TutorialArrowControl>().FollowObjectOnScene (null, 0f, false);
			arrowIco.GetComponent<BaseControl>().Activate(false);
		}
	}

	//
	// STATE MACHINE
	//
	private void OnProcessStateAndPhase( StateMachine.StatePhaseDesc statePhaseDesc ) {

		// Called by the state machine for each INIT, PROGRESS and DEINIT of the current state.
		// Most cases do their setup in INIT and their cleanup in DEINIT. PROGRESS is used only for
		// polling popups, following the projectile and waiting on the explosion particle.
		ETutorialState state = (ETutorialState) statePhaseDesc.state;

		// While the message popup is visible, every callback only exposes its button and returns.
		// That skips the state's own phase work and also skips the pending SkipTutorialProgress
		// step.
		if (Singleton.GuiManager.Popups.MessagePopup.IsShowOrShowInProgress () == true) {
			DebugUtils.Log( "SHOW MESSAGE WINDOW");
			ExposeButtonForPress( true, ETutorialControlType.MESSAGE_BUTTON, false, false );
			return;
		}
		
		switch (state) {
		case ETutorialState.TUTORIAL_INIT:
			// Turns the tutorial on in the main scene layout. A saved value other than
			// TUTORIAL_INIT resumes from a checkpoint; for example, a saved SHOTS_FIRED_2 restarts
			// at DIALOG_BOX_7.
			if( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT ) {
				gameObject.GetComponent<BaseControl>().Activate (true);
				dialogBox.GetComponent<BaseControl> ().Activate (false);
				arrowIco.GetComponent<BaseControl>().Activate(false);

				MainSceneLayout mainSceneLayout = FindObjectOfType<MainSceneLayout> ();
				mainSceneLayout.SetTutorialInProgressFlag (true);
				mainSceneLayout.ActivateTutorialLayout (true);

				ShowMask (false, false);

				if (Singleton.DataManager.ProfileManager.JSONData.currentTutorialState != (int)ETutorialState.TUTORIAL_INIT ) {
					DebugUtils.Log( "Saved tutorial state: " + (ETutorialState) Singleton.DataManager.ProfileManager.JSONData.currentTutorialState);
					SetState( ResolveKeyTutorialStateToStartFrom( (ETutorialState) Singleton.DataManager.ProfileManager.JSONData.currentTutorialState) );
				} else {
					SetState (ETutorialState.FIRST_TIME_PREPARE_FOR_TUTORIAL);
				}
			}
			break;

		case ETutorialState.FIRST_TIME_PREPARE_FOR_TUTORIAL:
			if( statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT ) {
				// Runs only on a fresh profile. It clears all projectiles, adds 10000 GOLD and
				// 10000 MANA to storage, and logs the tutorial start.
				Singleton.ProjectileManager.DestroyAllProjectiles ();

				Singleton.ResourceManager.AddResourceToStorage( ResourceManager.ResourceType.GOLD, 10000 );
				Singleton.ResourceManager.AddResourceToStorage( ResourceManager.ResourceType.MANA, 10000 );

				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_STARTED);

				SetState (ETutorialState.DIALOG_BOX_1);
			}
			break;

		case ETutorialState.DIALOG_BOX_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);

			}
			break;


		case ETutorialState.LOGIN_WINDOW:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Shows the username popup with the mask hidden. PROGRESS polls until the popup is
				// hidden or hiding, and DEINIT brings the mask back for the next dialog.
				Usefull.ShortCalls.ShowPopup( PopupManager.EPopupType.USERNAME_POPUP, new UsernamePopup.UsernamePopupParams(0.2f), false );
				ShowMask ( false, true );
			} else if(statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS) {
				if( Singleton.GuiManager.Popups.UsernamePopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.DIALOG_BOX_2);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ShowMask ( true, true );
			}
			break;
		
		case ETutorialState.DIALOG_BOX_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// DIALOG_BOX_2 reuses the dialog box and the mask left by LOGIN_WINDOW's DEINIT.
				// It hides nothing on exit, and DIALOG_BOX_3 shows the box again.
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_3:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if(statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT) {
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.DIALOG_BOX_4:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Switches music to the connection returned for "battleScene" before the enemy
				// speech box appears.
				SoundManager.PlayConnection(SoundManager.GetSoundConnectionForThisLevel("battleScene"), false, 0);
				enemyDialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_5:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				enemyDialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				enemyDialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.DIALOG_BOX_6:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);

			}
			break;

		
		case ETutorialState.OPEN_SHOP_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_START);
				// From here on, interactive states expose one control. The matching branch of
				// OnTutorialButtonClick advances only when that control is tapped.
				ExposeButtonForPress ( true, ETutorialControlType.TUT_SHOP_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_SHOP_BUTTON );
			}
			break;
		
		case ETutorialState.SELECT_SHOP_ROOM_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_SHOP_CROSSBOW_ROOM_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				// The mask goes down when the shop-room step ends and stays down through placement
				// and castle-room selection, until DIALOG_BOX_21 raises it again.
				ShowMask ( false, true );
				ExposeButtonForPress ( false, ETutorialControlType.TUT_SHOP_CROSSBOW_ROOM_BUTTON );
			}
			break;

		case ETutorialState.PLACE_ROOM_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Placement turns on the arrow's UIScaler. DEINIT turns it off and resets the
				// arrow scale to one so the next state starts at unit scale.
				arrowIco.GetComponent<UIScaler>().Enabled = true;
				ExposeButtonForPress ( true, ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				arrowIco.transform.localScale = Vector3.one;
				ExposeButtonForPress ( false, ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON, false, false );
			}
			break;


		// No button drives this state. OnCastleRoomEvent advances it on an ARCHER room selection
		// or on the construction-finished event.
		case ETutorialState.SELECT_CROSSBOW_ROOM:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( false, true );
				arrowIco.transform.localScale = Vector3.one;
				arrowIco.GetComponent<UIScaler>().Enabled = true;
				ExposeCastleRoomForPress ( true, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				ExposeCastleRoomForPress ( false, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			}
			break;

		case ETutorialState.WAIT_FOR_ROOM_FINISH_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON, false, false );
			}
			break;

		case ETutorialState.CONFIRM_CANTOR_PAYMENT_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				if( Singleton.IsValid && Singleton.GuiManager.Popups.CantorPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.WAIT_FOR_ROOM_FINISH_1);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
			}
			break;

		case ETutorialState.DIALOG_BOX_21:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				// Clears the castle's room selection before the dialog, so the boosted room is no
				// longer selected.
				Singleton.CastleManager.TutorialDeselectRoom ();
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;



		case ETutorialState.OPEN_SHOP_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_2_START);
				ExposeButtonForPress ( true, ETutorialControlType.TUT_SHOP_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_SHOP_BUTTON, false, false );
			}
			break;
		case ETutorialState.SELECT_SHOP_ROOM_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_SHOP_FORTIFICATION_ROOM_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ShowMask ( false, true );
				ExposeButtonForPress ( false, ETutorialControlType.TUT_SHOP_FORTIFICATION_ROOM_BUTTON, false, false );
			}
			break;
		case ETutorialState.PLACE_ROOM_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				arrowIco.GetComponent<UIScaler>().Enabled = true;
				ExposeButtonForPress ( true, ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				arrowIco.transform.localScale = Vector3.one;
				ExposeButtonForPress ( false, ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON, false, false );
			}
			break;

		// OnCastleRoomEvent advances this step only when the selected room reports RoomType
		// FORTIFICATIONS_ROOF.
		case ETutorialState.SELECT_FORTIFICATION_ROOF:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( false, true );
				arrowIco.transform.localScale = Vector3.one;
				arrowIco.GetComponent<UIScaler>().Enabled = true;
				ExposeCastleRoomForPress ( true, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				ExposeCastleRoomForPress ( false, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			}
			break;
			
		case ETutorialState.WAIT_FOR_ROOM_FINISH_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON, false, false );
			}
			break;
			
		case ETutorialState.CONFIRM_CANTOR_PAYMENT_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				if( Singleton.IsValid && Singleton.GuiManager.Popups.CantorPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.WAIT_FOR_ROOM_FINISH_2);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
			}
			break;

		case ETutorialState.DIALOG_BOX_7:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				Singleton.CastleManager.TutorialDeselectRoom ();
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);

				// Main-menu camera input stays blocked from here until the INIT of DIALOG_BOX_9,
				// which covers the scripted shots, the enemy catapult and the crossbow volley.
				Singleton.CameraManager.MainMenuCameraOperator.BlockCameraInput (true);
			}
			break;

		case ETutorialState.SHOTS_FIRED_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Targets the castle's Rooms[3] and aims at an offset of minus that room's
				// RoomWidth along x. The third Shoot argument is zero for enemy shots.
				Transform towerRoom = Singleton.CastleManager.myCastle.Rooms[3].transform;
				


				_enemyProjectile = GameObject.Instantiate( TutoriaEnemyFastProjectilePrefab );
				_enemyProjectile.transform.parent = Singleton.CastleManager.myCastle.transform.parent;
				_enemyProjectile.transform.position = ENEMY_SHOT_ORIGIN_POINT_1;

				_enemyProjectile.GetComponent<TutorialProjectile>().Shoot( towerRoom, new Vector3(-towerRoom.GetComponent<BaseRoom>().RoomWidth, 0f, 0f), Vector2.zero );



				// Hit handler registered once here. It stays registered through SHOTS_FIRED_2 and
				// every crossbow bolt, and ENEMY_CATAPULT_DESTROYED unregisters it.
				Singleton.SiEventManager.RegisterEventHandler<TutorialProjectile.TutorialProjectileType>(OnTutorialProjectileHit);

				Singleton.CameraManager.GameCamera.ZoomTo( 8f, BaseCamera.ECameraCurve.CURVE_LINEAR, 0.5f );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				// MoveTo is re-issued on every PROGRESS callback, so the camera keeps tracking the
				// flying projectile until a hit changes the state.
				Singleton.CameraManager.GameCamera.MoveTo( _enemyProjectile, BaseCamera.ECameraCurve.CURVE_SLOWDOWN, 0.1f );
			}
			break;

		case ETutorialState.SHOTS_FIRED_2:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Zooms from 8 (set in SHOTS_FIRED_1) out to 12 over 2 seconds, while the second
				// shot heads for Rooms[0].
				Singleton.CameraManager.GameCamera.ZoomTo( 12f, BaseCamera.ECameraCurve.CURVE_LINEAR, 2.0f );



				Transform barracksRoom = Singleton.CastleManager.myCastle.Rooms[0].transform;

				GameObject enemyProjectile = GameObject.Instantiate( TutoriaEnemyFastProjectilePrefab );
				enemyProjectile.transform.parent = Singleton.CastleManager.myCastle.transform.parent;
				enemyProjectile.transform.position = ENEMY_SHOT_ORIGIN_POINT_2;

				enemyProjectile.GetComponent<TutorialProjectile>().Shoot( barracksRoom, new Vector3(-barracksRoom.GetComponent<BaseRoom>().RoomWidth, 0f, 0f), Vector2.zero );
			}
			break;

		case ETutorialState.DIALOG_BOX_8:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.ENEMY_CATAPULT:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {


				// The catapult is spawned, then the camera pans to a point 10 units to its right
				// over 1.5 seconds. The end of that pan, through OnGameCameraMoveEnd, starts the
				// crossbow attacks. DEINIT unhooks the handler so later camera moves do not
				// restart them.
				_enemyCatapult = GameObject.Instantiate( EnemyCatapultPrefab );
				_enemyCatapult.transform.parent = Singleton.CastleManager.myCastle.transform.parent;
				_enemyCatapult.transform.position = ENEMY_CATAPULT_POSITION;

				Singleton.CameraManager.GameCamera.MoveTo(_enemyCatapult.transform.position + new Vector3(10f, 0f, 0f), BaseCamera.ECameraCurve.CURVE_SLOWDOWN, 1.5f);

				Singleton.CameraManager.GameCamera.OnCameraMoveEnd += OnGameCameraMoveEnd;
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				Singleton.CameraManager.GameCamera.OnCameraMoveEnd -= OnGameCameraMoveEnd;
			}
			break;

		case ETutorialState.CROSSBOW_ROOM_ATTACKS:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Each INIT fires one bolt. OnTutorialProjectileHit re-enters this state with
				// force=true after hits 1 and 2, and hit 3 (_crossbowShots == 3) moves on, so
				// three bolts are fired in all.
				_crossbowShots ++;

				Transform enemyCatapult = _enemyCatapult.transform;

				GameObject crossbowBolt = GameObject.Instantiate( TutorialCrossbowBoltPrefab );
				crossbowBolt.transform.parent = Singleton.CastleManager.myCastle.transform.parent;
				crossbowBolt.transform.position = Singleton.CastleManager.TutorialGetRoomToSelect (DataManager.CastleDataManager.CastleData.RoomType.ARCHER).transform.position;

				// The bolt starts at the ARCHER room's position, targets the catapult with no
				// offset, and passes (-2, 2) as its third Shoot argument.
				crossbowBolt.GetComponent<TutorialProjectile>().Shoot( enemyCatapult, Vector3.zero, new Vector2(-2f, 2f) );
			}
			break;

		case ETutorialState.ENEMY_CATAPULT_DESTROYED:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.SiEventManager.UnregisterEventHandler<TutorialProjectile.TutorialProjectileType>(OnTutorialProjectileHit);

				// The camera travels to the ARMORY room over 3 seconds while the explosion plays.
				Singleton.CameraManager.GameCamera.MoveTo ( Singleton.CastleManager.TutorialGetRoomToSelect ( DataManager.CastleDataManager.CastleData.RoomType.ARMORY ), BaseCamera.ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, 3f );
				
				// play particle system on enemy catapult
				_enemyCatapultDestroyParticle = Singleton.ParticleManager.SpawnParticleControl( "ParticleExplosionThroneRoom", _enemyCatapult.transform.position , 50, 1.0f, true );
				
				// play sounds
				SoundManager.PlaySFX("fxGameDestroyRoomStone3");
				SoundManager.PlaySFX("fxGameDestroyRoomStone2");
				SoundManager.PlaySFX("fxGameDestroyRoomWood2");
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				// State first moves to DIALOG_BOX_9, then the catapult is destroyed. That happens
				// once the particle is gone or has stopped playing.
				if( _enemyCatapultDestroyParticle == null || !_enemyCatapultDestroyParticle.IsPlaying() ) {

					SetState( ETutorialState.DIALOG_BOX_9 );

					GameObject.DestroyObject( _enemyCatapult );
				}
			}
			break;

		case ETutorialState.DIALOG_BOX_9:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Lifts the camera block set when DIALOG_BOX_7 ended.
				Singleton.CameraManager.MainMenuCameraOperator.BlockCameraInput (false);

				ShowMask ( true, true );
				Singleton.CastleManager.TutorialDeselectRoom ();
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.DIALOG_BOX_10:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				enemyDialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				enemyDialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.DIALOG_BOX_11:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_12:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_13:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_14:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_AMMO_FORGE);


				// Seeds the FAST ammo counters from current castle data. For example, 5 in storage
				// and 10 in production give _projectilesProduced = 5 and _projectilesInProduction
				// = 15, so queuing 5 more reaches the threshold of 20.
				_projectilesProduced = Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInStorage();
				_projectilesInProduction = _projectilesProduced + Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInProduction();

				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.SELECT_AMMO_FORGE_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( false, true );
				arrowIco.transform.localScale = Vector3.one;
				arrowIco.GetComponent<UIScaler>().Enabled = true;
				ExposeCastleRoomForPress ( true, DataManager.CastleDataManager.CastleData.RoomType.ARMORY );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				ExposeCastleRoomForPress ( false, DataManager.CastleDataManager.CastleData.RoomType.ARMORY );
			}
			break;

		case ETutorialState.SELECT_AMMO_OPTION_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress( true, ETutorialControlType.TUT_ARMORY_BUTTON, false, false );

			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress( false, ETutorialControlType.TUT_ARMORY_BUTTON, false, false );

			}
			break;

		case ETutorialState.SELECT_AMMO_PRODUCTION_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Tags the armory's FAST projectile button with TUT_FAST_PROJECTILE_BUTTON
				// (passing 20) before exposing it. This is the one exposure that shows the arrow
				// label.
				Singleton.GuiManager.Popups.ArmoryPopup.TutorialModifyProjectileButton( ProjectileManager.ProjectileGenericType.FAST, ETutorialControlType.TUT_FAST_PROJECTILE_BUTTON, 20 );
				ExposeButtonForPress( true, ETutorialControlType.TUT_FAST_PROJECTILE_BUTTON, false, true );

			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				// Closing the armory popup here goes back to SELECT_AMMO_OPTION_1, so the player
				// can reopen it.
				if( Singleton.GuiManager.Popups.ArmoryPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.SELECT_AMMO_OPTION_1);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress( false, ETutorialControlType.TUT_FAST_PROJECTILE_BUTTON, false, false );

			}
			break;

		case ETutorialState.WAIT_FOR_AMMO_FINISH_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress( true, ETutorialControlType.TUT_BOOST_AMMO_PRODUCTION_BUTTON, false, false );

			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				if( Singleton.GuiManager.Popups.ArmoryPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.SELECT_AMMO_OPTION_1);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress( false, ETutorialControlType.TUT_BOOST_AMMO_PRODUCTION_BUTTON, false, false );
				
			}
			break;

		case ETutorialState.CONFIRM_CANTOR_PAYMENT_3:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				if( Singleton.GuiManager.Popups.CantorPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.WAIT_FOR_AMMO_FINISH_1);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON, false, false );
				

			}
			break;

		case ETutorialState.DIALOG_BOX_15:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_AMMO_DONE);

				// Reached from OnPlayerAmmoChange once 20 FAST projectiles are produced. It closes
				// the armory popup and deselects the room before the dialog.
				Singleton.GuiManager.Popups.ArmoryPopup.Hide(0.2f);
				Singleton.CastleManager.TutorialDeselectRoom ();

				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_16:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				// The mask is dropped before the map button is exposed, and it stays down through
				// the map and battle steps until DIALOG_BOX_17.
				ShowMask ( false, false );
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;



		case ETutorialState.SELECT_MAP_BUTTON_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress( true, ETutorialControlType.TUT_MAP_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress( false, ETutorialControlType.TUT_MAP_BUTTON, false, false );

			}
			break;

		case ETutorialState.SELECT_MAP_ENEMY_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// scene map will be automatically loaded and this tutorial state is set
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_MAP);

				// Entered from OnSceneLoad after the map scene finishes loading, so the map layout
				// is looked up at this point.
				MapSceneLayout mapSceneLayout = FindObjectOfType<MapSceneLayout>();
				mapSceneLayout.SetTutorialInProgressFlag( true );
				mapSceneLayout.ActivateTutorialLayout(true);

				arrowIco.GetComponent<UIScaler>().Enabled = true;

				// The only exposure that passes true for isButtonFromGameCameraSpace.
				ExposeButtonForPress ( true, ETutorialControlType.TUT_MAP_ENEMY_BUTTON, true, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				arrowIco.GetComponent<UIScaler>().Enabled = false;
				ExposeButtonForPress ( false, ETutorialControlType.TUT_MAP_ENEMY_BUTTON, false, false );
			}
			break;

		case ETutorialState.SELECT_ATTACK_BUTTON_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress ( true, ETutorialControlType.TUT_MAP_ATTACK_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS ) {
				// Closing the map slot popup without attacking returns to enemy selection.
				if( Singleton.GuiManager.Popups.MapSlotContextPopup.IsHideOrHideInProgress() == true ) {
					SetState (ETutorialState.SELECT_MAP_ENEMY_1);
				}
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress ( false, ETutorialControlType.TUT_MAP_ATTACK_BUTTON, false, false );
				
			}
			break;

		case ETutorialState.SELECT_AMMO_1:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_GRAYSON_SHOW);

				BattleSceneLayout battleSceneLayout = FindObjectOfType<BattleSceneLayout>();
				battleSceneLayout.ActivateTutorialLayout( true );

				battleSceneLayout.SetTutorialInProgressFlag( true );

				// Removing before adding keeps a single battle-end subscription even when this
				// state is re-entered. OnTutorialBattleEnd also removes itself when it fires.
				Singleton.BattleManager.OnBattleEndConditionDetected -= OnTutorialBattleEnd;
				Singleton.BattleManager.OnBattleEndConditionDetected += OnTutorialBattleEnd;

				// Tags the battle's FAST projectile button as TUT_BATTLE_AMMO_BUTTON and hooks it
				// silently. Tapping either it or the exposed start button moves the tutorial to
				// PULL_CATAPULT.
				battleSceneLayout.TutorialAddComponentToProjectileButton( ProjectileManager.ProjectileGenericType.FAST, ETutorialControlType.TUT_BATTLE_AMMO_BUTTON );
				RegisterButtonForPress ( true, ETutorialControlType.TUT_BATTLE_AMMO_BUTTON );

				ExposeButtonForPress ( true, ETutorialControlType.TUT_BATTLE_START_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired -= OnTutorialProjectileFired;
				// The shot logger is attached when the ammo step ends, with a remove-before-add
				// guard. From then on it logs TUTORIAL_SHOT for every fired projectile.
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired += OnTutorialProjectileFired;

				ExposeButtonForPress ( false, ETutorialControlType.TUT_BATTLE_START_BUTTON, false, false );

				RegisterButtonForPress ( false, ETutorialControlType.TUT_BATTLE_AMMO_BUTTON );
			}

			break;

		case ETutorialState.PULL_CATAPULT:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				// Starting a catapult drag calls OnCatapultStartDrag, which moves on to
				// DESTROY_ARCHER. DEINIT removes the drag hook and the hand.
				handControl.GetComponent<TutorialHandControl>().Activate( true, Singleton.CatapultManager.Catapult );
				_msg = Singleton.GuiManager.Messages.AddMessage( Singleton.TextManager.GetText( "TUTORIAL_MESSAGE_2" ), Color.white, false );

				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnCatapultDragStart += OnCatapultStartDrag;
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				handControl.GetComponent<TutorialHandControl>().Activate( false, null );
				if( _msg != null ) {
					_msg.DeleteMessage( );
				}

				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnCatapultDragStart -= OnCatapultStartDrag;
			}
			break;

		case ETutorialState.DESTROY_ARCHER:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				_msg = Singleton.GuiManager.Messages.AddMessage( Singleton.TextManager.GetText( "TUTORIAL_MESSAGE_3" ), Color.white, false );

				// Room battle events are watched only during this state. OnBattleRoomDestroyed
				// advances when an ARCHER room reports DESTROYED.
				Singleton.SiEventManager.RegisterEventHandler<BaseRoomBattle.RoomBatlleEvent>(OnBattleRoomDestroyed);

				ExposeCastleRoomForPress( true, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				if( _msg != null ) {
					_msg.DeleteMessage( );
				}

				Singleton.SiEventManager.UnregisterEventHandler<BaseRoomBattle.RoomBatlleEvent>(OnBattleRoomDestroyed);

				ExposeCastleRoomForPress( false, DataManager.CastleDataManager.CastleData.RoomType.ARCHER );
			}
			break;

		case ETutorialState.SELECT_QUICK_SHOT_BUTTON:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				_msg = Singleton.GuiManager.Messages.AddMessage( Singleton.TextManager.GetText( "TUTORIAL_MESSAGE_4" ), Color.white, false );
				ExposeButtonForPress ( true, ETutorialControlType.TUT_BATTLE_QUICK_SHOT_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				if( _msg != null ) {
					_msg.DeleteMessage( );
				}
				// Follow-up message added with the true flag and not kept in _msg, so this class
				// never deletes it.
				Singleton.GuiManager.Messages.AddMessage( Singleton.TextManager.GetText( "TUTORIAL_MESSAGE_5" ), Color.white, true );

				ExposeButtonForPress ( false, ETutorialControlType.TUT_BATTLE_QUICK_SHOT_BUTTON, false, false );

				BattleSceneLayout battleSceneLayout = FindObjectOfType<BattleSceneLayout>();

				// The end-battle button is shown only when a battle layout is present.
				if( battleSceneLayout != null ) {
					battleSceneLayout.TutorialShowEndBattleButton( true );
				}
			}
			break;
			
		// Entered after the battle scene change. The map layout is switched back into tutorial
		// mode because it was freshly loaded.
		case ETutorialState.DIALOG_BOX_17:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				MapSceneLayout mapSceneLayout = FindObjectOfType<MapSceneLayout>();
				mapSceneLayout.SetTutorialInProgressFlag( true );
				mapSceneLayout.ActivateTutorialLayout( true );

				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_18:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ShowMask ( false, false );
				dialogBox.GetComponent<BaseControl>().Activate(false);
			}
			break;

		case ETutorialState.SELECT_MY_CASTLE_BUTTON:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ExposeButtonForPress( true, ETutorialControlType.TUT_MAP_MY_CASTLE_BUTTON, false, false );
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ExposeButtonForPress( false, ETutorialControlType.TUT_MAP_MY_CASTLE_BUTTON, false, false );

			}
			break;
			
		case ETutorialState.DIALOG_BOX_19:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_CASTLE_AFTER_BATTLE);

				ShowMask ( true, true );
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_20:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			}
			break;

		case ETutorialState.DIALOG_BOX_22:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				dialogBox.GetComponent<TutorialDialogBox>().ShowTutotrialDialog(state);
			} else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DEINIT ) {
				ShowMask ( false, false );
				dialogBox.GetComponent<BaseControl>().Activate(false);

				// Records the fixed id "player1" as the last defeated user and saves temporary
				// data at once.
				Singleton.DataManager.TemporaryManager.Writer.SetLastDefeatedUserId( "player1" );
				Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData ();
			}
			break;

		// Detaching the phase handler means no further callbacks reach this class, although Update
		// keeps ticking the machine. The saved TUTORIAL_END makes OnSceneLoad switch the tutorial
		// off on later loads.
		case ETutorialState.TUTORIAL_END:
			if(statePhaseDesc.phase == StateMachine.StateMachinePhase.INIT) {
				ShowMask (false, false);
				_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;

				Singleton.BattleManager.OnBattleEndConditionDetected -= OnTutorialBattleEnd;

				gameObject.GetComponent<BaseControl>().Activate (false);

				MainSceneLayout mainSceneLayout = FindObjectOfType< MainSceneLayout >();
				mainSceneLayout.SetTutorialInProgressFlag( false );
				mainSceneLayout.ActivateTutorialLayout ( false );
			}
			break;
		}


		// Runs after the state's own phase work, so a faked click only happens after INIT has
		// exposed and hooked the expected control.
		if (_bSkipTutorial == true) {
			SkipTutorialProgress(statePhaseDesc);
		}

	}

	/// <summary>
	/// Acts only in the five ammo-forge states and counts only FAST projectiles. Queuing adds the
	/// event Amount and reaching 20 moves to WAIT_FOR_AMMO_FINISH_1. Production adds to the stored
	/// count, and 20 moves to DIALOG_BOX_15. Removal from the queue subtracts one, and dropping
	/// below 20 returns to SELECT_AMMO_PRODUCTION_1.
	/// </summary>
	private void OnPlayerAmmoChange( ProjectileManager.ProjectileProductionEvent evt ) {
		ETutorialState state = (ETutorialState)_stateMachine.GetCurrentState();

		switch( state ) {
			case ETutorialState.SELECT_AMMO_FORGE_1:
			case ETutorialState.SELECT_AMMO_OPTION_1:
			case ETutorialState.SELECT_AMMO_PRODUCTION_1:
			case ETutorialState.WAIT_FOR_AMMO_FINISH_1:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_3:

				switch( evt.ProjectileProductionEventType ) {
					case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_ADDED_TO_QUEUE:
						if( evt.ProducedProjectile.GetProjectileGenericType() == ProjectileManager.ProjectileGenericType.FAST ) {
							_projectilesInProduction += evt.ProducedProjectile.Amount;

							// For example, with 15 counted, queuing 5 gives 20 and moves to the
							// boost step; queuing 3 gives 18 and keeps waiting.
							if( _projectilesInProduction >= 20 ) {
								SetState( ETutorialState.WAIT_FOR_AMMO_FINISH_1 );
							}
						}
						break;
					case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_PRODUCED:
						if( evt.ProducedProjectile.GetProjectileGenericType() == ProjectileManager.ProjectileGenericType.FAST ) {
							_projectilesProduced += evt.ProducedProjectile.Amount;

							if( _projectilesProduced >= 20 ) {
								SetState( ETutorialState.DIALOG_BOX_15 );
							}
						}
						break;

					case ProjectileManager.ProjectileProductionEvent.EventType.PROJECTILE_REMOVED_FROM_QUEUE:
						if( evt.ProducedProjectile.GetProjectileGenericType() == ProjectileManager.ProjectileGenericType.FAST ) {
							_projectilesInProduction --;

							if( _projectilesInProduction < 20 ) {
								SetState( ETutorialState.SELECT_AMMO_PRODUCTION_1 );
							}
						}
						break;
				}
			break;
		}
	}

	/// <summary>
	/// Castle room events arrive for the whole run and are filtered by the current state. During
	/// placement, a room that is put down is moved to a fixed slot. Selecting the expected room
	/// advances the step, deselecting it steps back, and construction finishing jumps ahead and
	/// closes an open cantor popup.
	/// </summary>
	private void OnCastleRoomEvent( CastleManager.RoomEventType roomEventState, GameObject roomRef ) {
		ETutorialState state = (ETutorialState)_stateMachine.GetCurrentState();


		switch(state) {
			case ETutorialState.PLACE_ROOM_1:
				if(roomEventState == CastleManager.RoomEventType.ROOM_PUT_DOWN ) {
					// Puts the placed room at (9, 4) through TutorialMoveSelectedRoomToPosition,
					// whatever the player picked. PLACE_ROOM_2 uses (9, 6).
					Singleton.CastleManager.TutorialMoveSelectedRoomToPosition(9, 4);					
				}
				break;
			
			case ETutorialState.SELECT_CROSSBOW_ROOM:
				if( roomEventState == CastleManager.RoomEventType.ROOM_SELECTED && roomRef.GetComponent<BaseRoom>().RoomType == DataManager.CastleDataManager.CastleData.RoomType.ARCHER) {
					SetState( ETutorialState.WAIT_FOR_ROOM_FINISH_1 );
				} else if( roomEventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED ) {
					SetState( ETutorialState.DIALOG_BOX_21 );

					if( Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress() == true ) {
						Singleton.GuiManager.Popups.CantorPopup.Hide( 0.2f );
					}
				}
				break;

			case ETutorialState.WAIT_FOR_ROOM_FINISH_1:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_1:
				if( roomEventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED ) {
					SetState( ETutorialState.DIALOG_BOX_21 );

					if( Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress() == true ) {
						Singleton.GuiManager.Popups.CantorPopup.Hide( 0.2f );
					}
				} else if( roomEventState == CastleManager.RoomEventType.ROOM_DESELECTED ) {
					// Deselecting the room during boosting or payment sends the player back to
					// select it again.
					SetState( ETutorialState.SELECT_CROSSBOW_ROOM );
				}
				break;

			case ETutorialState.PLACE_ROOM_2:
				if(roomEventState == CastleManager.RoomEventType.ROOM_PUT_DOWN ) {
					Singleton.CastleManager.TutorialMoveSelectedRoomToPosition(9, 6);					
				}
				break;
			
			case ETutorialState.SELECT_FORTIFICATION_ROOF:
				if( roomEventState == CastleManager.RoomEventType.ROOM_SELECTED && roomRef.GetComponent<BaseRoom>().RoomType == DataManager.CastleDataManager.CastleData.RoomType.FORTIFICATIONS_ROOF) {
					SetState( ETutorialState.WAIT_FOR_ROOM_FINISH_2 );
				} else if( roomEventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED ) {
					SetState( ETutorialState.DIALOG_BOX_7 );

					if( Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress() == true ) {
						Singleton.GuiManager.Popups.CantorPopup.Hide( 0.2f );
					}
				}
				break;
				
			case ETutorialState.WAIT_FOR_ROOM_FINISH_2:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_2:
				if( roomEventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED ) {
					SetState( ETutorialState.DIALOG_BOX_7 );

					if( Singleton.GuiManager.Popups.CantorPopup.IsShowOrShowInProgress() == true ) {
						Singleton.GuiManager.Popups.CantorPopup.Hide( 0.2f );
					}
				} else if( roomEventState == CastleManager.RoomEventType.ROOM_DESELECTED ) {
					SetState( ETutorialState.SELECT_FORTIFICATION_ROOF );
				}
				break;

			case ETutorialState.SELECT_AMMO_FORGE_1:
				if( roomEventState == CastleManager.RoomEventType.ROOM_SELECTED && roomRef.GetComponent<BaseRoom>().RoomType == DataManager.CastleDataManager.CastleData.RoomType.ARMORY) {
					SetState( ETutorialState.SELECT_AMMO_OPTION_1 );
				}
				break;

			case ETutorialState.SELECT_AMMO_PRODUCTION_1:
			case ETutorialState.WAIT_FOR_AMMO_FINISH_1:

				// Deselecting the ARMORY during production or boosting returns to the
				// forge-selection step.
				if( roomEventState == CastleManager.RoomEventType.ROOM_DESELECTED && roomRef.GetComponent<BaseRoom>().RoomType == DataManager.CastleDataManager.CastleData.RoomType.ARMORY) {
					SetState( ETutorialState.SELECT_AMMO_FORGE_1 );
				}
				break;

			case ETutorialState.SELECT_AMMO_OPTION_1:
				// Any room event here, of any type, returns to SELECT_AMMO_FORGE_1.
				SetState( ETutorialState.SELECT_AMMO_FORGE_1 );
				break;
		}
	}

	/// <summary>
	/// Receives clicks from the mask and from every hooked control. Dialog states advance on any
	/// button. Interactive states check the clicked control's TutorialControl tag, unhook it,
	/// perform the action the real button would trigger, and then set the next state.
	/// </summary>
	private void OnTutorialButtonClick( GameObject button ) {
		switch(GetState ()) {
		case ETutorialState.DIALOG_BOX_1:
				SetState( ETutorialState.LOGIN_WINDOW );
				break;
			
		case ETutorialState.DIALOG_BOX_2:
				SetState( ETutorialState.DIALOG_BOX_3 );
				break;
			
		case ETutorialState.DIALOG_BOX_3:
				SetState( ETutorialState.DIALOG_BOX_4 );
				break;
			
		case ETutorialState.DIALOG_BOX_4:
				SetState( ETutorialState.DIALOG_BOX_5 );
				break;
			
		case ETutorialState.DIALOG_BOX_5:
				SetState( ETutorialState.DIALOG_BOX_6 );
				break;
			
		case ETutorialState.DIALOG_BOX_6:
				SetState( ETutorialState.OPEN_SHOP_1 );
				break;
			
		case ETutorialState.OPEN_SHOP_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_SHOP_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				// The shop is opened by this handler itself, on the defence category, since the
				// click was routed here.
				Usefull.ShortCalls.ShowPopup( PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams( ShopPopup.EShopCategory.SHOP_DEFENCE, 0, true, 0.2f ), true );
				SoundManager.PlaySFX("fxGuiEnterShop");
				SetState( ETutorialState.SELECT_SHOP_ROOM_1 );
			}
			break;
		
		case ETutorialState.SELECT_SHOP_ROOM_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_SHOP_CROSSBOW_ROOM_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				SetState( ETutorialState.PLACE_ROOM_1 );
			}
			break;
			
			
		case ETutorialState.PLACE_ROOM_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				// Placement is confirmed here before the state moves on, and room events then
				// drive the boost step.
				Singleton.CastleManager.ConfirmNewRoomPlacement();
				
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_PLACED);
				SetState( ETutorialState.WAIT_FOR_ROOM_FINISH_1 );
			}
			break;
		case ETutorialState.WAIT_FOR_ROOM_FINISH_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				MainSceneLayout mainSceneLayout = FindObjectOfType< MainSceneLayout >();
				// Opens the main layout's premium button popup and waits in
				// CONFIRM_CANTOR_PAYMENT_1, whose PROGRESS polls the cantor popup.
				mainSceneLayout.PremiumButton.GetComponent<PremiumButton>().ShowPopup ();				

				SetState( ETutorialState.CONFIRM_CANTOR_PAYMENT_1 );
			}
			break;

		case ETutorialState.CONFIRM_CANTOR_PAYMENT_1:
			// Confirming payment only logs. The state changes come from the cantor popup hiding or
			// the construction-finished room event.
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON ) {

				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_FINISH_NOW);
			}
			break;
				
		case ETutorialState.DIALOG_BOX_21:
			// Only the mask, identified by its name, continues the dialog. A late cantor-confirm
			// tap here only logs.
			if( button.name == "maskButton" ) {
				SetState ( ETutorialState.OPEN_SHOP_2 );
			} else if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON ) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_FINISH_NOW);
			}
			break;

		case ETutorialState.OPEN_SHOP_2:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_SHOP_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				Usefull.ShortCalls.ShowPopup( PopupManager.EPopupType.SHOP_POPUP, new ShopPopup.ShopPpopupParams( ShopPopup.EShopCategory.SHOP_FORTIFICATIONS, 0, true, 0.2f ), true );
				SoundManager.PlaySFX("fxGuiEnterShop");
				SetState( ETutorialState.SELECT_SHOP_ROOM_2 );
			}
			break;
		case ETutorialState.SELECT_SHOP_ROOM_2:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_SHOP_FORTIFICATION_ROOM_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				SetState( ETutorialState.PLACE_ROOM_2 );
			}
			break;
		case ETutorialState.PLACE_ROOM_2:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_ACCEPT_ROOM_PLACEMENT_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				Singleton.CastleManager.ConfirmNewRoomPlacement();
				
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_ROOM_2_PLACED);
				SetState( ETutorialState.WAIT_FOR_ROOM_FINISH_2 );
			}
			break;
		case ETutorialState.WAIT_FOR_ROOM_FINISH_2:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BOOST_ROOM_CONSTRUCTION_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				MainSceneLayout mainSceneLayout = FindObjectOfType< MainSceneLayout >();
				mainSceneLayout.PremiumButton.GetComponent<PremiumButton>().ShowPopup ();				
				
				SetState( ETutorialState.CONFIRM_CANTOR_PAYMENT_2 );
			}
			break;
		
		case ETutorialState.DIALOG_BOX_7:
			if( button.name == "maskButton" ) {
				SetState ( ETutorialState.SHOTS_FIRED_1 );
			}
			break;
			
		// DIALOG_BOX_8 advances on any button to the enemy catapult sequence.
		case ETutorialState.DIALOG_BOX_8:
			SetState( ETutorialState.ENEMY_CATAPULT );
			break;
			
		case ETutorialState.DIALOG_BOX_9:
			SetState( ETutorialState.DIALOG_BOX_10 );
			break;
			
		case ETutorialState.DIALOG_BOX_10:
			SetState( ETutorialState.DIALOG_BOX_11 );
			break;
			
		case ETutorialState.DIALOG_BOX_11:
			SetState( ETutorialState.DIALOG_BOX_12 );
			break;
			
		case ETutorialState.DIALOG_BOX_12:
			SetState( ETutorialState.DIALOG_BOX_13 );
			break;
			
		case ETutorialState.DIALOG_BOX_13:
			SetState( ETutorialState.DIALOG_BOX_14 );
			break;
			
		case ETutorialState.DIALOG_BOX_14:
			SetState( ETutorialState.SELECT_AMMO_FORGE_1 );
			break;
		
		case ETutorialState.SELECT_AMMO_OPTION_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_ARMORY_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				// Opens the armory popup for the selected room, then branches on the seeded count.
				// For example, a count of 22 jumps to boosting, while 15 asks for production
				// first.
				Usefull.ShortCalls.ShowPopup( PopupManager.EPopupType.ARMORY_POPUP, new ArmoryPopup.ArmoryPopupParams( Singleton.CastleManager.GetSelectedRoomData(), false, 0.2f ), false );
				// At least 20 already queued skips straight to the boost step; otherwise the
				// player must queue fast projectiles first.
				if( _projectilesInProduction >= 20 ) {
					SetState( ETutorialState.WAIT_FOR_AMMO_FINISH_1 );					
				} else {
					SetState( ETutorialState.SELECT_AMMO_PRODUCTION_1 );				
				}
			}
			break;
			
		case ETutorialState.WAIT_FOR_AMMO_FINISH_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BOOST_AMMO_PRODUCTION_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				SetState( ETutorialState.CONFIRM_CANTOR_PAYMENT_3 );
			}
			break;
			
		case ETutorialState.CONFIRM_CANTOR_PAYMENT_3:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON ) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_AMMO_FINISH_NOW);
			}
			break;

		case ETutorialState.DIALOG_BOX_15:
			if( button.name == "maskButton" ) {
				SetState( ETutorialState.DIALOG_BOX_16 );
			} else if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_CONFIRM_CANTOR_PAY_BUTTON ) {
				Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_AMMO_FINISH_NOW);
			}
			break;

		case ETutorialState.DIALOG_BOX_16:
			SetState( ETutorialState.SELECT_MAP_BUTTON_1 );
			break;

		case ETutorialState.SELECT_MAP_BUTTON_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_MAP_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
					
				// Starts the map scene change. OnSceneLoad leaves WAIT_FOR_SCENE_CHANGE_1 when the
				// load ends.
				Singleton.ScenesManager.ChangeScene( ScenesManager.ESceneType.SCENE_MAP );

				SetState( ETutorialState.WAIT_FOR_SCENE_CHANGE_1 );
			}
			break;

		case ETutorialState.SELECT_MAP_ENEMY_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_MAP_ENEMY_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				// Restricts the map slot popup to its attack button before exposing that button.
				Singleton.GuiManager.Popups.MapSlotContextPopup.TutorialEnableAttackButtonOnly();

				SetState( ETutorialState.SELECT_ATTACK_BUTTON_1 );
			}
			break;

		case ETutorialState.SELECT_ATTACK_BUTTON_1:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_MAP_ATTACK_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				// No ChangeScene is issued here. WAIT_FOR_SCENE_CHANGE_2 ends when OnSceneLoad
				// next reports an END phase and moves to SELECT_AMMO_1.
				SetState( ETutorialState.WAIT_FOR_SCENE_CHANGE_2 );
			}
			break;

		case ETutorialState.SELECT_AMMO_1:
			if( button.GetComponent<TutorialControl>() != null ) {
				// Both the exposed start button and the silently registered ammo button lead to
				// PULL_CATAPULT.
				if( button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BATTLE_START_BUTTON || button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BATTLE_AMMO_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				SetState( ETutorialState.PULL_CATAPULT );
				}
			}
			break;

		case ETutorialState.SELECT_QUICK_SHOT_BUTTON:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_BATTLE_QUICK_SHOT_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;

				// OnTutorialBattleEnd can also set this wait state, and it does nothing if the
				// state is already set.
				SetState( ETutorialState.WAIT_FOR_SCENE_CHANGE_3 );
			}
			break;
			
		case ETutorialState.DIALOG_BOX_17:
			SetState( ETutorialState.DIALOG_BOX_18 );
			break;
			
		case ETutorialState.DIALOG_BOX_18:
			SetState( ETutorialState.SELECT_MY_CASTLE_BUTTON );
			break;
			
		case ETutorialState.SELECT_MY_CASTLE_BUTTON:
			if( button.GetComponent<TutorialControl>() != null && button.GetComponent<TutorialControl>().tutorialControlType == ETutorialControlType.TUT_MAP_MY_CASTLE_BUTTON ) {
				button.GetComponent<BaseButton>().OnClickAction -= OnTutorialButtonClick;
				
				Singleton.ScenesManager.ChangeScene( ScenesManager.ESceneType.SCENE_MAIN );
				// Flags the inventory's new-item mark to show before the main scene is entered.
				Singleton.DataManager.TemporaryManager.Writer.SetInventoryNewInventoryItemMarkToShow( true );

				// will be called upon scene load
				SetState( ETutorialState.WAIT_FOR_SCENE_CHANGE_4 );
			}
			break;
			
		case ETutorialState.DIALOG_BOX_19:
			SetState( ETutorialState.DIALOG_BOX_20 );
			break;
			
		case ETutorialState.DIALOG_BOX_20:
			SetState( ETutorialState.DIALOG_BOX_22 );
			break;
			
		case ETutorialState.DIALOG_BOX_22:
			// Leaving the last dialog ends the tutorial, and SetState persists TUTORIAL_END.
			SetState( ETutorialState.TUTORIAL_END );
			break;
		}


	}

	/// <summary>
	/// Every state except TUTORIAL_INIT is posted and saved to the profile before the machine
	/// changes state. Skipping TUTORIAL_INIT keeps a restart from overwriting the progress that its
	/// INIT reads back. force is passed through to ChangeState, and CROSSBOW_ROOM_ATTACKS uses it
	/// to re-enter itself.
	/// </summary>
	private void SetState( ETutorialState state, bool force = false ) {
		if( state != ETutorialState.TUTORIAL_INIT ) {
			Usefull.Request.PostTutorialProgress ((int)state);

			Singleton.DataManager.ProfileManager.JSONData.currentTutorialState = (int)state;
			Singleton.DataManager.ProfileManager.PushImmediatelyProfileData ();
		}

		_stateMachine.ChangeState( (int)state, force );
	}

	private ETutorialState GetState() {
		return (ETutorialState)_stateMachine.GetCurrentState ();
	}

	/// <summary>
	/// Any drag start while hooked during PULL_CATAPULT moves to DESTROY_ARCHER.
	/// </summary>
	private void OnCatapultStartDrag() {
		SetState( ETutorialState.DESTROY_ARCHER );
	}

	private void OnBattleRoomDestroyed( BaseRoomBattle.RoomBatlleEvent evt ) {
		if( evt.roomEventType == BaseRoomBattle.RoomBatlleEvent.RoomEventType.DESTROYED &&
				evt.roomType == DataManager.CastleDataManager.CastleData.RoomType.ARCHER ) {
			// Only a DESTROYED event for an ARCHER room advances. Other room events during
			// DESTROY_ARCHER are ignored.
			SetState( ETutorialState.SELECT_QUICK_SHOT_BUTTON );
		}
	}

	/// <summary>
	/// One-shot handler that removes itself first. It sets WAIT_FOR_SCENE_CHANGE_3 unless the
	/// quick-shot tap already did, so the state is not persisted and entered a second time.
	/// </summary>
	private void OnTutorialBattleEnd () {
		Singleton.BattleManager.OnBattleEndConditionDetected -= OnTutorialBattleEnd;

		if( GetState () != ETutorialState.WAIT_FOR_SCENE_CHANGE_3 ) {
			SetState( ETutorialState.WAIT_FOR_SCENE_CHANGE_3 );
		}
	}

	#region Old tutorial code garbage collector

	/// <summary>
	/// Every hit shakes the camera. The two enemy shots chain SHOTS_FIRED_1 to SHOTS_FIRED_2 to
	/// DIALOG_BOX_8, and crossbow bolts loop until the third one.
	/// </summary>
	private void OnTutorialProjectileHit( TutorialProjectile.TutorialProjectileType evtType ) {
		Singleton.CameraManager.GameCamera.Shake( 0.5f, BaseCamera.ECameraCurve.CURVE_SHAKE, 0.5f );
		
		switch( GetState () ) {
			case ETutorialState.SHOTS_FIRED_1:
				SetState( ETutorialState.SHOTS_FIRED_2 );
				break;
			case ETutorialState.SHOTS_FIRED_2:
				SetState( ETutorialState.DIALOG_BOX_8 );
				break;
			case ETutorialState.CROSSBOW_ROOM_ATTACKS:
				// Each bolt hit zooms in by one unit over 0.1 seconds, for example from an
				// orthographic size of 12 to 11.
				Singleton.CameraManager.GameCamera.ZoomTo( Singleton.CameraManager.GameCamera.GetCurrentOrthoSize() - 1f, BaseCamera.ECameraCurve.CURVE_ACCELERATE, 0.1f );

				if( _crossbowShots == 3 ) {
					SetState( ETutorialState.ENEMY_CATAPULT_DESTROYED );
				} else {
					SetState( ETutorialState.CROSSBOW_ROOM_ATTACKS, true );
				}
				break;
		}
	}

	private void OnGameCameraMoveEnd() {
		// Fired when the pan to the spawned catapult ends, and hooked only during ENEMY_CATAPULT.
		SetState( ETutorialState.CROSSBOW_ROOM_ATTACKS );
	}

	private void OnTutorialProjectileFired( GameObject projectileRef ) {
		Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT> (BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_SHOT);
	}


	
	/// <summary>
	/// Maps a saved state to a checkpoint from which the tutorial can replay the whole section. For
	/// example, a saved PLACE_ROOM_1 resumes at DIALOG_BOX_3, and a saved SELECT_QUICK_SHOT_BUTTON
	/// resumes at DIALOG_BOX_16.
	/// </summary>
	private ETutorialState ResolveKeyTutorialStateToStartFrom( ETutorialState lastPlayersSavedState ) {
		switch( lastPlayersSavedState ) {
			case ETutorialState.FIRST_TIME_PREPARE_FOR_TUTORIAL:
			case ETutorialState.DIALOG_BOX_1:
			case ETutorialState.LOGIN_WINDOW:
				return ETutorialState.DIALOG_BOX_1;
			case ETutorialState.DIALOG_BOX_2:
			case ETutorialState.DIALOG_BOX_3:
			case ETutorialState.DIALOG_BOX_4:
			case ETutorialState.DIALOG_BOX_5:
			case ETutorialState.DIALOG_BOX_6:
			case ETutorialState.OPEN_SHOP_1:
			case ETutorialState.SELECT_SHOP_ROOM_1:
			case ETutorialState.PLACE_ROOM_1:
				return ETutorialState.DIALOG_BOX_3;

			case ETutorialState.SELECT_CROSSBOW_ROOM:
			case ETutorialState.WAIT_FOR_ROOM_FINISH_1:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_1:
			case ETutorialState.DIALOG_BOX_21:
			case ETutorialState.OPEN_SHOP_2:
			case ETutorialState.SELECT_SHOP_ROOM_2:
			case ETutorialState.PLACE_ROOM_2:
				return ETutorialState.DIALOG_BOX_21;

			case ETutorialState.SELECT_FORTIFICATION_ROOF:
			case ETutorialState.WAIT_FOR_ROOM_FINISH_2:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_2:
			case ETutorialState.DIALOG_BOX_7:
			case ETutorialState.SHOTS_FIRED_1:
			case ETutorialState.SHOTS_FIRED_2:
			case ETutorialState.DIALOG_BOX_8:
			case ETutorialState.ENEMY_CATAPULT:
			case ETutorialState.CROSSBOW_ROOM_ATTACKS:
			case ETutorialState.ENEMY_CATAPULT_DESTROYED:
				return ETutorialState.DIALOG_BOX_7;

			case ETutorialState.DIALOG_BOX_9:
			case ETutorialState.DIALOG_BOX_10:
			case ETutorialState.DIALOG_BOX_11:
				return ETutorialState.DIALOG_BOX_9;

			case ETutorialState.DIALOG_BOX_12:
			case ETutorialState.DIALOG_BOX_13:
			case ETutorialState.DIALOG_BOX_14:
			case ETutorialState.SELECT_AMMO_FORGE_1:
			case ETutorialState.SELECT_AMMO_OPTION_1:
			case ETutorialState.SELECT_AMMO_PRODUCTION_1:
			case ETutorialState.WAIT_FOR_AMMO_FINISH_1:
			case ETutorialState.CONFIRM_CANTOR_PAYMENT_3:
				// The ammo section resumes at DIALOG_BOX_15 only when storage holds exactly 20;
				// any other amount replays it from DIALOG_BOX_12.
				if( Singleton.DataManager.CastleManager.Viewer.GetAmmoCapacityInStorage() == 20 ) {
					return ETutorialState.DIALOG_BOX_15;
				} else {
					return ETutorialState.DIALOG_BOX_12;
				}

			case ETutorialState.DIALOG_BOX_15:
			case ETutorialState.DIALOG_BOX_16:
			case ETutorialState.SELECT_MAP_BUTTON_1:
			case ETutorialState.WAIT_FOR_SCENE_CHANGE_1:
			case ETutorialState.SELECT_MAP_ENEMY_1:
			case ETutorialState.SELECT_ATTACK_BUTTON_1:
			case ETutorialState.WAIT_FOR_SCENE_CHANGE_2:
			case ETutorialState.SELECT_AMMO_1:
			case ETutorialState.PULL_CATAPULT:
			case ETutorialState.DESTROY_ARCHER:
			case ETutorialState.SELECT_QUICK_SHOT_BUTTON:
				return ETutorialState.DIALOG_BOX_16;

			case ETutorialState.WAIT_FOR_SCENE_CHANGE_3:
			case ETutorialState.DIALOG_BOX_17:
			case ETutorialState.DIALOG_BOX_18:
			case ETutorialState.SELECT_MY_CASTLE_BUTTON:
			case ETutorialState.WAIT_FOR_SCENE_CHANGE_4:
			case ETutorialState.DIALOG_BOX_19:
			case ETutorialState.DIALOG_BOX_20:
				return ETutorialState.DIALOG_BOX_19;

			case ETutorialState.DIALOG_BOX_22:
				return ETutorialState.DIALOG_BOX_22;
			// Any state without a case is logged as an error, and the tutorial restarts from
			// first-time preparation, which re-grants the gold and mana.
			default: {
				DebugUtils.LogError ("Shouldn't get here! " + lastPlayersSavedState.ToString ());
				return ETutorialState.FIRST_TIME_PREPARE_FOR_TUTORIAL;
			}
		}

	}

	#endregion Old tutorial code garbage collector
}
