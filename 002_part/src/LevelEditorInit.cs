/*
 * Starts the runtime services on Awake, then builds a build-version string from the
 * Configs/Version text asset and passes it to a crash-uploader panel in the debug GUI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class LevelEditorInit : MonoBehaviour
{
	
	[SuppressMessage( "Microsoft.Performance", "CA1822:MarkMembersAsStatic" )]
	public void Awake()
	{
		LORVOZARatingBinding.UDIDPosting();
		LORVOZARatingBinding.Init();
		FlurryLibBinding.Init();
		LORVOZAMoreGamesBinding.Init();
		
		Time.timeScale = ConfigSwitcher.TimeScale;
		
		LocalizationManager.Init();
		AudioManager.Init();
		
		SpriteSet.Init();
		
		DebugGUI.Create();
		string BuildVersion = string.Empty;
		TextAsset TxtAsset = AssetLoader.Load<TextAsset>("Configs/Version");
		
		List<Node> versionContent = new List<Node>();
		if (TxtAsset != null)
		{
			versionContent = ConfigManager.getConfig(TxtAsset);
		}
			
		foreach (Node node in versionContent)
		{
			switch (node.name)
			{
			case "MAJOR":
				BuildVersion += (node as ValueNode).value;
				BuildVersion += ".";
				break;
			case "MINOR":
				BuildVersion += (node as ValueNode).value;
				BuildVersion += ".";
				break;
			case "SVN_REVISION":
				BuildVersion += (node as ValueNode).value;
				BuildVersion += ".";
				break;
			case "ASSET_SERVER_REVISION":
				BuildVersion += (node as ValueNode).value;
				break;
			}
		}
		
		// Add DebugGUI if needed
		DebugGUI.Add(new CrashUploaderGUI(BuildVersion), true, true, true);
	}
}
