/*
 * Shows another player's profile: name, ID, title, trophy badge, battle statistics and the
 * projectiles their armory permits. ShowWindow fills the view from any profile data passed in.
 * Given a user ID, it also asks the server for the profile and fills the view again from the
 * reply. profileRequestCounter tags each show so only the newest reply is used. Awake makes the
 * projectile slots once, and InitWindow turns on as many of them as there are projectiles.
 */
using UnityEngine;
using System.Collections.Generic;
using static Gestures;

public class ProfilePopup : BasePopup
{
	/// <summary>
	/// Either field may be empty. Profile data fills the view at once, and a user ID fetches it
	/// from the server; given both, the view is filled twice.
	/// </summary>
	public class ProfilePopupParams : BasePopup.PopupParams
	{
		public string 				sUserID;
		public PlayerJSONProfile 	ProfileDataRef;
	
		public ProfilePopupParams( PlayerJSONProfile profileData, string userID, float fadeTime = 0.2f) : base (fadeTime)
		{
			sUserID = userID;
			ProfileDataRef = profileData;
		}
	};
	
	public GameObject PlayerPagon;
	public GameObject UserName;
	public GameObject UserID;
	public GameObject UserTitle;
	public GameObject UserTrophies;
	
	public ProjectileControlLayoutDesc	AvailableProjectilesLayoutDesc;
	
	public GameObject DefensesWonLabel;
	public GameObject AttacksWonLabel;
	public GameObject DefensesLostLabel;
	public GameObject AttacksLostLabel;
	public GameObject SummaryWonLabel;
	public GameObject SummaryLostLabel;
	public GameObject AmmoUsedLabel;
	public GameObject WinsStreakLabel;
	public GameObject ThreeStarsWinsLabel;

	private GameObject[]		availableProjectilesControlTab;

	/// <summary>
	/// Counts profile requests; only the reply to the latest one fills the view.
	/// </summary>
	private int					profileRequestCounter;

