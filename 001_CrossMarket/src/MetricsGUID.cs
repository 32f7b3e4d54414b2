/*
 * Chooses a persistent per-user identifier and stores it in three places. The constructor takes
 * the first non-empty value from PlayerPrefs, then a file under the persistent data path, then a
 * file under the roaming application-data folder. With none of these it uses the device's unique
 * identifier. It writes the chosen value back to all three, so any one surviving store restores
 * the others.
 */
using System;
using System.Net.NetworkInformation;
using UnityEngine;

#pragma warning disable 162

/// <summary>
/// This class provides unique identification of the user
/// </summary>
public class MetricsGUID
{
	private const string PersistentDataGUID = "/GUID.txt";
	/// <summary>
	/// Sits outside the app's persistent data path, so this copy is independent of the app's own
	/// storage.
	/// </summary>
	private static readonly string ExternalStorageGUID = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/FenteRa/GUID.txt";
	
	#region Private members
	
	/// <summary>
	/// The GUID.
	/// </summary>
	private string guid;
	
	#endregion
	
	public MetricsGUID()
	{
		guid = GetGUIDFromConfig();
		WriteGUIDToConfig(guid);

		if(Debug.isDebugBuild)
			Debug.Log(guid);
	}
	
	public override string ToString()
	{
		return guid;
	}
	
	#region GUID retrieval
	
	private static string GetGUIDFromConfig()
	{
		// A PlayerPrefs value wins even when the files hold a different one.
		if(PlayerPrefs.HasKey("GUID"))
			return PlayerPrefs.GetString("GUID");

		var gPath = Application.persistentDataPath + PersistentDataGUID;
		if(System.IO.File.Exists(gPath))
		{
			var trimmed = System.IO.File.ReadAllText(gPath).Trim();
			if(!String.IsNullOrEmpty(trimmed))
				return trimmed;
		}

		if(System.IO.File.Exists(ExternalStorageGUID))
		{
			var trimmed = System.IO.File.ReadAllText(ExternalStorageGUID).Trim();
			if(!String.IsNullOrEmpty(trimmed))
				return trimmed;
		}

		return SystemInfo.deviceUniqueIdentifier;
	}
	
	private static void WriteGUIDToConfig(string guid)
	{
		var gPath = Application.persistentDataPath + PersistentDataGUID;

		// Access denial is caught separately for each file, so one unwritable location doesn't
		// stop the other; other IO exceptions still propagate.
		PlayerPrefs.SetString("GUID", guid);
		try
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(gPath));
			System.IO.File.WriteAllText(gPath, guid);
		}
		catch(System.UnauthorizedAccessException)
		{ }

		try
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(ExternalStorageGUID));
			System.IO.File.WriteAllText(ExternalStorageGUID, guid);
		}
		catch(System.UnauthorizedAccessException)
		{ }
	}

	#endregion

	#region Checksum generation

	private static string GetMACChecksum()
	{
		var buffer = new System.IO.MemoryStream();
		var writer = new System.IO.BinaryWriter(buffer);
		
		foreach(var iface in NetworkInterface.GetAllNetworkInterfaces())
		{
			if(iface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
				writer.Write(iface.GetPhysicalAddress().GetAddressBytes());
		}
		
		writer.Flush();
		buffer.Flush();
		
		if(buffer.Length == 0)
			return null;

		var key = new byte[16];
		var cpt = 0;
		foreach(var b in buffer.ToArray())
		{
			key[cpt & 15] ^= b;
			cpt++;
		}

		return new Guid(key).ToString();
	}

	#endregion
}
