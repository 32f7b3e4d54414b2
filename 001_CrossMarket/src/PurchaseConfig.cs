/*
 * Inspector component with a config asset and a real-market flag that is true by default.
 */
using UnityEngine;
public class PurchaseConfig: MonoBehaviour
{
    public TextAsset configFile;
    public bool UseRealMarket = true;
}
