using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DorreVik.Examples
{
	/// <summary>
	/// Pages drawn in code for the examples: GDI+ draws only on colour bitmaps, so a drawing is
	/// made in colour and then turned into a 1 bpp bitmap.
	/// </summary>
	internal static class Drawing
	{
		/// <summary>
		/// A white page of the given size and resolution, drawn on by the caller.
		/// </summary>
		internal static Bitmap Page(int width, int height, float dpi, Action<Graphics> draw)
		{
			Bitmap page = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			page.SetResolution(dpi, dpi);
			using (Graphics graphics = Graphics.FromImage(page))
			{
				graphics.Clear(Color.White);
				draw(graphics);
			}
			return page;
		}

		/// <summary>
		/// Writes lines of text in black, one under the other, in a font of the given pixel size.
		/// </summary>
		internal static void Text(Graphics graphics, float x, float y, float size, params string[] lines)
		{
			using (Font font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
			{
				for (int i = 0; i < lines.Length; i++)
					graphics.DrawString(lines[i], font, Brushes.Black, x, y + i * size * 1.6f);
			}
		}

		/// <summary>
		/// The 1 bpp copy of a bitmap: dark pixels black, the rest white.
		/// </summary>
		internal static Bitmap Bitonal(Bitmap source)
		{
			Bitmap bitonal = new Bitmap(source.Width, source.Height, PixelFormat.Format1bppIndexed);
			bitonal.SetResolution(source.HorizontalResolution, source.VerticalResolution);
			BitmapData data = bitonal.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
			byte[] row = new byte[data.Stride];
			for (int y = 0; y < source.Height; y++)
			{
				Array.Clear(row, 0, row.Length);
				for (int x = 0; x < source.Width; x++)
				{
					// Palette entry 1 of a new 1 bpp bitmap is white.
					if (source.GetPixel(x, y).GetBrightness() >= 0.5f)
						row[x >> 3] |= (byte)(0x80 >> (x & 7));
				}
				Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
			}
			bitonal.UnlockBits(data);
			return bitonal;
		}

		/// <summary>
		/// The black pixels of a bitmap inside a rectangle.
		/// </summary>
		internal static int CountBlack(Bitmap bitmap, Rectangle area)
		{
			int count = 0;
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
						count++;
			return count;
		}
	}
}
