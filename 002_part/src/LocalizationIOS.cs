/// <summary>
/// Looks up each ID through WSLocaleBindings with the language code mapped at construction,
/// returning the text together with its font size.
/// </summary>
public class LocalizationIOS : ILocalization
{
    private string langCode;
	
	public LocalizationIOS(string language)
	{
        langCode = LanguageBinding.LanguageToCode[language];
	}
	
	public StringSizePair TranslateText(string id)
	{
		int fontsize = 0;
		string str = WSLocaleBindings.GetLocalizedString(id, out fontsize, langCode);
		return new StringSizePair(str, fontsize);
	}
}
