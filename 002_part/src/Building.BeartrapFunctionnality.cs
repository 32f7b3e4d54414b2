/*
 * Keeps three per-harvest-level tables for a beartrap building: food amounts, stone amounts and a
 * time-before-collect value. Each table is indexed from 0 up to HARVEST_MAX_COUNT - 1.
 * SetInstanceValues fills all three from a node dictionary, using keys that carry the 1-based
 * level number. The string-keyed Get/Set accessors then read and write single entries by those
 * same key names. The accessors recognise only levels 1 to 5 by name; any other key logs a
 * warning, and getters return 0 for it.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Building : MonoBehaviour {
    public partial class BeartrapFunctionnality : BaseFunctionnality {
        /// <summary>
        /// A null Element leaves all three tables unchanged. Otherwise every slot is overwritten
        /// with whatever GetIntNodeSafe or GetFloatNodeSafe returns for its key.
        /// </summary>
        public override void SetInstanceValues(Dictionary<string, Node> Element) {
            if (Element != null) {
                for (int harvestLevel = 0; harvestLevel < HARVEST_MAX_COUNT; ++harvestLevel) {
                    // The key number is the index plus one, so slot 0 reads
                    // "INSTANCE_HARVEST1_FOOD" and slot 2 reads "INSTANCE_HARVEST3_FOOD".
                    var addressFood = "INSTANCE_HARVEST" + (harvestLevel + 1) + "_FOOD";
                    this.mBeartrapFood[harvestLevel] = Element.GetIntNodeSafe(addressFood).intValue;
                }

                for (int harvestLevel = 0; harvestLevel < HARVEST_MAX_COUNT; ++harvestLevel) {
                    // Stone keys follow the food pattern, with only the suffix changed, e.g. slot
                    // 1 reads "INSTANCE_HARVEST2_STONE".
                    var addressStone = "INSTANCE_HARVEST" + (harvestLevel + 1) + "_STONE";
                    this.mBeartrapStone[harvestLevel] = Element.GetIntNodeSafe(addressStone).intValue;
                }

                for (int harvestLevel = 0; harvestLevel < HARVEST_MAX_COUNT; ++harvestLevel) {
                    // Time keys put the level number at the end instead of in the middle, so slot
                    // 0 reads "INSTANCE_TIME_BEFORE_COLLECT_1". Values are floats, unlike the
                    // integer food and stone amounts.
                    var addressTimeBeforeCollect = "INSTANCE_TIME_BEFORE_COLLECT_" + (harvestLevel + 1);
                    this.mTimeBeforeCollect[harvestLevel] = Element.GetFloatNodeSafe(addressTimeBeforeCollect).floatValue;
                }
            }
        }

        /// <summary>
        /// Translates the 1-based name suffix to a 0-based index, e.g.
        /// "INSTANCE_TIME_BEFORE_COLLECT_3" returns mTimeBeforeCollect[2]. Any other name logs a
        /// warning and yields 0.
        /// </summary>
        public override float GetFloatInstanceField(string FieldName) {
            switch (FieldName) {
                case "INSTANCE_TIME_BEFORE_COLLECT_1": return this.mTimeBeforeCollect[0];
                case "INSTANCE_TIME_BEFORE_COLLECT_2": return this.mTimeBeforeCollect[1];
                case "INSTANCE_TIME_BEFORE_COLLECT_3": return this.mTimeBeforeCollect[2];
                case "INSTANCE_TIME_BEFORE_COLLECT_4": return this.mTimeBeforeCollect[3];
                case "INSTANCE_TIME_BEFORE_COLLECT_5": return this.mTimeBeforeCollect[4];
                default: Debug.LogWarning("Unknown field [" + FieldName + "] with function GetFloatInstanceField() in building functionnality [TreasureFunctionnality]"); return 0;
            }
        }

        /// <summary>
        /// Uses the same name-to-index mapping as the float getter. Unknown names only log a
        /// warning, and no slot is written.
        /// </summary>
        public override void SetFloatInstanceField(string FieldName, float Value) {
            switch (FieldName) {
                case "INSTANCE_TIME_BEFORE_COLLECT_1": this.mTimeBeforeCollect[0] = Value; break;
                case "INSTANCE_TIME_BEFORE_COLLECT_2": this.mTimeBeforeCollect[1] = Value; break;
                case "INSTANCE_TIME_BEFORE_COLLECT_3": this.mTimeBeforeCollect[2] = Value; break;
                case "INSTANCE_TIME_BEFORE_COLLECT_4": this.mTimeBeforeCollect[3] = Value; break;
                case "INSTANCE_TIME_BEFORE_COLLECT_5": this.mTimeBeforeCollect[4] = Value; break;
                default: Debug.LogWarning("Unknown field [" + FieldName + "] with function SetIntInstanceField() in building functionnality [TreasureFunctionnality]"); break;
            }
        }

        /// <summary>
        /// Each level has a stone key and a food key, routed to separate tables, e.g.
        /// "INSTANCE_HARVEST4_FOOD" returns mBeartrapFood[3]. Unrecognised names log a warning and
        /// return 0.
        /// </summary>
        public override int GetIntInstanceField(string FieldName) {
            switch (FieldName) {
                case "INSTANCE_HARVEST1_STONE": return this.mBeartrapStone[0];
                case "INSTANCE_HARVEST1_FOOD": return this.mBeartrapFood[0];
                case "INSTANCE_HARVEST2_STONE": return this.mBeartrapStone[1];
                case "INSTANCE_HARVEST2_FOOD": return this.mBeartrapFood[1];
                case "INSTANCE_HARVEST3_STONE": return this.mBeartrapStone[2];
                case "INSTANCE_HARVEST3_FOOD": return this.mBeartrapFood[2];
                case "INSTANCE_HARVEST4_STONE": return this.mBeartrapStone[3];
                case "INSTANCE_HARVEST4_FOOD": return this.mBeartrapFood[3];
                case "INSTANCE_HARVEST5_STONE": return this.mBeartrapStone[4];
                case "INSTANCE_HARVEST5_FOOD": return this.mBeartrapFood[4];
                default: Debug.LogWarning("Unknown field [" + FieldName + "] with function GetIntInstanceField() in building functionnality [BeartrapFunctionnality]"); return 0;
            }
        }

        /// <summary>
        /// Mirrors GetIntInstanceField key for key, so a value written under a name can be read
        /// back under the same name. Unknown names are ignored apart from a warning.
        /// </summary>
        public override void SetIntInstanceField(string FieldName, int Value) {
            switch (FieldName) {
                case "INSTANCE_HARVEST1_STONE": this.mBeartrapStone[0] = Value; break;
                case "INSTANCE_HARVEST1_FOOD": this.mBeartrapFood[0] = Value; break;
                case "INSTANCE_HARVEST2_STONE": this.mBeartrapStone[1] = Value; break;
                case "INSTANCE_HARVEST2_FOOD": this.mBeartrapFood[1] = Value; break;
                case "INSTANCE_HARVEST3_STONE": this.mBeartrapStone[2] = Value; break;
                case "INSTANCE_HARVEST3_FOOD": this.mBeartrapFood[2] = Value; break;
                case "INSTANCE_HARVEST4_STONE": this.mBeartrapStone[3] = Value; break;
                case "INSTANCE_HARVEST4_FOOD": this.mBeartrapFood[3] = Value; break;
                case "INSTANCE_HARVEST5_STONE": this.mBeartrapStone[4] = Value; break;
                case "INSTANCE_HARVEST5_FOOD": this.mBeartrapFood[4] = Value; break;
                default: Debug.LogWarning("Unknown field [" + FieldName + "] with function SetIntInstanceField() in building functionnality [BeartrapFunctionnality]"); break;
            }
        }
    }
}
