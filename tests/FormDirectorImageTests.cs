/*
 * Tests how TemplateImage converts between Bitmap, Image, HBITMAP, DIB handle and CompressedData,
 * and how Field clips a page in each of these forms. The constructor draws one bitonal 45x30 page
 * at 200 dpi, which every test uses, and Dispose releases it along with the director. Each result
 * is compared pixel by pixel through Images.Black, and its pixel format and resolution are checked
 * too.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DorreVik.Examples;
using DorreVik.WinForms.FormDirector1;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// Template images in and out of the worker's compressed form, and field crops.
	/// </summary>
	public class FormDirectorImageTests : IDisposable
	{
		private readonly FormDirector director = new FormDirector();
		// An odd width, so that rows end inside a byte.
		private readonly Bitmap page;

		public FormDirectorImageTests()
		{
			using (Bitmap drawn = Drawing.Page(45, 30, 200, g =>
			{
				g.FillRectangle(Brushes.Black, 2, 3, 41, 2);
				g.FillEllipse(Brushes.Black, 10, 8, 20, 18);
				// The one-pixel line at x = 44 fills the last column. At 1 bit per pixel, 45
				// pixels is 5 full bytes plus 5 bits, so this ink sits in the partial sixth byte
				// of every row.
				g.FillRectangle(Brushes.Black, 44, 0, 1, 30);
			}))
			{
				page = Drawing.Bitonal(drawn);
			}
		}

		public void Dispose()
		{
			page.Dispose();
			director.Dispose();
		}

		private static void AssertSamePicture(bool[,] expected, Bitmap actual, float dpi)
		{
			Assert.Equal(PixelFormat.Format1bppIndexed, actual.PixelFormat);
			Assert.Equal(expected, Images.Black(actual));
			Assert.Equal(dpi, actual.HorizontalResolution);
			Assert.Equal(dpi, actual.VerticalResolution);
		}

		private static void AssertSamePicture(bool[,] expected, IntPtr hdib, float dpi)
		{
			// The tuple holds width, height, bit depth and both resolutions. Width is GetLength(1)
			// because Images.Black arrays are indexed [y, x].
			Assert.Equal((expected.GetLength(1), expected.GetLength(0), 1, dpi, dpi), Images.HdibInfo(hdib));
			Assert.Equal(expected, Images.Black(hdib));
		}

		[Fact]
		public void TemplateImagesTakeAndGiveEveryKindOfImage()
		{
			bool[,] expected = Images.Black(page);
			using (TemplateImage fromBitmap = new TemplateImage(director))
			using (TemplateImage fromHbitmap = new TemplateImage(director))
			using (TemplateImage fromHdib = new TemplateImage(director))
			using (TemplateImage fromData = new TemplateImage(director))
			{
				fromBitmap.Image = page;
				Assert.Equal((45, 30, 200f, 200f), (fromBitmap.Width, fromBitmap.Height, fromBitmap.HorizontalResolution, fromBitmap.VerticalResolution));
				// Each of the four templates is filled from a different source.
				fromHbitmap.Hbitmap = page.GetHbitmap();
				IntPtr hdib = Images.BitonalHdib(page);
				fromHdib.Hdib = hdib;
				// The source DIB is freed right after assignment, so the later comparisons of
				// fromHdib depend only on what the template holds.
				Marshal.FreeHGlobal(hdib);
				// fromData receives only fromBitmap's compressed bytes, so the loop also checks
				// that CompressedData alone rebuilds the picture.
				fromData.CompressedData = fromBitmap.CompressedData;

				// Every template must give back the same pixels at 200 dpi through all four
				// getters. The handle from Hdib is released by the caller with FreeHGlobal.
				foreach (TemplateImage template in new[] { fromBitmap, fromHbitmap, fromHdib, fromData })
				{
					using (Bitmap bitmap = template.Bitmap)
						AssertSamePicture(expected, bitmap, 200f);
					using (Bitmap image = (Bitmap)template.Image)
						AssertSamePicture(expected, image, 200f);
					using (Bitmap fromHandle = Image.FromHbitmap(template.Hbitmap))
						AssertSamePicture(expected, fromHandle, 200f);
					hdib = template.Hdib;
					AssertSamePicture(expected, hdib, 200f);
					Marshal.FreeHGlobal(hdib);
				}
			}
		}

		[Fact]
		public void OnlyBitonalImagesAreTaken()
		{
			using (TemplateImage template = new TemplateImage(director))
			using (Bitmap color = Drawing.Page(10, 10, 96, g => { }))
			{
				// A page that has not gone through Bitonal is refused by both setters, and
				// CompressedData is still null afterwards.
				Assert.Throws<UnsupportedImageFormatException>(() => template.Bitmap = color);
				Assert.Throws<UnsupportedImageFormatException>(() => template.Hbitmap = color.GetHbitmap());
				Assert.Null(template.CompressedData);
				// The setter accepts three arbitrary bytes, and the error only appears when Hdib
				// decodes them.
				template.CompressedData = new byte[] { 1, 2, 3 };
				Assert.Throws<InvalidFileFormatException>(() => template.Hdib);
			}
		}

		[Fact]
		public void FieldsCropThePixelsInsideTheirLocation()
		{
			Rectangle area = new Rectangle(8, 2, 30, 20);
			// The expected crop is taken in the area's own coordinates, starting at (8, 2) on the
			// page.
			bool[,] expected = Images.Black(page, area);
			Field field = new Field();
			field.Location = area;

			using (Bitmap clip = field.ClipBitmap(director, page))
				AssertSamePicture(expected, clip, 200f);
			using (Bitmap clip = (Bitmap)field.ClipImage(director, page))
				AssertSamePicture(expected, clip, 200f);
			using (Bitmap clip = Image.FromHbitmap(field.ClipHbitmap(director, page.GetHbitmap())))
				AssertSamePicture(expected, clip, 200f);
			IntPtr hdib = Images.BitonalHdib(page);
			IntPtr clipHdib = field.ClipHdib(director, hdib);
			AssertSamePicture(expected, clipHdib, 200f);
			Marshal.FreeHGlobal(clipHdib);
			Marshal.FreeHGlobal(hdib);

			// A zero width raises the base FormDirectorException, while an area wholly outside the
			// 45x30 page raises InvalidParameterException.
			field.Location = new Rectangle(0, 0, 0, 5);
			Assert.Throws<FormDirectorException>(() => field.ClipBitmap(director, page));
			field.Location = new Rectangle(100, 100, 5, 5);
			Assert.Throws<InvalidParameterException>(() => field.ClipBitmap(director, page));
		}
	}
}
