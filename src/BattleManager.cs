/*
 * Runs one attack on an enemy castle, from the battle scene loading to the results screen. Once
 * the scene finishes loading, a pre-battle countdown in Update starts the battle. BattleUpdate
 * then ticks the battle timer, posts progress to the server at intervals and watches for end
 * conditions. Room-destroyed events shrink the list of enemy rooms, which drives the damage
 * percentage and the star count, while loot callbacks record gold, mana and per-room production
 * loot. EndBattle turns that shared state into stars, trophies, server posts, replay and analytics
 * calls and the summary popup. Initialize must run first, because it subscribes the handlers and
 * creates the projectile and loot lists.
 */
using System.Collections.Generic;

using UnityEngine;
using static DataManager.CastleDataManager.CastleData;

/// <summary>
/// - Main in-battle class
/// </summary>
public class BattleManager
{
	/// <summary>
	/// Loot taken from one production room, keyed by its room name. OnLootChange adds to the entry
	/// for each looting event, and the whole list goes out with every battle update and with the
	/// end-of-battle post, where tax collector quantities are subtracted from gold and alchemical
	/// workshop quantities from mana.
	/// </summary>
	[System.Serializable]
	public class BattleProductionRoomData
	{
		public string roomId = string.Empty;
		public int resourcesQuantity;
		public RoomType roomType = RoomType.TAX_COLLECTOR;
	}

	/// <summary>
	/// Stars already announced during this battle. OnRoomBattleEvent compares the fresh count
	/// against it so that each newly earned star raises one event, and ResetBattleData sets it back
	/// to zero.
	/// </summary>
	int _previousStarCount;

	//Defining a callbacks for this event, yeah, that's what it is :)
	public delegate void BattleBeginEvent();
	public delegate void BattleEndConditionDetectedEvent();
	public delegate void BattleDamageCountChange(float result);
	public delegate void BattleStarsCountChange(int stars);
	public enum BattleTypeEnum{
		NORMAL,
		TEST,
		REVENGE
	}
	public delegate void ChangeBattleSceneLayout();
	public delegate void ChangeBattleSceneEnemyPlayerData( BasicEnemyUserData data );


	/// <summary>
	/// Each event starts with an empty delegate, so it can be raised without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public event			BattleBeginEvent					OnBattleBegin						= delegate() {};
	public event			BattleEndConditionDetectedEvent		OnBattleEndConditionDetected		= delegate() {};
	public event			BattleDamageCountChange				OnBattleDamageCountChange			= delegate(float a) {};
	public event			BattleStarsCountChange				OnBattleStarsCountChange			= delegate(int a) {};
	public event			ChangeBattleSceneLayout				ChangeBattleLayout					= delegate() {};
	public event			ChangeBattleSceneEnemyPlayerData	ChangeBattleData					= delegate( BasicEnemyUserData a ) {};

	/// <summary>
	/// Both of these count down, not up. ResetBattleData loads them from fBattleTime and
	/// fToBattleTime, and Update and BattleUpdate subtract real delta time until they drop below
	/// zero.
	/// </summary>
	public float fElapsedBattleTime;
	public float fElapsedTimeToBattle;
	
	//Some variables we can edit
	public float fBattleTime = 120f;
	/// <summary>
	/// These are defaults until OnBalconomyChange overwrites fBattleTime and fToBattleTime with
	/// config values; a change only reaches the countdowns at the next ResetBattleData.
	/// </summary>
	public float fToBattleTime = 30f;
	/// <summary>
	/// Set to false when a THRONE room is sniped. A destroyed throne counts as one star in both the
	/// live star count and EndBattle.
	/// </summary>
	public bool  bThroneRoomAlive = true;
	public bool  bMediumDamage = false;
	public bool  bFullDamage = false;
	public Vector2  MAX_WORLD_BOUNDS = new Vector2(150, 150);
	public Vector2  MIN_WORLD_BOUNDS = new Vector2(0, 0);

	/// <summary>
	/// SendReplay returns without sending while this is null.
	/// </summary>
	public byte[] bReplay;

	public string ScoutedUserId = string.Empty;
	/// <summary>
	/// Set by SetEnemyProfileData. OnCollectReplayDataToSave and EndBattle read its fields
	/// directly, so it must be set before the battle ends.
	/// </summary>
	BasicEnemyUserData enemyPlayerData;
	
	//Private variables
	private bool _bIsEnabled;
	private bool _bIsSceneLoaded;
	/// <summary>
	/// Set when the game state machine enters CHECK_BATTLE_RESULT. It switches BattleUpdate from
	/// watching end conditions to waiting for the last projectile and a short delay before calling
	/// EndBattle.
	/// </summary>
	private bool _bCheckBattleResult;
	private bool _bBattleInProgress;
	/// <summary>
	/// Makes EndBattle run once per battle. The BEGIN phase of a battle scene load clears it again.
	/// </summary>
	private bool _bBattleEnded;
	/// <summary>
	/// When false, BattleUpdate skips both the battle countdown and the periodic server update.
	/// </summary>
	private bool _bTimerEnabled = true;
	
