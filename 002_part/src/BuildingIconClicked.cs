/*
 * Handles a raycast hit on a building's rent icon: if the building given to SetBuilding has rent
 * available, it dispatches a priest and notifies the scenario system.
 */
using UnityEngine;

public class BuildingIconClicked : MonoBehaviour {

	private Building mAssociatedBuilding;

	public void OnHitByRayCast(int nbHits)
	{	
		if(mAssociatedBuilding == null || ! mAssociatedBuilding.IsRentAvailable())
			return;

		if( mAssociatedBuilding != null )
		{
			ContinueScript.ActionTrigerred = true;

			mAssociatedBuilding.DispatchPriest(); 

			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.RentClicked(  ));
        }
    }

    public void SetBuilding(Building building)
    {
        mAssociatedBuilding = building;
    }
}
