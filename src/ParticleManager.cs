/*
 * Spawns particle effects scoped to a scene. When a scene begins loading it finds the scene's
 * ParticleContainer, and when a scene finishes closing it drops it. In between it places, plays
 * and optionally parents instances, and records spawns made by particle id for replay. At the end
 * of loading the map scene, it also marks the map slot of the last defeated user. Initialize must
 * run first so the scene events are hooked.
 */
using UnityEngine;
using System;
using static DataManager;

public class ParticleManager {
	
	/// <summary>
	/// Null until a scene load's BEGIN phase finds the container, and null again after a scene
	/// close's END phase; every spawn method dereferences it.
	/// </summary>
	private ParticleContainer particleContainer;

	public enum ParticleType
	{
		THRONE_ROOM_EXPLOSION = 0,
		WIZARD_ROOM_PROTECT,
		FINISH_CONSTRUCTION
	}

	public ParticleManager ()
	{
	}
	/// <summary>
	/// Finalizer that unhooks the scene events, but only while Singleton is still valid.
	/// </summary>
	~ParticleManager(){
		if(Singleton.IsValid){ 
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
			Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
		}
	}

	public void Initialize()
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		switch(phase){
		case ScenesManager.LevelStatePhase.BEGIN:
			if(GameObject.Find("particleContainer") != null){
				particleContainer = GameObject.Find("particleContainer").GetComponent<ParticleContainer>(); 
			}else{
				Debug.LogWarning("particleContainer not found");
			}
			break;
		case ScenesManager.LevelStatePhase.END:
			if (sceneType == ScenesManager.ESceneType.SCENE_MAP)
			{
				// Used only once: the id is cleared and saved right after, so reentering the map
				// doesn't repeat the effect. The sound plays whenever an id was set, even if no
				// location matched.
				string lastVisitedUserId = Singleton.DataManager.TemporaryManager.Viewer.GetLastDefeatedUserId();
				if (!string.IsNullOrEmpty(lastVisitedUserId))
				{
					int userLocationId = Singleton.DataManager.ProfileManager.Viewer.GetMapLocationIdByUserId(lastVisitedUserId);
					// -1 means the user has no map location, so the particle and the camera move
					// are skipped.
					if(userLocationId != -1)
					{
						MapManager mapManager = UnityEngine.Object.FindObjectOfType<MapManager>();
						Singleton.ParticleManager.SpawnParticleControl("tutorialMapParticle", mapManager.mapSlots[userLocationId].transform.position, 20, 1f, true);
						Singleton.CameraManager.GameCamera.MoveTo(mapManager.mapSlots[userLocationId].gameObject,  BaseCamera.ECameraCurve.CURVE_SLOWDOWN, 0.1f);
					}

					Singleton.DataManager.TemporaryManager.Writer.SetLastDefeatedUserId(string.Empty);
					Singleton.DataManager.TemporaryManager.SaveImmediatelyTemporaryData();

					SoundManager.PlaySFX(SoundManager.Load("fxProjectileHM"), true);
				}
			}
			break;
		}
	}

	private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase){
		switch(phase){
		case ScenesManager.LevelStatePhase.BEGIN:
			break;
		case ScenesManager.LevelStatePhase.END:
			particleContainer = null;
			break;
		}
	}
	
	public void Update() {
	
	}

    public ParticleControl SpawnParticleControl(string particleID, Vector3 worldPos, int renderOffsetZ = 0, float playbackSpeed = 1, bool destroyAfterPlaying = true) {
		ParticleControl pc = particleContainer.GetParticleInstance(particleID);
		Vector3 position = worldPos;
		// A small z shift per step orders overlapping effects, e.g. renderOffsetZ 20 lowers z by
		// 1.98e-05.
		position.z -= 9.9e-07f * (float)renderOffsetZ;
		pc.transform.position = position;
		pc.Play(playbackSpeed, destroyAfterPlaying);
        if (Singleton.ReplayManager.IsRecording)
        {
            // Replay records the unshifted worldPos, not the offset position.
            Singleton.ReplayManager.RegisterAndInitEvent(new ReplayManager.ParticleEvent(particleID, worldPos));
        }
		return pc;
	}

	/// <summary>
	/// Spawns made by type are neither recorded for replay nor destroyed after playing.
	/// </summary>
	public ParticleControl SpawnParticleControl(ParticleType particleType, Vector3 worldPos, int renderOffsetZ = 0) {
		ParticleControl pc = particleContainer.GetParticleInstance(particleType);
		Vector3 position = worldPos;
		position.z -= 9.9e-07f * (float)renderOffsetZ;
		pc.transform.position = position;
		pc.Play(1, false);
		return pc;
	}

	public ParticleControl SpawnAndAttachParticleControl(string particleID, GameObject goToAttach, int renderOffsetZ = 0, bool attachRecorder = true) {
		ParticleControl pc = particleContainer.GetParticleInstance(particleID);
		// Parented before localPosition is set, so the offset is relative to the attached object.
		pc.transform.parent = goToAttach.transform;
		Vector3 position = Vector3.zero;
		position.z -= 9.9e-07f * (float)renderOffsetZ;
		pc.transform.localPosition = position;
		pc.Play(1, false);
        if (Singleton.ReplayManager.IsRecording && attachRecorder)
        {
            // The recorder gets the world z after parenting, with the offset included.
            ParticleEventReplayRecorder particleRecorder = pc.gameObject.AddComponent<ParticleEventReplayRecorder>();
            ReplayManager.AttachedParticleEvent particleAttachedData = new ReplayManager.AttachedParticleEvent();
            particleAttachedData.zPosition = pc.transform.position.z;
            particleAttachedData.ParticleName = particleID;
            particleAttachedData.EventType = ReplayManager.EventTypeEnum.ATTACHED_PARTICLE;
            particleRecorder.Init(particleAttachedData);
        }
		return pc;
	}

	/// <summary>
	/// Same steps as the overload that takes a particle id, minus the replay recording.
	/// </summary>
	public ParticleControl SpawnAndAttachParticleControl(ParticleType particleType, GameObject goToAttach, int renderOffsetZ = 0) {
		ParticleControl pc = particleContainer.GetParticleInstance(particleType);
		pc.transform.parent = goToAttach.transform;
		Vector3 position = Vector3.zero;
		position.z -= 9.9e-07f * (float)renderOffsetZ;
		pc.transform.localPosition = position;
		pc.Play(1, false);
		return pc;
	}
}
