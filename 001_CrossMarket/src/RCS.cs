/*
 * Gives static access to Subversion operations by forwarding each call to a platform-specific
 * implementation. That implementation is chosen when Instance is read. Every wrapper reads
 * Instance again, so each call gets a fresh implementation object. No state is kept between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RCS
{
	public static RCS_Impl Instance
	{
		get
		{
			// The Unix check sends any Unix-reported runtime to the Mac implementation, not just
			// the macOS editor and player.
			if (	Application.platform == RuntimePlatform.OSXEditor ||
					Application.platform == RuntimePlatform.OSXPlayer || System.Environment.OSVersion.Platform == System.PlatformID.Unix	)
				return new SubversionMac();
			else if (	Application.platform == RuntimePlatform.WindowsEditor ||
						Application.platform == RuntimePlatform.WindowsPlayer	)
				return new SubversionWin();
			else
				Debug.LogError("Unsupported platform for " + Application.platform);

			// On other platforms the error is logged and null is returned, so every wrapper then
			// throws a NullReferenceException.
			return null;
		}
	}

	public static bool Checkout(string url, string path)
	{
		return Instance.Checkout(url, path);
	}
	
	public static bool Update(string path)
	{
		return Instance.Update(path);
	}
	
	public static bool Commit(string path)
	{
		// Committing without a comment passes an empty string as the message.
		return Commit(path, string.Empty);
	}
	
	public static bool Commit(string path, string comment)
	{
		return Instance.Commit(path, comment);
	}
	
	public static bool Lock(string path)
	{
		// A plain lock passes steal as false.
		return Lock(path, false);
	}
	
	public static bool Lock(string path, bool steal)
	{
		return Instance.Lock(path, steal);
	}
	
	public static bool Unlock(string path)
	{
		return Instance.Unlock(path);
	}
	
	public static bool Add(string path)
	{
		return Instance.Add(path);
	}
	
	public static bool Delete(string path)
	{
		return Instance.Delete(path);
	}
	
	public static bool Move(string source, string destination)
	{
		return Instance.Move(source, destination);
	}
	
	public static bool Revert(string path)
	{
		return Instance.Revert(path);
	}
	
	public static List<string> GetLockedFiles(string url)
	{
      return Instance.GetLockedFiles(url);
	}
	
	public static int CurrentRevision(string path)
	{
		return Instance.CurrentRevision(path);
	}
}
