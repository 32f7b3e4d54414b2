/*
 * Persists across scene loads; MainMenuNotification loads the Menu level and ignores its string
 * argument.
 */
using UnityEngine;

public class LORVOZAManager : MonoBehaviour
{
    public static void Init()
    {
    }

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void MainMenuNotification(string empty)
    {
        LoadLevelHelper.LoadLevel("Menu");
    }
}
