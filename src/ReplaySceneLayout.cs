/*
 * Runs the replay screen's overlay. It shows looted and remaining gold and mana, the enemy's name
 * and trophies, stars earned, the damage percent and a countdown. It routes play, pause and quit
 * clicks to the replay manager. Start subscribes to the loot, stars and damage events of
 * ReplayManager and fills in the initial values; OnDestroy unsubscribes them. Each loot event also
 * spawns flying resource objects at the room position, aimed at the player's counters.
 */
using System;
using UnityEngine;
using static Usefull;

public class ReplaySceneLayout : SceneGuiLayoutBase
{
	public GameObject BattleResult;

	public GameObject FlyingResourcePrefabRef;

	public GameObject FlyingStarControl;

	public TextFieldExtension DamageResult;

	public TextFieldExtension EnemyNameText;

	public TextFieldExtension ReplayTimer;

	public ResourceControl PlayerGold;

	public ResourceControl PlayerMana;

	public ResourceControl EnemyGold;

	public ResourceControl EnemyMana;

	public GameObject StarsContainer;

	public GameObject PlayButtonLabel;

	public GameObject PagonControl;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// Removing the handlers before adding them keeps each one subscribed only once; removing a
		// handler that is not subscribed does nothing in C#.
		Singleton.ReplayManager.OnLootChange -= OnLootChange;
		Singleton.ReplayManager.OnBattleStarsCountChange -= OnStarsChange;
		Singleton.ReplayManager.OnBattleDamageCountChange -= OnDamageChange;
		Singleton.ReplayManager.OnLootChange += OnLootChange;
		Singleton.ReplayManager.OnBattleStarsCountChange += OnStarsChange;
		Singleton.ReplayManager.OnBattleDamageCountChange += OnDamageChange;
		InitializeLayout();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton.ReplayManager.OnLootChange -= OnLootChange;
		Singleton.ReplayManager.OnBattleStarsCountChange -= OnStarsChange;
		Singleton.ReplayManager.OnBattleDamageCountChange -= OnDamageChange;
	}

	private void InitializeLayout()
	{
		// The player counters start at what has been looted so far and the enemy counters at what
		// is still available. Capacity 0 is passed for all four.
		PlayerGold.SetResourceButton(Singleton.ReplayManager.LootedGold, 0, false);
		PlayerMana.SetResourceButton(Singleton.ReplayManager.LootedMana, 0, false);
		EnemyGold.SetResourceButton(Singleton.ReplayManager.GoldToLoot, 0, false);
		EnemyMana.SetResourceButton(Singleton.ReplayManager.ManaToLoot, 0, false);
		PlayButtonLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("1X");
		// A null or empty enemy name falls back to the literal NoName.
		if (string.IsNullOrEmpty(Singleton.ReplayManager.EnemyDisplayName))
		{
			EnemyNameText.SetTextOnLabel("NoName");
		}
		else
		{
			EnemyNameText.SetTextOnLabel(Singleton.ReplayManager.EnemyDisplayName);
		}
		PagonControl.GetComponent<PagonControl>().SetPagon(Singleton.ReplayManager.EnemyTrophiesCount);
	}

	private void OnStarsChange(int countOfStars)
	{
		// Counts of zero or less change nothing.
		if (countOfStars <= 0)
		{
			return;
		}
		// Stars Star_1 through Star_(n-1) get the filled sprite here, and star n becomes the
		// target of the flying star instead. For example, countOfStars 3 fills Star_1 and Star_2
		// and sends the flying star to Star_3.
		for (int i = 0; i < countOfStars - 1; i++)
		{
			GameObject star = StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_" + (i + 1));
			Usefull.Sprite.ChangeSprite(star, "star01", string.Empty);
		}
		// Counts above 3 match no case, so no flying star is started.
		switch (countOfStars)
		{
		case 1:
			FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_1"));
			break;
		case 2:
			FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_2"));
			break;
		case 3:
			FlyingStarControl.GetComponent<FlyingStarControl>().Init(StarsContainer.GetComponent<BaseControlContainer>().GetChildByName("Star_3"));
			break;
		}
	}

	private void OnDamageChange(int damageDealt)
	{
		// The number is right-aligned in a five-character field with no decimals, followed by the
		// localized BATTLEINFO text. For damageDealt 42 the text begins with three spaces, then
		// 42%.
		string damageText = string.Format("{0,5:0}% " + Singleton.TextManager.GetText("BATTLEINFO"), damageDealt);
		DamageResult.SetTextOnLabel(damageText);
	}

	private void OnLootChange(int playerGold, int playerMana, int goldToSteal, int manaToSteal, int stolenGold, int stolenMana, Vector3 roomPos)
	{
		PlayerGold.SetResourceButton(playerGold, 0, false);
		PlayerMana.SetResourceButton(playerMana, 0, false);
		// The enemy counters show what remains, computed as goldToSteal minus playerGold. With
		// goldToSteal 1000 and playerGold 300, the enemy shows 700.
		EnemyGold.SetResourceButton(goldToSteal - playerGold, 0, false);
		EnemyMana.SetResourceButton(manaToSteal - playerMana, 0, false);
		FlyingResourceControl flyingResource = UnityEngine.Object.Instantiate(FlyingResourcePrefabRef.gameObject).GetComponent<FlyingResourceControl>();
		flyingResource.transform.position = roomPos;
		// The branches depend on what this event stole. Gold alone sends one flyer to the gold
		// counter and mana alone sends it to the mana counter. When both are stolen, both sounds
		// play and a second flyer is spawned so that each counter gets one.
		if (stolenGold > 0 && stolenMana == 0)
		{
			SoundManager.PlaySFX("fxGuiGoldCollect");
			flyingResource.Init(PlayerGold.gameObject);
		}
		else if (stolenMana > 0 && stolenGold == 0)
		{
			SoundManager.PlaySFX("fxGuiManaCollect");
			flyingResource.Init(PlayerMana.gameObject);
		}
		else if (stolenGold > 0 && stolenMana > 0)
		{
			SoundManager.PlaySFX("fxGuiManaCollect");
			SoundManager.PlaySFX("fxGuiGoldCollect");
			flyingResource.Init(PlayerGold.gameObject);
			FlyingResourceControl flyingMana = UnityEngine.Object.Instantiate(FlyingResourcePrefabRef.gameObject).GetComponent<FlyingResourceControl>();
			flyingMana.transform.position = roomPos;
			flyingMana.Init(PlayerMana.gameObject);
		}
	}

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
	}

	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void Update()
	{
		base.Update();
		// The countdown is rewritten only while playing, so on pause it keeps its last value.
		if (Singleton.ReplayManager.IsPlaying)
		{
			float replayRemainingTimeInSeconds = Singleton.ReplayManager.GetReplayRemainingTimeInSeconds();
			ReplayTimer.SetTextOnLabel(Usefull.Time.GetTimeToShowFromSeconds(replayRemainingTimeInSeconds));
		}
	}

	/// <summary>
	/// A time scale other than 1, 2 or 4 leaves the label as it was. When nothing is playing, the
	/// label reads PLAY whatever the scale.
	/// </summary>
	private void SetPlayButtonTextLabel(float timeScale)
	{
		if (!Singleton.ReplayManager.IsPlaying)
		{
			PlayButtonLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("PLAY");
		}
		else if (timeScale == 1f)
		{
			PlayButtonLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("1X");
		}
		else if (timeScale == 2f)
		{
			PlayButtonLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("2X");
		}
		else if (timeScale == 4f)
		{
			PlayButtonLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("4X");
		}
	}

	protected override void OnPageButtonClick(GameObject button)
	{
		base.OnPageButtonClick(button);
		switch (button.name)
		{
		case "buttonPlay":
			if (!Singleton.ReplayManager.IsPlaying)
			{
				Singleton.ReplayManager.StartReplaying();
				// The first press starts the replay and asks for a time scale with true; later
				// presses ask with false. In both cases the returned scale drives the label.
				SetPlayButtonTextLabel(Singleton.ReplayManager.ChangeTimeScale(true));
			}
			else
			{
				SetPlayButtonTextLabel(Singleton.ReplayManager.ChangeTimeScale(false));
			}
			break;
		case "buttonPause":
			Singleton.ReplayManager.PauseReplaying();
			SetPlayButtonTextLabel(1f);
			break;
		case "buttonQuit":
			Singleton.ReplayManager.StopReplaying();
			break;
		}
		// Every click, matched or not, is also passed on to the game manager.
		Singleton.GameManager.OnGuiButtonPressed(button);
	}
}
