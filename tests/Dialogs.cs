using System.Drawing;
using System.Reflection;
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
			internal string WorkerInfo;
			internal PictureBox Logo;
		}

		/// <summary>
		/// Shows the dialog and, before closing it, clicks its logo with the given buttons.
		/// </summary>
		internal static Shown Show(System.Action showDialog, params MouseButtons[] logoClicks)
		{
			Shown shown = null;
			System.EventHandler close = (sender, e) =>
			{
				foreach (Form form in Application.OpenForms)
				{
					if (!form.Visible)
						continue;
					shown = new Shown { Title = form.Text };
					shown.WorkerInfo = form.GetType().GetProperty("WorkerInfo")?.GetValue(form) as string;
					Collect(form, shown);
					try
					{
						foreach (MouseButtons button in logoClicks)
							typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
								.Invoke(shown.Logo, new object[] { new MouseEventArgs(button, 1, 5, 5, 0) });
					}
					finally
					{
						form.Close();
					}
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
				{
					shown.Logo = picture;
					shown.LogoSize = picture.Image.Size;
				}
				Collect(child, shown);
			}
		}
	}
}
