/*
 * Holds the active translation table and the current language name, and builds localized TextMesh
 * objects. Init picks the language and starts a LocalizationLoader. The table is set only when
 * that loader calls InitLocalization, so the text lookups depend on IsLocaleInitialized returning
 * true first.
 */
using UnityEngine;
using System;

public static class LocalizationManager
{
	private static ILocalization mCurrentLocale = null;
	private static string myCurrentLanguage = "en";

	public static void Init ()
	{
		string language;

		if (!ConfigSwitcher.IsLevelEditor)
		{
			language = SaveGameGlobals.Instance.Language;

			// Check for valid language
			if (!ConfigSwitcher.Locale.CanChangeLanguage || language.Length == 0)
			{
				language = LanguageBinding.GetDefaultLanguage();
				SaveGameGlobals.Instance.Language = language;
				SaveGameGlobals.Instance.Save();
			}
		}
		else
		{
			// The level editor always uses the English enum name.
			language = SystemLanguage.English.ToString();
		}

		Language = language;

        LocalizationLoader.CreateLoader(Language);    
	}

	public static string Language
	{
		get
		{
			return myCurrentLanguage;
		}

		set
		{
			myCurrentLanguage = value;
		}
	}

    public static void InitLocalization(string fileContent)
    {
		mCurrentLocale = new Localization(fileContent);
    }
	
	public static bool IsLocaleInitialized()
	{
		return !(mCurrentLocale == null);
	}
	
	/// <summary>
	/// Before InitLocalization has run, mCurrentLocale is null and this throws, so check
	/// IsLocaleInitialized first.
	/// </summary>
	public static StringSizePair GetLocalizedText( string id )
	{
        StringSizePair p = mCurrentLocale.TranslateText(id);
		
        // Restores the line breaks that the parser stored as '@@'. The pair may be the table's own
        // instance, so this rewrites it in place; a later call simply finds no '@@' left.
        p.str = p.str.Replace("@@", "\n");
		return p;
	}
	
	/// <summary>
	/// Creates the localized text-mesh.
	/// </summary>
	/// <returns>
	/// A game object containing a TextMesh with localized text.
	/// </returns>
	/// <param name='localeID'>
	/// The Locale Strings ID.
	/// </param>
	public static GameObject CreateTextMeshFromLocale( string localeID, string fontName)
	{
		StringSizePair localeString = LocalizationManager.GetLocalizedText( localeID );
		GameObject newObject = LocalizationManager.CreateEmptyTextMesh( fontName, localeString.FontScale() );
		
		if (newObject != null)
		{
			TextMesh tm = newObject.GetComponent<TextMesh>();
			tm.text = localeString.str;
		}
		
		return newObject;
	}
	
	/// <summary>
	/// Instantiates the font prefab under GUI/ with empty text and scales it uniformly by
	/// fontScale; returns null when the instantiated object is null.
	/// </summary>
	public static GameObject CreateEmptyTextMesh( string fontName, float fontScale )
	{
		GameObject loadedFont = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/"+fontName)) as GameObject;
		
		if( loadedFont != null)
		{
			TextMesh thisText = loadedFont.GetComponent<TextMesh>();
			thisText.text = string.Empty;
			loadedFont.transform.localScale = Vector3.one * fontScale;
			
			return loadedFont;
		}
		else
		{
			Debug.Log("Font does not exist");
			return null;
		}
	}
	

}
