using System.IO;
using UnityEngine;

/// <summary>
/// Files shipped beside the program rather than inside the player data: the folder "ExternalData" next to
/// Application.dataPath (locale text under Locale/&lt;code&gt;/, Splash.txt and the splash images).
/// </summary>
public static class ExternalData
{
	private static string FullPath(string path)
	{
		return Path.Combine(Path.GetDirectoryName(Application.dataPath), "ExternalData", path);
	}

	/// <summary>
	/// A file:// request for the file; yield on it, then read text, bytes or texture.
	/// </summary>
	public static WWW LoadAsyncWWW(string path)
	{
		return new WWW("file://" + FullPath(path));
	}

	/// <summary>
	/// The whole file, or an empty string (and an error in the log) when it is missing.
	/// </summary>
	public static string LoadTextFromExternalData(string path)
	{
		string fullPath = FullPath(path);
		if (!File.Exists(fullPath))
		{
			Debug.LogError("ExternalData: missing " + fullPath);
			return string.Empty;
		}
		return File.ReadAllText(fullPath);
	}

	/// <summary>
	/// The image file as a texture named after it, or null (and an error in the log) when it is missing.
	/// </summary>
	public static Texture LoadTextureFromExternalData(string path)
	{
		string fullPath = FullPath(path);
		if (!File.Exists(fullPath))
		{
			Debug.LogError("ExternalData: missing " + fullPath);
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(fullPath));
		texture.name = Path.GetFileNameWithoutExtension(path);
		return texture;
	}
}
