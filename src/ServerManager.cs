/*
 * Sends game requests to the server, either one at a time through a queue or at once as separate
 * coroutines, retries network failures, and runs each request's completion or error delegate.
 * SendRequest gives a request an id and a default attempt count, then either enqueues it or starts
 * it right away and tracks its coroutine by id. Update starts a queued request only after the one
 * before it has been freed. After construction or RestartServerManager, only init and server-time
 * requests are accepted until one of them is sent. The class also resolves the server's IP
 * protocol, handles a forced logout, and builds JSON bodies for the game's POST endpoints.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class ServerManager
{
	public enum IPprotocol { UNKNOWN, IPV4, IPV6 };
	/// <summary>
	/// Set by ResolveProtocolType, and stays UNKNOWN when the DNS lookup throws.
	/// </summary>
	public static IPprotocol ProtocolType;
	public static bool workOffline_Profile = false;
	public static bool workOffline_Balconomy = false;

	public bool debugUpdateProfile = false;

	/// <summary>
	/// Starting with an empty delegate lets the event be invoked without a null check, even when
	/// nobody has subscribed.
	/// </summary>
	public event OnLoginStatusChangedDelegate OnUserLoginComplete = delegate { };

	public delegate void OnLoginStatusChangedDelegate();

	/// <summary>
	/// Raised each time a network error schedules a retry, in both the queued path and the
	/// immediate path.
	/// </summary>
	public event LowConnectionChange OnLowConnectionChange = delegate { };

	public delegate void LowConnectionChange();

	/// <summary>
	/// Queued requests run one at a time. The running request stays at the head until FreeRequest
	/// dequeues it, so Peek returns the request that is in flight.
	/// </summary>
	private Queue<ServerRequest> queue = new Queue<ServerRequest>();

	/// <summary>
	/// Incremented before each accepted request, so the first id is 1. RestartServerManager resets
	/// it to 0, and it is used as the key into asyncCoroutines.
	/// </summary>
	private int requestId;
	/// <summary>
	/// True from PeekRequest until FreeRequest. While it is set, Update starts nothing, including
	/// while the head request waits to retry.
	/// </summary>
	private bool isBusy;

	/// <summary>
	/// Holds the latest coroutine of the queued path. Each retry replaces it, so
	/// RestartServerManager can stop the current one.
	/// </summary>
	private Coroutine coroutine;
	/// <summary>
	/// Static, so every ServerManager instance shares the same id through UserId.
	/// </summary>
	protected static string userId = string.Empty;

	/// <summary>
	/// While true, SendRequest drops every request except init and server-time requests.
	/// </summary>
	private bool reinit = true;

	/// <summary>
	/// Given to requests that arrive with ConnectionAttempts of -1. It starts at 2 and becomes 10
	/// once a queued request succeeds with nothing else waiting.
	/// </summary>
	private int generalConnectionAttempts = 2;

	/// <summary>
	/// Coroutines of non-queued requests, keyed by request id. An entry is replaced on each retry
	/// and removed when its request finishes.
	/// </summary>
	private Dictionary<int, Coroutine> asyncCoroutines = new Dictionary<int, Coroutine>();

	public static bool IsThisAProductionServer()
	{
		return true;
	}
	/// <summary>
	/// Prefers IPv6: any IPv6 address in the lookup result sets IPV6, while an IPv4 address only
	/// fills an UNKNOWN value. For addresses [IPv4, IPv6], the first sets IPV4 and the second
	/// overwrites it with IPV6. For [IPv6, IPv4], IPV6 is kept.
	/// </summary>
	public static void ResolveProtocolType()
	{
		ProtocolType = IPprotocol.UNKNOWN;
		if (!Socket.OSSupportsIPv6)
		{
			ProtocolType = IPprotocol.IPV4;
			return;
		}

		string hostname = ServerSetup.Hostname;
		// Dns.GetHostEntry takes a bare host name, so the scheme and a port are removed first.
		hostname = hostname.Replace("https://", string.Empty);
		hostname = hostname.Replace("http://", string.Empty);
		// Everything from the first colon on is dropped, so game.host:8080 becomes game.host.
		hostname = hostname.Split(':')[0];
		try
		{
			IPHostEntry host = Dns.GetHostEntry(hostname);
			foreach (IPAddress ip in host.AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetworkV6)
				{
					Debug.Log("TYPE: IPV6 => IP: " + ip.ToString());
					ProtocolType = IPprotocol.IPV6;
				}
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					Debug.Log("TYPE: IPV4 => IP: " + ip.ToString());	
					if (ProtocolType == IPprotocol.UNKNOWN)
					{
						ProtocolType = IPprotocol.IPV4;
					}
				}
			}
		}
		catch(Exception e)
		{
			// A failed lookup is only logged, so ProtocolType stays UNKNOWN.
			DebugUtils.Log(e.Message);
		}
	}

	/// <summary>
	/// Public entry point that fires OnUserLoginComplete for every subscriber.
	/// </summary>
	public void RaiseUserChangeEvent()
	{
		CallOnUserStatusChangedEvent();
	}
	
	private void CallOnUserStatusChangedEvent()
	{
		OnUserLoginComplete();
	}

	private string _userAccessToken = string.Empty;
	public string UserAccessToken
	{
		get
		{
			return _userAccessToken;
		}
		set
		{
			_userAccessToken = value;
		}
	}

	public string UserId { get { return userId; } set { userId = value; } }

	public bool IsReinitSet()
	{
		return this.reinit;
	}

	/// <summary>
	/// Compares against the routes built by GetPathRoute. request.Url must be in exactly that form
	/// (leading slash, API version, segment) to count as an init request.
	/// </summary>
	private bool isInitRequest(string url)
	{
		if(url == ServerPath.GetPathRoute(ServerPath.PostInit) || url == ServerPath.GetPathRoute(ServerPath.GetServerTime))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A skipped request gets no id, and neither of its delegates ever runs. reinit is cleared
	/// after the init request is queued or started, so later requests are accepted even before the
	/// init response arrives.
	/// </summary>
	public void SendRequest(ServerRequest request, bool mustQueueRequest = true)
	{
		if(this.reinit && !this.isInitRequest(request.Url))
		{
			Debug.Log("SKIPPED REQUEST REINIT: " + request.Url);
			return;
		}
		request.RequestId = ++this.requestId;
		// A value of -1 marks a request with no attempt count of its own, so it takes the current
		// default.
		if(request.ConnectionAttempts == -1)
		{
			request.SetConnectionAttempts(this.generalConnectionAttempts);
		}
		if(mustQueueRequest)
		{
			this.queue.Enqueue(request);
		}
		else
		{
			// Bypasses the queue, so this request runs alongside queued ones and does not wait for
			// isBusy.
			this.asyncCoroutines.Add(request.RequestId, Singleton.Instance.StartCoroutine(InstantRequest(request)));
		}
		if(this.reinit && this.isInitRequest(request.Url))
		{
			this.reinit = false;
		}
	}

	/// <summary>
	/// Follows the same flow as ProceedRequest but leaves the queue and isBusy alone.
	/// DecrementAttempt is called before the error type is checked, so a non-network error also
	/// uses up an attempt yet fails at once. A retry waits 3 seconds, then starts a fresh coroutine
	/// that replaces this request's entry.
	/// </summary>
	private IEnumerator<YieldInstruction> InstantRequest(ServerRequest request)
	{
		yield return Singleton.Instance.StartCoroutine(request.ProceedRequest());
		ErrorDataJSON error = request.getError();
		if (error != null)
		{
			if (request.DecrementAttempt() > 0 && 
				error.GetGeneralType() == ErrorDataJSON.ErrorType.NETWORK_ERROR)
			{
				yield return new WaitForSeconds(3f);
				this.asyncCoroutines[request.RequestId] = Singleton.Instance.StartCoroutine(InstantRequest(request));
				this.OnLowConnectionChange();
			}
			else
			{
				request.RunErrorDelegate();
				this.asyncCoroutines.Remove(request.RequestId);
			}
		}
		else
		{
			request.RunCompleteDelegate();
			this.asyncCoroutines.Remove(request.RequestId);
		}
	}

	/// <summary>
	/// Runs the head of the queue. On a network error with attempts left, it waits 3 seconds and
	/// starts itself again without freeing the head, so the queue stays blocked while retrying.
	/// </summary>
	private IEnumerator<YieldInstruction> ProceedRequest(ServerRequest request)
	{		
		yield return Singleton.Instance.StartCoroutine(request.ProceedRequest());
		ErrorDataJSON error = request.getError();
		if (error != null)
		{
			if (request.DecrementAttempt() > 0 && 
				error.GetGeneralType() == ErrorDataJSON.ErrorType.NETWORK_ERROR)
			{
				yield return new WaitForSeconds(3f);
				this.coroutine = Singleton.Instance.StartCoroutine(ProceedRequest(request));
				this.OnLowConnectionChange();
			}
			else
			{
				// The head is freed before the delegate runs. A request sent from inside the
				// delegate therefore lands behind any requests still waiting, and a later Update
				// starts it.
				this.FreeRequest();
				request.RunErrorDelegate();
			}
		}
		else
		{
			this.FreeRequest();
			request.RunCompleteDelegate();
			// Checked after FreeRequest, so zero means no other queued request was waiting. From
			// then on, new requests default to 10 attempts.
			if(this.queue.Count == 0)
			{
				this.generalConnectionAttempts = 10;
			}
		}
	}

	/// <summary>
	/// Must be called repeatedly by its owner, because it is the only place where queued requests
	/// are started.
	/// </summary>
	public void Update()
	{
		if(this.queue.Count > 0 && isBusy == false)
		{
			this.PeekRequest();
		}
	}

	private void PeekRequest()
	{
		// Set before the coroutine starts, so a second Update cannot start the same head again.
		isBusy = true;
		var request = this.queue.Peek();
		this.coroutine = Singleton.Instance.StartCoroutine(this.ProceedRequest(request));
	}

	/// <summary>
	/// Dequeues the head and clears isBusy together. On an empty queue it does neither.
	/// </summary>
	private void FreeRequest()
	{
		if (this.queue.Count > 0)
		{
			Debug.Log("FREE REQUST " + this.queue.Peek().Url);
			this.queue.Dequeue();
			this.isBusy = false;
		}
	}

	public void Initialize()
	{
		ResolveProtocolType();
	}

	/// <summary>
	/// Returns to the start-up state. Only init requests are accepted again, queued and immediate
	/// requests are dropped and their coroutines stopped so none of their delegates fire, and ids
	/// restart at 1. FreeRequest runs before Clear so that isBusy is reset when a request was
	/// queued.
	/// </summary>
	public void RestartServerManager()
	{
		this.reinit = true;
		this.FreeRequest();
		this.queue.Clear();
		Usefull.Request.ClearStackedRequest();
		if(this.coroutine != null)
		{
			Singleton.Instance.StopCoroutine(this.coroutine);
		}

		foreach(int i in this.asyncCoroutines.Keys)
		{
			Singleton.Instance.StopCoroutine(this.asyncCoroutines[i]);
		}

		// Cleared after the loop, because removing entries while enumerating Keys would break the
		// enumeration.
		this.asyncCoroutines.Clear();
		this.requestId = 0;
		Debug.Log("RESET SERVER MANAGER");
	}

	/// <summary>
	/// ResetApplication is subscribed before the popup is shown, so the popup's yes/no event
	/// triggers it. sMessageText is a text key: null or empty shows the sync-problem message,
	/// INACTIVITY_LOGOUT gets its own title, and any other key uses the generic title.
	/// </summary>
	public void LogoutUser(string sMessageText)
	{
		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += new MessagePopup.YesNoChoosen(ResetApplication);


		// A running battle is shut down and any replay recording is stopped before the message
		// appears.
		if (Singleton.GameManager.IsBattleInProgress()) //-------------------- disable game manager
		{
			Singleton.GameManager.DisableGameManager();

			if (Singleton.ReplayManager.IsRecording)
			{
				Singleton.ReplayManager.StopRecording();
			}
		}

		Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
		
		
		if (!string.IsNullOrEmpty(sMessageText))
		{
			if(sMessageText.Equals("INACTIVITY_LOGOUT"))
			{
				Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("ARE_YOU_THERE"), Singleton.TextManager.GetText(sMessageText));
			}
			else
			{
				Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_22"), Singleton.TextManager.GetText(sMessageText));
			}
		}
		else
		{
			Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("SERVER_SYNC_PROBLEM"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_12"));
		}
	}

	/// <summary>
	/// bResult is ignored, so either answer changes to the start scene. Removing a newly built
	/// delegate works because delegates compare equal by target and method, so this undoes one
	/// subscription made by LogoutUser.
	/// </summary>
	public void ResetApplication(bool bResult)
	{
		Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen -= new MessagePopup.YesNoChoosen(ResetApplication);
		Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_APPLICATION_START);
	}
	
	/// <summary>
	/// Each nested class below builds one JSON request body. JsonUtility writes the public fields
	/// with their names as keys, so renaming a field changes what the server receives.
	/// </summary>
	[Serializable]
	public class FinishBuildingImmediatelyRequestData
	{
		public string roomId = string.Empty;
		
		public int hardSpend;

		public double minutesToFinishConstruction;

		public static string GetRequestBody(string roomId, int hardSpend, double minutesToFinishConstruction)
		{
			return JsonUtility.ToJson( new FinishBuildingImmediatelyRequestData() { roomId = roomId, hardSpend = hardSpend, minutesToFinishConstruction = minutesToFinishConstruction });
		}
	}

	[Serializable]
	public class BoostProductionRequestData
	{
		public string roomId = string.Empty;

		public int hardSpend;

		/// <summary>
		/// For example, GetRequestBody("r1", 5) yields {"roomId":"r1","hardSpend":5}.
		/// </summary>
		public static string GetRequestBody(string roomId, int hardSpend)
		{
			return JsonUtility.ToJson( new BoostProductionRequestData() { roomId = roomId, hardSpend = hardSpend });
		}
	}

	[Serializable]
	public class FinishResearchProjectileImmediatelyRequestData
	{
		public int hardSpend;

		public double minutesToFinishResearch;

		public static string GetRequestBody(int hardSpend, double minutesToFinishResearch)
		{
			return JsonUtility.ToJson( new FinishResearchProjectileImmediatelyRequestData() { hardSpend = hardSpend, minutesToFinishResearch = minutesToFinishResearch });
		}
	}
	
	[Serializable]
	public class FinishAmmoProductionRequestData
	{
		public int hardSpend;

		/// <summary>
		/// Measured in seconds, whereas the other finish-immediately bodies carry minutes.
		/// </summary>
		public double secondsToFinishAmmoProduction;

		public static string GetRequestBody(int hardSpend, double secondsToFinishAmmoProduction)
		{
			return JsonUtility.ToJson( new FinishAmmoProductionRequestData() { hardSpend = hardSpend, secondsToFinishAmmoProduction = secondsToFinishAmmoProduction });
		}
	}
	
	[Serializable]
	public class ExchangeResourcesRequestData
	{
		public int hardSpend;

		public string resourceType = string.Empty;

		public int resourceQuantity;

		public static string GetRequestBody(int hardSpend, string resourceType, int resourceQuantity)
		{
			return JsonUtility.ToJson( new ExchangeResourcesRequestData() { hardSpend = hardSpend, resourceType = resourceType, resourceQuantity = resourceQuantity });
		}
	}

	[Serializable]
	public class BuyRoomRequestData
	{
		public string roomType = string.Empty;

		public string resourceType = string.Empty;

		public string clientBuilidingStartTimestamp = string.Empty;

		public int resourceQuantity;

		public float xPosition;

		public float yPosition;

		/// <summary>
		/// The position vector is split into two float fields, so the body carries xPosition and
		/// yPosition rather than a nested object.
		/// </summary>
		public static string GetRequestBody(string roomType, string resourceType, string clientBuilidingStartTimestamp, int resourceQuantity, Vector2 position)
		{
			return JsonUtility.ToJson( new BuyRoomRequestData() { roomType = roomType, resourceType = resourceType, clientBuilidingStartTimestamp = clientBuilidingStartTimestamp, resourceQuantity = resourceQuantity, xPosition = position.x, yPosition = position.y });
		}
	}

	[Serializable]
	public class CancelBuildingRoomRequestData
	{
		public string roomId = string.Empty;

		public static string GetRequestBody(string roomId)
		{
			return JsonUtility.ToJson( new CancelBuildingRoomRequestData() { roomId = roomId });
		}
	}

	[Serializable]
	public class CollectResourceFromCollectorsRequestData
	{
		public string roomId = string.Empty;

		public string resourceType = string.Empty;

		public int resourceQuantity;

		/// <summary>
		/// A numeric timestamp, unlike the string timestamps in the BuyRoom, UpgradeRoom and
		/// ProduceAmmo bodies.
		/// </summary>
		public long collectTimestamp;

		public static string GetRequestBody(string roomId, string resourceType, int resourceQuantity, long collectTimestamp)
		{
			return JsonUtility.ToJson( new CollectResourceFromCollectorsRequestData() { roomId = roomId, resourceType = resourceType, resourceQuantity = resourceQuantity, collectTimestamp = collectTimestamp });
		}
	}
	
	[Serializable]
	public class UpgradeRoomRequestData
	{
		public string roomId = string.Empty;

		public string clientBuilidingStartTimestamp = string.Empty;

		public static string GetRequestBody(string roomId, string clientBuilidingStartTimestamp)
		{
			return JsonUtility.ToJson( new UpgradeRoomRequestData() { roomId = roomId, clientBuilidingStartTimestamp = clientBuilidingStartTimestamp });
		}
	}
	
	[Serializable]
	public class ProduceAmmoRequestData
	{
		public string projectileId = string.Empty;

		public string productionStartTimestamp = string.Empty;

		public int projectileAmount;

		public static string GetRequestBody(string projectileId, string productionStartTimestamp, int projectileAmount)
		{
			return JsonUtility.ToJson( new ProduceAmmoRequestData() { projectileId = projectileId, productionStartTimestamp = productionStartTimestamp, projectileAmount = projectileAmount });
		}
	}

	[Serializable]
	public class ResearchProjectileRequestData
	{
		public string projectileId = string.Empty;

		public static string GetRequestBody(string projectileId)
		{
			return JsonUtility.ToJson( new ResearchProjectileRequestData() { projectileId = projectileId });
		}
	}
	
	[Serializable]
	public class CancelAmmoProductionRequestData
	{
		public string projectileId = string.Empty;

		public int indexInProductionQueue;

		public int projectileAmount;

		public static string GetRequestBody(string projectileId, int indexInProductionQueue, int projectileAmount)
		{
			return JsonUtility.ToJson( new CancelAmmoProductionRequestData() { projectileId = projectileId, indexInProductionQueue = indexInProductionQueue, projectileAmount = projectileAmount });
		}
	}

	[Serializable]
	public class DestroyFortificationRequestData
	{
		public string roomId = string.Empty;

		public static string GetRequestBody(string roomId)
		{
			return JsonUtility.ToJson( new DestroyFortificationRequestData() { roomId = roomId });
		}
	}

	[Serializable]
	public class UncoverCloudRequestData
	{
		public int id;
		public int goldPrice;

		public static string GetRequestBody(int id, int goldPrice)
		{
			return JsonUtility.ToJson( new UncoverCloudRequestData() { id = id, goldPrice = goldPrice });
		}
	}
	
	[Serializable]
	public class FinishBuildingRequestData
	{
		public string roomId = string.Empty;

		public static string GetRequestBody(string roomId)
		{
			return JsonUtility.ToJson( new FinishBuildingRequestData() { roomId = roomId });
		}
	}

	[Serializable]
	public class SetRoomPositionRequestData
	{
		public string roomId = string.Empty;

		public float xPosition;

		public float yPosition;

		public static string GetRequestBody(string roomId, Vector2 position)
		{
			return JsonUtility.ToJson( new SetRoomPositionRequestData() { roomId = roomId, xPosition = position.x, yPosition = position.y });
		}
	}
	
	[Serializable]
	public class FlipFortificationRequestData
	{
		public string roomId = string.Empty;

		public static string GetRequestBody(string roomId)
		{
			return JsonUtility.ToJson( new FlipFortificationRequestData() { roomId = roomId });
		}
	}

	[Serializable]
	public class FinishResearchProjectileRequestData
	{
		/// <summary>
		/// The class has no fields, so the body is always {}.
		/// </summary>
		public static string GetRequestBody()
		{
			ServerManager.FinishResearchProjectileRequestData data = new ServerManager.FinishResearchProjectileRequestData();
			return JsonUtility.ToJson( data );
		}
	}

	[Serializable]
	public class FinishProjectileRequestData
	{
		public string projectileId = string.Empty;

		public int projectileAmount;

		public bool isTutorialOn;

		public static string GetRequestBody(string projectileId, int projectileAmount, bool isTutorialOn)
		{
			return JsonUtility.ToJson( new FinishProjectileRequestData() { projectileId = projectileId, projectileAmount = projectileAmount, isTutorialOn = isTutorialOn });
		}
	}

	[Serializable]
	public class RemoveProjectileRequestData
	{
		public string projectileId = string.Empty;

		public int projectileAmount;

		public static string GetRequestBody(string projectileId, int projectileAmount)
		{
			return JsonUtility.ToJson( new RemoveProjectileRequestData() { projectileId = projectileId, projectileAmount = projectileAmount });
		}
	}

	[Serializable]
	public class ShowLootCartRequestData
	{
		public bool showed;

		public long seenTimestamp;

		public static string GetRequestBody(bool showed, long seenTimestamp)
		{
			return JsonUtility.ToJson( new ShowLootCartRequestData() { showed = showed, seenTimestamp = seenTimestamp });
		}
	}

	[Serializable]
	public class ReduceProductionTimeRequestData
	{
		public int reducedTime;

		public static string GetRequestBody(int TimeToReduceInSeconds)
		{
			// The argument, in seconds, is written under the key reducedTime.
			return JsonUtility.ToJson(new ReduceProductionTimeRequestData() { reducedTime = TimeToReduceInSeconds });
		}
	}

	[Serializable]
	public class TutorialProgressRequestData
	{
		public int tutorialState;

		public static string GetRequestBody(int tutorialState)
		{
			return JsonUtility.ToJson(new TutorialProgressRequestData() { tutorialState = tutorialState });
		}
	}

	[Serializable]
	public class StoryProgressRequestData
	{
		public string eventId = string.Empty;

		public static string GetRequestBody(string eventId)
		{
			return JsonUtility.ToJson(new StoryProgressRequestData() { eventId = eventId });
		}
	}

	[Serializable]
	public class GetStatisticsRequestData
	{
		public string userId = string.Empty;

		public static string GetRequestBody(string userId)
		{
			// The body carries the id passed in, not the stored UserId.
			return JsonUtility.ToJson(new GetStatisticsRequestData() { userId = userId });
		}
	}

	[Serializable]
	public class LastNotificationVisibleRequestData
	{
		public long timestamp;

		public static string GetRequestBody(long timestamp)
		{
			return JsonUtility.ToJson(new LastNotificationVisibleRequestData() { timestamp = timestamp });
		}
	}
}
