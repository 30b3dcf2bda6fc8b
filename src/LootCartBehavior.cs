/*
 * Drives a loot cart in from outside to beside the player's castle once enough hours have passed
 * since it was last seen and an enemy castle has been defeated. It waits there with an on-screen
 * notification and drives out once its gold and mana are fully collected. Update runs a four-state
 * machine, but only after the scene-load callback reaches its END phase. Collection derives
 * amounts from production rates, defeated castles and elapsed hours, caps them by cart capacity
 * and free storage, and keeps any remainder in the profile.
 */
using UnityEngine;
using System;

public class LootCartBehavior : MonoBehaviour
{
    public Vector3 v3NearCastleLocalPoint;
    public Vector3 v3OutsideLocalPoint;

    /// <summary>
    /// Maps travel progress, as a fraction of fTravelTimeMax, to the lerp factor between the two
    /// points.
    /// </summary>
    public AnimationCurve locationLootCart;
    public float fTravelTime;
    public float fTravelTimeMax = 10.0f;

    public GameObject notificationPrefab;
    public GameObject resources;
    public GameObject notificationAnchor;

    public float fWheelSpeed = 100.0f;

    enum LootCartState
    {
        OUTSIDE,
        MOVE_TO_CASTLE,
        NEAR_CASTLE,
        MOVE_TO_OUSIDE
    }

    /// <summary>
    /// Starts OUTSIDE, or NEAR_CASTLE if the profile says the cart is already shown.
    /// </summary>
    LootCartState _lootCartState;

    /// <summary>
    /// Sum of every offset passed to SetParallaxInfluence; its x shifts the castle-side point.
    /// </summary>
    Vector3 _parallax;

    GameObject _notificationButton;

    RotateBehaviour[] _wheels;

    /// <summary>
    /// Hours since the cart was last seen that must pass before it sets out; Start replaces this
    /// default with balance data.
    /// </summary>
    float _fHoursToShowLootCart = 30f;

    /// <summary>
    /// Set at the END scene-load phase; Update does nothing until then.
    /// </summary>
    bool _bInited;

    void Start()
    {
        _lootCartState = LootCartState.OUTSIDE;

        _wheels = GetComponentsInChildren<RotateBehaviour>();

        _fHoursToShowLootCart = Singleton.DataManager.BalconomyManager.Viewer.GetTimeToShowLootCart();
        bool isShowed = Singleton.DataManager.ProfileManager.Viewer.IsLootCartShowed();
        if(isShowed)
        {
	        _lootCartState = LootCartState.NEAR_CASTLE;
            // Places the cart at once, skipping the drive in.
            Usefull.SetLocalPosition(gameObject, v3NearCastleLocalPoint);
        }

        // Released in OnSceneLoad at the END phase.
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
    }

    float _fCastlePerimeter;

