/*
 * Keeps the player's active consumables in a list, one entry per UID, each holding a quantity.
 * AddConsumable either creates an entry through the factory and activates it, or raises an
 * existing entry's quantity. UseConsumable lowers the quantity, raises the count-changed event,
 * and deactivates and removes the entry when it reaches zero. Timed consumables spend one unit
 * each time their timer runs out and restart while units remain. Shop data objects read quantities
 * and remaining time live through the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ConsumableManager 
{
	public enum EConsumableType {
		USABLE,
		TIMED,
		INAPP
	}
	
	public delegate void OnConsumableCountChangedDelegate(string consumableUID, int quantity);
	public delegate void OnConsumableUsedDelegate(string consumableUID);
	
	public List<ConsumableBase> _consumables = new List<ConsumableBase>();
	
	public event OnConsumableCountChangedDelegate 	OnConsumableCountChanged 	= delegate {};
	public event OnConsumableUsedDelegate 		OnConsumableUsed 			= delegate {};
	
	/// <summary>
	/// Only these four UIDs count as boosters. Any other UID, unknown ones included, returns false.
	/// </summary>
	public bool IsThisConsumableABooster(string consumableUID) {
		switch(consumableUID) {
		case "conShieldX3":
		case "conShieldX5":
		case "conGoldenOrb":
		case "conScoreBoost":
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Maps a UID to its consumable class and amount, for example shield packs of 3 or 5 or an XP
	/// boost of 7200 seconds.
	/// </summary>
	public static ConsumableBase CreateConsumable(string consumableUID) {
		switch(consumableUID) {
		case "conReviveX5":
			return new ConsumableRevive(consumableUID,5);
		case "conReviveX10":
			return new ConsumableRevive(consumableUID,10);
		case "conReviveX25":
			return new ConsumableRevive(consumableUID,25);
		case "conShieldX3":
			return new ConsumableShield(consumableUID,3);
		case "conShieldX5":
			return new ConsumableShield(consumableUID,5);
		case "conXPBoostX2":
			return new ConsumableXPBooster(consumableUID,7200f);
		case "conScoreBoost":
			return new ConsumableScoreBooster(consumableUID);
		case "conGoldenOrb":
			return new ConsumableNotImplemented(consumableUID);
		}
		// UIDs without a case here, such as those that exist only as shop data, produce null, and
		// AddConsumable then does nothing.
		return null;
	}
	
	/// <summary>
	/// Profile refreshes reload the list, and profile saves call the sync handler. The finalizer
	/// removes both hooks.
	/// </summary>
	public void Initialize() {
		LoadConsumablesFromProfile();
		Singleton.DataManager.ProfileManager.OnCollectProfileJSONDataToSave += SyncConsumableDataWithProfileData;
		Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;;
	}
	
	/// <summary>
	/// The hooks are only removed while the singleton is still valid.
	/// </summary>
	~ConsumableManager() {

		if (Singleton.IsValid) {
			Singleton.DataManager.ProfileManager.OnCollectProfileJSONDataToSave -= SyncConsumableDataWithProfileData;
			Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;;
		}
	}
	
	private void OnProfileDataRefresh(PlayerJSONProfile profileData) {
		LoadConsumablesFromProfile();
	}
	
	private void LoadConsumablesFromProfile() {

	}
	
	private void SyncConsumableDataWithProfileData(PlayerJSONProfile profileData) {
	}
	
	
	/// <summary>
	/// Linear search by UID. Null means the player holds none.
	/// </summary>
	public ConsumableBase GetConsumable(string consumableUID) {
		foreach(ConsumableBase consumable in _consumables) {
			if(consumable.UID == consumableUID)
				return consumable;
		}
		return null;
	}
	
	public int GetConsumableQuantity(string consumableUID) {
		ConsumableBase consumable = GetConsumable(consumableUID);
		if(consumable == null) {
			// Revive UIDs report 1 even when no entry exists. All other missing UIDs report 0.
			switch(consumableUID) {
			case "conReviveX5":
			case "conReviveX10":
			case "conReviveX25":
				return 1;
			default:
				return 0;
			}
		}
		
		return consumable.Quantity;
	}
	
	
	public void UseConsumable(string consumableUID) {
		ConsumableBase consumable = GetConsumable(consumableUID);
		if(consumable == null)
			return;
		
		consumable.UseConsumable();
		
		OnConsumableCountChanged(consumableUID, consumable.Quantity);
		
		// The count-changed event has already fired with 0 before the entry is deactivated and
		// dropped.
		if(consumable.Quantity == 0) {
			consumable.Deactivate();
			_consumables.Remove(consumable);
			consumable = null;
		}
	}
	
	public void AddConsumable(PriceBonusData pbd) {
		if(pbd == null)
			return;
		
		if(pbd.UID == null)
			return;
		
		AddConsumable(pbd.UID);
	}
	
	/// <summary>
	/// A second add of an existing UID goes through that class's AddConsumable, so shields grow by
	/// their pack size and other types by one.
	/// </summary>
	public void AddConsumable(string consumableUID) {
		ConsumableBase consumable = GetConsumable(consumableUID);
		if(consumable == null) {
			consumable = CreateConsumable(consumableUID);
			if(consumable == null)
				return;
			_consumables.Add(consumable);
			// Activate runs only for a newly created entry, after it is in the list, so
			// consumables that call back into the manager can find themselves.
			consumable.Activate();
		}
		else
			consumable.AddConsumable();
		
		OnConsumableCountChanged(consumableUID, consumable.Quantity);
	}
	
	/// <summary>
	/// Revive, shield, score and orb UIDs are USABLE, the XP boost is TIMED, and two in-app UIDs
	/// have shop data with no matching consumable class. Unknown UIDs give null.
	/// </summary>
	public ConsumableShopData GetConsumableShopData(string consumableUID) {
		switch(consumableUID) {
		case "conReviveX5":
		case "conReviveX10":
		case "conReviveX25":
			return new ConsumableShopData(consumableUID, EConsumableType.USABLE);
		case "conShieldX3":
		case "conShieldX5":
		case "conScoreBoost":
		case "conGoldenOrb":
			return new ConsumableShopData(consumableUID, EConsumableType.USABLE);
		case "conXPBoostX2":
			return new ConsumableShopData(consumableUID, EConsumableType.TIMED);
		case "conReviveInstant":
		case "conXPUltimate":
			return new ConsumableShopData(consumableUID, EConsumableType.INAPP);
		default:
			return null;
		}
	}
	
	public abstract class ConsumableBase {
		public string UID = string.Empty;
		
		public ConsumableBase(string consumableUID, EConsumableType type) {
			UID = consumableUID;
			// A new consumable starts at one; further copies raise it through AddConsumable. A shield
			// pack holds as many uses as its shields.
			Quantity = 1;
			Type = type;
		}
		
		public int Quantity { get; protected set; }
		public EConsumableType Type { get; private set;}
		
		public virtual void Activate(){}
		public virtual void Deactivate(){
		}
		/// <summary>
		/// Every use goes through the manager's OnConsumableUsed event.
		/// </summary>
		public virtual void UseConsumable() {
			Quantity--;
			Singleton.ConsumableManager.OnConsumableUsed(UID);
		}
		
		public virtual void AddConsumable() {
			Quantity++;
		}
		
		public virtual float GetRemainingTime() {
			return 0f;
		}
		
	}
	
	
	/// <summary>
	/// Spends one unit each time the timer runs out. _duration keeps the full period, while
	/// _timeToCount is replaced by the remaining seconds on activation.
	/// </summary>
	public class ConsumableTimedBase : ConsumableBase {
		
		private float _timeToCount;
		private float _duration;
		private Timer _timer;
		private DateTime _endTime;
		
		public ConsumableTimedBase(string consumableUID, float timeToCount) : base(consumableUID, EConsumableType.TIMED) {
			_timeToCount = timeToCount;
			_duration = timeToCount;
			// The first period ends this many seconds after construction in real UTC time, not
			// after activation.
			_endTime = Singleton.TimeMachine.GetRealUtcTime().AddSeconds(_timeToCount);
		}
		
		public override void Activate ()
		{
			base.Activate ();
			_timer = new Timer();
			_timer.OnTimeElapsed += OnTimeElapsed;
			
			// If the end time has already passed, one unit is spent at once. Otherwise the timer
			// runs only for the seconds that are left.
			if(_endTime < Singleton.TimeMachine.GetRealUtcTime()) {
				OnTimeElapsed();
			}
			else {
				_timeToCount = GetRemainingTime();
				
				_timer.Start(_timeToCount);
			}
			
		}
		
		/// <summary>
		/// Each expiry spends one unit through the manager. A booster holding 2 units of 7200 s
		/// drops to 1 and restarts for 7200 s, then drops to 0 and is removed.
		/// </summary>
		private void OnTimeElapsed() {
			Singleton.ConsumableManager.UseConsumable(UID);
			if(Quantity > 0) {
				_endTime = Singleton.TimeMachine.GetRealUtcTime().AddSeconds(_duration);
				_timer.Start(_duration);
			}
		}
		
		/// <summary>
		/// Negative once the end time has passed.
		/// </summary>
		public override float GetRemainingTime ()
		{
			return (float)(_endTime - Singleton.TimeMachine.GetRealUtcTime()).TotalSeconds;
		}
		
		public override void Deactivate ()
		{
			base.Deactivate ();
			// Unhooking stops a removed entry from spending units again when its timer fires.
			_timer.OnTimeElapsed -= OnTimeElapsed;
			
		}
	}
	
	public class ConsumableNotImplemented : ConsumableBase {
		
		public ConsumableNotImplemented(string consumableUID) : base(consumableUID, EConsumableType.USABLE){}
		
		public override void Activate ()
		{
			base.Activate ();
		}
		
		public override void UseConsumable ()
		{
			base.UseConsumable ();
		}
		
		public override void AddConsumable ()
		{
			base.AddConsumable ();
		}
	}
	
	public class ConsumableShield : ConsumableBase {
		
		private int _shieldVal;
		
		public ConsumableShield(string consumableUID, int shieldVal) : base(consumableUID, EConsumableType.USABLE) 
		{
			_shieldVal = shieldVal;
			Quantity = shieldVal;
		}
		
		public override void UseConsumable ()
		{
			base.UseConsumable ();
		}
		
		/// <summary>
		/// Each extra pack adds its full size, so two conShieldX3 packs give 6.
		/// </summary>
		public override void AddConsumable ()
		{
			Quantity += _shieldVal;
		}
		
	}
	
	public class ConsumableRevive : ConsumableBase {
		
		public ConsumableRevive(string consumableUID, int reviveCharges) : base(consumableUID, EConsumableType.USABLE) 
		{
		}
		
		public override void Activate ()
		{
			base.Activate ();
			// Activation spends one unit at once through the manager. Because AddConsumable
			// activates only new entries, this happens on a revive's first add.
			Singleton.ConsumableManager.UseConsumable(UID);
		}
		
		public override void UseConsumable ()
		{
			base.UseConsumable ();
		}
		
	}
	
	
	public class ConsumableXPBooster : ConsumableTimedBase {
		public ConsumableXPBooster(string consumableUID, float time) : base(consumableUID, time) {
		}
		public override void Activate ()
		{
			base.Activate ();
		}
		public override void Deactivate ()
		{
			base.Deactivate ();
		}
	}
	
	public class ConsumableScoreBooster : ConsumableBase {
		public class ScoreBoosterUsedEvent {
		}
		
		public ConsumableScoreBooster(string consumableUID) : base(consumableUID, EConsumableType.USABLE) {}
		
		public override void UseConsumable ()
		{
			base.UseConsumable ();
			// Every use also raises a score-booster event for listeners.
			Singleton.SiEventManager.RaiseSiEvent(new ScoreBoosterUsedEvent());
		}
	}
	
	/// <summary>
	/// Shop entry for a UID. Quantity is read from the manager each time it is accessed, so it
	/// follows adds and uses.
	/// </summary>
	public class ConsumableShopData {
		public string UID;
		public EConsumableType Type;
		
		private ConsumableBase _consumable;
		
		public ConsumableShopData(string uid, EConsumableType type) {
			UID = uid;
			Type = type;
			
			if(Type == EConsumableType.TIMED) {
				_consumable = Singleton.ConsumableManager.GetConsumable(UID);
			}
		}
		
		public int Quantity {
			get { return Singleton.ConsumableManager.GetConsumableQuantity(UID); }
		}
		
		public float TimeToEnd {
			get {
				if(Type != EConsumableType.TIMED)
					return 0f;
				
				// A timed consumable bought after this object was built is looked up on first
				// access. Without an entry, 0 is returned.
				if(_consumable == null) {
					_consumable = Singleton.ConsumableManager.GetConsumable(UID);
					if(_consumable == null)
						return 0f;
				}
				
				return _consumable.GetRemainingTime();
			}
		}
	}
}
