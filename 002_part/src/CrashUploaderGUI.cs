using System.IO;
using UnityEngine;

/// <summary>
/// Debug overlay element showing the build version and the player log a crash report would send.
/// No crash server can be reached here, so "Upload" only logs that path.
/// </summary>
public class CrashUploaderGUI : DebugGUI.Element
{
	private string mVersion;
	// Where the player writes its log, beside its data.
	private string mLogPath = Path.Combine(Application.dataPath, "output_log.txt");
	private bool mLogExists = false;

	public CrashUploaderGUI(string version)
	{
		mVersion = version;
	}

	public int Order()
	{
		return 0;
	}

	public void UpdateGUI(bool inMenu)
	{
		if (inMenu)
		{
			mLogExists = File.Exists(mLogPath);
		}
	}

	public void DisplayGUI(bool inMenu)
	{
		GUILayout.Label("Version " + mVersion);
		if (!inMenu)
		{
			return;
		}
		if (!mLogExists)
		{
			GUILayout.Label("No crash log at " + mLogPath);
		}
		else if (GUILayout.Button("Upload crash log"))
		{
			Debug.LogWarning("CrashUploaderGUI: no crash server can be reached, log not sent: " + mLogPath);
		}
	}
}
