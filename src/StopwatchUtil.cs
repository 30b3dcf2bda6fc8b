/*
 * Times a using block: the stopwatch starts at construction, and Dispose stops it and logs the
 * label with the elapsed whole milliseconds.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class StopwatchUtil : IDisposable
{
	private string _text;
	private Stopwatch _stopwatch;

	public StopwatchUtil(string text = null)
	{
		_text = text;
		_stopwatch = Stopwatch.StartNew();
	}

	public  virtual	void	Dispose ()
	{
		_stopwatch.Stop();
		Debug.Log(string.Format("Profiled {0}: {1:0.00}ms", _text, _stopwatch.ElapsedMilliseconds));
	}
}
