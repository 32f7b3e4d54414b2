/*
 * Lazily creates a single instance that hooks Unity's log callback and forwards each log message,
 * stack trace and type to whoever subscribed to the Log event.
 */
using UnityEngine;

public class LogManager
{
	private static LogManager _instance = null;
	private LogManager()
    {
		Application.RegisterLogCallback(HandleLog);
	}
	
	public static LogManager Instance
	{
		get
		{
			if(_instance == null) {
				_instance = new LogManager();
			}
			return _instance;
		}
	}
	
	private void HandleLog(string logString, string stackTrace, LogType type) {
		// With no subscribers the message is dropped.
		if(Log != null) {
			Log(logString, stackTrace, type);
		}
	}
	
	public event System.Action<string, string, LogType> Log;
}
