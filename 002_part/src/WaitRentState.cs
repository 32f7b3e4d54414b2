/*
 * State of a house whose rent is ready. Entering it shows a rent icon with the gold to collect,
 * plays a sound and may show a scenario tutorial animation; leaving it removes the icon. Collect
 * hands the building to Wait_HousePriest, while Upgrade and Demolish go to Wait_Worker with the
 * rent timer preset to full so the rent bar stays full during the wait. It stores nothing beyond
 * what the base state serializes.
 */
using System.Text;
using UnityEngine;

using ActionType = Character.ActionType;
using CharacterAction = Character.ActionType.CharacterAction;

public partial class Building : MonoBehaviour
{
    public class WaitRentState : BaseBuildingState
    {
		public WaitRentState(Building Owner):base(Owner)
		{
			mBuildingStateID = BuildingStateID.Wait_Rent;
		}

        public override string Serialize()
        {
			StringBuilder SerializedString = new StringBuilder(256); 
			SerializedString.Append(base.Serialize());

			return SerializedString.ToString();
		}
		
		protected override void RestoreValues(string s)
		{
			base.RestoreValues(s);
			
		}
		
		public override float GetRentProgress()
		{
			// Rent is always complete in this state.
			return 1.0f;
		}

		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
			case Character.ActionType.CharacterAction.Collect:
			{
				StandardTransitionData TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_HousePriest, mOwner, TransitionData);
			}
				break;
			case Character.ActionType.CharacterAction.Upgrade:
			{
				StandardTransitionData TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				// Presetting the timer to TimeBetweenCollectionInSeconds lets WaitWorkerState
				// resume at a full rent bar; Upgrade targets the next BuildingTypeID value.
				TransitionData.myTransitionTimerActive = true;
				TransitionData.myTransitionTimerValue = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds;
				TransitionData.myPendingBuildingInfos = (BuildingTypeID)(mOwner.mBuildingInfo.buildingTypeID+1);
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
			}
				break;
			case Character.ActionType.CharacterAction.Demolish:
			{
				StandardTransitionData TransitionData = new StandardTransitionData();
				TransitionData.myPendingAction = Action;
				TransitionData.myTransitionTimerActive = true;
				TransitionData.myTransitionTimerValue = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds;
				TransitionData.myPendingBuildingInfos = BuildingTypeID.BuildSite;
				BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
			}
				break;
			}
		}

		public override void StartAction (BuildingAction BuildingAction)
		{
			// Cancel is handled only when the transition data is StandardTransitionData; it
			// refills the rent timer and returns to the Idle family with the same data.
			if(mTransitionData is StandardTransitionData)
			{
				StandardTransitionData TransitionData = mTransitionData as StandardTransitionData;
				switch(BuildingAction)
				{
				case BuildingAction.Cancel:
					TransitionData.myTransitionTimerActive = true;
					TransitionData.myTransitionTimerValue = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds;
					BuildingStateMachine.SwitchState(TransitionData.myTransitionTimerActive?BuildingStateFamilyID.Idle:BuildingStateFamilyID.Idle, mOwner, mTransitionData);
					break;
				}
			}
		}

		public override void EnterState ()
		{
			base.EnterState();
			// The rent bonus changes only the icon; both branches show CollectedGold at the same
			// offset.
			if(ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.RentBonus)) 
			{
				// special condition for this bonus, we display a different icon and number
				mOwner.SetIcon("icon_rent_bonus", mOwner.mBuildingInfo.CollectedGold.ToString(), new Vector2(44,-13));
			}
			else 
			{
				mOwner.SetIcon("icon_rent", mOwner.mBuildingInfo.CollectedGold.ToString(), new Vector2(44,-13));
			}
			
			AudioManager.PlayOneShotSFX("015_rent_ready");
			if (mOwner.mScenario_DisplayClickAnimOnRent)
			{
				// The Vector3 converts to a Vector2, dropping Z; the animation is placed 125 units
				// off the building center, and its result is kept in mScenario_IsTutorialAnim.
				Vector2 offset = new Vector3(0,-125);
				TutorialAnimation tutAnim = ScenarioManager.TutorialAnimation;
				mOwner.mScenario_IsTutorialAnim = tutAnim.DisplayTutorialAnimation(mOwner.GetCenterPositionWithOffset2() + offset, mOwner.mScenario_AnimTypeOnRent);
			}
		}
		
		public override void ExitState ()
		{
			base.ExitState();
			// The rent icon set in EnterState is removed whatever the next state is.
			mOwner.RemoveIcon();
		}

		/// <summary>
		/// Repeats the tutorial animation part of EnterState without the icon or sound, for callers
		/// that need to show it again while the state is active.
		/// </summary>
		public void InitScenarioAnimation()
		{
			if (mOwner.mScenario_DisplayClickAnimOnRent)
			{
				Vector2 offset = new Vector3(0,-125);
				TutorialAnimation tutAnim = ScenarioManager.TutorialAnimation;
				mOwner.mScenario_IsTutorialAnim = tutAnim.DisplayTutorialAnimation(mOwner.GetCenterPositionWithOffset2() + offset, mOwner.mScenario_AnimTypeOnRent);
			}
		}
	}
}