    void Update()
    {
        if (_bInited)
        {
            // Recomputed every frame, so parallax added after init moves the castle-side stop
            // point, even during a drive.
            v3NearCastleLocalPoint.x = _fCastlePerimeter + _parallax.x;

            switch (_lootCartState)
            {
                case LootCartState.MOVE_TO_CASTLE:
                    {
                        fTravelTime += Time.deltaTime;

                        // After 5 s of a 10 s trip the curve is read at 0.5. Vector3.Lerp clamps
                        // its factor to 0..1, so curve values past 1 hold the end point.
                        float progress = locationLootCart.Evaluate(fTravelTime / fTravelTimeMax);

                        Vector3 newPosition = Vector3.Lerp(v3OutsideLocalPoint, v3NearCastleLocalPoint, progress);

                        // The x change since the last frame, negated and scaled by fWheelSpeed;
                        // moving toward larger x gives a negative wheel speed.
                        float wheelSpeed = _v3LastPosition.x - newPosition.x;

                        foreach (RotateBehaviour wheel in _wheels)
                        {
                            wheel.EnableRotate(true);
                            wheel.rotateSpeed = wheelSpeed * fWheelSpeed;
                        }

						_v3LastPosition = newPosition;

                        Usefull.SetLocalPosition(gameObject, newPosition);

                        if (fTravelTime > fTravelTimeMax)
                        {
	                        // Resetting lets the return trip time itself from zero.
	                        fTravelTime = 0.0f;

                            // The notification appears on the next frame, through the NEAR_CASTLE
                            // case.
                            _lootCartState = LootCartState.NEAR_CASTLE;
                        }
                    };
                    break;
                case LootCartState.MOVE_TO_OUSIDE:
                    {
                        fTravelTime += Time.deltaTime;

                        float progress = locationLootCart.Evaluate(fTravelTime / fTravelTimeMax);

                        // Same stepping as the trip in, with the endpoints swapped.
                        Vector3 newPosition = Vector3.Lerp(v3NearCastleLocalPoint, v3OutsideLocalPoint, progress);

                        float wheelSpeed = _v3LastPosition.x - newPosition.x;

                        foreach (RotateBehaviour wheel in _wheels)
                        {
                            wheel.EnableRotate(true);
                            wheel.rotateSpeed = wheelSpeed * fWheelSpeed;
                        }

						_v3LastPosition = newPosition;

                        Usefull.SetLocalPosition(gameObject, newPosition);

                        if (fTravelTime > fTravelTimeMax)
                        {
	                        fTravelTime = 0.0f;

                            _lootCartState = LootCartState.OUTSIDE;
                        }
                    };
                    break;
                case LootCartState.NEAR_CASTLE:
                    {
                        Usefull.SetLocalPosition(gameObject, v3NearCastleLocalPoint);

                        // Called every frame while parked; the button is created once and
                        // afterwards only re-shown if hidden.
                        ShowResourceNotification();

                        foreach (RotateBehaviour wheel in _wheels)
                        {
                            wheel.EnableRotate(false);
                        }
                    };
                    break;
                case LootCartState.OUTSIDE:
                    {
                        Usefull.SetLocalPosition(gameObject, v3OutsideLocalPoint);

                        foreach (RotateBehaviour wheel in _wheels)
                        {
                            wheel.EnableRotate(false);
                        }

                        // Both conditions must hold. The showed flag is stored and posted, so a
                        // reload starts the cart beside the castle.
                        if (Singleton.DataManager.ProfileManager.Viewer.TimeBetweenNowAndLastLootCartSeen().TotalHours > _fHoursToShowLootCart
                            && Singleton.DataManager.ProfileManager.Viewer.IsAnyEnemyCastleDefeated())
                        {
                            _lootCartState = LootCartState.MOVE_TO_CASTLE;

                            resources.GetComponent<BaseGraphicControl>().Show(0.2f);

                            Singleton.DataManager.ProfileManager.Writer.SetLootCartShowed(true);
                            Usefull.Request.PostShowLootCart(true, Singleton.DataManager.ProfileManager.Viewer.GetLastLootCartSeenNixTimestamp(), null, null);
                        }
                    };
                    break;

            }
        }
    }

