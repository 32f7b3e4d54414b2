/*
 * Reports an egg's harvest, computing it on the first request from the egg type and then returning
 * the stored type and amount.
 */
using UnityEngine;

public partial class Building
{
    public partial class EggFunctionnality : BaseFunctionnality
    {
        public void GetCurrentHarvest(out ResourceType Type, out int ResourceValue)
        {
            // None here triggers the setter for the egg type. Once a setter stores a type other
            // than None, later calls skip this block.
            if (mHarvestType == ResourceType.None)
            {
                switch (mEggType)
                {
                    case EggType.FoodEgg:
                        SetFoodEggHarvest();
                        break;
                    case EggType.StoneEgg:
                        SetStoneEggHarvest();
                        break;
                    case EggType.SlowUnknownEgg:
                        SetSlowEggHarvest();
                        break;
                    case EggType.FastUnknownEgg:
                        SetFastEggHarvest();
                        break;
                    // An unknown egg type leaves the harvest at None and 0, so every later call
                    // retries and logs again.
                    default:
                        mHarvestType = ResourceType.None;
                        mHarvestValue = 0;
                        Debug.LogError("mEggFunctionnality: Unknown Egg Type : " + mEggType);
                        break;
                }
            }
            Type = mHarvestType;
            ResourceValue = mHarvestValue;
        }
    }
}
