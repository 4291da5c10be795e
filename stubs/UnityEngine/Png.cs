// Part of the stand-in for the Unity engine's textures: the PNG format that Texture2D.EncodeToPNG
// writes and LoadImage reads. 8 bits a channel, grey, grey with alpha, RGB or RGBA, not
// interlaced; the pixel data is zlib (System.IO.Compression.ZLibStream), each chunk with its CRC.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Writes and reads PNG data for the texture code. Encode compresses the unfiltered rows into
	/// one IDAT chunk between IHDR and IEND, each chunk ending in its CRC. Decode gathers the IDAT
	/// chunks, inflates them, undoes each row's filter and widens grey, grey-alpha and RGB pixels
	/// to RGBA. Only 8-bit, non-interlaced grey, grey-alpha, RGB and RGBA images decode here.
	/// Palette, 16-bit and interlaced PNGs give null, though the engine's LoadImage reads them, and
	/// so does JPG data, which the engine also loads.
	/// </summary>
	internal static class Png
	{
		private static readonly byte[] kSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] mCrcTable = null;

		/// <summary>
		/// image holds the rows from the top, 3 (RGB) or 4 (RGBA) bytes a pixel.
		/// </summary>
		public static byte[] Encode(int width, int height, bool withAlpha, byte[] image)
		{
			int channels = withAlpha ? 4 : 3;
			int stride = width * channels;
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				for (int y = 0; y < height; y++)
				{
					// Filter type 0: the row as it is.
					zlib.WriteByte(0);
					zlib.Write(image, y * stride, stride);
				}
			}

			byte[] header = new byte[13];
			WriteUInt(header, 0, (uint)width);
			WriteUInt(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(withAlpha ? 6 : 2);

			MemoryStream file = new MemoryStream();
			file.Write(kSignature, 0, kSignature.Length);
			WriteChunk(file, "IHDR", header);
			WriteChunk(file, "IDAT", compressed.ToArray());
			WriteChunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		/// <summary>
		/// The pixels as RGBA, 4 bytes a pixel, rows from the top; null when the data is not a PNG
		/// this reader knows.
		/// </summary>
		public static byte[] Decode(byte[] data, out int width, out int height, out bool withAlpha)
		{
			width = 0;
			height = 0;
			withAlpha = false;
			if (data == null || data.Length < kSignature.Length)
			{
				return null;
			}
			for (int i = 0; i < kSignature.Length; i++)
			{
				if (data[i] != kSignature[i])
				{
					return null;
				}
			}

			int colorType = -1;
			MemoryStream imageData = new MemoryStream();
			int position = kSignature.Length;
			while (position + 8 <= data.Length)
			{
				int length = (int)ReadUInt(data, position);
				string type = Encoding.ASCII.GetString(data, position + 4, 4);
				int start = position + 8;
				if (length < 0 || start + length + 4 > data.Length)
				{
					return null;
				}
				if (type == "IHDR")
				{
					width = (int)ReadUInt(data, start);
					height = (int)ReadUInt(data, start + 4);
					int bitDepth = data[start + 8];
					colorType = data[start + 9];
					int interlace = data[start + 12];
					if (bitDepth != 8 || interlace != 0 || (colorType != 0 && colorType != 2 && colorType != 4 && colorType != 6))
					{
						return null;
					}
				}
				else if (type == "IDAT")
				{
					imageData.Write(data, start, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				position = start + length + 4;
			}
			if (colorType < 0 || width <= 0 || height <= 0)
			{
				return null;
			}

			int channels = (colorType == 0) ? 1 : (colorType == 4) ? 2 : (colorType == 2) ? 3 : 4;
			int stride = width * channels;
			byte[] raw = new byte[(stride + 1) * height];
			imageData.Position = 0;
			using (ZLibStream zlib = new ZLibStream(imageData, CompressionMode.Decompress))
			{
				int read = 0;
				int count;
				while (read < raw.Length && (count = zlib.Read(raw, read, raw.Length - read)) > 0)
				{
					read += count;
				}
				if (read < raw.Length)
				{
					return null;
				}
			}

			byte[] rows = new byte[stride * height];
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				for (int x = 0; x < stride; x++)
				{
					int value = raw[y * (stride + 1) + 1 + x];
					int left = (x >= channels) ? rows[y * stride + x - channels] : 0;
					int up = (y > 0) ? rows[(y - 1) * stride + x] : 0;
					int upLeft = (x >= channels && y > 0) ? rows[(y - 1) * stride + x - channels] : 0;
					switch (filter)
					{
					case 1:
						value += left;
						break;
					case 2:
						value += up;
						break;
					case 3:
						value += (left + up) / 2;
						break;
					case 4:
						value += Paeth(left, up, upLeft);
						break;
					}
					rows[y * stride + x] = (byte)value;
				}
			}

			withAlpha = (colorType == 4 || colorType == 6);
			byte[] pixels = new byte[width * height * 4];
			for (int i = 0; i < width * height; i++)
			{
				int source = i * channels;
				int target = i * 4;
				if (channels <= 2)
				{
					pixels[target] = rows[source];
					pixels[target + 1] = rows[source];
					pixels[target + 2] = rows[source];
					pixels[target + 3] = (channels == 2) ? rows[source + 1] : (byte)255;
				}
				else
				{
					pixels[target] = rows[source];
					pixels[target + 1] = rows[source + 1];
					pixels[target + 2] = rows[source + 2];
					pixels[target + 3] = (channels == 4) ? rows[source + 3] : (byte)255;
				}
			}
			return pixels;
		}

		private static int Paeth(int left, int up, int upLeft)
		{
			int estimate = left + up - upLeft;
			int toLeft = Math.Abs(estimate - left);
			int toUp = Math.Abs(estimate - up);
			int toUpLeft = Math.Abs(estimate - upLeft);
			if (toLeft <= toUp && toLeft <= toUpLeft)
			{
				return left;
			}
			return (toUp <= toUpLeft) ? up : upLeft;
		}

		private static void WriteChunk(Stream stream, string type, byte[] content)
		{
			byte[] chunk = new byte[content.Length + 12];
			WriteUInt(chunk, 0, (uint)content.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(content, 0, chunk, 8, content.Length);
			WriteUInt(chunk, 8 + content.Length, Crc(chunk, 4, content.Length + 4));
			stream.Write(chunk, 0, chunk.Length);
		}

		private static uint Crc(byte[] bytes, int offset, int count)
		{
			if (mCrcTable == null)
			{
				mCrcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = ((c & 1) != 0) ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					mCrcTable[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = mCrcTable[(crc ^ bytes[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFFu;
		}

		private static void WriteUInt(byte[] bytes, int offset, uint value)
		{
			bytes[offset] = (byte)(value >> 24);
			bytes[offset + 1] = (byte)(value >> 16);
			bytes[offset + 2] = (byte)(value >> 8);
			bytes[offset + 3] = (byte)value;
		}

		private static uint ReadUInt(byte[] bytes, int offset)
		{
			return ((uint)bytes[offset] << 24) | ((uint)bytes[offset + 1] << 16) | ((uint)bytes[offset + 2] << 8) | bytes[offset + 3];
		}
	}
}
