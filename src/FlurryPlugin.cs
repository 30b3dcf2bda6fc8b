/*
 * Two FlurryPluginWrapper implementations. FlurryPluginAndroid passes session start and event
 * calls straight to Prime31's FlurryAnalytics, adding a trailing false to each call.
 * FlurryPluginPrinter sends the same inputs to DebugUtils.Log instead of calling the SDK.
 */
using System.Collections.Generic;

public class FlurryPluginAndroid : FlurryPluginWrapper
{
  public override void StartSession(string apiKey)
  {
    Prime31.FlurryAnalytics.startSession(apiKey, false);
  }

  public override void LogEvent(string eventName)
  {
    Prime31.FlurryAnalytics.logEvent(eventName, false);
  }

  public override void LogEvent(string eventName, Dictionary<string, string> parameters)
  {
    Prime31.FlurryAnalytics.logEvent(eventName, parameters, false);
  }
}

public class FlurryPluginPrinter : FlurryPluginWrapper
{
  public override void StartSession(string apiKey)
  {
    DebugUtils.Log(apiKey);
  }

  public override void LogEvent(string eventName)
  {
    DebugUtils.Log(eventName);
  }

  public override void LogEvent(string eventName, Dictionary<string, string> parameters)
  {
    DebugUtils.Log(eventName);
    // Pairs are joined with no separator, so {a:1, b:2} logs "Key = a, Value = 1Key = b, Value =
    // 2". An empty dictionary logs an empty line, and a null one throws at the foreach.
    string final_parameters = string.Empty;
    foreach (KeyValuePair<string, string> item in parameters)
    {
      final_parameters += "Key = " + item.Key + ", Value = " + item.Value;
    }

    DebugUtils.Log(final_parameters);
  }

  public override void SetSessionReportsOnCloseEnabled(bool sendSessionReportsOnClose)
  {
    DebugUtils.Log("SetSessionReportsOnCloseEnabled :" + sendSessionReportsOnClose);
  }
}
