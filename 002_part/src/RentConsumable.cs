using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Multiplies the gold collected from every building type whose name contains "house" while active,
/// then divides it back on Destroy.
/// </summary>
public class RentConsumable : BaseConsumable
{
    private bool mRentReset = false;

    // Use this for initialization
    void Start ()
	{
        base.Start();
        BonusDictionary.Add(ConsumablesManager.BonusType.RentBonus, mFactor);
        AudioManager.PlayOneShotSFX("042_bonus_loyer_activation");

        foreach (string item in BuildingsInfoLoader.GetListOfTypeNames())
        {
            if (item.ToLower().Contains("house"))
                BuildingsInfoLoader.GetBuildingInfo(item).CollectedGold = (int)(BuildingsInfoLoader.GetBuildingInfo(item).CollectedGold * mFactor);        
        }
        
    }

    public override string GetSpriteName()
    {
        return "icon_bonus_rent";
    }

    // Update is called once per frame
    void Update ()
	{
        base.Update();
	}

    /// <summary>
    /// This also runs the rent reset when the object is destroyed; the reset only runs once.
    /// </summary>
    void OnDestroy()
    {
        Destroy();
    }

    public override void Destroy()
    {
        if (mRentReset)
            return;
        mRentReset = true;

        // Reset rent values.
        foreach (string item in BuildingsInfoLoader.GetListOfTypeNames())
        {
            if (item.ToLower().Contains("house"))
                BuildingsInfoLoader.GetBuildingInfo(item).CollectedGold = Mathf.RoundToInt(BuildingsInfoLoader.GetBuildingInfo(item).CollectedGold / mFactor);
        }
        
        BonusDictionary.Remove(ConsumablesManager.BonusType.RentBonus);
        base.Destroy();
    }


}
