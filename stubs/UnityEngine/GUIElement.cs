// Stand-in for the Unity engine: legacy screen-space GUI elements (state kept, nothing drawn).
namespace UnityEngine
{
	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
	}
}
