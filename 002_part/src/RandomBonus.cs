/*
 * Picks one of seven bonuses at random on start, creates it on a new GameObject with fixed values,
 * and destroys itself right away. The new bonus then runs its own Start.
 */
using UnityEngine;
using System;

public class RandomBonus : BaseConsumable {

    // Use this for initialization
    void Start()
    {
        // base.Start still shows the flash and starts the icon timer for this short-lived object.
        base.Start();
        GameObject newBonusGO = new GameObject();
        // The int overload of Random.Range excludes the maximum, giving values 0 to 6.
        int TypeOfBonus = UnityEngine.Random.Range(0,7);
        if(TypeOfBonus == 7)
            TypeOfBonus = 6;

        // Cases 0 and 1 grant 1000 each. Only case 2 sets a duration, 10 s; the other cases keep
        // 0, which Init turns into -1, so they do not expire by time.
        switch(TypeOfBonus)
        {
            case 0:
                AddGoldConsumable newAddGold = newBonusGO.AddComponent<AddGoldConsumable>();
                newAddGold.Quantity = 1000;
                break;
            case 1:
                AddStoneConsumable newAddStone = newBonusGO.AddComponent<AddStoneConsumable>();
                newAddStone.Quantity = 1000;
                break;
            case 2:
                TimePauseConsumable newTimePause = newBonusGO.AddComponent<TimePauseConsumable>();
                newTimePause.Duration = 10;
                break;
            case 3:
                GrowthConsumable newGrowthBoost = newBonusGO.AddComponent<GrowthConsumable>();                
                newGrowthBoost.Factor = 2;
                break;
            case 4:
                RentConsumable newRentBonus = newBonusGO.AddComponent<RentConsumable>();
                newRentBonus.Factor = 2;
                break;
            case 5:
                RunningSpeedConsumable newSpeedBonus = newBonusGO.AddComponent<RunningSpeedConsumable>();
                newSpeedBonus.Factor = 2;
                break;
	        case 6:
		        MagnifyingGlassBonus newMagnifyingGlass = newBonusGO.AddComponent<MagnifyingGlassBonus>();
		        break;
        }

       Destroy();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
    public override void Destroy()
    {
        base.Destroy();
    }


}
