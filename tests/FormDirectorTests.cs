/*
 * Tests FormDirector's own behaviour: debug logging of worker errors, the license's evaluation
 * mode and unlock methods, and the About dialog. Each test creates and disposes its own director.
 */
using System;
using System.ComponentModel;
using System.IO;
using DorreVik.WinForms.FormDirector1;
using Xunit;

namespace DorreVik.Tests
{
	public class FormDirectorTests
	{
		[Fact]
		public void StartsAndLogsItsErrorsOnlyWhenDebugging()
		{
			string log = Path.Combine(Path.GetTempPath(), "formdirector-" + Guid.NewGuid().ToString("N") + ".log");
			using (FormDirector director = new FormDirector())
			{
				FormSetFile set = new FormSetFile(director);
				set.Filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".frs");
				// Setting DebugLogFile alone writes nothing. Only the failed Read after Debug
				// becomes true adds a line, so the file ends up with exactly one.
				director.DebugLogFile = log;
				Assert.Throws<FileNotFoundException>(() => set.Read());
				Assert.False(File.Exists(log));
				director.Debug = true;
				Assert.Throws<FileNotFoundException>(() => set.Read());
			}
			string[] lines = File.ReadAllLines(log);
			File.Delete(log);
			Assert.Equal(new[] { "WorkerOpenFileForRead: error 18040" }, lines);
		}

		[Fact]
		public void EvaluationModeReadsBackAndRejectsAnUndefinedValue()
		{
			using (FormDirector director = new FormDirector())
			{
				director.License.EvaluationMode = EvaluationMode.Timeout;
				Assert.Equal(EvaluationMode.Timeout, director.License.EvaluationMode);
				// 7 is passed as an undefined EvaluationMode value, and the setter refuses it.
				Assert.Throws<InvalidEnumArgumentException>(() => director.License.EvaluationMode = (EvaluationMode)7);
			}
		}

		[Fact]
		public void UnlocksAreRefused()
		{
			using (FormDirector director = new FormDirector())
			{
				Assert.Throws<InvalidLicenseException>(() => director.License.UnlockRuntime(1, 2, 3, 4));
				Assert.Throws<InvalidLicenseException>(() => director.License.UnlockWeb(new string('0', 40)));
			}
		}

		[Fact]
		public void AboutBoxShowsTheDialog()
		{
			using (FormDirector director = new FormDirector())
			{
				// Dialogs.Show runs the modal AboutBox, closes it once the application is idle,
				// and returns its title and logo size.
				Dialogs.Shown shown = Dialogs.Show(director.AboutBox);
				Assert.Equal("About DorreVik.WinForms.FormDirector1", shown.Title);
				Assert.Equal(new System.Drawing.Size(233, 107), shown.LogoSize);
			}
		}
	}
}
