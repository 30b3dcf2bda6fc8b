// Stand-in for the Unity engine: UnityEngine.Debug. Each message is written to the console as one
// line with its level and raised on Application.logMessageReceived; drawing calls do nothing.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) return;
			string condition = exception.GetType().Name + ": " + exception.Message;
			Emit(LogType.Exception, condition, exception.ToString());
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static void Write(LogType type, object message)
		{
			Emit(type, message == null ? "Null" : message.ToString(), string.Empty);
		}

		static void Emit(LogType type, string condition, string stackTrace)
		{
			string line = "[" + type + "] " + condition;
			if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
			{
				// The exception's first frame keeps the line useful on its own.
				int at = stackTrace.IndexOf("   at ", StringComparison.Ordinal);
				if (at >= 0)
				{
					int end = stackTrace.IndexOf('\n', at);
					line += " (" + (end < 0 ? stackTrace.Substring(at + 3) : stackTrace.Substring(at + 3, end - at - 3)).Trim() + ")";
				}
			}
			Console.WriteLine(line);
			Application.RaiseLog(condition, stackTrace, type);
		}
	}
}
