/*
 * Runs an "eater" building that consumes stone and gold through dispatched eater characters. It
 * tracks dispatched and working eater counts, a pool of small integer eater IDs, and running
 * totals of what has been eaten. Per-tick amounts depend on the player's current spruce type and
 * are multiplied by the working eater count. InitFunctionnality loads these rates from
 * GlobalConfig. Stone and gold extractor buildings switch to an inversed mode on their first
 * update: gold rates drop to a tenth and both amounts become negative. IsEaterInAction combines
 * the amounts, the building's remaining cost, current resources and spruce requirements to decide
 * whether eating can proceed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour {
    public class EaterFunctionnality : BaseFunctionnality {
        /// <summary>
        /// Public field, also exposed through IsInEaterTransition. TransitionCompleted clears it.
        /// </summary>
        public bool mIsInEaterTransition;
        private int mTotalEatenGold;
        private int mTotalEatedStone;
        private AudioSource mLoopingBuildSFX;

        /// <summary>
        /// Raised by NewEaterDispatched. Lowered by CancelEatingDispatch and RemoveEater.
        /// IsEaterInAction treats zero as "no eating".
        /// </summary>
        private int mEaterDispatchedCount;
        /// <summary>
        /// IDs held by dispatched eaters. NewEaterDispatched adds the smallest free positive ID,
        /// and SetDispatchedCharacter removes an ID when given a negative variation.
        /// </summary>
        private List<int> mEaterCharactersID = new List<int>();
        private SpecialBuildingFeedback mSpecialBuildingFeedback;
        /// <summary>
        /// Multiplier for every per-tick amount. Raised by AddEater and lowered only by
        /// RemoveEater, which also stops the looping sound when it reaches zero.
        /// </summary>
        private int mEaterWorkingCount;
        private bool mIsInversed;

        /// <summary>
        /// These defaults apply only until InitFunctionnality replaces them from GlobalConfig.
        /// </summary>
        private float mTickTime = 2.0f;
        private int mWorkerEatedStone = 50;
        private int mFirstSetEatedStone = 75;
        private int mSecondSetEatedStone = 100;
        private int mWorkerEatenGold = 50;
        private int mFirstStepEatenGold = 75;
        private int mSecondSetEatenGold = 100;

        public EaterFunctionnality(Building Owner) : base(Owner) {
        }

        public bool IsInEaterTransition {
            get { return this.mIsInEaterTransition; }
            set { this.mIsInEaterTransition = value; }
        }

        public int TotalEatenGold {
            get { return this.mTotalEatenGold; }
            set { this.mTotalEatenGold = value; }
        }

        public int TotalEatedStone {
            get { return this.mTotalEatedStone; }
            set { this.mTotalEatedStone = value; }
        }

        public AudioSource LoopingBuildSFX {
            get { return this.mLoopingBuildSFX; }
            set { this.mLoopingBuildSFX = value; }
        }

        public int EaterDispatchedCount {
            get { return this.mEaterDispatchedCount; }
            set { this.mEaterDispatchedCount = value; }
        }

        public SpecialBuildingFeedback SpecialBuildingFeedback {
            get { return this.mSpecialBuildingFeedback; }
            private set { this.mSpecialBuildingFeedback = value; }
        }

        public bool IsInversed {
            get { return this.mIsInversed; }
            protected set { this.mIsInversed = value; }
        }

        public List<int> EaterCharactersID {
            get { return this.mEaterCharactersID; }
        }

        public float TickTime {
            get { return this.mTickTime; }
            private set { this.mTickTime = value; }
        }

        /// <summary>
        /// Order is transition flag, dispatched count, working count, stone total, gold total, e.g.
        /// "False$2$1$150$75". The ID list, the rates and the feedback object are not written.
        /// </summary>
        public override string Serialize() {
            StringBuilder sb = new StringBuilder(256);
            sb.Append(this.mIsInEaterTransition.ToString());
            sb.Append('$');
            sb.Append(this.mEaterDispatchedCount.ToString());
            sb.Append('$');
            sb.Append(this.mEaterWorkingCount.ToString());
            sb.Append('$');
            sb.Append(this.mTotalEatedStone.ToString());
            sb.Append('$');
            sb.Append(this.mTotalEatenGold.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Requires five '$'-separated fields, read in the order Serialize writes them.
        /// </summary>
        public override void Deserialize(string s) {
            string[] SplittedEaterData = s.Split('$');
            this.mIsInEaterTransition = (bool)TypeConverter.ConvertType(SplittedEaterData[0], typeof(bool));
            this.mEaterDispatchedCount = (int)TypeConverter.ConvertType(SplittedEaterData[1], typeof(int));
            this.mEaterWorkingCount = (int)TypeConverter.ConvertType(SplittedEaterData[2], typeof(int));
            this.mTotalEatedStone = (int)TypeConverter.ConvertType(SplittedEaterData[3], typeof(int));
            this.mTotalEatenGold = (int)TypeConverter.ConvertType(SplittedEaterData[4], typeof(int));
        }

        /// <summary>
        /// Creates the SpecialBuildingFeedback that SetDispatchedCharacter uses, so this has to run
        /// before that method. The CAMEL_* keys feed the first-set rates and the ELEPHANT_* keys
        /// feed the second-set rates.
        /// </summary>
        public override void InitFunctionnality() {
            this.mSpecialBuildingFeedback = new SpecialBuildingFeedback();
            GlobalConfig config = GlobalConfig.GetOrCreate();
            this.mTickTime = config.GetFloatValue("TICK_TIME");
            this.mWorkerEatedStone = config.GetIntValue("WORKER_EATED_STONE");
            this.mFirstSetEatedStone = config.GetIntValue("CAMEL_EATED_STONE");
            this.mSecondSetEatedStone = config.GetIntValue("ELEPHANT_EATED_STONE");
            this.mWorkerEatenGold = config.GetIntValue("WORKER_EATEN_GOLD");
            this.mFirstStepEatenGold = config.GetIntValue("CAMEL_EATEN_GOLD");
            this.mSecondSetEatenGold = config.GetIntValue("ELEPHANT_EATEN_GOLD");
        }

        /// <summary>
        /// After the one-time extractor adjustment, the level-completed teardown below runs on
        /// every update for as long as ObjectiveManager.LevelCompleted stays true.
        /// </summary>
        public override void UpdateFunctionnality() {
            // An extractor enters only once, since IsInversed blocks it after that. For example,
            // with a rate of 50, one pass gives 5.
            if ((this.mOwner.GetBuildingInfo().isStoneExtractor
                || this.mOwner.GetBuildingInfo().isGoldExtractor) && !this.IsInversed) {
                // IsInversed is set first so the division can never repeat. Only gold rates are
                // divided, and integer division truncates, e.g. 75 becomes 7. Stone rates keep
                // their full value.
                this.IsInversed = true;
                this.mWorkerEatenGold = this.mWorkerEatenGold / 10;
                this.mFirstStepEatenGold = this.mFirstStepEatenGold / 10;
                this.mSecondSetEatenGold = this.mSecondSetEatenGold / 10;
            }

            // Removes this building's eater characters and forces the Idle state. Clearing the
            // sound reference means the fade-out is requested only once.
            if (ObjectiveManager.LevelCompleted) {
                CharacterManager.Instance().RemoveAllEaterCharacter(this.mOwner.mUniqueID);
                Building.BuildingStateMachine.SwitchState(Building.BuildingStateFamilyID.Idle, this.mOwner, null);
                if (this.mLoopingBuildSFX) {
                    AudioManager.FadeOutAndDestroySFX(this.mLoopingBuildSFX, 0.5f);
                }

                this.mLoopingBuildSFX = null;
            }
        }

        public override void TransitionCompleted() {
            this.mIsInEaterTransition = false;
        }

        /// <summary>
        /// Only Simple commands are handled, and other command types return at once.
        /// "reduceeatertick" sets a fixed 2.0 tick, while "restoreeatertick" re-reads TICK_TIME
        /// from config. "stopeatermechanic" unpauses and removes eater characters only while in
        /// UpgradeEaterState.
        /// </summary>
        public override void OnScenarioCommand(ScenarioManager.ScenarioCommand command) {
            ScenarioManager.ScenarioCommand.Simple simpleCommand = command as ScenarioManager.ScenarioCommand.Simple;
            if (simpleCommand == null) {
                return;
            }

            switch (simpleCommand.Action) {
                case "stopeatermechanic":
                    this.mOwner.mScenario_EaterPaused = false;
                    if (this.mOwner.CurrentState is UpgradeEaterState) {
                        CharacterManager.Instance().RemoveAllEaterCharacter(this.mOwner.mUniqueID);
                    }

                    break;
                case "pauseeater":
                    this.mOwner.mScenario_EaterPaused = true;
                    break;
                case "restarteater":
                    this.mOwner.mScenario_EaterPaused = false;
                    break;
                case "reduceeatertick":
                    this.mTickTime = 2.0f;
                    break;
                case "restoreeatertick":
                    GlobalConfig config = GlobalConfig.GetOrCreate();
                    this.mTickTime = config.GetFloatValue("TICK_TIME");
                    break;
            }
        }

        /// <summary>
        /// Lowers only the dispatched count. The working count and the ID list are left as they
        /// are.
        /// </summary>
        public void CancelEatingDispatch() {
            this.mEaterDispatchedCount--;
        }

        /// <summary>
        /// Counts the dispatch, then scans candidate IDs from 1 upward and takes the first one
        /// absent from the list. For example, with {1, 2, 4} in use it returns 3 and adds it to the
        /// list.
        /// </summary>
        public int NewEaterDispatched() {
            this.mEaterDispatchedCount++;
            int id = -1;
            int tmp = 1;
            while (id == -1) {
                bool found = false;
                foreach (int number in this.mEaterCharactersID) {
                    if (number == tmp) {
                        found = true;
                        break;
                    }
                }

                if (!found) {
                    id = tmp;
                }

                tmp++;
            }

            this.mEaterCharactersID.Add(id);

            return id;
        }

        /// <summary>
        /// Applies variation to the owner's dispatched-character count. A negative variation also
        /// removes c.EaterID from the ID list. Bank buildings drop their icon unless c is a thief
        /// or a priest. Special buildings hide their feedback once the count reaches zero or below.
        /// </summary>
        public void SetDispatchedCharacter(Character c, int variation) {
            this.mOwner.mDispatchedCharacter = this.mOwner.mDispatchedCharacter + variation;
            if (variation < 0) {
                this.mEaterCharactersID.Remove(c.EaterID);
            }

            if (this.mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.Bank && (!(c is ThiefCharacter)) && (!(c is PriestCharacter))) {
                this.mOwner.RemoveIcon();
            }

            if (this.mOwner.mBuildingInfo.IsSpecial && this.mOwner.mDispatchedCharacter <= 0) {
                this.mSpecialBuildingFeedback.ShowFeedback(false);
            }
        }

        public void AddEater() {
            this.mEaterWorkingCount++;
        }

        public int GetEaterCharacterCount() {
            return this.mEaterDispatchedCount;
        }

        /// <summary>
        /// Paused scenarios stop eating outright. Each amount is capped to what the building still
        /// needs. For example, three working workers at 50 stone make 150, but with 400 of a 500
        /// cost already eaten the cap lowers it to 100, which is then checked against current
        /// stone. NeedFirstSet requires any spruce, and NeedSecondSet rejects both None and
        /// FirstSet.
        /// </summary>
        public bool IsEaterInAction() {
            if (this.mOwner.mScenario_EaterPaused) {
                return false;
            }

            int eatedStone = this.GetEatedStone();
            if (eatedStone + this.mTotalEatedStone > this.mOwner.mBuildingInfo.StoneCost) {
                eatedStone = this.mOwner.mBuildingInfo.StoneCost - this.mTotalEatedStone;
            }

            int eatenGold = this.GetEatenGold();
            if (eatenGold + this.mTotalEatenGold > this.mOwner.mBuildingInfo.GoldCost) {
                eatenGold = this.mOwner.mBuildingInfo.GoldCost - this.mTotalEatenGold;
            }

            if (ResourceManager.Instance().GetStone() < eatedStone
                || ResourceManager.Instance().GetGold() < eatenGold
                || (this.mOwner.mBuildingInfo.NeedFirstSet && CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                || (this.mOwner.mBuildingInfo.NeedSecondSet
                    && (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None
                        || CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet))
                || this.mEaterDispatchedCount == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the rate from the current spruce type; an unlisted type gives 0. The rate is
        /// multiplied by the working count and negated when inversed. For example, FirstSet at 75
        /// with two eaters gives 150, or -150 for an extractor.
        /// </summary>
        public int GetEatedStone() {
            int stone = 0;
            if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None) {
                stone = this.mWorkerEatedStone;
            } else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet) {
                stone = this.mFirstSetEatedStone;
            } else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet) {
                stone = this.mSecondSetEatedStone;
            }

            if (this.mIsInversed) {
                return -stone * this.mEaterWorkingCount;
            }

            return stone * this.mEaterWorkingCount;
        }

        /// <summary>
        /// Same selection as GetEatedStone, but extractors are already using the gold rates divided
        /// by ten in UpdateFunctionnality.
        /// </summary>
        public int GetEatenGold() {
            int gold = 0;
            if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None) {
                gold = this.mWorkerEatenGold;
            } else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet) {
                gold = this.mFirstStepEatenGold;
            } else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet) {
                gold = this.mSecondSetEatenGold;
            }

            if (this.mIsInversed) {
                return -gold * this.mEaterWorkingCount;
            }

            return gold * this.mEaterWorkingCount;
        }

        /// <summary>
        /// Lowers both counts together, unlike CancelEatingDispatch. The looping sound stops only
        /// when the working count reaches exactly zero.
        /// </summary>
        public void RemoveEater() {
            this.mEaterDispatchedCount--;
            this.mEaterWorkingCount--;
            if (this.mEaterWorkingCount == 0) {
                AudioManager.StopSFX(this.mLoopingBuildSFX);
                this.mLoopingBuildSFX = null;
            }
        }

        /// <summary>
        /// The checks run in order, so a gold extractor wins over the stone checks, and a
        /// rock-slide stone extractor is matched before a plain one. All other types use their
        /// lowercased buildingType as the sprite name.
        /// </summary>
        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info) {
            if (Info.isGoldExtractor) {
                return SpriteSet.InstanciateSprite("gold_rush_state1", true);
            } else if (Info.isStoneExtractor && Info.isRockSlide) {
                return SpriteSet.InstanciateSprite("rock_slide_state1", true);
            } else if (Info.isStoneExtractor) {
                return SpriteSet.InstanciateSprite("mine01_state1", true);
            } else {
                return SpriteSet.InstanciateSprite(Info.buildingType.ToLower(), true);
            }
        }
    }
}
