using System;
using System.Collections.Generic;

/// <summary>
/// Table built from LORVOZA-format text; a missing key yields a placeholder instead of text.
/// </summary>
public class Localization : ILocalization
{
    private HashSet<string> missingKeys = new HashSet<string>();

    private Dictionary<string, StringSizePair> _translationData = new Dictionary<string, StringSizePair>();
    
	/// <summary>
	/// Initializes a new instance of the <see cref="Localization"/> class.
	/// </summary>
	/// <param name='fileContent'>
	/// Content of the translation file.
	/// </param>
	public Localization ( string fileContent )
	{
		this._translationData.AddRange(LprojParser.ParseLORVOZAFormatWithFile(fileContent ));
	}
	
	/// <summary>
	/// Translates the text.
	/// </summary>
	/// <returns>
	/// The text into a localized string
	/// </returns>
	/// <param name='id'>
	/// Strings ID.
	/// </param>
	public StringSizePair TranslateText( string id )
	{
		// An empty id gets a placeholder at size 28 without a lookup.
		if (id.Length == 0) {
			return new StringSizePair("ID : <Empty String>", 28);
		}

		StringSizePair localizableString = null;
		if( this._translationData.TryGetValue( id, out localizableString ) )
		{
			return localizableString;
		}

        // Each missing key is warned once per instance; the placeholder shows the key on screen.
        if(!missingKeys.Contains(id))
        {
            UnityEngine.Debug.LogWarning("ID: " + id);
            missingKeys.Add(id);
        }

		return new StringSizePair("ID : " + id, 28);	
	}
}
