/*
 * Inspector-editable iOS build settings, including a target name and numeric app ID, plus a config
 * text asset, with copyOverrides starting true.
 */
using UnityEngine;

public class iOSConfig : MonoBehaviour
{
    public TextAsset configFile;
    public bool copyOverrides = true;
    public bool CheatEnabled;
    public bool ScenarioDisabled;
    public bool Freemium;
    public bool iPad;
    public string AchievementPrefix;
    public string FreemiumProductIdentifier;
    public string FirstPurchasableContent;
    public string TargetName;
    public int AppleAppID;
}
