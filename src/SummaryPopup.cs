/*
 * Shows the end-of-battle summary: stars, damage percent, both players' names, titles and
 * trophy-based Pagon controls, plus gold, mana and trophy rewards. ShowWindow casts its params and
 * passes the values to ShowWindowInternal, which fills every label. For a zero-star result it also
 * colours the reward labels red and arms a countdown. Update then runs that countdown each frame
 * while the popup is shown, scaling gold and mana linearly down to zero over fTimeToReachZero
 * seconds. The buttonOK handler sets the castle source, picks the next scene by battle type and
 * stops sound effects.
 */
using UnityEngine;


public class SummaryPopup : BasePopup 
{
	public class SummaryPopupParams : PopupParams
	{
		public int iCountOfStars;
		public int iDamage;
		public int iGoldLooted;
		public int iManaLooted;
		public int iTrophies;

		public SummaryPopupParams(int countOfStars, int damage, int goldLooted, int manaLooted, int trophies, float fadeTime = 0.2f) : base(fadeTime)
		{
			iCountOfStars = countOfStars;
			iDamage = damage;
			iGoldLooted = goldLooted;
			iManaLooted = manaLooted;
			iTrophies = trophies;
		}
	}
	
	public GameObject playerPagon;
	public GameObject enemyPagon;
	
