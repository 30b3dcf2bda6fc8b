/*
 * Keeps track of the player's castle resources and of the loot taken during a battle or scout
 * level. Initialize subscribes handlers to scene, castle and replay events, and OnDestroy removes
 * them. Once all managers of a battle or scout level are initialised, the enemy's gold and mana
 * are spread over its storage rooms. The amounts that can be stolen and the player's stock and
 * capacity are then cached, and each later loot call updates the counters and raises OnLootChange.
 * Adding, removing or refreshing the player's gold and mana ends by spreading the new total over
 * the storage rooms, smallest capacity first.
 */
using UnityEngine;
using System.Collections.Generic;
using static DataManager;
using System.Linq;

/// <summary>
/// Handles controlling resources in the players castle ( gold, mana, food etc)
/// </summary>
public class ResourceManager
{

    #region EVENTS AND DELEGATES

    /// <summary>
    /// Listeners receive the player's displayed gold and mana, what is still stealable, the totals
    /// looted so far, and the room and amount of the latest loot. The room is null and the amount 0
    /// for the initial update and for steal-all.
    /// </summary>
    public delegate void ChangeLootData(
        int playerGold,
        int playerMana,
        int goldToLoot,
        int manaToLoot,
        int goldLooted,
        int manaLooted,
        BaseRoomBattle roomRef,
        int resourcesLootedFromRoom);
    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check while nothing is
    /// subscribed.
    /// </summary>
    public event ChangeLootData OnLootChange = delegate { };

    public delegate void ResourceRoomCollected(BaseResourceProductionRoomEdit productionRoomRef);
    public event ResourceRoomCollected OnResourceRoomCollected = delegate { };

    public delegate void ResourceCountChanged();
    public event ResourceCountChanged OnResourceCountChanged = delegate { };

    #endregion

    #region CONSTANTS
    private const float RESOURCE_PERCENTAGE_TO_STEAL = 0.3f;
    public enum ResourceType { NOT_SET, GOLD, MANA, DARK_MANA, RUBY, THRONE }
	
    #endregion

    #region MEMBER VARIABLES

    private int _iGoldLooted;
    private int _iManaLooted;

    /// <summary>
    /// A snapshot of the player's own stock and capacity, taken when the battle level starts; loot
    /// displays are computed against this snapshot, not against live values.
    /// </summary>
    private int _iPlayerGold;
    private int _iPlayerMana;
    private int _iPlayerGoldCapacity;
    private int _iPlayerManaCapacity;
    /// <summary>
    /// Everything the enemy castle could lose: its stored amount plus what sits in its production
    /// rooms.
    /// </summary>
    private int _iGoldToSteal;
    private int _iManaToSteal;

    #endregion

    #region PROPERTIES


    public int GoldLooted 
    { 
        get { return _iGoldLooted; }
        private set { _iGoldLooted = value; }
    }
    
    public int ManaLooted 
    { 
        get { return _iManaLooted; }
        private set { _iManaLooted = value; }
    }

    public int GoldToSteal
    {
        get
        {
            return _iGoldToSteal;
        }
    }

    public int ManaToSteal
    {
        get
        {
            return _iManaToSteal;
        }
    }

    #endregion


    #region ILEVELSTATIC IMPLEMENTATION

