/*
 * Builds one HTTP call through chained Add, AddParams, AddHeader and callback calls. Send then
 * hands the request to ServerManager, either queued or immediate. ProceedRequest is a coroutine
 * that sends it and leaves error null or set. After it finishes, the caller uses
 * RunCompleteDelegate and GetData on success, or RunErrorDelegate on failure. RunErrorDelegate
 * handles network, server, update, reset and maintenance errors globally with popups and manager
 * resets. Only the other error types reach the request's own onError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void ServerRequestComplete(ServerRequest serverRequest);
public delegate void ServerRequestError(ErrorDataJSON error);

public class ServerRequest
{
	
	// Private Properties
	private event ServerRequestComplete onComplete = delegate{};
	private event ServerRequestError onError = delegate{};
	private System.Collections.Hashtable fields = new System.Collections.Hashtable();
	private string stringFields = string.Empty;
	private string requestMethod = "GET";
	/// <summary>
	/// Stays -1 until SetConnectionAttempts is called. DecrementAttempt lowers it and returns the
	/// new value; a value set to 3 yields 2, then 1, then 0.
	/// </summary>
	private int connectionAttempts = -1;
	private bool useSsl;
	private Dictionary<string, string> _headers = new Dictionary<string, string>();
	private Dictionary<string, string> _parameters = new Dictionary<string, string>();
	private ErrorDataJSON error;
	private HTTP.Request request;
	private int requestId;
	private string urlPath;
	
	public ServerRequest(string url, string httpMethod ="GET")
	{
		urlPath = url;
		requestMethod = httpMethod;
		
		// The scheme is fixed when the request is built. ProceedRequest later rewrites the
		// hostname's http or https prefix to match it.
		if (ServerSetup.IsThisAProductionServer())
		{
			useSsl = true;
		}
		else
		{
			useSsl = false;
		}
	}
	
	public int RequestId
	{
		get { return requestId;}
		set { requestId = value;}
	}
	
	public string Url
	{
		get { return urlPath; }
	}
	
	public int ConnectionAttempts
	{
		get { return connectionAttempts; }
	}
	
	public Dictionary<string, string> Headers
	{
		get { return _headers; }
	}
	
	public Dictionary<string, string> parameters
	{
		get { return _parameters; }
	}
	
	/// <summary>
	/// Hashtable.Add throws on a duplicate key. Field values are later serialised by
	/// GetPostRequestData.
	/// </summary>
	public ServerRequest Add(string key, object value)
	{
		fields.Add(key, value);
		return this;
	}
	
	public ServerRequest Add(Hashtable data)
	{
		// Every key must be a string, or the foreach cast throws. Duplicate keys throw as well.
		foreach (string key in data.Keys)
		{	
			fields.Add(key, data[key]);
		}
		
		return this;
	}
	
	public ServerRequest Add(string jsonString)
	{
		// Only one raw JSON string is accepted; a second call throws. It must be a whole object
		// text, because GetPostRequestData strips its first and last characters.
		if (string.IsNullOrEmpty(stringFields))
		{
			stringFields = jsonString;
		}
		else
		{
			throw new System.Exception("Request already had json string data !");
		}
		return this;
	}
	
	public ServerRequest AddParams(string key, object value)
	{
		// Dictionary.Add throws on a duplicate key. Values are inserted into the query string as
		// ToString gives them, with no URL encoding.
		parameters.Add(key, value.ToString());
		return this;
	}
	
	public ServerRequest OnComplete(ServerRequestComplete completeCb)
	{
		if (completeCb != null)
		{
			onComplete += completeCb;
		}
		return this;
	}
	
	public ServerRequest OnError(ServerRequestError errorCb)
	{
		if (errorCb != null)
		{
			onError += errorCb;
		}
		return this;
	}
	
	public ServerRequest AddHeader(string name, string value)
	{
		// An empty name or value is silently skipped. A duplicate name throws.
		if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(value))
			return this;
		
		_headers.Add(name, value);
		
		return this;
	}
	
	public ServerRequest SetConnectionAttempts(int repeatTimes)
	{
		connectionAttempts = repeatTimes;
		return this;
	}
	
	public int DecrementAttempt()
	{
		connectionAttempts--;
		
		return connectionAttempts;
	}
	
	public void InstantSend()
	{
		Send(false);
	}
	
	public void Send(bool mustQueueRequest = true)
	{
		Singleton.ServerManager.SendRequest(this, mustQueueRequest);
	}
	
	private void ProceedHeaders()
	{
		foreach (string key in _headers.Keys)
		{
			request.AddHeader(key, _headers[key]);
		}
	}
	
	private void ProceedParams()
	{
		// For parameters a=1 and b=2, urlPath gains "?a=1&b=2". Clearing the dictionary afterwards
		// keeps a second ProceedRequest from appending the query again to the already extended
		// urlPath.
		if (parameters.Count > 0)
		{
			urlPath += "?";
			
			bool isNotFirstTimeRunningCycle = false;
			
			foreach (string key in parameters.Keys)
			{
				if (isNotFirstTimeRunningCycle)
				{
					urlPath += "&";
				}
				
				isNotFirstTimeRunningCycle = true;
				
				urlPath += key + "=" + parameters[key];
			}
			
			parameters.Clear();
		}
	}
	
	/// <summary>
	/// Builds the JSON body by hand. Strings are quoted. A Hashtable becomes one nested object with
	/// every value quoted. Bools are written as true/false. Any other value is written unquoted via
	/// invariant-culture ToString. Field order follows
	/// Hashtable enumeration, not insertion order.
	/// </summary>
	private byte[] GetPostRequestData()
	{
		string jsonData = string.Empty;
		foreach (string key in fields.Keys)
		{
			if (fields[key] is string)
			{
				jsonData += string.Format("\"{0}\":\"{1}\",", key, fields[key]);
			}
			else if (fields[key] is Hashtable )
			{
				jsonData += "\"" + key + "\":{";
				
				Hashtable nestedFields = ((Hashtable)fields[key]);
				
				foreach (string subkey in nestedFields.Keys)
				{
					jsonData += string.Format("\"{0}\":\"{1}\",", subkey, nestedFields[subkey]);
				}
				
				// Removes the trailing comma only when entries were written, so an empty Hashtable
				// becomes "{}".
				if (nestedFields.Count > 0)
					jsonData = jsonData.Substring(0, jsonData.Length - 1);
				jsonData += "},";
			}
			else if (fields[key] is bool)
			{
				jsonData += string.Format("\"{0}\":{1},", key, (bool)fields[key] ? "true" : "false");
			}
			else
			{
				jsonData += string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\":{1},", key, fields[key]);
			}
		}
		
		if (!string.IsNullOrEmpty(jsonData))
			jsonData = jsonData.Substring(0, jsonData.Length - 1);
		
		// Merges the raw JSON with the built fields. For example, stringFields {"a":1} with field
		// b=2 gives "a":1 plus ,"b":2, wrapped as {"a":1,"b":2}. A raw string of length 2 or less,
		// such as {}, adds nothing.
		if (stringFields.Length > 2)
		{
			string rawJsonMembers = stringFields.Substring(1, stringFields.Length - 2);
			jsonData = jsonData.Length > 0 ? "," + jsonData : string.Empty;
			jsonData = rawJsonMembers + jsonData;
		}
		
		jsonData = "{" + jsonData + "}";
		
		return System.Text.Encoding.UTF8.GetBytes(jsonData);
	}
	
	/// <summary>
	/// Coroutine. On exit, error is null on success, a connection error if the transport threw, or
	/// the parsed body when the status is 400 or above, or a connection error if that body is not
	/// valid JSON.
	/// </summary>
	public IEnumerator ProceedRequest()
	{
		string uri = ServerSetup.Hostname;
		error = null;
		
		if (!useSsl && uri.Contains("https://"))
		{
			uri = uri.Replace("https://", "http://");
		}
		else if (useSsl && uri.Contains("http://"))
		{
			uri = uri.Replace("http://", "https://");
		}
		
		// Logs the URL before ProceedParams appends the query string.
		Debug.LogWarning(uri + urlPath);
		ProceedParams();
		
		request = new HTTP.Request(requestMethod, uri + urlPath);
		
		// Only POST and PUT carry a body; other methods send the fields nowhere.
		if (requestMethod == "POST" || requestMethod == "PUT")
		{
			request.bytes = GetPostRequestData();
		}
		
		request.AddHeader("ApiVersion", ServerSetup.ApiVersion);
		ProceedHeaders();
		request.Send(true);
		
		// Polls once per frame end until the transport finishes. The coroutine therefore needs a
		// MonoBehaviour to run it.
		while (!request.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (request.exception != null)
		{
			error = ErrorDataJSON.CreateConnectionError(request.exception.Message);
		}
		else if (request.response.status >= 400)
		{
			try
			{
				// JsonUtility throws on text that is not valid JSON. The catch then falls back to
				// a connection error carrying the status number.
				error = JsonUtility.FromJson<ErrorDataJSON>(request.response.Text);
			}
			catch (System.Exception)
			{
				error = ErrorDataJSON.CreateConnectionError(request.response.status.ToString());
			}
		}
	}
	
	public ErrorDataJSON getError()
	{
		return error;
	}
	
	public void RunCompleteDelegate()
	{
		// Never null because the event starts with an empty delegate.
		if (onComplete != null)
		{
			onComplete(this);
		}
	}
	
	public T GetData<T>()
	{
		// Valid only after ProceedRequest has created the request and it has completed. Before
		// that, request is null.
		return JsonUtility.FromJson<T>(request.response.Text);
	}
	
	public void RunErrorDelegate()
	{
		// Requires error to be set; call this only when getError is non-null.
		Debug.Log(error.GetErrorInfo());
		
		switch (error.GetGeneralType())
		{
			case ErrorDataJSON.ErrorType.NETWORK_ERROR:
			case ErrorDataJSON.ErrorType.UNEXPECTED_SERVER_ERROR:
				Singleton.ServerManager.RestartServerManager();
				// Subscribes ResetApplication to the popup's choice, so answering the popup resets
				// the application.
				Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += Singleton.ServerManager.ResetApplication;
				
				if (Singleton.GameManager.IsBattleInProgress ())
				{
					Singleton.GameManager.DisableGameManager();
					
					if (Singleton.ReplayManager.IsRecording)
					{
						Singleton.ReplayManager.StopRecording();
					}
				}
				
				Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
				
				Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_21"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_11"));
				
				break;
			
			case ErrorDataJSON.ErrorType.UPDATE_REQUIRED:
				Singleton.ServerManager.RestartServerManager();
				Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += Singleton.ServerManager.ResetApplication;
	
				Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_23"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_13"));
				
				break;
			
			case ErrorDataJSON.ErrorType.RESET_REQUIRED:
				Singleton.ServerManager.RestartServerManager();
				// The logout reason comes from the server's error data, which must be present for
				// this type.
				Singleton.ServerManager.LogoutUser(error.error.data.lockit);
				
				break;
			
			case ErrorDataJSON.ErrorType.MAINTENANCE_MODE:
			case ErrorDataJSON.ErrorType.BAD_GATEWAY:
			case ErrorDataJSON.ErrorType.SERVICE_UNAVAILABLE:
				Singleton.ServerManager.RestartServerManager();
				Singleton.GuiManager.Popups.MessagePopup.OnYesNoChoosen += Singleton.ServerManager.ResetApplication;
				
				if (Singleton.GameManager.IsBattleInProgress ())
				{
					Singleton.GameManager.DisableGameManager();
					
					if (Singleton.ReplayManager.IsRecording)
					{
						Singleton.ReplayManager.StopRecording();
					}
				}
				
				Singleton.CastleManager.SetCastleSource(CastleManager.CastleSource.CASTLE_FROM_PROFILE);
				
				// With hours 1 the text ends in the HOUR string, and with 3 it ends in HOURS.
				// Missing data or 0 hours shows the generic maintenance message instead.
				if (error.error.data != null && error.error.data.hours > 0)
				{
					string timeString = Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_15") + error.error.data.hours;
					timeString += error.error.data.hours == 1 ? Singleton.TextManager.GetText("HOUR") : Singleton.TextManager.GetText("HOURS");
					Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_20"), timeString);
				}
				else
				{
					Usefull.ShortCalls.ShowCustomMessage(Singleton.TextManager.GetText("MESSAGEPOPUPTITLE_20"), Singleton.TextManager.GetText("MESSAGEPOPUPMASSAGE_10"));
				}
				
				break;
			
			
			default:
				
				// Only error types without a global handler reach the caller's own callbacks.
				if (onError != null)
					onError(error);
				
				break;
		}
	}
}
