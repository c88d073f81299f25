/*
 * Tests ScanFix with xUnit. Each test loads a picture through FromBitmap, FromImage, FromHbitmap
 * or FromHdib, runs one or more operations, then reads the result back with ToBitmap and checks
 * pixel colors or black-pixel masks. The ScanFix keeps a single current image. Each From call
 * replaces it, and each operation changes it in place, so a test reloads the page before every
 * operation that must start from the original. Indexed, Colors and Hdib16 build the palette and
 * raw-DIB inputs and flatten results into arrays that Assert.Equal compares element by element.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DorreVik.Examples;
using DorreVik.WinForms.ScanFix5;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// ScanFix: starting it, images in and out, and the pixel and geometry operations.
	/// </summary>
	public class ScanFixTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new class instance for each test and calls Dispose afterwards, so every
		/// test gets its own ScanFix.
		/// </summary>
		private readonly ScanFix scanFix = new ScanFix();

		public void Dispose()
		{
			scanFix.Dispose();
		}

		/// <summary>
		/// An indexed bitmap of the given depth, its pixels the palette indexes that index gives.
		/// </summary>
		internal static Bitmap Indexed(PixelFormat format, Color[] colors, int width, int height, Func<int, int, int> index)
		{
			Bitmap bitmap = new Bitmap(width, height, format);
			// The 150 dpi set here is what LoadsAndGivesBackImagesOfEveryDepth expects ScanFix to
			// report after loading.
			bitmap.SetResolution(150, 150);
			ColorPalette palette = bitmap.Palette;
			for (int i = 0; i < colors.Length; i++)
				palette.Entries[i] = colors[i];
			// Bitmap.Palette hands back a copy, so the edited entries only reach the bitmap once
			// it is assigned back.
			bitmap.Palette = palette;
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
			// One scratch row of Stride bytes is cleared before each row, because the 4-bit branch
			// ORs nibbles into it and bits left from the previous row would otherwise mix in.
			byte[] row = new byte[data.Stride];
			for (int y = 0; y < height; y++)
			{
				Array.Clear(row, 0, row.Length);
				for (int x = 0; x < width; x++)
				{
					// Only the 8-bit and 4-bit formats are handled. In the 4-bit case an even x
					// fills the high nibble and an odd x fills the low nibble, so x = 3 with index
					// 2 does row[1] |= 2. Indexes must fit the depth, below 16 for 4 bpp.
					if (format == PixelFormat.Format8bppIndexed)
						row[x] = (byte)index(x, y);
					else
						row[x / 2] |= (byte)(index(x, y) << (x % 2 == 0 ? 4 : 0));
				}
				// Each row is written at Scan0 + y * Stride, which treats the locked buffer as
				// top-down.
				Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
			}
			bitmap.UnlockBits(data);
			return bitmap;
		}

		/// <summary>
		/// The colors of a bitmap's pixels, row by row.
		/// </summary>
		internal static int[,] Colors(Bitmap bitmap)
		{
			// The array is indexed [y, x]. ToArgb turns each Color into an int so results compare
			// by value.
			int[,] colors = new int[bitmap.Height, bitmap.Width];
			for (int y = 0; y < bitmap.Height; y++)
				for (int x = 0; x < bitmap.Width; x++)
					colors[y, x] = bitmap.GetPixel(x, y).ToArgb();
			return colors;
		}

		/// <summary>
		/// A 16 bpp (555) HDIB of 4 x 2 pixels with five-bit channels.
		/// </summary>
		private static IntPtr Hdib16(out int[,] expected)
		{
			// The 40-byte BITMAPINFOHEADER gets size 40, width 4, height 2, one plane and 16 bits.
			// Compression stays zero (BI_RGB). Both pixels-per-metre fields are 3937, which is
			// about 100 dpi (3937 × 0.0254 ≈ 100). A row is 4 × 2 = 8 bytes, already a multiple of
			// four, so there is no padding.
			ushort[] pixels = { 0x7C00, 0x03E0, 0x001F, 0x7FFF, 0x0000, 0x4210, 0x1234, 0x6B5A };
			byte[] dib = new byte[40 + 8 * 2];
			BitConverter.GetBytes(40).CopyTo(dib, 0);
			BitConverter.GetBytes(4).CopyTo(dib, 4);
			BitConverter.GetBytes(2).CopyTo(dib, 8);
			BitConverter.GetBytes((short)1).CopyTo(dib, 12);
			BitConverter.GetBytes((short)16).CopyTo(dib, 14);
			BitConverter.GetBytes(3937).CopyTo(dib, 24);
			BitConverter.GetBytes(3937).CopyTo(dib, 28);
			expected = new int[2, 4];
			for (int i = 0; i < 8; i++)
			{
				int x = i % 4, y = i / 4, v = pixels[i];
				// A positive height means rows are stored bottom-up, so y = 0 goes to the second
				// stored row. For i = 5 (x = 1, y = 1) the offset is 40 + (0 × 4 + 1) × 2 = 42.
				BitConverter.GetBytes(pixels[i]).CopyTo(dib, 40 + ((1 - y) * 4 + x) * 2);
				// Repeats a 5-bit channel's top bits to get 8 bits: 31 becomes 248 | 7 = 255, and
				// 16 becomes 128 | 4 = 132.
				Func<int, int> widen = c => (c << 3) | (c >> 2);
				expected[y, x] = Color.FromArgb(widen((v >> 10) & 31), widen((v >> 5) & 31), widen(v & 31)).ToArgb();
			}
			// The DIB is copied into HGlobal memory because FromHdib takes a global memory handle.
			IntPtr hdib = Marshal.AllocHGlobal(dib.Length);
			Marshal.Copy(dib, 0, hdib, dib.Length);
			return hdib;
		}

		private Bitmap Current()
		{
			return scanFix.ToBitmap();
		}

		[Fact]
		public void StartsAndRefusesUnlocks()
		{
			Assert.Throws<ScanFixException>(() => scanFix.License.UnlockRuntime(1, 2, 3, 4));
			Assert.Throws<ScanFixException>(() => scanFix.License.UnlockWeb("http://localhost/"));
			Assert.Throws<ScanFixException>(() => License.UnlockControl(1, 2, 3, 4));
		}

		[Fact]
		public void AboutBoxShowsTheDialog()
		{
			Dialogs.Shown shown = Dialogs.Show(scanFix.AboutBox);
			Assert.Equal("About DorreVik.WinForms.ScanFix5", shown.Title);
			Assert.Equal(new Size(233, 107), shown.LogoSize);
		}

		[Fact]
		public void LoadsAndGivesBackImagesOfEveryDepth()
		{
			Color[] colors = { Color.Black, Color.White, Color.FromArgb(200, 30, 40), Color.FromArgb(10, 120, 250) };
			// The widths 13 (1 bpp) and 7 (4 bpp) make rows end partway through a byte, which
			// tests packed-row handling.
			Bitmap[] pages =
			{
				Drawing.Bitonal(Drawing.Page(13, 5, 150, g => g.FillRectangle(Brushes.Black, 2, 1, 7, 2))),
				Indexed(PixelFormat.Format4bppIndexed, colors, 7, 4, (x, y) => (x + y) % 4),
				Indexed(PixelFormat.Format8bppIndexed, colors, 6, 3, (x, y) => (x * y) % 4),
				Drawing.Page(9, 4, 150, g => g.FillEllipse(Brushes.OrangeRed, 1, 0, 6, 4)),
			};
			foreach (Bitmap page in pages)
			{
				// The expected colors are read from the source before loading, so every later
				// round trip is compared with the original.
				int[,] expected = Colors(page);
				scanFix.FromImage(page);
				Assert.Equal((page.Width, page.Height), (scanFix.ImageWidth, scanFix.ImageHeight));
				Assert.Equal(150, scanFix.HorizontalResolution, 1);
				using (Bitmap back = scanFix.ToBitmap())
					Assert.Equal(expected, Colors(back));
				using (Bitmap back = (Bitmap)scanFix.ToImage())
					Assert.Equal(expected, Colors(back));
				scanFix.FromHbitmap(page.GetHbitmap());
				using (Bitmap back = scanFix.ToBitmap())
					Assert.Equal(expected, Colors(back));
				// ToHdib(false) leaves the image loaded. ToHdib(true) releases it, after which
				// ImageWidth throws error 14001. Both handles must then reload to the same pixels.
				IntPtr copy = scanFix.ToHdib(false);
				IntPtr released = scanFix.ToHdib(true);
				Assert.Equal(14001, Assert.Throws<ScanFixException>(() => scanFix.ImageWidth).Number);
				foreach (IntPtr hdib in new[] { copy, released })
				{
					scanFix.FromHdib(hdib);
					using (Bitmap back = scanFix.ToBitmap())
						Assert.Equal(expected, Colors(back));
				}
				page.Dispose();
			}

			// Loads the 16 bpp DIB. Its 3937 pixels per metre shows up as 100 dpi.
			scanFix.FromHdib(Hdib16(out int[,] sixteen));
			using (Bitmap back = scanFix.ToBitmap())
				Assert.Equal(sixteen, Colors(back));
			Assert.Equal(100, scanFix.VerticalResolution, 1);
			// In millimetres, 3937 per metre reads as 3.937. Setting 8 per mm and switching back
			// to inches gives 8 × 25.4 = 203.2. GraphicsUnit.World is rejected.
			scanFix.ResolutionUnits = System.Drawing.GraphicsUnit.Millimeter;
			Assert.Equal(3.937f, scanFix.HorizontalResolution, 3);
			scanFix.HorizontalResolution = 8;
			scanFix.ResolutionUnits = System.Drawing.GraphicsUnit.Inch;
			Assert.Equal(203.2f, scanFix.HorizontalResolution, 1);
			Assert.Throws<ScanFixException>(() => scanFix.ResolutionUnits = System.Drawing.GraphicsUnit.World);

			// FromBitmap refuses 32 bpp ARGB input.
			using (Bitmap argb = new Bitmap(4, 4, PixelFormat.Format32bppArgb))
				Assert.Throws<ScanFixUnsupportedImageException>(() => scanFix.FromBitmap(argb));
		}

		[Fact]
		public void RotateTurnsRightAnglesExactlyAndGrowsTheCanvasElseAndShearPadsWithThePadColor()
		{
			using (Bitmap small = Drawing.Bitonal(Drawing.Page(30, 20, 150, g => g.FillRectangle(Brushes.Black, 2, 1, 5, 9))))
			{
				bool[,] before = Images.Black(small);
				scanFix.FromBitmap(small);
				// A 90 degree turn swaps 30 × 20 to 20 × 30 and maps before[y, x] to after[x, 19 −
				// y], a clockwise turn. For example, row 1 column 2 lands at row 2 column 18.
				scanFix.Rotate(90);
				using (Bitmap turned = Current())
				{
					Assert.Equal(new Size(20, 30), turned.Size);
					bool[,] after = Images.Black(turned);
					for (int y = 0; y < 20; y++)
						for (int x = 0; x < 30; x++)
							Assert.Equal(before[y, x], after[x, 19 - y]);
				}
			}
			using (Bitmap page = Drawing.Page(100, 60, 150, g => g.FillRectangle(Brushes.Black, 40, 20, 20, 20)))
			{
				scanFix.FromBitmap(page);
				// Rotating 100 × 60 by 30 degrees gives a bounding box of about 100cos30 + 60sin30
				// ≈ 116.6 by 100sin30 + 60cos30 ≈ 102, hence the > 110 and > 95 checks. The corner
				// must be the red pad. The black square sits around the page center, so it stays
				// at the center.
				scanFix.Rotate(30, Color.Red);
				using (Bitmap turned = Current())
				{
					Assert.True(turned.Width > 110 && turned.Height > 95, turned.Size.ToString());
					Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), turned.GetPixel(turned.Width / 2, turned.Height / 2).ToArgb());
				}
				scanFix.FromBitmap(page);
				// Shear keeps the page size. The test expects the top-left and bottom-right
				// corners to be blue pad while the top-right stays page white.
				scanFix.Shear(20, Color.Blue);
				using (Bitmap sheared = Current())
				{
					Assert.Equal(page.Size, sheared.Size);
					Assert.Equal(Color.Blue.ToArgb(), sheared.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Blue.ToArgb(), sheared.GetPixel(99, 59).ToArgb());
					Assert.Equal(Color.White.ToArgb(), sheared.GetPixel(99, 0).ToArgb());
				}
			}
		}

		[Fact]
		public void MirrorFlipAndNegate()
		{
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(20, 10, 150, g => g.FillRectangle(Brushes.Black, 0, 0, 3, 2))))
			{
				scanFix.FromBitmap(page);
				// Mirror, Flip and Negate build on each other with no reload: the black block at
				// the top-left moves to column 19, then to row 9, and is then inverted.
				scanFix.Mirror();
				using (Bitmap mirrored = Current())
					Assert.Equal((true, false), (Images.Black(mirrored)[0, 19], Images.Black(mirrored)[0, 0]));
				scanFix.Flip();
				using (Bitmap flipped = Current())
					Assert.True(Images.Black(flipped)[9, 19]);
				scanFix.Negate();
				using (Bitmap negated = Current())
					Assert.Equal((false, true), (Images.Black(negated)[9, 19], Images.Black(negated)[0, 0]));
			}
		}

		[Fact]
		public void DilateAndErodeByShapeAndSize()
		{
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(15, 15, 150, g => g.FillRectangle(Brushes.Black, 7, 7, 1, 1))))
			{
				scanFix.FromBitmap(page);
				DilateOptions square = new DilateOptions();
				square.Size = 5;
				// A size-5 square dilation grows the single pixel at (7, 7) into a 5 × 5 block of
				// 25 pixels.
				scanFix.Dilate(square);
				using (Bitmap dilated = Current())
					Assert.Equal(25, Drawing.CountBlack(dilated, new Rectangle(0, 0, 15, 15)));
				ErodeOptions line = new ErodeOptions();
				line.LoS = SF_ERODE_LoS.SF_ERODE_LoS_HORIZONTAL;
				line.Size = 3;
				// A horizontal size-3 erosion trims each 5-wide row to 3, giving 5 × 3 = 15 pixels
				// and clearing column 5.
				scanFix.Erode(line);
				using (Bitmap eroded = Current())
				{
					Assert.Equal(15, Drawing.CountBlack(eroded, new Rectangle(0, 0, 15, 15)));
					Assert.False(Images.Black(eroded)[7, 5]);
				}
				scanFix.FromBitmap(page);
				// Reloads the single pixel. A vertical size-3 dilation grows it along the column
				// only, so (7, 8) is black and (8, 7) is not.
				scanFix.Dilate(new DilateOptions { LoS = SF_DILATE_LoS.SF_DILATE_LoS_VERTICAL, Size = 3 });
				using (Bitmap dilated = Current())
					Assert.Equal((true, false), (Images.Black(dilated)[8, 7], Images.Black(dilated)[7, 8]));
			}
			using (Bitmap color = Drawing.Page(5, 5, 150, g => { }))
			{
				scanFix.FromBitmap(color);
				// The parameterless Dilate refuses a color page.
				Assert.Throws<ScanFixUnsupportedImageException>(() => scanFix.Dilate());
			}
		}

		[Fact]
		public void GetRectangleCutsTheImagePaddedOrNot()
		{
			using (Bitmap page = Drawing.Page(40, 30, 150, g => g.FillRectangle(Brushes.Green, 30, 20, 10, 10)))
			{
				scanFix.FromBitmap(page);
				// The 20 × 20 request at (30, 20) runs 10 pixels past both edges. Unpadded, it is
				// clipped to the 10 × 10 green square.
				scanFix.GetRectangle(new Rectangle(30, 20, 20, 20));
				Assert.Equal((10, 10), (scanFix.ImageWidth, scanFix.ImageHeight));
				scanFix.FromBitmap(page);
				// Padded, it keeps 20 × 20. (5, 5) is inside the page and green, while (15, 15)
				// lies beyond it and gets the yellow pad.
				scanFix.GetRectangle(new Rectangle(30, 20, 20, 20), Color.Yellow, true);
				using (Bitmap padded = Current())
				{
					Assert.Equal(new Size(20, 20), padded.Size);
					Assert.Equal(Color.Green.ToArgb(), padded.GetPixel(5, 5).ToArgb());
					Assert.Equal(Color.Yellow.ToArgb(), padded.GetPixel(15, 15).ToArgb());
				}
				// A rectangle wholly outside the 40 × 30 page throws.
				Assert.Throws<ScanFixException>(() => scanFix.GetRectangle(new Rectangle(100, 100, 5, 5)));
			}
		}

		[Fact]
		public void RescaleToNewResolutions()
		{
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(200, 100, 200, g => g.FillRectangle(Brushes.Black, 0, 0, 100, 100))))
			{
				scanFix.FromBitmap(page);
				// At 200 dpi, new sizes are 200 × 100 / 200 = 100 wide and 100 × 50 / 200 = 25
				// high. The black half ends at column 50, so column 40 is black and column 60 is
				// white.
				scanFix.Rescale(100, 50);
				Assert.Equal((100, 25), (scanFix.ImageWidth, scanFix.ImageHeight));
				Assert.Equal((100f, 50f), ((float)Math.Round(scanFix.HorizontalResolution), (float)Math.Round(scanFix.VerticalResolution)));
				using (Bitmap scaled = Current())
					Assert.Equal((true, false), (Images.Black(scaled)[10, 40], Images.Black(scaled)[10, 60]));
			}
		}

		[Fact]
		public void SmoothZoomAndSmoothObjects()
		{
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(30, 30, 150, g =>
			{
				g.FillRectangle(Brushes.Black, 5, 5, 15, 15);
				g.FillRectangle(Brushes.Black, 25, 25, 1, 1);
				g.FillRectangle(Brushes.Black, 20, 10, 1, 1);
			})))
			{
				scanFix.FromBitmap(page);
				// SmoothObjects keeps the 15 × 15 square and removes the two lone pixels. The
				// check black[10, 20] is row 10, column 20.
				scanFix.SmoothObjects();
				using (Bitmap smoothed = Current())
				{
					bool[,] black = Images.Black(smoothed);
					Assert.Equal((true, false, false), (black[12, 12], black[25, 25], black[10, 20]));
				}
				scanFix.FromBitmap(page);
				// SmoothZoom returns 8-bit gray. (5, 12) lies on the square's left edge and must
				// be a mid gray, while the interior stays 0.
				scanFix.SmoothZoom();
				using (Bitmap zoomed = Current())
				{
					Assert.Equal(PixelFormat.Format8bppIndexed, zoomed.PixelFormat);
					int edge = zoomed.GetPixel(5, 12).R;
					Assert.True(edge > 0 && edge < 255, "edge " + edge);
					Assert.Equal(0, zoomed.GetPixel(12, 12).R);
				}
			}
		}

		[Fact]
		public void BinarizeAndAutoBinarizeMakeBitonalImages()
		{
			Color[] grays = new Color[256];
			for (int i = 0; i < 256; i++)
				grays[i] = Color.FromArgb(i, i, i);
			// x × 4 gives a gray ramp from 0 at column 0 to 252 at column 63.
			using (Bitmap gray = Indexed(PixelFormat.Format8bppIndexed, grays, 64, 8, (x, y) => x * 4))
			{
				scanFix.FromBitmap(gray);
				// With both levels at 60, column 14 (56) goes black and column 15 (60) does not.
				scanFix.Binarize(new BinarizeOptions(60, 60, BinarizeBlur.None, 0));
				using (Bitmap binary = Current())
				{
					Assert.Equal(PixelFormat.Format1bppIndexed, binary.PixelFormat);
					Assert.Equal((true, false), (Images.Black(binary)[4, 14], Images.Black(binary)[4, 15]));
				}
				scanFix.FromBitmap(gray);
				scanFix.AutoBinarize();
				using (Bitmap binary = Current())
				{
					int black = Drawing.CountBlack(binary, new Rectangle(0, 0, 64, 8));
					// AutoBinarize must pick a cut that blackens more than 16 and fewer than 48 of
					// the 8-row columns.
					Assert.True(black > 8 * 16 && black < 8 * 48, "black " + black);
				}
			}
		}
	}
}
