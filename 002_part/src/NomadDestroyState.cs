/*
 * Removes a nomad obstacle using the obstacle destroy behaviour while a looping trade-talk sound
 * plays. On exit, the loop fades out over 0.1, a completion sound plays, and the
 * carnivorous-plant-fed objective event fires.
 */
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public class NomadDestroyState : ObstacleDestroyState
    {
        private AudioSource mTraderAudio;

        public NomadDestroyState(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Destroy_Nomad;
            mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
        }

        public override void EnterState()
        {
            base.EnterState();
            // Kept so that ExitState can fade out this loop.
            mTraderAudio = AudioManager.PlayLoopingSFX("070_trade_talk");
        }

        public override void ExitState()
        {
            base.ExitState();
            AudioManager.FadeOutAndDestroySFX(mTraderAudio, 0.1f);
            AudioManager.PlayOneShotSFX("071_trade_completed");
            mTraderAudio = null;
            ObjectiveEventManager.Instance().OnEventCarnivorousPlantFed();
        }
    }
}
