using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.ScanFix5
{
	// What each operation found. A class that the worker fills has sequential layout, and its
	// fields are the worker's record.

	/// <summary>Results of Deskew.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DeskewResults
	{
		private double rotationAngle;
		private int confidence;

		/// <summary>The skew found, in degrees.</summary>
		public double RotationAngle { get { return rotationAngle; } }
		/// <summary>How sure the measurement is, 0 to 100.</summary>
		public int Confidence { get { return confidence; } }
	}

	/// <summary>Results of Despeckle.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DespeckleResults
	{
		private int specksRemoved;

		/// <summary>The specks removed.</summary>
		public int SpecksRemoved { get { return specksRemoved; } }
	}

	/// <summary>Results of RemoveLines.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class LineRemovalResults
	{
		private int horizontalLinesRemoved;
		private int verticalLinesRemoved;

		/// <summary>The horizontal lines removed.</summary>
		public int HorizontalLinesRemoved { get { return horizontalLinesRemoved; } }
		/// <summary>The vertical lines removed.</summary>
		public int VerticalLinesRemoved { get { return verticalLinesRemoved; } }
	}

	/// <summary>Results of DetectBlankPage.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BlankPageDetectResults
	{
		private bool isImageBlank;

		/// <summary>Whether the page is blank.</summary>
		public bool IsImageBlank { get { return isImageBlank; } }
	}

	/// <summary>Results of DetectBlankRectangle.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BlankRectangleDetectResults
	{
		private bool isImageBlank;

		/// <summary>Whether the rectangle is blank.</summary>
		public bool IsImageBlank { get { return isImageBlank; } }
	}

	/// <summary>Results of CorrectNegativePage.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class NegativeCorrectionResults
	{
		private bool isImageNegative;
		private int confidence;

		/// <summary>Whether the page was negative, and so was inverted.</summary>
		public bool IsImageNegative { get { return isImageNegative; } }
		/// <summary>How sure it is that the page is negative, 0 to 100.</summary>
		public int Confidence { get { return confidence; } }
	}

	/// <summary>Results of RemoveBlobs.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BlobRemovalResults
	{
		private int countOfBlobsRemoved;

		/// <summary>The blobs removed.</summary>
		public int CountOfBlobsRemoved { get { return countOfBlobsRemoved; } }
	}

	/// <summary>Results of RemoveDotShading.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DotShadingRemovalResults
	{
		private int areasFound;
		private int dotsRemoved;

		/// <summary>The shaded areas found.</summary>
		public int AreasFound { get { return areasFound; } }
		/// <summary>The dots removed.</summary>
		public int DotsRemoved { get { return dotsRemoved; } }
	}

	/// <summary>Results of CorrectInverseText.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class InverseTextResults
	{
		private int areasCorrected;

		/// <summary>The white-on-black areas corrected.</summary>
		public int AreasCorrected { get { return areasCorrected; } }
	}

	/// <summary>Results of RemoveBorder.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BorderRemovalResults
	{
		private int pageX, pageY, pageWidth, pageHeight;
		private int confidence;

		/// <summary>Where the page was found in the image.</summary>
		public Rectangle PageArea { get { return new Rectangle(pageX, pageY, pageWidth, pageHeight); } }
		/// <summary>How sure it is that the border is one, 0 to 100.</summary>
		public int Confidence { get { return confidence; } }
	}

	/// <summary>Results of RemoveCombs.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class CombRemovalResults
	{
		private int combsRemoved;
		private int confidence;

		/// <summary>The combs removed.</summary>
		public int CombsRemoved { get { return combsRemoved; } }
		/// <summary>The share, in percent, of the teeth found on the best comb.</summary>
		public int Confidence { get { return confidence; } }
	}

	/// <summary>Results of RegisterImage.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class ImageRegistrationResults
	{
		private int horizontalShift;
		private int verticalShift;

		/// <summary>How far the image was moved to the right, in pixels.</summary>
		public int HorizontalShift { get { return horizontalShift; } }
		/// <summary>How far the image was moved down, in pixels.</summary>
		public int VerticalShift { get { return verticalShift; } }
	}

	/// <summary>Results of AutoBinarize; it has none.</summary>
	public class AutoBinarizeResults
	{
	}

	/// <summary>Results of Binarize; it has none.</summary>
	public class BinarizeResults
	{
	}

	/// <summary>Results of Dilate; it has none.</summary>
	public class DilateResults
	{
	}

	/// <summary>Results of Erode; it has none.</summary>
	public class ErodeResults
	{
	}

	/// <summary>Results of Flip; it has none.</summary>
	public class FlipResults
	{
	}

	/// <summary>Results of GetRectangle; it has none.</summary>
	public class GetRectangleResults
	{
	}

	/// <summary>Results of Mirror; it has none.</summary>
	public class MirrorResults
	{
	}

	/// <summary>Results of Negate; it has none.</summary>
	public class NegateResults
	{
	}

	/// <summary>Results of Rescale; it has none.</summary>
	public class RescaleResults
	{
	}

	/// <summary>Results of Rotate; it has none.</summary>
	public class RotateResults
	{
	}

	/// <summary>Results of Shear; it has none.</summary>
	public class ShearResults
	{
	}

	/// <summary>Results of SmoothObjects; it has none.</summary>
	public class SmoothObjectsResults
	{
	}

	/// <summary>Results of SmoothZoom; it has none.</summary>
	public class SmoothZoomResults
	{
	}
}
