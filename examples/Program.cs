using System;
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

		private static void FormDirectorExample()
		{
			using (FormDirector director = new FormDirector())
			{
				Console.WriteLine("Debug:          " + director.Debug);
				Console.WriteLine("DebugLogFile:   \"" + director.DebugLogFile + "\"");
				Console.WriteLine("ErrorLevel:     " + director.ErrorLevel);
				Console.WriteLine("EvaluationMode: " + director.License.EvaluationMode);
			}
		}
	}
}
