using System.ComponentModel;
using DorreVik.WinForms.FormDirector1;
using Xunit;

namespace DorreVik.Tests
{
	public class FormDirectorTests
	{
		[Fact]
		public void StartsReadsBackItsSettingsAndDisposes()
		{
			using (FormDirector director = new FormDirector())
			{
				Assert.Equal(ErrorLevel.Development, director.ErrorLevel);
				director.Debug = true;
				director.DebugLogFile = "/tmp/formdirector.log";
				director.ErrorLevel = ErrorLevel.Detailed;
				Assert.True(director.Debug);
				Assert.Equal("/tmp/formdirector.log", director.DebugLogFile);
				Assert.Equal(ErrorLevel.Detailed, director.ErrorLevel);
			}
		}

		[Fact]
		public void EvaluationModeReadsBackAndRejectsAnUndefinedValue()
		{
			using (FormDirector director = new FormDirector())
			{
				director.License.EvaluationMode = EvaluationMode.Timeout;
				Assert.Equal(EvaluationMode.Timeout, director.License.EvaluationMode);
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
				Dialogs.Shown shown = Dialogs.Show(director.AboutBox);
				Assert.Equal("About DorreVik.WinForms.FormDirector1", shown.Title);
				Assert.Equal(new System.Drawing.Size(233, 107), shown.LogoSize);
			}
		}
	}
}
