/*
 * Inspector-editable Android build settings and a config text asset, held as plain fields with no
 * behaviour.
 */
using UnityEngine;

public class AndroidConfig : MonoBehaviour
{
    public TextAsset configFile;
    public bool CheatEnabled;
    public bool ScenarioDisabled;
    public bool Freemium;
    public bool iPad;
    public string AchievementPrefix;
    public string FreemiumProductIdentifier;
    public string FirstPurchasableContent;
}
