/*
 * Tests FormFix3 processing on a drawn 480x320 form at 150 dpi. Draw renders the form, optionally
 * rotated and shifted, with extra ink added through a callback, and returns it bitonal. The
 * constructor keeps an unmarked copy as blank and builds a FormModel whose ReadFormImage event
 * supplies blank. Registration tests align moved copies and measure Overlap with blank, drop-out
 * tests clip or remove the printed box, and OMR tests read the two rows of four bubbles set up by
 * Omr. DropOutProcessor and OmrProcessor settings are also written to and read back from their
 * stream text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DorreVik.Examples;
using DorreVik.WinForms.FormFix3;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// Registration, alignment, dropout and OMR on a form drawn for them.
	/// </summary>
	public class FormFixProcessingTests : IDisposable
	{
		// The form: a title bar, a rule, a box with a divider, two rows of four bubbles (the last
		// one printed solid), all at 150 dpi.
		private static readonly Rectangle Box = new Rectangle(40, 90, 320, 60);
		/// <summary>
		/// The 240x80 area splits into two rows of four 60x40 cells, and Bubble draws each ellipse
		/// inside its cell.
		/// </summary>
		private static readonly Rectangle Bubbles = new Rectangle(40, 200, 240, 80);
		/// <summary>
		/// The x of the vertical line inside Box (40 to 360), drawn from its top to its bottom.
		/// </summary>
		private const int Divider = 200;

		private readonly FormFix formFix = new FormFix();
		private readonly Bitmap blank;
		private readonly FormModel model;

		public FormFixProcessingTests()
		{
			blank = Draw(0, 0, 0, g => { });
			model = new FormModel(formFix);
			// The handler wraps blank each time the model asks for its image, so blank must
			// outlive the model, and Dispose releases the model first.
			model.ReadFormImage += (sender, e) => e.FormImage = FormImage.FromBitmap(blank, formFix);
		}

		public void Dispose()
		{
			model.Dispose();
			blank.Dispose();
			formFix.Dispose();
		}

		/// <summary>
		/// With GDI+'s default prepend order, points are rotated by angle degrees about the page's
		/// top-left corner and then shifted by dx, dy. The fill callback runs under the same
		/// transform, so marks move with the form.
		/// </summary>
		private static Bitmap Draw(float angle, int dx, int dy, Action<Graphics> fill)
		{
			using (Bitmap drawn = Drawing.Page(480, 320, 150, g =>
			{
				g.TranslateTransform(dx, dy);
				g.RotateTransform(angle);
				g.FillRectangle(Brushes.Black, 20, 20, 440, 30);
				g.DrawLine(Pens.Black, 20, 70, 460, 70);
				using (Pen pen = new Pen(Color.Black, 2))
				{
					g.DrawRectangle(pen, Box);
					g.DrawLine(pen, Divider, Box.Top, Divider, Box.Bottom);
					for (int row = 0; row < 2; row++)
						for (int column = 0; column < 4; column++)
							g.DrawEllipse(pen, Bubble(row, column));
				}
				g.FillEllipse(Brushes.Black, Bubble(1, 3));
				fill(g);
			}))
			{
				return Drawing.Bitonal(drawn);
			}
		}

		private static Rectangle Bubble(int row, int column)
		{
			// Example: Bubble(1, 3) = (40 + 180 + 8, 200 + 40 + 6, 44, 28) = (228, 246, 44, 28).
			return new Rectangle(Bubbles.X + column * 60 + 8, Bubbles.Y + row * 40 + 6, 44, 28);
		}

		private static void Mark(Graphics g, int row, int column)
		{
			Rectangle bubble = Bubble(row, column);
			// The mark is 36x20, so it stays inside the 44x28 printed outline.
			bubble.Inflate(-4, -2);
			g.FillEllipse(Brushes.Black, bubble);
		}

		/// <summary>
		/// The share of the blank form's ink that the image has at the same place.
		/// </summary>
		private double Overlap(FormImage image)
		{
			// The image must be at least as large as blank, because its pixels are read at blank's
			// coordinates. If blank had no ink, the division would give NaN.
			using (Bitmap bitmap = image.ToBitmap(false))
			{
				bool[,] form = Images.Black(blank), other = Images.Black(bitmap);
				int ink = 0, both = 0;
				for (int y = 0; y < blank.Height; y++)
					for (int x = 0; x < blank.Width; x++)
						if (form[y, x])
						{
							ink++;
							if (other[y, x])
								both++;
						}
				return (double)both / ink;
			}
		}

		/// <summary>
		/// Two segments with the same values cover the two rows of Bubbles, one segment for each
		/// row in the default orientation.
		/// </summary>
		private OmrProcessor Omr(params string[] values)
		{
			OmrProcessor omr = new OmrProcessor(formFix);
			omr.Area = Bubbles;
			for (int i = 0; i < 2; i++)
			{
				OmrSegmentModel segment = new OmrSegmentModel();
				foreach (string value in values)
					segment.Bubbles.Add(new OmrBubbleModel(value));
				omr.Segments.Add(segment);
			}
			return omr;
		}

		[Fact]
		public void RegistersAndAlignsShiftedAndSkewedImages()
		{
			using (Bitmap shifted = Draw(0, 6, -4, g => Mark(g, 0, 1)))
			using (Bitmap skewed = Draw(1.5f, 9, -2, g => { }))
			using (FormImage shiftedImage = FormImage.FromBitmap(shifted, formFix))
			using (FormImage skewedImage = FormImage.FromBitmap(skewed, formFix))
			using (FormImage modelImage = FormImage.FromBitmap(blank, formFix))
			using (RegistrationProcessor registration = new RegistrationProcessor(formFix))
			{
				// Before registration, the shift by (6, -4) leaves less than 90% of the form's ink
				// in place.
				Assert.True(Overlap(shiftedImage) < 0.9, "unaligned " + Overlap(shiftedImage));
				// RegisterToModel gets the reference image through the model's event, while
				// RegisterToImage at 651 takes it directly. The 1.5 degree skew is held to a
				// looser 0.8 overlap.
				using (RegistrationResult result = registration.RegisterToModel(shiftedImage, model))
				using (FormImage aligned = result.AlignImage(shiftedImage))
				{
					Assert.Equal(RegistrationState.Registered, result.State);
					Assert.Equal((480, 320, 150f), (aligned.Width, aligned.Height, aligned.HorizontalResolution));
					Assert.True(Overlap(aligned) > 0.97, "aligned " + Overlap(aligned));
				}
				using (RegistrationResult result = registration.RegisterToImage(skewedImage, modelImage))
				using (FormImage aligned = result.AlignImage(skewedImage))
				{
					Assert.Equal(RegistrationState.Registered, result.State);
					Assert.True(Overlap(aligned) > 0.8, "skewed " + Overlap(aligned));
				}
			}
		}

		[Fact]
		public void AnImageOfAnotherFormDoesNotRegister()
		{
			// The diagonal lines every 37 pixels share no structure with the form.
			using (Bitmap other = Drawing.Bitonal(Drawing.Page(480, 320, 150, g =>
			{
				for (int x = 0; x < 480; x += 37)
					g.DrawLine(Pens.Black, x, 0, 480 - x, 320);
			})))
			using (FormImage otherImage = FormImage.FromBitmap(other, formFix))
			using (RegistrationProcessor registration = new RegistrationProcessor(formFix))
			using (RegistrationResult result = registration.RegisterToModel(otherImage, model))
			{
				Assert.Equal(RegistrationState.RegistrationFailed, result.State);
				// AlignImage refuses a result that failed to register.
				Assert.Throws<FormFixException>(() => result.AlignImage(otherImage));
			}
		}

		[Fact]
		public void DropOutRemovesThePrintingOfTheFieldAndRejoinsStrokes()
		{
			// The form is shifted by (5, 3) and gets a 3-pixel stroke from x = 150 to 250 at y =
			// 120, which crosses the divider at x = 200.
			using (Bitmap filled = Draw(0, 5, 3, g =>
			{
				using (Pen pen = new Pen(Color.Black, 3))
					g.DrawLine(pen, 150, 120, 250, 120);
			}))
			using (FormImage filledImage = FormImage.FromBitmap(filled, formFix))
			using (RegistrationProcessor registration = new RegistrationProcessor(formFix))
			using (RegistrationResult registered = registration.RegisterToModel(filledImage, model))
			using (DropOutProcessor dropOut = new DropOutProcessor(formFix))
			{
				Rectangle area = Box;
				// Box grows by 2 on each side, to (38, 88, 324, 64), so that the 2-pixel border
				// falls inside the area.
				area.Inflate(2, 2);
				dropOut.Area = area;
				// Three runs use the same processor. Clip keeps all printing, DropOut with
				// reconstruction removes the box but rejoins the stroke where the divider crossed
				// it, and with reconstruction off the stroke keeps a gap there.
				dropOut.DropOutMethod = DropOutMethod.Clip;
				DropOutResult clip = dropOut.CreateImageOfField(filledImage, registered);
				dropOut.DropOutMethod = DropOutMethod.DropOut;
				dropOut.AllowableMisRegistration = 2;
				DropOutResult joined = dropOut.CreateImageOfField(filledImage, registered);
				dropOut.PerformReconstruction = false;
				DropOutResult cut = dropOut.CreateImageOfField(filledImage, registered);
				using (Bitmap clipped = clip.Image.ToBitmap(false))
				using (Bitmap rejoined = joined.Image.ToBitmap(false))
				using (Bitmap broken = cut.Image.ToBitmap(false))
				{
					// In area coordinates, corner (2, 2) lies on the box border at x = 40, and
					// crossing = (200 - 38, 120 - 88) = (162, 32). The point 20 pixels left of
					// crossing is on the stroke away from the divider.
					Point corner = new Point(2, 2), crossing = new Point(Divider - area.X, 120 - area.Y);
					Assert.Equal(area.Size, clipped.Size);
					Assert.True(Images.Black(clipped)[corner.Y, corner.X]);
					Assert.False(Images.Black(rejoined)[corner.Y, corner.X]);
					Assert.True(Images.Black(rejoined)[crossing.Y, crossing.X]);
					Assert.False(Images.Black(broken)[crossing.Y, crossing.X]);
					Assert.True(Images.Black(broken)[crossing.Y, crossing.X - 20]);
				}
				Assert.True(joined.Confidence >= 90, "confidence " + joined.Confidence);
				// The results are not in using blocks, so each image is disposed here.
				clip.Image.Dispose();
				joined.Image.Dispose();
				cut.Image.Dispose();

				using (DropOutProcessor restored = new DropOutProcessor(formFix))
				{
					// The restored processor must match all four settings. Text holding only
					// "Area=1,2,3,4", and a negative misregistration, are both refused.
					restored.ReadFromStream(dropOut.WriteToStream());
					Assert.Equal((area, DropOutMethod.DropOut, 2, false),
						(restored.Area, restored.DropOutMethod, restored.AllowableMisRegistration, restored.PerformReconstruction));
					Assert.Throws<ArgumentOutOfRangeException>(() => restored.ReadFromStream("Area=1,2,3,4"));
					Assert.Throws<ArgumentOutOfRangeException>(() => restored.AllowableMisRegistration = -1);
				}
			}
		}

		[Fact]
		public void OmrReadsTheMarkedBubblesOfEachSegment()
		{
			using (Bitmap filled = Draw(0, 0, 0, g =>
			{
				// The marks are C in row 0 and A in row 1. Row 1 also holds the printed solid D.
				Mark(g, 0, 2);
				Mark(g, 1, 0);
			}))
			using (FormImage image = FormImage.FromBitmap(filled, formFix))
			using (OmrProcessor omr = Omr("A", "B", "C", "D"))
			{
				// The solid bubble printed on the form reads as marked until the form is compared.
				OmrFieldResult result = omr.AnalyzeField(image);
				// Row 1 holds two marks, A and the printed D, so only row 0's C gives text.
				Assert.Equal("C", result.Text);
				Assert.Equal(2, result.Segments.Count);
				// A bubble's Area is its whole 60x40 cell, not the drawn ellipse.
				Assert.Equal(new Rectangle(40, 200, 60, 40), result.Segments[0].Bubbles[0].Area);

				omr.FormModel = model;
				omr.AnalysisComparisonMethod = OmrAnalysisComparisonMethod.CompareFullImageToFormModel;
				result = omr.AnalyzeField(image);
				// Comparing with the model removes the printed D, so the rows read C and then A,
				// each at full confidence.
				Assert.Equal("CA", result.Text);
				Assert.Equal((100, 100), (result.Segments[0].Confidence, result.Confidence));

				omr.MultiSegmentReadDirection = OmrMultiSegmentReadDirection.Reversed;
				// Reversed reads the segments from last to first.
				Assert.Equal("AC", omr.AnalyzeField(image).Text);

				// A clip of the field at its place on the form reads the same.
				using (DropOutProcessor dropOut = new DropOutProcessor(formFix))
				using (RegistrationProcessor registration = new RegistrationProcessor(formFix))
				using (RegistrationResult registered = registration.RegisterToModel(image, model))
				{
					dropOut.Area = Bubbles;
					dropOut.DropOutMethod = DropOutMethod.Clip;
					DropOutResult clip = dropOut.CreateImageOfField(image, registered);
					omr.AnalysisComparisonMethod = OmrAnalysisComparisonMethod.CompareClipToFormModel;
					// Pixel (0, 0) of the clip lies at Bubbles.Location on the form. Reversed is
					// still set, so the result is "AC".
					omr.OriginOfClip = Bubbles.Location;
					Assert.Equal("AC", omr.AnalyzeField(clip.Image).Text);
					clip.Image.Dispose();
				}
			}
		}

		[Fact]
		public void OmrMarkSchemesThresholdsAndOrientation()
		{
			using (Bitmap filled = Draw(0, 0, 0, g =>
			{
				// Row 0 gets two marks, A and C, and row 1 stays empty, which gives "-" as its
				// unmarked result.
				Mark(g, 0, 0);
				Mark(g, 0, 2);
			}))
			using (FormImage image = FormImage.FromBitmap(filled, formFix))
			using (OmrProcessor omr = Omr("A", "B", "C", "D"))
			{
				omr.FormModel = model;
				omr.AnalysisComparisonMethod = OmrAnalysisComparisonMethod.CompareFullImageToFormModel;
				omr.UnmarkedSegmentResult = "-";
				OmrFieldResult single = omr.AnalyzeField(image);
				// Two marks in a single-mark segment are an error: the segment adds no text.
				Assert.Equal("-", single.Text);
				Assert.Equal(50, single.Confidence);

				omr.MarkScheme = OmrMarkScheme.MultiMark;
				omr.MultiMarkDelimiter = "+";
				OmrFieldResult multi = omr.AnalyzeField(image);
				// In MultiMark the delimiter joins values within one segment but is not put
				// between segments, so the text is "A+C" followed by "-".
				Assert.Equal("A+C-", multi.Text);
				Assert.Equal(new[] { "A", "C" }, new[] { multi.Segments[0].MultiMarkValues[0], multi.Segments[0].MultiMarkValues[1] });

				// A threshold above every mark leaves the bubbles unmarked, and unsure.
				omr.UnmarkedBubbleThreshold = 8;
				omr.MarkedBubbleThreshold = 100;
				OmrFieldResult unsure = omr.AnalyzeField(image);
				Assert.Equal("--", unsure.Text);
				Assert.True(unsure.Segments[0].Confidence < 100);

				omr.Orientation = OmrOrientation.VerticalSegments;
				omr.BubbleShape = OmrBubbleShape.Rectangle;
				omr.MarkedBubbleThreshold = 25;
				OmrFieldResult columns = omr.AnalyzeField(image);
				// In VerticalSegments the segments are columns. Two segments over a 240-wide area
				// are 120 wide each, and four bubbles over an 80-high area are 20 high each, so
				// segment 1's first bubble is (160, 200, 120, 20).
				Assert.Equal(new Rectangle(160, 200, 120, 20), columns.Segments[1].Bubbles[0].Area);
				// The test expects 101 to be refused as a threshold.
				Assert.Throws<ArgumentOutOfRangeException>(() => omr.MarkedBubbleThreshold = 101);
				Assert.Throws<InvalidEnumArgumentException>(() => omr.BubbleShape = (OmrBubbleShape)5);
			}
		}

		[Fact]
		public void OmrSettingsAndSegmentsRoundTripThroughTheStream()
		{
			using (OmrProcessor omr = Omr("yes", "no"))
			using (OmrProcessor restored = new OmrProcessor(formFix))
			{
				omr.OriginOfClip = new Point(3, 4);
				omr.BubbleShape = OmrBubbleShape.OpenRectangle;
				omr.MarkScheme = OmrMarkScheme.MultiMark;
				// A delimiter with a newline and an empty unmarked result check that the stream
				// text keeps such strings.
				omr.MultiMarkDelimiter = "\n;";
				omr.UnmarkedSegmentResult = "";
				restored.ReadFromStream(omr.WriteToStream());
				// Omr never sets the thresholds, so 8 and 25 are the values restored when they
				// were left unset.
				Assert.Equal((Bubbles, new Point(3, 4), OmrBubbleShape.OpenRectangle, OmrMarkScheme.MultiMark, "\n;", "", 8, 25),
					(restored.Area, restored.OriginOfClip, restored.BubbleShape, restored.MarkScheme, restored.MultiMarkDelimiter,
					restored.UnmarkedSegmentResult, restored.UnmarkedBubbleThreshold, restored.MarkedBubbleThreshold));
				Assert.Equal(2, restored.Segments.Count);
				Assert.Equal("no", restored.Segments[1].Bubbles[1].Value);
				// Text that is not in the stream format is refused.
				Assert.Throws<ArgumentOutOfRangeException>(() => restored.ReadFromStream("nothing"));
				// A processor with no area and no segments refuses to analyze.
				using (FormImage empty = FormImage.FromBitmap(blank, formFix))
				using (OmrProcessor unset = new OmrProcessor(formFix))
					Assert.Throws<ArgumentOutOfRangeException>(() => unset.AnalyzeField(empty));
			}
		}
	}
}
