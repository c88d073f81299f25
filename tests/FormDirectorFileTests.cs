/*
 * Tests reading and writing of form set (.frs) and form definition (.frd) files through a
 * FormDirector. Each test either writes XML text and reads it back, or builds objects in memory,
 * writes them, and reads them again, asserting on the parsed members. Every test instance gets its
 * own temporary folder and director: the constructor creates them and Dispose removes them, so
 * relative form filenames resolve inside that folder. Writing needs Lock first and Unlock after,
 * while reading does not. Failures are checked by exception type, and for a wrong kind or version
 * also by the exception's Number.
 */
using System;
using System.Drawing;
using System.IO;
using DorreVik.Examples;
using DorreVik.WinForms.FormDirector1;
using Xunit;

namespace DorreVik.Tests
{
	/// <summary>
	/// Form set and form definition files, read and written through the worker.
	/// </summary>
	public class FormDirectorFileTests : IDisposable
	{
		/// <summary>
		/// A fresh GUID in "N" format (32 hex digits, no hyphens) gives each test instance its own
		/// folder, so tests do not see each other's files.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "dorrevik-tests-" + Guid.NewGuid().ToString("N"));
		private readonly FormDirector director = new FormDirector();

		public FormDirectorFileTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			director.Dispose();
			// The director is disposed first, then the recursive delete (true) removes the folder
			// together with every file the test left in it.
			Directory.Delete(folder, true);
		}

