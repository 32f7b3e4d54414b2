// Stand-in for the Unity engine: Material and Shader. Nothing is drawn; the properties set are kept
// by name so they read back ("_Color" is color, "_MainTex" is mainTexture).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		internal Shader() { }
	}

	public class Material : Object
	{
		// Lists of value pairs, so that Object.Instantiate copies them too.
		List<KeyValuePair<string, Color>> mColors = new List<KeyValuePair<string, Color>>();
		List<KeyValuePair<string, Texture>> mTextures = new List<KeyValuePair<string, Texture>>();
		List<KeyValuePair<string, Vector2>> mOffsets = new List<KeyValuePair<string, Vector2>>(), mScales = new List<KeyValuePair<string, Vector2>>();

		public Shader shader;
		/// <summary>
		/// Starts at a fixed 2000 whatever the shader, unlike Unity, where a queue that was never
		/// set reads the shader's own.
		/// </summary>
		public int renderQueue = 2000;
		internal Renderer mOwner;

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			mColors.AddRange(source.mColors);
			mTextures.AddRange(source.mTextures);
			mOffsets.AddRange(source.mOffsets);
			mScales.AddRange(source.mScales);
		}

		static void Set<T>(List<KeyValuePair<string, T>> list, string name, T value)
		{
			list.RemoveAll(p => p.Key == name);
			list.Add(new KeyValuePair<string, T>(name, value));
		}

		static T Get<T>(List<KeyValuePair<string, T>> list, string name, T fallback)
		{
			int i = list.FindIndex(p => p.Key == name);
			return i < 0 ? fallback : list[i].Value;
		}

		public Color color { get { return Get(mColors, "_Color", Color.white); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { Set(mColors, propertyName, value); }
		public void SetTexture(string propertyName, Texture texture) { Set(mTextures, propertyName, texture); }
		public Texture GetTexture(string propertyName) { return Get(mTextures, propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { Set(mOffsets, propertyName, offset); }
		public Vector2 GetTextureOffset(string propertyName) { return Get(mOffsets, propertyName, Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { Set(mScales, propertyName, scale); }
		public Vector2 GetTextureScale(string propertyName) { return Get(mScales, propertyName, Vector2.one); }
	}
}
