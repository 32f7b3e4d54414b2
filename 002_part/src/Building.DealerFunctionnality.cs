/*
 * Ties a dealer building to a RouteEngine obstacle and holds the gold and stone cost attached to
 * it. The costs can come from instance values, from the string accessors or from a saved string.
 * DestroyObstacle takes the obstacle out of the route engine, records that in mIsObstacleDestroyed
 * and strips the building's collider. Serialize and Deserialize persist the destroyed flag and
 * both costs as one '$'-separated string. UpdateFunctionnality re-centres the constructing sprite
 * once, after a short timer delay, and then defers to the base update.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour {
    public class DealerFunctionnality : BaseFunctionnality {
        /// <summary>
        /// Compared against mSynchTimer's elapsed time in UpdateFunctionnality. The one-time sprite
        /// re-centring waits until this value is reached.
        /// </summary>
        private const float TIME_TO_WAIT = 0.7f;
        /// <summary>
        /// GetAvailableLocation and DestroyObstacle both dereference this, so it must be assigned
        /// before either is called.
        /// </summary>
        public RouteEngine.Obstacle Obstacle { get; set; }

        /// <summary>
        /// Set once the delayed re-centring has run, so it happens only once per instance.
        /// </summary>
        private bool mAnimationPLayed;
        public bool mIsObstacleDestroyed;
        public bool mObstacleSpritesCleaned;
        private int mGoldCost;
        private int mStoneCost;
        private Timer mSynchTimer = new Timer();

        public DealerFunctionnality(Building Owner) : base(Owner) {
        }

        public int GoldCost {
            get { return this.mGoldCost; }
            set { this.mGoldCost = value; }
        }

        public int StoneCost {
            get { return this.mStoneCost; }
            set { this.mStoneCost = value; }
        }

        /// <summary>
        /// Field order is destroyed flag, stone cost, gold cost, e.g. "False$40$25". Deserialize
        /// reads them back in that same order.
        /// </summary>
        public override string Serialize() {
            StringBuilder sb = new StringBuilder(256);
            sb.Append(this.mIsObstacleDestroyed.ToString());
            sb.Append('$');
            sb.Append(this.mStoneCost.ToString());
            sb.Append('$');
            sb.Append(this.mGoldCost.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Expects at least three '$'-separated fields. A shorter string makes the array indexing
        /// throw an IndexOutOfRangeException.
        /// </summary>
        public override void Deserialize(string s) {
            string[] SplittedDealerData = s.Split('$');
            this.mIsObstacleDestroyed = (bool)TypeConverter.ConvertType(SplittedDealerData[0], typeof(bool));
            this.mStoneCost = (int)TypeConverter.ConvertType(SplittedDealerData[1], typeof(int));
            this.mGoldCost = (int)TypeConverter.ConvertType(SplittedDealerData[2], typeof(int));
        }

        public override int GetIntInstanceField(string FieldName) {
            switch (FieldName) {
                case "INSTANCE_DEALER_GOLD_COST": return this.mGoldCost;
                case "INSTANCE_DEALER_STONE_COST": return this.mStoneCost;
                default: Debug.LogWarning("No override for this function [GetInstanceField] in DealerFunctionnality! FieldName : " + FieldName); return 0;
            }
        }

        public override void SetIntInstanceField(string FieldName, int Value) {
            switch (FieldName) {
                case "INSTANCE_DEALER_GOLD_COST": this.mGoldCost = Value; break;
                case "INSTANCE_DEALER_STONE_COST": this.mStoneCost = Value; break;
                default: Debug.LogWarning("No override for this function [SetInstanceField] in DealerFunctionnality! FieldName : " + FieldName); break;
            }
        }

        /// <summary>
        /// Each cost is taken only when its key is present, so a missing key keeps the current cost
        /// rather than resetting it.
        /// </summary>
        public override void SetInstanceValues(Dictionary<string, Node> Element) {
            if (Element != null) {
                if (Element.ContainsKey("INSTANCE_DEALER_GOLD_COST")) {
                    this.mGoldCost = Element.GetIntNodeSafe("INSTANCE_DEALER_GOLD_COST").intValue;
                }

                if (Element.ContainsKey("INSTANCE_DEALER_STONE_COST")) {
                    this.mStoneCost = Element.GetIntNodeSafe("INSTANCE_DEALER_STONE_COST").intValue;
                }
            }
        }

        /// <summary>
        /// Dealer_Obstacle entries get an animated shopkeeper sprite that starts on a random
        /// "idle_bottom" frame. Every other type gets a static sprite named by its buildingType.
        /// </summary>
        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info) {
            if (Info.buildingTypeID == BuildingTypeID.Dealer_Obstacle) {
                Sprite sprite = SpriteSet.InstanciateAnimatedSprite("shopkeeper", true);
                sprite.PlayAnimRandom("idle_bottom");
                return sprite;
            } else {
                return SpriteSet.InstanciateSprite(Info.buildingType, true);
            }
        }

        /// <summary>
        /// Searches from the position of node A in the obstacle's first pair, with the main
        /// building's location and 1f passed along to FindClosestAvailableNode.
        /// </summary>
        public override RouteEngine.Location GetAvailableLocation() {
            //Find the free node closest to the remaining node of the Obstacle
            return RouteEngine.FindClosestAvailableNode(this.Obstacle.Pairs[0].A.Position, BuildingManager.GetMainBuildingLocation(), 1f);
        }

        /// <summary>
        /// The flag is raised only after the base cleanup has run.
        /// </summary>
        public override void CleanSprites() {
            base.CleanSprites();
            mObstacleSpritesCleaned = true;
        }

        /// <summary>
        /// Plays the opposite-facing talk animation, e.g. Right plays "talk_left" and Bottom plays
        /// "talk_top". Direction values not listed play nothing.
        /// </summary>
        public void PlayNomadAnim(CharacterDirection direction) {
            switch (direction) {
                case CharacterDirection.Bottom: this.mOwner.mConstructingSprite.PlayAnim("talk_top", true);
                    break;
                case CharacterDirection.Right: this.mOwner.mConstructingSprite.PlayAnim("talk_left", true);
                    break;
                case CharacterDirection.Left: this.mOwner.mConstructingSprite.PlayAnim("talk_right", true);
                    break;
                case CharacterDirection.Top: this.mOwner.mConstructingSprite.PlayAnim("talk_bottom", true);
                    break;
            }
        }

        /// <summary>
        /// The timer advances on every update. Once it reaches TIME_TO_WAIT, the constructing
        /// sprite is centred on the owner a single time.
        /// </summary>
        public override void UpdateFunctionnality() {
            this.mSynchTimer.Update();
            if (this.mSynchTimer.getTime() >= TIME_TO_WAIT && !this.mAnimationPLayed) {
                this.mOwner.SetSpriteCenterPosition(ref this.mOwner.mConstructingSprite);
                this.mAnimationPLayed = true;
            }
            base.UpdateFunctionnality();
        }

        /// <summary>
        /// Removes the obstacle from the route engine before flagging it destroyed and destroying
        /// the BoxCollider. During a loading phase the accessible-buildings refresh is skipped, but
        /// the achievement count still increments.
        /// </summary>
        public void DestroyObstacle(bool isBridge, bool isLoadingPhase) {
            RouteEngine.Remove(this.Obstacle);
            this.mIsObstacleDestroyed = true;
            UnityEngine.Object.Destroy(this.mOwner.GetComponent<BoxCollider>());
            if (!isLoadingPhase) {
                BuildingManager.Instance().UpdateAccessibleBuildings();
            }

            CountAchievement ach = AchievementManager.Instance.Get<CountAchievement>("PayTraders");
            ach.AddToCount(1);
        }
    }
}