	/// <summary>
	/// Seconds waited with no projectile in flight after the result check began. When this passes
	/// _fDelayToCheck (3 s), EndBattle runs.
	/// </summary>
	private float _fElapsedTimeToCheck;
	private float _fDelayToCheck = 3.0f;
	/// <summary>
	/// Percentage of the starting non-fortification rooms destroyed so far, from 0 to 100.
	/// </summary>
	private float _fBattleResult;

	private const float PERCENT_RESOURCES_BEFORE_SEND = 5.0f;
	//max number of stars from the server
	private const int MAX_STARS_COUNT = 3;

	//battle update sending to the server
	private float _fBattleUpdateTimer;
	/// <summary>
	/// BattleUpdate posts progress whenever _fBattleUpdateTimer falls below zero and then rearms it
	/// with this many seconds. The timer starts at zero, so the first tick of the first battle
	/// posts at once.
	/// </summary>
	private const float TIME_TO_SEND_BATTLE_UPDATE = 10.0f;

	//list of enemy cstle rooms for star evaluation
	private List<BaseRoom> _enemyCastleRooms = new List<BaseRoom>();
	/// <summary>
	/// Latest cumulative looted totals reported by OnLootChange. SendBattleUpdate subtracts
	/// production-room loot from them to get the outstanding amounts.
	/// </summary>
	private int _iGoldToSend;
	private int _iManaToSend;

	/// <summary>
	/// Denominator of the damage percentage, captured by PrepareCastleRoomList when the battle
	/// begins.
	/// </summary>
	private int _iRoomCountAtBegin;
	private int _iStarsCount;
	/// <summary>
	/// Base trophy reward from SetEnemyProfileData. A battle with stars earns this value plus the
	/// star count, and GetMaxTrophiesToEarn adds the three-star maximum.
	/// </summary>
	private int _iTrophiesToEarn;

	List<DataManager.CastleDataManager.CastleData.AmmoStoredData> ProjectilesUsed;	

	//prepare all data to send to the battle updated
	private List<BattleProductionRoomData> _productionRoomsLooted;

	private BattleTypeEnum _currentBattleType = BattleTypeEnum.NORMAL;

	/// <summary>
	/// Changes are ignored and logged while a battle is in progress, so the type must be set before
	/// BeginBattle.
	/// </summary>
	public BattleTypeEnum BattleType { 
			get { return _currentBattleType; }
			set {
				if(!_bBattleInProgress) {
					_currentBattleType = value;
				}else {
					DebugUtils.LogError("You can't change battle type while it's in progress!");
				}
			}
	}

	/// <summary>
	/// Last projectile reported by the catapult. The result check waits while this is not null.
	/// Unity's == null is also true once the GameObject is destroyed, so the wait ends when the
	/// projectile is gone.
	/// </summary>
	private GameObject _lastShootedProjectile = null;
	

	/// <summary>
	/// Fight history id from SetEnemyProfileData. SendReplay needs it to address the replay upload.
	/// </summary>
	string _sFightHistoryId;

	#region BattleManager flow

    /// <summary>
    /// Hooking it up for global events...
    /// </summary>
	public void Initialize()
	{
        // Each call adds another subscription, so calling Initialize twice would run every handler
        // twice.
        Singleton.ScenesManager.OnSceneLoad += new ScenesManager.LevelStateCallback(this.OnSceneLoad);
        Singleton.ScenesManager.OnSceneClose += new ScenesManager.LevelStateCallback(this.OnSceneClose);

        Singleton.GameManager.OnGameStateChange += new GameManager.GameStateCallback(this.OnGameManagerChangeState);

        Singleton.DataManager.ReplayData.OnCollectReplayDataToSave += new DataManager.ReplayDataManager.OnReplayDataToSaveHandler(this.OnCollectReplayDataToSave);
        Singleton.DataManager.BalconomyManager.OnBalconomyDataChange += new DataManager.BalconomyDataManager.OnBalconomyDataChangeHandler(this.OnBalconomyChange);
		// Both lists are created here, so BattleManager_SaveProjectile and OnLootChange rely on
		// Initialize having run.
		ProjectilesUsed = new List<AmmoStoredData>(); 
		_productionRoomsLooted = new List<BattleProductionRoomData>();
	}