	public TextFieldExtension damageResult;
	public TextFieldExtension playerName;
	public TextFieldExtension playerClanName;
	public TextFieldExtension enemyName;
	public TextFieldExtension enemyClanName;
	public TextFieldExtension goldLabel;
	public TextFieldExtension manaLabel;
	public TextFieldExtension trophiesLabel;
	public TextFieldExtension awardsLabel;
	
	
	/// <summary>
	/// Needs at least three entries, because ShowWindowInternal indexes slots 0 to 2 whatever the
	/// star count is.
	/// </summary>
	public GameObject[] stars;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	
	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);


		SummaryPopupParams spp = (SummaryPopupParams)showParams;
		ShowWindowInternal(showParams.fFadingTime, spp.iCountOfStars, spp.iDamage, spp.iGoldLooted, spp.iManaLooted, spp.iTrophies);
	}
	
	/// <summary>
	/// Armed only on a zero-star result; Update clears it once the countdown reaches
	/// fTimeToReachZero.
	/// </summary>
	private bool _bDecreaseResource = false;
	private float _fDecreaseTimer = 0.0f;
	/// <summary>
	/// Starting amounts the countdown scales from, so each frame's figure comes from the original
	/// value rather than from the previous frame's.
	/// </summary>
	private int _iGoldAtStartShow;
	private int _iManaAtStartShow;
	/// <summary>
	/// Length of the countdown in seconds; a value of 0 or less sends the first counted frame
	/// straight to the zeroing branch.
	/// </summary>
	public float fTimeToReachZero = 2.0f;

	protected void ShowWindowInternal(float fFadeTime, int countOfStars, int damage, int gold, int mana, int trophies)
	{
		base.ShowWindowInternal(fFadeTime);

		_bEnableSelfHiding = false;
	

		// Slot i shows star01 when i < countOfStars and star02 otherwise, so 2 stars gives star01,
		// star01, star02; counts above 3 fill all slots and negative counts fill none.
		for (int i = 0; i < 3; i++)
		{
			if (i < countOfStars)
			{
				Usefull.Sprite.ChangeSprite(stars[i], "star01", string.Empty);
			}
			else
			{
				Usefull.Sprite.ChangeSprite(stars[i], "star02", string.Empty);
			}
		}

		// Zero stars counts as a loss, both for this title and for the red, draining rewards
		// below.
		if (countOfStars == 0)
		{
			popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("BATTLELOSE"), true, false, false, false);
		}
		else
		{
			popupBaseControls.GetComponent<PopupBaseControl>().popupLabel.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.TextManager.GetText("BATTLEWIN"), true, false, false, false);
		}

		playerPagon.GetComponent<PagonControl>().SetPagon(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies());
		enemyPagon.GetComponent<PagonControl>().SetPagon(Singleton.BattleManager.GetEnemyPlayerTrophies());

		// The percent sign is appended as is, so a damage value of 75 shows as "75%".
		damageResult.SetTextOnLabel(damage + "%", true, false, false, false);
		playerName.SetTextOnLabel(Singleton.DataManager.ProfileManager.Viewer.GetPlayerName(), true, false, false, false);
		// The title labels show the title that EconomyData derives from each player's trophy
		// count.
		playerClanName.SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(Singleton.DataManager.ProfileManager.Viewer.GetYourTrophies()), true, false, false, false);
		enemyName.SetTextOnLabel(Singleton.BattleManager.GetEnemyPlayerName(), true, false, false, false);
		enemyClanName.SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(Singleton.BattleManager.GetEnemyPlayerTrophies()), true, false, false, false);

		if (countOfStars == 0)
		{
			goldLabel.GetComponent<BaseGraphicControl>().SetColor(Color.red, true, true, false);
			manaLabel.GetComponent<BaseGraphicControl>().SetColor(Color.red, true, true, false);
			trophiesLabel.GetComponent<BaseGraphicControl>().SetColor(Color.red, true, true, false);

			_bDecreaseResource = true;
			_fDecreaseTimer = 0.0f;
		}
		else
		{
			goldLabel.GetComponent<BaseGraphicControl>().SetColor(Color.white, true, true, false);
			manaLabel.GetComponent<BaseGraphicControl>().SetColor(Color.white, true, true, false);
			trophiesLabel.GetComponent<BaseGraphicControl>().SetColor(Color.white, true, true, false);

			_bDecreaseResource = false;
		}

		_iGoldAtStartShow = gold;
		_iManaAtStartShow = mana;
		
		// The full amounts are shown first; on a loss, Update then counts them down from these
		// values.
		goldLabel.SetNumber(_iGoldAtStartShow, 100000000);
		manaLabel.SetNumber(_iManaAtStartShow, 100000000);
		
		trophiesLabel.SetTextOnLabel(trophies.ToString(), true, false, false, false);
		
		awardsLabel.SetTextOnLabel(Singleton.TextManager.GetText("BATTLEAWARD"), true, false, false, false);
	}

	protected override void Update()
	{
		base.Update();

		if (_bDecreaseResource && IsShow())
		{
			// The timer advances only while the popup is shown, so the countdown pauses whenever
			// the popup is hidden.
			_fDecreaseTimer += Time.deltaTime;

			if (_fDecreaseTimer < fTimeToReachZero)
			{
				// This is the linear share that remains: with fTimeToReachZero = 2 and 0.5 s
				// elapsed it is 0.75, so 1000 gold shows as 750; the int cast truncates toward
				// zero.
				float remainingShare = (1.0f - _fDecreaseTimer / fTimeToReachZero);
				goldLabel.SetNumber((int)(_iGoldAtStartShow * remainingShare), 100000000);
				manaLabel.SetNumber((int)(_iManaAtStartShow * remainingShare), 100000000);
			}
			else
			{
				// Pins both labels to exactly 0 and disarms the countdown, so later frames leave
				// them alone.
				goldLabel.SetNumber(0, 100000000);
				manaLabel.SetNumber(0, 100000000);
				_bDecreaseResource = false;
			}
		}
	}
	
	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	
	private void PrepareWindowObjects()
	{
	}
	
	
	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);
		
		switch (button.name)
		{
		case "buttonOK": 
			// The castle source is set before the scene change, for every battle type.
			Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
			if (Singleton.BattleManager.BattleType == BattleManager.BattleTypeEnum.NORMAL)
			{
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAP);
			}
			else if (Singleton.BattleManager.BattleType == BattleManager.BattleTypeEnum.REVENGE)
			{
				// Only a REVENGE battle registers the notification popup to be shown after the
				// change to the main scene.
				Singleton.GuiManager.Popups.NotificationPopup.RegisterOnSceneChangeToShow();
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			}
			else
			{
				// Any other battle type returns to the main scene without that registration.
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN);
			}
			
			SoundManager.StopSFX();
			break;
		default: break;
		}
	}
}
