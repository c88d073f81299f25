using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorreVik.Tests
{
	/// <summary>
	/// Shows a component's modal dialog, closes it once it is up, and tells what was shown.
	/// </summary>
	internal static class Dialogs
	{
		internal sealed class Shown
		{
			internal string Title;
			internal Size LogoSize;
			internal List<string> Texts = new List<string>();
		}

		internal static Shown Show(System.Action showDialog)
		{
			Shown shown = null;
			System.EventHandler close = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!form.Visible)
						continue;
					shown = new Shown { Title = form.Text };
					Collect(form, shown);
					form.Close();
					break;
				}
			};
			Application.Idle += close;
			try
			{
				showDialog();
			}
			finally
			{
				Application.Idle -= close;
			}
			return shown;
		}

		private static void Collect(Control control, Shown shown)
		{
			foreach (Control child in control.Controls)
			{
				if (child is PictureBox picture && picture.Image != null)
					shown.LogoSize = picture.Image.Size;
				if (!string.IsNullOrEmpty(child.Text))
					shown.Texts.Add(child.Text);
				Collect(child, shown);
			}
		}
	}
}
