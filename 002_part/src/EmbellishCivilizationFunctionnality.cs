/*
 * Drives the visuals of embellishment types Embelish01 to Embelish06 through their states: idle,
 * needs care, broken, repair, waiting for a worker and destroy. InitSpritesCorrespondingWithState
 * runs on entering a state. It builds or reuses overlay sprites for the building type, then sets
 * their z relative to the owner's current sprite. UpdateSpritesCorrespondingWithState is called
 * repeatedly and animates the current state: a flickering crystal spark, a pulsing red halo, and
 * alpha crossfades driven by the state's progress during repair and destroy. Only the spark and
 * halo flags are saved; the update methods create their sprites on demand.
 */
using UnityEngine;

public partial class Building
{
    public class EmbellishCivilizationFunctionnality : EmbellishBaseFunctionnality
    {
        /// <summary>
        /// Measures the spark's current shown or hidden phase against mSparkDuration.
        /// </summary>
        private Timer mSparkTimer = new Timer();
        /// <summary>
        /// Sets the direction of the halo pulse: true means alpha climbs from 0 to 1 over the
        /// current phase, false means it falls.
        /// </summary>
        private bool mRedHaloFadeIn = true;
        private Timer mRedHaloTimer = new Timer();
        /// <summary>
        /// Length of one halo phase in the timer's units, so one full fade in and out takes twice
        /// this.
        /// </summary>
        const float RED_HALO_FADE_DURATION = 1.0f;
        /// <summary>
        /// The over and under sprites carry the state-specific look. The action sprites carry the
        /// repaired look, which fades in during repair.
        /// </summary>
        private Sprite mOverSprite = null;
        private Sprite mUnderSprite = null;
        private Sprite mActionOverSprite = null;
        private Sprite mActionUnderSprite = null;
        /// <summary>
        /// Length of the current spark phase, redrawn at random each time the spark toggles.
        /// </summary>
        float mSparkDuration = 0;
        bool mCrystalGlowVisible = false;
        /// <summary>
        /// Both flags are saved by Serialize. While either one is set, the update methods build its
        /// sprite on demand and animate it.
        /// </summary>
        bool mSparkActive = false;
        Sprite mSparkSprite = null;
        bool mRedHaloActive = false;
        Sprite mRedHaloSprite = null;

        public EmbellishCivilizationFunctionnality(Building Owner)
            : base(Owner)
        {
        }

        /// <summary>
        /// Writes the spark flag, then the halo flag, for example "True$False"; Deserialize reads
        /// them in the same order.
        /// </summary>
        public override string Serialize()
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(256);
            buffer.Append(mSparkActive.ToString());
            buffer.Append('$');
            buffer.Append(mRedHaloActive.ToString());
            return buffer.ToString();
        }

        /// <summary>
        /// Needs two fields. Only the flags are restored, and the next update that checks a set
        /// flag creates the matching sprite.
        /// </summary>
        public override void Deserialize(string s)
        {
            string[] Params = s.Split(new char[] { '$' });
            mSparkActive = (bool)TypeConverter.ConvertType(Params[0], typeof(bool));
            mRedHaloActive = (bool)TypeConverter.ConvertType(Params[1], typeof(bool));
        }

        /// <summary>
        /// Frees each sprite this class holds and nulls its field. This lets the on-demand creation
        /// in the init and update methods make new sprites instead of reusing freed ones.
        /// </summary>
        public override void CleanSprites()
        {
            base.CleanSprites();
            if (mOverSprite != null)
            {
                mOverSprite.FreeSprite();
            }
            mOverSprite = null;
            if (mUnderSprite != null)
            {
                mUnderSprite.FreeSprite();
            }
            mUnderSprite = null;
            if (mActionOverSprite != null)
            {
                mActionOverSprite.FreeSprite();
            }
            mActionOverSprite = null;
            if (mActionUnderSprite != null)
            {
                mActionUnderSprite.FreeSprite();
            }
            mActionUnderSprite = null;
            if (mRedHaloSprite != null)
            {
                mRedHaloSprite.FreeSprite();
            }
            mRedHaloSprite = null;
            if (mSparkSprite != null)
            {
                mSparkSprite.FreeSprite();
            }
            mSparkSprite = null;
        }

        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
        {
            return SpriteSet.InstanciateAnimatedSprite(Info.buildingType, true);
        }