    /// <summary>
    /// Acts only in battle or scout scenes, at the phase where all level managers are initialised.
    /// Looted counters are reset first, so the initial update shows zero loot.
    /// </summary>
    void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        if ((sceneType == ScenesManager.ESceneType.SCENE_BATTLE) || (sceneType == ScenesManager.ESceneType.SCENE_SCOUT))
        {
            if (phase == ScenesManager.LevelStatePhase.ON_ALL_LEVEL_MANAGERS_INIT)
            {
                ResetLootedResources();
                
                // These amounts are read before the redistribution below, so the stealable total
                // uses the full stored figure even when distribution caps it at storage capacity.
                int iGoldAvailable = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeQuantity("GOLD");
                int iManaAvailable = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeQuantity("MANA");
                DistributeEnemyResourcesEvenlyAcrossStorages(ResourceType.GOLD, iGoldAvailable);
                DistributeEnemyResourcesEvenlyAcrossStorages(ResourceType.MANA, iManaAvailable);

                int iGoldPotential = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeTotalQuantityInProductionRooms("GOLD");
                int iManaPotential = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetResourceTypeTotalQuantityInProductionRooms("MANA");

                _iGoldToSteal = iGoldPotential + iGoldAvailable;
                _iManaToSteal = iManaPotential + iManaAvailable;

                // These go through the Singleton instance rather than this, so the values come
                // from whichever ResourceManager the singleton holds.
                _iPlayerGold = Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceType.GOLD);
                _iPlayerMana = Singleton.ResourceManager.GetQuantityOfResourceOfType(ResourceType.MANA);

                _iPlayerGoldCapacity = Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceType.GOLD);
                _iPlayerManaCapacity = Singleton.ResourceManager.GetStorageCapacityOfResourceOfType(ResourceType.MANA);
                // Unlike later updates, this one does not cap the player's totals at capacity;
                // with zero loot they equal the current stock.
                OnLootChange(_iPlayerGold + _iGoldLooted, _iPlayerMana + _iManaLooted, _iGoldToSteal - _iGoldLooted, _iManaToSteal - _iManaLooted, _iGoldLooted, _iManaLooted, null, 0);
            }
        }
    }
    #endregion

    public void ResetLootedResources()
    {
        _iGoldLooted = 0;
        _iManaLooted = 0;
    }

    /// <summary>
    /// A null room makes the call do nothing, with no event raised. Only GOLD and MANA add to the
    /// counters; any other type still raises OnLootChange with unchanged totals. While a replay is
    /// recording, the amount is logged at the room's position.
    /// </summary>
    public void AddLootedResources(int resorucesToLoot, ResourceType resourceType, BaseRoomBattle roomRef)
    {
        if (roomRef == null)
            return;

        if (resourceType == ResourceType.GOLD)
        {
            _iGoldLooted += resorucesToLoot;
            if (Singleton.ReplayManager.IsRecording)
                RegisterResourceEvent(0, resorucesToLoot, roomRef.transform.position);
        }
        else if (resourceType == ResourceType.MANA)
        {
            _iManaLooted += resorucesToLoot;
            if (Singleton.ReplayManager.IsRecording)
                RegisterResourceEvent(resorucesToLoot, 0, roomRef.transform.position);
        }
        // Displayed totals are capped at the capacity snapshot. Example: 900 gold, capacity 1000
        // and 300 looted displays 1000.
        int iGoldAvailable = Mathf.Min(_iPlayerGold + _iGoldLooted, _iPlayerGoldCapacity);
        int iManaAvailable = Mathf.Min(_iPlayerMana + _iManaLooted, _iPlayerManaCapacity);
        OnLootChange(iGoldAvailable, iManaAvailable, _iGoldToSteal - _iGoldLooted, _iManaToSteal - _iManaLooted, _iGoldLooted, _iManaLooted, roomRef, resorucesToLoot);
    }

    public void StealAllResources()
    {
        // Loot is set to the full stealable totals, and the event reports nothing left to steal.
        _iGoldLooted = _iGoldToSteal;
        _iManaLooted = _iManaToSteal;
        int iGoldAvailable = Mathf.Min(_iPlayerGold + _iGoldLooted, _iPlayerGoldCapacity);
        int iManaAvailable = Mathf.Min(_iPlayerMana + _iManaLooted, _iPlayerManaCapacity);
        OnLootChange(
            iGoldAvailable,
            iManaAvailable,
            0,
            0,
            _iGoldLooted,
            _iManaLooted,
            null,
            0);
    }

    /// <summary>
    /// The parameter order is mana, then gold; callers pass 0 for the resource not looted.
    /// </summary>
    private void RegisterResourceEvent(int manaStolen, int goldStolen, Vector3 roomPos)
    {
        ReplayManager.ResourceReplayEvent resourceEvent = new ReplayManager.ResourceReplayEvent();
        resourceEvent.ResourceGold = goldStolen;
        resourceEvent.ResourceMana = manaStolen;
        resourceEvent.Position = roomPos;
        Singleton.ReplayManager.RegisterAndInitEvent(resourceEvent);
    }

    /// <summary>
    /// Moves the battle's looted gold and mana into the player's storage; any amount beyond the
    /// free space is dropped by AddResourceToStorage.
    /// </summary>
    public void CollectStolenResources()
    {
        AddResourceToStorage(ResourceType.GOLD, _iGoldLooted);
        AddResourceToStorage(ResourceType.MANA, _iManaLooted);
    }

    /// <summary>
    /// Writes the stealable totals into the replay data when a replay is being saved.
    /// </summary>
    private void OnCollectReplayDataToSave(ReplayDataManager.ReplayData replayData)
    {
        replayData.GoldToSteal = _iGoldToSteal;
        replayData.ManaToSteal = _iManaToSteal;
    }

    /// <summary>
    /// Goes thorought every storage room of a certain resource type and
    /// distributes the amount of resource evenly among them
    /// </summary>
    /// <param name="resType">Resoruce type to distribute ex: GOLD, MANA, etc</param>
    /// <param name="value">Value to be distributed among storage rooms</param>
    private void DistributeEnemyResourcesEvenlyAcrossStorages(ResourceType resType, int value)
    {
        // Works like DistributeValueEvenlyAcrossStorages, but on the enemy castle. It writes
        // Quantity straight into the storage room data instead of going through the castle writer,
        // and it raises no event. Capacity counts only rooms above level 0 that list this type,
        // and the value is first capped at that total.
        int iOriginalValue = value;
        if (Singleton.DataManager.CastleManager.EnemyCastleViewer.IsCastleDataValid())
        {
            List<CastleDataManager.CastleData.StorageRoomData> storageRooms = Singleton.DataManager.CastleManager.EnemyCastleViewer.GetStorageRoomsListForResourceType(resType);
            int iStorageCapacity = 0;

            for (int i = 0; i < storageRooms.Count; i++)
            {
                if (storageRooms[i].Level > 0)
                {
                    for (int j = 0; j < storageRooms[i].ResourcesList.Count; j++)
                    {
                        // Rooms are matched by the enum's name string against each resource
                        // entry's type.
                        if (storageRooms[i].ResourcesList[j].ResourceType == resType.ToString())
                        {
                            iStorageCapacity += Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[i].BalconomyId, storageRooms[i].Level, resType.ToString());
                        }
                    }
                }
            }

            //Make sure we dont add more resource than there is available storage

            if (iOriginalValue > iStorageCapacity)
                iOriginalValue = iStorageCapacity;

            //Sort list - smallest capacity first
            if (storageRooms.Count > 0)
                QuickSort(storageRooms, 0, storageRooms.Count - 1, resType);
            else
                return;

            for (int i = 0; i < storageRooms.Count; i++)
            {
                // Leftover from the integer division moves on to later rooms. Example: 10 over
                // three equal rooms stores 3, then 7/2 = 3, then 4.
                int iAmountToStore = (int)Mathf.Floor(iOriginalValue / (storageRooms.Count - i));

                int iSpillOver = 0;
                int iMaximumCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[i].BalconomyId, storageRooms[i].Level, resType.ToString());
                if (iMaximumCapacity <= iAmountToStore)
                    iSpillOver = iAmountToStore - iMaximumCapacity;

                for (int j = 0; j < storageRooms[i].ResourcesList.Count; j++)
                {
                    if (storageRooms[i].ResourcesList[j].ResourceType == resType.ToString())
                    {
                        storageRooms[i].ResourcesList[j].Quantity = iAmountToStore - iSpillOver; 
                    }
                }
                
                // Only what was actually stored (share minus spill) is subtracted, so any unplaced
                // amount carries on to the rooms still to come.
                iOriginalValue = iOriginalValue - iAmountToStore + iSpillOver;
            }
        }
    }

    /// <summary>
    /// Unsubscribes the same four handlers that Initialize adds, but only while Singleton.IsValid
    /// reports true.
    /// </summary>
    protected void OnDestroy()
    {
        if (Singleton.IsValid)
        {
            Singleton.CastleManager.OnCastleRoomEvent -= OnCastleRefresh;
            Singleton.ScenesManager.OnLevelStaticManagers -= OnLevelStaticManagers;
            Singleton.DataManager.ReplayData.OnCollectReplayDataToSave -= OnCollectReplayDataToSave;
            Singleton.DataManager.CastleManager.OnCastleDataRefresh -= OnCastleDataRefresh;
        }
    }

    /// <summary>
    /// None of the handlers run until this is called; nothing else in the class subscribes them.
    /// </summary>
    public void Initialize()
    {
        Singleton.CastleManager.OnCastleRoomEvent += OnCastleRefresh;
        Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
        Singleton.DataManager.ReplayData.OnCollectReplayDataToSave += OnCollectReplayDataToSave;
        Singleton.DataManager.CastleManager.OnCastleDataRefresh += OnCastleDataRefresh;
    }

    /// <summary>
    /// Obtains the free Space for a resource type in the player castle
    /// </summary>
    /// <param name="type">The Resource Type to obtain information about.</param>
    /// <returns>The space left for a resource type</returns>
    public int GetFreeSpaceOfResourceOfType(ResourceType type)
    {
        // The result can be negative when stock is above the counted capacity;
        // AddResourceToStorage clamps it at 0.
        return GetStorageCapacityOfResourceOfType(type) - GetQuantityOfResourceOfType(type);
    }

    /// <summary>
    /// Obtains the quantity for a resource type in the player castle
    /// </summary>
    /// <param name="type">The Resource Type to obtain information about.</param>
    /// <returns>The quantity for a resource type</returns>
    public int GetQuantityOfResourceOfType(ResourceType type)
    {
        // RUBY is read from the profile's hard currency. Every other type, including THRONE and
        // NOT_SET, is looked up in the castle data by its enum name.
        if (type == ResourceType.RUBY)
            return Singleton.DataManager.ProfileManager.Viewer.GetHard();
        else
            return Singleton.DataManager.CastleManager.Viewer.GetResourceTypeQuantity(type.ToString());
    }

    /// <summary>
    /// Obtains the storage capacity for a resource type in the player castle
    /// </summary>
    /// <param name="type">The Resource Type to obtain information about.</param>
    /// <returns>The storage capacity for a resource type</returns>
    public int GetStorageCapacityOfResourceOfType(ResourceType type)
    {
        // Returns 0 when castle data is invalid or when no room above level 0 lists this type. A
        // room that lists the type more than once adds its capacity once per entry.
        int iStorageCapacity = 0;
        if (Singleton.DataManager.CastleManager.Viewer.IsCastleDataValid())
        {
            List<CastleDataManager.CastleData.StorageRoomData> storageRooms = Singleton.DataManager.CastleManager.Viewer.GetStorageRoomsListForResourceType(type);
            for (int i = 0; i < storageRooms.Count; i++)
            {
                if (storageRooms[i].Level > 0)
                {
                    for (int j = 0; j < storageRooms[i].ResourcesList.Count; j++)
                    {
                        if (storageRooms[i].ResourcesList[j].ResourceType == type.ToString())
                        {
                            iStorageCapacity += Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[i].BalconomyId, storageRooms[i].Level, type.ToString());
                        }
                    }
                }
            }
        }
        return iStorageCapacity;
    }

    public void AddResourceToStorage(ResourceType resType, int quantity)
    {
        int iSpace = Mathf.Max(0, GetFreeSpaceOfResourceOfType(resType));

        // Example: with 800 free space, an incoming 1000 adds 800 and the rest is dropped.
        // Negative free space is raised to 0 first, so the add never becomes a removal.
        if (iSpace >= quantity)
            Singleton.DataManager.CastleManager.Writer.AddResourceQuantity(resType.ToString(), quantity);
        else
            Singleton.DataManager.CastleManager.Writer.AddResourceQuantity(resType.ToString(), iSpace); //Max Storage reached, ignore the rest
        
        //Distributed value
        DistributeValueEvenlyAcrossStorages(resType, Singleton.DataManager.CastleManager.Viewer.GetResourceTypeQuantity(resType.ToString()));
        // The profile is pushed only after the new castle total has been redistributed over the
        // storage rooms.
        Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
    }

    /// <summary>
    /// Removes a quantity of a resource from the player castle (if possible).
    /// The return value indicates if the operation was succesful (true) or not
    /// if the quanitity was incorrect (false).
    /// </summary>
    /// <param name="resourceType">Resource Type: gold/mana</param>
    /// <param name="iQuantity">The amount of resource to remove</param>
    /// <returns>
    /// True: the operation was successful.
    /// False: the operation was incorrect (since the quantity was incorrect).
    /// </returns>
    public bool RemoveResourceQuantity( ResourceType resourceType, int iQuantity )
    {
        // Rubies are spent through AddHardCurrency with a negative value, which also raises
        // OnResourceCountChanged and pushes the profile. Other types are written to the castle,
        // redistributed and pushed. A false result leaves everything unchanged.
        if (resourceType == ResourceType.RUBY)
        {
            if (iQuantity <= Singleton.DataManager.ProfileManager.Viewer.GetHard())
            {
                Singleton.ResourceManager.AddHardCurrency(-iQuantity);
                return true;
            }
            else
                return false;
        }
        else
        {

            if (iQuantity <= GetQuantityOfResourceOfType(resourceType))
            {
                Singleton.DataManager.CastleManager.Writer.AddResourceQuantity(resourceType.ToString(), -iQuantity);
                DistributeValueEvenlyAcrossStorages(resourceType, Singleton.DataManager.CastleManager.Viewer.GetResourceTypeQuantity(resourceType.ToString()));
                Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();

                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Goes thorought every storage room of a certain resource type and
    /// distributes the amount of resource evenly among them
    /// </summary>
    /// <param name="resType">Resoruce type to distribute ex: GOLD, MANA, etc</param>
    /// <param name="value">Value to be distributed among storage rooms</param>
    public void DistributeValueEvenlyAcrossStorages(ResourceType resType, int value)
    {
        // Caps the total at the capacity of rooms above level 0, sorts the rooms smallest capacity
        // first, and writes each room's share through the castle writer. OnResourceCountChanged
        // fires even when the castle data is invalid, but not when there are no storage rooms,
        // because that path returns early.
        int iOriginalValue = value;
        if (Singleton.DataManager.CastleManager.Viewer.IsCastleDataValid())
        {
            List<CastleDataManager.CastleData.StorageRoomData> storageRooms = Singleton.DataManager.CastleManager.Viewer.GetStorageRoomsListForResourceType(resType);

            int iStorageCapacity = GetStorageCapacityOfResourceOfType(resType);

            //Make sure we dont add more resource than there is available storage
            if (iOriginalValue > iStorageCapacity)
                iOriginalValue = iStorageCapacity;

            //Sort list - smallest capacity first
            if (storageRooms.Count>0)
                QuickSort(storageRooms, 0, storageRooms.Count - 1, resType);
            else
                return;

            for (int i = 0; i < storageRooms.Count; i++)
            {
                // Integer division already floors, so Mathf.Floor has no effect. Each room is
                // offered an equal share of what remains, and anything above its capacity returns
                // to the remainder for the larger rooms after it. Example: 300 over rooms of
                // capacity 50, 200 and 200 offers 100 and stores 50, then stores 250/2 = 125, then
                // stores 125.
                int iAmountToStore = (int)Mathf.Floor(iOriginalValue / (storageRooms.Count - i));

                int iSpillOver = 0;
                int iMaximumCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[i].BalconomyId, storageRooms[i].Level, resType.ToString());
                if (iMaximumCapacity <= iAmountToStore)
                    iSpillOver = iAmountToStore - iMaximumCapacity;

                Singleton.DataManager.CastleManager.Writer.SetResourcesInStorageRoom(resType.ToString(), iAmountToStore - iSpillOver, storageRooms[i]);

                iOriginalValue = iOriginalValue - iAmountToStore + iSpillOver;
            }
        }
        OnResourceCountChanged();
    }

    /// <summary>
    /// Sorts rooms by ascending capacity, looking capacity up on every comparison. Putting small
    /// rooms first lets the distribution loop push their overflow onto larger ones. The pivot is
    /// the capacity of the middle element, read once before partitioning.
    /// </summary>
    public static void QuickSort(List<CastleDataManager.CastleData.StorageRoomData> storageRooms, int left, int right, ResourceType resType)
    {
        int i = left;
        int j = right;

        //Variables used to find middle item
        CastleDataManager.CastleData.StorageRoomData middleItem = storageRooms[(left + right) / 2];
        int pivotCapacity = Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(middleItem.BalconomyId, middleItem.Level, resType.ToString());

        //Find pivot
        while (i < j)
        {
            //Find lower number starting from left
            for (; Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[i].BalconomyId, storageRooms[i].Level, resType.ToString()) < pivotCapacity; i++) ;


            //Find greater number starting from right
            for (; Singleton.DataManager.BalconomyManager.Viewer.GetRoomCapacity(storageRooms[j].BalconomyId, storageRooms[j].Level, resType.ToString()) > pivotCapacity; j--) ;
            
            //Swap elements if number is greater
            if (i <= j)
            {
                // After the swap, i and j step past the swapped pair, so scanning resumes inside
                // the remaining range.
                CastleDataManager.CastleData.StorageRoomData temp = storageRooms[i];
                storageRooms[i++] = storageRooms[j];
                storageRooms[j--] = temp;
            }
        }

        //call recurse
        if (left < j)
            QuickSort(storageRooms, left, j ,resType);
        if (i < right)
            QuickSort(storageRooms, i, right ,resType);
    }

    /// <summary>
    /// The value is signed: RemoveResourceQuantity passes a negative amount to spend rubies.
    /// </summary>
    public void AddHardCurrency(int value)
    {
        Singleton.DataManager.ProfileManager.Writer.ChangeMoney(value);
        OnResourceCountChanged();
        Singleton.DataManager.ProfileManager.PushImmediatelyProfileData();
    }

    /// <summary>
    /// Once a room finishes building, gold and mana are spread again using their current totals, so
    /// the room list and capacities used are the updated ones.
    /// </summary>
    void OnCastleRefresh(CastleManager.RoomEventType eventState, GameObject roomRef)
    {
        if (eventState == CastleManager.RoomEventType.ROOM_CONSTRUCTION_FINISHED)
        { 
            //Redistribute Gold and Mana
            DistributeValueEvenlyAcrossStorages(ResourceType.GOLD, GetQuantityOfResourceOfType(ResourceType.GOLD));
            DistributeValueEvenlyAcrossStorages(ResourceType.MANA, GetQuantityOfResourceOfType(ResourceType.MANA));
        }
    }

    /// <summary>
    /// Only a full castle data refresh triggers redistribution; other refresh types are ignored.
    /// </summary>
    void OnCastleDataRefresh(CastleDataManager.CastleRefreshDataType refreshedDataType)
    {
        if (refreshedDataType == CastleDataManager.CastleRefreshDataType.ALL)
        { 
            //Redistribute Gold and Mana
            DistributeValueEvenlyAcrossStorages(ResourceType.GOLD, GetQuantityOfResourceOfType(ResourceType.GOLD));
            DistributeValueEvenlyAcrossStorages(ResourceType.MANA, GetQuantityOfResourceOfType(ResourceType.MANA));
        }
    }

    /// <summary>
    /// A public way to raise OnResourceRoomCollected, because a C# event can only be invoked inside
    /// its declaring class.
    /// </summary>
    public void CallResourceRoomCollected(BaseResourceProductionRoomEdit roomRef)
    {
        this.OnResourceRoomCollected(roomRef);        
    }
}
