/*
 * Keeps an in-memory list of BaseGift entries and pays out bonuses through the profile writer.
 * Initialize must be called first: it caches the profile data manager, subscribes gift-box
 * handlers to the profile refresh and save events, and starts a coroutine on the singleton that
 * waits until the singleton is valid. Collecting a gift marks it collected and forwards its
 * PriceBonusData to CollectBonus, which increments bonus currency before the shared internal step.
 * CollectInAppBonus takes the in-app increment instead, and the finalizer unsubscribes the
 * handlers when the singleton is still valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusManager
{
	#region BaseGiftClass

	public delegate void GiftBoxDelegate(List<BaseGift> GiftBoxList);

	/// <summary>
	/// Wraps one PriceBonusData; its name, description and icon are read from that data, and
	/// subclasses may override them.
	/// </summary>
	public abstract class BaseGift
	{
		public BaseGift(PriceBonusData bonusDataParam)
		{
			BonuseData = bonusDataParam;
		}

		public bool Collected { get; set; }

		public PriceBonusData BonuseData { get; set; }

		public virtual string GetGiftName()
		{
			return BonuseData.Name;
		}

		public virtual string GetGiftDescription()
		{
			return BonuseData.Desc;
		}

		public virtual string GetGiftIcon()
		{
			return BonuseData.Icon;
		}
	}

	#endregion

	private DataManager.ProfileDataManager _profileDataManager;
	public List<BaseGift> GiftBoxList = new List<BaseGift>();

	#region GiftBox

	private void InitializeGiftBox()
	{
		//Load Gifts
		LoadCurrentGiftsFromProfile();

		Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefreshGiftBox;
		Singleton.DataManager.ProfileManager.OnCollectProfileJSONDataToSave += SyncCurrentMissionsWithProfileData;
	}

	private void DeinitializeGiftBox()
	{
		if (Singleton.IsValid)
		{
			Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefreshGiftBox;
			Singleton.DataManager.ProfileManager.OnCollectProfileJSONDataToSave -= SyncCurrentMissionsWithProfileData;
		}
	}

	private void SyncCurrentMissionsWithProfileData(PlayerJSONProfile profileData)
	{
	}

	private void LoadCurrentGiftsFromProfile()
	{
	}

	private void OnProfileDataRefreshGiftBox(PlayerJSONProfile profileData)
	{
		LoadCurrentGiftsFromProfile();
	}

	public void AddNewGift(BaseGift newGift)
	{
		// Gifts without bonus data are skipped, so every entry in the list has a BonuseData for
		// the UID lookups below.
		if (newGift == null) return;
		if (newGift.BonuseData == null) return;

		GiftBoxList.Add(newGift);
	}

	/// <summary>
	/// UIDs are compared as strings, so the ID 7 matches a UID of "7"; the result is true only if a
	/// matching gift is still uncollected.
	/// </summary>
	public bool IsDailyQuestBonusInGigtBox(int iDailyQuestBonusID)
	{
		string cQuestUID = iDailyQuestBonusID.ToString();
		for (int igift = 0; igift < GiftBoxList.Count; igift++)
		{
			if (GiftBoxList[igift].BonuseData.UID.Equals(cQuestUID))
			{
				if (!GiftBoxList[igift].Collected)
				{
					return true;
				}
			}
		}

		return false;
	}

	public void CollectDailyQuestBonusFromGigtBox(int iDailyQuestBonusID)
	{
		string cQuestUID = iDailyQuestBonusID.ToString();
		for (int igift = 0; igift < GiftBoxList.Count; igift++)
		{
			if (GiftBoxList[igift].BonuseData.UID.Equals(cQuestUID))
			{
				// Every gift with the matching UID is passed on, and CollectBaseGift skips any
				// that are already collected.
				CollectBaseGift(GiftBoxList[igift]);
			}
		}
	}

	public void CollectBaseGift(BaseGift giftToCollect)
	{
		// Returning when Collected is already true ensures each gift pays out at most once.
		if (giftToCollect.Collected) return;

		giftToCollect.Collected = true;

		CollectBonus(giftToCollect.BonuseData);
	}


	#endregion

	#region UniqueGift

	private void InitializeUniqueGift()
	{
		Singleton.Instance.StartCoroutine(InitUniqueGiftInExistingProfileAfterEconomySynchronizationCoroutine(_profileDataManager.JSONData));
	}

	private IEnumerator InitUniqueGiftInExistingProfileAfterEconomySynchronizationCoroutine(PlayerJSONProfile profileData)
	{
		while (!Singleton.IsValid)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator InitUpdateGiftInExistingProfileAfterEconomySynchronizationCoroutine(PlayerJSONProfile profileData)
	{
		while (!Singleton.IsValid)
		{
			yield return new WaitForEndOfFrame();
		}
	}



	#endregion

	public void Initialize()
	{
		_profileDataManager = Singleton.DataManager.ProfileManager;
		InitializeGiftBox();
		InitializeUniqueGift();
	}

	~BonusManager()
	{
		DeinitializeGiftBox();
	}

	public void CollectBonus(string bonusUID)
	{
	
	}

	public void CollectBonus(PriceBonusData bonuseData)
	{
		if (bonuseData == null) return;
		Singleton.DataManager.ProfileManager.Writer.IncrementBonusCurrency(bonuseData);
		CollectBonusInternal(bonuseData);
	}

	public void CollectInAppBonus(PriceBonusData bonuseData)
	{
		if (bonuseData == null) return;
		Singleton.DataManager.ProfileManager.Writer.IncrementInAppCurrency(bonuseData);
		CollectBonusInternal(bonuseData);
	}

	private void CollectBonusInternal(PriceBonusData bonuseData)
	{
		CollectStoreBonusFromTagSBase(bonuseData);
	}

	public void CollectStoreBonusFromTagSBase(PriceBonusData bonuseData)
	{
		if (bonuseData == null) return;
	}

}
