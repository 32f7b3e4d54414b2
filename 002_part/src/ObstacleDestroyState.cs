/*
 * Clears an obstacle over a timed duration. EnterState starts the timer, shows the constructing
 * sprite in place of the hidden current sprite and sets the duration. UpdateState fades the
 * constructing sprite out near the end, then flags the obstacle or dealer functionality as
 * destroyed and switches to the Idle family. ExitState applies the owner's payload, sends the
 * removal trigger and events, and moves the constructing sprite into the current slot, hidden and
 * transparent. FireCampDestroyState and NomadDestroyState build on this flow.
 */
using System;
using System.Text;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public class ObstacleDestroyState : BaseBuildingState
    {
        /// <summary>
        /// Protected so derived destroy states share the same elapsed time. It is saved after the
        /// base fields and restored from field index 2.
        /// </summary>
        protected Timer mDestroyTimer;

        public ObstacleDestroyState(Building Owner)
            : base(Owner)
        {
            mDestroyTimer = new Timer();

            mBuildingStateID = BuildingStateID.Destroy_Obstacle;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        public override string Serialize()
        {
            StringBuilder lTemp = new StringBuilder(256);

            // First put the parent's values.
            lTemp.Append(base.Serialize());
            lTemp.Append('@');
            // add the new values.
            lTemp.Append(mDestroyTimer.Serialize());
            return (lTemp.ToString());
        }

        protected override void RestoreValues(string s)
        {
            // First call the base method.
            base.RestoreValues(s);
            // Then restore the new values.
            string[] lTempSplit = s.Split('@');

            mDestroyTimer.Deserialize(lTempSplit[2]);
        }

        public override float GetProgress()
        {
            // For example, 3 of 6 s gives 0.5, and the result is clamped to 1 past the end.
            return Mathf.Clamp01(mDestroyTimer.getTime() / myActionDuration);
        }

        public override void EnterState()
        {
            base.EnterState();
            // A running timer restored from a save keeps its elapsed time.
            if (!mDestroyTimer.IsTimerRunning())
            {
                mDestroyTimer.startTime();
            }

            mOwner.InstantiateConstructingSprite(this.mOwner.mBuildingInfo.IsRockObstacle,
                                                 this.mOwner.mBuildingInfo);

            // The constructing sprite takes over the display: the current sprite is hidden and the
            // constructing sprite is set to full alpha.
            this.mOwner.mCurrentSprite.hidden = true;
            this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, 1));

            UpdateActionDuration();
        }

        public override void ExitState()
        {
            base.ExitState();

            // Deselects before the sprites are swapped below.
            if (this.mOwner.IsSelected())
            {
                this.mOwner.UnSelect();
            }

            // Expects the owner's Payload to be set; it is applied once and then dropped.
            this.mOwner.Payload.Apply();
            this.mOwner.Payload = null;

            // Reads the current sprite's name before that sprite is freed further down.
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.ObstacleRemoved(this.mOwner.mCurrentSprite.Name));
            // Notify Objective Event Manager.
            if (this.mOwner.mBuildingInfo.IsRockObstacle)
            {
                ObjectiveEventManager.Instance().OnEventRockDemolished();
            }
            this.mOwner.StopSmoke();

            this.mOwner.mCurrentSprite.FreeSprite();
            this.mOwner.mCurrentSprite = this.mOwner.mConstructingSprite;
            this.mOwner.mCurrentSprite.SetDrawLayer(0);  // Hack, because we do not recreate a new Sprite but use the cosntructing one.
            this.mOwner.mConstructingSprite = null;

            this.mOwner.mCurrentSprite.hidden = true;
            this.mOwner.mCurrentSprite.SetColor(new Color(0, 0, 0, 0));
        }



        public override void UpdateActionDuration()
        {
            myActionDuration = this.mOwner.GetBuildingInfo().TimeToBuildInSeconds;

            // For example, 20 s with a speedup of 0.5 gives 10 s for a normal obstacle, but it
            // stays 20 s for a nomad or a dealer.
            if(!mOwner.mBuildingInfo.IsNomad &&
                !mOwner.mBuildingInfo.IsDealer)
            {
                // The nomad and the dealer clear their obstacle without carriers.
                myActionDuration *= CharacterManager.Instance().GetCharacterTypeSpeedup();
            }
        }
        public override void UpdateState()
        {
            mDestroyTimer.Update();
            // The comparison is strict, so the obstacle finishes on the update after the elapsed
            // time exceeds the duration, and the sprite is then made transparent.
            if (mDestroyTimer.getTime() > myActionDuration)
            {
                this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, 0));

                ObstacleFunctionnality lObstacleFunctionnality;
                // Only one flag is set: on the obstacle functionality if present, otherwise on the
                // dealer one.
                if(BaseFunctionnality.GetThisFunctionnality<ObstacleFunctionnality>(this.mOwner.BuildingFunctionnality, out lObstacleFunctionnality))
                {
                    lObstacleFunctionnality.mIsObstacleDestroyed = true;
                }
                else
                {
                    DealerFunctionnality lDealerFunctionnality;
                    if(BaseFunctionnality.GetThisFunctionnality<DealerFunctionnality>(this.mOwner.BuildingFunctionnality, out lDealerFunctionnality))
                    {
                        lDealerFunctionnality.mIsObstacleDestroyed = true;
                    }
                }


                // We just finished, go back to Idle_BuildSite.
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
            }
            else
            {
                // Fade window in seconds before the end: 1 s normally, 0.2 s for a nomad.
                float lFadeTime = 1;
                if(mOwner.mBuildingInfo.IsNomad)
                {
                    lFadeTime = 0.2f;
                }

                float lRemainingTime = myActionDuration - mDestroyTimer.getTime();

                if (lRemainingTime < lFadeTime)
                {
                    float lTell = 0;

                    // Alpha follows the remaining time. For example, 0.4 s left in a 1 s window
                    // gives 0.4, reaching 0 at the end.
                    lTell = Mathf.Clamp01(lRemainingTime / lFadeTime);
                    this.mOwner.mConstructingSprite.SetColor(new Color(0, 0, 0, lTell));
                }
            }
        }
    }
}
