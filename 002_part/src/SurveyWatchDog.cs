/*
 * Destroys itself on Awake unless ConfigSwitcher.IsPellaRaSurvey is set; on quit outside the
 * editor it opens the localized survey URL, and in the editor it only logs it.
 */
using UnityEngine;

public class SurveyWatchDog : MonoBehaviour
{
    private static readonly string URL = "http://survey.example/s3/";

    private void Awake()
    {
        if (!ConfigSwitcher.IsPellaRaSurvey)
        {
            Destroy(gameObject);
        }
    }

    void OnApplicationQuit()
    {
        if (!Application.isEditor)
        {
            Application.OpenURL(LocalizationManager.GetLocalizedText("SURVEY_URL").str);
        }
        else
        {
            Debug.Log("URL Open: " + LocalizationManager.GetLocalizedText("SURVEY_URL").str);
        }
    }
}
