/*
 * Runs the timed phases of a building (burglary, collecting, construction, upgrade, demolition,
 * obstacle clearing and digging) as states nested in Building and driven by BuildingStateMachine
 * through EnterState, repeated UpdateState calls and ExitState. Most states start their Timer on
 * entry only if it is not already running, advance it on each update, and when it reaches the
 * action duration they change the owner's building info and switch on, usually to the Idle family.
 * Save strings are the base Serialize output followed by '@'-separated fields, and RestoreValues
 * reads its own fields from index 2 on, which assumes the base part splits into exactly two fields
 * and no appended field contains '@'. Construction, upgrade and demolition crossfade
 * mConstructingSprite in over mCurrentSprite, and their exit code applies and clears the owner's
 * Payload and then makes the constructing sprite the current one.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public partial class BridgeDestroyState : ObstacleDestroyState
    {
        /// <summary>
        /// Once the timer passes myActionDuration, the bridge becomes the repaired bridge and the
        /// state goes Idle; until then both the constructing sprite and the bridge front part fade
        /// in together.
        /// </summary>
        public override void UpdateState()
        {
            mDestroyTimer.Update();
            if (mDestroyTimer.getTime() > myActionDuration)
            {
                mBridgeFrontPartSprite.SetColor(new Color(0f, 0f, 0f, 1f));
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, 1f));

                ObstacleFunctionnality oFunct = null;
                // The destroyed flag is set only when the owner's functionality chain holds an
                // ObstacleFunctionnality; if it does not, the repair goes on without it.
                if (BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(mOwner.BuildingFunctionnality, out oFunct))
                    oFunct.mIsObstacleDestroyed = true;
                // The info must change before InstanciateCurrentSprite, because that call is
                // passed mOwner.mBuildingInfo and so builds the repaired bridge's sprite.
                mOwner.ChangeBuildingInfos(BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Bridge_Repaired));

                ObjectiveEventManager.Instance().OnEventBridgeRepaired();

                mOwner.InstanciateCurrentSprite(mOwner.mBuildingInfo);
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
            }
            else
            {
                float fAlpha = 0f;

                // Alpha is the share of the duration already elapsed, for example 3 s of 6 s gives
                // 0.5, so both sprites are half visible.
                fAlpha = Mathf.Clamp01(mDestroyTimer.getTime() / myActionDuration);
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, fAlpha));
                mBridgeFrontPartSprite.SetColor(new Color(0f, 0f, 0f, fAlpha));
            }
        }

        /// <summary>
        /// The Payload is applied once and then set to null, so the owner holds no pending cost or
        /// reward after the repair.
        /// </summary>
        public override void ExitState()
        {
            ExitStateBaseFunction();

            mOwner.Payload.Apply();
            mOwner.Payload = null;

            if (mOwner.IsSelected())
                mOwner.UnSelect();
            mOwner.StopSmoke();
            // The constructing sprite is freed and dereferenced with no null check, so it must
            // exist when this state exits; the front part is checked and may be absent.
            mOwner.mConstructingSprite.FreeSprite();
            mOwner.mConstructingSprite = null;
            if (mBridgeFrontPartSprite != null)
            {
                RemoveSprite(mBridgeFrontPartSprite);
                mBridgeFrontPartSprite = null;
            }
        }
    }

    /// <summary>
    /// Waits a fixed burglary time and then returns to whichever state the building was in before,
    /// unless a bank action or a sprucing or training choice switches it away first.
    /// </summary>
    public class BurglaryState : BaseBuildingState
    {
        /// <summary>
        /// Only this timer is written to the save string; the duration is read again from building
        /// info on each entry.
        /// </summary>
        private Timer mBurglaryTimer = new Timer();
        private float mBurglaryDuration;

        public BurglaryState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Burglary;
        }

        /// <summary>
        /// The zero guard covers progress queries made before EnterState has set the duration; for
        /// example, 15 s elapsed of 60 s gives 0.25.
        /// </summary>
        public override float GetProgress()
        {
            if (mBurglaryDuration != 0)
                return Mathf.Clamp01(mBurglaryTimer.getTime() / mBurglaryDuration);
            else
                return 0f;
        }

        /// <summary>
        /// Format is base string, '@', timer, which RestoreValues reads back at index 2.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mBurglaryTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mBurglaryTimer.Deserialize(values[2]);
        }

        public void StartSpruceUpDuringStealing(SpruceType SpruceType)
        {
            // SpruceType_None means no choice was made yet, so no state switch happens.
            if (SpruceType != SpruceType.SpruceType_None)
            {
                // The chosen sprucing type travels to the SpruceUp state in the transition data.
                MainBuildingTransitionData transitiondata = new MainBuildingTransitionData();
                transitiondata.mySprucingType = SpruceType;
                BuildingStateMachine.SwitchState(BuildingStateID.SpruceUp, mOwner, transitiondata);
            }
        }

        public void StartTrainingDuringStealing(CharacterType CharacterType)
        {
            // CharacterType_NotDefined means no character was chosen, so the burglary keeps
            // running.
            if (CharacterType != CharacterType.CharacterType_NotDefined)
            {
                MainBuildingTransitionData transitiondata = new MainBuildingTransitionData();
                transitiondata.myTrainingCharacter = CharacterType;
                BuildingStateMachine.SwitchState(BuildingStateID.Training, mOwner, transitiondata);
            }
        }

        /// <summary>
        /// Only a Bank reacts here: a smoker collection goes to Wait_Priest and a demolish goes to
        /// Wait_Worker with BuildSite as the info to build afterwards, each carrying the action
        /// along. Other actions and other building types are ignored.
        /// </summary>
        public override void SetCharacterActionOnBuilding(Character.ActionType.CharacterAction Action)
        {
            if (mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.Bank)
            {
                switch (Action)
                {
                    case Character.ActionType.CharacterAction.Collect_Smoker:
                        {
                            StandardTransitionData transitiondata = new StandardTransitionData();
                            transitiondata.myPendingAction = Action;
                            BuildingStateMachine.SwitchState(BuildingStateID.Wait_Priest, mOwner, transitiondata);
                        }
                        break;
                    case Character.ActionType.CharacterAction.Demolish:
                        {
                            StandardTransitionData transitiondata = new StandardTransitionData();
                            transitiondata.myPendingAction = Action;
                            transitiondata.myPendingBuildingInfos = BuildingTypeID.BuildSite;
                            BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, transitiondata);
                        }
                        break;
                }
            }
        }

        public override void EnterState()
        {
            base.EnterState();

            // The duration comes from the Thief_Hideout_Monolith info, not from the robbed
            // building, so every burglary lasts the same time; the 'as' cast gives null, and this
            // line throws, if that info is not a ThiefBuildingInfo.
            mBurglaryDuration = (BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.Thief_Hideout_Monolith) as ThiefBuildingInfo).TimeToStealInSeconds;
            // A timer restored from a save is already running and keeps its elapsed time instead
            // of starting again.
            if (!mBurglaryTimer.IsTimerRunning())
                mBurglaryTimer.startTime();
        }

        public override void UpdateState()
        {
            mBurglaryTimer.Update();
            // The return target comes from mTransitionData.myTransitionFrom, and no transition
            // data is passed on to it.
            if (mBurglaryTimer.getTime() >= mBurglaryDuration)
                BuildingStateMachine.SwitchState(mTransitionData.myTransitionFrom, mOwner, null);
        }
    }

    /// <summary>
    /// Runs a digging timer on an object building and, when it runs out, hands over to
    /// ObjectBuilding_CollectedState.
    /// </summary>
    public class CollectObjectBuildingUpgradeState : BaseBuildingState
    {
        private Timer mDiggingTimer = new Timer();
        private ObjectBuildingFunctionnality mObjectBuildingFunctionnality;
        public CollectObjectBuildingUpgradeState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Upgrade_CollectObject_building;
            mBuildingStateFamilyID = BuildingStateFamilyID.Upgrade;
        }


        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mDiggingTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mDiggingTimer.Deserialize(values[2]);
        }

        public override float GetProgress()
        {
            if (myActionDuration != 0)
                return Mathf.Clamp01(mDiggingTimer.getTime() / myActionDuration);
            else
                return 0f;
        }

        public override void EnterState()
        {
            base.EnterState();
            // The out field stays null when the owner has no ObjectBuildingFunctionnality;
            // ExitState then skips the collection event.
            BaseFunctionnality.GetThisFunctionnality<ObjectBuildingFunctionnality>(mOwner.BuildingFunctionnality, out mObjectBuildingFunctionnality);
            // The duration is set before the timer is started so GetProgress and UpdateState never
            // compare against a stale value.
            UpdateActionDuration();
            if (!mDiggingTimer.IsTimerRunning())
                mDiggingTimer.startTime();
        }

        public override void ExitState()
        {
            base.ExitState();

            // The collection event is raised only when the functionality was found on entry.
            if (mObjectBuildingFunctionnality != null)
            {
                
                Vector2 pos = mOwner.GetCenterPositionWithOffset2();
                Vector2 offset = new Vector3(-10, 40);
                
                ObjectiveEventManager.Instance().OnEventObjectBuildingCollected();
            }
        }

        /// <summary>
        /// The speedup multiplies the build time, so values below 1 shorten the dig: 120 s with a
        /// speedup of 0.5 gives 60 s.
        /// </summary>
        public override void UpdateActionDuration()
        {
            myActionDuration = mOwner.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }

        public override void UpdateState()
        {
            mDiggingTimer.Update();
            // The comparison is >=, so a zero duration finishes on the first update.
            if (mDiggingTimer.getTime() >= myActionDuration)
            {
                BuildingStateMachine.SwitchState(BuildingStateID.ObjectBuilding_CollectedState, mOwner, null);
            }
        }
    }

    /// <summary>
    /// Obstacle clearing for a crocodile: it adds an idle animation on entry and raises the
    /// crocodile-cleared objective event after the base exit has run.
    /// </summary>
    public class CrocoDestroyState : ObstacleDestroyState
    {
        public CrocoDestroyState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Destroy_Croco;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        public override void EnterState()
        {
            base.EnterState();
            // mConstructingSprite is dereferenced here, so base.EnterState must leave it set.
            mOwner.mConstructingSprite.PlayAnim("idle_bottom", true);
            // Recenters the current sprite on the building's footprint.
            mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
        }

        public override void ExitState()
        {
            base.ExitState();
            ObjectiveEventManager.Instance().OnEventCrocodileCleared();
        }
    }

    /// <summary>
    /// Obstacle clearing for a nomad dealer: a looping trade sound plays for the whole state and
    /// objective events record how the dealer was paid.
    /// </summary>
    public class DealerDestroyState : ObstacleDestroyState
    {
        /// <summary>
        /// Handle to the looping sound, kept so ExitState can fade it out; null outside the state.
        /// </summary>
        AudioSource mTraderAudio;

        public DealerDestroyState(Building owner)
            : base(owner)
        {
            mBuildingStateID = BuildingStateID.Destroy_Dealer;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        public override void EnterState()
        {
            base.EnterState();
            mTraderAudio = AudioManager.PlayLoopingSFX("070_trade_talk");
        }

        public override void ExitState()
        {
            // The Payload must be an ExpensePayload and is read before the base exit runs. Gold
            // takes precedence: a payment of 50 gold and 20 stones raises only the gold events,
            // with 50.
            if (((ExpensePayload)mOwner.Payload).Gold > 0)
            {
                ObjectiveEventManager.Instance().OnEventNomadDealerPaidInGold(1);
                ObjectiveEventManager.Instance().OnEventXGoldNomadDealer(((ExpensePayload)mOwner.Payload).Gold);
            }
            else if (((ExpensePayload)mOwner.Payload).Stones > 0)
            {
                ObjectiveEventManager.Instance().OnEventNomadDealerPaidInStone(1);
                ObjectiveEventManager.Instance().OnEventXStoneNomadDealer(((ExpensePayload)mOwner.Payload).Stones);
            }

            base.ExitState();
            // The loop fades over 0.1 s before the completion sound plays, and the handle is
            // dropped so it is not touched again.
            AudioManager.FadeOutAndDestroySFX(mTraderAudio, 0.1f);
            AudioManager.PlayOneShotSFX("071_trade_completed");
            mTraderAudio = null;
        }
    }

    /// <summary>
    /// Plays the rent click, runs a collect timer for the building's TimeToCollectInSeconds and
    /// then returns to Idle.
    /// </summary>
    public class DefaultCollectingState : BaseBuildingState
    {
        private Timer mCollectTimer = new Timer();

        public DefaultCollectingState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Collect_Default;
            mBuildingStateFamilyID = BuildingStateFamilyID.Collect;
        }

        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mCollectTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mCollectTimer.Deserialize(values[2]);
        }

        /// <summary>
        /// Reports rent as full for the whole collection.
        /// </summary>
        public override float GetRentProgress()
        {
            return 1f;
        }

        public override float GetProgress()
        {
            // Progress is elapsed time over the collect time: 1.5 s of 3 s gives 0.5.
            return Mathf.Clamp01(mCollectTimer.getTime() / mOwner.mBuildingInfo.TimeToCollectInSeconds);
        }

        public override void EnterState()
        {
            AudioManager.PlayOneShotSFX("016_rent_click");
            base.EnterState();

            // A running timer means the state was restored from a save, so elapsed time is kept.
            if (!mCollectTimer.IsTimerRunning())
                mCollectTimer.startTime();
        }

        public override void UpdateState()
        {
            mCollectTimer.Update();
            // The strict comparison ends the state on the first update after the collect time has
            // been exceeded.
            if (mCollectTimer.getTime() > this.mOwner.mBuildingInfo.TimeToCollectInSeconds)
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
        }
    }

    /// <summary>
    /// Builds a new building over a pending sprite: the target info comes from the transition data,
    /// the finished building's sprite fades in as the pending sprite fades out, and on completion
    /// the owner takes the new info and moves on to Idle or a follow-up state.
    /// </summary>
    public class DefaultConstructionState : BaseBuildingState
    {
        /// <summary>
        /// Duration used by this state's GetProgress and UpdateState, kept apart from
        /// myActionDuration; it is not saved and is set only by UpdateActionDuration.
        /// </summary>
        protected float mActionDuration;
        private Timer mBuildingTimer = new Timer();
        /// <summary>
        /// Info of the building being constructed; while it is null, GetProgress returns 0 and
        /// UpdateState does nothing.
        /// </summary>
        private BuildingInfo mBuildingInfo;

        public DefaultConstructionState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Construction_Default;
            mBuildingStateFamilyID = BuildingStateFamilyID.Construction;
        }

        /// <summary>
        /// Format is base string, '@', target info, '@', timer; mBuildingInfo must be set or this
        /// throws.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mBuildingInfo.Serialize());
            str.Append('@');
            str.Append(mBuildingTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mBuildingInfo = (BuildingInfo)BuildingInfo.Deserialize(values[2]);
            mBuildingTimer.Deserialize(values[3]);
        }

        public override BuildingInfo GetPendingBuildingInfo()
        {
            return mBuildingInfo;
        }

        public override float GetProgress()
        {
            if (mBuildingInfo != null)
                return Mathf.Clamp01(mBuildingTimer.getTime() / mActionDuration);
            else
                return 0f;
        }

        public override void EnterState()
        {
            base.EnterState();

            // With any other kind of transition data, no info is loaded and no timer is started
            // here, so a restored info and timer stay as they are.
            if (mTransitionData is StandardTransitionData)
            {
                var trans = mTransitionData as StandardTransitionData;
                mBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(trans.myPendingBuildingInfos);
                if (!mBuildingTimer.IsTimerRunning())
                    mBuildingTimer.startTime();
                // UpdateActionDuration reads mBuildingInfo, so it has to run after the info is
                // loaded.
                UpdateActionDuration();
            }
        }

        /// <summary>
        /// Swaps the owner's current sprite for a pending one that matches the target: an
        /// embellishment site, a nest for eggs, or a plain construction site.
        /// </summary>
        public override void OverrideSprite()
        {
            // The depth is read before the old sprite is removed so the new sprite takes the same
            // z.
            float z = mOwner.mCurrentSprite.GetGameObject().transform.position.z;

            RemoveSprite(mOwner.mCurrentSprite);
            mOwner.mCurrentSprite = null;

            if (mBuildingInfo.IsEmbellish)
                mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("embelish_site_pending", false);
            else if (mBuildingInfo.IsEgg)
                mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("nest");
            else
                mOwner.mCurrentSprite = SpriteSet.InstanciateSprite("construction_pending", false);

            mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
            mOwner.mCurrentSprite.SetZ(z);
        }

        /// <summary>
        /// Eggs use the raw build time, get no speedup and no constructing sprite. Other buildings
        /// are scaled by the speedup (100 s at 0.8 gives 80 s) and get a constructing sprite,
        /// created with false as its first argument for embellishments.
        /// </summary>
        public override void UpdateActionDuration()
        {
            mActionDuration = mBuildingInfo.TimeToBuildInSeconds;
            if (!mBuildingInfo.IsEgg)
            {
                mActionDuration *= CharacterManager.Instance().GetCharacterTypeSpeedup();
                mOwner.InstantiateConstructingSprite(!mBuildingInfo.IsEmbellish, mBuildingInfo);
            }
        }

        public override void ExitState()
        {
            base.ExitState();

            Exit();
        }

        public override void UpdateState()
        {
            if (mBuildingInfo != null)
            {
                mBuildingTimer.Update();
                if (mBuildingTimer.getTime() > mActionDuration)
                {
                    // Eggs have no constructing sprite, so the final colour snap is skipped for
                    // them.
                    if (!mBuildingInfo.IsEgg)
                    {
                        mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, 1f));
                        mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 0f));
                    }

                    // The info changes before the switch, so the next state and the Market branch
                    // below already see the finished building.
                    mOwner.ChangeBuildingInfos(mBuildingInfo);

                    if (mBuildingInfo.buildingTypeID == BuildingTypeID.Market)
                    {
                        StandardTransitionData trans = new StandardTransitionData();
                        trans.myTransitionTimerActive = true;
                        // The Market cast reads the owner's new info, which must be a
                        // MarketBuildingInfo. Idle receives 90 percent of TimeBeforeDeal as its
                        // timer value: 100 s gives 90.
                        trans.myTransitionTimerValue = ((MarketBuildingInfo)mOwner.mBuildingInfo).TimeBeforeDeal * 0.9f;
                        BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, trans);
                    }
                    else if (mBuildingInfo.IsEmbellish && ConfigSwitcher.FeatureFlags.EmbellishFlag == ConfigSwitcher.EmbellishFeatureFlag.Tree)
                        BuildingStateMachine.SwitchState(BuildingStateID.Wait_EmbellishTreeGrowth, mOwner, null);
                    else
                        BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
                }
                else if (!mBuildingInfo.IsEgg)
                {
                    float fAlpha = 0f;

                    // The new sprite's alpha follows progress while the old one fades only once
                    // progress passes 0.25: at 0.5 the old sprite is at 0.75, and at the end it
                    // keeps 0.25.
                    fAlpha = Mathf.Clamp01(mBuildingTimer.getTime() / mActionDuration);
                    mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, fAlpha));
                    mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, Mathf.Clamp01(1f - fAlpha + 0.25f)));
                }
            }
        }

        /// <summary>
        /// Completes construction: plays the sound, records the metric, picks the effects animation
        /// (bank "_default", others "particles"), applies and clears the Payload, sets the upgrade
        /// level, runs the smoke outro and, for non-eggs, promotes the constructing sprite.
        /// </summary>
        private void Exit()
        {
            AudioManager.PlayOneShotSFX("033_construction_completed");

            InGameMetrics.Instance().EventOnConstructionCompleted(mBuildingInfo);

            if (mBuildingInfo.buildingTypeID == BuildingTypeID.Bank)
                mOwner.mEffectsSpriteAnimName = "_default";
            else
                mOwner.mEffectsSpriteAnimName = "particles";
            mOwner.Payload.Apply();
            mOwner.Payload = null;
            mOwner.SetBuildingUpgradeLevel();

            // Smoke is optional; when present its outro plays once and OutroFinished is called
            // when it ends.
            if (mOwner.mSmoke != null)
            {
                mOwner.mSmoke.PlayAnim("outro", false);
                mOwner.mSmoke.SetAnimCompleteDelegate(mOwner.OutroFinished);
            }

            if (!mBuildingInfo.IsEgg)
            {
                // The old sprite is freed and the constructing sprite becomes current, with its
                // own field cleared so only one field refers to it.
                mOwner.mCurrentSprite.FreeSprite();
                mOwner.mCurrentSprite = mOwner.mConstructingSprite;
                mOwner.mCurrentSprite.SetDrawLayer(0);
                mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
                mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 1f));
                mOwner.mConstructingSprite = null;
                mOwner.mCurrentSprite.hidden = false;
            }
        }
    }

    /// <summary>
    /// Demolishes a building: the sprite of the target info fades in over the old one, and at the
    /// end the owner takes that info and goes Idle.
    /// </summary>
    public class DefaultDestroyState : BaseBuildingState
    {
        private Timer mDestroyTimer = new Timer();
        /// <summary>
        /// Info the building turns into once demolished, taken from the transition data; cleared on
        /// exit.
        /// </summary>
        private BuildingInfo mDestroyedBuildingInfo;

        public DefaultDestroyState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Destroy_Default;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        /// <summary>
        /// Format is base string, '@', target info, '@', timer; the target info must be set.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mDestroyedBuildingInfo.Serialize());
            str.Append('@');
            str.Append(mDestroyTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mDestroyedBuildingInfo = (BuildingInfo)BuildingInfo.Deserialize(values[2]);
            mDestroyTimer.Deserialize(values[3]);
        }

        public override float GetProgress()
        {
            // No zero guard here: progress is elapsed time over myActionDuration, for example 4 s
            // of 8 s gives 0.5.
            return Mathf.Clamp01(mDestroyTimer.getTime() / myActionDuration);
        }

        public override void EnterState()
        {
            base.EnterState();

            if (mTransitionData is StandardTransitionData)
            {
                var trans = mTransitionData as StandardTransitionData;
                mDestroyedBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(trans.myPendingBuildingInfos);
                if (!mDestroyTimer.IsTimerRunning())
                    mDestroyTimer.startTime();
            }

            // Nomads, beartraps, obstacles and treasures keep their own icon and display name as
            // overrides while they are removed; other buildings clear the overrides. The checks
            // read the owner's current info, which is still the building being removed.
            if (mOwner.mBuildingInfo.IsNomad || mOwner.mBuildingInfo.isBeartrap || mOwner.mBuildingInfo.IsObstacle || mOwner.mBuildingInfo.isTreasure)
            {
                mOwner.mOverrideBuildingIcon = mOwner.mBuildingInfo.IconName;
                mOwner.mOverrideBuildingDisplayName = mOwner.mBuildingInfo.DisplayName;
            }
            else
            {
                mOwner.mOverrideBuildingIcon = string.Empty;
                mOwner.mOverrideBuildingDisplayName = string.Empty;
            }

            // The functionality is told about the demolition before the target sprite is created
            // and the duration is set.
            mOwner.BuildingFunctionnality.IsEnteringDemolishPhase();
            // The constructing sprite shows the target info, not the building being removed.
            mOwner.InstantiateConstructingSprite(true, mDestroyedBuildingInfo);
            UpdateActionDuration();
        }

        public override void ExitState()
        {
            base.ExitState();

            mOwner.mEffectsSpriteAnimName = string.Empty;

            // The Payload is applied once and then dropped.
            mOwner.Payload.Apply();
            mOwner.Payload = null;
            mOwner.StopSmoke();
            mOwner.mCurrentSprite.FreeSprite();
            mOwner.mCurrentSprite = mOwner.mConstructingSprite;
            mOwner.mCurrentSprite.SetDrawLayer(0);
            mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
            mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 1f));
            mOwner.mConstructingSprite = null;
            mOwner.mCurrentSprite.hidden = false;
            mOwner.SetBuildingUpgradeLevel();
            // Joy is recomputed after the building has been replaced, since demolition can change
            // it.
            ResourceManager.Instance().UpdateJoyAmount();
            mDestroyedBuildingInfo = null;

            AudioManager.PlayOneShotSFX("035_demolish_completed");
        }

        public override void UpdateActionDuration()
        {
            // The duration uses the owner's current info, the building being demolished, not the
            // target info: a 50 s building at speedup 0.6 takes 30 s.
            myActionDuration = CharacterManager.Instance().GetCharacterTypeSpeedup() * mOwner.GetBuildingInfo().TimeToBuildInSeconds;
        }

        public override void UpdateState()
        {
            mDestroyTimer.Update();
            if (mDestroyTimer.getTime() > myActionDuration)
            {
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, 1f));
                mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 0f));

                // Functionality sprites are cleaned while the old info is still in place, before
                // ChangeBuildingInfos replaces it.
                mOwner.BuildingFunctionnality.CleanSprites();

                mOwner.ChangeBuildingInfos(mDestroyedBuildingInfo);
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
            }
            else
            {
                float fAlpha = 0f;

                fAlpha = Mathf.Clamp01(mDestroyTimer.getTime() / myActionDuration);
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, fAlpha));
                mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, Mathf.Clamp01(1f - fAlpha + 0.25f)));
            }
        }
    }

    /// <summary>
    /// Upgrades a building to the next info while, for houses, an optional rent timer keeps running
    /// and is handed back to Idle when the upgrade ends.
    /// </summary>
    public class DefaultUpgradeState : BaseBuildingState
    {
        /// <summary>
        /// Target of the upgrade; while it is null, GetProgress returns 0.
        /// </summary>
        private BuildingInfo mNextBuildingInfo;
        /// <summary>
        /// Rent timer carried through the upgrade; it runs only when the transition data marks it
        /// active, and it is not saved.
        /// </summary>
        private Timer mContinuousTimer = new Timer();
        /// <summary>
        /// Upgrade progress timer; it is saved, and a running one is not restarted.
        /// </summary>
        private Timer mUpgradeTimer = new Timer();

        public DefaultUpgradeState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Upgrade_Default;
            mBuildingStateFamilyID = BuildingStateFamilyID.Upgrade;
        }

        /// <summary>
        /// Format is base string, '@', next info, '@', upgrade timer; the next info must be set.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mNextBuildingInfo.Serialize());
            str.Append('@');
            str.Append(mUpgradeTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mNextBuildingInfo = (BuildingInfo)BuildingInfo.Deserialize(values[2]);
            mUpgradeTimer.Deserialize(values[3]);
        }

        public override BuildingInfo GetPendingBuildingInfo()
        {
            return mNextBuildingInfo;
        }

        public override float GetProgress()
        {
            if (mNextBuildingInfo != null)
                return Mathf.Clamp01(mUpgradeTimer.getTime() / myActionDuration);
            else
                return 0f;
        }

        public override float GetRentProgress()
        {
            // -1 means no rent progress to show: the rent timer is not running or the building is
            // not a house.
            if (mContinuousTimer.IsTimerRunning() && mOwner.mBuildingInfo.IsHouse)
                return Mathf.Clamp01(mContinuousTimer.getTime() / mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
            else
                return -1f;
        }

        public override void EnterState()
        {
            base.EnterState();

            if (mTransitionData is StandardTransitionData)
            {
                var trans = mTransitionData as StandardTransitionData;
                mNextBuildingInfo = BuildingsInfoLoader.GetBuildingInfo(trans.myPendingBuildingInfos);
                // Entry bases the duration on the next info; UpdateActionDuration bases it on the
                // owner's current info instead.
                myActionDuration = CharacterManager.Instance().GetCharacterTypeSpeedup() * mNextBuildingInfo.TimeToBuildInSeconds;
                if (trans.myTransitionTimerActive)
                {
                    mContinuousTimer.startTime();
                    // The rent timer resumes from the elapsed value handed over by the previous
                    // state.
                    mContinuousTimer.forceTime(trans.myTransitionTimerValue);
                }
                if (!mUpgradeTimer.IsTimerRunning())
                    mUpgradeTimer.startTime();
            }
            // This runs even without StandardTransitionData, using whatever mNextBuildingInfo
            // already holds.
            mOwner.InstantiateConstructingSprite(true, mNextBuildingInfo);
        }

        public override void ExitState()
        {
            base.ExitState();

            Exit();
        }


        public override void UpdateActionDuration()
        {
            myActionDuration = CharacterManager.Instance().GetCharacterTypeSpeedup() * mOwner.mBuildingInfo.TimeToBuildInSeconds;
        }

        public override void UpdateState()
        {
            if (mContinuousTimer.IsTimerRunning())
            {
                if (mOwner.mBuildingInfo.IsHouse)
                {
                    // Rent runs faster with joy: joy over max joy, clamped to 0..1, times
                    // mRentModifier, plus 1. Joy 50 of 100 with a modifier of 0.5 gives a scale of
                    // 1.25.
                    float res = Mathf.Clamp((float)ResourceManager.Instance().GetJoy() / (float)mOwner.mRentModifierMaxJoy, 0f, 1f) * mOwner.mRentModifier + 1f;
                    mContinuousTimer.ChangeScaleFactor(res);
                }
                mContinuousTimer.Update();
                
                if (this.mOwner.mBuildingInfo.IsHouse)
                {
                    // The timer wraps and keeps the overflow: 130 s against a 120 s period becomes
                    // 10 s.
                    if (mContinuousTimer.getTime() > this.mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds)
                        mContinuousTimer.forceTime(mContinuousTimer.getTime() - this.mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds);
                }
            }

            mUpgradeTimer.Update();
            if (mUpgradeTimer.getTime() > myActionDuration)
            {
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, 1f));
                mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 0f));

                mOwner.ChangeBuildingInfos(mNextBuildingInfo);

                // The remaining rent time is written back into the same transition data object,
                // which is then passed to Idle so the rent cycle goes on from there.
                if (mTransitionData is StandardTransitionData)
                {
                    var trans = mTransitionData as StandardTransitionData;
                    if (trans.myTransitionTimerActive)
                    {
                        trans.myTransitionTimerValue = mContinuousTimer.getTime();
                    }
                }
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, mTransitionData);
            }
            else
            {
                float fAlpha = 0f;

                // The fade divides by the next info's raw build time, not myActionDuration, so when
                // the speedup differs from 1 the fade and the completion time do not match.
                fAlpha = Mathf.Clamp01(mUpgradeTimer.getTime() / mNextBuildingInfo.TimeToBuildInSeconds);
                mOwner.mConstructingSprite.SetColor(new Color(0f, 0f, 0f, fAlpha));
                mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, Mathf.Clamp01(1f - fAlpha + 0.25f)));
            }
        }

        /// <summary>
        /// Completes the upgrade: sets the "upgrade" effects animation, plays the sound, applies
        /// and clears the Payload, sets the level, runs the smoke outro, promotes the constructing
        /// sprite and forgets the next info.
        /// </summary>
        private void Exit()
        {
            this.mOwner.mEffectsSpriteAnimName = "upgrade";
            AudioManager.PlayOneShotSFX("036_upgrade_completed");
            mOwner.Payload.Apply();
            mOwner.Payload = null;
            mOwner.SetBuildingUpgradeLevel();
                
            
            if (mOwner.mSmoke != null)
            {
                mOwner.mSmoke.PlayAnim("outro", false);
                mOwner.mSmoke.SetAnimCompleteDelegate(mOwner.OutroFinished);
            }

            // The old sprite is freed and the constructing sprite becomes current; both sprites
            // must exist at this point.
            mOwner.mCurrentSprite.FreeSprite();
            mOwner.mCurrentSprite = mOwner.mConstructingSprite;
            mOwner.mCurrentSprite.SetDrawLayer(0);
            mOwner.SetSpriteCenterPosition(ref mOwner.mCurrentSprite);
            mOwner.mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 1f));
            mOwner.mConstructingSprite = null;
            mOwner.mCurrentSprite.hidden = false;

            mNextBuildingInfo = null;
        }
    }

    /// <summary>
    /// Digs a beartrap for its build time, plays its opening animation, goes Idle when that ends
    /// and, on exit, pays out the trap's food or stone.
    /// </summary>
    public class DigBeartrapUpgradeState : BaseBuildingState
    {
        private Timer mDiggingTimer = new Timer();
        private BeartrapFunctionnality mBeartrapFunctionnality;
        public DigBeartrapUpgradeState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Upgrade_DigBeartrap;
            mBuildingStateFamilyID = BuildingStateFamilyID.Upgrade;
        }


        public override string Serialize()
        {
            StringBuilder str = new StringBuilder(256);
            str.Append(base.Serialize());
            str.Append('@');
            str.Append(mDiggingTimer.Serialize());
            return str.ToString();
        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);

            string[] values = s.Split('@');
            mDiggingTimer.Deserialize(values[2]);
        }

        public override float GetProgress()
        {
            if (myActionDuration != 0)
                return Mathf.Clamp01(mDiggingTimer.getTime() / myActionDuration);
            else
                return 0f;
        }

        /// <summary>
        /// The closed idle animation plays until digging ends and the opening animation replaces
        /// it.
        /// </summary>
        public override void EnterState()
        {
            base.EnterState();
            // The out field stays null if the owner has no BeartrapFunctionnality, and the payout
            // in ExitState is then skipped.
            BaseFunctionnality.GetThisFunctionnality<BeartrapFunctionnality>(mOwner.BuildingFunctionnality, out mBeartrapFunctionnality);
            UpdateActionDuration();
            if (!mDiggingTimer.IsTimerRunning())
                mDiggingTimer.startTime();

            mOwner.mCurrentSprite.PlayAnim("idleclosed_bottom", true);
        }

        public override void ExitState()
        {
            base.ExitState();

            if (mBeartrapFunctionnality != null)
            {
                // The food amount is the first constructor argument, and FoodChanged is given
                // pay.Gold after the income has been applied.
                IncomePayload pay = new IncomePayload(mBeartrapFunctionnality.BeartrapFood, mBeartrapFunctionnality.BeartrapStone);

                pay.Apply();
                mOwner.FoodChanged(pay.Gold, false);
                mOwner.StoneChanged(pay.Stones);

                string popup_text = string.Empty;
                // Any food picks the gold text; otherwise the stone text is used, even when the
                // stone amount is 0. "%%" in the text is replaced by the amount.
                if (mBeartrapFunctionnality.BeartrapFood > 0)
                {
                    popup_text = LocalizationManager.GetLocalizedText("TREASURE_GOLD").str;
                    popup_text = popup_text.Replace("%%", mBeartrapFunctionnality.BeartrapFood.ToString());
                    AudioManager.PlayOneShotSFX("018_money_gained");
                }
                else
                {
                    popup_text = LocalizationManager.GetLocalizedText("TREASURE_STONE").str;
                    popup_text = popup_text.Replace("%%", mBeartrapFunctionnality.BeartrapStone.ToString());
                    AudioManager.PlayOneShotSFX("019_stone_gained");
                }

                // The owner's own Payload is applied after the income and then cleared, and the
                // popup text is stored as the info override.
                mOwner.Payload.Apply();
                mOwner.Payload = null;
                mOwner.mOverrideBuildingInfoText = popup_text;
                // The harvest advances and the reference is dropped, so a second ExitState would
                // pay nothing.
                mBeartrapFunctionnality.NextHarvest();
                mBeartrapFunctionnality = null;
                ObjectiveEventManager.Instance().OnEventBeartrapPlantFound();
            }
        }

        public override void UpdateActionDuration()
        {
            // Same scaling as the other digs: 40 s at speedup 0.5 takes 20 s.
            myActionDuration = mOwner.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }

        public override void UpdateState()
        {
            mDiggingTimer.Update();
            if (mDiggingTimer.getTime() >= myActionDuration)
            {
                // This branch runs every frame after the timer expires; the sound and the animation
                // start once, so the animation can play to its end.
                if (!this.mOwner.mCurrentSprite.IsAnimPlaying("opening_bottom"))
                {
                    AudioManager.PlayOneShotSFX("037_treasure_open");
                    mOwner.mCurrentSprite.PlayAnim("opening_bottom", false);
                    mOwner.mCurrentSprite.SetAnimCompleteDelegate(BeartrapOpened);
                }
               
            }
        }

        /// <summary>
        /// Animation-complete callback: the delegate is cleared first so it does not fire again,
        /// then the state goes Idle.
        /// </summary>
        public void BeartrapOpened()
        {
            mOwner.mCurrentSprite.SetAnimCompleteDelegate(null);
            BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);

        }
        
    }

    public partial class DigTreasureUpgradeState : BaseBuildingState
    {
        private TreasureFunctionnality mTreasureFunctionnality;
    }
}
