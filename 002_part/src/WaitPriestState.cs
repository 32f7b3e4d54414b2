/*
 * Handles worker requests on a building in the wait-priest state: Upgrade and Demolish go to
 * Wait_Worker with transition data built from the building info, and other actions are ignored.
 */
using UnityEngine;

public partial class Building : MonoBehaviour
{
    public partial class WaitPriestState : BaseBuildingState
    {
		public override void SetCharacterActionOnBuilding (Character.ActionType.CharacterAction Action)
		{
			switch(Action)
			{
			case Character.ActionType.CharacterAction.Upgrade:
				{
					StandardTransitionData TransitionData = new StandardTransitionData();
					TransitionData.myPendingAction = Action;
					// For houses, the worker wait carries a timer preset to the full collection
					// time, and an upgrade targets the next BuildingTypeID value, so a type of
					// value 3 becomes 4.
					if(mOwner.mBuildingInfo.IsHouse)
					{
						TransitionData.myTransitionTimerActive = true;
						TransitionData.myTransitionTimerValue = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds;
						TransitionData.myPendingBuildingInfos = (BuildingTypeID)(mOwner.mBuildingInfo.buildingTypeID+1);
					}
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
				}
				break;
			case Character.ActionType.CharacterAction.Demolish:
				{
					StandardTransitionData TransitionData = new StandardTransitionData();
					TransitionData.myPendingAction = Action;
					if(mOwner.mBuildingInfo.IsHouse)
					{
						TransitionData.myTransitionTimerActive = true;
						TransitionData.myTransitionTimerValue = mOwner.mBuildingInfo.TimeBetweenCollectionInSeconds;
					}
					// Demolish always targets BuildSite, whether or not the building is a house.
					TransitionData.myPendingBuildingInfos = BuildingTypeID.BuildSite;
					BuildingStateMachine.SwitchState(BuildingStateID.Wait_Worker, mOwner, TransitionData);
				}
				break;
			}
		}
    }
}
