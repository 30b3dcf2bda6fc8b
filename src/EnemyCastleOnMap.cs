/*
 * Shows a boss castle tower sprite on a map slot and, until the cloud over it is bought, passes
 * clicks on its "poking" child to the story manager; CloudBought stops that and uncovers the boss
 * cloud.
 */
using UnityEngine;

public class EnemyCastleOnMap : BaseGraphicControl
{
	protected override void Start()
	{
		base.Start();
		base.GetComponent<GUIWidgetInput>().onClick += this.OnControlButtonClick;
	}

	protected override void OnDestroy()
	{
		if (base.GetComponent<GUIWidgetInput>() != null)
		{
			base.GetComponent<GUIWidgetInput>().onClick -= this.OnControlButtonClick;
		}
		base.OnDestroy();
	}

	public void InitEnemyCastleOverCloudsOnMapSlot(GameObject slot, int bossLevel)
	{
		// The level is zero-padded to two digits, so level 3 gives "boss_Castle_03_tower".
		string spriteName = "boss_Castle_" + string.Format("{0:00}", bossLevel) + "_tower";
		Usefull.Sprite.ChangeSprite(base.gameObject, spriteName, string.Empty);
	}

	protected void OnControlButtonClick(GameObject go)
	{
		if (go.name == "poking")
		{
			Singleton.StoryManager.ClickBossHiddenCastle();
		}
	}

	public void CloudBought()
	{
		base.GetComponent<GUIWidgetInput>().onClick -= this.OnControlButtonClick;
		Singleton.StoryManager.UncoverBossCloud();
	}
}