	/// <summary>
	/// Ignores its argument and reads the timings from the manager's current data.
	/// </summary>
	public void OnBalconomyChange(DataManager.BalconomyDataManager.BalconomyData balconomy) {
			fBattleTime = Singleton.DataManager.BalconomyManager.Data.config.battleData.TimeBattle;
			fToBattleTime = Singleton.DataManager.BalconomyManager.Data.config.battleData.TimeBeforeBattle;
	}
	
	void BattleManager_SaveProjectile( ProjectileManager.BaseProjectileData ProjectileData )
	{
		// Each shot is posted live only in a non-TEST battle that is in progress. The local tally
		// below happens in every case.
		if(_currentBattleType != BattleTypeEnum.TEST && isBattleInProgress()) {			
			Usefull.Request.PostFightShootProjectile(ProjectileData.ID, ProjectileData.Level);	
		}
		// ProjectilesUsed holds one entry per projectile id and level pair. A match adds one to
		// the entry; otherwise a new entry starts at 1. For example, two shots of the same id at
		// level 2 leave a single entry with amount 2.
		foreach(AmmoStoredData  item in ProjectilesUsed) {
			if(ProjectileData.ID == item.projectileId && ProjectileData.Level == item.projectileLevel ) {
				item.projectileAmount++;
				return;
			}
		}		

		DataManager.CastleDataManager.CastleData.AmmoStoredData ammoInfo = new AmmoStoredData();

		ammoInfo.projectileId       = ProjectileData.ID;
		ammoInfo.projectileLevel    = ProjectileData.Level;
		ammoInfo.projectileAmount   = 1;
		ammoInfo.ownerId            = ProjectileData.OwnerID;
		ProjectilesUsed.Add(ammoInfo);
	}
	#endregion
	
	//prepare projectiles for new battle
	private void OnSceneLoad( ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase )
	{
		// The BEGIN phase resets per-battle data and clears the ended flag, so EndBattle can run
		// again for the new battle.
		if(sceneType == ScenesManager.ESceneType.SCENE_BATTLE && phase == ScenesManager.LevelStatePhase.BEGIN) {
			ResetBattleData();
			_bBattleEnded = false;
		}

		// The END phase means the scene is ready. It passes the enemy data to the layout listeners
		// and marks the scene loaded, which starts the pre-battle countdown in Update. It also
		// subscribes to room and catapult events.
		if ( sceneType == ScenesManager.ESceneType.SCENE_BATTLE && phase == ScenesManager.LevelStatePhase.END )
		{
			this.ChangeBattleData( this.enemyPlayerData );
			this._bIsSceneLoaded = true;
			Singleton.SiEventManager.RegisterEventHandler<BaseRoomBattle.RoomBatlleEvent>(OnRoomBattleEvent);

			// Catapult hooks are attached only when a catapult exists; OnSceneClose detaches them
			// under the same check.
			if (Singleton.CatapultManager.Catapult != null)
			{
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().SaveProjectile += this.BattleManager_SaveProjectile;
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired += OnProjectileFired;
			}
			// Loot is tracked only for non-TEST battles. DisableBattleManager removes this
			// subscription.
			if(_currentBattleType != BattleTypeEnum.TEST) {
				ClearReplayDataAfterSend();
				Singleton.ResourceManager.OnLootChange += OnLootChange;
			}
		}
	}

	void OnProjectileFired ( GameObject projectileRef ) {
		_lastShootedProjectile = projectileRef;
	}

	/// <summary>
	/// At the BEGIN phase of closing the battle scene, this undoes the room and catapult
	/// subscriptions made in OnSceneLoad. The loot handler is removed in DisableBattleManager
	/// instead.
	/// </summary>
	private void OnSceneClose( ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase )
	{
		if ( sceneType == ScenesManager.ESceneType.SCENE_BATTLE && phase == ScenesManager.LevelStatePhase.BEGIN )
		{
			Singleton.SiEventManager.UnregisterEventHandler<BaseRoomBattle.RoomBatlleEvent>(OnRoomBattleEvent);

			if (Singleton.CatapultManager.Catapult != null)
			{
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().SaveProjectile -= this.BattleManager_SaveProjectile;
				Singleton.CatapultManager.Catapult.GetComponent<BaseCatapultControl>().OnProjectileFired -= OnProjectileFired;
			}
		}
	}	

	/// <summary>
	/// Must be called before the battle ends, because the replay data and EndBattle read the enemy
	/// data and the trophy base.
	/// </summary>
	public void SetEnemyProfileData( BasicEnemyUserData enemyData, int trophiesToEarn, string  fightHistoryId )
	{
		this.enemyPlayerData = enemyData;
		this._iTrophiesToEarn = trophiesToEarn;
		this._sFightHistoryId = fightHistoryId;
	}

