/*
 * Removes a fire camp obstacle using the obstacle destroy behaviour. It flags the fire camp
 * functionality as destroyed as soon as removal starts and destroys the owner's smoke screen
 * object on exit.
 */
using System;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public class FireCampDestroyState : ObstacleDestroyState
    {
        private AudioSource mTraderAudio;

        public FireCampDestroyState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Destroy_FireCamp;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        public override void EnterState()
        {
            base.EnterState();

            FireCampFunctionnality lFunctionality;

            if(BaseFunctionnality.GetThisFunctionnality<FireCampFunctionnality>(this.mOwner.BuildingFunctionnality, out lFunctionality))
            {
                // Set on entry, not at the end of the timer, so the camp counts as destroyed for
                // the whole removal.
                lFunctionality.mIsObstacleDestroyed = true;
            }
        }

        public override void ExitState()
        {
            // Runs before the base exit, and the reference is cleared so nothing keeps using the
            // destroyed object.
            UnityEngine.Object.Destroy(this.mOwner.SmokeScreen);
            this.mOwner.SmokeScreen = null;

            base.ExitState();
            AudioManager.FadeOutAndDestroySFX(mTraderAudio, 0.1f);
            mTraderAudio = null;
        }
    }
}
