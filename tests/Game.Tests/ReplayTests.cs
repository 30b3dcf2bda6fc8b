using System;
using System.Linq;
using UnityEngine;
using Xunit;
using RoomType = DataManager.CastleDataManager.CastleData.RoomType;

/// <summary>
/// A battle recorded as a replay, saved and read back, posted to the server and played back
/// frame by frame. The scenes are those of BattleTests (Scenes).
/// </summary>
public class ReplayTests
{
	[Fact]
	public void ABattleIsRecordedPostedAndPlayedBack()
	{
		using (Scenes.Start())
		{
			PlayerJSONProfile.MapSlot target = Scenes.Opponent(true);
			int mark = GameRun.Mark();
			Scenes.Attack(target.user._id);
			Singleton.BattleManager.BeginBattle();
			Assert.True(Singleton.ReplayManager.IsRecording);
			// The fast shot chosen, as its button in the battle does: the catapult keeps the ammo of
			// the last battle, or the first stored, which earlier tests change.
			Singleton.CatapultManager.ChangeCurrentlyUsedAmmoType("fast");
			GameObject shot = Scenes.Shoot();
			GameRun.Frames(30);
			shot.SendMessage("OnTriggerEnter2D", Scenes.Tile(Scenes.Room(RoomType.BUILDER)));
			// Half of the rooms (the castle is the opponent's own) knocked out: one star.
			int count = Singleton.CastleManager.myCastle.Rooms.Count, hits = (count + 1) / 2, percent = 100 * hits / count;
			foreach (GameObject room in Singleton.CastleManager.myCastle.Rooms.Where(r => r.GetComponent<BaseRoom>().RoomType != RoomType.THRONE).Take(hits).ToList())
			{
				Scenes.Hit(room, 10000f);
				GameRun.Frames(15);
			}
			GameRun.Frames(60);
			Scenes.End();
			Assert.False(Singleton.ReplayManager.IsRecording);

			// Saved and read back: the castle, the frames of each tile and of the catapult, the events.
			DataManager.ReplayDataManager.ReplayData saved = Singleton.DataManager.ReplayData.LoadReplayData();
			Assert.Equal(target.user.username, saved.EnemyDisplayName);
			Assert.Equal(Singleton.CastleManager.myCastle.Rooms.Count, saved.Castle.RoomsList.Count);
			Assert.Equal(1, saved.StarsGained);
			Assert.True(saved.FramesCount > 10 && saved.catapultReplay.ReplayFramesDataList.Count > 1);
			Assert.Equal(Singleton.CastleManager.myCastle.Rooms.Count, saved.ReplayFramesDataList.Count);
			Assert.Equal(new[] { "PROJECTILE_FAST", "SCORE_CHANGE", "STAR_GRANTED" }, saved.EventsLogList.Select(e => e.EventType).Where(t => t != "PARTICLE").Distinct());

			// Posted with its fight, and given back by the fight history.
			byte[] replay = Singleton.BattleManager.bReplay;
			Assert.True(GameRun.Posted(mark, "postReplay"));
			Assert.Contains(Convert.ToBase64String(replay), GameRun.Requests(mark).Last(r => r.Contains("/postReplay ")));
			Assert.True(GameRun.RunUntil(() => FightNotificationLogic.GetList(NotificationPopup.ENotificationCategory.NOTIFICATION_ATTACK).Any(n => n.Replay == Convert.ToBase64String(replay)), 300), "no replay in the history");

			// Played back, as a report's replay button starts it, until it goes back to MAIN: the
			// history the report is opened from is loaded.
			FightHistoryTests.HistoryPrefabs();
			UiKit.Preload(PopupManager.EPopupType.NOTIFICATION_POPUP);
			Assert.True(Singleton.ReplayManager.InitializeReplayFromByteArray(replay));
			Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_REPLAY);
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_REPLAY);
			Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_REPLAY), "no replay scene");
			Assert.True(Singleton.ReplayManager.IsPlaying);
			Assert.Equal(saved.Castle.RoomsList.Count, Singleton.CastleManager.myCastle.Rooms.Count);
			int stars = 0, score = 0, seconds = Singleton.ReplayManager.GetReplayRemainingTimeInSeconds();
			ReplayManager.BattleStarsCountChange onStars = s => stars = s;
			ReplayManager.BattleDamageCountChange onScore = s => score = s;
			Singleton.ReplayManager.OnBattleStarsCountChange += onStars;
			Singleton.ReplayManager.OnBattleDamageCountChange += onScore;
			ReplaySceneLayout layout = UnityEngine.Object.FindObjectOfType<ReplaySceneLayout>();
			Assert.Equal(target.user.username, layout.EnemyNameText.GetTextFromLabel());
			try
			{
				Assert.True(GameRun.RunUntil(() => Singleton.ReplayManager.GetReplayRemainingTimeInSeconds() < seconds, 120));
				Assert.True(GameRun.RunUntil(() => layout.DamageResult.GetTextFromLabel().Contains(percent + "%"), 600), "no damage shown");
				Assert.True(Scenes.Loaded(ScenesManager.ESceneType.SCENE_MAIN), "the replay did not end");
			}
			finally
			{
				Singleton.ReplayManager.OnBattleStarsCountChange -= onStars;
				Singleton.ReplayManager.OnBattleDamageCountChange -= onScore;
			}
			Assert.Equal(1, stars);
			Assert.Equal(percent, score);
		}
	}

	[Fact]
	public void ADamagedSavedReplayIsDeletedInsteadOfFailingEachLoad()
	{
		GameRun.Start();
		string file = DataManager.PathData.ReplayDataFilePath + ".dat";
		byte[] packed;
		using (var memory = new System.IO.MemoryStream())
		{
			using (var gzip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionMode.Compress))
				gzip.Write(new byte[4096], 0, 4096);
			packed = memory.ToArray();
		}
		// A save cut short: half of the packed file.
		System.IO.File.WriteAllBytes(file, packed.Take(packed.Length / 2).ToArray());
		Assert.False(Singleton.ReplayManager.InitializeReplayFromFile());
		Assert.False(System.IO.File.Exists(file));
	}

	/// <summary>A report's replay comes from another player: bytes that hold other types are refused before any is made.</summary>
	[Fact]
	public void ReplayBytesOfOtherTypesAreRefused()
	{
		GameRun.Start();
		byte[] packed;
		using (var memory = new System.IO.MemoryStream())
		{
			using (var gzip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionMode.Compress))
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(gzip, new System.Collections.Generic.List<string> { "not a replay" });
			packed = memory.ToArray();
		}
		var log = GameRun.Logged(() => Assert.ThrowsAny<Exception>(() => Singleton.ReplayManager.InitializeReplayFromByteArray(packed)));
		Assert.Contains(log, l => l.Contains("Failed to deserialize") && l.Contains("Not a replay type: System.Collections.Generic.List`1[[System.String"));
	}

	[Fact]
	public void TracksOfOneFramePlayWithoutError()
	{
		GameRun.Start();
		// A catapult never moved and a tile never moved enough each leave one recorded frame.
		var catapultFrames = Singleton.ReplayManager.GetCatapultRecordsListRef();
		catapultFrames.Clear();
		catapultFrames.Add(new ReplayManager.ReplayFrameWithHealth(100, 100, 0, 1, 100));
		GameObject catapult = new GameObject("catapult");
		catapult.AddComponent<CatapultPlayer>();
		GameObject tile = new GameObject("tile");
		ReplayPlayer player = tile.AddComponent<ReplayPlayer>();
		player.Init(987654);
		var tileFrames = Singleton.ReplayManager.CreateOrGetReplayFramesStorageInDict(player.UniqueId);
		tileFrames.Add(new ReplayManager.ReplayFrame(100, 100, 0, 1));
		player.GetFramesToPlay();
		try
		{
			var log = GameRun.Logged(() => { Singleton.ReplayManager.StartReplaying(); GameRun.Frames(30); });
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
			Assert.True(tile == null, "the tile was not destroyed at its last frame");
		}
		finally
		{
			Singleton.ReplayManager.PauseReplaying();
			catapultFrames.Clear();
			tileFrames.Clear();
			UnityEngine.Object.Destroy(catapult);
		}
	}
}
