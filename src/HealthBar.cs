/*
 * Keeps a health bar over one target object. Init binds the target, draws the first value and
 * subscribes to health bar events; each event for that target either resizes and recolours the bar
 * or, when both values are zero, removes it. Update follows the target each frame, using its
 * HealthBarSlot child if it has one and 1.5 units above the target otherwise.
 */
using System;
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	private const float MAX_HEALTH_BAR_WIDTH = 2f;

	private GameObject _Target;

	private GameObject _HealthBarSlotInParent;

	public void Init(GameObject target, float currentHP, float MaxHp)
	{
		this._Target = target;
		if (target.transform.FindChild("HealthBarSlot") != null)
		{
			this._HealthBarSlotInParent = target.transform.FindChild("HealthBarSlot").gameObject;
		}
		this.SetHealthBar(currentHP, MaxHp);
		Singleton.SiEventManager.RegisterEventHandler<BattleManager.HealthBarEvent>(new SiEventManager.SiEventHandler<BattleManager.HealthBarEvent>(this.BattleManager_OnHealthBarEvent));
	}

	private void BattleManager_OnHealthBarEvent(BattleManager.HealthBarEvent evt)
	{
		if (this._Target != null && this._Target == evt.HealthBarTarget)
		{
			// A current and max of both zero signals that the target is gone; HealthBarDie
			// unsubscribes before destroying the bar.
			if (evt.currHp == 0f && evt.maxHp == 0f)
			{
				this.HealthBarDie();
			}
			else
			{
				this.SetHealthBar(evt.currHp, evt.maxHp);
			}
		}
	}

	public void Update()
	{
		if (this._Target != null)
		{
			if (this._HealthBarSlotInParent != null)
			{
				base.gameObject.transform.position = new Vector3(this._HealthBarSlotInParent.transform.position.x, this._HealthBarSlotInParent.transform.position.y, this._HealthBarSlotInParent.transform.position.z);
			}
			else
			{
				base.gameObject.transform.position = new Vector3(this._Target.transform.position.x, this._Target.transform.position.y + 1.5f, this._Target.transform.position.z);
			}
		}
	}

	private void SetHealthBar(float currentHP, float MaxHp)
	{
		// A health of zero or below keeps the last drawn width and colour.
		if (currentHP > 0f)
		{
			// Width is the health fraction times 2 units; at 30 of 120 HP the bar is 0.5 wide with
			// red 0.75 and green 0.25, shading from red when low to green when full.
			base.GetComponent<tk2dTiledSprite>().dimensions = new Vector2(currentHP / MaxHp * MAX_HEALTH_BAR_WIDTH, 0.2f);
			base.transform.rotation = Quaternion.identity;
			Color color;
			color = new Color();
			color.a = 1f;
			color.b = 0f;
			color.r = Mathf.Lerp(1f, 0f, currentHP / MaxHp);
			color.g = Mathf.Lerp(0f, 1f, currentHP / MaxHp);
			base.GetComponent<BaseGraphicControl>().SetColor(color, true, true, true);
		}
	}

	public GameObject GetTarget()
	{
		return this._Target;
	}

	public void HealthBarDie()
	{
		Singleton.SiEventManager.UnregisterEventHandler<BattleManager.HealthBarEvent>(new SiEventManager.SiEventHandler<BattleManager.HealthBarEvent>(this.BattleManager_OnHealthBarEvent));
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
