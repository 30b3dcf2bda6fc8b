/*
 * Dispatches event objects to the handlers registered for the event's exact type, calling them in
 * the order they were added to that type's list. RegisterEventHandler stores each typed handler
 * next to an object-taking wrapper that casts back to the type. While RaiseSiEvent walks a type's
 * list, it keeps a lock for that type pushed, so handlers registered during the walk wait on the
 * lock and are appended afterwards. UnregisterEventHandler only deactivates an entry and queues
 * it, and Update removes queued entries later. A level's END phase, reported by ScenesManager,
 * wipes all of this state.
 */
using System;
using System.Collections.Generic;

public class SiEventManager
{
	public delegate void SiEventHandler<V>(V eventValue);
	
	private delegate void SiEventHandler(object eventValue);

	/// <summary>
	/// Holds one linked list per event type, and list order is the order in which RaiseSiEvent
	/// calls the handlers. Entries are only appended, and parked entries go in after the raise that
	/// held them.
	/// </summary>
	private Dictionary<Type, LinkedList<SiEventHandlerEntry>> _siEventHandlerCollection = new Dictionary<Type, LinkedList<SiEventHandlerEntry>>();
	/// <summary>
	/// Lists the raises in progress, innermost last. The entry at index 0 has a null type; the
	/// constructor and the level reset put it there.
	/// </summary>
	private List<SiEventLock> _siEventLockStack = new List<SiEventLock>();
	private List<SiEventListenerToAdd> _eventToAddList = new List<SiEventListenerToAdd>();
	private List<SiEventToDelete> _eventToDeleteList = new List<SiEventToDelete>();

	private class SiEventAnonymous
	{
		public SiEventHandler siEventHandler;
		public bool active = true;

		public SiEventAnonymous(SiEventHandler siEventHandlerAnonymous)
		{
			siEventHandler = siEventHandlerAnonymous;
		}
	}

	private class SiEventLock
	{
		public Type type;
		public List<SiEventListenerToAdd> listenersToAdd = new List<SiEventListenerToAdd>();
		
		public SiEventLock(Type pType)
		{
			type = pType;
		}
	}

	/// <summary>
	/// An entry's identity is WeakRef, the caller's typed delegate. Delegates compare equal when
	/// they target the same method on the same object, so unregistering with a freshly created
	/// delegate for the same method still finds the entry.
	/// </summary>
	private class SiEventHandlerEntry
	{
		public Delegate WeakRef
		{
			get;
			private set;
		}

		public SiEventAnonymous Anonymous
		{
			get;
			private set;
		}

		public SiEventHandlerEntry(Delegate weakRef, SiEventAnonymous anonymous)
		{
			WeakRef = weakRef;
			Anonymous = anonymous;
		}

		public override int GetHashCode()
		{
			return WeakRef.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj as SiEventHandlerEntry == null)
				return false;

			SiEventHandlerEntry other = (SiEventHandlerEntry)obj;

			return Object.Equals(WeakRef, other.WeakRef);
		}

		public static bool operator ==(SiEventHandlerEntry a, SiEventHandlerEntry b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
				return true;

			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
				return false;
			
			return Object.Equals(a.WeakRef, b.WeakRef);
		}

