using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.ScanFix5
{
	/// <summary>
	/// The error of a worker call; the worker fills it when a call returns 0.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal class ErrorInfo
	{
		internal int Number;
		internal string Message;
	}

	/// <summary>
	/// Level of detail of the error diagnostics.
	/// </summary>
	public enum ErrorLevel
	{
		/// <summary>Everything the worker can tell.</summary>
		Detailed = 0,
		/// <summary>Errors and warnings.</summary>
		Development = 1,
		/// <summary>Errors only.</summary>
		Production = 2
	}

	/// <summary>
	/// A color as the worker takes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RGBQUAD
	{
		internal byte rgbBlue;
		internal byte rgbGreen;
		internal byte rgbRed;
		internal byte rgbReserved;

		internal static RGBQUAD FromColor(Color color)
		{
			RGBQUAD rgb = new RGBQUAD();
			rgb.rgbRed = color.R;
			rgb.rgbGreen = color.G;
			rgb.rgbBlue = color.B;
			return rgb;
		}
	}

	/// <summary>
	/// The operations of an enhancement batch.
	/// </summary>
	public enum SF_Enhancements
	{
		AutoBinarize = 0,
		Binarize,
		CorrectInverseText,
		CorrectNegativePage,
		Deskew,
		Despeckle,
		DetectBlankPage,
		DetectBlankRectangle,
		Dilate,
		Erode,
		Flip,
		GetRectangle,
		Miror,
		Negate,
		RemoveBlobs,
		RemoveBorder,
		RemoveCombs,
		RemoveDotShading,
		RemoveLines,
		Rescale,
		Rotate,
		Shear,
		SmoothObjects,
		SmoothZoom,
		RegisterImage
	}

	/// <summary>
	/// How much a gray or color image is blurred before it is binarized.
	/// </summary>
	public enum BinarizeBlur
	{
		/// <summary>Not blurred.</summary>
		None = 0,
		/// <summary>Averaged over 3 x 3 pixels.</summary>
		Light = 1,
		/// <summary>Averaged over 5 x 5 pixels.</summary>
		Heavy = 2
	}

	/// <summary>
	/// The shape that Dilate grows black by.
	/// </summary>
	public enum SF_DILATE_LoS
	{
		/// <summary>A square of Size pixels.</summary>
		SF_DILATE_LoS_SQUARE = 0,
		/// <summary>A horizontal line of Size pixels.</summary>
		SF_DILATE_LoS_HORIZONTAL = 1,
		/// <summary>A vertical line of Size pixels.</summary>
		SF_DILATE_LoS_VERTICAL = 2
	}

	/// <summary>
	/// The shape that Erode thins black by.
	/// </summary>
	public enum SF_ERODE_LoS
	{
		/// <summary>A square of Size pixels.</summary>
		SF_ERODE_LoS_SQUARE = 0,
		/// <summary>A horizontal line of Size pixels.</summary>
		SF_ERODE_LoS_HORIZONTAL = 1,
		/// <summary>A vertical line of Size pixels.</summary>
		SF_ERODE_LoS_VERTICAL = 2
	}

	/// <summary>
	/// What CorrectInverseText does with a white-on-black area.
	/// </summary>
	public enum InverseTextType
	{
		/// <summary>The area becomes black on white.</summary>
		Invert = 0,
		/// <summary>The area becomes white.</summary>
		Remove = 1
	}

	/// <summary>
	/// Turns the errors that the worker reports into exceptions.
	/// </summary>
	internal class ErrorHandler
	{
		/// <summary>
		/// The worker's own number for an image it can't work on.
		/// </summary>
		internal const int SF_UNSUPPORTED_IMAGE = 14101;

		/// <summary>
		/// The exception to throw for an error.
		/// </summary>
		internal static ScanFixException HandleLibraryError(ErrorInfo errorInfo)
		{
			switch (errorInfo.Number)
			{
				case 14100:
				case SF_UNSUPPORTED_IMAGE:
					return new ScanFixUnsupportedImageException(errorInfo);
				default:
					return new ScanFixException(errorInfo);
			}
		}
	}

	/// <summary>
	/// Converts resolutions between pixels per meter and the units that ResolutionUnits takes.
	/// </summary>
	public class Resolution
	{
		private const float MetersPerInch = 0.0254f;

		internal Resolution(ref ScanFix scanFix)
		{
		}

		/// <summary>
		/// The length of one unit in meters: Display and Pixel are a 96 dpi screen's pixel.
		/// </summary>
		private static float MetersPerUnit(GraphicsUnit unit)
		{
			switch (unit)
			{
				case GraphicsUnit.Inch:
					return MetersPerInch;
				case GraphicsUnit.Millimeter:
					return 0.001f;
				case GraphicsUnit.Point:
					return MetersPerInch / 72;
				case GraphicsUnit.Document:
					return MetersPerInch / 300;
				case GraphicsUnit.Display:
				case GraphicsUnit.Pixel:
					return MetersPerInch / 96;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException("unit", (int)unit, typeof(GraphicsUnit));
			}
		}

		/// <summary>
		/// A resolution in pixels per meter, given in pixels per unit.
		/// </summary>
		public float FromPixelsPerMeter(GraphicsUnit unit, float pixelsPerMeter)
		{
			return pixelsPerMeter * MetersPerUnit(unit);
		}

		/// <summary>
		/// A resolution in pixels per unit, given in pixels per meter.
		/// </summary>
		public float ToPixelsPerMeter(GraphicsUnit unit, float resolution)
		{
			return resolution / MetersPerUnit(unit);
		}
	}

	/// <summary>
	/// Licensing of the ScanFix component. The unlock calls throw when the worker refuses them.
	/// </summary>
	public class License
	{
		/// <summary>
		/// The evaluation modes of the unlicensed component.
		/// </summary>
		public enum EvaluationChoice
		{
			/// <summary>A dialog tells that the component is being evaluated.</summary>
			TrialDialog = 0,
			/// <summary>The evaluation ends after a time limit.</summary>
			Timeout = 1
		}

		/// <summary>
		/// The licensed editions.
		/// </summary>
		public enum LicenseChoice
		{
			/// <summary>The standard edition.</summary>
			Standard = 0,
			/// <summary>The professional edition.</summary>
			Professional = 1
		}

		private int ScanFixId;

		internal License(int instanceId)
		{
			ScanFixId = instanceId;
		}

		/// <summary>
		/// Unlocks the control for design-time use.
		/// </summary>
		public static void UnlockControl(int code1, int code2, int code3, int code4)
		{
			WorkerImports.LoadWorkerDllFromResource();
			if (WorkerImports.WorkerUnlockControl(code1, code2, code3, code4) == 0)
				throw new ScanFixException("The unlock codes are not valid.");
		}

		/// <summary>
		/// Sets the licensed web application that ScanFix runs in.
		/// </summary>
		public void UnlockWeb(string webUnlockKey)
		{
			if (WorkerImports.WorkerSetLicensedURL(webUnlockKey) == 0)
				throw new ScanFixException("The web unlock key is not valid.");
		}

		/// <summary>
		/// Unlocks this instance for run-time use.
		/// </summary>
		public void UnlockRuntime(int code1, int code2, int code3, int code4)
		{
			if (!WorkerImports.WorkerIntegratorKey(ScanFixId, code1, code2, code3, code4))
				throw new ScanFixException("The unlock codes are not valid.");
		}

		/// <summary>
		/// Gets or sets the evaluation mode.
		/// </summary>
		public EvaluationChoice EvaluationMode
		{
			get
			{
				int mode;
				WorkerImports.WorkerGetEvalMode(ScanFixId, out mode);
				return (EvaluationChoice)mode;
			}
			set
			{
				WorkerImports.WorkerSetEvalMode(ScanFixId, value);
			}
		}

		/// <summary>
		/// Gets or sets the license edition.
		/// </summary>
		public LicenseChoice LicenseEdition
		{
			get
			{
				int edition;
				WorkerImports.WorkerGetLicenseEdition(ScanFixId, out edition);
				return (LicenseChoice)edition;
			}
			set
			{
				WorkerImports.WorkerSetLicenseEdition(ScanFixId, value);
			}
		}
	}

	/// <summary>
	/// A batch of enhancements: the options run in their order by ScanFix.ExecuteEnhancements,
	/// and the results of each step.
	/// </summary>
	public class Enhancements
	{
		private readonly ArrayList options = new ArrayList();
		private readonly ArrayList results = new ArrayList();

		/// <summary>
		/// The options of the steps, in order.
		/// </summary>
		public ArrayList Options
		{
			get { return options; }
		}

		/// <summary>
		/// The results of the steps of the last run.
		/// </summary>
		public ArrayList Results
		{
			get { return results; }
		}

		/// <summary>
		/// The batch as text.
		/// </summary>
		public string WriteToStream(ScanFix scanFix)
		{
			return scanFix.WriteToStream(this);
		}

		/// <summary>
		/// Replaces the options with the batch that the text holds.
		/// </summary>
		public void ReadFromStream(ScanFix scanFix, string stream)
		{
			scanFix.ReadFromStream(this, stream);
		}
	}
}
