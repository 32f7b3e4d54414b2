// Stand-in for the Unity engine: TextMesh and Font. No glyphs are drawn; the text block is measured
// with fixed metrics so renderer.bounds follows the text: a line is characterSize * fontSize / 10
// local units high (fontSize 0 means 16), a character half as wide, lines lineSpacing apart.
namespace UnityEngine
{
	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;

		internal Bounds WorldBounds()
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Mathf.Max(longest, line.Length);
			float lineHeight = characterSize * (fontSize > 0 ? fontSize : 16) * 0.1f;
			float w = longest * lineHeight * 0.5f, h = lineHeight + (lines.Length - 1) * lineHeight * lineSpacing;
			int column = (int)anchor % 3, row = (int)anchor / 3;
			float left = -w * column * 0.5f, top = h * row * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(new Vector3(left, top, 0f)), Vector3.zero);
			b.Encapsulate(transform.TransformPoint(new Vector3(left + w, top, 0f)));
			b.Encapsulate(transform.TransformPoint(new Vector3(left, top - h, 0f)));
			b.Encapsulate(transform.TransformPoint(new Vector3(left + w, top - h, 0f)));
			return b;
		}
	}
}
