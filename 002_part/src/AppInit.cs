using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

public class AppInit : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void Awake()
    {
        LORVOZARatingBinding.UDIDPosting();
        LORVOZARatingBinding.Init();
        FlurryLibBinding.Init();
        LORVOZAMoreGamesBinding.Init();
        Time.timeScale = ConfigSwitcher.TimeScale;
        SaveGames.Init();
        AudioManager.Init();
        ProgressManager.Init();
        SpriteSet.Init();

        #if (!UNITY_IPHONE)
        //No Screen Config object in Android/PC to handle user input
        Application.LoadLevelAdditive("AppInitAdditivePC");
        #endif

        //Make the debug GUI
        DebugGUI.Create();

        MetricsManagerScript.ClientConfigReceivedEvent += Coupons.OnClientConfigReceived;
        MetricsManagerScript.ClientConfigReceivedEvent += Market.OnClientConfigReceived;
        MetricsManagerScript.ClientConfigReceivedEvent += GlobalConfigUpdater.OnClientConfigReceived;

        //Add the crash uploader GUI
        if (Debug.isDebugBuild && ConfigSwitcher.IsLoadFromSVN)
        {
            string revisionString = string.Empty;

            TextAsset verTxtAsset = AssetLoader.Load<TextAsset>("Configs/Version");
            List<Node> nodeList = new List<Node>();

            if (verTxtAsset != null)
            {
                nodeList = ConfigManager.getConfig(verTxtAsset);
            }

            foreach (Node node in nodeList)
            {
                switch (node.name)
                {
                case "MAJOR":
                    revisionString += (node as ValueNode).value;
                    revisionString += ".";
                    break;
                case "MINOR":
                    revisionString += (node as ValueNode).value;
                    revisionString += ".";
                    break;
                case "SVN_REVISION":
                    revisionString += (node as ValueNode).value;
                    revisionString += ".";
                    break;
                case "ASSET_SERVER_REVISION":
                    revisionString += (node as ValueNode).value;
                    break;
                }
            }

            DebugGUI.Add(new CrashUploaderGUI(revisionString), true, true, true);
        }
    }

    void Start()
    {
        LocalizationManager.Init();
    }
}