	/// <summary>
	/// collecting date for replay file
	/// </summary>
	private void OnCollectReplayDataToSave( DataManager.ReplayDataManager.ReplayData replayData )
	{
		replayData.EnemyDisplayName	= this.enemyPlayerData.username;
		replayData.EnemyID			= this.enemyPlayerData._id;

		replayData.enemyTrphies				= this.enemyPlayerData.trophies;
		replayData.userTrphies				= Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies();
		replayData.ScoreCount				= (int)this._fBattleResult;
		replayData.StarsGained				= _iStarsCount;

		// A battle with no stars records 0 trophies; otherwise it records the base plus stars. For
		// example, a base of 20 with 2 stars records 22.
		int iTrophiesToEarn = (_iStarsCount > 0) ? this._iTrophiesToEarn + _iStarsCount : 0;
		replayData.TrophiesGained			= iTrophiesToEarn;
	}

 	/// <summary>
	/// moeżemy zlutować resources... tak tak tak.......
 	/// </summary>
	private void OnLootChange( int playerGold, int playerMana, int goldToSteal, int manaToSteal, int goldLooted, int manaLooted, BaseRoomBattle roomRef, int resourcesLootedFromRoom )	
	{
		// Loot only counts during a non-TEST battle that is in progress.
		if(_currentBattleType != BattleTypeEnum.TEST && isBattleInProgress()) {
			if(roomRef != null) {
				// Only tax collectors and alchemical workshops are tracked per room, and amounts
				// add up per room name. For example, two events of 30 and 20 from the same tax
				// collector leave one entry of 50.
				if(roomRef.RoomType == RoomType.ALCHEMICAL_WORKSHOP || roomRef.RoomType == RoomType.TAX_COLLECTOR) {
					BattleProductionRoomData roomData = _productionRoomsLooted.Find(x => x.roomId == roomRef.GetRoomName());
					if(roomData != null) {
						roomData.resourcesQuantity += resourcesLootedFromRoom;
					}else {
						roomData = new BattleProductionRoomData();
						roomData.roomId = roomRef.GetRoomName();
						roomData.resourcesQuantity = resourcesLootedFromRoom;
						roomData.roomType = roomRef.RoomType;
						_productionRoomsLooted.Add(roomData);
					}
				}
			}
			// The looted values are running totals, so they replace the stored values instead of
			// being added to them.
			_iGoldToSend = goldLooted;
			_iManaToSend = manaLooted;
		}
	}

	#region Methods and actions to control current state

	/// <summary>
	/// Disable battle manager script and reset all vars
	/// </summary>
	public void DisableBattleManager()
	{
		// Runs on GAME_END. Clearing _bIsSceneLoaded and _bIsEnabled puts Update back to idle, so
		// neither countdown runs until the next scene load.
		Singleton.ResourceManager.OnLootChange -= this.OnLootChange;

		this._bIsSceneLoaded		= false;
		this._bIsEnabled			= false;
		this._bCheckBattleResult	= false;
		this._bBattleInProgress		= false;

		EnableTimer(false);
	}

	/// <summary>
	/// Start battle logic and enable Time counter.. HERE GOES SOUND OF DOOM!
	/// </summary>
	public void BeginBattle()
	{
		// Does nothing until the castle is fully initialized. Update keeps calling this every
		// frame while the pre-battle countdown is negative, so the start is retried until it
		// succeeds.
		if (Singleton.CastleManager.IsFullyInitialized())
		{
			// Data is reset before the room list is built. This also reloads the countdowns and
			// the throne flag.
			this.ResetBattleData();
			this.PrepareCastleRoomList();
			this.ChangeBattleLayout();

			this._bIsEnabled		= true;
			this._bBattleInProgress = true;

			EnableTimer(true);

			this.OnBattleBegin();

			//Starting to record Battle...
			if(_currentBattleType != BattleTypeEnum.TEST) {
				// Recording length is the battle time truncated to whole seconds; for example,
				// 120.0 gives 120.
				Singleton.ReplayManager.StartRecording((int)fBattleTime);
			}
		}
	}

	/// <summary>
	/// Let's start to check for the battle results or let's do something from the result of the state before
	/// </summary>
	private void OnGameManagerChangeState( GameManager.EGameState state, StateMachine.StateMachinePhase phase )
	{
		// Reacts only once per state, at its INIT phase.
		if(phase !=	StateMachine.StateMachinePhase.INIT)
			return;

		switch(state)
		{
			case GameManager.EGameState.CHECK_BATTLE_RESULT:
				this._bCheckBattleResult = true;
				break;

			case GameManager.EGameState.GAME_END:
				this.DisableBattleManager();
				break;
		}
	}
		/// <summary>
	/// zerowanie wszystkich zmiennych
	/// </summary>
	private void ResetBattleData() {
		// Does not touch _iStarsCount, _bBattleEnded or the update timer.
		_iGoldToSend = 0;
		_iManaToSend = 0;
		_fBattleResult = 0f;
		_previousStarCount = 0;
		
		//Reset and start timers...
		this._fElapsedTimeToCheck = 0f;
		// The countdowns are reloaded from the currently configured times.
		this.fElapsedBattleTime = this.fBattleTime;
		this.fElapsedTimeToBattle = this.fToBattleTime;
	
		//Remember the good ol' west to reset throneroom..
		this.bThroneRoomAlive = true;	
		// The list is replaced rather than cleared, so a list object handed out earlier is not
		// emptied by this reset.
		_productionRoomsLooted = new List<BattleProductionRoomData>();
	}
	#endregion

