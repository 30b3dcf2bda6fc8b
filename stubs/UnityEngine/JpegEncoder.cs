// Part of the Unity engine stand-in: the baseline JPEG encoder behind Texture2D.EncodeToJPG
// (YCbCr 4:4:4, the standard quantization and Huffman tables scaled by quality as libjpeg does).
using System;
using System.IO;

namespace UnityEngine
{
	internal static class JpegEncoder
	{
		static readonly byte[] ZigZag = {
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

		static readonly byte[] LumQuant = {
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

		static readonly byte[] ChromQuant = {
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

		static readonly byte[] DcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		static readonly byte[] DcChromBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		static readonly byte[] DcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] AcLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		static readonly byte[] AcLumValues = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
		static readonly byte[] AcChromBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		static readonly byte[] AcChromValues = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		// Cos[x * 8 + u] = cos((2x + 1) u pi / 16)
		static readonly double[] Cos = MakeCos();

		static double[] MakeCos()
		{
			double[] t = new double[64];
			for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) t[x * 8 + u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
			return t;
		}

		sealed class Huffman
		{
			public readonly int[] Code = new int[256];
			public readonly int[] Size = new int[256];

			public Huffman(byte[] bits, byte[] values)
			{
				int code = 0, k = 0;
				for (int len = 1; len <= 16; len++)
				{
					for (int i = 0; i < bits[len - 1]; i++) { Code[values[k]] = code++; Size[values[k]] = len; k++; }
					code <<= 1;
				}
			}
		}

		sealed class BitWriter
		{
			readonly Stream _out;
			int _buffer, _count;
			public BitWriter(Stream output) { _out = output; }

			public void Write(int value, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					_buffer = (_buffer << 1) | ((value >> i) & 1);
					if (++_count == 8) Flush();
				}
			}

			void Flush()
			{
				_out.WriteByte((byte)_buffer);
				if (_buffer == 0xFF) _out.WriteByte(0);
				_buffer = 0;
				_count = 0;
			}

			public void Finish() { while (_count != 0) Write(1, 1); }
		}

		public static byte[] Encode(Color[] pixels, int width, int height, int quality)
		{
			if (width <= 0 || height <= 0 || width > 65535 || height > 65535) throw new ArgumentException("EncodeToJPG: bad texture size");
			quality = Mathf.Clamp(quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[] lumQ = Scale(LumQuant, scale), chromQ = Scale(ChromQuant, scale);

			MemoryStream ms = new MemoryStream();
			ms.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 20);
			ms.Write(new byte[] { 0xFF, 0xDB, 0, 132 }, 0, 4);
			WriteTable(ms, 0, lumQ);
			WriteTable(ms, 1, chromQ);
			ms.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 }, 0, 19);
			int dhtLength = 2 + 4 * 17 + DcValues.Length * 2 + AcLumValues.Length + AcChromValues.Length;
			ms.Write(new byte[] { 0xFF, 0xC4, (byte)(dhtLength >> 8), (byte)dhtLength }, 0, 4);
			WriteHuffman(ms, 0x00, DcLumBits, DcValues);
			WriteHuffman(ms, 0x10, AcLumBits, AcLumValues);
			WriteHuffman(ms, 0x01, DcChromBits, DcValues);
			WriteHuffman(ms, 0x11, AcChromBits, AcChromValues);
			ms.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 }, 0, 14);

			Huffman dcLum = new Huffman(DcLumBits, DcValues), acLum = new Huffman(AcLumBits, AcLumValues);
			Huffman dcChrom = new Huffman(DcChromBits, DcValues), acChrom = new Huffman(AcChromBits, AcChromValues);
			BitWriter bits = new BitWriter(ms);
			float[] y = new float[64], cb = new float[64], cr = new float[64];
			int predY = 0, predCb = 0, predCr = 0;
			for (int by = 0; by < height; by += 8)
			{
				for (int bx = 0; bx < width; bx += 8)
				{
					for (int i = 0; i < 64; i++)
					{
						int px = Math.Min(bx + (i & 7), width - 1);
						int row = Math.Min(by + (i >> 3), height - 1);
						// JPEG rows run top down; the texture's row 0 is the bottom one.
						Color c = pixels[(height - 1 - row) * width + px];
						float r = Mathf.Clamp01(c.r) * 255f, g = Mathf.Clamp01(c.g) * 255f, b = Mathf.Clamp01(c.b) * 255f;
						y[i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
						cb[i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
						cr[i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
					}
					predY = EncodeBlock(bits, y, lumQ, predY, dcLum, acLum);
					predCb = EncodeBlock(bits, cb, chromQ, predCb, dcChrom, acChrom);
					predCr = EncodeBlock(bits, cr, chromQ, predCr, dcChrom, acChrom);
				}
			}
			bits.Finish();
			ms.WriteByte(0xFF);
			ms.WriteByte(0xD9);
			return ms.ToArray();
		}

		static int[] Scale(byte[] table, int scale)
		{
			int[] q = new int[64];
			for (int i = 0; i < 64; i++) q[i] = Math.Max(1, Math.Min(255, (table[i] * scale + 50) / 100));
			return q;
		}

		static void WriteTable(Stream s, int id, int[] q)
		{
			s.WriteByte((byte)id);
			for (int i = 0; i < 64; i++) s.WriteByte((byte)q[ZigZag[i]]);
		}

		static void WriteHuffman(Stream s, int classAndId, byte[] bits, byte[] values)
		{
			s.WriteByte((byte)classAndId);
			s.Write(bits, 0, 16);
			s.Write(values, 0, values.Length);
		}

		static int EncodeBlock(BitWriter bits, float[] block, int[] q, int pred, Huffman dc, Huffman ac)
		{
			int[] coef = new int[64];
			for (int v = 0; v < 8; v++)
			{
				for (int u = 0; u < 8; u++)
				{
					double sum = 0;
					for (int yy = 0; yy < 8; yy++)
					{
						for (int xx = 0; xx < 8; xx++)
						{
							sum += block[yy * 8 + xx] * Cos[xx * 8 + u] * Cos[yy * 8 + v];
						}
					}
					double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
					coef[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / q[v * 8 + u]);
				}
			}
			coef[0] = Math.Max(-1023, Math.Min(1023, coef[0]));
			int diff = coef[0] - pred;
			int cat = Category(diff);
			bits.Write(dc.Code[cat], dc.Size[cat]);
			if (cat > 0) bits.Write(diff < 0 ? diff - 1 : diff, cat);
			int run = 0;
			for (int k = 1; k < 64; k++)
			{
				int value = Math.Max(-1023, Math.Min(1023, coef[ZigZag[k]]));
				if (value == 0) { run++; continue; }
				while (run > 15) { bits.Write(ac.Code[0xF0], ac.Size[0xF0]); run -= 16; }
				int size = Category(value);
				int symbol = (run << 4) | size;
				bits.Write(ac.Code[symbol], ac.Size[symbol]);
				bits.Write(value < 0 ? value - 1 : value, size);
				run = 0;
			}
			if (run > 0) bits.Write(ac.Code[0], ac.Size[0]);
			return coef[0];
		}

		static int Category(int value)
		{
			value = Math.Abs(value);
			int n = 0;
			while (value > 0) { n++; value >>= 1; }
			return n;
		}
	}
}
