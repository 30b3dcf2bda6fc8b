/*
 * Records a battle as quantized per-object motion tracks, a catapult track and a list of typed
 * events, saves them through the data manager, and later rebuilds them to play the battle back.
 * FixedUpdate drives both modes: it counts physics steps and, every ModuloCounter steps, raises
 * CatchFrame and advances the shared frame counter that recorders and events stamp onto their
 * data. Recording runs StartRecording, then registered recorders fill per-id frame lists from
 * CreateOrGetReplayFramesStorageInDict, then StopRecording saves and clears everything. Playback
 * runs one of the Initialize methods, then OnSceneLoad spawns event players and starts replaying
 * once the replay scene has loaded, and StopReplaying returns to the main scene. Loot, stars and
 * score are tallied during playback and pushed to listeners through the three events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReplayManager
{
	/// <summary>
	/// Listeners get the running totals first, then the loot targets, then this call's amounts and
	/// the room they came from; see AddStolenResources.
	/// </summary>
	public delegate void ChangeLootData(int playerGold, int playerMana, int goldToLoot, int manaToLoot, int stolenGold, int stolenMana, Vector3 roomPos);
	/// <summary>
	/// Each event starts with a no-op handler, so raising it needs no null check even when nothing
	/// has subscribed.
	/// </summary>
	public event ChangeLootData OnLootChange = (a, b, c, d, e, f, g) => { };

	public delegate void BattleStarsCountChange(int stars);
	public event BattleStarsCountChange OnBattleStarsCountChange = (a) => { };

	public delegate void BattleDamageCountChange(int result);
	public event BattleDamageCountChange OnBattleDamageCountChange = (a) => { };

	/// <summary>
	/// Length of the session in captured frames; 30 * 60 is 1800 frames, which at the default FPS
	/// of 5 is 360 seconds. StartRecording and the two Initialize methods overwrite it.
	/// </summary>
	public int FramesCount = 30 * 60;
	/// <summary>
	/// Captured frames per second of battle time; used to turn seconds into frames and back, and to
	/// derive ModuloCounter.
	/// </summary>
	public int FPS = 5;

	/// <summary>
	/// Physics steps between two captured frames. Initialize recomputes it; 10 matches a 0.02 s
	/// fixed step at time scale 1 with FPS 5.
	/// </summary>
	public int ModuloCounter = 10;

	/// <summary>
	/// Counts physics steps while recording or playing; a frame is captured when it is a multiple
	/// of ModuloCounter. It is reset to 1, not 0, so with ModuloCounter 10 the first capture comes
	/// after nine steps.
	/// </summary>
	private int _iFramesToSkip = 1;
	/// <summary>
	/// True only during the physics step on which a frame is captured and false on every other
	/// step, so code polling it records at most once per captured frame.
	/// </summary>
	public bool CatchFrame;

	private bool _bIsRecording;
	private bool _bIsPlaying;

	/// <summary>
	/// Last id handed out by GetUniqueNumber; set back to 0 whenever the replay state is reset.
	/// </summary>
	private int _iObjectsTraced;
	/// <summary>
	/// Index of the current captured frame, stamped onto frames and events. When recording, its
	/// final value is saved as the replay's FramesCount.
	/// </summary>
	private int _iCurrentFrame;

	/// <summary>
	/// Motion tracks keyed by recorder id; CreateOrGetReplayFramesStorageInDict hands out the lists
	/// while recording, and DeserializeSingleReplay refills them from a save.
	/// </summary>
	private Dictionary<string, List<ReplayFrame>> _replayDataDict = new Dictionary<string, List<ReplayFrame>>();
	private List<BaseReplayEvent> _eventsList = new List<BaseReplayEvent>();
	/// <summary>
	/// The single catapult track, shared by reference with callers of GetCatapultRecordsListRef and
	/// with the catapult player.
	/// </summary>
	private List<ReplayFrameWithHealth> _catapultRecords = new List<ReplayFrameWithHealth>();

	/// <summary>
	/// One sample of an object's 2D position and Z rotation, each quantized to a ushort so a frame
	/// stays small when saved.
	/// </summary>
	public class ReplayFrame
	{
		public ushort positionX;
		public ushort positionY;
		public ushort rotationZ;
		public ushort frame;

		public ReplayFrame()
		{

		}

		/// <summary>
		/// frame stays at 0 here; InitReplayFrame stamps it with the current frame.
		/// </summary>
		public ReplayFrame(ushort posX, ushort posY, ushort rotZ)
		{
			this.positionX = posX;
			this.positionY = posY;
			this.rotationZ = rotZ;
		}

		public ReplayFrame(ushort posX, ushort posY, ushort rotZ, ushort frameNumber)
		{
			this.positionX = posX;
			this.positionY = posY;
			this.rotationZ = rotZ;
			this.frame = frameNumber;
		}

		/// <summary>
		/// Quantizes world values against the battle manager's world bounds, which must be the same
		/// when the frame is decoded or positions come back shifted.
		/// </summary>
		public ReplayFrame(float posX, float posY, float rotZ)
		{
			this.positionX = ConvertPosToUshort(posX, Singleton.BattleManager.MIN_WORLD_BOUNDS.x, Singleton.BattleManager.MAX_WORLD_BOUNDS.x);
			this.positionY = ConvertPosToUshort(posY, Singleton.BattleManager.MIN_WORLD_BOUNDS.y, Singleton.BattleManager.MAX_WORLD_BOUNDS.y);

			this.rotationZ = ConvertRotationToUShort(rotZ);
		}

		/// <summary>
		/// Maps pos linearly from min..max onto 0..65535 and truncates. With min 0 and max 100, pos
		/// 50 gives 0.5 * 65535 = 32767.5, stored as 32767, which decodes to about 49.9992.
		/// </summary>
		protected ushort ConvertPosToUshort(float pos, float min, float max)
		{
			return (ushort)(((pos - min) / (max - min)) * (float)ushort.MaxValue);
		}

		/// <summary>
		/// Maps degrees 0..360 onto 0..65535; 90 degrees gives 16383.75, stored as 16383, which
		/// decodes to about 89.995 degrees.
		/// </summary>
		protected ushort ConvertRotationToUShort(float rotZ)
		{
			return (ushort)((rotZ / 360f) * (float)ushort.MaxValue);
		}

		/// <summary>
		/// Reverses the quantization: x and y come back as world coordinates, and z carries the
		/// rotation in degrees rather than a depth.
		/// </summary>
		public Vector3 GetOriginalPositionAndRotation()
		{
			Vector3 originalPosAndRot = new Vector3();
			originalPosAndRot.x = (this.positionX / (float)ushort.MaxValue) * (Singleton.BattleManager.MAX_WORLD_BOUNDS.x - Singleton.BattleManager.MIN_WORLD_BOUNDS.x) + Singleton.BattleManager.MIN_WORLD_BOUNDS.x;
			originalPosAndRot.y = (this.positionY / (float)ushort.MaxValue) * (Singleton.BattleManager.MAX_WORLD_BOUNDS.y - Singleton.BattleManager.MIN_WORLD_BOUNDS.y) + Singleton.BattleManager.MIN_WORLD_BOUNDS.y;
			originalPosAndRot.z = (this.rotationZ / (float)ushort.MaxValue) * 360f;

			return originalPosAndRot;
		}
	}

	/// <summary>
	/// Frame that also carries hit points, quantized the same way; used for the catapult track and
	/// for projectile tracks.
	/// </summary>
	public class ReplayFrameWithHealth : ReplayFrame
	{
		public ushort hp;

		public ReplayFrameWithHealth(ushort posX, ushort posY, ushort rotZ, ushort frameNumber, ushort health)
		{
			this.positionX = posX;
			this.positionY = posY;
			this.rotationZ = rotZ;
			this.frame = frameNumber;
			this.hp = health;
		}

		/// <summary>
		/// frame stays at 0 as in the float ReplayFrame constructor; InitReplayFrame accepts this
		/// type and can stamp it.
		/// </summary>
		public ReplayFrameWithHealth(float posX, float posY, float rotZ, float health)
		{
			this.positionX = ConvertPosToUshort(posX, Singleton.BattleManager.MIN_WORLD_BOUNDS.x, Singleton.BattleManager.MAX_WORLD_BOUNDS.x);
			this.positionY = ConvertPosToUshort(posY, Singleton.BattleManager.MIN_WORLD_BOUNDS.y, Singleton.BattleManager.MAX_WORLD_BOUNDS.y);

			this.rotationZ = ConvertRotationToUShort(rotZ);
			this.hp = ConvertHealthToUShort(health);
		}

		/// <summary>
		/// Treats health as 0..100; 50 gives 0.5 * 65535 = 32767.5, stored as 32767 and read back
		/// by GetOriginalHealth as about 49.9992.
		/// </summary>
		private ushort ConvertHealthToUShort(float health)
		{
			return (ushort)((health / 100f) * (float)ushort.MaxValue);
		}

		public float GetOriginalHealth()
		{
			return (this.hp / (float)ushort.MaxValue) * 100f;
		}
	}

	/// <summary>
	/// Playback tallies, reset to 0 by both Initialize methods and raised through AddStar,
	/// ChangeScore and AddStolenResources.
	/// </summary>
	public int StarsGained { get; private set; }
	public int ScoreGained { get; private set; }
	public int LootedGold { get; private set; }
	public int LootedMana { get; private set; }

	/// <summary>
	/// Loot targets read from the save; passed to OnLootChange with every loot update.
	/// </summary>
	public int GoldToLoot { get; private set; }
	public int ManaToLoot { get; private set; }

	/// <summary>
	/// Opponent name and both trophy counts, copied from the loaded save.
	/// </summary>
	public string EnemyDisplayName { get; private set; }
	public int EnemyTrophiesCount { get; private set; }
	public int UserTrophiesCount { get; private set; }

	/// <summary>
	/// Recorders asked for a final frame when recording stops; nothing here removes entries, and
	/// null entries are skipped.
	/// </summary>
	private List<ReplayRecorder> _registeredReplayRecordersList = new List<ReplayRecorder>();

	/// <summary>
	/// Stamps a frame with the current frame index. The ushort cast wraps above 65535, which at 5
	/// FPS is past about 3.6 hours of battle.
	/// </summary>
	public void InitReplayFrame(ReplayFrame frameRef)
	{
		frameRef.frame = (ushort)this._iCurrentFrame;
	}

	/// <summary>
	/// Returns null for a null or empty id. Otherwise repeated calls with one id return the same
	/// list, so a recorder can keep the reference and append to it; once the dictionary is cleared,
	/// a held reference is no longer part of what gets saved.
	/// </summary>
	public List<ReplayFrame> CreateOrGetReplayFramesStorageInDict(string recorderId)
	{
		if (string.IsNullOrEmpty(recorderId))
		{
			return null;
		}

		List<ReplayFrame> replayFrameStoreList;
		if (this._replayDataDict.TryGetValue(recorderId, out replayFrameStoreList))
		{
			return replayFrameStoreList;
		}
		else
		{
			replayFrameStoreList = new List<ReplayFrame>();
			this._replayDataDict.Add(recorderId, replayFrameStoreList);

			return replayFrameStoreList;
		}
	}

	#region Serialize/Deserialize

	/// <summary>
	/// Fills the save record with every non-empty motion track, every event in recording order, the
	/// catapult track and the frame count reached. Initialize subscribes it to the data manager's
	/// collect event.
	/// </summary>
	private void OnCollectReplayDataToSave(DataManager.ReplayDataManager.ReplayData replayData)
	{
		replayData.ReplayFramesDataList = new List<DataManager.ReplayDataManager.ReplayFramesData>();
		foreach (var singleReplay in _replayDataDict)
		{
			// Tracks with no frames are left out of the save, so on load they have no dictionary
			// entry at all.
			if (singleReplay.Value.Count == 0)
			{
				continue;
			}

			var replayDataToStore = SerializeSingleReplay(singleReplay);
			replayData.ReplayFramesDataList.Add(replayDataToStore);
		}

		replayData.EventsLogList = new List<DataManager.ReplayDataManager.BasicEventLog>();
		// Each event's virtual Serialize builds its own log subclass, so this list can hold mixed
		// log types.
		for (int i = 0; i < this._eventsList.Count; ++i)
		{
			replayData.EventsLogList.Add(this._eventsList[i].Serialize());
		}

		replayData.catapultReplay = SerializeCatapultReplay(this._catapultRecords);

		// This is the frame reached, not the planned length. When FixedUpdate ends a 900-frame
		// session it stops at frame 899, so 899 is saved, and playback of that save stops at frame
		// 898.
		replayData.FramesCount = this._iCurrentFrame;
	}

	/// <summary>
	/// Copies the already-quantized fields unchanged, so saving loses no precision beyond what
	/// recording dropped.
	/// </summary>
	private DataManager.ReplayDataManager.ReplayFramesData SerializeSingleReplay(KeyValuePair<string, List<ReplayFrame>> ReplayToSerialize)
	{
		DataManager.ReplayDataManager.ReplayFramesData replayDataToStore = new DataManager.ReplayDataManager.ReplayFramesData();
		replayDataToStore.objectId = ReplayToSerialize.Key;
		replayDataToStore.FramesList = new List<DataManager.ReplayDataManager.ReplayFrame>();

		for (int i = 0; i < ReplayToSerialize.Value.Count; i++)
		{
			DataManager.ReplayDataManager.ReplayFrame replayFrame = new DataManager.ReplayDataManager.ReplayFrame();
			replayFrame.positionX = ReplayToSerialize.Value[i].positionX;
			replayFrame.positionY = ReplayToSerialize.Value[i].positionY;
			replayFrame.rotationZ = ReplayToSerialize.Value[i].rotationZ;
			replayFrame.frame = ReplayToSerialize.Value[i].frame;
			replayDataToStore.FramesList.Add(replayFrame);
		}

		return replayDataToStore;
	}

	private DataManager.ReplayDataManager.CatapultReplay SerializeCatapultReplay(List<ReplayFrameWithHealth> framesList)
	{
		DataManager.ReplayDataManager.CatapultReplay replayDataToStore = new DataManager.ReplayDataManager.CatapultReplay();
		replayDataToStore.ReplayFramesDataList = new List<DataManager.ReplayDataManager.ReplayFrameWithHp>();

		for (int i = 0; i < framesList.Count; i++)
		{
			DataManager.ReplayDataManager.ReplayFrameWithHp replayFrame = new DataManager.ReplayDataManager.ReplayFrameWithHp();
			replayFrame.positionX = framesList[i].positionX;
			replayFrame.positionY = framesList[i].positionY;
			replayFrame.rotationZ = framesList[i].rotationZ;
			replayFrame.frame = framesList[i].frame;
			replayFrame.hp = framesList[i].hp;

			replayDataToStore.ReplayFramesDataList.Add(replayFrame);
		}

		return replayDataToStore;
	}

	/// <summary>
	/// Dictionary.Add throws if objectId is already present, so a save must not hold two tracks
	/// with one id; both loaders clear the dictionary first, so only duplicates within one save
	/// matter.
	/// </summary>
	private void DeserializeSingleReplay(DataManager.ReplayDataManager.ReplayFramesData replay)
	{
		List<ReplayFrame> framesList = new List<ReplayFrame>();
		for (int i = 0; i < replay.FramesList.Count; i++)
		{
			framesList.Add(new ReplayFrame(
				replay.FramesList[i].positionX,
				replay.FramesList[i].positionY,
				replay.FramesList[i].rotationZ,
				replay.FramesList[i].frame));
		}

		this._replayDataDict.Add(replay.objectId, framesList);
	}

	/// <summary>
	/// Appends to the catapult list without clearing it; both loaders clear it beforehand.
	/// </summary>
	private void DeserializeCatapultReplay(DataManager.ReplayDataManager.CatapultReplay replay)
	{
		for (int i = 0; i < replay.ReplayFramesDataList.Count; i++)
		{
			this._catapultRecords.Add(
				new ReplayFrameWithHealth(
				replay.ReplayFramesDataList[i].positionX,
				replay.ReplayFramesDataList[i].positionY,
				replay.ReplayFramesDataList[i].rotationZ,
				replay.ReplayFramesDataList[i].frame,
				replay.ReplayFramesDataList[i].hp));
		}
	}
	#endregion

	#region Event replay

	/// <summary>
	/// Stamps an event with the current frame so playback can fire it at the same point.
	/// </summary>
	private void InitializeEvent(BaseReplayEvent evt)
	{
		evt.FrameNumber = this._iCurrentFrame;
	}

	/// <summary>
	/// Converts the time limit to frames: 180 seconds at 5 FPS gives 900. Events and the catapult
	/// track are emptied here; the frame counter is reset by StopRecording and the other reset
	/// paths.
	/// </summary>
	public void StartRecording(int gameTimeInSeconds)
	{
		this._eventsList.Clear();
		this._catapultRecords.Clear();

		this.FramesCount = gameTimeInSeconds * this.FPS;

		this._iFramesToSkip = 1;
		this._bIsRecording = true;
	}

	/// <summary>
	/// Order matters: the flag drops first so FixedUpdate stops counting, recorders then add their
	/// last frame, the save runs, and only then are containers and counters cleared.
	/// </summary>
	public void StopRecording()
	{
		this._bIsRecording = false;

		// Collect data from all recorders
		this.CollectFinalDataFromReplayRecorders();

		// Clearing before this call would leave OnCollectReplayDataToSave with nothing to write if
		// the save raises the collect event.
		Singleton.DataManager.ReplayData.SaveReplayData();

		this._replayDataDict.Clear();
		this._eventsList.Clear();
		this._catapultRecords.Clear();

		this._iObjectsTraced = 0;
		this._iCurrentFrame = 0;
	}

	/// <summary>
	/// Returns list to quick record last frame from catapult usage.
	/// </summary>
	public List<ReplayFrameWithHealth> GetCatapultRecordsListRef()
	{
		// Returns the live list, not a copy. Anything added through it goes into the saved
		// catapult track, and the recording, loading and sync-pull resets empty it.
		return this._catapultRecords;
	}

	/// <summary>
	/// Events are kept in registration order, which is also the order they are saved and rebuilt.
	/// </summary>
	public void RegisterAndInitEvent(BaseReplayEvent eventToRegister)
	{
		this.InitializeEvent(eventToRegister);
		this._eventsList.Add(eventToRegister);
	}
	#endregion

	#region CentralManagement
	/// <summary>
	/// Duplicates are not checked, so a recorder registered twice gets CatchLastFrame twice.
	/// </summary>
	public void RegisterRecorder(ReplayRecorder recorderRef)
	{
		_registeredReplayRecordersList.Add(recorderRef);
	}

	private void CollectFinalDataFromReplayRecorders()
	{
		for (int i = 0; i < this._registeredReplayRecordersList.Count; i++)
		{
			if (this._registeredReplayRecordersList[i] != null)
			{
				this._registeredReplayRecordersList[i].CatchLastFrame();
			}
		}
	}
	#endregion

	/// <summary>
	/// Drops any recorded tracks, events and catapult frames and resets both counters whenever an
	/// enemy castle sync pull arrives, whatever its result or usage.
	/// </summary>
	private void OnEnemyCastleSyncPull(List<PlayerJSONProfile.CastleData.RoomData> castleData, PlayerJSONProfile.CastleData.RoomListLayout layoutData, List<PlayerJSONProfile.CastleData.StorageResorcesData> resourceData, DataManager.ProfileDataManager.ProfileDataPullResult result, DataManager.ProfileDataManager.ProfileDataPullUsage usage)
	{
		_replayDataDict.Clear();
		this._eventsList.Clear();
		this._catapultRecords.Clear();

		this._iObjectsTraced = 0;
		this._iCurrentFrame = 0;
	}

	#region ReplayPlaying
	/// <summary>
	/// Loads the stored replay, rebuilds tracks, events and the catapult track, then resets the
	/// playback tallies. Returns false if the data manager returns no data. Playback itself starts
	/// later, in OnSceneLoad.
	/// </summary>
	public bool InitializeReplayFromFile()
	{
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();

		// Cleared before the null check, so a failed load still leaves no old tracks or events
		// behind.
		this._replayDataDict.Clear();
		this._eventsList.Clear();

		DataManager.ReplayDataManager.ReplayData replayData = Singleton.DataManager.ReplayData.LoadReplayData();

		if (replayData == null)
		{
			return false;
		}

		for (int i = 0; i < replayData.ReplayFramesDataList.Count; i++)
		{
			DeserializeSingleReplay(replayData.ReplayFramesDataList[i]);
		}

		for (int i = 0; i < replayData.EventsLogList.Count; i++)
		{
			BaseReplayEvent singleEvt;
			// Enum.Parse throws for a name that is not an EventTypeEnum member and is
			// case-sensitive here. A numeric string parses to that value even when undefined, and
			// only such a value reaches the default branch, since the cases cover all 23 members.
			EventTypeEnum type = (EventTypeEnum)Enum.Parse(typeof(EventTypeEnum), replayData.EventsLogList[i].EventType);

			// Picks the event class whose DeserializeInternal expects the stored log class; if the
			// type name and the log object disagree, the subclass cast throws.
			switch (type)
			{
				case EventTypeEnum.PROJECTILE_BOOMERANG:
				case EventTypeEnum.PROJECTILE_SEEKING:
				case EventTypeEnum.PROJECTILE_MORTAR:
				case EventTypeEnum.PROJECTILE_ARROW:
				case EventTypeEnum.PROJECTILE_CANNON:
				case EventTypeEnum.PROJECTILE_BIG:
				case EventTypeEnum.PROJECTILE_FAST:
				case EventTypeEnum.PROJECTILE_CLUSTER:
				case EventTypeEnum.PROJECTILE_SPONGE:
				case EventTypeEnum.PROJECTILE_CHAIN:
				case EventTypeEnum.PROJECTILE_ROCKET:
				case EventTypeEnum.PROJECTILE_CLUSTER_BOMB:
				case EventTypeEnum.PROJECTILE_CLUSTER_DEBRIS:
				case EventTypeEnum.PROJECTILE_FIRE:
				case EventTypeEnum.PROJECTILE_CARPET:
					singleEvt = new ProjectileReplayEvent();
					break;

				case EventTypeEnum.PROJECTILE_LASER:
					singleEvt = new LaserProjectileReplayEvent();
					break;

				case EventTypeEnum.RESOURCE_STOLEN:
					singleEvt = new ResourceReplayEvent();
					break;

				// Stars need only a frame and a type, so the base class is enough; it plays back
				// through BaseEventReplayPlayer.
				case EventTypeEnum.STAR_GRANTED:
					singleEvt = new BaseReplayEvent();
					break;

				case EventTypeEnum.SCORE_CHANGE:
					singleEvt = new ScoreChangeEvent();
					break;

				case EventTypeEnum.PARTICLE:
					singleEvt = new ParticleEvent();
					break;

				case EventTypeEnum.ATTACHED_PARTICLE:
					singleEvt = new AttachedParticleEvent();
					break;

				case EventTypeEnum.SOUND_SFX:
				case EventTypeEnum.SOUND_CAPPED_SFX:
					singleEvt = new SoundEvent();
					break;

				default:
					singleEvt = new BaseReplayEvent();
					break;
			}

			// Deserialize reads the type again from the same log, so the class chosen above and
			// the stored EventType agree.
			singleEvt.Deserialize(replayData.EventsLogList[i]);
			this._eventsList.Add(singleEvt);
		}

		// The catapult track is reset here and then filled from the loaded replay.
		this._catapultRecords.Clear();
		this.DeserializeCatapultReplay(replayData.catapultReplay);

		this._iObjectsTraced = 0;
		// Playback length comes from the save; see OnCollectReplayDataToSave for why it is the
		// recorded end frame.
		this.FramesCount = replayData.FramesCount;

		// Reset to 1 so the first played frame comes after the same number of steps as during
		// recording.
		this._iFramesToSkip = 1;

		// Tallies restart at 0 and are rebuilt through AddStar, ChangeScore and AddStolenResources
		// during playback.
		this.StarsGained = 0;
		this.ScoreGained = 0;

		this.GoldToLoot = replayData.GoldToSteal;
		this.ManaToLoot = replayData.ManaToSteal;

		this.LootedGold = 0;
		this.LootedMana = 0;

		this.EnemyDisplayName = replayData.EnemyDisplayName;
		this.EnemyTrophiesCount = replayData.enemyTrphies;
		this.UserTrophiesCount = replayData.userTrphies;

		return true;
	}

	/// <summary>
	/// Same rebuild as InitializeReplayFromFile, but parsing the given bytes. An empty array
	/// returns false before any parsing, and a null array throws on Length.
	/// </summary>
	public bool InitializeReplayFromByteArray(byte[] replayBytes)
	{
		System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
		sw.Start();

		this._replayDataDict.Clear();
		this._eventsList.Clear();

		if (replayBytes.Length == 0)
		{
			return false;
		}

		DataManager.ReplayDataManager.ReplayData replayData = Singleton.DataManager.ReplayData.LoadReplayDataFromByteArray(replayBytes);

		if (replayData == null)
		{
			return false;
		}

		for (int i = 0; i < replayData.ReplayFramesDataList.Count; i++)
		{
			DeserializeSingleReplay(replayData.ReplayFramesDataList[i]);
		}

		for (int i = 0; i < replayData.EventsLogList.Count; i++)
		{
			BaseReplayEvent singleEvt;
			EventTypeEnum type = (EventTypeEnum)Enum.Parse(typeof(EventTypeEnum), replayData.EventsLogList[i].EventType);

			switch (type)
			{
				case EventTypeEnum.PROJECTILE_BIG:
				case EventTypeEnum.PROJECTILE_SPONGE:
				case EventTypeEnum.PROJECTILE_CHAIN:
				case EventTypeEnum.PROJECTILE_FAST:
				case EventTypeEnum.PROJECTILE_ROCKET:
				case EventTypeEnum.PROJECTILE_CLUSTER:
				case EventTypeEnum.PROJECTILE_CLUSTER_BOMB:
				case EventTypeEnum.PROJECTILE_CLUSTER_DEBRIS:
				case EventTypeEnum.PROJECTILE_FIRE:
				case EventTypeEnum.PROJECTILE_BOOMERANG:
				case EventTypeEnum.PROJECTILE_CARPET:
				case EventTypeEnum.PROJECTILE_SEEKING:
				case EventTypeEnum.PROJECTILE_MORTAR:
				case EventTypeEnum.PROJECTILE_ARROW:
				case EventTypeEnum.PROJECTILE_CANNON:
					singleEvt = new ProjectileReplayEvent();
					break;

				case EventTypeEnum.PROJECTILE_LASER:
					singleEvt = new LaserProjectileReplayEvent();
					break;

				case EventTypeEnum.RESOURCE_STOLEN:
					singleEvt = new ResourceReplayEvent();
					break;

				case EventTypeEnum.STAR_GRANTED:
					singleEvt = new BaseReplayEvent();
					break;

				case EventTypeEnum.SCORE_CHANGE:
					singleEvt = new ScoreChangeEvent();
					break;

				case EventTypeEnum.PARTICLE:
					singleEvt = new ParticleEvent();
					break;

				case EventTypeEnum.ATTACHED_PARTICLE:
					singleEvt = new AttachedParticleEvent();
					break;

				case EventTypeEnum.SOUND_SFX:
				case EventTypeEnum.SOUND_CAPPED_SFX:
					singleEvt = new SoundEvent();
					break;

				default:
					singleEvt = new BaseReplayEvent();
					break;
			}

			singleEvt.Deserialize(replayData.EventsLogList[i]);
			this._eventsList.Add(singleEvt);
		}

		// Cleared before filling, since DeserializeCatapultReplay only appends.
		this._catapultRecords.Clear();
		this.DeserializeCatapultReplay(replayData.catapultReplay);

		this._iObjectsTraced = 0;
		this.FramesCount = replayData.FramesCount;

		this._iFramesToSkip = 1;

		this.StarsGained = 0;
		this.ScoreGained = 0;

		this.GoldToLoot = replayData.GoldToSteal;
		this.ManaToLoot = replayData.ManaToSteal;

		this.LootedGold = 0;
		this.LootedMana = 0;

		this.EnemyDisplayName = replayData.EnemyDisplayName;
		this.EnemyTrophiesCount = replayData.enemyTrphies;
		this.UserTrophiesCount = replayData.userTrphies;

		return true;
	}

	/// <summary>
	/// Only sets the flag; FixedUpdate then advances frames.
	/// </summary>
	public void StartReplaying()
	{
		this._bIsPlaying = true;
	}

	/// <summary>
	/// StopReplaying clears state and switches to the main scene; the file replay is then reloaded
	/// and the replay scene requested, and OnSceneLoad starts playback when that scene finishes
	/// loading.
	/// </summary>
	public void RestartReplaying()
	{
		this.StopReplaying();

		this.InitializeReplayFromFile();

		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_REPLAY);
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_REPLAY);
	}

	/// <summary>
	/// Stops frame counting but keeps the current frame, tracks and events, so StartReplaying
	/// resumes where it paused.
	/// </summary>
	public void PauseReplaying()
	{
		this._bIsPlaying = false;
	}

	/// <summary>
	/// FixedUpdate also calls this when the last frame is reached. It resets the time scale to 1,
	/// queues the notification popup for the next scene change, and returns to the main scene with
	/// the profile castle as the source.
	/// </summary>
	public void StopReplaying()
	{
		this._bIsPlaying = false;
		this._iFramesToSkip = 1;
		this._iObjectsTraced = 0;
		this._iCurrentFrame = 0;

		this._replayDataDict.Clear();
		this._eventsList.Clear();

		this.ChangeTimeScale(true);

		Singleton.GuiManager.Popups.NotificationPopup.RegisterOnSceneChangeToShow();

		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
	}

	/// <summary>
	/// Integer division: with FramesCount 900, frame 450 and FPS 5 it returns 90; partial seconds
	/// are dropped.
	/// </summary>
	public int GetReplayRemainingTimeInSeconds()
	{
		return (this.FramesCount - this._iCurrentFrame) / this.FPS;
	}

	/// <summary>
	/// Spawns one ReplayEvent prefab per event; each event adds its own player component, which
	/// Init then reaches through GetComponent. This relies on each of those components deriving
	/// from BaseEventReplayPlayer, since Unity's GetComponent also returns derived components.
	/// </summary>
	public void RecreateEventsFromLogs()
	{
		for (int i = 0; i < this._eventsList.Count; i++)
		{
			GameObject evtGameObject = GameObject.Instantiate(Resources.Load("Prefabs/Castle/Tools/ReplayEvent")) as GameObject;
			this._eventsList[i].AddEventReplayComponentToObject(evtGameObject);
			evtGameObject.GetComponent<BaseEventReplayPlayer>().Init(this._eventsList[i]);
		}
	}

	/// <summary>
	/// Starting from 1, each call moves the speed through 1, 2, 4 and back to 1; passing true
	/// forces 1. Returns the new scale.
	/// </summary>
	public float ChangeTimeScale(bool reset)
	{
		if (reset)
		{
			Time.timeScale = 1f;
		}
		else if (Time.timeScale != 4f)
		{
			Time.timeScale = Time.timeScale * 2;
		}
		else
		{
			Time.timeScale = 1f;
		}

		return Time.timeScale;
	}

	#region Catapult replay
	/// <summary>
	/// Hands the live catapult list to the player, so it sees frames loaded before this call and
	/// any later changes.
	/// </summary>
	public void RegisterCatapultPlayer(CatapultPlayer catapultPlayerRef)
	{
		catapultPlayerRef.SetReplayFrames(this._catapultRecords);
	}
	#endregion

	/// <summary>
	/// Adds this call's loot to the running totals and reports both. With 100 gold already looted
	/// and a call of 50, listeners get 150 as playerGold and 50 as stolenGold.
	/// </summary>
	public void AddStolenResources(int lootedGold, int lootedMana, Vector3 stolenRoomPosition)
	{
		this.LootedGold += lootedGold;
		this.LootedMana += lootedMana;

		this.OnLootChange(this.LootedGold, this.LootedMana, this.GoldToLoot, this.ManaToLoot, lootedGold, lootedMana, stolenRoomPosition);
	}

	/// <summary>
	/// Increments stars by one and reports the new total.
	/// </summary>
	public void AddStar()
	{
		this.StarsGained++;
		this.OnBattleStarsCountChange(this.StarsGained);
	}

	/// <summary>
	/// Score is replaced, not added: the argument is the new total.
	/// </summary>
	public void ChangeScore(int newScore)
	{
		this.ScoreGained = newScore;
		this.OnBattleDamageCountChange(newScore);
	}

	public bool IsRecording
	{
		get { return this._bIsRecording; }
	}

	public bool IsPlaying
	{
		get { return this._bIsPlaying; }
	}

	/// <summary>
	/// Exposes the physics-step counter that FixedUpdate tests against ModuloCounter.
	/// </summary>
	public int FramesToSkip
	{
		get { return this._iFramesToSkip; }
	}

	#endregion

	#region MonoIForwarders

	/// <summary>
	/// Subscribes to the save, sync-pull and scene-load events, then derives steps per captured
	/// frame. With fixedDeltaTime 0.02 and time scale 1, 1 / 0.02 * 1 rounds to 50, and 50 / 5
	/// gives 10; integer division drops remainders, so 64 steps per second would also give 12. If
	/// the ratio is below FPS, ModuloCounter becomes 0 and the modulo in FixedUpdate would throw.
	/// </summary>
	public void Initialize()
	{
		Singleton.DataManager.ReplayData.OnCollectReplayDataToSave += this.OnCollectReplayDataToSave;
		Singleton.DataManager.ProfileManager.OnCastleDataSyncPull += OnEnemyCastleSyncPull;
		Singleton.ScenesManager.OnSceneLoad += this.OnSceneLoad;

		int unityTimeRatio = Mathf.RoundToInt(1 / Time.fixedDeltaTime * Time.timeScale);
		this.ModuloCounter = unityTimeRatio / this.FPS;
	}

	/// <summary>
	/// Runs only while recording or playing. Each step bumps the counter; on a multiple of
	/// ModuloCounter it raises CatchFrame and advances the frame, and on any other step it lowers
	/// CatchFrame.
	/// </summary>
	public void FixedUpdate()
	{
		if (this.IsRecording || this.IsPlaying)
		{
			this._iFramesToSkip++;

			if (this._iFramesToSkip % this.ModuloCounter == 0)
			{
				this.CatchFrame = true;
				this._iCurrentFrame++;

				// Ends one frame before FramesCount: with 900 frames the session stops when frame
				// 899 is reached. Either stop path also resets the current frame to 0.
				if (this._iCurrentFrame == (this.FramesCount - 1))
				{
					if (this.IsRecording)
					{
						this.StopRecording();
					}
					if (this.IsPlaying)
					{
						this.StopReplaying();
					}
				}
			}
			else
			{
				CatchFrame = false;
			}
		}
	}

	/// <summary>
	/// Pre-increment, so the first id after a reset is 1.
	/// </summary>
	public int GetUniqueNumber()
	{
		return ++this._iObjectsTraced;
	}

	/// <summary>
	/// Ignores sceneType and asks the scenes manager for the current scene instead. Playback starts
	/// only at the END phase and only if the castle is fully initialized; otherwise this call does
	/// nothing.
	/// </summary>
	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_REPLAY)
		{
			return;
		}

		if (phase == ScenesManager.LevelStatePhase.END && Singleton.CastleManager.IsFullyInitialized())
		{
			this.RecreateEventsFromLogs();
			this.StartReplaying();
		}
	}
	#endregion

	#region Replay events

	/// <summary>
	/// Saves store these names through ToString and Enum.Parse, so renaming a member stops saves
	/// that hold the old name from loading, while reordering changes only numeric values, which are
	/// not saved.
	/// </summary>
	public enum EventTypeEnum
	{
		PROJECTILE_BIG,
		PROJECTILE_SPONGE,
		PROJECTILE_CHAIN,
		PROJECTILE_FAST,
		PROJECTILE_ROCKET,
		PROJECTILE_CLUSTER,
		PROJECTILE_CLUSTER_BOMB,
		PROJECTILE_CLUSTER_DEBRIS,
		PROJECTILE_FIRE,
		PROJECTILE_BOOMERANG,
		PROJECTILE_CARPET,
		PROJECTILE_LASER,
		PROJECTILE_SEEKING,
		PROJECTILE_MORTAR,
		PROJECTILE_ARROW,
		PROJECTILE_CANNON,
		RESOURCE_STOLEN,
		STAR_GRANTED,
		SCORE_CHANGE,
		PARTICLE,
		ATTACHED_PARTICLE,
		SOUND_SFX,
		SOUND_CAPPED_SFX,
	}

	/// <summary>
	/// Base of all events, carrying the frame the event fires on and its type. The public Serialize
	/// and Deserialize pick the log class, and the protected Internal methods chain through base so
	/// each level fills its own fields.
	/// </summary>
	public class BaseReplayEvent
	{
		public int FrameNumber;

		public EventTypeEnum EventType;

		public BaseReplayEvent()
		{

		}

		public BaseReplayEvent(int frame, EventTypeEnum type)
		{
			this.FrameNumber = frame;
			this.EventType = type;
		}

		/// <summary>
		/// Subclasses override this to create their own log class; SerializeInternal then fills it
		/// through the chain.
		/// </summary>
		public virtual DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.BasicEventLog eventLog = new DataManager.ReplayDataManager.BasicEventLog();
			return this.SerializeInternal(eventLog);
		}
		protected virtual DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			dataToSerialize.FrameNumber = this.FrameNumber;
			dataToSerialize.EventType = this.EventType.ToString();
			return dataToSerialize;
		}

		public virtual void Deserialize(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			this.DeserializeInternal(eventLog);
		}

		/// <summary>
		/// Throws if the stored type name is not an EventTypeEnum member.
		/// </summary>
		protected virtual void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			this.EventType = (EventTypeEnum)System.Enum.Parse(typeof(EventTypeEnum), eventLog.EventType);
			this.FrameNumber = eventLog.FrameNumber;
		}

		/// <summary>
		/// Chooses the playback component added to the spawned event object.
		/// </summary>
		public virtual void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<BaseEventReplayPlayer>();
		}
	}

	/// <summary>
	/// Projectile event with its own flight track, including hit points per frame, and a depth kept
	/// separately because frames hold only x, y and rotation.
	/// </summary>
	public class ProjectileReplayEvent : BaseReplayEvent
	{
		public float zPosition;
		/// <summary>
		/// Created empty and only appended to, so DeserializeInternal should run once per instance.
		/// </summary>
		public List<ReplayFrameWithHealth> ReplayFrames = new List<ReplayFrameWithHealth>();

		public ProjectileReplayEvent()
		{
		}

		/// <summary>
		/// Maps the projectile's generic type to an event type. Eleven generic types are mapped and
		/// anything else becomes PROJECTILE_FAST, so LASER, SEEKING, MORTAR, ARROW and CANNON are
		/// never returned here.
		/// </summary>
		public EventTypeEnum ResolveProjectileEventType(ProjectileManager.BaseProjectileData data)
		{
			switch (data.GetProjectileGenericType())
			{
				case ProjectileManager.ProjectileGenericType.BIG:
					return EventTypeEnum.PROJECTILE_BIG;
				case ProjectileManager.ProjectileGenericType.CLUSTER:
					return EventTypeEnum.PROJECTILE_CLUSTER;
				case ProjectileManager.ProjectileGenericType.FAST:
					return EventTypeEnum.PROJECTILE_FAST;

				case ProjectileManager.ProjectileGenericType.SPONGE:
					return EventTypeEnum.PROJECTILE_SPONGE;
				case ProjectileManager.ProjectileGenericType.CHAIN:
					return EventTypeEnum.PROJECTILE_CHAIN;
				case ProjectileManager.ProjectileGenericType.ROCKET:
					return EventTypeEnum.PROJECTILE_ROCKET;

				case ProjectileManager.ProjectileGenericType.DELAY_CLUSTER:
					return EventTypeEnum.PROJECTILE_CLUSTER_BOMB;
				case ProjectileManager.ProjectileGenericType.DELAY_CLUSTER_DEBRIS:
					return EventTypeEnum.PROJECTILE_CLUSTER_DEBRIS;
				case ProjectileManager.ProjectileGenericType.FIRE:
					return EventTypeEnum.PROJECTILE_FIRE;

				case ProjectileManager.ProjectileGenericType.BOOMERANG:
					return EventTypeEnum.PROJECTILE_BOOMERANG;
				case ProjectileManager.ProjectileGenericType.CARPET:
					return EventTypeEnum.PROJECTILE_CARPET;

				default:
					return EventTypeEnum.PROJECTILE_FAST;
			}
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<ProjectileEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.ProjectileEventLog eventLog = new DataManager.ReplayDataManager.ProjectileEventLog();
			return this.SerializeInternal(eventLog);
		}

		/// <summary>
		/// The cast holds because Serialize created a ProjectileEventLog and base.SerializeInternal
		/// returns that same object. LaserProjectileReplayEvent passes its own log through here, so
		/// that log class must also be a ProjectileEventLog.
		/// </summary>
		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			DataManager.ReplayDataManager.ProjectileEventLog eventLog = (DataManager.ReplayDataManager.ProjectileEventLog)base.SerializeInternal(dataToSerialize);

			eventLog.FramesList = new List<DataManager.ReplayDataManager.ReplayFrameWithHp>();
			eventLog.zPosition = this.zPosition;
			for (int i = 0; i < ReplayFrames.Count; i++)
			{
				DataManager.ReplayDataManager.ReplayFrameWithHp replayFrame = new DataManager.ReplayDataManager.ReplayFrameWithHp();
				replayFrame.frame = this.ReplayFrames[i].frame;
				replayFrame.positionX = this.ReplayFrames[i].positionX;
				replayFrame.positionY = this.ReplayFrames[i].positionY;
				replayFrame.rotationZ = this.ReplayFrames[i].rotationZ;
				replayFrame.hp = ReplayFrames[i].hp;
				eventLog.FramesList.Add(replayFrame);
			}
			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			// Throws InvalidCastException if the stored log is not a ProjectileEventLog; the
			// loaders pick this class only for projectile type names.
			DataManager.ReplayDataManager.ProjectileEventLog projectileEventLog = (DataManager.ReplayDataManager.ProjectileEventLog)eventLog;
			this.zPosition = projectileEventLog.zPosition;
			for (int i = 0; i < projectileEventLog.FramesList.Count; i++)
			{
				ReplayFrameWithHealth replayFrame = new ReplayFrameWithHealth(
					projectileEventLog.FramesList[i].positionX,
					projectileEventLog.FramesList[i].positionY,
					projectileEventLog.FramesList[i].rotationZ,
					projectileEventLog.FramesList[i].frame,
					projectileEventLog.FramesList[i].hp);
				ReplayFrames.Add(replayFrame);
			}
		}
	}

	/// <summary>
	/// Projectile event that also stores the point it was fired from, played through
	/// DefensiveProjectileEventReplayPlayer.
	/// </summary>
	public class LaserProjectileReplayEvent : ProjectileReplayEvent
	{
		public Vector3 OriginPosition;

		public LaserProjectileReplayEvent()
		{
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<DefensiveProjectileEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.LaserProjectileEventLog eventLog = new DataManager.ReplayDataManager.LaserProjectileEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			// Here base is ProjectileReplayEvent, so the track and depth are written before the
			// origin.
			DataManager.ReplayDataManager.LaserProjectileEventLog eventLog = (DataManager.ReplayDataManager.LaserProjectileEventLog)base.SerializeInternal(dataToSerialize);

			eventLog.OriginPosX = this.OriginPosition.x;
			eventLog.OriginPosY = this.OriginPosition.y;
			eventLog.OriginPosZ = this.OriginPosition.z;

			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.LaserProjectileEventLog laserEventLog = (DataManager.ReplayDataManager.LaserProjectileEventLog)eventLog;
			this.OriginPosition.x = laserEventLog.OriginPosX;
			this.OriginPosition.y = laserEventLog.OriginPosY;
			this.OriginPosition.z = laserEventLog.OriginPosZ;
		}
	}

	/// <summary>
	/// Records the gold and mana taken and where. The constructor sets RESOURCE_STOLEN, though
	/// deserializing takes the type from the log.
	/// </summary>
	public class ResourceReplayEvent : BaseReplayEvent
	{
		public int ResourceMana;
		public int ResourceGold;
		public Vector3 Position;

		public ResourceReplayEvent()
		{
			this.EventType = EventTypeEnum.RESOURCE_STOLEN;
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<ResourceEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.ResourceEventLog eventLog = new DataManager.ReplayDataManager.ResourceEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			DataManager.ReplayDataManager.ResourceEventLog eventLog = (DataManager.ReplayDataManager.ResourceEventLog)base.SerializeInternal(dataToSerialize);

			eventLog.ResourceGold = this.ResourceGold;
			eventLog.ResourceMana = this.ResourceMana;
			eventLog.PosX = this.Position.x;
			eventLog.PosY = this.Position.y;
			eventLog.PosZ = this.Position.z;

			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.ResourceEventLog resourceEventLog = (DataManager.ReplayDataManager.ResourceEventLog)eventLog;
			this.ResourceGold = resourceEventLog.ResourceGold;
			this.ResourceMana = resourceEventLog.ResourceMana;
			this.Position = new Vector3(resourceEventLog.PosX, resourceEventLog.PosY, resourceEventLog.PosZ);
		}
	}

	/// <summary>
	/// BattleScore is a new total, matching ChangeScore replacing the score rather than adding to
	/// it.
	/// </summary>
	public class ScoreChangeEvent : BaseReplayEvent
	{
		public int BattleScore;

		public ScoreChangeEvent()
		{
			this.EventType = EventTypeEnum.SCORE_CHANGE;
		}

		public ScoreChangeEvent(int newScore)
		{
			this.EventType = EventTypeEnum.SCORE_CHANGE;
			this.BattleScore = newScore;
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<ScoreChangeEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.ScoreChangeEventLog eventLog = new DataManager.ReplayDataManager.ScoreChangeEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			DataManager.ReplayDataManager.ScoreChangeEventLog eventLog = (DataManager.ReplayDataManager.ScoreChangeEventLog)base.SerializeInternal(dataToSerialize);

			eventLog.Score = this.BattleScore;

			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.ScoreChangeEventLog scoreEventLog = (DataManager.ReplayDataManager.ScoreChangeEventLog)eventLog;
			this.BattleScore = scoreEventLog.Score;
		}
	}

	/// <summary>
	/// Particle spawned at a fixed point and looked up by name.
	/// </summary>
	public class ParticleEvent : BaseReplayEvent
	{
		public string ParticleName;
		public Vector3 ParticlePos;

		public ParticleEvent()
		{
			this.EventType = EventTypeEnum.PARTICLE;
		}

		public ParticleEvent(string particleName, Vector3 pos)
		{
			this.EventType = EventTypeEnum.PARTICLE;

			this.ParticleName = particleName;
			this.ParticlePos = pos;
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<ParticleEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.ParticleEventLog eventLog = new DataManager.ReplayDataManager.ParticleEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			DataManager.ReplayDataManager.ParticleEventLog eventLog = (DataManager.ReplayDataManager.ParticleEventLog)base.SerializeInternal(dataToSerialize);
				
			eventLog.ParticleName = this.ParticleName;

			eventLog.PosX = this.ParticlePos.x;
			eventLog.PosY = this.ParticlePos.y;
			eventLog.PosZ = this.ParticlePos.z;

			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.ParticleEventLog particleEventLog = (DataManager.ReplayDataManager.ParticleEventLog)eventLog;
			this.ParticleName = particleEventLog.ParticleName;
			this.ParticlePos = new Vector3(particleEventLog.PosX, particleEventLog.PosY, particleEventLog.PosZ);
		}
	}

	/// <summary>
	/// Particle that follows a track of frames; it shares ParticleEventReplayPlayer with
	/// ParticleEvent.
	/// </summary>
	public class AttachedParticleEvent : BaseReplayEvent
	{
		public string ParticleName;
		public float zPosition;
		/// <summary>
		/// No constructor creates this list, so it must be assigned before Serialize;
		/// DeserializeInternal replaces it with a new list.
		/// </summary>
		public List<ReplayFrame> ReplayFrames;

		public AttachedParticleEvent()
		{
			this.EventType = EventTypeEnum.ATTACHED_PARTICLE;
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<ParticleEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			var eventLog = new DataManager.ReplayDataManager.AttachedParticleEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			var eventLog = (DataManager.ReplayDataManager.AttachedParticleEventLog)base.SerializeInternal(dataToSerialize);

			// Frames are written without hp, matching the plain ReplayFrame track.
			eventLog.FramesList = new List<DataManager.ReplayDataManager.ReplayFrame>();
			eventLog.zPosition = this.zPosition;
			eventLog.ParticleName = this.ParticleName;
			for (int i = 0; i < ReplayFrames.Count; i++)
			{
				DataManager.ReplayDataManager.ReplayFrame replayFrame = new DataManager.ReplayDataManager.ReplayFrame();
				replayFrame.frame = this.ReplayFrames[i].frame;
				replayFrame.positionX = this.ReplayFrames[i].positionX;
				replayFrame.positionY = this.ReplayFrames[i].positionY;
				replayFrame.rotationZ = this.ReplayFrames[i].rotationZ;

				eventLog.FramesList.Add(replayFrame);
			}
			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.AttachedParticleEventLog attachedPartEventLog = (DataManager.ReplayDataManager.AttachedParticleEventLog)eventLog;
			this.zPosition = attachedPartEventLog.zPosition;
			this.ParticleName = attachedPartEventLog.ParticleName;
			this.ReplayFrames = new List<ReplayFrame>();
			for (int i = 0; i < attachedPartEventLog.FramesList.Count; i++)
			{
				ReplayFrame replayFrame = new ReplayFrame(
					attachedPartEventLog.FramesList[i].positionX,
					attachedPartEventLog.FramesList[i].positionY,
					attachedPartEventLog.FramesList[i].rotationZ,
					attachedPartEventLog.FramesList[i].frame);
				this.ReplayFrames.Add(replayFrame);
			}
		}
	}

	/// <summary>
	/// Covers both SOUND_SFX and SOUND_CAPPED_SFX, so the type is passed in. The parameterless
	/// constructor leaves EventType at the enum default, PROJECTILE_BIG, until Deserialize sets it.
	/// </summary>
	public class SoundEvent : BaseReplayEvent
	{
		public string SoundName;

		public SoundEvent()
		{
		}

		public SoundEvent(EventTypeEnum evtType, string soundName)
		{
			this.EventType = evtType;
			this.SoundName = soundName;
		}

		public override void AddEventReplayComponentToObject(GameObject go)
		{
			go.AddComponent<SoundEventReplayPlayer>();
		}

		public override DataManager.ReplayDataManager.BasicEventLog Serialize()
		{
			DataManager.ReplayDataManager.SoundEventLog eventLog = new DataManager.ReplayDataManager.SoundEventLog();
			return this.SerializeInternal(eventLog);
		}

		protected override DataManager.ReplayDataManager.BasicEventLog SerializeInternal(DataManager.ReplayDataManager.BasicEventLog dataToSerialize)
		{
			DataManager.ReplayDataManager.SoundEventLog eventLog = (DataManager.ReplayDataManager.SoundEventLog)base.SerializeInternal(dataToSerialize);

			eventLog.SoundName = this.SoundName;

			return eventLog;
		}

		protected override void DeserializeInternal(DataManager.ReplayDataManager.BasicEventLog eventLog)
		{
			base.DeserializeInternal(eventLog);

			DataManager.ReplayDataManager.SoundEventLog soundEventLog = (DataManager.ReplayDataManager.SoundEventLog)eventLog;
			this.SoundName = soundEventLog.SoundName;
		}

	}
	#endregion
}
