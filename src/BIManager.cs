/*
 * Sends analytics events to every registered BI backend. The constructor creates the Flurry and
 * GameAnalytics wrappers and a TransactionTracker, but the wrappers join biWrappers only when
 * Initialize calls StartSession, so events logged earlier go nowhere. Each LogEvent overload turns
 * the enum value into its member name and passes it, with an optional string dictionary, to each
 * wrapper in turn. Timed events go to the Flurry wrapper alone.
 */
using System.Collections.Generic;
using UnityEngine;
using static DataManager;

public class BIManager
{
	/// <summary>
	/// Kept in its own field because StartEvent and EndEvent call it directly, bypassing the list.
	/// </summary>
	private FlurryPluginWrapper _flurryBAImplementation;
	private GameAnalyticsWrapper _GAImplementation;

	/// <summary>
	/// Empty until StartSession runs, and ForEach over an empty list makes every LogEvent overload
	/// a no-op.
	/// </summary>
	private List<BIWrapper> biWrappers;
	
	/// <summary>
	/// Created in the constructor but set up only by Initialize; it is exposed so other code can
	/// subscribe to completed transactions.
	/// </summary>
	TransactionTracker _transactionTracker;
	public TransactionTracker TransactionTracker
	{
		get { return _transactionTracker;}
	}

	public 	BIManager()
	{
		biWrappers = new List<BIWrapper>();

		_flurryBAImplementation = new FlurryPluginAndroid();
		_GAImplementation = new GameAnalyticsWrapper();
		_transactionTracker = new TransactionTracker();
		
	}
	
	/// <summary>
	/// Each call appends both wrappers again, so calling it twice would deliver every event twice.
	/// </summary>
	public void Initialize()
	{
		_transactionTracker.Initialize();
		StartSession();


	}

