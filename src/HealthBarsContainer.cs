/*
 * Creates one health bar per target on demand. After a scene load ends, it listens for health bar
 * events, spawns a bar for any target not yet in its list, and drops the list entry when that
 * target's death event arrives. Each bar handles the same death event itself and destroys its own
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthBarsContainer : MonoBehaviour
{
	public GameObject HealthBarPrefab;

	private List<GameObject> HealthBarObjects;

	private void Start()
	{
		this.HealthBarObjects = new List<GameObject>();
		Singleton.ScenesManager.OnSceneLoad += this.OnSceneLoad;
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			// Registration waits for the END phase of a scene load, so events raised before then
			// create no bars.
			Singleton.SiEventManager.RegisterEventHandler<BattleManager.HealthBarEvent>(new SiEventManager.SiEventHandler<BattleManager.HealthBarEvent>(this.BattleManager_OnHealthBarEvent));
		}
	}

	private void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneLoad -= this.OnSceneLoad;
			Singleton.SiEventManager.UnregisterEventHandler<BattleManager.HealthBarEvent>(new SiEventManager.SiEventHandler<BattleManager.HealthBarEvent>(this.BattleManager_OnHealthBarEvent));
		}
	}

	private void BattleManager_OnHealthBarEvent(BattleManager.HealthBarEvent evt)
	{
		if (evt.currHp == 0f && evt.maxHp == 0f)
		{
			foreach (GameObject healthBar in this.HealthBarObjects)
			{
				if (healthBar.GetComponent<HealthBar>().GetTarget() == evt.HealthBarTarget)
				{
					// Returning straight after Remove stops the foreach from advancing over the
					// changed list.
					this.HealthBarObjects.Remove(healthBar);
					return;
				}
			}
		}
		else
		{
			foreach (GameObject healthBar in this.HealthBarObjects)
			{
				if (healthBar.GetComponent<HealthBar>().GetTarget() == evt.HealthBarTarget)
				{
					return;
				}
			}
			// Only the first event for a target creates a bar; later updates reach the bar through
			// its own subscription.
			this.RequireNewHealthBar(evt.currHp, evt.maxHp, evt.HealthBarTarget);
		}
	}

	private void RequireNewHealthBar(float curr, float max, GameObject target)
	{
		GameObject healthBar = UnityEngine.Object.Instantiate(this.HealthBarPrefab);
		this.HealthBarObjects.Add(healthBar);
		healthBar.transform.parent = base.transform;
		healthBar.transform.position = target.transform.position;
		healthBar.GetComponent<HealthBar>().Init(target, curr, max);
	}
}
