// Stand-in for the Unity engine (not the engine itself): a texture as an array of pixels, row 0 at
// the bottom, written to PNG by StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture2D : Object
	{
		Color[] pixels;
		TextureFormat format = TextureFormat.RGBA32;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureWrapMode wrapMode;

		public Texture2D(int width, int height) { Resize(width, height); }

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width*height];
			return true;
		}

		/// <summary>
		/// hasMipMap is ignored; only one level of pixels exists.
		/// </summary>
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		public Color GetPixel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Math.Clamp(x, 0, width - 1);
				y = Math.Clamp(y, 0, height - 1);
			}
			else
			{
				x = (x%width + width)%width;
				y = (y%height + height)%height;
			}
			return pixels[y*width + x];
		}

		// Pixels outside the texture are not written.
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y*width + x] = color;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j*blockWidth + i]);
		}

		/// <summary>
		/// Empty because pixels are read straight from the array; Unity needs Apply to upload
		/// changes to the GPU.
		/// </summary>
		public void Apply() {}

		public byte[] EncodeToPNG()
		{
			int components = format == TextureFormat.RGB24 ? 3 : 4;
			byte[] data = new byte[width*height*components];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					for (int c = 0; c < components; c++)
						data[((height - 1 - y)*width + x)*components + c] = (byte) Math.Round(Math.Clamp(pixels[y*width + x][c], 0, 1)*255);
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(data, width, height, components == 3 ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}
}