	private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
	}

	void StartSession()
	{
		// Only the Flurry session is started here; the GameAnalytics wrapper is added without a
		// start call.
		_flurryBAImplementation.StartSession("YOUR_FLURRY_API_KEY");

		biWrappers.Add(_flurryBAImplementation);
		biWrappers.Add(_GAImplementation);



	}

	/// <summary>
	/// ToString yields the enum member name; for example, GAME_LAUNCH_FLOW_BAEVENT.GAME_START is
	/// sent as GAME_START.
	/// </summary>
	public void LogEvent<T>(T eventToLog) where T : struct
	{
		biWrappers.ForEach(biWrapper => 
		                   {
			biWrapper.LogEvent (eventToLog.ToString ());
		});

	}

	/// <summary>
	/// Logs the event with a single parameter.
	/// </summary>
	/// <param name="eventToLog">Event to log.</param>
	/// <param name="parameterName">Parameter name.</param>
	/// <param name="parameterValue">Parameter value.</param>
	/// <typeparam name="T">The type of the 1st parameter.</typeparam>
	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue) where T : struct
	{
		// Dictionary.Add throws on a null key, so parameterName must be given here.
		var parametersDict = new Dictionary<string, string>();
		parametersDict.Add(parameterName, parameterValue);

		biWrappers.ForEach(biWrapper => 
		                   {
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict);
		});
	}

	/// <summary>
	/// Logs the event with an optional parameter (skipped when its name is null) and a value.
	/// </summary>
	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue, int value) where T : struct
	{
		// One dictionary is built and shared by all wrappers. For example, (evt, null, null, 5)
		// sends only value=5, while passing "value" as parameterName would make the second Add
		// throw on the duplicate key.
		var parametersDict = new Dictionary<string, string>();
		if (parameterName != null)
			parametersDict.Add(parameterName, parameterValue);
		parametersDict.Add("value", value.ToString());

		biWrappers.ForEach(biWrapper => biWrapper.LogEvent(eventToLog.ToString(), parametersDict));
	}

	/// <summary>
	/// Logs the event with 2 parameters.
	/// </summary>
	/// <param name="eventToLog">Event to log.</param>
	/// <param name="parameterName">Parameter name.</param>
	/// <param name="parameterValue">Parameter value.</param>
	/// <param name="parameterName2">Parameter name2.</param>
	/// <param name="parameterValue2">Parameter value2.</param>
	/// <typeparam name="T">The event type.</typeparam>
	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue, string parameterName2, string parameterValue2) where T : struct
	{
		// The two names must be non-null and different, since Add throws on a null or duplicate
		// key.
		var parametersDict = new Dictionary<string, string>();
		parametersDict.Add(parameterName, parameterValue);
		parametersDict.Add(parameterName2, parameterValue2);

		biWrappers.ForEach(biWrapper => 
		                   {
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict);
		});

	}

	/// <summary>
	/// Logs the event with 3 parameters.
	/// </summary>
	/// <param name="eventToLog">Event to log.</param>
	/// <param name="parameterName">Parameter name.</param>
	/// <param name="parameterValue">Parameter value.</param>
	/// <param name="parameterName2">Parameter name2.</param>
	/// <param name="parameterValue2">Parameter value2.</param>
	/// <param name="parameterName3">Parameter name3.</param>
	/// <param name="parameterValue3">Parameter value3.</param>
	/// <typeparam name="T">The event type.</typeparam>
	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue, 
	                        string parameterName2, string parameterValue2,
	                        string parameterName3, string parameterValue3) where T : struct
	{
		// All three names must be non-null and distinct, for the same reason as above.
		var parametersDict = new Dictionary<string, string>();
		parametersDict.Add(parameterName, parameterValue);
		parametersDict.Add(parameterName2, parameterValue2);
		parametersDict.Add(parameterName3, parameterValue3);

		biWrappers.ForEach(biWrapper => 
		                   {
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict);
		});
	}

	/// <summary>
	/// StartEvent passes true with the name, and EndEvent closes the event by that same name, so
	/// both must be given the same enum value.
	/// </summary>
	public void StartEvent<T>(T eventToStart) where T : struct
	{
		_flurryBAImplementation.LogEvent(eventToStart.ToString(), true);
	}

	public void EndEvent<T>(T eventToEnd) where T : struct
	{
		_flurryBAImplementation.EndTimedEvent(eventToEnd.ToString());
	}

	/// <summary>
	/// Members are reported by name through ToString, so renaming a member changes the reported
	/// event, while reordering does not.
	/// </summary>
	public enum AMMO_PRODUCED_BAEVENT
	{
		AMMO_PRODUCED_BIG,
		AMMO_PRODUCED_FAST,
		AMMO_PRODUCED_CLUSTER,
		AMMO_PRODUCED_SPONGE,
		AMMO_PRODUCED_CHAIN,
		AMMO_PRODUCED_ROCKET,
		AMMO_PRODUCED_DELAY_CLUSTER,
		AMMO_PRODUCED_FIRE,
		AMMO_PRODUCED_BOOMERANG,
		AMMO_PRODUCED_CARPET,
	}

	public enum AMMO_UPGRADE_BAEVENT
	{
		AMMO_UPGRADE_BIG,
		AMMO_UPGRADE_FAST,
		AMMO_UPGRADE_CLUSTER,
		AMMO_UPGRADE_SPONGE,
		AMMO_UPGRADE_CHAIN,
		AMMO_UPGRADE_ROCKET,
		AMMO_UPGRADE_DELAY_CLUSTER,
		AMMO_UPGRADE_FIRE,
		AMMO_UPGRADE_BOOMERANG,
		AMMO_UPGRADE_CARPET,
	}

	public enum AMMO_USED_BAEVENT
	{
		AMMO_USED_BIG,
		AMMO_USED_FAST,
		AMMO_USED_CLUSTER,
		AMMO_USED_SPONGE,
		AMMO_USED_CHAIN,
		AMMO_USED_ROCKET,
		AMMO_USED_DELAY_CLUSTER,
		AMMO_USED_FIRE,
		AMMO_USED_BOOMERANG,
		AMMO_USED_CARPET,
	}
	
	public enum BAD_CONNECTION_BAEVENT
	{
		BAD_CONNECTION_OCCURED,
	}
	
	public enum ERROR_STATE_BAEVENT
	{
		TWO_SCENES_LOADED_AT_THE_SAME_TIME,
	}
	
	/// <summary>
	/// GAME_START is logged when the shared scene load begins, and LOADING_FINISHED just before the
	/// first scene change.
	/// </summary>
	public enum GAME_LAUNCH_FLOW_BAEVENT
	{
		GAME_START,
		LOADING_FINISHED,
		TUTORIAL_STARTED,
		TUTORIAL_USERNAME_SHOW,
		TUTORIAL_USERNAME_ENTERED,
		TUTORIAL_USERNAME_ACCEPTED,
		TUTORIAL_USERNAME_REJECTED,
		TUTORIAL_ROOM_START,
		TUTORIAL_ROOM_PLACED,
		TUTORIAL_ROOM_FINISH_NOW,
		TUTORIAL_ROOM_2_START,
		TUTORIAL_ROOM_2_PLACED,
		TUTORIAL_AMMO_FORGE,
		TUTORIAL_AMMO_FINISH_NOW,
		TUTORIAL_AMMO_DONE,
		TUTORIAL_MAP,
		TUTORIAL_GRAYSON_SHOW,
		TUTORIAL_SHOT,
		TUTORIAL_FINISH_BATTLE,
		TUTORIAL_CASTLE_AFTER_BATTLE,
	}
	
	public enum POPUP_OPENED_BAEVENT
	{
		MESSAGE,
		SHOP,
		USERNAME,
		AMMO_STORAGE,
		ARMORY,
		INFO,
		FIND_USER,
		BATTLE_SUMMARY,
		LABORATORY,
		CATAPULT_WORKSHOP,
		UPGRADE,
		CANTOR,
		NOTIFICATION,
		MAP_SLOT_CONTEXT,
		PROFILE,
		DEBUG,
		DEFENCE_RAPORT
	}
	
	public enum RECEIPT_VALIDATION_BAEVENT
	{
		RECEIPT_VALIDATION_ERROR,
		RECEIPT_VALID,
		RECEIPT_NOT_VALID,
		RECEIPT_NOT_VALID_LOCAL,
		RECEIPT_TRANSCATION_ERROR,
		RECEIPT_ERROR,
	}
	
	public enum RESOURCE_COLLECT_BAEVENT
	{
		LOOT_CART,
		ATTACK_LOOT,
		MAP_GEMS,
	}
	
	public enum ROOM_UPGRADE_BAEVENT
	{
		UPGRADE_BASE_ROOM,
		UPGRADE_THRONE,
		UPGRADE_ARCHER,
		UPGRADE_CANNON,
		UPGRADE_TAX_COLLECTOR,
		UPGRADE_TREASURY_VAULT,
		UPGRADE_ALCHEMICAL_WORKSHOP,
		UPGRADE_MANA_POTION_STORAGE,
		UPGRADE_BUILDER,
		UPGRADE_ARMORY,
		UPGRADE_AMMO_STORAGE,
		UPGRADE_CATAPULT_WORKSHOP,
		UPGRADE_LABORATORY,
		UPGRADE_ACADEMY_OF_MAGIC,
		UPGRADE_EMPTY_ROOM,
		UPGRADE_FORTIFICATIONS_WALL_LEFT,
		UPGRADE_FORTIFICATIONS_WALL_RIGHT,
		UPGRADE_FORTIFICATIONS_ROOFTOP_LEFT,
		UPGRADE_FORTIFICATIONS_ROOFTOP_RIGHT,
		UPGRADE_FORTIFICATIONS_ROOF,
		UPGRADE_FORTIFICATIONS_ROOM_LEFT,
		UPGRADE_FORTIFICATIONS_ROOM_RIGHT,
		UPGRADE_FORTIFICATIONS_TOWER_LEFT,
		UPGRADE_FORTIFICATIONS_TOWER_RIGHT,
		UPGRADE_FORTIFICATIONS_BRIDGE_LEFT,
		UPGRADE_FORTIFICATIONS_BRIDGE_RIGHT,
		UPGRADE_FORTIFICATIONS_COPING,
		UPGRADE_FORTIFICATIONS_ROOF1,
		UPGRADE_FORTIFICATIONS_BIGTOWER,
		
		// defense modules
		UPGRADE_DEFENCE_FIELD_SPEED,
		
		UPGRADE_SHOOTING_HOMING_MISSILE,
		UPGRADE_SHOOTING_ANTI_ALTILERY,
		UPGRADE_SHOOTING_LASER_RAY,
		
		UPGRADE_EXPLORER,
	}
	
	public enum SCENE_ENTER_BAEVENT
	{
		MAP_SCENE
	}
	
	public enum THRONE_ROOM_LEVEL_REACHED_BAEVENT
	{
		THRONE_ROOM_UPGRADE
	}
	
	public enum TRANSACTION_BAEVENT
	{
		SHOP_ITEM_ROOM,
		SHOP_ITEM_INAPP,
		SHOP_ITEM_EXCHANGE,
		INSTANT_FINISH_UPGRADE,
		INSTANT_FINISH_PRODUCTION,
		INSTANT_FINISH_RESEARCH,
		ROOM_UPGRADE,
		AMMO_PRODUCTION,
		AMMO_RESEARCH, 
		CLOUD_REVEAL,
		SEARCH_PLAYER,
		PRODUCTION_BOOST,
		BOOST_AMMO_PRODUCTION_FOR_AD_WATCH,
	}
	
	public enum USER_ATTACK_BAEVENT
	{
		ATTACK_FROM_MAP,
		ATTACK_FROM_REVENGE,
		ATTACK_FROM_SCOUT
	}
	
	public enum USER_ATTACK_RESULT_BAEVENT
	{
		ATTACK_WON,
		ATTACK_LOST,
	}



}
