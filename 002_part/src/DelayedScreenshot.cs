/*
 * Counts frames, and at frame 40, if the first user argument is screenshot in any case, saves a
 * PNG named after the loaded level and reloads AppInit.
 */
using UnityEngine;

public class DelayedScreenshot : MonoBehaviour
{
    private int mFrameCount;
	
    void Start()
    {
        mFrameCount = 0;
    }

    void Update()
    {
	    if (mFrameCount == 40)
        {
			string[] args = CommandLineArguments.GetCommandLineArgs();
			
		    // args[0] is the program itself, so args[1] is the first user argument.
		    if (args.Length > 1 && args[1].ToLower() == "screenshot")
			{
				Debug.Log("Screenshot taken : Level-" + LoadLevelHelper.ParamObject.mLevelToLoad);
				Application.CaptureScreenshot(System.Environment.CurrentDirectory + "/Screenshot/Level-" + LoadLevelHelper.ParamObject.mLevelToLoad + ".png");
				Application.LoadLevel("AppInit");
			}
		}

        // The counter keeps rising past 40, so each instance can take the shot only once.
        mFrameCount++;
    }
}
