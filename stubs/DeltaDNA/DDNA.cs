// Stand-in for the deltaDNA SDK: the SDK object (a MonoBehaviour singleton, DDNA.Instance).
// Keeps the events it is given (StandInEvents) and logs them; nothing is sent: StartSDK contacts no
// host, and Upload only reports how many events are kept.
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	public class DDNA : MonoBehaviour
	{
		static DDNA _instance;
		static readonly List<GameEvent> _events = new List<GameEvent>();

		public static DDNA Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("DeltaDNA");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<DDNA>();
				}
				return _instance;
			}
		}

		public static IList<GameEvent> StandInEvents
		{
			get { return _events.AsReadOnly(); }
		}

		Settings _settings = new Settings();

		public Settings Settings
		{
			get { return _settings; }
			set { _settings = value; }
		}

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			Debug.Log("[DeltaDNA] SDK started for user " + userID + " (events are kept, not sent)");
		}

		public void RecordEvent(GameEvent gameEvent)
		{
			_events.Add(gameEvent);
			Debug.Log("[DeltaDNA] " + gameEvent);
		}

		public void RecordEvent(string eventName)
		{
			RecordEvent(new GameEvent(eventName));
		}

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			GameEvent gameEvent = new GameEvent(eventName);
			foreach (KeyValuePair<string, object> pair in eventParams)
				gameEvent.AddParam(pair.Key, pair.Value);
			RecordEvent(gameEvent);
		}

		// Called by name through InvokeRepeating("Upload", ...).
		public void Upload()
		{
			Debug.Log("[DeltaDNA] upload: " + _events.Count + " events kept, none sent");
		}
	}
}
