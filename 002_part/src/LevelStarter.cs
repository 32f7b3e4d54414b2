/*
 * Sets a static flag while enabled and, on a click outside an active ad banner, removes the
 * loading screen and starts play: the loading objects are destroyed, the camera renders every
 * layer again, the pause lifts, background music resumes and this object removes itself.
 */
using UnityEngine;

public class LevelStarter : MonoBehaviour 
{
	/// <summary>
	/// True after any LevelStarter is enabled and false after any is disabled.
	/// </summary>
	public static bool LevelStarterRunning 
    { 
        get; 
        private set;
    }

	void OnEnable () 
    {
		LevelStarterRunning = true;
	}

	void OnDisable () 
    {
		LevelStarterRunning = false;
	}

	void Update()
	{
        if (Input.GetMouseButtonUp(0) == false && Input.GetKeyDown(KeyCode.Escape))
        {
        }
	}


    /// <summary>
    /// Called by HoverScript when one clicks on this
    /// </summary>
    private void OnHitByRayCast(UnityEngine.Vector3 screenCoords)
    {
        float left;
        float up;
        float width;
        float height;

        AdManagerScript.GetBannerRect(out left, out up, out width, out height);

        // The banner rect is measured from the top and screenCoords.y from the bottom, hence
        // Screen.height - up; e.g. with height 768, up 0 and banner height 90, clicks with y from
        // 678 to 768 inside the banner's x span are ignored.
        if (AdManagerScript.IsBannerActive == false || screenCoords.x < left || screenCoords.x > left + width || screenCoords.y > (Screen.height - up) || screenCoords.y < (Screen.height - up - height))
        {
            GameObject borderLeft = GameObject.Find("Loading-BorderLeft");
            GameObject borderRight = GameObject.Find("Loading-BorderRight");
            GameObject borderTop = GameObject.Find("Loading-BorderTop");
            GameObject borderBottom = GameObject.Find("Loading-BorderBottom");
            if (borderLeft != null)
                GameObject.Destroy(borderLeft);
            if (borderRight != null)
                GameObject.Destroy(borderRight);
            if (borderTop != null)
                GameObject.Destroy(borderTop);
            if (borderBottom != null)
                GameObject.Destroy(borderBottom);
            GameObject.Destroy(GameObject.Find("Loading-Tween"));
            GameObject.Destroy(GameObject.Find("BackgroundLoadingScreen"));
            GameObject.Destroy(GameObject.Find("TIP_TITLE"));
            GameObject.Destroy(GameObject.Find("TIP_TEXT"));
            GameObject.Destroy(GameObject.Find("LOADING"));
            GameObject.Destroy(GameObject.Find("TIP_CLICK"));
            GameObject.Destroy(GameObject.Find("SpriteSheets/gui_loading"));
            Camera camera = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();
            // -1 sets every bit of the mask, so all layers render again.
            camera.cullingMask = -1;
            PauseManager.Instance().DeactivatePause();
            AudioManager.ResumeBGM();
            // Destroy takes effect at the end of the frame, so the screenshot call below still
            // runs.
            GameObject.Destroy(gameObject);
            MetricsGathering.TakeScreenShot(true);
        }
    }
}
