using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Maps the game's language names (SystemLanguage names, as saved in SaveGameGlobals.Language) to the
/// locale folder codes, and picks the default language from the machine's culture.
/// </summary>
public static class LanguageBinding
{
	public static readonly Dictionary<string, string> LanguageToCode = new Dictionary<string, string>
	{
		{ "English", "en" }, { "French", "fr" }, { "German", "de" }, { "Spanish", "es" }, { "Italian", "it" },
		{ "Dutch", "nl" }, { "Portuguese", "pt" }, { "Swedish", "sv" }, { "Danish", "da" }, { "Japanese", "ja" },
	};

	/// <summary>
	/// The machine's UI language when this build supports it (ConfigSwitcher.Locale), otherwise English.
	/// </summary>
	public static string GetDefaultLanguage()
	{
		string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		foreach (KeyValuePair<string, string> entry in LanguageToCode)
		{
			ConfigSwitcher.Locale.Language language;
			if (entry.Value == code && Enum.TryParse(entry.Key, out language) && ConfigSwitcher.Locale.IsLanguageSupported(language))
			{
				return entry.Key;
			}
		}
		return "English";
	}

	public static string GetDefaultLanguageCode()
	{
		return LanguageToCode[GetDefaultLanguage()];
	}
}
