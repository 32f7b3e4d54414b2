/*
 * Speed bonus that keeps its Factor under SpeedBonus in the shared bonus dictionary from Start
 * until Destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunningSpeedConsumable : BaseConsumable
{
   

    // Use this for initialization
    void Start()
    {
        base.Start();
        // Add throws if the key is already present, so only one speed bonus can be registered at a
        // time.
        BonusDictionary.Add(ConsumablesManager.BonusType.SpeedBonus, mFactor);
        AudioManager.PlayOneShotSFX("046_bonus_marche_activation");

    }

    public override string GetSpriteName()
    {
        return "icon_bonus_speed";
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    public override void Destroy()
    {
        BonusDictionary.Remove(ConsumablesManager.BonusType.SpeedBonus);
        base.Destroy();
    }


}
