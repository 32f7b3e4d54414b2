/*
 * Carries cinematic settings across a scene load. GetOrCreate finds the object by name or makes
 * it, Awake keeps it alive through scene loads, and CinematicLoader.Start reads its fields and
 * destroys it at the end of that frame.
 */
using UnityEngine;

public class CinematicParamsObject : MonoBehaviour
{
    public CinematicLoader.ICinematicOnAnimationFinished onAnimationFinished;
    public int cinematicIndex;
    public string AttachToName = string.Empty;
    public string SubtitleAsset = string.Empty;

    #region obj_creation
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static CinematicParamsObject GetOrCreate()
    {
        // Because the lookup is by name, repeated calls share one object until it is destroyed.
        GameObject tempGameObject = GameObject.Find("CinematicParamObject");
        if (tempGameObject == null)
        {
            tempGameObject = new GameObject("CinematicParamObject");
            return tempGameObject.AddComponent<CinematicParamsObject>();
        }
        else
        {
            return tempGameObject.GetComponent<CinematicParamsObject>();
        }
    }
    #endregion
}
