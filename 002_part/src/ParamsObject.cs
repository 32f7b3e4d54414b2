/*
 * Holds level-loading and menu options on a GameObject that survives scene loads; LevelLoader
 * reads the level number or file path from an object named ParamObject.
 */
using UnityEngine;

public class ParamsObject : MonoBehaviour
{
    public int mLevelToLoad;
    public bool mLoadLevelFromLocalFile;
    public string mFilePath;
    public bool mLoadedFromBuiltInLevel;
    public bool mContinueGame;
    public bool mCameFromWorldMap;
    public bool mGameFinished;
    public bool mLevelRetry;
    public string mMenuToLoad = string.Empty;
    public string mSceneToLoad = string.Empty;
    
    public int mTemplePostIndex = -1;

    private void Awake()
    {
        // Keeps this object and its options alive when the next scene loads.
        DontDestroyOnLoad(gameObject);
    }
}