    static float EDGE_MARGIN = -2.0f;
    void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        if (phase == ScenesManager.LevelStatePhase.PROGRESS)
        {
            if (Singleton.CastleManager.myCastle != null)
            {
                // EDGE_MARGIN is negative, so this adds 2: a castle centred at 20 and 10 wide
                // gives 20 - 5 + 2 = 17.
                _fCastlePerimeter = Singleton.CastleManager.myCastle.GetCenterOfCastle().x - Singleton.CastleManager.myCastle.GetCastleSize().x / 2 - EDGE_MARGIN;
            }
        }
        if (phase == ScenesManager.LevelStatePhase.END)
        {
	        // Removes the parallax accumulated so far, so the offset added in Update counts only
	        // parallax applied after this point. The outside point is shifted once the same way.
	        _fCastlePerimeter -= _parallax.x;
            v3OutsideLocalPoint.x -= _parallax.x;

            _bInited = true;

            // Unsubscribes, so later scene loads no longer adjust the points.
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
        }
    }

    Vector3 _v3LastPosition;

    void LateUpdate()
    {
        if (_notificationButton != null)
        {
            // Keeps the button pinned over the anchor's screen position as the camera moves.
            _notificationButton.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(notificationAnchor.transform.position);
        }
    }

    void ShowResourceNotification()
    {
        if (_notificationButton == null)
        {
            _notificationButton = Instantiate(notificationPrefab);

            MainSceneLayout mainSceneLayout = FindObjectOfType<MainSceneLayout>();
            _notificationButton.transform.parent = mainSceneLayout.transform;

            _notificationButton.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(notificationAnchor.transform.position);
            _notificationButton.name = "resourceNotification";

            _notificationButton.GetComponent<BaseControl>().InitControl(true);

            _notificationButton.GetComponent<BaseControl>().Activate(false);
            _notificationButton.GetComponent<BaseControl>().Show(0.2f);

            _notificationButton.GetComponent<LootCartNotificationControl>().mainSceneLayoutRef = mainSceneLayout;
        }
        else if (_notificationButton.GetComponent<BaseControl>().IsShowOrShowInProgress() == false)
        {
            _notificationButton.GetComponent<BaseControl>().Show(0.2f);
        }
    }

    public void CollectResourcesFromLootCart()
    {
        LootCartData lootCartData = new LootCartData();

        int alreadyAddedGold = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.GOLD);
        int alreadyAddedMana = Singleton.DataManager.ProfileManager.Viewer.GetQuantityOfResourcesInLootCart(ResourceManager.ResourceType.MANA);

        lootCartData.defeatedCastles = Singleton.DataManager.ProfileManager.Viewer.GetNumberOfDefeatedCastles();

        // Capacity is rate times defeated castles times fill time: a rate of 10, 3 castles and a
        // fill time of 8 give 240.
        int maxGoldInLootCart = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * lootCartData.defeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());
        int maxManaInLootCart = (int)(Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * lootCartData.defeatedCastles * Singleton.DataManager.BalconomyManager.Viewer.GetLootCartTimeToFill());

		DateTime currentDateTime = Singleton.TimeMachine.GetRealUtcTime();

        double timeFromLastCollection = currentDateTime.Subtract(Singleton.DataManager.ProfileManager.Viewer.GetLastLootCartCollectedTimestamp()).TotalHours;
        // Leftover from earlier partial collections plus production since the last collection: 20
        // left plus 10 x 3 x 5 hours gives 170, which is then clamped to 0..capacity.
        int quanityOfGoldToCollect = (int)(alreadyAddedGold + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartGoldProductionRate() * lootCartData.defeatedCastles * timeFromLastCollection);
        int quanityOfManaToCollect = (int)(alreadyAddedMana + Singleton.DataManager.BalconomyManager.Viewer.GetLootCartManaProductionRate() * lootCartData.defeatedCastles * timeFromLastCollection);

        quanityOfGoldToCollect = Mathf.Clamp(quanityOfGoldToCollect, 0, maxGoldInLootCart);
        quanityOfManaToCollect = Mathf.Clamp(quanityOfManaToCollect, 0, maxManaInLootCart);

        int freeGoldSpace = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.GOLD);
        int freeManaSpace = Singleton.ResourceManager.GetFreeSpaceOfResourceOfType(ResourceManager.ResourceType.MANA);

        // With both storages full nothing is written and the collection timestamp is left
        // unchanged, so production keeps accruing.
        if (freeGoldSpace <= 0 && freeManaSpace <= 0)
        {
            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);
            SoundManager.PlaySFX("ui_error");
            return;
        }

        // Each resource takes one of three branches. If none fits, it all stays in the cart. If
        // all of it fits, the cart is emptied. If part fits, the free space is taken and the rest
        // kept: 170 against 100 free collects 100 and leaves 70.
        if (freeGoldSpace <= 0)
        {
            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);

            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.GOLD, quanityOfGoldToCollect);
        }
        else if (quanityOfGoldToCollect <= freeGoldSpace)
        {
            lootCartData.goldCollected = quanityOfGoldToCollect;
            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.GOLD, 0);

			// No fly text is shown for a zero amount.
			if (quanityOfGoldToCollect != 0)
			{
				// Spawn fly particle
				SpawnFlyParticleText(quanityOfGoldToCollect.ToString(), ResourceManager.ResourceType.GOLD);
			}
        }
        else
        {
            lootCartData.goldCollected = freeGoldSpace;

            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);

            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.GOLD, quanityOfGoldToCollect - freeGoldSpace);

			SpawnFlyParticleText(freeGoldSpace.ToString(), ResourceManager.ResourceType.GOLD);
        }

        if (freeManaSpace <= 0)
        {
            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);

            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.MANA, quanityOfManaToCollect);
        }
        else if (quanityOfManaToCollect <= freeManaSpace)
        {
            lootCartData.manaCollected = quanityOfManaToCollect;
            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.MANA, 0);

			if (quanityOfManaToCollect != 0)
			{
				// Spawn fly particle
				SpawnFlyParticleText(quanityOfManaToCollect.ToString(), ResourceManager.ResourceType.MANA);
			}
        }
        else
        {
            lootCartData.manaCollected = freeManaSpace;

            Usefull.ShortCalls.ShowSimpleMessageText(Singleton.TextManager.GetText("STORAGEFULL"), Color.red);

            Singleton.DataManager.ProfileManager.Writer.SetResourcesLeftInLootCart(ResourceManager.ResourceType.MANA, quanityOfManaToCollect - freeManaSpace);

			SpawnFlyParticleText(freeManaSpace.ToString(), ResourceManager.ResourceType.MANA);
        }

		// The server post, storage additions and log all use the amounts actually collected, not
		// the amounts computed.
		Usefull.Request.PostLootCartCollect(JsonUtility.ToJson(lootCartData), null, null);

		Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.GOLD, lootCartData.goldCollected);
		Singleton.ResourceManager.AddResourceToStorage(ResourceManager.ResourceType.MANA, lootCartData.manaCollected);

		Singleton.BIManager.LogEvent<BIManager.RESOURCE_COLLECT_BAEVENT>(BIManager.RESOURCE_COLLECT_BAEVENT.LOOT_CART,
			"GOLD_AMOUNT", lootCartData.goldCollected.ToString(),
			"MANA_AMOUNT", lootCartData.manaCollected.ToString());

		// The cart leaves only when both resources fit entirely; a zero amount with zero free
		// space also counts as fitting.
		if (quanityOfGoldToCollect <= freeGoldSpace && quanityOfManaToCollect <= freeManaSpace)
		{
			_notificationButton.GetComponent<LootCartNotificationControl>().OnSelected(false);
			_notificationButton.GetComponent<LootCartNotificationControl>().Hide(0.2f);

			// Restarts the wait that Update compares against _fHoursToShowLootCart.
			Singleton.DataManager.ProfileManager.Writer.SetLastLootCartSeenTimestamp(Singleton.TimeMachine.GetRealUtcTime());

			Singleton.DataManager.ProfileManager.Writer.SetLootCartShowed(false);
			Usefull.Request.PostShowLootCart(false, Singleton.DataManager.ProfileManager.Viewer.GetLastLootCartSeenNixTimestamp(), null, null);

			_lootCartState = LootCartState.MOVE_TO_OUSIDE;

			resources.GetComponent<BaseGraphicControl>().Hide(0.2f);
		}
		else
		{
			// On a partial collection the cart stays parked with its notification.
			_notificationButton.GetComponent<LootCartNotificationControl>().OnSelected(false);
		}
        // Set on every collection that passes the full-storage check, so the next collection adds
        // only production from now on to whatever was left.
        Singleton.DataManager.ProfileManager.Writer.SetLastLootCartCollectedTimestamp(Singleton.TimeMachine.GetRealUtcTime());

        Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
    }

	void SpawnFlyParticleText(string textToShow, ResourceManager.ResourceType resType)
	{
		// The prefab is loaded from Resources by path on each call.
		GameObject flyParticle = (GameObject)(Instantiate(Resources.Load("Prefabs/GUI/Controls/TextParticle")));

		MainSceneLayout mainSceneLayout = FindObjectOfType<MainSceneLayout>();
		flyParticle.transform.parent = mainSceneLayout.transform;

		// Starts at the cart's screen position, parented under the main scene layout.
		flyParticle.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(gameObject.transform.position);

		flyParticle.GetComponent<TextParticle>().StartFlyEffect(textToShow, resType, gameObject);
	}

	public void SetParallaxInfluence(Vector3 Parallax)
	{
		// Adds to the running offset rather than replacing it; Update and the END phase read its
		// x.
		_parallax += Parallax;
	}
}
