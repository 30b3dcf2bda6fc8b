/*
 * Abstract base on BIWrapper whose virtual members all have empty bodies. A subclass overrides
 * only the calls it supports, and every other call quietly does nothing.
 */
using System.Collections.Generic;

public abstract class FlurryPluginWrapper : BIWrapper
{
  public virtual void StartSession(string apiKey)
  {
  }

  /// <summary>
  /// This overload is separate from LogEvent(string). FlurryPluginAndroid does not override it, so
  /// LogEvent(name, true) on that class does nothing.
  /// </summary>
  public virtual void LogEvent(string eventName, bool isTimed)
  {
  }

  public virtual void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
  {
  }

  public virtual void EndTimedEvent(string eventName)
  {
  }

  public virtual void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
  {
  }

  public virtual void SetSessionReportsOnCloseEnabled(bool sendSessionReportsOnClose)
  {
  }

  public virtual void SetSessionReportsOnPauseEnabled(bool setSessionReportsOnPauseEnabled)
  {
  }

  public virtual void LogError(string errorId, string message, string errorClass)
  {
  }
}
