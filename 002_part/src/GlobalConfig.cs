/*
 * Holds global settings as named value nodes parsed from config text. Awake loads them once, from
 * a file on disk or from a bundled asset, and the object is kept alive across scene loads.
 * GetOrCreate finds the object by name or builds one, and the typed getters read the dictionary
 * that ParseConfig fills.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class GlobalConfig : MonoBehaviour,IDisposable
{
	//loading
	private Dictionary<string,ValueNode> mValue = new Dictionary<string, ValueNode>();
	public readonly string DEV_LOADING_PATH = "http://dev.gamestudio.example/pyramid/";
    public static string[] FacebookChapterPictures =
    {
        "http://metrics.publisher.example/images/pr/medal.png",
        "http://metrics.publisher.example/images/pr2/SB_01.png",
        "http://metrics.publisher.example/images/pr2/SB_02.png",
        "http://metrics.publisher.example/images/pr2/SB_03.png",
        "http://metrics.publisher.example/images/pr2/SB_10.png",
        "http://metrics.publisher.example/images/pr2/SB_04.png",
        "http://metrics.publisher.example/images/pr2/SB_05.png",
        "http://metrics.publisher.example/images/pr2/SB_07.png",
        "http://metrics.publisher.example/images/pr2/SB_08.png",
    };


    private WWW www;
	public IEnumerator getConfig()
	{
		yield return www;
		
		string configstring = www.text;
	
		List<Node> config_array = new List<Node>();
		
		config_array = ConfigManager.getConfig(configstring);
		
		ParseConfig(config_array);

	}

	void Awake()
	{
        if (ConfigSwitcher.IsLoadFromSVN)
        {
            // ReadAllText throws if this file is missing, and no fallback to the bundled asset is
            // tried.
            var lines = System.IO.File.ReadAllText(@"SVN/Configs/Global.txt");
            ParseConfig(ConfigManager.getConfig(lines));
        }
        else
        {
            var textAsset = AssetLoader.Load<TextAsset>(@"Configs/Global");
            List<Node> config_array = null;
            // If the asset is missing, no values are loaded and every getter throws for any key.
            if (textAsset != null)
            {
                config_array = ConfigManager.getConfig(textAsset);
                ParseConfig(config_array);
            }
        }

        DontDestroyOnLoad(gameObject);
	}

	public static GlobalConfig GetOrCreate()
	{
		var globalConfigObject = GameObject.Find("GlobalConfig");
		if (globalConfigObject == null)
		{
			globalConfigObject = new GameObject("GlobalConfig");
			globalConfigObject.AddComponent<GlobalConfig>();
		}
		return globalConfigObject.GetComponent<GlobalConfig>();
	}


	private void ParseConfig(List<Node> config)
	{
		foreach(var child in config)
		{


			// Only value nodes are kept and other node types are skipped; a repeated name
			// overwrites the earlier entry.
			ValueNode valueNode = child as ValueNode;
			if(valueNode != null)
			{
				mValue[child.name] = valueNode;
			}

		}
	}

	public string GetStringValue(string key)
	{
		return mValue[key].value;
	}

	public int GetIntValue(string key)
	{
		// A missing key throws KeyNotFoundException; a node of another type makes the as-cast
		// null, so the read throws.
		return (mValue[key] as IntNode).intValue;
	}

	public float GetFloatValue(string key)
	{
		return (mValue[key] as FloatNode).floatValue;
	}

	~GlobalConfig()
	{
		Dispose(false);
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The finalizer passes false and releases nothing; only an explicit Dispose call disposes the
	/// request.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (www != null)
			{
				www.Dispose();
				www = null;
			}
		}
	}
}
