/*
 * Base class each analytics backend extends to receive plain or parameterised events.
 */
using System.Collections.Generic;

using UnityEngine;


public abstract class BIWrapper
{
	public abstract void LogEvent(string eventName);
	public abstract void LogEvent(string eventName, Dictionary<string,string> parameters);
}
