/*
 * Runs one short example for the library named by the first command-line argument. Each example
 * draws its input in code with Drawing (a colour page turned into a 1 bpp bitmap), hands it to the
 * library and prints what comes back to the console. Main picks the example and returns 0 when it
 * ends, or 2 for a missing or unknown command. The FormFix example draws the same form twice with
 * DrawForm, the second copy shifted and filled in. The ScanFix example also writes its result as a
 * PNG.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using DorreVik.WinForms.FormDirector1;
using DorreVik.WinForms.FormFix3;
using DorreVik.WinForms.ScanFix5;
using DorreVik.WinForms.SmartZone1;

namespace DorreVik.Examples
{
	/// <summary>
	/// A short example of each library: run it with the library's name as the command.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			// The command is lowercased, so "ScanFix" and "scanfix" both match; with no argument
			// it is the empty string, which falls through to the usage message.
			string command = args.Length > 0 ? args[0].ToLowerInvariant() : "";
			switch (command)
			{
				case "formdirector":
					FormDirectorExample();
					return 0;
				case "formfix":
					FormFixExample();
					return 0;
				case "scanfix":
					// An optional second argument is the output path; without it the PNG goes to
					// the temp folder.
					ScanFixExample(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "dorrevik-scanfix.png"));
					return 0;
				case "smartzone":
					SmartZoneExample();
					return 0;
				default:
					// The usage goes to standard error, and exit code 2 sets this case apart from
					// a finished example.
					Console.Error.WriteLine("usage: DorreVik.Examples formdirector|formfix|scanfix [png]|smartzone");
					return 2;
			}
		}

		/// <summary>
		/// Builds a form set with one definition, a field and a template image, saves and reads
		/// them back, and crops the field out of the template image.
		/// </summary>
		private static void FormDirectorExample()
		{
			string folder = Path.Combine(Path.GetTempPath(), "dorrevik-formdirector");
			// The folder is deleted with all its contents and made again, so files from an earlier
			// run never mix with this run's.
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			Directory.CreateDirectory(folder);
			string setFile = Path.Combine(folder, "example.frs");

			using (FormDirector director = new FormDirector())
			{
				Console.WriteLine("FormDirector: Debug " + director.Debug + ", ErrorLevel " + director.ErrorLevel +
					", EvaluationMode " + director.License.EvaluationMode);
				using (FormSetFile set = new FormSetFile(director))
				{
					set.Filename = setFile;
					set.Name = "Example set";
					set.Identification.Type = "_Customer";
					set.Identification.Content = "Example Ltd.";
					FormDefinitionFile form = (FormDefinitionFile)set.CreateNewForm();
					form.Name = "Order form";
					Field field = new Field();
					field.Name = "Amount";
					field.Location = new Rectangle(100, 60, 160, 40);
					field.Construction.Type = "_Text";
					field.Construction.Content = "digits";
					form.Fields.Add(field);
					TemplateImage template = new TemplateImage(director);
					// The page is 400 x 200 at 200 dpi. DrawRectangle with size 159 x 39 outlines
					// x 100 to 259 and y 60 to 99, which are exactly the 160 x 40 pixels of the
					// field's Location.
					using (Bitmap page = Drawing.Page(400, 200, 200, graphics =>
					{
						graphics.DrawRectangle(Pens.Black, 100, 60, 159, 39);
						graphics.FillRectangle(Brushes.Black, 20, 20, 40, 10);
					}))
					{
						// The template keeps the 1 bpp copy; the colour page is disposed when this
						// block ends.
						template.Bitmap = Drawing.Bitonal(page);
					}
					form.TemplateImages.Add(template);
					// Each file is written between Lock and Unlock, the form definition before the
					// set that holds it.
					form.Lock();
					form.Write();
					form.Unlock();
					set.Lock();
					set.Write();
					set.Unlock();
				}

				// A second FormSetFile reads the same file, so what is printed below comes from
				// disk and not from the objects built above.
				using (FormSetFile set = new FormSetFile(director))
				{
					set.Filename = setFile;
					set.Read();
					Console.WriteLine("Form set \"" + set.Name + "\", version " + set.FileVersion + ", identification " +
						set.Identification.Type + " = " + set.Identification.Content);
					foreach (FormDefinitionFile form in set.FormDefinitions)
					{
						form.Read();
						Console.WriteLine("  Form \"" + form.Name + "\" in " + form.Filename + ": " + form.Fields.Count +
							" field(s), " + form.TemplateImages.Count + " template image(s)");
						foreach (TemplateImage template in form.TemplateImages)
							Console.WriteLine("    Template image " + template.Width + "x" + template.Height + " at " +
								template.HorizontalResolution + " dpi");
						foreach (Field field in form.Fields)
						{
							Console.WriteLine("    Field \"" + field.Name + "\" at " + field.Location + ", " +
								field.Construction.Type + " = " + field.Construction.Content);
							// A template Bitmap is fetched and disposed for each field. CountBlack
							// counts every pixel of the crop, so it counts the rectangle's outline
							// that falls inside it.
							using (Bitmap template = form.TemplateImages[0].Bitmap)
							using (Bitmap clip = field.ClipBitmap(director, template))
							{
								Console.WriteLine("    Crop " + clip.Width + "x" + clip.Height + ", " +
									Drawing.CountBlack(clip, new Rectangle(Point.Empty, clip.Size)) + " black pixels");
							}
						}
					}
				}
			}
			Console.WriteLine("Files in " + folder);
		}
	
		/// <summary>
		/// Draws a blank form and a filled copy of it, shifted, with writing in its box and two
		/// marked bubbles; registers the copy to the form, aligns it, drops the box's printing out
		/// and reads the bubbles.
		/// </summary>
		private static void FormFixExample()
		{
			// These areas are in the coordinates of the unshifted form; DrawForm moves them by dx,
			// dy.
			Rectangle box = new Rectangle(40, 90, 320, 60);
			Rectangle bubbles = new Rectangle(40, 200, 240, 80);
			using (FormFix formFix = new FormFix())
			using (Bitmap blank = Drawing.Bitonal(Drawing.Page(480, 320, 150, g => DrawForm(g, box, bubbles, 0, 0))))
			using (Bitmap filled = Drawing.Bitonal(Drawing.Page(480, 320, 150, g =>
			{
				// The filled copy is printed 6 pixels right and 4 down, which gives registration
				// an offset to find.
				DrawForm(g, box, bubbles, 6, 4);
				using (Pen pen = new Pen(Color.Black, 3))
					g.DrawLines(pen, new[] { new Point(70, 130), new Point(110, 100), new Point(150, 160), new Point(200, 105), new Point(240, 125) });
				// x = 6 + 40 + 2*60 + 12 = 178 and y = 4 + 200 + 8 = 212 lie 4 pixels inside the
				// bubble of row 0, column 2 (outline at 174, 210). The next mark, at 58, 252,
				// fills row 1, column 0.
				g.FillEllipse(Brushes.Black, 6 + 40 + 2 * 60 + 12, 4 + 200 + 8, 36, 24);
				g.FillEllipse(Brushes.Black, 6 + 40 + 12, 4 + 240 + 8, 36, 24);
			})))
			using (FormModel model = new FormModel(formFix))
			using (FormImage filledImage = FormImage.FromBitmap(filled, formFix))
			{
				Dictionary<string, string> dataItems = new Dictionary<string, string>();
				model.Name = "Order form";
				// The model gets its data through these handlers. The checksum is always 1, the
				// blank form is its image, and data items are kept in the dictionary by type; an
				// unknown type reads back as the empty string.
				model.ReadChecksum += (sender, e) => e.Checksum = 1;
				model.ReadFormImage += (sender, e) => e.FormImage = FormImage.FromBitmap(blank, formFix);
				model.WriteDataItem += (sender, e) => dataItems[e.Type] = e.Content;
				model.ReadDataItem += (sender, e) => e.Content = dataItems.TryGetValue(e.Type, out string content) ? content : "";
				model.ConstructDataItems();
				model.ReleaseCachedData();
				// Only the WriteDataItem handler fills dataItems, so the keys printed here are the
				// types written to it.
				Console.WriteLine("FormModel \"" + model.Name + "\": " + model.Width + "x" + model.Height + " at " + model.HorizontalResolution +
					" dpi, data items " + string.Join(", ", dataItems.Keys));

				using (RegistrationProcessor registration = new RegistrationProcessor(formFix))
				using (RegistrationResult registered = registration.RegisterToModel(filledImage, model))
				using (FormImage aligned = registered.AlignImage(filledImage))
				using (DropOutProcessor dropOut = new DropOutProcessor(formFix))
				using (OmrProcessor omr = new OmrProcessor(formFix))
				{
					Console.WriteLine("Registration: " + registered.State);
					// The box's top-left corner, 40, 90, is black on the blank form. On the
					// aligned image that pixel shows whether the 6, 4 shift was taken out.
					using (Bitmap alignedBitmap = aligned.ToBitmap(false))
						Console.WriteLine("Aligned image " + alignedBitmap.Width + "x" + alignedBitmap.Height + ", box corner black: " +
							(alignedBitmap.GetPixel(box.X, box.Y).GetBrightness() < 0.5f));

					dropOut.Area = box;
					dropOut.DropOutMethod = DropOutMethod.DropOut;
					// The dropout reads the unaligned filled image together with the registration
					// result, not the aligned image.
					DropOutResult field = dropOut.CreateImageOfField(filledImage, registered);
					using (Bitmap fieldBitmap = field.Image.ToBitmap(false))
						Console.WriteLine("Dropout of the box: " + fieldBitmap.Width + "x" + fieldBitmap.Height + ", " +
							Drawing.CountBlack(fieldBitmap, new Rectangle(Point.Empty, fieldBitmap.Size)) + " black pixels, confidence " + field.Confidence);
					// The DropOutResult isn't in a using block, so its image is disposed here by
					// hand.
					field.Image.Dispose();

					omr.Area = bubbles;
					omr.FormModel = model;
					omr.AnalysisComparisonMethod = OmrAnalysisComparisonMethod.CompareFullImageToFormModel;
					// Two segments of four bubbles match DrawForm's two rows of four. The values
					// run A to D in column order, so the marks drawn fall on C in the first row
					// and A in the second.
					for (int i = 0; i < 2; i++)
					{
						OmrSegmentModel segment = new OmrSegmentModel();
						foreach (string value in new[] { "A", "B", "C", "D" })
							segment.Bubbles.Add(new OmrBubbleModel(value));
						omr.Segments.Add(segment);
					}
					OmrFieldResult result = omr.AnalyzeField(aligned);
					Console.WriteLine("OMR field: \"" + result.Text + "\", confidence " + result.Confidence);
				}
			}
		}

		/// <summary>
		/// The printing of the example form, moved by dx, dy: a title bar, a box to write in and
		/// two rows of four bubbles.
		/// </summary>
		private static void DrawForm(Graphics g, Rectangle box, Rectangle bubbles, int dx, int dy)
		{
			// The shift applies to everything drawn below. ResetTransform at the end keeps it from
			// reaching whatever the caller draws afterwards.
			g.TranslateTransform(dx, dy);
			g.FillRectangle(Brushes.Black, 20, 20, 440, 30);
			g.DrawLine(Pens.Black, 20, 70, 460, 70);
			using (Pen pen = new Pen(Color.Black, 2))
			{
				g.DrawRectangle(pen, box);
				for (int row = 0; row < 2; row++)
					for (int column = 0; column < 4; column++)
						g.DrawEllipse(pen, bubbles.X + column * 60 + 8, bubbles.Y + row * 40 + 6, 44, 28);
			}
			g.ResetTransform();
		}
	
		/// <summary>
		/// Draws a skewed, speckled page with a rule, despeckles and deskews it, removes the rule,
		/// rescales it and saves it as a PNG.
		/// </summary>
		private static void ScanFixExample(string png)
		{
			using (ScanFix scanFix = new ScanFix())
			using (Bitmap page = Drawing.Bitonal(Drawing.Page(850, 550, 150, g =>
			{
				// The 2.5 degree rotation is about the origin and skews only the text and the
				// rule. The transform is reset before the specks, which are drawn unrotated.
				g.RotateTransform(2.5f);
				Drawing.Text(g, 60, 80, 24, "ScanFix cleans up scanned pages.", "It deskews them, removes specks", "and lines, and much more.");
				g.FillRectangle(Brushes.Black, 60, 300, 600, 3);
				g.ResetTransform();
				// A fixed seed of 1 puts the 150 specks of 2 x 2 pixels in the same places on
				// every run.
				Random random = new Random(1);
				for (int i = 0; i < 150; i++)
					g.FillRectangle(Brushes.Black, random.Next(850), random.Next(550), 2, 2);
			})))
			{
				scanFix.FromBitmap(page);
				// The resolution is the 150 dpi that Page set, printed with no decimals.
				Console.WriteLine("Loaded " + scanFix.ImageWidth + "x" + scanFix.ImageHeight + " at " + scanFix.HorizontalResolution.ToString("0") + " dpi");
				DespeckleOptions despeckle = new DespeckleOptions();
				despeckle.MinimumSize = 3;
				Console.WriteLine("Despeckle: " + scanFix.Despeckle(despeckle).SpecksRemoved + " specks removed");
				DeskewResults deskew = scanFix.Deskew();
				Console.WriteLine("Deskew: skew " + deskew.RotationAngle.ToString("0.00") + " degrees, confidence " + deskew.Confidence);
				LineRemovalResults lines = scanFix.RemoveLines();
				Console.WriteLine("RemoveLines: " + lines.HorizontalLinesRemoved + " horizontal, " + lines.VerticalLinesRemoved + " vertical");
				Console.WriteLine("DetectBlankPage: blank " + scanFix.DetectBlankPage().IsImageBlank);
				// The last step changes the resolution, so the PNG is written at 100 dpi rather
				// than at 150.
				scanFix.Rescale(100, 100);
				using (Bitmap result = scanFix.ToBitmap())
				{
					result.Save(png, System.Drawing.Imaging.ImageFormat.Png);
					Console.WriteLine("Saved " + result.Width + "x" + result.Height + " at 100 dpi to " + png);
				}
			}
		}
	
		/// <summary>
		/// Reads a drawn line of digits and letters, and prints each character with its
		/// confidence (0 to 255) and its next best alternative.
		/// </summary>
		private static void SmartZoneExample()
		{
			using (SmartZone smartZone = new SmartZone())
			using (Bitmap line = Drawing.Bitonal(Drawing.Page(600, 80, 300, g => Drawing.Text(g, 20, 20, 36, "Invoice 4711 due 2026"))))
			{
				smartZone.Reader.CharacterSet = CharacterSet.AlphaNumeric;
				TextBlockResult block = smartZone.Reader.AnalyzeField(line);
				Console.WriteLine("Text: \"" + block.Text + "\", confidence " + block.Confidence);
				for (int i = 0; i < block.NumberTextLines; i++)
				{
					TextLineResult text = block.TextLine(i);
					for (int j = 0; j < text.NumberCharacters; j++)
					{
						CharacterResult character = text.Character(j);
						// Index 1 is read only when NumberResults is more than 1, so characters
						// with a single result print no alternative.
						Console.WriteLine("  '" + character.Text + "' " + character.Confidence + " at " + character.Area +
							(character.NumberResults > 1 ? ", else '" + character.AlternateText(1) + "'" : ""));
					}
				}
			}
		}
	}
}
