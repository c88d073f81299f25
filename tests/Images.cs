using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.Tests
{
	/// <summary>
	/// Pixels of bitmaps and packed DIBs (HDIBs: header, palette, rows bottom-up padded to 4
	/// bytes, in unmanaged memory) for comparing images.
	/// </summary>
	internal static class Images
	{
		/// <summary>
		/// The black (dark) pixels of a bitmap, row by row.
		/// </summary>
		internal static bool[,] Black(Bitmap bitmap)
		{
			bool[,] black = new bool[bitmap.Height, bitmap.Width];
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					black[y, x] = bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
			return black;
		}

		/// <summary>
		/// The black pixels of a bitmap inside a rectangle.
		/// </summary>
		internal static bool[,] Black(Bitmap bitmap, Rectangle area)
		{
			bool[,] all = Black(bitmap);
			bool[,] black = new bool[area.Height, area.Width];
			for (int y = 0; y < area.Height; y++)
				for (int x = 0; x < area.Width; x++)
					black[y, x] = all[area.Y + y, area.X + x];
			return black;
		}

		/// <summary>
		/// A 1 bpp HDIB of a bitmap's black pixels, with black at palette index 0; freed with
		/// Marshal.FreeHGlobal.
		/// </summary>
		internal static IntPtr BitonalHdib(Bitmap bitmap)
		{
			bool[,] black = Black(bitmap);
			int stride = (bitmap.Width + 31) / 32 * 4;
			byte[] dib = new byte[40 + 8 + stride * bitmap.Height];
			BitConverter.GetBytes(40).CopyTo(dib, 0);
			BitConverter.GetBytes(bitmap.Width).CopyTo(dib, 4);
			BitConverter.GetBytes(bitmap.Height).CopyTo(dib, 8);
			BitConverter.GetBytes((short)1).CopyTo(dib, 12);
			BitConverter.GetBytes((short)1).CopyTo(dib, 14);
			BitConverter.GetBytes((int)Math.Round(bitmap.HorizontalResolution / 0.0254)).CopyTo(dib, 24);
			BitConverter.GetBytes((int)Math.Round(bitmap.VerticalResolution / 0.0254)).CopyTo(dib, 28);
			BitConverter.GetBytes(2).CopyTo(dib, 32);
			dib[44] = dib[45] = dib[46] = 255;
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					if (!black[y, x])
						dib[48 + (bitmap.Height - 1 - y) * stride + x / 8] |= (byte)(0x80 >> (x % 8));
			IntPtr hdib = Marshal.AllocHGlobal(dib.Length);
			Marshal.Copy(dib, 0, hdib, dib.Length);
			return hdib;
		}

		/// <summary>
		/// Width, height, bits per pixel and resolution (dots per inch) of an HDIB.
		/// </summary>
		internal static (int Width, int Height, int Bpp, float XDpi, float YDpi) HdibInfo(IntPtr hdib)
		{
			return (Marshal.ReadInt32(hdib, 4), Math.Abs(Marshal.ReadInt32(hdib, 8)), Marshal.ReadInt16(hdib, 14),
				(float)Math.Round(Marshal.ReadInt32(hdib, 24) * 0.0254), (float)Math.Round(Marshal.ReadInt32(hdib, 28) * 0.0254));
		}

		/// <summary>
		/// The black pixels of a 1 bpp HDIB, by its palette.
		/// </summary>
		internal static bool[,] Black(IntPtr hdib)
		{
			var info = HdibInfo(hdib);
			int headerSize = Marshal.ReadInt32(hdib, 0);
			int colors = Marshal.ReadInt32(hdib, 32);
			if (colors == 0)
				colors = 2;
			bool[] dark = new bool[2];
			for (int i = 0; i < 2; i++)
			{
				int entry = Marshal.ReadInt32(hdib, headerSize + 4 * i);
				dark[i] = Color.FromArgb(entry & 0xFFFFFF).GetBrightness() < 0.5f;
			}
			int stride = (info.Width + 31) / 32 * 4;
			int bits = headerSize + colors * 4;
			bool[,] black = new bool[info.Height, info.Width];
			for (int y = 0; y < info.Height; y++)
				for (int x = 0; x < info.Width; x++)
				{
					byte b = Marshal.ReadByte(hdib, bits + (info.Height - 1 - y) * stride + x / 8);
					black[y, x] = dark[(b >> (7 - x % 8)) & 1];
				}
			return black;
		}
	}
}
