using System;
using System.Runtime.InteropServices;

#nullable disable

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// The level of error that the Form Director component reports.
	/// </summary>
	public enum ErrorLevel
	{
		/// <summary>
		/// Errors only.
		/// </summary>
		Production = 0,
		/// <summary>
		/// Errors and warnings; the default.
		/// </summary>
		Development = 1,
		/// <summary>
		/// Errors, warnings and detailed diagnostics.
		/// </summary>
		Detailed = 2
	}

	/// <summary>
	/// The evaluation mode of the unlicensed component.
	/// </summary>
	public enum EvaluationMode
	{
		/// <summary>
		/// The evaluation runs without a time limit being shown.
		/// </summary>
		Automatic = 0,
		/// <summary>
		/// The evaluation ends after a time limit.
		/// </summary>
		Timeout = 1
	}

	/// <summary>
	/// A color table entry, as the worker reads it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RGBQUAD
	{
		internal byte rgbBlue;
		internal byte rgbGreen;
		internal byte rgbRed;
		internal byte rgbReserved;
	}

	/// <summary>
	/// The locked pixels of a bitonal bitmap, as the worker reads them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct BitmapInfo
	{
		internal int bpp;
		internal int planes;
		internal int stride;
		internal float xres;
		internal float yres;
		internal int width;
		internal int height;
		internal int zeroColor;
		internal IntPtr buf;
		internal int nColors;
	}
}