	#region Update Methods

	/// <summary>
	/// Before the battle, the pre-battle countdown runs only once the scene is loaded. For example,
	/// with fToBattleTime of 30 the battle begins about 30 real seconds after the scene load ends.
	/// </summary>
	public void Update()
	{
		if (!this._bIsEnabled)
		{
			if (this._bIsSceneLoaded)
			{
				this.fElapsedTimeToBattle -= Singleton.TimeMachine.deltaTimeReal;
				
				if(this.fElapsedTimeToBattle < 0)
					this.BeginBattle();
			}
			return;
		}
		
		if (this._bBattleInProgress)
		{
			this.BattleUpdate();
		}
	}


	/// <summary>
	/// Let's check for da battle results!
	/// </summary>
	public void BattleUpdate()
	{

		// Both timers run on real delta time. The battle ends when the countdown drops below zero.
		if (_bTimerEnabled)
		{
			this.fElapsedBattleTime -= Singleton.TimeMachine.deltaTimeReal;
			
			_fBattleUpdateTimer -= Singleton.TimeMachine.deltaTimeReal;
			// The update timer is rearmed after each send, giving one post every
			// TIME_TO_SEND_BATTLE_UPDATE seconds.
			if(_fBattleUpdateTimer < 0) {
				SendBattleUpdate();
				_fBattleUpdateTimer = TIME_TO_SEND_BATTLE_UPDATE;
			}

			if (this.fElapsedBattleTime < 0)
			{
				Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_28"), Color.white);
				this.EndBattle();
			}
		}
		
		if ( this._bCheckBattleResult )
		{
			// In result-check mode, EndBattle waits for the last projectile to be gone and then
			// for _fDelayToCheck more seconds. This counter uses Unity's scaled Time.deltaTime.
			if(_lastShootedProjectile == null) {
				this._fElapsedTimeToCheck += Time.deltaTime;
				if (this._fElapsedTimeToCheck > this._fDelayToCheck)
				{
					this.EndBattle();
					this._fElapsedTimeToCheck = 0f;
				}
			}
		}else{
			// Otherwise three end conditions are checked each frame: everything destroyed, no
			// catapult HP left, or no stored ammo. Nothing here latches, so the event is raised on
			// every frame a condition holds until the result check begins.
			if(_fBattleResult == 100) {
				Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_27"), Color.white);
				this.OnBattleEndConditionDetected();
			}

			if(Singleton.CatapultManager.GetHpLeft() <= 0) {
				Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_30"), Color.white);
				this.OnBattleEndConditionDetected();
			}

			if(Singleton.DataManager.CastleManager.Viewer.GetAmmoStoredList().Count == 0) {
				Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_29"), Color.white);
				this.OnBattleEndConditionDetected();
			}
		}
	}

	
	/// <summary>
	/// zbieranie infomacji o wygranej w bitwie...
	/// </summary>
	private void OnRoomBattleEvent( BaseRoomBattle.RoomBatlleEvent battleRoomEvent )
	{
		// Only SNIPED events count towards damage and stars.
		if(battleRoomEvent.roomEventType == BaseRoomBattle.RoomBatlleEvent.RoomEventType.SNIPED ) {	
			//Throne room??
			if(battleRoomEvent.roomType == RoomType.THRONE) {
				bThroneRoomAlive = false;
			}

			// Removing a room that is not in the list, such as a fortification, leaves the list
			// unchanged, but the percentage below is still recomputed and raised.
			_enemyCastleRooms.Remove(battleRoomEvent.room);		
			// The percentage is float arithmetic over the starting count. For example, with 20
			// rooms at the start and 15 left, 100 - 100*15/20 gives 25.
			_fBattleResult = 100f - (100f * _enemyCastleRooms.Count / this._iRoomCountAtBegin);

			this.OnBattleDamageCountChange(_fBattleResult);

			if(Singleton.ReplayManager.IsRecording) {
				Singleton.ReplayManager.RegisterAndInitEvent(new ReplayManager.ScoreChangeEvent((int)_fBattleResult));
			}

			// One star each for at least 50 percent, for the throne destroyed, and for 100
			// percent, so at most three stars.
			int newStarCount = 0;
			if ( this._fBattleResult >= 50) {
				newStarCount++;
			}

			if (!this.bThroneRoomAlive) {
				newStarCount++;
			}

			if (this._fBattleResult == 100) {
				newStarCount++;
			}
			
			if(this._previousStarCount != newStarCount) {
				//Call it on every change,becasue you can earn more than 1 star at once..
				for(int i = 0; i < newStarCount - this._previousStarCount; i++) {
					// Raises one event per newly gained star with its ordinal. For example, going
					// from 0 to 2 stars raises events with 1 and then 2.
					this.OnBattleStarsCountChange(this._previousStarCount + i + 1);	
					
								//replay manager update star count request
					if(Singleton.ReplayManager.IsRecording) {
						ReplayManager.BaseReplayEvent evt = new ReplayManager.BaseReplayEvent();					
						evt.EventType = ReplayManager.EventTypeEnum.STAR_GRANTED;		
						Singleton.ReplayManager.RegisterAndInitEvent(evt);	
					}
				}

				//setting new star count to database..
				if(_currentBattleType != BattleTypeEnum.TEST && isBattleInProgress()) {
					// Posts the total star count, not the increase.
					Usefull.Request.PostFightStars(newStarCount, null);
				}
				this._previousStarCount = newStarCount;				
			}			
		}
	}

