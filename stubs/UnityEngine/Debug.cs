// Stand-in for the Unity engine: Debug (log lines on standard output with their level, passed to the log callback).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Fixed at true here; Unity gives false in a non-development player.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}
		/// <summary>
		/// Only logs here; Unity pauses the Editor.
		/// </summary>
		public static void Break() { Write(LogType.Log, "Debug.Break", ""); }

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine("[" + type + "] " + text);
			if (type == LogType.Exception) Console.Out.WriteLine(stackTrace);
			Application.LogCallback callback = Application.sLogCallback;
			if (callback != null) callback(text, stackTrace, type);
		}
	}
}
