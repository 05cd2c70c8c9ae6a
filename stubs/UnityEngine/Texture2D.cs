// Stand-in for the game engine's Texture2D (UnityEngine API): an image held as pixels (row 0 at the bottom); PNG out and PNG/JPG in through the stb image packages.
using System;
using System.IO;
using StbImageSharp;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color[] pix;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width; h = height; this.format = format;
			pix = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pix[y * w + x] = c; }
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pix.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
			Array.Copy(colors, pix, pix.Length);
		}

		public void Apply() { }

		public bool Resize(int width, int height)
		{
			w = width; h = height;
			pix = new Color[width * height];
			return true;
		}

		// Reads a PNG or JPG; the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			w = img.Width; h = img.Height;
			pix = new Color[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int s = ((h - 1 - y) * w + x) * 4;
					pix[y * w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
				}
			return true;
		}

		// An 8-bit RGBA PNG, top row first.
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[w * h * 4];
			int o = 0;
			for (int y = h - 1; y >= 0; y--)
				for (int x = 0; x < w; x++)
				{
					Color32 c = pix[y * w + x];
					raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b; raw[o++] = c.a;
				}
			MemoryStream png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			t.pix = (Color[])pix.Clone();
			return t;
		}
	}
}