	#endregion
	
	#region Battle results logic

	public void EndBattle()
	{
		if(_bBattleEnded)
			return;
		
		_bBattleEnded = true;
		_bIsSceneLoaded = false;
		// Stars are recomputed from the percentage alone here: 1 at 50 percent or more, 2 at 100
		// percent. The throne star is added only after the trophy amount has been fixed.
		this._iStarsCount = 0;
		
		if (_fBattleResult >= 50)
		{
			this._iStarsCount++;
		}
		
		// At 100 percent all resources are stolen before the loot totals are read.
		if (_fBattleResult == 100)
		{
			this._iStarsCount++;
			
			//Steal all resources...
			Singleton.ResourceManager.StealAllResources();
		}

		// These are read before any reset. The summary popup gets these values, while the server
		// post and analytics use the values read after the reset below.
		int goldLooted = Singleton.ResourceManager.GoldLooted;
		int manaLooted = Singleton.ResourceManager.ManaLooted;
		
		int tropiesToEarn = 0;
		
		// For example, a base of 20 with 1 star gives 21 trophies. With no stars, trophies stay 0,
		// looted resources are reset and the production-room list is emptied.
		if (this._iStarsCount > 0)
		{
			tropiesToEarn = this._iTrophiesToEarn + this._iStarsCount;
		}
		else
		{
			Singleton.ResourceManager.ResetLootedResources();
			this._productionRoomsLooted.Clear();
		}

		// After a zero-star reset these values reflect the reset totals.
		int goldAmountLooted = Singleton.ResourceManager.GoldLooted;
		int manaAmountLooted = Singleton.ResourceManager.ManaLooted;

		// summary tutorial
		if(!this.bThroneRoomAlive)
			this._iStarsCount++;
		// The throne star and the tutorial's minimum of one star change the star count sent and
		// shown, but not the trophies computed above.
		if(_iStarsCount == 0 && Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress())
			this._iStarsCount++;

		if(_iStarsCount > 0) {
			SoundManager.PlaySFX( "fxGameBattleWin", false, false, 0.5f );
		}else {
			SoundManager.PlaySFX( "fxGameBattleLose", false, false, 0.5f );
		}

		// Only non-TEST battles collect loot, change trophies and push the profile.
		if(_currentBattleType != BattleTypeEnum.TEST) {
			Singleton.ResourceManager.CollectStolenResources();
			Singleton.DataManager.ProfileManager.Writer.ChangeYourTrophies(tropiesToEarn);
			Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();

			//Sending to server...
			if(!string.IsNullOrEmpty(enemyPlayerData._id)) {
				Debug.LogWarning("LOG: " + enemyPlayerData._id);

				// lootResList holds the looted gold and mana totals. outstandingResList holds each
				// total minus the production-room loot of the matching type. For example, 500 gold
				// looted with 120 from tax collectors gives 380 outstanding gold.
				List<StorageResorcesData> lootResList = new List<StorageResorcesData>();
				List<StorageResorcesData> outstandingResList = new List<StorageResorcesData>();

				StorageResorcesData tempResData = new StorageResorcesData();
				tempResData.ResourceType = "GOLD";
				tempResData.Quantity = goldAmountLooted;
				lootResList.Add(tempResData);

				//setting final gold amount
				int finalGold = goldAmountLooted;
				foreach(BattleProductionRoomData prodRoomData in _productionRoomsLooted) {
					if(prodRoomData.roomType == RoomType.TAX_COLLECTOR) {
						finalGold -= prodRoomData.resourcesQuantity; 
					}
				}

				tempResData = new StorageResorcesData();
				tempResData.ResourceType = "GOLD";
				tempResData.Quantity = finalGold;
				outstandingResList.Add(tempResData);

				tempResData = new StorageResorcesData();
				tempResData.ResourceType = "MANA";
				tempResData.Quantity = manaAmountLooted;
				lootResList.Add(tempResData);

				//setting final mana amount
				int finalMana = manaAmountLooted;
				foreach(BattleProductionRoomData prodRoomData in _productionRoomsLooted) {
					if(prodRoomData.roomType == RoomType.ALCHEMICAL_WORKSHOP) {
						finalMana -= prodRoomData.resourcesQuantity; 
					}
				}
				tempResData = new StorageResorcesData();
				tempResData.ResourceType = "MANA";
				tempResData.Quantity = finalMana;
				outstandingResList.Add(tempResData);

				// After the end post, fight history is refreshed for the notification lists, and
				// any star marks the enemy as defeated.
				Usefull.Request.PostEndBattle( lootResList, outstandingResList, this._iStarsCount, (int)this._fBattleResult, _productionRoomsLooted );
				Usefull.Request.GetFightHistory((ServerRequestComplete)FightNotificationLogic.OnGetFightHistoryComplete);
				if(this._iStarsCount > 0) {
					Singleton.DataManager.ProfileManager.Writer.DefeatEnemy( enemyPlayerData._id );
				}
			}
		}

		//Keep in my the Story manager notification after the push win call (Battle ended fail) everything should work
		Singleton.StoryManager.BattleEnded( this.enemyPlayerData, this._iStarsCount );

		#region new summary popup 
		// The popup receives the gold and mana read before the zero-star reset, along with the
		// final star count.
		SummaryPopup.SummaryPopupParams summaryParams = new SummaryPopup.SummaryPopupParams(
				this._iStarsCount,
				(int)this._fBattleResult,
				goldLooted,
				manaLooted,
				tropiesToEarn,
				0.5f);

		Usefull.ShortCalls.ShowPopupWithDelay(PopupManager.EPopupType.SUMMARY_POPUP, summaryParams, 1f, true);
		Singleton.GameManager.DisableGameManager();
		Singleton.ProjectileManager.ResetAllProjectileCooldown();
		#endregion

		// The reset runs after the popup parameters are built. Clearing _bIsEnabled stops Update
		// from running battle logic.
		ResetBattleData();

		_bIsEnabled = false;

		//Stop recording battle stuff...
		if(Singleton.ReplayManager.IsRecording) {
			Singleton.ReplayManager.StopRecording();
		}

		// Analytics count a battle as won whenever any star was granted, including a throne or
		// tutorial star.
		Singleton.BIManager.LogEvent<BIManager.RESOURCE_COLLECT_BAEVENT>(BIManager.RESOURCE_COLLECT_BAEVENT.ATTACK_LOOT, "GOLD_AMOUNT", goldAmountLooted.ToString(), "MANA_AMOUNT", manaAmountLooted.ToString() );
		//BI tasks
		if( this._iStarsCount > 0 ) { // with stars always win
			Singleton.BIManager.LogEvent<BIManager.USER_ATTACK_RESULT_BAEVENT>(BIManager.USER_ATTACK_RESULT_BAEVENT.ATTACK_WON);
			Singleton.DataManager.TemporaryManager.Writer.SetLastDefeatedUserId(this.enemyPlayerData.userId);
			Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData();
		}
		else {
			Singleton.BIManager.LogEvent<BIManager.USER_ATTACK_RESULT_BAEVENT>(BIManager.USER_ATTACK_RESULT_BAEVENT.ATTACK_LOST);
		}
		if(Singleton.DataManager.ProfileManager.Viewer.IsTutorialInProgress()) {
			Singleton.BIManager.LogEvent<BIManager.GAME_LAUNCH_FLOW_BAEVENT>(BIManager.GAME_LAUNCH_FLOW_BAEVENT.TUTORIAL_FINISH_BATTLE, "STARS", this._iStarsCount.ToString() );
		}
	}

