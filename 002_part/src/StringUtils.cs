using System.Text;
using UnityEngine;

/// <summary>
/// Text helpers for editor form fields and text meshes.
/// </summary>
public static class StringUtils
{
	// Text meshes are built for size 100 (see StringSizePair.FontScale); an average glyph is about
	// half as wide as it is tall.
	private const float AVERAGE_GLYPH_WIDTH = 50f;

	/// <summary>
	/// Keeps digits, '.' and '-', so a typed number survives while letters and spaces go.
	/// </summary>
	public static string ClearNonNumericInString(string s)
	{
		return Keep(s, ".-");
	}

	/// <summary>
	/// Keeps digits and '-'.
	/// </summary>
	public static string ClearNonIntegerInString(string s)
	{
		return Keep(s, "-");
	}

	private static string Keep(string s, string allowed)
	{
		StringBuilder sb = new StringBuilder(s.Length);
		foreach (char c in s)
		{
			if (char.IsDigit(c) || allowed.IndexOf(c) >= 0)
				sb.Append(c);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Breaks the mesh's text at spaces into lines no wider than maxWidth world units, keeping the
	/// line breaks already there. A single word wider than maxWidth keeps its own line.
	/// </summary>
	public static void WrapText(this TextMesh tm, float maxWidth)
	{
		float glyphWidth = AVERAGE_GLYPH_WIDTH * tm.characterSize * tm.transform.localScale.x;
		StringBuilder result = new StringBuilder(tm.text.Length + 16);
		string[] paragraphs = tm.text.Split('\n');
		for (int p = 0; p < paragraphs.Length; ++p)
		{
			if (p > 0)
				result.Append('\n');
			int lineLength = 0;
			foreach (string word in paragraphs[p].Split(' '))
			{
				if (lineLength > 0 && (lineLength + 1 + word.Length) * glyphWidth > maxWidth)
				{
					result.Append('\n');
					lineLength = 0;
				}
				else if (lineLength > 0)
				{
					result.Append(' ');
					++lineLength;
				}
				result.Append(word);
				lineLength += word.Length;
			}
		}
		tm.text = result.ToString();
	}
}