        /// <summary>
        /// An unlisted state, Wait_Worker included, only logs a warning. The over and under sprites
        /// are still placed afterward.
        /// </summary>
        public override void InitSpritesCorrespondingWithState(BuildingStateID CurrentState)
        {
            BuildingTypeID ID = mOwner.mBuildingInfo.buildingTypeID;
            switch (CurrentState)
            {
                case BuildingStateID.Idle_EmbellishCivillization:
                    InitSpriteIdleState(ID);
                    break;
                case BuildingStateID.Wait_EmbellishCivillizationNeedsCare:
                    InitSpriteNeedCare(ID);
                    break;
                case BuildingStateID.Wait_EmbellishCivillizationBroken:
                    InitSpriteBroken(ID);
                    break;
                case BuildingStateID.DoAction_CivillizationEmbellish:
                    InitRepairEmbellish(ID);
                    break;
                case BuildingStateID.Destroy_EmbellishCivillization:
                    InitSpriteDestroyEmbellish(ID);
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.InitSpritesCorrespondingWithState(): Not supported state : " + CurrentState);
                    break;
            }
            // Puts the over sprite one unit below the owner's reference z and the under sprite one
            // unit above it. For example, a center y of 100 and a reference offset y of 20 give a
            // base of -80, so the over sprite sits at -81 and the under sprite at -79.
            if (mOverSprite != null)
            {
                mOwner.SetSpriteCenterPosition(ref mOverSprite);
                mOverSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 1.0f);
            }
            if (mUnderSprite != null)
            {
                mOwner.SetSpriteCenterPosition(ref mUnderSprite);
                mUnderSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y + 1.0f);
            }
        }

        /// <summary>
        /// Reuses the existing overlay sprite or creates it, plays its working animation and sets
        /// alpha back to 1. This undoes any alpha left low by the repair or destroy fades.
        /// </summary>
        private void InitSpriteIdleState(BuildingTypeID BuildingID)
        {
            switch (BuildingID)
            {
                case BuildingTypeID.Embelish01:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("campfire");
                    }
                    mOverSprite.PlayAnim("loop_functional", true);
                    mOverSprite.hidden = false;
                    mOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    break;
                case BuildingTypeID.Embelish02:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("crystal");
                    }
                    mOverSprite.PlayAnim("glow", true);
                    mOverSprite.hidden = false;
                    mOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    break;
                case BuildingTypeID.Embelish03:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("fountain");
                    }
                    mOverSprite.PlayAnim("loop_functional", true);
                    mOverSprite.hidden = false;
                    mOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    break;
                // The statue's looks are animations of the owner's main sprite rather than an
                // overlay, so the old main sprite is freed and replaced.
                case BuildingTypeID.Embelish04:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("statue");
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    mOwner.mCurrentSprite.PlayAnim("functional", true);
                    mOwner.mCurrentSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    break;
                case BuildingTypeID.Embelish05:
                    if (mUnderSprite == null)
                    {
                        mUnderSprite = SpriteSet.InstanciateAnimatedSprite("musical_horn");
                    }
                    mUnderSprite.PlayAnim("functional", true);
                    mUnderSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    mUnderSprite.hidden = false;
                    break;
                case BuildingTypeID.Embelish06:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("gears");
                    }
                    mOverSprite.PlayAnim("functional", true);
                    mOverSprite.hidden = false;
                    mOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.InitSpriteIdleState(): Not supported buildingID : " + BuildingID);
                    break;
            }
            // Idle shows no alerts and no repair target. The spark and halo stop, and every
            // action, constructing, halo and spark sprite is freed.
            mSparkActive = false;
            mRedHaloActive = false;
            if (mActionOverSprite != null)
            {
                mActionOverSprite.FreeSprite();
                mActionOverSprite = null;
            }
            if (mActionUnderSprite != null)
            {
                mActionUnderSprite.FreeSprite();
                mActionUnderSprite = null;
            }
            if (mOwner.mConstructingSprite != null)
            {
                mOwner.mConstructingSprite.FreeSprite();
                mOwner.mConstructingSprite = null;
            }
            if (mRedHaloSprite != null)
            {
                mRedHaloSprite.FreeSprite();
            }
            mRedHaloSprite = null;
            if (mSparkSprite != null)
            {
                mSparkSprite.FreeSprite();
            }
            mSparkSprite = null;
        }

        /// <summary>
        /// Embelish02 only raises the spark flag; UpdateCrystalSpark creates the spark sprite on
        /// its first call.
        /// </summary>
        private void InitSpriteNeedCare(BuildingTypeID BuildingID)
        {
            switch (BuildingID)
            {
                case BuildingTypeID.Embelish01:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("campfire");
                    }
                    mOverSprite.PlayAnim("loop_disfunction", true);
                    break;
                case BuildingTypeID.Embelish02:
                    mSparkActive = true;
                    break;
                case BuildingTypeID.Embelish03:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("fountain");
                    }
                    mOverSprite.PlayAnim("loop_disfunction", true);
                    mOverSprite.hidden = false;
                    break;
                case BuildingTypeID.Embelish04:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("statue");
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    mOwner.mCurrentSprite.PlayAnim("disfunction", true);
                    break;
                case BuildingTypeID.Embelish05:
                    if (mUnderSprite == null)
                    {
                        mUnderSprite = SpriteSet.InstanciateAnimatedSprite("musical_horn");
                    }
                    mUnderSprite.PlayAnim("disfunction", true);
                    mUnderSprite.hidden = false;
                    break;
                case BuildingTypeID.Embelish06:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("gears");
                    }
                    mOverSprite.PlayAnim("disfunction", true);
                    mOverSprite.hidden = false;
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.InitSpriteIdleState(): Not supported buildingID : " + BuildingID);
                    break;
            }
        }

        /// <summary>
        /// The campfire, crystal and fountain overlays are hidden rather than freed, so a later
        /// state can show and reuse them.
        /// </summary>
        private void InitSpriteBroken(BuildingTypeID BuildingID)
        {
            switch (BuildingID)
            {
                case BuildingTypeID.Embelish01:
                    if (mOverSprite != null)
                    {
                        mOverSprite.hidden = true;
                    }
                    break;
                case BuildingTypeID.Embelish02:
                    mSparkActive = false;
                    if (mOverSprite != null)
                    {
                        mOverSprite.hidden = true;
                    }
                    break;
                case BuildingTypeID.Embelish03:
                    if (mOverSprite != null)
                    {
                        mOverSprite.hidden = true;
                    }
                    break;
                case BuildingTypeID.Embelish04:
                    if (mOwner.mCurrentSprite != null)
                    {
                        mOwner.mCurrentSprite.FreeSprite();
                    }
                    mOwner.mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("statue");
                    mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                    mOwner.mCurrentSprite.PlayAnim("broken", true);
                    break;
                case BuildingTypeID.Embelish05:
                    if (mUnderSprite == null)
                    {
                        mUnderSprite = SpriteSet.InstanciateAnimatedSprite("musical_horn");
                    }
                    mUnderSprite.PlayAnim("broken", true);
                    mUnderSprite.hidden = false;
                    break;
                case BuildingTypeID.Embelish06:
                    if (mOverSprite == null)
                    {
                        mOverSprite = SpriteSet.InstanciateAnimatedSprite("gears");
                    }
                    mOverSprite.PlayAnim("broken", true);
                    mOverSprite.hidden = false;
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.InitSpriteIdleState(): Not supported buildingID : " + BuildingID);
                    break;
            }
            // Every type in this state gets the halo flag; UpdateRedHalo builds the halo sprite on
            // its next call.
            mRedHaloActive = true;
        }

        /// <summary>
        /// Reads the owner's state on every call instead of taking a parameter. Idle needs no
        /// per-call work, and Wait_Worker keeps any spark or halo running.
        /// </summary>
        public override void UpdateSpritesCorrespondingWithState()
        {
            BuildingStateID crtSt = mOwner.CurrentState.BuildingStateID;
            BuildingTypeID ID = mOwner.mBuildingInfo.buildingTypeID;
            switch (crtSt)
            {
                case BuildingStateID.Idle_EmbellishCivillization:
                    break;
                case BuildingStateID.Wait_EmbellishCivillizationNeedsCare:
                    UpdateSpriteNeedCare(ID);
                    break;
                case BuildingStateID.Wait_EmbellishCivillizationBroken:
                    UpdateSpriteBroken(ID);
                    break;
                case BuildingStateID.DoAction_CivillizationEmbellish:
                    UpdateSpriteRepairEmbellish(ID);
                    break;
                case BuildingStateID.Wait_Worker:
                    UpdateSpriteWaitWorker(ID);
                    break;
                case BuildingStateID.Destroy_EmbellishCivillization:
                    UpdateSpriteDestroyEmbellish(ID);
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.UpdateSpritesCorrespondingWithState(): Not supported state : " + crtSt);
                    break;
            }
        }

        private void UpdateSpriteWaitWorker(BuildingTypeID BuildingID)
        {
            if (mSparkActive)
            {
                UpdateCrystalSpark();
            }
            if (mRedHaloActive)
            {
                UpdateRedHalo();
            }
        }

        private void UpdateSpriteBroken(BuildingTypeID BuildingID)
        {
            if (mRedHaloActive)
            {
                UpdateRedHalo();
            }
        }

        /// <summary>
        /// On the first call, builds the halo from the owner's current sprite name. It plays
        /// redhalo at z 1.5 below the base, starts at alpha 0 and fades in.
        /// </summary>
        private void UpdateRedHalo()
        {
            if (mRedHaloSprite == null)
            {
                mRedHaloSprite = SpriteSet.InstanciateAnimatedSprite(mOwner.mCurrentSprite.GetName());
                mOwner.SetSpriteCenterPosition(ref mRedHaloSprite);
                mRedHaloSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 1.5f);
                mRedHaloSprite.PlayAnim("redhalo", true);
                mRedHaloSprite.hidden = false;
                mRedHaloSprite.SetColor(new Color(0f, 0f, 0f, 0f));
                mRedHaloTimer.resetTime();
                mRedHaloTimer.startTime();
                mRedHaloFadeIn = true;
            }

            mRedHaloTimer.Update();
            if (mRedHaloTimer.getTime() >= RED_HALO_FADE_DURATION)
            {
                // Carries any overshoot into the next phase and reverses the direction. For
                // example, a time of 1.2 becomes 0.2, which gives alpha 0.2 when fading in or 0.8
                // when fading out.
                mRedHaloTimer.forceTime(mRedHaloTimer.getTime() - RED_HALO_FADE_DURATION);
                mRedHaloFadeIn = !mRedHaloFadeIn;
                // During repair or destroy, the halo keeps running until a fade-out completes. It
                // is removed when the direction flips back to fade-in, so it vanishes from
                // near-zero alpha.
                if (mOwner.CurrentState.BuildingStateID == BuildingStateID.DoAction_CivillizationEmbellish
                    || mOwner.CurrentState.BuildingStateID == BuildingStateID.Destroy_EmbellishCivillization)
                {
                    if (mRedHaloFadeIn)
                    {
                        if (mRedHaloSprite != null)
                        {
                            mRedHaloSprite.FreeSprite();
                        }
                        mRedHaloSprite = null;
                        mRedHaloActive = false;
                    }
                }
            }

            // Skipped once the halo has just been removed, because the flag is then false.
            if (mRedHaloActive)
            {
                float mixValue = Mathf.Clamp01(mRedHaloTimer.getTime() / RED_HALO_FADE_DURATION);
                if (!mRedHaloFadeIn)
                {
                    mixValue = 1.0f - mixValue;
                }
                if (mRedHaloSprite != null)
                {
                    mRedHaloSprite.SetColor(new Color(0f, 0f, 0f, mixValue));
                }
            }
        }

        private void UpdateSpriteNeedCare(BuildingTypeID BuildingID)
        {
            if (BuildingID == BuildingTypeID.Embelish02)
            {
                UpdateCrystalSpark();
            }
        }

        /// <summary>
        /// On the first call, creates a hidden crystal glow sprite at z 1.5 below the base,
        /// starting in the short hidden phase.
        /// </summary>
        private void UpdateCrystalSpark()
        {
            if (mSparkSprite == null)
            {
                mCrystalGlowVisible = false;
                SetRandomSparkDuration();
                mSparkTimer.startTime();
                mSparkSprite = SpriteSet.InstanciateAnimatedSprite("crystal");
                mOwner.SetSpriteCenterPosition(ref mSparkSprite);
                mSparkSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 1.5f);
                mSparkSprite.PlayAnim("glow", true);
                mSparkSprite.hidden = true;
            }

            mSparkTimer.Update();
            // The timer is reset to zero without carrying overshoot, unlike the halo. The duration
            // is redrawn after the toggle, so it matches the new phase.
            if (mSparkTimer.getTime() > mSparkDuration)
            {
                mSparkTimer.resetTime();
                mCrystalGlowVisible = !mCrystalGlowVisible;
                SetRandomSparkDuration();
                if (mCrystalGlowVisible)
                {
                    mSparkSprite.hidden = false;
                }
                else
                {
                    mSparkSprite.hidden = true;
                }
            }
        }

        /// <summary>
        /// Shown phases last 0.15 to 0.5 and hidden phases 0.05 to 0.15. This method reads
        /// mCrystalGlowVisible, so it must be called after that flag is set for the new phase.
        /// </summary>
        void SetRandomSparkDuration()
        {
            if (mCrystalGlowVisible)
            {
                mSparkDuration = UnityEngine.Random.Range(0.15f, 0.5f);
            }
            else
            {
                mSparkDuration = UnityEngine.Random.Range(0.05f, 0.15f);
            }
        }

        /// <summary>
        /// First rebuilds the look of the state being left, as the starting image, then adds a
        /// repaired-look sprite at alpha 0 that the update fades in. The previous state must not be
        /// this repair state, or this call would recurse without end.
        /// </summary>
        private void InitRepairEmbellish(BuildingTypeID BuildingID)
        {
            InitSpritesCorrespondingWithState(mOwner.CurrentState.TransitionData.myTransitionFrom);
            switch (BuildingID)
            {
                case BuildingTypeID.Embelish01:
                    if (mActionOverSprite == null)
                    {
                        mActionOverSprite = SpriteSet.InstanciateAnimatedSprite("campfire");
                    }
                    mActionOverSprite.PlayAnim("loop_functional", true);
                    mActionOverSprite.hidden = false;
                    mActionOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    break;
                case BuildingTypeID.Embelish02:
                    if (mActionOverSprite == null)
                    {
                        mActionOverSprite = SpriteSet.InstanciateAnimatedSprite("crystal");
                    }
                    mActionOverSprite.PlayAnim("glow", true);
                    mActionOverSprite.hidden = false;
                    mActionOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    break;
                case BuildingTypeID.Embelish03:
                    if (mActionOverSprite == null)
                    {
                        mActionOverSprite = SpriteSet.InstanciateAnimatedSprite("fountain");
                    }
                    mActionOverSprite.PlayAnim("loop_functional", true);
                    mActionOverSprite.hidden = false;
                    mActionOverSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    break;
                case BuildingTypeID.Embelish04:
                    if (mOwner.mConstructingSprite != null)
                    {
                        mOwner.mConstructingSprite.FreeSprite();
                    }
                    // The statue's repaired look goes on the owner's constructing sprite, on draw
                    // layer 1 above the main sprite.
                    mOwner.mConstructingSprite = SpriteSet.InstanciateAnimatedSprite("statue", true);
                    mOwner.mConstructingSprite.SetDrawLayer(1);
                    mOwner.SetSpriteCenterPosition(ref mOwner.mConstructingSprite);
                    mOwner.mConstructingSprite.PlayAnim("functional", true);
                    mOwner.mConstructingSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    break;
                // Embelish05 and Embelish06 get no action sprite, so nothing crossfades for them
                // during repair.
                case BuildingTypeID.Embelish05:
                    break;
                case BuildingTypeID.Embelish06:
                    break;
                default:
                    Debug.LogWarning("EmbellishFunctionnality.InitRepairEmbellish(): Not supported buildingID : " + BuildingID);
                    break;
            }
            // Puts the action over sprite half a unit below the over sprite, so the incoming look
            // sits in front of the outgoing one.
            if (mActionOverSprite != null)
            {
                mOwner.SetSpriteCenterPosition(ref mActionOverSprite);
                mActionOverSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 1.5f);
            }
            if (mActionUnderSprite != null)
            {
                mOwner.SetSpriteCenterPosition(ref mActionUnderSprite);
                mActionUnderSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y + 0.5f);
            }
        }

        /// <summary>
        /// Crossfades with state progress p: each incoming sprite gets alpha p and the sprite it
        /// replaces gets 1 - p. For example, p = 0.25 gives 0.25 and 0.75. An old sprite fades only
        /// if an incoming partner exists.
        /// </summary>
        private void UpdateSpriteRepairEmbellish(BuildingTypeID BuildingID)
        {
            float mixValue = mOwner.CurrentState.GetProgress();
            Color a = new Color(0f, 0f, 0f, mixValue);
            Color b = new Color(0f, 0f, 0f, 1f - mixValue);
            if (mActionOverSprite != null)
            {
                mActionOverSprite.SetColor(a);
                if (mOverSprite != null)
                {
                    mOverSprite.SetColor(b);
                }
            }

            if (mActionUnderSprite != null)
            {
                mActionUnderSprite.SetColor(a);
                if (mUnderSprite != null)
                {
                    mUnderSprite.SetColor(b);
                }
            }
            if (mOwner.mConstructingSprite != null)
            {
                mOwner.mConstructingSprite.SetColor(a);
                // When a constructing sprite exists, the owner's current sprite must be non-null
                // here.
                mOwner.mCurrentSprite.SetColor(b);
            }
            if (mSparkActive)
            {
                UpdateCrystalSpark();
            }
            if (mRedHaloActive)
            {
                UpdateRedHalo();
            }
        }

        /// <summary>
        /// Does nothing; the destroy fade works on whatever over and under sprites the previous
        /// state left.
        /// </summary>
        private void InitSpriteDestroyEmbellish(BuildingTypeID BuildingID)
        {
        }

        /// <summary>
        /// Fades the over and under sprites out with alpha 1 - p, so p = 0.6 leaves 0.4. The
        /// owner's main sprite is not faded here.
        /// </summary>
        private void UpdateSpriteDestroyEmbellish(BuildingTypeID BuildingID)
        {
            float mixValue = mOwner.CurrentState.GetProgress();
            Color a = new Color(0f, 0f, 0f, 1f - mixValue);

            if (mOverSprite != null)
            {
                mOverSprite.SetColor(a);
            }
            if (mUnderSprite != null)
            {
                mUnderSprite.SetColor(a);
            }
            if (mSparkActive)
            {
                UpdateCrystalSpark();
            }
            if (mRedHaloActive)
            {
                UpdateRedHalo();
            }
        }
    }
}
