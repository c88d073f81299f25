/*
 * Tests SmartZone with xUnit. Lines of text or single glyphs are drawn on bitonal 300 dpi pages
 * and passed to Reader.AnalyzeField or AnalyzeCharacter as a Bitmap or an HDIB. The tests check
 * the text, character areas, alternatives and confidences. Reader settings stay on the instance
 * between calls, so later assertions in a test depend on the settings made before them. The last
 * test writes the settings to text and reads them into a fresh SmartZone.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DorreVik.Examples;
using DorreVik.WinForms.SmartZone1;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// SmartZone: starting it, zonal recognition, character analysis and training, and its
	/// settings as text.
	/// </summary>
	public class SmartZoneTests : IDisposable
	{
		private readonly SmartZone smartZone = new SmartZone();

		public void Dispose()
		{
			smartZone.Dispose();
		}

		/// <summary>
		/// Lines of text in a 32 pixel font on a bitonal page at 300 dpi.
		/// </summary>
		private static Bitmap Page(params string[] lines)
		{
			// The page is 60 pixels tall plus 50 per line, so two lines give 160 pixels. Text
			// starts at (20, 20).
			using (Bitmap drawn = Drawing.Page(520, 60 + 50 * lines.Length, 300, g => Drawing.Text(g, 20, 20, 32, lines)))
				return Drawing.Bitonal(drawn);
		}

		private static Bitmap Glyph(Action<Graphics> draw)
		{
			using (Bitmap drawn = Drawing.Page(80, 80, 300, draw))
				return Drawing.Bitonal(drawn);
		}

		private static string Letter(char letter)
		{
			return letter.ToString();
		}

		[Fact]
		public void StartsAndLogsItsAnalysesAndErrorsOnlyWhenDebugging()
		{
			// A unique temp name keeps concurrent or earlier runs from sharing a log.
			string log = Path.Combine(Path.GetTempPath(), "smartzone-" + Guid.NewGuid().ToString("N") + ".log");
			smartZone.DebugLogFile = log;
			using (Bitmap page = Page("42"))
			{
				// With Debug off, analysing must not create the log.
				smartZone.Reader.AnalyzeField(page);
				Assert.False(File.Exists(log));
				smartZone.Debug = true;
				// With Debug on, the successful call logs a "done" line and the IntPtr.Zero call
				// logs error 8004. These are exactly the two lines expected.
				smartZone.Reader.AnalyzeField(page);
			}
			Assert.Throws<InvalidBitmapException>(() => smartZone.Reader.AnalyzeField(IntPtr.Zero));
			string[] lines = File.ReadAllLines(log);
			// The log is deleted before the comparison, so it is removed even when the assertion
			// fails.
			File.Delete(log);
			Assert.Equal(new[] { "WorkerAnalyzeFieldBitmap1bpp: done", "WorkerAnalyzeField: error 8004" }, lines);

			// The hidden left, right, left clicks on the logo show nothing, since no worker text is set.
			Dialogs.Shown shown = Dialogs.Show(smartZone.AboutBox, MouseButtons.Left, MouseButtons.Right, MouseButtons.Left);
			Assert.Equal("About DorreVik.WinForms.SmartZone1", shown.Title);
			Assert.Equal(new Size(233, 107), shown.LogoSize);
		}

		[Fact]
		public void ReadsTheTextOfAFieldWithItsCharacters()
		{
			using (Bitmap page = Page("AB12 cd 9X", "second line 7"))
			{
				TextBlockResult block = smartZone.Reader.AnalyzeField(page);
				Assert.Equal("AB12 cd 9X\r\nsecond line 7", block.Text);
				Assert.Equal(2, block.NumberTextLines);
				TextLineResult first = block.TextLine(0);
				// "AB12 cd 9X" has 10 characters counting its two spaces, and index 4 is a space.
				Assert.Equal(10, first.NumberCharacters);
				CharacterResult a = first.Character(0);
				Assert.Equal("A", a.Text);
				Assert.Equal("A", ((Result)a).Text);
				Assert.InRange(a.Area.X, 15, 30);
				Assert.InRange(a.Area.Height, 18, 30);
				Assert.True(a.Confidence > 200 && a.NumberResults > 1, a.Confidence + " " + a.NumberResults);
				// Alternative 0 repeats the best result. Valid indexes run from 0 to NumberResults
				// − 1, so NumberResults itself throws.
				Assert.Equal("A", a.AlternateText(0));
				Assert.NotEqual("A", a.AlternateText(1));
				Assert.Equal(" ", first.Character(4).Text);
				Assert.Throws<InvalidIndexException>(() => a.AlternateText(a.NumberResults));
				Assert.True(block.Confidence > 200);

				IntPtr hdib = Images.BitonalHdib(page);
				// Limiting the Area to the second line's band reads only that line. The HDIB from
				// BitonalHdib is freed with FreeHGlobal afterwards.
				smartZone.Reader.Area = new Rectangle(10, 70, 500, 50);
				Assert.Equal("second line 7", smartZone.Reader.AnalyzeField(hdib).Text);
				Marshal.FreeHGlobal(hdib);
				// 400 + 500 reaches past the 520-pixel width, so the Area is refused.
				smartZone.Reader.Area = new Rectangle(400, 0, 500, 50);
				Assert.Throws<InvalidAreaException>(() => smartZone.Reader.AnalyzeField(page));
			}
			using (Bitmap color = Drawing.Page(40, 20, 300, g => { }))
				Assert.Throws<InvalidBitmapException>(() => smartZone.Reader.AnalyzeField(color));
		}

		[Fact]
		public void SettingsSteerWhatIsRead()
		{
			using (Bitmap page = Page("AB12 cd 9X", "second line 7"))
			{
				Reader reader = smartZone.Reader;
				reader.CharacterSet = CharacterSet.Digits;
				Assert.DoesNotContain("A", reader.AnalyzeField(page).TextLine(0).Text);
				// A copy of UpperCase with B removed must drop B and also every digit.
				CharacterSet custom = new CharacterSet(CharacterSet.UpperCase);
				custom.Remove("B");
				reader.CharacterSet = custom;
				string upper = reader.AnalyzeField(page).TextLine(0).Text;
				Assert.Contains("A", upper);
				Assert.DoesNotContain("B", upper);
				Assert.DoesNotContain("1", upper);

				reader.CharacterSet = CharacterSet.AllCharacters;
				reader.Segmentation.DetectSpaces = false;
				reader.Segmentation.MultipleTextLines = false;
				reader.Area = new Rectangle(0, 0, 520, 70);
				// With no spaces, one text line and an Area covering only the first line, the
				// result is the first line's text run together.
				Assert.Equal("AB12cd9X", reader.AnalyzeField(page).Text);

				reader.Segmentation.MultipleTextLines = true;
				reader.Area = Rectangle.Empty;
				// A minimum line height of 40 is above the 32-pixel font, so no line qualifies.
				reader.Segmentation.MinimumTextLineHeight = 40;
				Assert.Equal(0, reader.AnalyzeField(page).NumberTextLines);

				reader.Segmentation.MinimumTextLineHeight = 8;
				// A required confidence of 255 rejects all 8 characters to '#'. The test expects
				// the recognized letter at alternative index 1.
				reader.MinimumCharacterConfidence = 255;
				reader.RejectionCharacter = '#';
				TextLineResult rejected = reader.AnalyzeField(page).TextLine(0);
				Assert.Equal("########", rejected.Text);
				Assert.Equal("A", rejected.Character(0).AlternateText(1));

				reader.Classifier = Classifier.HiddenMarkovModel;
				Assert.Equal(Classifier.HiddenMarkovModel, reader.Classifier);
			}
			using (Bitmap blob = Drawing.Bitonal(Drawing.Page(520, 110, 300, g =>
			{
				Drawing.Text(g, 20, 20, 32, "AB12");
				g.FillRectangle(Brushes.Black, 300, 10, 150, 90);
			})))
			{
				// Confidence is set back to 0 because the 255 from above would still reject
				// everything. The 150 × 90 block exceeds MaximumBlobSize 60 and is skipped.
				smartZone.Reader.MinimumCharacterConfidence = 0;
				smartZone.Reader.Segmentation.MaximumBlobSize = 60;
				Assert.Equal("AB12", smartZone.Reader.AnalyzeField(blob).Text);
			}
		}

		[Fact]
		public void AnalyzesOneCharacterWithItsAlternatives()
		{
			using (Bitmap glyph = Glyph(g => Drawing.Text(g, 20, 10, 48, "K")))
			{
				CharacterResult k = smartZone.Reader.AnalyzeCharacter(glyph);
				Assert.Equal("K", k.Text);
				Assert.True(k.NumberResults >= 1 && k.Confidence > 100);
				Assert.InRange(k.Area.Width, 15, 45);
				IntPtr hdib = Images.BitonalHdib(glyph);
				Assert.Equal("K", smartZone.Reader.AnalyzeCharacter(hdib).Text);
				Marshal.FreeHGlobal(hdib);
			}
		}

		[Fact]
		public void TrainedGlyphsComeFirst()
		{
			Action<Graphics> mark = g =>
			{
				// A triangle with a white square hole, a shape that reads as no letter before it
				// is trained.
				g.FillPolygon(Brushes.Black, new[] { new Point(10, 70), new Point(40, 10), new Point(70, 70) });
				g.FillRectangle(Brushes.White, 35, 45, 10, 10);
			};
			using (Bitmap glyph = Glyph(mark))
			{
				IntPtr hdib = Images.BitonalHdib(glyph);
				Assert.NotEqual("Z", smartZone.Reader.AnalyzeCharacter(glyph).Text);
				// After training as 'Z', the shape reads as Z with full confidence 255. A third
				// argument of 7 is out of range.
				smartZone.Reader.TrainCharacter(hdib, 'Z', 0);
				CharacterResult trained = smartZone.Reader.AnalyzeCharacter(glyph);
				Assert.Equal("Z", trained.Text);
				Assert.Equal(255, trained.Confidence);
				Assert.Throws<ParameterOutOfRangeException>(() => smartZone.Reader.TrainCharacter(hdib, 'Z', 7));
				Marshal.FreeHGlobal(hdib);
			}
			using (Bitmap other = Glyph(g => g.FillEllipse(Brushes.Black, 10, 10, 60, 60)))
				Assert.NotEqual("Z", smartZone.Reader.AnalyzeCharacter(other).Text);
		}

		[Fact]
		public void SettingsRoundTripThroughTheirText()
		{
			Reader reader = smartZone.Reader;
			reader.Segmentation.DetectSpaces = false;
			reader.Segmentation.MaximumBlobSize = 99;
			reader.Segmentation.MinimumTextLineHeight = 12;
			CharacterSet custom = CharacterSet.Digits;
			custom.Add("XYZ");
			reader.CharacterSet = custom;
			reader.Area = new Rectangle(1, 2, 300, 40);
			reader.Classifier = Classifier.SupportVectorMachine;
			reader.MinimumCharacterConfidence = 77;
			reader.RejectionCharacter = '!';
			// Non-default values are set first so the restored copy shows each one came through
			// the text.
			string text = smartZone.WriteToStream();

			using (SmartZone restored = new SmartZone())
			{
				restored.ReadFromStream(text);
				Reader r = restored.Reader;
				Assert.Equal((false, 99, 12), (r.Segmentation.DetectSpaces, r.Segmentation.MaximumBlobSize, r.Segmentation.MinimumTextLineHeight));
				Assert.Equal(custom, r.CharacterSet);
				// A set edited with Add is no longer a known set. After a round trip, Currency
				// still is.
				Assert.False(r.CharacterSet.IsKnownCharacterSet);
				Assert.Equal((new Rectangle(1, 2, 300, 40), Classifier.SupportVectorMachine, 77, '!'),
					(r.Area, r.Classifier, r.MinimumCharacterConfidence, r.RejectionCharacter));
				r.CharacterSet = CharacterSet.Currency;
				restored.ReadFromStream(restored.WriteToStream());
				Assert.True(r.CharacterSet.IsKnownCharacterSet);
				Assert.Equal(CharacterSet.Currency, r.CharacterSet);
				// This lone Area line is refused with InvalidParameterException.
				Assert.Throws<InvalidParameterException>(() => restored.ReadFromStream("Area=1,2,3,4"));
			}
		}
	}
}