	/// <summary>
	/// Stores the fight history id from a server reply; SendReplay needs that id.
	/// </summary>
	private void OnPostStartBattleComplete( ServerRequest request )
	{
		FightHistoryResponse response = request.GetData<FightHistoryResponse>();
		_sFightHistoryId = response.fightHistory;
	}


	/// <summary>
	/// Sends only when both the fight history id and the replay bytes exist. Once the upload
	/// completes, fight history is fetched again.
	/// </summary>
	public void SendReplay()
	{
		if(_sFightHistoryId == null) {
			return;
		}

		if (this.bReplay == null)
		{
			return; // no replay?
		}

		ReplayWebData replayWebData = new ReplayWebData(_sFightHistoryId, this.bReplay);
		ClearReplayDataAfterSend();

		Usefull.Request.PostReplay(replayWebData, new ServerRequestComplete(OnPostReplayComplete));
	}

	/// <summary>
	/// odświeżamy natychmiast dainę.. wysyłamy wiadomość (jest).. :)
	/// </summary>
	private void OnPostReplayComplete(ServerRequest request) {
		Usefull.Request.GetFightHistory((ServerRequestComplete)FightNotificationLogic.OnGetFightHistoryComplete);
	}

	
	private void ClearReplayDataAfterSend()
	{
	}

