// Stand-in for the Unity engine: UnityEngine.Texture, Texture2D and RenderTexture. Nothing is drawn or
// uploaded; a Texture2D keeps its pixels in memory and reads an image's size in LoadImage. Plain:
// EncodeToJPG makes no image.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		int _width, _height;
		Color[] _pixels;

		public Texture2D(int width, int height) { _width = width; _height = height; }

		public override int width { get { return _width; } set { throw new InvalidOperationException("Texture2D width is read-only"); } }
		public override int height { get { return _height; } set { throw new InvalidOperationException("Texture2D height is read-only"); } }

		Color[] Pixels
		{
			get
			{
				if (_pixels == null || _pixels.Length != _width * _height) _pixels = new Color[_width * _height];
				return _pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= _width || y >= _height) return;
			Pixels[y * _width + x] = color;
		}

		public void Apply() { }

		// Copies from the active render texture (the screen when none). Nothing is ever drawn, so
		// the area read is opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
				}
			}
		}

		// Takes the width and height of a PNG or JPEG image; the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h)) return false;
			_width = w;
			_height = h;
			_pixels = null;
			return true;
		}

		public byte[] EncodeToJPG(int quality) { return new byte[0]; }

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					int marker = d[i + 1];
					if (marker == 0xFF) { i++; continue; }
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
					int length = (d[i + 2] << 8) | d[i + 3];
					bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (frame)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public void Release()
		{
		}
	}
}
