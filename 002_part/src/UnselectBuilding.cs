/*
 * Deselects all buildings and closes the bottom menu when a single-hit raycast lands inside a
 * vertical band of world space. Nothing happens while the scenario system holds input locked, and
 * every unlock other than Everything counts as locked.
 */
using UnityEngine;

public class UnselectBuilding : MonoBehaviour
{
    private bool mScenario_InputLocked = false;

    void Start()
    {
        ScenarioManager.RegisterLock(OnScenarioEvent);
    }

    public void OnScenarioEvent(ScenarioManager.ScenarioUnlocked unlock)
    {
        if(unlock is ScenarioManager.ScenarioUnlocked.Everything)
        {
            mScenario_InputLocked = false;
        }
        else
        {
            mScenario_InputLocked = true;
        }
    }


	public void OnHitByRayCast(int nbHits)
	{		
        if(mScenario_InputLocked)
        {
            return;
        }

		if( nbHits == 1 )
		{
			// The band limits come from Extensions.Offset3_2Y; a click counts only when strictly
			// between them.
			int higherLimit = Extensions.Offset3_2Y(  -668 , 58 );
			int lowerLimit = Extensions.Offset3_2Y( -50, -68 );

			AutoAdjustingCamera camera = AutoAdjustingCamera.LastInstance;
						
			
			Vector2 mousePosition = camera.GetComponent<Camera>().ScreenToWorldPoint (Input.mousePosition);
			
			if(mousePosition.y > higherLimit && mousePosition.y < lowerLimit )
			{
				BuildingManager.Instance().UnSelectAllBuildings();
				
				BottomMenuGUI bottomMenuGUI = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
				bottomMenuGUI.CloseMenu();
			}
		}
	}
}
