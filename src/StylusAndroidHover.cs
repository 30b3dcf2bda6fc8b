/*
 * Reads stylus hover events from an Android Java plugin and turns them into StylusState values.
 * Initialize binds the plugin to the current Unity activity once. GetStylusState then pulls the
 * next pending motion event and maps its action code and position. It keeps the result, so later
 * calls without a new event return the same state.
 */
using UnityEngine;

public class StylusAndroidHover : IStylusDevice
{
	private AndroidJavaObject _plugin;

	private StylusState stylusState = new StylusState();

	public void Initialize()
	{
		// Off Android nothing is created, and _plugin stays null.
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// A raw pointer of zero means a null Java reference; an existing live plugin is kept.
		if (_plugin != null && _plugin.GetRawObject().ToInt32() != 0)
		{
			return;
		}
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valvatix.hoverplugin.HoverPluginValvatix"))
		{
			_plugin = pluginClass.CallStatic<AndroidJavaObject>("Initialize", new object[1]
			{
				currentActivity
			});
		}
	}

	public bool HasPendingEvent()
	{
		// Requires Initialize to have created the plugin.
		return _plugin.Call<bool>("HasPendingEvent", new object[0]);
	}

	public StylusState GetStylusState()
	{
		// With a null plugin reference or no pending event, the last stored state is returned.
		if (_plugin.GetRawObject().ToInt32() == 0)
		{
			return stylusState;
		}
		if (!_plugin.Call<bool>("HasPendingEvent", new object[0]))
		{
			return stylusState;
		}
		AndroidJavaObject javaObj = _plugin.Call<AndroidJavaObject>("GetMotionEvent", new object[0]);
		StylusAction stylusActionFromJava = GetStylusActionFromJava(javaObj);
		Vector2 stylusPosFromJava = GetStylusPosFromJava(javaObj);
		stylusState = new StylusState(stylusActionFromJava, stylusPosFromJava);
		return stylusState;
	}

	private Vector2 GetStylusPosFromJava(AndroidJavaObject javaObj)
	{
		if (javaObj == null)
		{
			return Vector2.zero;
		}
		if (javaObj.GetRawObject().ToInt32() == 0)
		{
			return Vector2.zero;
		}
		float x = javaObj.Call<float>("getX", new object[0]);
		float y = javaObj.Call<float>("getY", new object[0]);
		// Android measures y downward from the top, while Unity screen space counts upward, so y
		// is flipped: a height of 1080 and a y of 100 give 980.
		return new Vector2(x, (float)Screen.height - y);
	}

	private StylusAction GetStylusActionFromJava(AndroidJavaObject javaObj)
	{
		if (javaObj == null)
		{
			return StylusAction.HOVER_EXIT;
		}
		if (javaObj.GetRawObject().ToInt32() == 0)
		{
			return StylusAction.HOVER_EXIT;
		}
		// Codes 9, 7 and 10 map to enter, move and exit; any other code, or a missing event, is
		// treated as exit.
		int action = javaObj.Call<int>("getAction", new object[0]);
		if (action == 9)
		{
			return StylusAction.HOVER_ENTER;
		}
		if (action == 7)
		{
			return StylusAction.HOVER_MOVE;
		}
		if (action == 10)
		{
			return StylusAction.HOVER_EXIT;
		}
		return StylusAction.HOVER_EXIT;
	}

	public void Update()
	{
	}
}
