/*
 * Tests ScanFix image operations on bitonal pages drawn at 150 dpi, 600×400 by default. The
 * ScanFix instance holds one current image: Load replaces it, each operation changes it in place,
 * and later calls act on what earlier ones left. Results are judged by counting black pixels in
 * rectangles of the current image, which Black copies out on every call. The last two tests run an
 * Enhancements batch, check its results come back in order, and check that its text form reads
 * back to equal options.
 */
using System;
using System.Drawing;
using DorreVik.Examples;
using DorreVik.WinForms.ScanFix5;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// ScanFix's analysis operations, the enhancement batch and its text form, on pages drawn for
	/// them at 150 dpi.
	/// </summary>
	public class ScanFixAnalysisTests : IDisposable
	{
		/// <summary>
		/// Page text shared by most tests. The text-area checks look inside rectangles such as (30,
		/// 110, 560, 140).
		/// </summary>
		private static readonly string[] Lines =
		{
			"The quick brown fox jumps over the lazy dog",
			"Pack my box with five dozen liquor jugs 0123",
			"How vexingly quick daft zebras jump 456789",
			"Sphinx of black quartz, judge my vow now"
		};

		/// <summary>
		/// Holds the current image between operations within one test. xUnit creates a new instance
		/// for each test and disposes it afterwards.
		/// </summary>
		private readonly ScanFix scanFix = new ScanFix();

		public void Dispose()
		{
			scanFix.Dispose();
		}

		/// <summary>
		/// The bitonal page is disposed right after FromBitmap, and later reads still work, so
		/// scanFix keeps its own image.
		/// </summary>
		private void Load(Action<Graphics> draw, int width = 600, int height = 400)
		{
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(width, height, 150, draw)))
				scanFix.FromBitmap(page);
		}

		private static void Text(Graphics g)
		{
			Drawing.Text(g, 40, 120, 20, Lines);
		}

		/// <summary>
		/// Copies the whole current image to a bitmap on each call, so counts always reflect the
		/// latest operation.
		/// </summary>
		private int Black(Rectangle area)
		{
			using (Bitmap page = scanFix.ToBitmap())
				return Drawing.CountBlack(page, area);
		}

		/// <summary>
		/// Uses the current size, which deskew with growth or border cropping can change.
		/// </summary>
		private int Black()
		{
			return Black(new Rectangle(0, 0, scanFix.ImageWidth, scanFix.ImageHeight));
		}

		[Fact]
		public void DeskewMeasuresTheSkewAndTurnsThePageStraight()
		{
			Load(g =>
			{
				g.RotateTransform(3);
				Text(g);
			});
			int before = Black();
			// A minimum confidence of 101 is never met here: the angle is still measured at about
			// 3 degrees, but the page is left untouched and its black count is unchanged.
			DeskewOptions unsure = new DeskewOptions();
			unsure.MinimumConfidence = 101;
			DeskewResults kept = scanFix.Deskew(unsure);
			Assert.InRange(Math.Abs(kept.RotationAngle), 2.5, 3.5);
			Assert.Equal(before, Black());

			// The arguments are, in order, maximum angle 10, minimum confidence 20, white padding,
			// keep the original size, and quality 80, as the read-back test confirms. The page
			// turns straight and stays 600×400.
			DeskewResults found = scanFix.Deskew(new DeskewOptions(10, 20, Color.White, true, 80));
			Assert.InRange(Math.Abs(found.RotationAngle), 2.5, 3.5);
			Assert.True(found.Confidence >= 20);
			Assert.Equal((600, 400), (scanFix.ImageWidth, scanFix.ImageHeight));
			Assert.InRange(scanFix.Deskew().RotationAngle, -0.3, 0.3);

			Load(g =>
			{
				g.RotateTransform(9.5f);
				Text(g);
			});
			before = Black();
			// A 5-degree limit below the 9.5-degree skew leaves the page unchanged. The default
			// options accept the skew and straighten it.
			DeskewOptions narrow = new DeskewOptions();
			narrow.MaximumAcceptableAngle = 5;
			scanFix.Deskew(narrow);
			Assert.Equal(before, Black());
			Assert.InRange(Math.Abs(scanFix.Deskew().RotationAngle), 9, 10);
			Assert.InRange(scanFix.Deskew().RotationAngle, -0.3, 0.3);

			Load(g =>
			{
				g.RotateTransform(-4);
				Text(g);
			});
			// Without keeping the original size, the page grows to hold the turned content. The
			// new corners are padded black, so the top-left pixel counts 1.
			DeskewOptions grow = new DeskewOptions();
			grow.MaintainOriginalSize = false;
			grow.PadColor = Color.Black;
			scanFix.Deskew(grow);
			Assert.True(scanFix.ImageWidth > 600 && scanFix.ImageHeight > 400);
			Assert.Equal(1, Black(new Rectangle(0, 0, 1, 1)));
		}

		[Fact]
		public void DespeckleRemovesSpecksAndKeepsTheText()
		{
			Load(g =>
			{
				Text(g);
				// Thirty 1×2 or 2×2 specks, all above y = 100 and away from the text. MinimumSize
				// 3 clears them while the text keeps at least 95 % of its pixels.
				for (int i = 0; i < 30; i++)
					g.FillRectangle(Brushes.Black, 20 + i * 19, 20 + i % 5 * 13, 1 + i % 2, 2);
			});
			int text = Black(new Rectangle(30, 110, 560, 140));
			DespeckleOptions options = new DespeckleOptions();
			options.MinimumSize = 3;
			Assert.InRange(scanFix.Despeckle(options).SpecksRemoved, 30, 60);
			Assert.Equal(0, Black(new Rectangle(0, 0, 600, 100)));
			Assert.InRange(Black(new Rectangle(30, 110, 560, 140)), text * 95 / 100, text);
		}

		[Fact]
		public void RemoveLinesTakesAwayLongLinesOnly()
		{
			Load(g =>
			{
				Text(g);
				// Three lines are 300 pixels or longer and one is only 60. With 200-pixel limits
				// two horizontal lines and one vertical line go, and the 60×2 line keeps its 120
				// pixels.
				g.FillRectangle(Brushes.Black, 20, 60, 500, 2);
				g.FillRectangle(Brushes.Black, 20, 300, 300, 3);
				g.FillRectangle(Brushes.Black, 560, 20, 2, 350);
				g.FillRectangle(Brushes.Black, 20, 350, 60, 2);
			});
			LineRemovalOptions options = new LineRemovalOptions();
			options.HorizontalLineLength = 200;
			options.VerticalLineLength = 200;
			LineRemovalResults results = scanFix.RemoveLines(options);
			Assert.Equal((2, 1), (results.HorizontalLinesRemoved, results.VerticalLinesRemoved));
			Assert.Equal(0, Black(new Rectangle(20, 55, 540, 10)));
			Assert.Equal(0, Black(new Rectangle(555, 20, 10, 350)));
			Assert.Equal(120, Black(new Rectangle(20, 345, 70, 10)));
			Assert.True(Black(new Rectangle(30, 110, 500, 140)) > 2000);
		}

		[Fact]
		public void DetectsBlankPagesAndRectangles()
		{
			Load(g =>
			{
				// A full-width bar on the top edge and 2×2 dots 25 pixels apart, leaving 23-pixel
				// gaps. Default options call this blank. Counting the border, or a GapFill of 30,
				// makes it not blank.
				g.FillRectangle(Brushes.Black, 0, 0, 600, 10);
				for (int i = 0; i < 20; i++)
					g.FillRectangle(Brushes.Black, 50 + i * 25, 200, 2, 2);
			});
			Assert.True(scanFix.DetectBlankPage().IsImageBlank);
			BlankPageDetectOptions whole = new BlankPageDetectOptions();
			whole.IgnoreBorder = false;
			Assert.False(scanFix.DetectBlankPage(whole).IsImageBlank);
			whole.IgnoreBorder = true;
			whole.GapFill = 30;
			Assert.False(scanFix.DetectBlankPage(whole).IsImageBlank);

			Load(Text);
			Assert.False(scanFix.DetectBlankPage().IsImageBlank);
			// Below the text the band is blank, and the band holding the text is not. A rectangle
			// starting at x = 700, past the 600-pixel width, throws.
			Assert.True(scanFix.DetectBlankRectangle(new BlankRectangleDetectOptions(new Rectangle(0, 300, 600, 100), false, 10, 5)).IsImageBlank);
			Assert.False(scanFix.DetectBlankRectangle(new BlankRectangleDetectOptions(new Rectangle(0, 100, 600, 100), false, 10, 5)).IsImageBlank);
			Assert.Throws<ScanFixException>(() => scanFix.DetectBlankRectangle(new BlankRectangleDetectOptions(new Rectangle(700, 0, 10, 10), false, 10, 5)));
		}

		[Fact]
		public void CorrectNegativePageInvertsOnlyMostlyBlackPages()
		{
			Load(g =>
			{
				// After inversion only the former white 100×50 area is black: 5000 pixels. A
				// second call sees a normal page, reports confidence 0 and changes nothing.
				g.Clear(Color.Black);
				g.FillRectangle(Brushes.White, 100, 100, 100, 50);
			});
			NegativeCorrectionResults negative = scanFix.CorrectNegativePage();
			Assert.True(negative.IsImageNegative);
			Assert.True(negative.Confidence > 80);
			Assert.Equal(5000, Black());

			NegativeCorrectionResults normal = scanFix.CorrectNegativePage();
			Assert.Equal((false, 0), (normal.IsImageNegative, normal.Confidence));
			Assert.Equal(5000, Black());
		}

		[Fact]
		public void RemoveBlobsTakesAwayDenseObjectsOfTheirSizeInTheArea()
		{
			Load(g =>
			{
				// Only the first square is 900 pixels, dense, and inside the area (0, 0, 400,
				// 400). The one at x = 420 is outside it, the 5×5 square has 25 pixels below the
				// minimum of 500, and the 120×120 block exceeds 2000.
				g.FillRectangle(Brushes.Black, 20, 20, 30, 30);
				g.FillRectangle(Brushes.Black, 420, 20, 30, 30);
				g.FillRectangle(Brushes.Black, 100, 20, 5, 5);
				g.FillRectangle(Brushes.Black, 200, 20, 120, 120);
				g.DrawEllipse(Pens.Black, 20, 200, 80, 80);
			});
			BlobRemovalOptions options = new BlobRemovalOptions(new Rectangle(0, 0, 400, 400), 500, 2000, 50);
			Assert.Equal(1, scanFix.RemoveBlobs(options).CountOfBlobsRemoved);
			Assert.Equal(0, Black(new Rectangle(20, 20, 30, 30)));
			Assert.Equal(900, Black(new Rectangle(420, 20, 30, 30)));
			Assert.Equal(25, Black(new Rectangle(100, 20, 5, 5)));
			Assert.True(Black(new Rectangle(15, 195, 90, 90)) > 200);
		}

		[Fact]
		public void RemoveDotShadingKeepsTheTextAroundIt()
		{
			Load(g =>
			{
				// A grid of 112 × 40 = 4480 dots. More than 3000 must go, and the lone 3×3 square
				// above the grid keeps all 9 pixels.
				for (int y = 100; y < 300; y += 5)
					for (int x = 20; x < 580; x += 5)
						g.FillRectangle(Brushes.Black, x, y, 2, 2);
				Text(g);
				g.FillRectangle(Brushes.Black, 300, 20, 3, 3);
			});
			DotShadingRemovalOptions options = new DotShadingRemovalOptions();
			options.MaximumDotSize = 3;
			DotShadingRemovalResults results = scanFix.RemoveDotShading(options);
			Assert.Equal(1, results.AreasFound);
			Assert.True(results.DotsRemoved > 3000, "dots " + results.DotsRemoved);
			Assert.Equal(0, Black(new Rectangle(20, 280, 560, 20)));
			Assert.Equal(9, Black(new Rectangle(300, 20, 3, 3)));
			Assert.True(Black(new Rectangle(30, 110, 500, 140)) > 2000);
		}

		[Fact]
		public void CorrectInverseTextMakesWhiteOnBlackBlackOnWhite()
		{
			Action<Graphics> heading = g =>
			{
				// Inverting the 400 × 50 = 20000 pixel band turns its black count into 20000 minus
				// the count before. The plain line below is unchanged.
				g.FillRectangle(Brushes.Black, 40, 60, 400, 50);
				using (Font font = new Font(FontFamily.GenericSansSerif, 24, GraphicsUnit.Pixel))
					g.DrawString("INVERSE HEADING", font, Brushes.White, 60, 70);
				Drawing.Text(g, 40, 200, 20, Lines[0]);
			};
			Load(heading);
			int total = Black(new Rectangle(40, 60, 400, 50)), text = Black(new Rectangle(30, 190, 560, 40));
			Assert.Equal(1, scanFix.CorrectInverseText().AreasCorrected);
			Assert.Equal(20000 - total, Black(new Rectangle(40, 60, 400, 50)));
			Assert.Equal(text, Black(new Rectangle(30, 190, 560, 40)));
			Assert.Equal(0, scanFix.CorrectInverseText().AreasCorrected);

			Load(heading);
			InverseTextOptions remove = new InverseTextOptions();
			remove.InverseTextType = InverseTextType.Remove;
			Assert.Equal(1, scanFix.CorrectInverseText(remove).AreasCorrected);
			Assert.Equal(0, Black(new Rectangle(40, 60, 400, 50)));
		}

		[Fact]
		public void RemoveBorderFindsThePageInsideAScannersBorder()
		{
			Action<Graphics> scanned = g =>
			{
				// A white 480×320 page inside a black border, with a 2×2 white speck in the border
				// to be ignored.
				g.Clear(Color.Black);
				g.FillRectangle(Brushes.White, 50, 40, 480, 320);
				g.FillRectangle(Brushes.White, 10, 10, 2, 2);
				Text(g);
			};
			Load(scanned);
			BorderRemovalOptions options = new BorderRemovalOptions();
			options.MinimumPageWidth = 100;
			options.MinimumPageHeight = 100;
			BorderRemovalResults cropped = scanFix.RemoveBorder(options);
			Assert.Equal(new Rectangle(50, 40, 480, 320), cropped.PageArea);
			Assert.True(cropped.Confidence > 90);
			Assert.Equal((480, 320), (scanFix.ImageWidth, scanFix.ImageHeight));

			Load(scanned);
			options.CropBorder = false;
			options.ReplaceBorder = true;
			scanFix.RemoveBorder(options);
			Assert.Equal((600, 400), (scanFix.ImageWidth, scanFix.ImageHeight));
			Assert.Equal(0, Black(new Rectangle(0, 0, 600, 40)));

			// The options keep CropBorder false and ReplaceBorder true from the previous run. A
			// maximum width of 400, below the 480-pixel page, leaves the border in place: the top
			// band stays black except the 4 speck pixels.
			Load(scanned);
			options.MaximumPageWidth = 400;
			scanFix.RemoveBorder(options);
			Assert.Equal(600 * 40 - 4, Black(new Rectangle(0, 0, 600, 40)));
		}

		[Fact]
		public void RemoveCombsTakesAwayCombsOfTheirSpacing()
		{
			Load(g =>
			{
				// A 400×2 base line with 11 teeth, 2×25 pixels at 40-pixel spacing, and letters
				// between them. The line at y = 300 has no teeth and keeps its 800 pixels.
				g.FillRectangle(Brushes.Black, 40, 150, 400, 2);
				for (int x = 40; x <= 440; x += 40)
					g.FillRectangle(Brushes.Black, x, 125, 2, 25);
				using (Font font = new Font(FontFamily.GenericSansSerif, 20, GraphicsUnit.Pixel))
					g.DrawString("A  B  C", font, Brushes.Black, 55, 122);
				g.FillRectangle(Brushes.Black, 40, 300, 400, 2);
			});
			int letters = Black(new Rectangle(45, 120, 150, 28));
			// The arguments are area, spacing 40, minimum length 300, height 25, line thicknesses
			// 2 and 2, and minimum confidence 60, matching the order read back below.
			CombRemovalResults results = scanFix.RemoveCombs(new CombRemovalOptions(Rectangle.Empty, 40, 300, 25, 2, 2, 60));
			Assert.Equal(1, results.CombsRemoved);
			Assert.Equal(100, results.Confidence);
			Assert.Equal(0, Black(new Rectangle(30, 149, 420, 4)));
			Assert.True(Black(new Rectangle(45, 120, 150, 28)) > letters / 2);
			Assert.Equal(800, Black(new Rectangle(40, 300, 400, 2)));
		}

		[Fact]
		public void RegisterImageMovesTheContentWhereTheOptionsSay()
		{
			// The 50×20 block sits at (200, 150). Registering to (30, 40) shifts it by (-170,
			// -110), and it keeps all 1000 pixels.
			Load(g => g.FillRectangle(Brushes.Black, 200, 150, 50, 20));
			ImageRegistrationOptions options = new ImageRegistrationOptions();
			options.HorizontalPosition = 30;
			options.VerticalPosition = 40;
			ImageRegistrationResults results = scanFix.RegisterImage(options);
			Assert.Equal((-170, -110), (results.HorizontalShift, results.VerticalShift));
			Assert.Equal(1000, Black(new Rectangle(30, 40, 50, 20)));
			// Horizontal-only registration to 60 moves the block a further 30 pixels right and
			// leaves its row alone.
			options.RegisterVertically = false;
			options.HorizontalPosition = 60;
			Assert.Equal((30, 0), (scanFix.RegisterImage(options).HorizontalShift, 0));
			Assert.Equal(1000, Black(new Rectangle(60, 40, 50, 20)));
		}

		[Fact]
		public void ExecuteEnhancementsRunsTheBatchInOrder()
		{
			Load(g =>
			{
				// The transform is reset so the single pixel at (5, 380) stays a lone speck for
				// the despeckle step.
				g.RotateTransform(2);
				Text(g);
				g.ResetTransform();
				g.FillRectangle(Brushes.Black, 5, 380, 1, 1);
			});
			Enhancements batch = new Enhancements();
			batch.Options.Add(new DeskewOptions());
			DespeckleOptions despeckle = new DespeckleOptions();
			despeckle.MinimumSize = 3;
			batch.Options.Add(despeckle);
			batch.Options.Add(new MirrorOptions());
			batch.Options.Add(new BlankPageDetectOptions());
			batch.Options.Add(new RescaleOptions { HorizontalResolution = 75, VerticalResolution = 75 });
			// Each option yields one result, in list order. The final rescale from 150 to 75 dpi
			// halves the page to 300×200.
			scanFix.ExecuteEnhancements(batch);
			Assert.Equal(5, batch.Results.Count);
			Assert.InRange(Math.Abs(((DeskewResults)batch.Results[0]).RotationAngle), 1.5, 2.5);
			Assert.True(((DespeckleResults)batch.Results[1]).SpecksRemoved >= 1);
			Assert.IsType<MirrorResults>(batch.Results[2]);
			Assert.False(((BlankPageDetectResults)batch.Results[3]).IsImageBlank);
			Assert.Equal((300, 200, 75f), (scanFix.ImageWidth, scanFix.ImageHeight, (float)Math.Round(scanFix.HorizontalResolution)));

			batch.Options.Clear();
			batch.Options.Add(new RescaleOptions { HorizontalResolution = 75, VerticalResolution = 75 });
			batch.Options.Add(new DilateOptions());
			using (Bitmap color = Drawing.Page(10, 10, 150, g => { }))
				scanFix.FromBitmap(color);
			// Dilate rejects the non-bitonal page. Afterwards the image still has width 10 and 150
			// dpi, not the rescaled values.
			Assert.Throws<ScanFixUnsupportedImageException>(() => scanFix.ExecuteEnhancements(batch));
			Assert.Equal((10, 150f), (scanFix.ImageWidth, (float)Math.Round(scanFix.HorizontalResolution)));
		}

		[Fact]
		public void TheBatchReadsBackFromItsText()
		{
			Enhancements batch = new Enhancements();
			batch.Options.Add(new DeskewOptions(4.5, 33, Color.FromArgb(1, 2, 3), false, 20));
			batch.Options.Add(new BlobRemovalOptions(new Rectangle(1, 2, 3, 4), 5, 6, 7));
			batch.Options.Add(new ShearOptions(-2.25, Color.Red));
			batch.Options.Add(new BinarizeOptions(90, 170, BinarizeBlur.Heavy, 25));
			batch.Options.Add(new CombRemovalOptions(new Rectangle(9, 8, 7, 6), 50, 250, 30, 4, 5, 70));
			batch.Options.Add(new FlipOptions());
			batch.Options.Add(new AutoBinarizeOptions());
			// The text form must list the seven options so ReadFromStream rebuilds them with equal
			// values, and writing again gives identical text.
			string text = batch.WriteToStream(scanFix);

			Enhancements restored = new Enhancements();
			restored.ReadFromStream(scanFix, text);
			Assert.Equal(7, restored.Options.Count);
			DeskewOptions deskew = (DeskewOptions)restored.Options[0];
			Assert.Equal((4.5, 33, Color.FromArgb(1, 2, 3).ToArgb(), false, 20),
				(deskew.MaximumAcceptableAngle, deskew.MinimumConfidence, deskew.PadColor.ToArgb(), deskew.MaintainOriginalSize, deskew.Quality));
			BlobRemovalOptions blobs = (BlobRemovalOptions)restored.Options[1];
			Assert.Equal((new Rectangle(1, 2, 3, 4), 5, 6, 7), (blobs.Area, blobs.MinimumPixelCount, blobs.MaximumPixelCount, blobs.MinimumDensity));
			Assert.Equal(-2.25, ((ShearOptions)restored.Options[2]).ShearAngle);
			BinarizeOptions binarize = (BinarizeOptions)restored.Options[3];
			Assert.Equal((90, 170, BinarizeBlur.Heavy, 25), (binarize.LowThreshold, binarize.HighThreshold, binarize.Blur, binarize.LceFactor));
			CombRemovalOptions combs = (CombRemovalOptions)restored.Options[4];
			Assert.Equal((new Rectangle(9, 8, 7, 6), 50, 250, 30, 4, 5, 70), (combs.Area, combs.CombSpacing, combs.MinimumCombLength,
				combs.CombHeight, combs.HorizontalLineThickness, combs.VerticalLineThickness, combs.MinimumConfidence));
			Assert.IsType<FlipOptions>(restored.Options[5]);
			Assert.IsType<AutoBinarizeOptions>(restored.Options[6]);
			Assert.Equal(text, restored.WriteToStream(scanFix));

			// An unknown step throws and leaves the seven options already read in place.
			Assert.Throws<ScanFixException>(() => restored.ReadFromStream(scanFix, "ScanFix.Enhancements=1\nStep1=Unknown\n"));
			Assert.Equal(7, restored.Options.Count);
		}
	}
}
