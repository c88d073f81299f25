/*
 * Tests the FormFix workspace: argument and licence refusals, the about box, FormImage conversion
 * to and from Bitmap, HBITMAP and HDIB, and FormModel building data items through its events.
 * xUnit creates a new instance of the class for each test, so every test gets its own workspace
 * and Dispose closes it afterwards. Page builds one small bitonal page. Its black-pixel mask from
 * Images is the reference that every converted image is compared against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DorreVik.Examples;
using DorreVik.WinForms.FormFix3;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// The FormFix workspace, form images and form models.
	/// </summary>
	public class FormFixTests : IDisposable
	{
		/// <summary>
		/// One workspace per test instance. Every FormImage and FormModel in these tests is created
		/// on it.
		/// </summary>
		private readonly FormFix formFix = new FormFix();

		public void Dispose()
		{
			formFix.Dispose();
		}

		/// <summary>
		/// A small bitonal page with a bar and a box, at 200 dpi.
		/// </summary>
		internal static Bitmap Page()
		{
			// The using disposes the drawn page once Bitonal has returned, so the caller owns only
			// the bitonal result.
			using (Bitmap drawn = Drawing.Page(37, 20, 200, g =>
			{
				// A 35×3 bar and a box outline, both inside the 37×20 page, so each conversion has
				// pixels whose position can go wrong.
				g.FillRectangle(Brushes.Black, 1, 1, 35, 3);
				g.DrawRectangle(Pens.Black, 5, 8, 20, 9);
			}))
			{
				return Drawing.Bitonal(drawn);
			}
		}

		[Fact]
		public void StartsAndRefusesUnlocks()
		{
			// Nine is not a defined ErrorLevel, so the setter must reject it instead of storing
			// it.
			Assert.Throws<InvalidEnumArgumentException>(() => formFix.ErrorLevel = (ErrorLevel)9);
			Assert.Equal(ErrorNumber.Generic, Assert.Throws<FormFixException>(() => formFix.Licensing.UnlockRuntime(1, 2, 3, 4)).ErrorNumber);
			Assert.Throws<FormFixException>(() => formFix.Licensing.UnlockWeb("key"));

			// A second Dispose leaves alone the worker of a workspace made after the first.
			FormFix disposed = new FormFix();
			disposed.Dispose();
			using (FormFix second = new FormFix())
			using (Bitmap page = Page())
			{
				disposed.Dispose();
				FormImage.FromBitmap(page, second).Dispose();
			}
		}

		[Fact]
		public void AboutBoxShowsTheWorkersInformation()
		{
			Dialogs.Shown shown = Dialogs.Show(formFix.AboutBox);
			Assert.Equal("About DorreVik.WinForms.FormFix3", shown.Title);
			Assert.Equal(new Size(233, 107), shown.LogoSize);
			Assert.StartsWith("FormFix worker", shown.WorkerInfo);
		}

		[Fact]
		public void FormImagesTakeAndGiveBitmapsHbitmapsAndHdibs()
		{
			using (Bitmap page = Page())
			{
				// Mask of the source page, compared against every image converted below.
				bool[,] expected = Images.Black(page);
				// Two identical HDIBs: FromHdib copies the first, and the test frees it itself.
				// The second is passed with true, so the image takes it over and the test never
				// frees it.
				IntPtr copied = Images.BitonalHdib(page);
				IntPtr owned = Images.BitonalHdib(page);
				using (FormImage fromBitmap = FormImage.FromBitmap(page, formFix))
				using (FormImage fromHbitmap = FormImage.FromHbitmap(page.GetHbitmap(), formFix))
				using (FormImage fromCopy = FormImage.FromHdib(copied, formFix))
				using (FormImage fromOwned = FormImage.FromHdib(owned, true, formFix))
				{
					// The copied HDIB still holds the page, so FromHdib left it unchanged. Freeing
					// it here must not affect fromCopy, which the loop checks afterwards.
					Assert.Equal(expected, Images.Black(copied));
					Marshal.FreeHGlobal(copied);
					foreach (FormImage image in new[] { fromBitmap, fromHbitmap, fromCopy, fromOwned })
					{
						Assert.Equal((37, 20, 200f, 200f, GraphicsUnit.Inch),
							(image.Width, image.Height, image.HorizontalResolution, image.VerticalResolution, image.ResolutionUnit));
						using (Bitmap bitmap = image.ToBitmap(false))
							Assert.Equal(expected, Images.Black(bitmap));
						using (Bitmap bitmap = Image.FromHbitmap(image.ToHbitmap(false)))
							Assert.Equal(expected, Images.Black(bitmap));
						// ToHdib(false) hands back memory the caller frees. Its header must report
						// 1 bit per pixel.
						IntPtr hdib = image.ToHdib(false);
						Assert.Equal((37, 20, 1, 200f, 200f), Images.HdibInfo(hdib));
						Assert.Equal(expected, Images.Black(hdib));
						Marshal.FreeHGlobal(hdib);
					}

					// Switching the unit rescales the reported resolution: 200 dpi ÷ 25.4 ≈ 7.874
					// dots per millimetre.
					fromBitmap.ResolutionUnit = GraphicsUnit.Millimeter;
					Assert.Equal(200f / 25.4f, fromBitmap.HorizontalResolution, 3);
					// Four per millimetre comes back from ToBitmap as 4 × 25.4 = 101.6 dpi, while
					// the horizontal 200 dpi is unchanged.
					fromBitmap.VerticalResolution = 4;
					// After ToBitmap(true) the image reports width 0 and refuses ToHdib, so true
					// hands the content over and leaves the FormImage empty.
					using (Bitmap bitmap = fromBitmap.ToBitmap(true))
						Assert.Equal((200f, 101.6f), (bitmap.HorizontalResolution, (float)Math.Round(bitmap.VerticalResolution, 1)));
					Assert.Equal(0, fromBitmap.Width);
					Assert.Throws<InvalidOperationException>(() => fromBitmap.ToHdib(false));
					Assert.Throws<InvalidEnumArgumentException>(() => fromBitmap.ResolutionUnit = GraphicsUnit.Pixel);
				}
			}
		}

		[Fact]
		public void FormImagesAreBitonalAndLiveUntilDisposed()
		{
			// Without Drawing.Bitonal the page is not bitonal, and both FromBitmap and FromHbitmap
			// reject it with ImageType.
			using (Bitmap color = Drawing.Page(8, 8, 96, g => { }))
			{
				Assert.Equal(ErrorNumber.ImageType, Assert.Throws<FormFixException>(() => FormImage.FromBitmap(color, formFix)).ErrorNumber);
				Assert.Equal(ErrorNumber.ImageType, Assert.Throws<FormFixException>(() => FormImage.FromHbitmap(color.GetHbitmap(), formFix)).ErrorNumber);
			}
			Assert.Throws<ArgumentNullException>(() => FormImage.FromHdib(IntPtr.Zero, formFix));
			FormImage image;
			// The source bitmap is disposed at once, yet the image stays readable until its own
			// Dispose. Any property read after that throws DisposeException.
			using (Bitmap page = Page())
				image = FormImage.FromBitmap(page, formFix);
			image.Dispose();
			Assert.Throws<DisposeException>(() => image.Width);
		}

		[Fact]
		public void FormModelsConstructTheirDataItemsAndReadThemBack()
		{
			// Holds each data item the model writes, keyed by type. A type never written reads
			// back as an empty string.
			Dictionary<string, string> items = new Dictionary<string, string>();
			int formImagesRead = 0;
			int checksum = 7;
			using (Bitmap page = Page())
			using (FormModel model = new FormModel(formFix))
			{
				model.ReadChecksum += (sender, e) => e.Checksum = checksum;
				model.ReadFormImage += (sender, e) =>
				{
					formImagesRead++;
					e.FormImage = FormImage.FromBitmap(page, formFix);
				};
				model.WriteDataItem += (sender, e) => items[e.Type] = e.Content;
				model.ReadDataItem += (sender, e) => e.Content = items.TryGetValue(e.Type, out string content) ? content : "";
				model.Name = "Claim";

				// One construction reads the form image once and writes exactly ModelImage and
				// ModelSkew.
				model.ConstructDataItems();
				Assert.Equal(new[] { "ModelImage", "ModelSkew" }, items.Keys);
				Assert.Equal(1, formImagesRead);

				// After the cache is released, size, resolution and name come back from the stored
				// items: the image read count stays 1.
				model.ReleaseCachedData();
				Assert.Equal((37, 20, 200f, 200f), (model.Width, model.Height, model.HorizontalResolution, model.VerticalResolution));
				Assert.Equal(1, formImagesRead);
				Assert.Equal("Claim", model.Name);

				// Data items made for another checksum are stale: the form image is read again.
				checksum = 8;
				model.ReleaseCachedData();
				Assert.Equal(37, model.Width);
				Assert.Equal(2, formImagesRead);

				// In points the resolution becomes 200 ÷ 72 ≈ 2.778.
				model.ResolutionUnit = GraphicsUnit.Point;
				Assert.Equal(200f / 72f, model.VerticalResolution, 3);
			}
		}

		[Fact]
		public void TestDataItemsRoundTripAndChangesAreFound()
		{
			Dictionary<string, string> items = new Dictionary<string, string>();
			using (FormModel model = new FormModel(formFix))
			{
				model.WriteDataItem += (sender, e) => items[e.Type] = e.Content;
				model.ReadDataItem += (sender, e) => e.Content = items.TryGetValue(e.Type, out string content) ? content : "";
				// The same number verifies the three items. A different number fails with Generic,
				// and so does any change to a stored item.
				model.ConstructTestDataItems(12345);
				Assert.Equal(3, items.Count);
				model.VerifyTestDataItems(12345);
				Assert.Equal(ErrorNumber.Generic, Assert.Throws<FormFixException>(() => model.VerifyTestDataItems(54321)).ErrorNumber);
				items["TestDataItem2"] += "x";
				Assert.Throws<FormFixException>(() => model.VerifyTestDataItems(12345));
			}
		}

		[Fact]
		public void AModelWithoutItsEventsHandledFails()
		{
			using (FormModel model = new FormModel(formFix))
			{
				// With no handlers both construction and a property read fail with EventHandler. A
				// handler that leaves FormImage unset fails with the message below.
				Assert.Equal(ErrorNumber.EventHandler, Assert.Throws<FormFixException>(() => model.ConstructDataItems()).ErrorNumber);
				Assert.Equal(ErrorNumber.EventHandler, Assert.Throws<FormFixException>(() => model.Width).ErrorNumber);
				model.ReadFormImage += (sender, e) => { };
				FormFixException missing = Assert.Throws<FormFixException>(() => model.Width);
				Assert.Equal("The FormModel.ReadFormImage event did not return an image.", missing.Message);
				Assert.Throws<FormFixException>(() => model.ConstructTestDataItems(1));
			}
		}
	}
}
