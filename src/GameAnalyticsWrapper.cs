/*
 * Reports events to GameAnalytics as design events. Parameters are folded into the event name,
 * since NewDesignEvent is given only a name here.
 */
using System.Collections.Generic;

public class GameAnalyticsWrapper : BIWrapper
{
  public override void LogEvent(string eventName)
  {
    GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
  }

  public override void LogEvent(string eventName, Dictionary<string, string> parameters)
  {
    // Code to adapt parameters to GameAnalytics

    string name = eventName;

    // Each pair is appended in enumeration order, so "buy" with {item: sword} becomes
    // "buy:item:sword".
    foreach (KeyValuePair<string, string> item in parameters)
    {
      name += ":" + item.Key + ":" + item.Value;
    }

    GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name);
  }
}
