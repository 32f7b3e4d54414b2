/*
 * Holds one fire camp's instance data: its gold and stone costs, smoke type and position, an
 * obstacle-destroyed flag and a route-engine obstacle. Values arrive through SetInstanceValues
 * from a node dictionary, through SetIntInstanceField by string key, or through Deserialize from a
 * '$'-separated string, and Serialize writes that same string back. The remaining methods supply
 * sprites and a location: a nomad default sprite, talk animations on the owner's constructing
 * sprite, and a free route node near the obstacle.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public partial class FireCampFunctionnality : BaseFunctionnality
    {
        private const float TIME_TO_WAIT = 0.7f;

        private bool mAnimationPLayed = false;
        /// <summary>
        /// Serialize writes this flag first and Deserialize restores it; no other method in this
        /// class reads or sets it.
        /// </summary>
        public bool mIsObstacleDestroyed = false;
        /// <summary>
        /// CleanSprites sets this after the base cleanup, and this class never resets it.
        /// </summary>
        public bool mObstacleSpritesCleaned = false;
        private Timer mSynchTimer = new Timer();
        private int mGoldCost;
        private int mStoneCost;
        private int mSmokeType;
        /// <summary>
        /// Deserialize fixes z at -800, and so does SetInstanceValues when a y value is present;
        /// SetIntInstanceField changes only x or y.
        /// </summary>
        private Vector3 mSmokePosition = Vector3.zero;

        public FireCampFunctionnality(Building Owner) : base(Owner)
        {
        }

        public int GoldCost
        {
            get { return mGoldCost; }
            set { mGoldCost = value; }
        }

        public int StoneCost
        {
            get { return mStoneCost; }
            set { mStoneCost = value; }
        }

        public int SmokeType
        {
            get { return mSmokeType; }
            set { mSmokeType = value; }
        }

        public Vector3 SmokePosition
        {
            get { return mSmokePosition; }
            set { mSmokePosition = value; }
        }

        /// <summary>
        /// GetAvailableLocation reads this obstacle's first pair, so the obstacle must be set, with
        /// at least one pair, before a location is requested.
        /// </summary>
        public RouteEngine.Obstacle Obstacle { get; set; }

        /// <summary>
        /// Writes six fields in the order Deserialize reads them: destroyed flag, stone cost, gold
        /// cost, smoke type, smoke x and smoke y, as in "False$10$25$2$120$340".
        /// </summary>
        public override string Serialize()
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder(256);

            Builder.Append(mIsObstacleDestroyed.ToString());

            Builder.Append('$');
            Builder.Append(mStoneCost.ToString());

            Builder.Append('$');
            Builder.Append(mGoldCost.ToString());

            Builder.Append('$');
            Builder.Append(mSmokeType.ToString());

            Builder.Append('$');
            Builder.Append(mSmokePosition.x.ToString());

            Builder.Append('$');
            Builder.Append(mSmokePosition.y.ToString());

            return Builder.ToString();
        }

        public override void Deserialize(string s)
        {
            // Expects at least six fields, because a shorter string makes the Params indexing
            // throw IndexOutOfRangeException. Both position fields are converted as int and z is
            // fixed, so "False$10$25$2$120$340" gives the position (120, 340, -800).
            string[] Params = s.Split(new char[] { '$' });

            mIsObstacleDestroyed = (bool)TypeConverter.ConvertType(Params[0], typeof(bool));
            mStoneCost = (int)TypeConverter.ConvertType(Params[1], typeof(int));
            mGoldCost = (int)TypeConverter.ConvertType(Params[2], typeof(int));
            mSmokeType = (int)TypeConverter.ConvertType(Params[3], typeof(int));
            mSmokePosition = new Vector3((int)TypeConverter.ConvertType(Params[4], typeof(int)),
                                         (int)TypeConverter.ConvertType(Params[5], typeof(int)),
                                         -800f);
        }

        /// <summary>
        /// Smoke coordinates are cast to int, which drops any fraction. An unknown key logs a
        /// warning and returns 0.
        /// </summary>
        public override int GetIntInstanceField(string FieldName)
        {
            switch (FieldName)
            {
                case "INSTANCE_FIRECAMP_GOLD_COST":
                    return mGoldCost;

                case "INSTANCE_FIRECAMP_STONE_COST":
                    return mStoneCost;

                case "INSTANCE_SMOKE_TYPE":
                    return mSmokeType;

                case "INSTANCE_SMOKE_POSX":
                    return (int)mSmokePosition.x;

                case "INSTANCE_SMOKE_POSY":
                    return (int)mSmokePosition.y;

                default:
                    Debug.LogWarning("No override for this function [GetInstanceField] in DealerFunctionnality! FieldName : " + FieldName);
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Uses the same keys as GetIntInstanceField. Each smoke key replaces one coordinate and
        /// keeps the other two, and an unknown key only logs a warning.
        /// </summary>
        public override void SetIntInstanceField(string FieldName, int Value)
        {
            switch (FieldName)
            {
                case "INSTANCE_FIRECAMP_GOLD_COST":
                    mGoldCost = Value;
                    break;

                case "INSTANCE_FIRECAMP_STONE_COST":

                    mStoneCost = Value;
                    break;

                case "INSTANCE_SMOKE_TYPE":

                    mSmokeType = Value;
                    break;

                case "INSTANCE_SMOKE_POSX":
                    mSmokePosition.x = Value;
                    break;

                case "INSTANCE_SMOKE_POSY":
                    mSmokePosition.y = Value;
                    break;

                default:
                    Debug.LogWarning("No override for this function [SetInstanceField] in DealerFunctionnality! FieldName : " + FieldName);
                    break;
            }
        }

        /// <summary>
        /// Applies only the keys present in Element; a null Element changes nothing.
        /// </summary>
        public override void SetInstanceValues(Dictionary<string, Node> Element)
        {
            if (Element != null)
            {
                if (Element.ContainsKey("INSTANCE_FIRECAMP_GOLD_COST"))
                {
                    mGoldCost = Element.GetIntNodeSafe("INSTANCE_FIRECAMP_GOLD_COST").intValue;
                }

                if (Element.ContainsKey("INSTANCE_FIRECAMP_STONE_COST"))
                {
                    mStoneCost = Element.GetIntNodeSafe("INSTANCE_FIRECAMP_STONE_COST").intValue;
                }

                if (Element.ContainsKey("INSTANCE_SMOKE_TYPE"))
                {
                    mSmokeType = Element.GetIntNodeSafe("INSTANCE_SMOKE_TYPE").intValue;
                }

                // The order of these two checks matters. The x key rebuilds the vector with y and
                // z set to 0, then the y key keeps that x and sets z to -800. If only the x key is
                // present, for example 50, the position ends at (50, 0, 0).
                if (Element.ContainsKey("INSTANCE_SMOKE_POSX"))
                {
                    mSmokePosition = new Vector3(Element.GetIntNodeSafe("INSTANCE_SMOKE_POSX").intValue, 0, 0);
                }

                if (Element.ContainsKey("INSTANCE_SMOKE_POSY"))
                {
                    mSmokePosition = new Vector3(mSmokePosition.x, Element.GetIntNodeSafe("INSTANCE_SMOKE_POSY").intValue, -800f);
                }
            }
        }

        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
        {
            // A fire camp gets an animated nomad sprite, scaled to 1.2, turned 180 degrees about z
            // and started with PlayAnimRandom on idle_bottom. Any other type gets a static sprite
            // named after buildingType.
            if (Info.buildingTypeID == BuildingTypeID.Fire_Camp)
            {
                Sprite Nomad = SpriteSet.InstanciateAnimatedSprite("nomad", true);
                Nomad.GetGameObject().transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                Nomad.GetGameObject().transform.Rotate(0, 0, 180);
                Nomad.PlayAnimRandom("idle_bottom");
                return Nomad;
            }
            return SpriteSet.InstanciateSprite(Info.buildingType, true);
        }

        public override RouteEngine.Location GetAvailableLocation()
        {
            // Starts the search at the obstacle's first pair and passes the main building's
            // location as the second argument. A null Obstacle or an empty Pairs makes this call
            // throw.
            return RouteEngine.FindClosestAvailableNode(Obstacle.Pairs[0].A.Position, BuildingManager.GetMainBuildingLocation(), 1);
        }

        public override void CleanSprites()
        {
            base.CleanSprites();
            mObstacleSpritesCleaned = true;
        }

        /// <summary>
        /// Plays the talk animation that faces opposite the given direction: Bottom plays talk_top
        /// and Right plays talk_left. A direction outside these four cases plays nothing.
        /// </summary>
        public void PlayNomadAnim(CharacterDirection direction)
        {
            switch (direction)
            {
                case CharacterDirection.Bottom:
                    mOwner.mConstructingSprite.PlayAnim("talk_top", true);
                    break;

                case CharacterDirection.Right:
                    mOwner.mConstructingSprite.PlayAnim("talk_left", true);
                    break;

                case CharacterDirection.Left:
                    mOwner.mConstructingSprite.PlayAnim("talk_right", true);
                    break;

                case CharacterDirection.Top:
                    mOwner.mConstructingSprite.PlayAnim("talk_bottom", true);
                    break;
            }
        }
    }
}
