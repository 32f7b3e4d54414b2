/*
 * Two building states, nested in Building so they can reach its private sprites and info.
 * BankCollecting times a bank collection and switches to Idle once the elapsed time reaches
 * TimeToCollectInSeconds. Its timer is stored in the serialized string so a restored collection
 * continues. BridgeDestroyState starts smoke and adds two transparent bridge sprites over the
 * current one. Its duration is the build time scaled by the character speedup.
 */
using UnityEngine;

public partial class Building
{
    public class BankCollecting : BaseBuildingState
    {
        float mActionDuration = 0;        
        Timer mCollectingTimer = new Timer();

        public BankCollecting(Building Owner)
            : base(Owner)
        {
            mBuildingStateID = BuildingStateID.Collect_Bank;
            mBuildingStateFamilyID = BuildingStateFamilyID.Collect;
        }

        /// <summary>
        /// Appends the timer after the base string with an '@'. RestoreValues reads the third
        /// '@'-separated field, which holds the timer only when the base output contains exactly
        /// one '@'.
        /// </summary>
        public override string Serialize()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(256);

            sb.Append(base.Serialize());
            sb.Append('@');

            sb.Append(mCollectingTimer.Serialize());

            return sb.ToString();

        }

        protected override void RestoreValues(string s)
        {
            base.RestoreValues(s);
            string[] parts = s.Split('@');

            mCollectingTimer.Deserialize(parts[2]);
        }

        /// <summary>
        /// Returns 0 while the duration is 0. Otherwise it is elapsed over duration, clamped: 15 s
        /// of a 60 s collection gives 0.25.
        /// </summary>
        public override float GetProgress()
        {
            float progress = 0;
            if (mActionDuration != 0)
            {
                progress = Mathf.Clamp01(mCollectingTimer.getTime() / mActionDuration);
            }
            return progress;
        }

        public override void EnterState()
        {
            base.EnterState();
          
            // A timer that is already running, for example after a restore, is not restarted, so
            // collection time already spent is kept.
            if (!mCollectingTimer.IsTimerRunning())
            {
                mCollectingTimer.startTime();
            }
           
            UpdateActionDuration();
        }

        public override void UpdateActionDuration()
        {
            mActionDuration = mOwner.mBuildingInfo.TimeToCollectInSeconds;
        }

        public override void ExitState()
        {
            base.ExitState();
            AudioManager.PlayOneShotSFX("068_temple_withdraw_completed");
        }

        /// <summary>
        /// Once the elapsed time reaches the duration, the state machine switches the building to
        /// the Idle family.
        /// </summary>
        public override void UpdateState()
        {
            mCollectingTimer.Update();
            
            if (mCollectingTimer.getTime() >= mActionDuration)
            {
                BuildingStateMachine.SwitchState(BuildingStateFamilyID.Idle, mOwner, null);
            }
        }
    }

	public partial class BridgeDestroyState : ObstacleDestroyState
	{
		Sprite mBridgeFrontPartSprite;		
		
		public BridgeDestroyState(Building Owner)
			: base(Owner)
		{
			mBuildingStateID = BuildingStateID.Destroy_Bridge;
			mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
		}
		
		public override void CleanSprites()
		{
			if (mBridgeFrontPartSprite != null)
			{
				RemoveSprite(mBridgeFrontPartSprite);
				mBridgeFrontPartSprite = null;
			}
		}
		
		/// <summary>
		/// Uses EnterStateBaseFunction instead of base.EnterState. A running destroy timer is kept.
		/// Both added sprites start with alpha 0. The bridge sprite's Z is one less than the
		/// current sprite's, and the front part's Z is ten less than that.
		/// </summary>
		public override void EnterState()
		{
			EnterStateBaseFunction();			
			if (!mDestroyTimer.IsTimerRunning())
				mDestroyTimer.startTime();
			
			Vector2 Position;
			Position = mOwner.mCurrentSprite.GetCenterPosition();
			
			mOwner.StartSmoke(Position,20);

			mOwner.mConstructingSprite = SpriteSet.InstanciateSprite("bridge_state1", false);
            mOwner.mConstructingSprite.SetDrawLayer(1);
			mOwner.mConstructingSprite.SetZ(mOwner.mCurrentSprite.GetZ() - 1);
			mOwner.SetSpriteCenterPosition(ref mOwner.mConstructingSprite);
			mOwner.mConstructingSprite.SetColor(new Color(0,0,0,0));
			
			mBridgeFrontPartSprite = SpriteSet.InstanciateSprite("bridge_front_state1", false);
            mBridgeFrontPartSprite.SetDrawLayer(2);
			mBridgeFrontPartSprite.SetColor(new Color(0,0,0,0));
			// The y offset is the height difference; for example, heights 200 and 60 give an
			// offset of 140.
			mOwner.SetSpritePosition(ref mBridgeFrontPartSprite, new Vector2(0, mOwner.mCurrentSprite.height - mBridgeFrontPartSprite.height));
			mBridgeFrontPartSprite.SetZ(mOwner.mConstructingSprite.GetZ() - 10);
			
			UpdateActionDuration();
		}		
		
		public override void UpdateActionDuration()
		{
			// A speedup of 0.5 with a 120 s build time gives a 60 s destroy duration.
			myActionDuration = CharacterManager.Instance().GetCharacterTypeSpeedup() * mOwner.GetBuildingInfo().TimeToBuildInSeconds;							
		}		
		
	 
	}
}
