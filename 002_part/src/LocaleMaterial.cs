/*
 * Picks the quad's texture for the saved game language. Awake fills a map from language name to
 * the texture set on the component, and Start, which runs after it, applies the entry for
 * SaveGameGlobals' language. A language missing from the map, or one whose texture was left unset,
 * falls back to English; for example "Swedish" with no SwedishTexture shows EnglishTexture.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocaleMaterial : MonoBehaviour
{
	public Texture2D EnglishTexture;
	public Texture2D FrenchTexture;
	public Texture2D ItalianTexture;
	public Texture2D GermanTexture;
	public Texture2D SpanishTexture;
	public Texture2D DutchTexture;
	public Texture2D SwedishTexture;
	public Texture2D DanishTexture;
	public Texture2D PortugueseTexture;

	private Dictionary<string, Texture2D> LanguageMap = new Dictionary<string, Texture2D>();

	private void Awake()
	{
		LanguageMap["English"] = EnglishTexture;
		LanguageMap["French"] = FrenchTexture;
		LanguageMap["Italian"] = ItalianTexture;
		LanguageMap["German"] = GermanTexture;
		LanguageMap["Spanish"] = SpanishTexture;
		LanguageMap["Dutch"] = DutchTexture;
		LanguageMap["Swedish"] = SwedishTexture;
		LanguageMap["Danish"] = DanishTexture;
		LanguageMap["Portuguese"] = PortugueseTexture;
	}

	private void Start()
	{
		string tCurrentLanguage = SaveGameGlobals.Instance.Language;
		
		if (!LanguageMap.ContainsKey(tCurrentLanguage) || LanguageMap[tCurrentLanguage] == null)
		{
			tCurrentLanguage = "English";
		}
		
		gameObject.GetComponent<MeshRenderer>().material.mainTexture = LanguageMap[tCurrentLanguage];
	}
}
