/*
 * Shows a tree embellishment's growth by swapping the owner's sprites between images named after
 * the building type plus "_state1" to "_state4". Each state entry first frees the constructing
 * sprite, and each waiting state and the idle state replaces the main sprite with its stage image.
 * UpdateSpritesCorrespondingWithState is empty, so all visual changes happen on state entry.
 */
using UnityEngine;

public partial class Building
{
    public class EmbellishTreeFunctionnality : EmbellishBaseFunctionnality
    {
        public EmbellishTreeFunctionnality(Building Owner)
            : base(Owner)
        {
        }

        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
        {
            // Uses the lowercased building type with "_state1" as the preview image.
            return SpriteSet.InstanciateSprite(Info.buildingType.ToLower() + "_state1", true);
        }

        public override void InitSpritesCorrespondingWithState(BuildingStateID CurrentState)
        {
            string TreeType = mOwner.mBuildingInfo.buildingType;

            // Freed on every state entry, so only DoAction_TreeEmbellish ends with a constructing
            // sprite. A state not listed below keeps the main sprite unchanged.
            if (mOwner.mConstructingSprite != null)
            {
                mOwner.mConstructingSprite.FreeSprite();
            }
            mOwner.mConstructingSprite = null;

            switch (CurrentState)
            {
                case BuildingStateID.Wait_EmbellishTreeGrowth:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(TreeType + "_state1", true);
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    break;

                case BuildingStateID.DoAction_TreeEmbellish:
                    // Adds the "_state2" image at alpha 0 on draw layer 1, above the main sprite;
                    // nothing in this class raises that alpha afterward.
                    mOwner.mConstructingSprite = SpriteSet.InstanciateSprite(TreeType + "_state2", true);
                    mOwner.mConstructingSprite.SetDrawLayer(1);
                    mOwner.mConstructingSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    mOwner.SetSpriteCenterPosition(ref mOwner.mConstructingSprite);
                    // Keeps the existing main sprite and creates a "_state3" image only when there
                    // is none.
                    if (mOwner.mCurrentSprite == null)
                    {
                        mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(TreeType + "_state3", true);
                        mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    }
                    break;

                case BuildingStateID.Wait_EmbellishTreeMature:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(TreeType + "_state2", true);
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    break;

                case BuildingStateID.Wait_EmbellishTreeBlossom:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(TreeType + "_state3", true);
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    break;

                case BuildingStateID.Idle_EmbellishTree:
                    if (mOwner.mConstructingSprite != null)
                    {
                        mOwner.mConstructingSprite.FreeSprite();
                    }
                    mOwner.mConstructingSprite = null;
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = null;
                    // Idle shows the final "_state4" image as the only sprite.
                    mOwner.mCurrentSprite = SpriteSet.InstanciateSprite(TreeType + "_state4", true);
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    break;
            }
        }

        /// <summary>
        /// Does nothing, since trees change their look only when a state is entered.
        /// </summary>
        public override void UpdateSpritesCorrespondingWithState()
        {
        }
    }
}
