/*
 * Tracks an egg building's egg type, growth level, last valid state and pending harvest. All
 * durations are looked up from BuildingsInfoLoader.EggInfos by egg type. SetEggCurrentSprite
 * rebuilds the building sprite from the state and growth level. The private Set*EggHarvest methods
 * choose a harvest resource and amount from the current chapter's preset tables, indexed by growth
 * level. Serialize and Deserialize persist five '$'-separated fields.
 */
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour {
    public partial class EggFunctionnality : BaseFunctionnality {
        private EggType mEggType = EggType.None;
        /// <summary>
        /// Stands in for the current state when that state is HarvestEgg or Wait_Priest. The
        /// harvest methods also use it to decide whether any value is due.
        /// </summary>
        private BuildingStateID mLastValidEggState = BuildingStateID.Idle_Egg_StartUp;
        private int mEggGrowthLevel;
        private int mHarvestValue;
        private ResourceType mHarvestType;

        public EggFunctionnality(Building Owner) : base(Owner) {
        }

        public EggType EggType {
            get { return this.mEggType; }
            set { this.mEggType = value; }
        }

        public BuildingStateID LastValidEggState {
            get { return this.mLastValidEggState; }
            set { this.mLastValidEggState = value; }
        }

        public int EggGrowthLevel {
            get { return this.mEggGrowthLevel; }
        }

        /// <summary>
        /// Enums are written via ToString, e.g. "FoodEgg$Wait_Egg_Growth$3$20$Food". Deserialize
        /// parses them through TypeConverter with the enum type and casts through int.
        /// </summary>
        public override string Serialize() {
            StringBuilder sb = new StringBuilder(256);
            sb.Append(this.mEggType.ToString());
            sb.Append('$');
            sb.Append(this.mLastValidEggState.ToString());
            sb.Append('$');
            sb.Append(this.mEggGrowthLevel.ToString());
            sb.Append('$');
            sb.Append(this.mHarvestValue.ToString());
            sb.Append('$');
            sb.Append(this.mHarvestType.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Requires five fields, in Serialize's order.
        /// </summary>
        public override void Deserialize(string s) {
            string[] SplittedEggData = s.Split('$');
            this.mEggType = (EggType)(int)TypeConverter.ConvertType(SplittedEggData[0], typeof(EggType));
            this.mLastValidEggState = (BuildingStateID)(int)TypeConverter.ConvertType(SplittedEggData[1], typeof(BuildingStateID));
            this.mEggGrowthLevel = (int)TypeConverter.ConvertType(SplittedEggData[2], typeof(int));
            this.mHarvestValue = (int)TypeConverter.ConvertType(SplittedEggData[3], typeof(int));
            this.mHarvestType = (ResourceType)(int)TypeConverter.ConvertType(SplittedEggData[4], typeof(ResourceType));
        }

        /// <summary>
        /// Redraws at once from the owner's current state, so CurrentState must already be set.
        /// </summary>
        public void SetEggGrowthLevel(int Level) {
            this.mEggGrowthLevel = Level;
            this.SetEggCurrentSprite(this.mOwner.CurrentState.BuildingStateID);
        }

        /// <summary>
        /// The previous sprite is freed before a new one is created. HarvestEgg and Wait_Priest
        /// fall back to mLastValidEggState. Growth sprites use level + 1, e.g. level 2 gives
        /// "&lt;type&gt;_state3". Mature uses "_state11", rotten "_state12" and start-up "_state0".
        /// Any other state only logs a warning and creates no sprite.
        /// </summary>
        public void SetEggCurrentSprite(BuildingStateID EggStateID) {
            if (this.mOwner.mCurrentSprite != null) {
                this.mOwner.mCurrentSprite.FreeSprite();
            }

            if (EggStateID == BuildingStateID.HarvestEgg || EggStateID == BuildingStateID.Wait_Priest) {
                EggStateID = this.mLastValidEggState;
            }

            switch (EggStateID) {
                case BuildingStateID.Wait_Egg_Growth: {
                        this.mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(this.mOwner.GetBuildingInfo().buildingType + "_state" + (this.mEggGrowthLevel + 1), true);
                    }

                    break;
                case BuildingStateID.Wait_Egg_Mature: {
                        this.mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(this.mOwner.GetBuildingInfo().buildingType + "_state11", true);
                    }

                    break;
                case BuildingStateID.Wait_Egg_Rotten: {
                        this.mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(this.mOwner.GetBuildingInfo().buildingType + "_state12", true);
                    }

                    break;
                case BuildingStateID.Idle_Egg_StartUp: {
                        this.mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(this.mOwner.GetBuildingInfo().buildingType + "_state0");
                    }

                    break;
                default:
                    Debug.LogWarning("EggFunctionnality : this EggStateID[" + EggStateID + "] is not supported!");
                    break;
            }

            this.mOwner.SetSpriteCenterPosition(ref this.mOwner.mCurrentSprite);
            this.mOwner.mCurrentSprite.SetDrawLayer(DrawLayer.Building);
        }

        /// <summary>
        /// Start-up time plus growth time for the current egg type.
        /// </summary>
        public float GetEggAgingDuration() {
            return BuildingsInfoLoader.EggInfos.GetGrowthDuration(this.mEggType)
            + BuildingsInfoLoader.EggInfos.GetStartUpDuration(this.mEggType);
        }

        public float GetStartUpDuration() {
            return BuildingsInfoLoader.EggInfos.GetStartUpDuration(this.mEggType);
        }

        public float GetGrowthDuration() {
            return BuildingsInfoLoader.EggInfos.GetGrowthDuration(this.mEggType);
        }

        /// <summary>
        /// Splits the growth time over one fewer step than there are levels, because the first
        /// level starts at zero time. For example, 90 with 10 levels gives 10 per step. An unknown
        /// egg type logs a warning and returns 0.
        /// </summary>
        public float GetGrowthStepDuration() {
            float total_growth_duration = this.GetGrowthDuration();

            switch (this.mEggType) {
                case EggType.FoodEgg:
                    return total_growth_duration / (BuildingsInfoLoader.EggInfos.FoodGrowthLevelCount - 1);
                case EggType.StoneEgg:
                    return total_growth_duration / (BuildingsInfoLoader.EggInfos.StoneGrowthLevelCount - 1);
                case EggType.FastUnknownEgg:
                    return total_growth_duration / (BuildingsInfoLoader.EggInfos.FastGrowthLevelCount - 1);
                case EggType.SlowUnknownEgg:
                    return total_growth_duration / (BuildingsInfoLoader.EggInfos.SlowGrowthLevelCount - 1);
                default:
                    Debug.LogWarning("EggFunctionnality: GetGrowthStepDuration : Unknown Egg type!");
                    return 0;
            }
        }

        public float GetEggMatureDuration() {
            return BuildingsInfoLoader.EggInfos.GetMatureDuration(this.mEggType);
        }

        public float GetEggRottenDuration() {
            return BuildingsInfoLoader.EggInfos.GetRottenDuration(this.mEggType);
        }

        /// <summary>
        /// A value is given only when the last valid state is growth or mature. A mature egg is
        /// pushed to the top level first, so FoodGrowth is read at its last index. Any other state
        /// yields 0.
        /// </summary>
        private void SetFoodEggHarvest() {
            this.mHarvestType = ResourceType.Food;
            switch (this.mLastValidEggState) {
                case BuildingStateID.Wait_Egg_Growth:
                case BuildingStateID.Wait_Egg_Mature:
                    if (this.mLastValidEggState == BuildingStateID.Wait_Egg_Mature) {
                        this.mEggGrowthLevel = BuildingsInfoLoader.EggInfos.FoodGrowthLevelCount - 1;
                    }

                    this.mHarvestValue = BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.FoodGrowth[this.mEggGrowthLevel];
                    break;
                default:
                    this.mHarvestValue = 0;
                    break;
            }
        }

        /// <summary>
        /// Same rule as the food egg, but reads StoneGrowth and uses the stone level count.
        /// </summary>
        private void SetStoneEggHarvest() {
            this.mHarvestType = ResourceType.Stone;
            switch (this.mLastValidEggState) {
                case BuildingStateID.Wait_Egg_Growth:
                case BuildingStateID.Wait_Egg_Mature:
                    if (this.mLastValidEggState == BuildingStateID.Wait_Egg_Mature) {
                        this.mEggGrowthLevel = BuildingsInfoLoader.EggInfos.StoneGrowthLevelCount - 1;
                    }

                    this.mHarvestValue = 0;
                    this.mHarvestValue = BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.StoneGrowth[this.mEggGrowthLevel];
                    break;
                default:
                    this.mHarvestValue = 0;
                    break;
            }
        }

        /// <summary>
        /// Random values above 0.5 pick stone, and the rest pick food. The amount then comes from
        /// the fast table that matches the chosen resource.
        /// </summary>
        private void SetFastEggHarvest() {
            if (Random.value > 0.5f) {
                this.mHarvestType = ResourceType.Stone;
            } else {
                this.mHarvestType = ResourceType.Food;
            }

            switch (this.mLastValidEggState) {
                case BuildingStateID.Wait_Egg_Growth:
                case BuildingStateID.Wait_Egg_Mature:
                    if (this.mLastValidEggState == BuildingStateID.Wait_Egg_Mature) {
                        this.mEggGrowthLevel = BuildingsInfoLoader.EggInfos.FastGrowthLevelCount - 1;
                    }

                    this.mHarvestValue = 0;
                    if (this.mHarvestType == ResourceType.Food) {
                        this.mHarvestValue = BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.FastFoodGrowth[this.mEggGrowthLevel];
                    } else {
                        this.mHarvestValue = BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.FastStoneGrowth[this.mEggGrowthLevel];
                    }

                    break;
                default:
                    this.mHarvestValue = 0;
                    break;
            }
        }

        /// <summary>
        /// Builds a list of candidates. Food and stone are added only when their table entry is
        /// positive. A mount is added with value 1 when the preset allows it and the player does
        /// not already hold it. One candidate is then picked at random.
        /// </summary>
        private void SetSlowEggHarvest() {
            System.Collections.ArrayList possibleResources = new System.Collections.ArrayList();
            System.Collections.ArrayList possibleResourcesValues = new System.Collections.ArrayList();
            switch (this.mLastValidEggState) {
                case BuildingStateID.Wait_Egg_Growth:
                case BuildingStateID.Wait_Egg_Mature:
                    if (this.mLastValidEggState == BuildingStateID.Wait_Egg_Mature) {
                        this.mEggGrowthLevel = BuildingsInfoLoader.EggInfos.SlowGrowthLevelCount - 1;
                    }

                    if (BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowFoodGrowth[this.mEggGrowthLevel] > 0) {
                        possibleResources.Add(ResourceType.Food);
                        possibleResourcesValues.Add(BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowFoodGrowth[this.mEggGrowthLevel]);
                    }

                    if (BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowStoneGrowth[this.mEggGrowthLevel] > 0) {
                        possibleResources.Add(ResourceType.Stone);
                        possibleResourcesValues.Add(BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowStoneGrowth[this.mEggGrowthLevel]);
                    }

                    // The second mount is checked first. If it is available but the player already
                    // has SecondSet, the first mount is not considered, because of the else-if.
                    if (BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowSecondMountAvailable[this.mEggGrowthLevel]) {
                        if (CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet) {
                            possibleResources.Add(ResourceType.SpruceSecondSet);
                            possibleResourcesValues.Add(1);
                        }
                    } else if (BuildingsInfoLoader.EggInfos.EggPresetOfCurrentChapter.SlowFirstMountAvailable[this.mEggGrowthLevel]
                        && CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None) {
                        possibleResources.Add(ResourceType.SpruceFirstSet);
                        possibleResourcesValues.Add(1);
                    }
                    break;
                default:
                    this.mHarvestValue = 0;
                    this.mHarvestType = ResourceType.None;
                    break;
            }

            // The index is round((count - 1) * r). With three candidates, r below about 0.25 picks
            // 0, above about 0.75 picks 2, and anything between picks 1, so middle entries are
            // favoured. An empty list, including every state other than growth or mature, logs an
            // error and resets the harvest to 0 and None.
            if (possibleResources.Count > 0) {
                float randomValue = UnityEngine.Random.value;
                int arrayIndex = (int)Mathf.Round((possibleResources.Count - 1) * randomValue);
                this.mHarvestType = (ResourceType)possibleResources[arrayIndex];
                this.mHarvestValue = (int)possibleResourcesValues[arrayIndex];
            } else {
                Debug.LogError("EggFunctionnality is unable to find the egg's value!");
                this.mHarvestValue = 0;
                this.mHarvestType = ResourceType.None;
            }
        }
    }
}
