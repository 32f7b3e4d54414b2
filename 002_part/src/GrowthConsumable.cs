/*
 * Growth boost that stores its Factor under GrowthBoost in the shared bonus dictionary while
 * active and removes it on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrowthConsumable : BaseConsumable
{
    // Use this for initialization
    void Start ()
	{
        base.Start();
        // Dictionary.Add throws if a growth boost is already registered.
        BonusDictionary.Add(ConsumablesManager.BonusType.GrowthBoost, mFactor);
        AudioManager.PlayOneShotSFX("045_bonus_arbre_activation");


    }

    public override string GetSpriteName()
    {
        return "icon_bonus_fertilizer";
    }

    // Update is called once per frame
    void Update ()
	{
        base.Update();
	}

    public override void Destroy()
    {
        BonusDictionary.Remove(ConsumablesManager.BonusType.GrowthBoost);
        base.Destroy();
    }


}
