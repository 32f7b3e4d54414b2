using UnityEngine;

/// <summary>
/// A localized text with the font size given by its locale entry.
/// </summary>
public class StringSizePair
{
	// Size of entries that give none, as for Localization's placeholders.
	private const int DEFAULT_FONT_SIZE = 28;

	// Text meshes are built for size 100: size 28 draws at scale 0.28, as TextLabel does with
	// characterSize.
	private const float REFERENCE_FONT_SIZE = 100f;

	public string str;
	public int fontSize;

	public StringSizePair(string text, int size)
	{
		str = text;
		fontSize = size;
	}

	public StringSizePair(string text)
		: this(text, DEFAULT_FONT_SIZE)
	{
	}

	public float FontScale()
	{
		return fontSize / REFERENCE_FONT_SIZE;
	}
}
