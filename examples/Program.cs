using System;
using System.Drawing;
using System.IO;
using DorreVik.WinForms.FormDirector1;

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
			string command = args.Length > 0 ? args[0].ToLowerInvariant() : "";
			switch (command)
			{
				case "formdirector":
					FormDirectorExample();
					return 0;
				default:
					Console.Error.WriteLine("usage: DorreVik.Examples formdirector");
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
					using (Bitmap page = Drawing.Page(400, 200, 200, graphics =>
					{
						graphics.DrawRectangle(Pens.Black, 100, 60, 159, 39);
						graphics.FillRectangle(Brushes.Black, 20, 20, 40, 10);
					}))
					{
						template.Bitmap = Drawing.Bitonal(page);
					}
					form.TemplateImages.Add(template);
					form.Lock();
					form.Write();
					form.Unlock();
					set.Lock();
					set.Write();
					set.Unlock();
				}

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
	}
}
