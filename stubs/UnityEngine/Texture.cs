// Stand-in for the Unity engine's textures: Texture, Texture2D, RenderTexture, TextureFormat,
// FilterMode and TextureWrapMode. Nothing is drawn and nothing goes to a graphics card: a texture
// keeps its pixels in memory, 8 bits a channel as its format stores them; EncodeToPNG writes a
// real PNG file and LoadImage reads one back.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		protected int mWidth;
		protected int mHeight;

		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public int width
		{
			get { return mWidth; }
		}

		public int height
		{
			get { return mHeight; }
		}
	}

	public class Texture2D : Texture
	{
		private static Texture2D mBlank = null;

		// Four bytes (r, g, b, a) a pixel, rows from the bottom as in the engine.
		private byte[] mPixels;
		private TextureFormat mFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mFormat = format;
			mPixels = new byte[width * height * 4];
			if (format == TextureFormat.RGB24)
			{
				for (int i = 3; i < mPixels.Length; i += 4)
				{
					mPixels[i] = 255;
				}
			}
		}

		/// <summary>
		/// The blank texture that stands for art that has no file: 100 x 100 clear pixels, one
		/// shared by every placeholder.
		/// </summary>
		public static Texture2D Placeholder()
		{
			if (mBlank == null)
			{
				mBlank = new Texture2D(100, 100);
				mBlank.name = "Placeholder";
			}
			return mBlank;
		}

		public TextureFormat format
		{
			get { return mFormat; }
		}

		public Color GetPixel(int x, int y)
		{
			int index = PixelIndex(Wrap(x, mWidth), Wrap(y, mHeight));
			return new Color(mPixels[index] / 255f, mPixels[index + 1] / 255f, mPixels[index + 2] / 255f, mPixels[index + 3] / 255f);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
			{
				return;
			}
			StorePixel(PixelIndex(x, y), color);
		}

		public Color[] GetPixels()
		{
			return GetPixels(0, 0, mWidth, mHeight);
		}

		/// <summary>
		/// The block's pixels row by row from its bottom row.
		/// </summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] colors = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				for (int column = 0; column < blockWidth; column++)
				{
					colors[row * blockWidth + column] = GetPixel(x + column, y + row);
				}
			}
			return colors;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, mWidth, mHeight, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			for (int row = 0; row < blockHeight; row++)
			{
				for (int column = 0; column < blockWidth; column++)
				{
					SetPixel(x + column, y + row, colors[row * blockWidth + column]);
				}
			}
		}

		/// <summary>
		/// The engine uploads the pixels to the graphics card here; there is none, the pixels in
		/// memory are the texture.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Copies a block of the active render texture (the screen when none is active, which is
		/// black as nothing is drawn) into this texture at (destX, destY).
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture active = RenderTexture.active;
			int sourceX = (int)source.x;
			int sourceY = (int)source.y;
			int blockWidth = (int)source.width;
			int blockHeight = (int)source.height;
			for (int row = 0; row < blockHeight; row++)
			{
				for (int column = 0; column < blockWidth; column++)
				{
					Color color = (active != null) ? active.GetPixel(sourceX + column, sourceY + row) : Color.black;
					SetPixel(destX + column, destY + row, color);
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			bool withAlpha = mFormat != TextureFormat.RGB24;
			int channels = withAlpha ? 4 : 3;
			byte[] image = new byte[mWidth * mHeight * channels];
			for (int y = 0; y < mHeight; y++)
			{
				// PNG rows run from the top.
				int sourceRow = mHeight - 1 - y;
				for (int x = 0; x < mWidth; x++)
				{
					int source = PixelIndex(x, sourceRow);
					int target = (y * mWidth + x) * channels;
					for (int c = 0; c < channels; c++)
					{
						image[target + c] = mPixels[source + c];
					}
				}
			}
			return Png.Encode(mWidth, mHeight, withAlpha, image);
		}

		/// <summary>
		/// Reads a PNG (8 bits a channel, not interlaced): the texture takes the image's size and
		/// pixels. False, and the texture unchanged, when the data is no such image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			int imageWidth;
			int imageHeight;
			bool withAlpha;
			byte[] image = Png.Decode(data, out imageWidth, out imageHeight, out withAlpha);
			if (image == null)
			{
				return false;
			}
			mWidth = imageWidth;
			mHeight = imageHeight;
			mFormat = withAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
			mPixels = new byte[mWidth * mHeight * 4];
			for (int y = 0; y < mHeight; y++)
			{
				int targetRow = mHeight - 1 - y;
				for (int x = 0; x < mWidth; x++)
				{
					Array.Copy(image, (y * mWidth + x) * 4, mPixels, PixelIndex(x, targetRow), 4);
				}
			}
			return true;
		}

		private int Wrap(int value, int size)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				return ((value % size) + size) % size;
			}
			return Math.Min(Math.Max(value, 0), size - 1);
		}

		private int PixelIndex(int x, int y)
		{
			return (y * mWidth + x) * 4;
		}

		private void StorePixel(int index, Color color)
		{
			mPixels[index] = ToByte(color.r);
			mPixels[index + 1] = ToByte(color.g);
			mPixels[index + 2] = ToByte(color.b);
			mPixels[index + 3] = (mFormat == TextureFormat.RGB24) ? (byte)255 : ToByte(color.a);
		}

		private static byte ToByte(float value)
		{
			return (byte)Math.Round(Math.Min(Math.Max(value, 0f), 1f) * 255f);
		}
	}

	public class RenderTexture : Texture
	{
		// The render texture that ReadPixels reads from; null is the screen.
		public static RenderTexture active;

		public int depth;

		private Color[] mPixels;

		public RenderTexture(int width, int height, int depth)
		{
			mWidth = width;
			mHeight = height;
			this.depth = depth;
			mPixels = new Color[width * height];
		}

		internal void Fill(Color color)
		{
			for (int i = 0; i < mPixels.Length; i++)
			{
				mPixels[i] = color;
			}
		}

		internal Color GetPixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight)
			{
				return Color.black;
			}
			return mPixels[y * mWidth + x];
		}
	}
}
