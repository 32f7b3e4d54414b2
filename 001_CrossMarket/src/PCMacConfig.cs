/*
 * Inspector-editable desktop build settings and a config text asset, held as plain fields without
 * logic.
 */
using UnityEngine;

public class PCMacConfig : MonoBehaviour
{
    public TextAsset configFile;
    public bool LoadFromSVN;
    public bool CheatEnabled;
    public bool ScenarioDisabled;
    public bool IsLevelBalancingLog;
    public string FreemiumProductIdentifier;
    public string FirstPurchasableContent;
}
