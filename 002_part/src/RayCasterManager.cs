using UnityEngine;
using System;

/// <summary>
/// Routes left clicks to scene objects by calling "OnHitByRayCast" on each collider hit. Only one
/// dispatch branch applies per click, chosen by screen state in order of priority.
/// </summary>
public class RayCasterManager {

	private bool mRayCastingOnlyOnDeco = false;
	private bool mHittedMask = false;
	private static RayCasterManager mRayCasterManager = null;

	public static RayCasterManager Instance() 
	{
		if(mRayCasterManager == null)
		{
			mRayCasterManager = new RayCasterManager();
		}
		
		return mRayCasterManager;
	}
	public static void OnLevelWasLoaded(int level)
	{
		// Dropping the instance resets mRayCastingOnlyOnDeco, which otherwise stays true once a
		// level is completed.
		mRayCasterManager = null;
	}
	
	public bool mRaycasting = true;

	public void Update() {

		/***************************** RAY CAST ************************/
		if (mRaycasting)
		{
			if ( Input.GetMouseButtonDown(0) )
			{
				// This first cast only sets mHittedMask: true if any hit is tagged "MapHidder". It
				// uses AutoAdjustingCamera when present, even in the level editor. With no hits, the
				// previous click's value is kept.
				RaycastHit[] hits;
				GameObject CameraRaycast = null;
				CameraRaycast = GameObject.Find("AutoAdjustingCamera");
				if (null == CameraRaycast)
				{
					CameraRaycast = GameObject.Find(ConfigSwitcher.IsLevelEditor ? "LevelDesignerCamera" : "AutoAdjustingCamera_2");
				}
				Camera cameraRay = CameraRaycast.GetComponent<Camera>();
				Ray hitterFirst = cameraRay.ScreenPointToRay(Input.mousePosition);
				hits = Physics.RaycastAll(hitterFirst);
				foreach(RaycastHit hit in hits)
				{
					if(hit.transform.tag == "MapHidder")
					{
						mHittedMask = true;
						break;
					}
					else
					{
						mHittedMask = false;
					}
				}
				
				// --- PATCHED TO MAKE THE CONSUMABLES MENU AND RAYCAST WORK AGAIN ---
				if (ConfigSwitcher.IsLevelEditor)
				{
					CameraRaycast = GameObject.Find("LevelDesignerCamera");
				}
				else
				{
					CameraRaycast = GameObject.Find("AutoAdjustingCamera");
					if (null == CameraRaycast)
					{
						CameraRaycast = GameObject.Find("AutoAdjustingCamera_2");
					}
				}
				
				cameraRay = CameraRaycast.GetComponent<Camera>();
				Ray hitter = cameraRay.ScreenPointToRay( Input.mousePosition );
				
				// These hits are reused by every branch below except the world map, which casts
				// again from the menu camera.
				hits = Physics.RaycastAll(hitter);

				// Handle level selection (worldmap)
				if (LoadLevelHelper.LoadedLevelName.StartsWith("WorldMap"))
				{
					CameraRaycast = GameObject.Find("AutoAdjustingCamera_menu");
					cameraRay = CameraRaycast.GetComponent<Camera>();
					hitter = cameraRay.ScreenPointToRay( Input.mousePosition );
					
					hits = Physics.RaycastAll(hitter);
					foreach(RaycastHit hit in hits)
					{
						GameObject o = hit.collider.gameObject;
						o.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (LevelStarter.LevelStarterRunning)
				{
					// While the level starter runs, a click reaches LevelStarter only through the
					// loading-screen background, and mouse position is passed instead of hit
					// count.
					GameObject go = GameObject.Find("BackgroundLoadingScreen");
					foreach(RaycastHit hit in hits)
					{
						GameObject o = hit.collider.gameObject;
						if(go == o)
						{
						    GameObject og = GameObject.Find("LevelStarter");
							og.SendMessage("OnHitByRayCast", Input.mousePosition, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				else if (PauseManager.Instance().IsPauseActivated())
				{
					foreach(RaycastHit hit in hits)
					{
						GameObject o = hit.collider.gameObject;
						if (PauseManager.IsPauseMenuContains(o))
						{
							o.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
						}
					} // end foreach
				}
				else if (ConsumablesManager.IsVisible)
				{
					foreach(RaycastHit hit in hits)
					{
						GameObject o = hit.collider.gameObject;
						// If we are not in a modal screen, or this is a CustomButtom send the message also
						// In the case of a custombutton in a modal this will only allow the stone exchange message.
						if ((ConsumablesManager.IsConsumableMenuContains(o) && !ModalScreen.IsScreenVisible) || o.GetComponent<CustomButton>() != null)
						{
							o.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
						}
					} // end foreach
				}
				else if(!mHittedMask)
				{
					foreach(RaycastHit hit in hits)
					{
						GameObject o = hit.collider.gameObject;
						if(mRayCastingOnlyOnDeco)
						{
							if(null != o.GetComponent<DecorAnim>() || null != o.GetComponent<CustomButton>())
							{
								o.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
							}
						}
						else
						{
							o.SendMessage("OnHitByRayCast", hits.Length, SendMessageOptions.DontRequireReceiver);
						}
					} // end foreach
				}
			}
	
			// After completion, later clicks reach only DecorAnim and CustomButton objects.
			if(ObjectiveManager.LevelCompleted)
			{
				mRayCastingOnlyOnDeco = true;
			}
		}
	}
	
}
