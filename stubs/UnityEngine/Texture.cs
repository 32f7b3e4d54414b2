// Stand-in for the Unity engine: textures. Sizes and settings are kept; a Texture2D keeps pixels only
// once SetPixel is used. Nothing is rendered, so a render target reads back as clear.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int mWidth, mHeight;

		public int width { get { return mWidth; } }
		public int height { get { return mHeight; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;

		public TextureFormat format = TextureFormat.RGBA32;

		internal Texture2D() { }
		public Texture2D(int width, int height) { mWidth = width; mHeight = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		Color[] Pixels { get { return mPixels ?? (mPixels = new Color[mWidth * mHeight]); } }

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < mWidth && y < mHeight)
				Pixels[y * mWidth + x] = color;
		}

		// Copies the given screen rectangle to (destX, destY); the screen holds nothing drawn.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			if (mPixels == null)
				return;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.clear);
		}

		// Takes the size of PNG or JPEG data (pixels are not decoded); false when the data is neither.
		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				// Walk the JPEG segments to the first start-of-frame marker (C0-CF but C4, C8, CC).
				for (int i = 2; i + 8 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
				{
					byte m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = data[i + 5] << 8 | data[i + 6];
						w = data[i + 7] << 8 | data[i + 8];
						break;
					}
				}
			}
			if (w <= 0 || h <= 0)
				return false;
			mWidth = w;
			mHeight = h;
			mPixels = null;
			return true;
		}

		// Pixels are already kept in memory: there is no device copy to update.
		public void Apply() { Apply(true, false); }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) mPixels = null; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;

		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; this.depth = depth; }
	}

	// Plays nothing: a movie without frames has finished by the frame after Play.
	public class MovieTexture : Texture
	{
		int mPlayFrame = -1;

		public AudioClip audioClip;

		internal MovieTexture() { }
		public bool isPlaying { get { return mPlayFrame == Time.frameCount; } }
		public void Play() { mPlayFrame = Time.frameCount; }
	}
}