		private string WriteFile(string name, string text)
		{
			string path = Path.Combine(folder, name);
			// Tests pass only the root element because this prefix adds the XML declaration.
			// File.WriteAllText writes UTF-8 without a byte order mark, which matches the declared
			// encoding.
			File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + text);
			return path;
		}

		/// <summary>
		/// Builds an entry for the Operations and OtherDataItems collections, which can be indexed
		/// by Type or by position.
		/// </summary>
		private static DataItem Item(string type, string content)
		{
			DataItem item = new DataItem();
			item.Type = type;
			item.Content = content;
			return item;
		}

		/// <summary>
		/// Filename must be set before Read. The caller owns the returned set and disposes it with
		/// using.
		/// </summary>
		private FormSetFile ReadSet(string path)
		{
			FormSetFile set = new FormSetFile(director);
			set.Filename = path;
			set.Read();
			return set;
		}

		/// <summary>
		/// A form definition needs a parent set. This set gets a path inside the test folder but is
		/// not written here, and the form's Filename is the full path passed in.
		/// </summary>
		private FormDefinitionFile ReadForm(string path)
		{
			FormSetFile set = new FormSetFile(director);
			set.Filename = Path.Combine(folder, "unsaved.frs");
			FormDefinitionFile form = new FormDefinitionFile(set);
			form.Filename = path;
			form.Read();
			return form;
		}

		[Fact]
		public void ReadsAFormSetFile()
		{
			// The &amp; entity checks that the name is decoded on read. The second OtherDataItem
			// has an empty type and empty content, so the count of 2 shows that an empty item is
			// kept.
			string path = WriteFile("set.frs",
				"<FormSet version=\"1.0\" name=\"Claims &amp; orders\">\n" +
				"  <FormDefinitions><FormDefinition filename=\"claim.frd\"/><FormDefinition filename=\"order.frd\"/></FormDefinitions>\n" +
				"  <Operations><Operation type=\"_Sort\">by date</Operation></Operations>\n" +
				"  <Identification type=\"_Barcode\">top left</Identification>\n" +
				"  <OtherDataItems><OtherDataItem type=\"ROC_WORDS\">one two</OtherDataItem><OtherDataItem type=\"\"></OtherDataItem></OtherDataItems>\n" +
				"</FormSet>\n");
			using (FormSetFile set = ReadSet(path))
			{
				Assert.Equal("Claims & orders", set.Name);
				Assert.Equal(1.0, set.FileVersion);
				// Definitions keep their file order, and Filename holds the name exactly as
				// written in the file, relative to the set.
				Assert.Equal(new[] { "claim.frd", "order.frd" }, new[] { ((FormDefinitionFile)set.FormDefinitions[0]).Filename, ((FormDefinitionFile)set.FormDefinitions[1]).Filename });
				Assert.Equal("_Barcode", set.Identification.Type);
				Assert.Equal("top left", set.Identification.Content);
				Assert.Equal("by date", set.Operations["_Sort"].Content);
				Assert.Equal(2, set.OtherDataItems.Count);
				Assert.Equal("one two", set.OtherDataItems["ROC_WORDS"].Content);
				// Index 1 is positional because its Type is empty, so the item cannot be reached
				// by a type key.
				Assert.Equal("", set.OtherDataItems[1].Content);
				// A set that has just been read reports no unsaved changes.
				Assert.False(set.HasChanged);
			}
		}

		[Fact]
		public void SavesAFormSetFileThatReadsBackTheSame()
		{
			string path = Path.Combine(folder, "saved.frs");
			int hash;
			using (FormSetFile set = new FormSetFile(director))
			{
				set.Filename = path;
				// A newline, quotes and angle brackets must be escaped on write and restored on
				// read. The content at 172 checks that leading and trailing spaces survive.
				set.Name = "Line\nbreak \"quoted\" <set>";
				set.Identification.Type = "_Id";
				set.Identification.Content = "  spaced  ";
				set.Operations.Add(Item("_Op", "a & b"));
				set.OtherDataItems.Add(Item("", ""));
				FormDefinitionFile form = new FormDefinitionFile(set);
				form.Filename = "first.frd";
				set.FormDefinitions.Add(form);
				// Write without a prior Lock throws FileNotLockedException. Lock works on the
				// current Filename, which is set before it.
				Assert.Throws<FileNotLockedException>(() => set.Write());
				set.Lock();
				set.Write();
				set.Unlock();
				// The hash is taken after writing and compared with the hash of the re-read set at
				// 189. This covers members the test does not assert one by one, such as the "a &
				// b" operation and the empty item.
				hash = set.GetHashCode();
			}
			using (FormSetFile set = ReadSet(path))
			{
				Assert.Equal("Line\nbreak \"quoted\" <set>", set.Name);
				Assert.Equal("  spaced  ", set.Identification.Content);
				Assert.Equal("first.frd", ((FormDefinitionFile)set.FormDefinitions[0]).Filename);
				Assert.Equal(hash, set.GetHashCode());
			}
		}

		[Fact]
		public void ALockedFileCannotBeLockedByAnotherHolder()
		{
			string path = Path.Combine(folder, "locked.frs");
			using (FormSetFile first = new FormSetFile(director))
			using (FormSetFile second = new FormSetFile(director))
			{
				// Both holders point at the same path. While one holder has locked it, the other's
				// Lock fails, and the locked holder also may not change its Filename (203).
				first.Filename = second.Filename = path;
				first.Lock();
				Assert.Throws<FileAlreadyLockedException>(() => second.Lock());
				Assert.Throws<FileAlreadyLockedException>(() => first.Filename = "other.frs");
				first.Unlock();
				// Once the first holder has unlocked, the path is free and the second holder can
				// lock it.
				second.Lock();
				Assert.True(second.IsLocked);
			}
		}

		[Fact]
		public void CreatesANewFormWithAFreeFileName()
		{
			// An empty page1.xml already exists, so the first new name is page2.xml. The first
			// form is never written to disk, yet the second gets page3.xml, so the test expects
			// names held by forms already in the set to be skipped as well.
			File.WriteAllText(Path.Combine(folder, "page1.xml"), "");
			using (FormSetFile set = new FormSetFile(director))
			{
				set.Filename = Path.Combine(folder, "new.frs");
				set.NewFormFilenamePrefix = "page";
				set.NewFormFilenameSuffix = ".xml";
				FormDefinitionFile first = (FormDefinitionFile)set.CreateNewForm();
				FormDefinitionFile second = (FormDefinitionFile)set.CreateNewForm();
				Assert.Equal("page2.xml", first.Filename);
				Assert.Equal("page3.xml", second.Filename);
				Assert.Equal(2, set.FormDefinitions.Count);
				Assert.Same(second, set.FormDefinitions[1]);
				// Filename stays relative (prefix + number + suffix), while FullPath joins it to
				// the folder of the set file.
				Assert.Equal(Path.Combine(folder, "page2.xml"), first.FullPath);
			}
		}

		[Fact]
		public void ReadsAFormDefinitionOfASet()
		{
			// The form has a field with a construction, operations and items, a second field with
			// an empty construction type and no operations, an empty TemplateImages element, and
			// form-level entries.
			WriteFile("claim.frd",
				"<Form version=\"1.0\" name=\"Claim\">\n" +
				"  <Fields>\n" +
				"    <Field name=\"Amount\" x=\"10\" y=\"20\" width=\"300\" height=\"40\">\n" +
				"      <Construction type=\"_Box\">comb</Construction>\n" +
				"      <Operations><Operation type=\"_Ocr\">digits</Operation></Operations>\n" +
				"      <OtherDataItems><OtherDataItem type=\"_Note\">n</OtherDataItem></OtherDataItems>\n" +
				"    </Field>\n" +
				"    <Field name=\"Date\" x=\"5\" y=\"6\" width=\"7\" height=\"8\"><Construction type=\"\"></Construction></Field>\n" +
				"  </Fields>\n" +
				"  <TemplateImages></TemplateImages>\n" +
				"  <Operations><Operation type=\"_Deskew\">on</Operation></Operations>\n" +
				"  <OtherDataItems><OtherDataItem type=\"CONFUSION_MAP\">0=O</OtherDataItem></OtherDataItems>\n" +
				"</Form>\n");
			string setPath = WriteFile("set.frs",
				"<FormSet version=\"1.0\" name=\"Set\"><FormDefinitions><FormDefinition filename=\"claim.frd\"/></FormDefinitions></FormSet>");
			using (FormSetFile set = ReadSet(setPath))
			{
				FormDefinitionFile form = (FormDefinitionFile)set.FormDefinitions[0];
				// A form listed in a set resolves its relative filename against the folder of the
				// set file, so claim.frd beside set.frs is found.
				Assert.Equal(Path.Combine(folder, "claim.frd"), form.FullPath);
				// Reading the set loads only the filenames of its forms, and each form's contents
				// are loaded by its own Read.
				form.Read();
				Assert.Equal("Claim", form.Name);
				Assert.Equal(1.0, form.FileVersion);
				Assert.Equal(2, form.Fields.Count);
				Field amount = form.Fields["Amount"];
				// The x, y, width and height attributes (10, 20, 300, 40) become Location.
				Assert.Equal(new Rectangle(10, 20, 300, 40), amount.Location);
				Assert.Equal("comb", amount.Construction.Content);
				Assert.Equal("digits", amount.Operations["_Ocr"].Content);
				Assert.Equal("n", amount.OtherDataItems["_Note"].Content);
				Assert.Equal(new Rectangle(5, 6, 7, 8), form.Fields["Date"].Location);
				Assert.Empty(form.Fields["Date"].Operations);
				Assert.Empty(form.TemplateImages);
				Assert.Equal("on", form.Operations["_Deskew"].Content);
				Assert.Equal("0=O", form.OtherDataItems["CONFUSION_MAP"].Content);
				Assert.False(form.HasChanged);
			}
		}

		[Fact]
		public void SavesAFormDefinitionWithFieldsAndTemplateImages()
		{
			string path;
			int hash;
			using (FormSetFile set = new FormSetFile(director))
			{
				set.Filename = Path.Combine(folder, "set.frs");
				// Only the returned FullPath is used later, so the test does not depend on the
				// default naming of new forms.
				FormDefinitionFile form = (FormDefinitionFile)set.CreateNewForm();
				path = form.FullPath;
				form.Name = "Order";
				Field field = new Field();
				field.Name = "Total";
				field.Location = new Rectangle(3, 4, 50, 20);
				field.Construction.Type = "_Box";
				field.Operations.Add(Item("_Ocr", "digits"));
				form.Fields.Add(field);
				Field empty = new Field();
				empty.Name = "";
				// A field with an empty name is still kept and reads back at index 1, so it is
				// reachable by position.
				form.Fields.Add(empty);
				TemplateImage template = new TemplateImage(director);
				template.Type = "_Front";
				// The page is converted with Drawing.Bitonal because template images accept only
				// bitonal input, as OnlyBitonalImagesAreTaken checks.
				using (Bitmap page = Drawing.Page(64, 32, 150, g => g.FillEllipse(Brushes.Black, 8, 4, 30, 20)))
					template.Bitmap = Drawing.Bitonal(page);
				form.TemplateImages.Add(template);
				form.Operations.Add(Item("_Op", "x"));
				form.Lock();
				form.Write();
				form.Unlock();
				hash = form.GetHashCode();
			}
			using (FormDefinitionFile form = ReadForm(path))
			{
				Assert.Equal("Order", form.Name);
				Assert.Equal(2, form.Fields.Count);
				Assert.Equal("", form.Fields[1].Name);
				// A width of 64 and a resolution of 150 read back, which shows that the image and
				// its dpi are stored in the file.
				Assert.Equal(64, form.TemplateImages["_Front"].Width);
				Assert.Equal(150f, form.TemplateImages["_Front"].HorizontalResolution);
				Assert.Equal(hash, form.GetHashCode());
			}
		}

		/// <summary>
		/// Each row holds a file name, the file text and the expected error Number. The first row
		/// is a Form root read as a set, and the second is a form with version "3" read as a form
		/// definition.
		/// </summary>
		[Theory]
		[InlineData("set.frs", "<Form version=\"1.0\" name=\"\"/>", 18024)]
		[InlineData("form.frd", "<Form version=\"3\"/>", 18013)]
		public void ReadingAFileOfTheWrongKindOrVersionIsRefused(string name, string text, int number)
		{
			string path = WriteFile(name, text);
			// The name chooses both the reader and the type of exception that is expected.
			if (name == "set.frs")
				Assert.Equal(number, Assert.Throws<FormSetReadException>(() => ReadSet(path)).Number);
			else
				Assert.Equal(number, Assert.Throws<FormDefinitionReadException>(() => ReadForm(path)).Number);
		}

		[Fact]
		public void ReadingAMissingOrBrokenFileIsRefused()
		{
			// Four failures map to four exception types: a missing file, a missing folder, an
			// empty filename, and XML whose root is never closed.
			Assert.Throws<FileNotFoundException>(() => ReadSet(Path.Combine(folder, "missing.frs")));
			Assert.Throws<PathNotFoundException>(() => ReadSet(Path.Combine(folder, "no-folder", "missing.frs")));
			Assert.Throws<InvalidFilenameException>(() => ReadSet(""));
			Assert.Throws<InvalidFileFormatException>(() => ReadSet(WriteFile("broken.frs", "<FormSet version=\"1.0\">")));
		}
	}
}