		public static bool operator !=(SiEventHandlerEntry x, SiEventHandlerEntry y)
		{
			return !(x == y);
		}
	}

	private class SiEventListenerToAdd
	{
		public Type typeKey;
		public Delegate weakRef;
		public SiEventAnonymous siEventAnonymous;
	}

	private class SiEventToDelete
	{
		public LinkedList<SiEventHandlerEntry> list;
		public Delegate weakRef;
	}

	public SiEventManager()
	{
		_siEventLockStack.Add(new SiEventLock(null));
		// Singleton.ScenesManager must already exist here; Singleton.Create builds ScenesManager
		// before this manager.
		Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
	}

	private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			_siEventLockStack.Clear();
			_siEventLockStack.Add(new SiEventLock(null));
			_siEventHandlerCollection.Clear();
			_eventToAddList.Clear();
			_eventToDeleteList.Clear();
		}
	}

	/// <summary>
	/// Scans from the newest lock down, so in nested raises of one type the innermost lock is
	/// returned. Returns null when no raise of that type is running.
	/// </summary>
	private SiEventLock GetTopLock(Type typeKey)
	{
		for(int i = _siEventLockStack.Count - 1; i >= 0; i--)
		{
			if (_siEventLockStack[i].type == typeKey)
			{
				return _siEventLockStack[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Raises the si event.
	/// </summary>
	/// <param name="eventValue">Event value.</param>
	public void RaiseSiEvent(object eventValue)
	{
		// Lookup is by exact runtime type, so a handler registered for a base class or interface
		// of the event's type is not called. A null eventValue throws NullReferenceException here.
		Type typeKey = eventValue.GetType();

		// The lock is pushed before the walk so that RegisterEventHandler parks handlers for this
		// type on it. Adding to the list during the foreach would make the LinkedList enumerator
		// throw.
		SiEventLock siLock = new SiEventLock(typeKey);
		_siEventLockStack.Add(siLock);
		LinkedList<SiEventHandlerEntry> listenerCollection = null;

		if (_siEventHandlerCollection.TryGetValue(typeKey, out listenerCollection))
		{
			foreach (SiEventHandlerEntry handlerEntry in listenerCollection)
			{
				if (handlerEntry.Anonymous.active)
				{
					handlerEntry.Anonymous.siEventHandler(eventValue);
				}
			}
		}

		_siEventLockStack.RemoveAt(_siEventLockStack.Count - 1);
		
		if (siLock.listenersToAdd.Count > 0)
		{
			// Example: raise A, whose handler raises A again, whose handler registers h. h is
			// parked on the inner lock, moved here to the outer lock when the inner raise ends,
			// and appended only when the outer raise ends, so neither raise calls h.
			SiEventLock outerLevelLock = GetTopLock(typeKey);

			if (outerLevelLock != null)
			{
				outerLevelLock.listenersToAdd.AddRange(siLock.listenersToAdd);
			}
			else
			{
				foreach(SiEventListenerToAdd eventToAdd in siLock.listenersToAdd)
				{
					SiEventHandlerEntry entry = new SiEventHandlerEntry(eventToAdd.weakRef, eventToAdd.siEventAnonymous);
					// listenerCollection is set at this point, because additions are parked only
					// when the type's list already existed.
					listenerCollection.AddLast(entry);
				}
			}
			siLock.listenersToAdd.Clear();
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// delete listeners in list
		foreach(var eventToDelete in _eventToDeleteList)
		{
			UnregisterEventHandler(eventToDelete);
		}
		_eventToDeleteList.Clear();
	}

	/// <summary>
	/// Registers the event handler.
	/// </summary>
	/// <param name="siEventHandler">Si event handler.</param>
	/// <typeparam name="V">The 1st type parameter.</typeparam>
	public void RegisterEventHandler<V>(SiEventHandler<V> siEventHandler)
	{
		// The cast holds for events that RaiseSiEvent delivers, because it only calls handlers
		// stored under the event's exact runtime type, which is V.
		SiEventHandler handlerAnonymous = delegate(object eventValuetToCast)
		{
			V castedEvent = (V)eventValuetToCast;
			siEventHandler(castedEvent);
		};

		Type typeKey = typeof(V);
		

		if(!_siEventHandlerCollection.ContainsKey(typeKey))
		{
			_siEventHandlerCollection.Add(typeKey, new LinkedList<SiEventHandlerEntry>());
		}
		else
		{
			SiEventLock outerLock = GetTopLock(typeKey);
			if (outerLock != null)
			{
				SiEventListenerToAdd eventToAdd = new SiEventListenerToAdd();
				eventToAdd.typeKey = typeKey;
				eventToAdd.weakRef = siEventHandler;
				eventToAdd.siEventAnonymous = new SiEventAnonymous(handlerAnonymous);

				outerLock.listenersToAdd.Add(eventToAdd);
				return;
			}
		}

		// Duplicates are not checked: registering the same delegate twice adds two entries, and it
		// is then called twice per raise.
		SiEventHandlerEntry entry = new SiEventHandlerEntry(siEventHandler, new SiEventAnonymous(handlerAnonymous));
		_siEventHandlerCollection[typeKey].AddLast(entry);
	}

	private void UnregisterEventHandler(SiEventToDelete eventToDelete)
	{
		SiEventHandlerEntry result = FindHandlerWithMatchingHashCodeInLinkedList(eventToDelete.weakRef, eventToDelete.list);
		
		if (result != null)
		{
			result.Anonymous.siEventHandler = null;
			eventToDelete.list.Remove(result);
		}
	}

	/// <summary>
	/// Unregisters the event handler.
	/// </summary>
	/// <param name="siEventHandler">Si event handler.</param>
	/// <typeparam name="V">The 1st type parameter.</typeparam>
	public void UnregisterEventHandler<V>(SiEventHandler<V> siEventHandler)
	{
		Type typeKey = typeof(V);

		if (_siEventHandlerCollection.ContainsKey(typeKey))
		{
			// Add weak ref event to delete
			SiEventToDelete eventToDelete = new SiEventToDelete();
			eventToDelete.weakRef = siEventHandler;
			eventToDelete.list = _siEventHandlerCollection[typeKey];
			SiEventHandlerEntry handlerEntry = FindHandlerWithMatchingHashCodeInLinkedList(eventToDelete.weakRef, eventToDelete.list);
			
			// Only the first matching entry is found. A repeated call before Update sees that
			// entry already inactive and queues nothing.
			if (handlerEntry != null && handlerEntry.Anonymous.active)
			{
				handlerEntry.Anonymous.active = false;
				_eventToDeleteList.Add(eventToDelete);
			}

			//Remove event to add
			for (int i = 0; i < _eventToAddList.Count; i++)
			{
				if ((_eventToAddList[i].typeKey == typeKey) && Object.Equals(_eventToAddList[i].weakRef, eventToDelete.weakRef))
				{
					_eventToAddList[i] = null;
					_eventToAddList.RemoveAt(i);
					i--;
				}
			}

			// Remove additions still pending on the locks of raises in progress
			foreach (SiEventLock pendingLock in _siEventLockStack)
			{
				// A handler registered and then unregistered within the same raise is dropped from
				// the lock here, so it is never appended.
				pendingLock.listenersToAdd.RemoveAll(toAdd => (toAdd.typeKey == typeKey) && Object.Equals(toAdd.weakRef, eventToDelete.weakRef));
			}
		}
	}

	private SiEventHandlerEntry FindHandlerWithMatchingHashCodeInLinkedList(Delegate weakRef, LinkedList<SiEventHandlerEntry> listOfHandlerEntries)
	{
		foreach (SiEventHandlerEntry handler in listOfHandlerEntries)
		{
			if (Object.Equals(weakRef, handler.WeakRef))
			{
				return handler;
			}
		}
		return null;
	}

	private bool CanHandlerBeAddedToListenerList(Delegate weakRef, LinkedList<SiEventHandlerEntry> listOfHandlerEntries)
	{
		return FindHandlerWithMatchingHashCodeInLinkedList(weakRef, listOfHandlerEntries) == null;
	}
}
