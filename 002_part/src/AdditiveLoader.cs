/*
 * Loads a scene additively and reports progress and completion to the LoadingScreenWaitableObject
 * on the same object, or reports completion at once when PlatformConfig.UseAdditiveLoader is off.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LoadingScreenWaitableObject))]
public class AdditiveLoader : MonoBehaviour {

    private AsyncOperation mAsync;
    private string textureLevel;

	// Update is called once per frame
	void Update ()
    {
        if (mAsync != null)
        {
            // Progress is scaled to a percentage, e.g. 0.5 becomes 50; mAsync stays set after the
            // load, so reporting continues every frame.
            GetComponent<LoadingScreenWaitableObject>().SetProgress(mAsync.progress * 100f);
        }
	}

    IEnumerator loadLevel()
    {
        mAsync = Application.LoadLevelAdditiveAsync(textureLevel);
        yield return mAsync;
        // Runs only after the additive load has finished.
        GetComponent<LoadingScreenWaitableObject>().SetDoneLoaded(true);
    }

    public void LoadAsyncAdditiveLevel(string textureLevel)
    {
        this.textureLevel = textureLevel;

        if (PlatformConfig.UseAdditiveLoader)
        {
            StartCoroutine(loadLevel());
        }
        else
        {
            GetComponent<LoadingScreenWaitableObject>().SetDoneLoaded(true);
        }
    }
}