	/// <summary>
	/// Posts the damage percentage, then for gold and for mana the total looted and the outstanding
	/// part, which is the total minus the production-room loot of that resource. The full
	/// production list goes with both posts.
	/// </summary>
	private void SendBattleUpdate() {
		if(_currentBattleType != BattleTypeEnum.TEST && isBattleInProgress()) {
			Usefull.Request.PostFightDealedDamage((int)_fBattleResult);
			int oustadingGold = _iGoldToSend;
			foreach(BattleProductionRoomData prodRoomData in _productionRoomsLooted) {
				if(prodRoomData.roomType == RoomType.TAX_COLLECTOR) {
					oustadingGold -= prodRoomData.resourcesQuantity; 
				}
			}

			Usefull.Request.PostFightStealResources("GOLD", _iGoldToSend, oustadingGold, _productionRoomsLooted);
			int oustadingMana = _iManaToSend;
			foreach(BattleProductionRoomData prodRoomData in _productionRoomsLooted) {
				if(prodRoomData.roomType == RoomType.ALCHEMICAL_WORKSHOP) {
					oustadingMana -= prodRoomData.resourcesQuantity; 
				}
			}
			Usefull.Request.PostFightStealResources("MANA", _iManaToSend, oustadingMana, _productionRoomsLooted);
		}
	}
	
	#endregion	
	
	#region Convenie methods

	/// <summary>
	/// Let's put the list of rooms in the enemy after we have prepared our castle
	/// </summary>
	private void PrepareCastleRoomList()
	{
		// The rooms that count towards damage are those whose names the enemy castle data does not
		// mark as fortifications. Their count at this point becomes the percentage denominator.
		this._enemyCastleRooms = new List<BaseRoom>();
		
		for (int i = 0; i < Singleton.CastleManager.myCastle.Rooms.Count; i++)
		{
			BaseRoomBattle battleRoom = Singleton.CastleManager.myCastle.Rooms[i].GetComponent<BaseRoomBattle>();

			if ( !Singleton.DataManager.CastleManager.EnemyCastleViewer.IsThisRoomFortification( battleRoom.GetRoomName() ) )
			{
				this._enemyCastleRooms.Add(battleRoom);
			}
		}
		
		_iRoomCountAtBegin = _enemyCastleRooms.Count;
		
	}
	#endregion
	
	#region Methods to display gui...
	
	/// <summary>
	/// Without enemy data, these getters log a warning and return a placeholder value.
	/// </summary>
	public string GetEnemyPlayerName()
	{
		if ( this.enemyPlayerData != null )
			return enemyPlayerData.username;

		Debug.LogWarning("No enemyPlayerData in BattleManager");
		return "Not Found Name";
	}
	
	public string GetEnemyPlayerClanName()
	{
		if ( this.enemyPlayerData != null )
			return enemyPlayerData.clan_name;
		
		Debug.LogWarning("No enemyPlayerData in BattleManager");
		return "Not Found Clan Name";
	}
	
	public int GetEnemyPlayerTrophies()
	{
		if ( this.enemyPlayerData != null )
			return enemyPlayerData.trophies;
		
		Debug.LogWarning("No enemyPlayerData in BattleManager");
		return 0;
	}
	
	/// <summary>
	/// Base trophies plus the maximum of three stars; for example, a base of 20 gives 23.
	/// </summary>
	public int GetMaxTrophiesToEarn()
	{
		return this._iTrophiesToEarn + MAX_STARS_COUNT;
	}

	//readonly
	public bool isBattleInProgress()
	{
		return _bBattleInProgress;
	}

	public void EnableTimer(bool enabled) {
		_bTimerEnabled = enabled;
	}

	#endregion

	/// <summary>
	/// Carries a target object with its current and maximum HP.
	/// </summary>
	public struct HealthBarEvent
	{
		public GameObject HealthBarTarget;
		public float currHp;
		public float maxHp;

		public HealthBarEvent( GameObject target, float curr, float max )
		{
			this.HealthBarTarget = target;
			this.currHp = curr;
			this.maxHp = max;
		}
	}
}