	protected override void Awake()
	{
		base.Awake();
		
		// Creates the projectile slots once; InitWindow only shows or hides them.
		AvailableProjectilesLayoutDesc.GetComponent<ProjectileControlLayoutDesc>().InstantiateProjectileControls(ref availableProjectilesControlTab);
	}
	
	
	protected override void OnDestroy()
	{
		if(Singleton.IsValid)
		{
		}
		
		base.OnDestroy();
	}
	
	
	public override void ShowWindow( BasePopup.PopupParams showParams )
	{
		base.ShowWindow(showParams);
		
		// The casts throw if a different params type is passed.
		ShowWindowInternal(((ProfilePopupParams)showParams).ProfileDataRef, ((ProfilePopupParams)showParams).fFadingTime);
		
		// The counter rises on every show, even one that sends no request. After shows with ids 1
		// and 2, a late reply for request 1 no longer matches and is dropped.
		int requestId = ++profileRequestCounter;
		
		if(!string.IsNullOrEmpty(((ProfilePopupParams)showParams).sUserID))
		{
			// A reply that arrives after the popup is shown again is ignored.
			ServerApi.GetUserData(((ProfilePopupParams)showParams).sUserID, requestResult =>
			{
				if(requestId == profileRequestCounter)
				{
					OnProfileLoaded(requestResult);
				}
			});	
		}
	}
	
	
	protected void ShowWindowInternal( PlayerJSONProfile profileData, float fFadeTime )
	{
		base.ShowWindowInternal(fFadeTime);
		
		// From the map only the user ID is given; the view is filled once the server replies.
		if(profileData != null)
			InitWindow(profileData);
	}
	
	
	void InitWindow( PlayerJSONProfile profileData )
	{
		// Trophies drive the badge, the title looked up in economy data and the shown count.
		PlayerPagon.GetComponent<PagonControl>().SetPagon(profileData.trophies);
		UserName.GetComponent<TextFieldExtension>().SetTextOnLabel(profileData.username, true, false, false, false);
		UserID.GetComponent<TextFieldExtension>().SetTextOnLabel(profileData.userId, true, false, false, false);
		
		UserTitle.GetComponent<TextFieldExtension>().SetTextOnLabel(Singleton.DataViewer.EconomyData.GetPlayerTitle(profileData.trophies), true, false, false, false);
		UserTrophies.GetComponent<TextFieldExtension>().SetTextOnLabel(profileData.trophies.ToString(), true, false, false, false);
		
		DefensesWonLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.defencesWon.ToString(), 5.0f, DefensesWonLabel);
		AttacksWonLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.attacksWon.ToString(), 5.0f, AttacksWonLabel);
		DefensesLostLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.defencesLost.ToString(), 5.0f, DefensesLostLabel);
		AttacksLostLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.attacksLost.ToString(), 5.0f, AttacksLostLabel);
		// Totals add defence and attack counts, e.g. 3 defences and 5 attacks won show 8.
		SummaryWonLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth((profileData.stats.defencesWon + profileData.stats.attacksWon).ToString(), 5.0f, SummaryWonLabel);
		SummaryLostLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth((profileData.stats.defencesLost + profileData.stats.attacksLost).ToString(), 5.0f, SummaryLostLabel);
		AmmoUsedLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.projectilesUsed.ToString(), 5.0f, AmmoUsedLabel);
		WinsStreakLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.winsStreak.ToString(), 5.0f, WinsStreakLabel);
		ThreeStarsWinsLabel.GetComponent<TextFieldExtension>().SetTextAndUpdateControlWidth(profileData.stats.threeStarsWins.ToString(), 5.0f, ThreeStarsWinsLabel);
		
		// Each label's parent container is realigned after its text width changes.
		DefensesWonLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		AttacksWonLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		DefensesLostLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		AttacksLostLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		SummaryWonLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		SummaryLostLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		AmmoUsedLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		WinsStreakLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		ThreeStarsWinsLabel.transform.parent.GetComponent<BaseControlContainer>().AlignControls();
		
		// The projectiles the shown profile's armory can produce, by the rule of
		// ProjectileManager.GetPlayersProductibleProjectiles for the local player.
		List<ProjectileManager.BaseProjectileData>		availableProjectilesDataTab = new List<ProjectileManager.BaseProjectileData>();
		// Takes the highest level among ARMORY rooms. It stays -1 with no armory, and the
		// armoryLevel > 0 test below then adds no projectiles, as it also does for level 0.
		int armoryLevel = -1;
		foreach(PlayerJSONProfile.CastleData.RoomData room in profileData.castle.roomsList)
		{
			if(room.roomType == DataManager.CastleDataManager.CastleData.RoomType.ARMORY.ToString() && room.roomLevel > armoryLevel)
				armoryLevel = room.roomLevel;
		}
		foreach(PlayerJSONProfile.CastleData.AmmoLevelsData ammoLevel in profileData.castle.ammoLevelsList)
		{
			// Each kept projectile gets count 1, its level from the profile and the profile's user
			// ID.
			if(armoryLevel > 0 && Singleton.DataManager.BalconomyManager.Viewer.IsProjectileAvaliableAtThisArmoryLevel(ammoLevel.projectileId, armoryLevel))
				availableProjectilesDataTab.Add(new ProjectileManager.BaseProjectileData(ammoLevel.projectileId, 1, ammoLevel.projectileLevel, profileData.userId));
		}
		
		// Slots are filled in order and the rest hidden. With 6 slots and 4 projectiles, slots 0
		// to 3 show and 4 and 5 are deactivated; projectiles beyond the slot count are not shown.
		for(int i = 0; i < availableProjectilesControlTab.Length; ++i)
		{
			if(i < availableProjectilesDataTab.Count)
			{
				availableProjectilesControlTab[i].GetComponent<BaseControl>().Activate(true);
				availableProjectilesControlTab[i].GetComponent<ProjectileControl>().SetProjectileData(availableProjectilesDataTab[i]);
			}
			else
			{
				availableProjectilesControlTab[i].GetComponent<BaseControl>().Activate(false);
			}
		}
	}
	
	void OnProfileLoaded(ServerRequest requestResult)
	{
		// The reply is read as a PlayerJSONProfile and fills the same view as data passed at show
		// time.
		PlayerJSONProfile JSONData = requestResult.GetData<PlayerJSONProfile>();
		
		InitWindow(JSONData);
	}
	
	protected override void OnWindowButtonClick( GameObject button )
	{
		base.OnWindowButtonClick (button);
		
		switch(button.name)
		{
			case "buttonAttack":
			{
				break;
			}
			
			case "buttonScout":
			{
				break;
			}
		}
	}
};
