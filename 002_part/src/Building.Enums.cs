/*
 * Declares the enums that name a building's state families, its individual states, its transition
 * data kinds and the player actions, nested in Building so they are written as
 * Building.BuildingStateID and so on. It also gives Building's nested TreasureFunctionnality its
 * five integer instance values. SetInstanceValues fills all five together from a node dictionary.
 * GetIntInstanceField and SetIntInstanceField then read or overwrite them one at a time, using the
 * same five key strings.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Building : MonoBehaviour
{
    /// <summary>
    /// A coarse grouping of states; BuildingManager leaves buildings whose current state is in the
    /// Construction family out of its per-type counts.
    /// </summary>
    public enum BuildingStateFamilyID
    {
        Idle,
        Upgrade,
        Construction,
        Destroy,
        Collect,
        Trade,
        Orphan

    }

    public enum TransitionDataType
    {
        Base,
        Standard,
        MainBuilding,
        Egg
    }

    /// <summary>
    /// No member is given an explicit value, so each takes its position counted from 0; inserting
    /// or reordering a member shifts the number of every member after it.
    /// </summary>
    public enum BuildingStateID
    {
        /// <summary>
        /// None is 0, so it is the value of any field of this type that was never assigned.
        /// </summary>
        None,
        Idle_Default,
        Idle_BuildSite,
        Idle_Obstacle,
        Idle_NomadObstacle,
        Idle_DealerObstacle,
        Idle_FireCampObstacle,
        Idle_CrocodileObstacle,
        Idle_ObstacleRemoved,
        Idle_BridgeRepaired,
        Idle_House,
        Idle_ThiefHideout,
        Idle_Bank,
        Idle_MainBuilding,
        /// <summary>
        /// BuildingManager treats buildings in Idle_EmbellishCivillization,
        /// Wait_EmbellishCivillizationNeedsCare or Idle_EmbellishTree as active embellishments.
        /// </summary>
        Idle_EmbellishCivillization,
        Idle_EmbellishTree,
        Idle_Beartrap,
        Idle_Treasure,
        Idle_ObjectBuilding,
        Idle_Quarry,
        Idle_PortNotActivated,
        Idle_Market,
        Idle_Eater,
        Idle_Egg_StartUp,

        Construction_Default,

        Collect_Default,
        Collect_Bank,

        Upgrade_Default,
        Upgrade_Eater,
        Upgrade_DigBeartrap,
        Upgrade_DigTreasure,
        Upgrade_CollectObject_building,

        Destroy_Default,
        Destroy_EmbellishCivillization,
        Destroy_Croco,
        Destroy_Obstacle,
        Destroy_Bridge,
        Destroy_Nomad,
        Destroy_Dealer,
        Destroy_FireCamp,

        Trading_Port,
        Trading_Market,

        DoAction_CivillizationEmbellish,
        DoAction_TreeEmbellish,

        Burglary,
        Activate_Port,

        TreasureOpenedState,

        ObjectBuilding_CollectedState,

        SpruceUp,
        Training,

        DigStone,

        HarvestEgg,

        Wait_Worker,
        Wait_Priest,
        Wait_HousePriest,
        Wait_Rent,
        WaitBoat_Port,

        Wait_PortTradeAvailable,
        Wait_MarketTradeAvailable,

        Wait_EmbellishCivillizationNeedsCare,
        Wait_EmbellishCivillizationBroken,
        Wait_EmbellishTreeGrowth,
        Wait_EmbellishTreeMature,
        Wait_EmbellishTreeBlossom,

        Wait_BeartrapHarvestAvailable,
        Wait_TreasureHarvestAvailable,
        Wait_ObjectBuildingHarvestAvailable,

        Wait_Egg_Growth,
        Wait_Egg_Mature,
        Wait_Egg_Rotten,

    }

    public enum BuildingAction
    {
        None,

        Collect,
        Harvest,
        Build,
        Upgrade,
        DoActionOnEmbellish,
        Cancel,
        Demolish,
        SpruceUp,
        Dig,
        Burglary,
        ActivatePort,
        Trade,
        Eat,
    }

    public partial class TreasureFunctionnality : BaseFunctionnality
    {
        /// <summary>
        /// A null dictionary leaves all five fields unchanged; otherwise every field is overwritten
        /// from its INSTANCE_ key, read through GetIntNodeSafe.
        /// </summary>
        public override void SetInstanceValues(Dictionary<string, Node> Element)
        {
            if (Element != null)
            {
                mTreasureFood = Element.GetIntNodeSafe("INSTANCE_HARVEST1_FOOD").intValue;
                mTreasureStone = Element.GetIntNodeSafe("INSTANCE_HARVEST1_STONE").intValue;
                mTreasureWorker = Element.GetIntNodeSafe("INSTANCE_HARVEST1_WORKER").intValue;
                mTreasurePriest = Element.GetIntNodeSafe("INSTANCE_HARVEST1_PRIEST").intValue;
                mMummyChance = Element.GetIntNodeSafe("INSTANCE_MUMMY_CHANCE").intValue;
            }
        }


        /// <summary>
        /// An unknown name logs a warning and returns 0, so a misspelt key reads as zero instead of
        /// failing.
        /// </summary>
        public override int GetIntInstanceField(string FieldName)
        {
            switch (FieldName)
            {
                case "INSTANCE_HARVEST1_STONE": return mTreasureStone;
                case "INSTANCE_HARVEST1_FOOD": return mTreasureFood;
                case "INSTANCE_HARVEST1_WORKER": return mTreasureWorker;
                case "INSTANCE_HARVEST1_PRIEST": return mTreasurePriest;
                case "INSTANCE_MUMMY_CHANCE": return mMummyChance;
                default: break;
            }
            Debug.LogWarning("Unknown field [" + FieldName + "] with function GetIntInstanceField() in building functionnality [TreasureFunctionnality]");
            return 0;
        }


        /// <summary>
        /// Key strings must match those in SetInstanceValues exactly; an unknown name logs a
        /// warning and changes nothing.
        /// </summary>
        public override void SetIntInstanceField(string FieldName, int Value)
        {
            switch (FieldName)
            {
                case "INSTANCE_HARVEST1_STONE":
                    mTreasureStone = Value;
                    break;
                case "INSTANCE_HARVEST1_FOOD":
                    mTreasureFood = Value;
                    break;
                case "INSTANCE_HARVEST1_WORKER":
                    mTreasureWorker = Value;
                    break;
                case "INSTANCE_HARVEST1_PRIEST":
                    mTreasurePriest = Value;
                    break;
                case "INSTANCE_MUMMY_CHANCE":
                    mMummyChance = Value;
                    break;
                default:
                    Debug.LogWarning("Unknown field [" + FieldName + "] with function SetIntInstanceField() in building functionnality [TreasureFunctionnality]");
                    break;
            }
        }
    }

}
