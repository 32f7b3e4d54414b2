/*
 * Loads the locale text for a language from external data in a coroutine and passes it to
 * LocalizationManager.InitLocalization, then destroys itself. CreateLoader creates the object and
 * starts the coroutine; the object survives scene loads while the file is being read.
 */
using UnityEngine;
using System.Collections;

public class LocalizationLoader : MonoBehaviour {
	

	void Awake ()
	{
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
	
	public IEnumerator Init(string language)
	{
		string localeText = "";
        string[] path;
        
        // For a language whose code is 'xx' this is 'Locale/xx/Localizable-Common.xx.txt'. With
        // several paths, their texts would be concatenated in order.
        path = new string[] {
            "Locale/" + LanguageBinding.LanguageToCode[language] + "/Localizable-Common." + LanguageBinding.LanguageToCode[language] + ".txt"
        };
        
        foreach(string p in path) {
            WWW loadingFile = ExternalData.LoadAsyncWWW(p);
            yield return loadingFile;
            localeText += loadingFile.text;
        }
		
        LocalizationManager.InitLocalization(localeText);
	    GameObject.Destroy(gameObject);
	}
	
	public static void CreateLoader (string language)
	{
		GameObject go = new GameObject(typeof(LocalizationLoader).ToString());
		go.AddComponent<LocalizationLoader>();
		LocalizationLoader ll = go.GetComponent<LocalizationLoader>();
		ll.StartCoroutine( ll.Init(language) );
	}
}
