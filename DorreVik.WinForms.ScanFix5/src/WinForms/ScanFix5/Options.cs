using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.ScanFix5
{
	// The options of each operation. A class that goes to the worker as it is has sequential
	// layout, and its fields are the worker's record; the others go through an Internal* class
	// that holds their record. The defaults suit a 300 dpi page.

	/// <summary>
	/// Options of Deskew.
	/// </summary>
	public class DeskewOptions
	{
		private double maximumAcceptableAngle = 10;
		private int minimumConfidence = 30;
		private Color padColor = Color.White;
		private bool maintainOriginalSize = true;
		private int quality = 80;

		public DeskewOptions()
		{
		}

		public DeskewOptions(double maximumAcceptableAngle, int minimumConfidence, Color padColor, bool maintainOriginalSize, int quality)
		{
			this.maximumAcceptableAngle = maximumAcceptableAngle;
			this.minimumConfidence = minimumConfidence;
			this.padColor = padColor;
			this.maintainOriginalSize = maintainOriginalSize;
			this.quality = quality;
		}

		/// <summary>The largest skew, in degrees, that is corrected.</summary>
		public double MaximumAcceptableAngle { get { return maximumAcceptableAngle; } set { maximumAcceptableAngle = value; } }
		/// <summary>Below this confidence (0 to 100) in the measured skew the page stays as it is.</summary>
		public int MinimumConfidence { get { return minimumConfidence; } set { minimumConfidence = value; } }
		/// <summary>The color of the area that rotation brings in.</summary>
		public Color PadColor { get { return padColor; } set { padColor = value; } }
		/// <summary>Whether the page keeps its size, or grows to hold all of the rotated page.</summary>
		public bool MaintainOriginalSize { get { return maintainOriginalSize; } set { maintainOriginalSize = value; } }
		/// <summary>0 to 100: from 50 on, the rotation is smoother and slower.</summary>
		public int Quality { get { return quality; } set { quality = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalDeskewOptions
	{
		internal double maximumAcceptableAngle;
		internal int minimumConfidence;
		internal RGBQUAD padColor;
		internal bool maintainOriginalSize;
		internal int quality;

		internal static InternalDeskewOptions FromExternalOptions(DeskewOptions options)
		{
			InternalDeskewOptions worker = new InternalDeskewOptions();
			worker.maximumAcceptableAngle = options.MaximumAcceptableAngle;
			worker.minimumConfidence = options.MinimumConfidence;
			worker.padColor = RGBQUAD.FromColor(options.PadColor);
			worker.maintainOriginalSize = options.MaintainOriginalSize;
			worker.quality = options.Quality;
			return worker;
		}
	}

	/// <summary>
	/// Options of Despeckle.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DespeckleOptions
	{
		private int minimumSize = 0;

		/// <summary>Specks narrower and lower than this many pixels are removed; 0 takes a size from the image's size.</summary>
		public int MinimumSize { get { return minimumSize; } set { minimumSize = value; } }
	}

	/// <summary>
	/// Options of RemoveLines.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class LineRemovalOptions
	{
		private int horizontalLineLength = 150;
		private int verticalLineLength = 150;
		private bool removeHorizontalLines = true;
		private bool removeVerticalLines = true;

		/// <summary>The shortest horizontal line, in pixels, that is removed.</summary>
		public int HorizontalLineLength { get { return horizontalLineLength; } set { horizontalLineLength = value; } }
		/// <summary>The shortest vertical line, in pixels, that is removed.</summary>
		public int VerticalLineLength { get { return verticalLineLength; } set { verticalLineLength = value; } }
		/// <summary>Whether horizontal lines are removed.</summary>
		public bool RemoveHorizontalLines { get { return removeHorizontalLines; } set { removeHorizontalLines = value; } }
		/// <summary>Whether vertical lines are removed.</summary>
		public bool RemoveVerticalLines { get { return removeVerticalLines; } set { removeVerticalLines = value; } }
	}

	/// <summary>
	/// Options of Rotate in an enhancement batch.
	/// </summary>
	public class RotateOptions
	{
		private double rotateAngle = 0;
		private Color padColor = Color.White;

		public RotateOptions()
		{
		}

		public RotateOptions(double rotateAngle, Color padColor)
		{
			this.rotateAngle = rotateAngle;
			this.padColor = padColor;
		}

		/// <summary>The angle, in degrees, to turn the image by.</summary>
		public double RotateAngle { get { return rotateAngle; } set { rotateAngle = value; } }
		/// <summary>The color of the area that rotation brings in.</summary>
		public Color PadColor { get { return padColor; } set { padColor = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalRotateOptions
	{
		internal double rotateAngle;
		internal RGBQUAD padColor;

		internal static InternalRotateOptions FromExternalOptions(RotateOptions options)
		{
			InternalRotateOptions worker = new InternalRotateOptions();
			worker.rotateAngle = options.RotateAngle;
			worker.padColor = RGBQUAD.FromColor(options.PadColor);
			return worker;
		}
	}

	/// <summary>
	/// Options of Shear in an enhancement batch.
	/// </summary>
	public class ShearOptions
	{
		private double shearAngle = 0;
		private Color padColor = Color.White;

		public ShearOptions()
		{
		}

		public ShearOptions(double shearAngle, Color padColor)
		{
			this.shearAngle = shearAngle;
			this.padColor = padColor;
		}

		/// <summary>The angle, in degrees clockwise, to shear the image by.</summary>
		public double ShearAngle { get { return shearAngle; } set { shearAngle = value; } }
		/// <summary>The color of the area that shearing brings in.</summary>
		public Color PadColor { get { return padColor; } set { padColor = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalShearOptions
	{
		internal double shearAngle;
		internal RGBQUAD padColor;

		internal static InternalShearOptions FromExternalOptions(ShearOptions options)
		{
			InternalShearOptions worker = new InternalShearOptions();
			worker.shearAngle = options.ShearAngle;
			worker.padColor = RGBQUAD.FromColor(options.PadColor);
			return worker;
		}
	}

	/// <summary>
	/// Options of Dilate.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DilateOptions
	{
		private SF_DILATE_LoS los = SF_DILATE_LoS.SF_DILATE_LoS_SQUARE;
		private int size = 3;

		/// <summary>The shape that black grows by.</summary>
		public SF_DILATE_LoS LoS { get { return los; } set { los = value; } }
		/// <summary>The size of the shape in pixels.</summary>
		public int Size { get { return size; } set { size = value; } }
	}

	/// <summary>
	/// Options of Erode.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class ErodeOptions
	{
		private SF_ERODE_LoS los = SF_ERODE_LoS.SF_ERODE_LoS_SQUARE;
		private int size = 3;

		/// <summary>The shape that black thins by.</summary>
		public SF_ERODE_LoS LoS { get { return los; } set { los = value; } }
		/// <summary>The size of the shape in pixels.</summary>
		public int Size { get { return size; } set { size = value; } }
	}

	/// <summary>
	/// Options of GetRectangle in an enhancement batch.
	/// </summary>
	public class GetRectangleOptions
	{
		private Rectangle area = Rectangle.Empty;
		private Color padColor = Color.White;
		private bool allowPadding = false;

		public GetRectangleOptions()
		{
		}

		public GetRectangleOptions(Rectangle area, Color padColor, bool allowPadding)
		{
			this.area = area;
			this.padColor = padColor;
			this.allowPadding = allowPadding;
		}

		/// <summary>The part of the image to keep.</summary>
		public Rectangle Area { get { return area; } set { area = value; } }
		/// <summary>The color of any of the area that lies outside the image.</summary>
		public Color PadColor { get { return padColor; } set { padColor = value; } }
		/// <summary>Whether the result is the whole area, padded, or only its part inside the image.</summary>
		public bool AllowPadding { get { return allowPadding; } set { allowPadding = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalGetRectangleOptions
	{
		internal int x, y, width, height;
		internal RGBQUAD padColor;
		internal bool allowPadding;

		internal static InternalGetRectangleOptions FromExternalOptions(GetRectangleOptions options)
		{
			InternalGetRectangleOptions worker = new InternalGetRectangleOptions();
			worker.x = options.Area.X;
			worker.y = options.Area.Y;
			worker.width = options.Area.Width;
			worker.height = options.Area.Height;
			worker.padColor = RGBQUAD.FromColor(options.PadColor);
			worker.allowPadding = options.AllowPadding;
			return worker;
		}
	}

	/// <summary>
	/// Options of DetectBlankPage.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class BlankPageDetectOptions
	{
		private bool ignoreBorder = true;
		private int minimumObjectDimension = 10;
		private int gapFill = 5;

		/// <summary>Whether a margin of a twentieth of each side is left out, where scanner borders lie.</summary>
		public bool IgnoreBorder { get { return ignoreBorder; } set { ignoreBorder = value; } }
		/// <summary>Objects narrower and lower than this many pixels don't count.</summary>
		public int MinimumObjectDimension { get { return minimumObjectDimension; } set { minimumObjectDimension = value; } }
		/// <summary>Objects closer than this many pixels are taken together.</summary>
		public int GapFill { get { return gapFill; } set { gapFill = value; } }
	}

	/// <summary>
	/// Options of DetectBlankRectangle.
	/// </summary>
	public class BlankRectangleDetectOptions
	{
		private int leftX, topY, width, height;
		private bool ignoreBorder = false;
		private int minimumObjectDimension = 10;
		private int gapFill = 5;

		public BlankRectangleDetectOptions()
		{
		}

		public BlankRectangleDetectOptions(Rectangle area, bool ignoreBorder, int minimumObjectDimension, int gapFill)
		{
			this.leftX = area.X;
			this.topY = area.Y;
			this.width = area.Width;
			this.height = area.Height;
			this.ignoreBorder = ignoreBorder;
			this.minimumObjectDimension = minimumObjectDimension;
			this.gapFill = gapFill;
		}

		/// <summary>The left of the rectangle.</summary>
		public int LeftX { get { return leftX; } set { leftX = value; } }
		/// <summary>The top of the rectangle.</summary>
		public int TopY { get { return topY; } set { topY = value; } }
		/// <summary>The width of the rectangle.</summary>
		public int Width { get { return width; } set { width = value; } }
		/// <summary>The height of the rectangle.</summary>
		public int Height { get { return height; } set { height = value; } }
		/// <summary>Whether a margin of a twentieth of each side of the rectangle is left out.</summary>
		public bool IgnoreBorder { get { return ignoreBorder; } set { ignoreBorder = value; } }
		/// <summary>Objects narrower and lower than this many pixels don't count.</summary>
		public int MinimumObjectDimension { get { return minimumObjectDimension; } set { minimumObjectDimension = value; } }
		/// <summary>Objects closer than this many pixels are taken together.</summary>
		public int GapFill { get { return gapFill; } set { gapFill = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalBlankRectangleDetectOptions
	{
		internal int x, y, width, height;
		internal bool ignoreBorder;
		internal int minimumObjectDimension;
		internal int gapFill;

		internal static InternalBlankRectangleDetectOptions FromExternalOptions(BlankRectangleDetectOptions options)
		{
			InternalBlankRectangleDetectOptions worker = new InternalBlankRectangleDetectOptions();
			worker.x = options.LeftX;
			worker.y = options.TopY;
			worker.width = options.Width;
			worker.height = options.Height;
			worker.ignoreBorder = options.IgnoreBorder;
			worker.minimumObjectDimension = options.MinimumObjectDimension;
			worker.gapFill = options.GapFill;
			return worker;
		}
	}

	/// <summary>
	/// Options of CorrectNegativePage.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class NegativeCorrectionOptions
	{
		private int minimumConfidence = 20;

		/// <summary>The confidence (0 to 100) that the page is negative needed to invert it; it grows from 0 at half black to 100 at all black.</summary>
		public int MinimumConfidence { get { return minimumConfidence; } set { minimumConfidence = value; } }
	}

	/// <summary>
	/// Options of RemoveBlobs.
	/// </summary>
	public class BlobRemovalOptions
	{
		private Rectangle area = Rectangle.Empty;
		private int minimumPixelCount = 200;
		private int maximumPixelCount = 50000;
		private int minimumDensity = 50;

		public BlobRemovalOptions()
		{
		}

		public BlobRemovalOptions(Rectangle area, int minimumPixelCount, int maximumPixelCount, int minimumDensity)
		{
			this.area = area;
			this.minimumPixelCount = minimumPixelCount;
			this.maximumPixelCount = maximumPixelCount;
			this.minimumDensity = minimumDensity;
		}

		/// <summary>Where blobs are looked for; empty for the whole image.</summary>
		public Rectangle Area { get { return area; } set { area = value; } }
		/// <summary>The fewest black pixels a removed blob has.</summary>
		public int MinimumPixelCount { get { return minimumPixelCount; } set { minimumPixelCount = value; } }
		/// <summary>The most black pixels a removed blob has.</summary>
		public int MaximumPixelCount { get { return maximumPixelCount; } set { maximumPixelCount = value; } }
		/// <summary>The share, in percent, of its bounding box that a removed blob fills at least.</summary>
		public int MinimumDensity { get { return minimumDensity; } set { minimumDensity = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalBlobRemovalOptions
	{
		internal int x, y, width, height;
		internal int minimumPixelCount;
		internal int maximumPixelCount;
		internal int minimumDensity;

		internal static InternalBlobRemovalOptions FromExternalOptions(BlobRemovalOptions options)
		{
			InternalBlobRemovalOptions worker = new InternalBlobRemovalOptions();
			worker.x = options.Area.X;
			worker.y = options.Area.Y;
			worker.width = options.Area.Width;
			worker.height = options.Area.Height;
			worker.minimumPixelCount = options.MinimumPixelCount;
			worker.maximumPixelCount = options.MaximumPixelCount;
			worker.minimumDensity = options.MinimumDensity;
			return worker;
		}
	}

	/// <summary>
	/// Options of RemoveDotShading.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class DotShadingRemovalOptions
	{
		private int maximumDotSize = 5;
		private int minimumAreaSize = 40;

		/// <summary>Dots narrower and lower than this many pixels can be shading.</summary>
		public int MaximumDotSize { get { return maximumDotSize; } set { maximumDotSize = value; } }
		/// <summary>Dots make shading where they cover an area at least this many pixels wide and high.</summary>
		public int MinimumAreaSize { get { return minimumAreaSize; } set { minimumAreaSize = value; } }
	}

	/// <summary>
	/// Options of CorrectInverseText.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class InverseTextOptions
	{
		private InverseTextType inverseTextType = InverseTextType.Invert;
		private int minimumAreaWidth = 100;
		private int minimumAreaHeight = 30;

		/// <summary>What is done with a white-on-black area.</summary>
		public InverseTextType InverseTextType { get { return inverseTextType; } set { inverseTextType = value; } }
		/// <summary>The narrowest white-on-black area, in pixels, that is corrected.</summary>
		public int MinimumAreaWidth { get { return minimumAreaWidth; } set { minimumAreaWidth = value; } }
		/// <summary>The lowest white-on-black area, in pixels, that is corrected.</summary>
		public int MinimumAreaHeight { get { return minimumAreaHeight; } set { minimumAreaHeight = value; } }
	}

	/// <summary>
	/// Options of Rescale in an enhancement batch.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class RescaleOptions
	{
		private double horizontalResolution = 300;
		private double verticalResolution = 300;

		/// <summary>The new horizontal resolution in dots per inch.</summary>
		public double HorizontalResolution { get { return horizontalResolution; } set { horizontalResolution = value; } }
		/// <summary>The new vertical resolution in dots per inch.</summary>
		public double VerticalResolution { get { return verticalResolution; } set { verticalResolution = value; } }
	}

	/// <summary>
	/// Options of SmoothObjects in an enhancement batch.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class SmoothObjectsOptions
	{
		private int amount = 3;

		/// <summary>The size, in pixels, of the neighborhood whose majority a pixel takes.</summary>
		public int Amount { get { return amount; } set { amount = value; } }
	}

	/// <summary>
	/// Options of Binarize.
	/// </summary>
	public class BinarizeOptions
	{
		private int lowThreshold = 100;
		private int highThreshold = 160;
		private BinarizeBlur blur = BinarizeBlur.None;
		private int lceFactor = 0;

		public BinarizeOptions()
		{
		}

		public BinarizeOptions(int lowThreshold, int highThreshold, BinarizeBlur blur, int lceFactor)
		{
			this.lowThreshold = lowThreshold;
			this.highThreshold = highThreshold;
			this.blur = blur;
			this.lceFactor = lceFactor;
		}

		/// <summary>Pixels darker than this gray level become black.</summary>
		public int LowThreshold { get { return lowThreshold; } set { lowThreshold = value; } }
		/// <summary>Pixels lighter than this gray level become white; those between go by their neighborhood.</summary>
		public int HighThreshold { get { return highThreshold; } set { highThreshold = value; } }
		/// <summary>How much the image is blurred first.</summary>
		public BinarizeBlur Blur { get { return blur; } set { blur = value; } }
		/// <summary>Local contrast enhancement in percent: how much a pixel's difference from its neighborhood is strengthened.</summary>
		public int LceFactor { get { return lceFactor; } set { lceFactor = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalBinarizeOptions
	{
		internal int loThreshold;
		internal int hiThreshold;
		internal int blur;
		internal int lceFactor;

		internal static InternalBinarizeOptions FromExternalOptions(BinarizeOptions options)
		{
			InternalBinarizeOptions worker = new InternalBinarizeOptions();
			worker.loThreshold = options.LowThreshold;
			worker.hiThreshold = options.HighThreshold;
			worker.blur = (int)options.Blur;
			worker.lceFactor = options.LceFactor;
			return worker;
		}
	}

	/// <summary>
	/// Options of RemoveBorder.
	/// </summary>
	public class BorderRemovalOptions
	{
		private Color padColor = Color.White;
		private int borderSpeckSize = 3;
		private int pageSpeckSize = 10;
		private bool cropBorder = true;
		private bool replaceBorder = false;
		private bool deskewBorder = false;
		private int quality = 80;
		private int amountToExpandPage = 0;
		private int minimumPageWidth = 300;
		private int maximumPageWidth = 100000;
		private int minimumPageHeight = 300;
		private int maximumPageHeight = 100000;
		private int minimumConfidence = 50;

		public BorderRemovalOptions()
		{
		}

		public BorderRemovalOptions(Color padColor, int borderSpeckSize, int pageSpeckSize, bool cropBorder, bool replaceBorder,
			bool deskewBorder, int quality, int amountToExpandPage, int minimumPageWidth, int maximumPageWidth,
			int minimumPageHeight, int maximumPageHeight, int minimumConfidence)
		{
			this.padColor = padColor;
			this.borderSpeckSize = borderSpeckSize;
			this.pageSpeckSize = pageSpeckSize;
			this.cropBorder = cropBorder;
			this.replaceBorder = replaceBorder;
			this.deskewBorder = deskewBorder;
			this.quality = quality;
			this.amountToExpandPage = amountToExpandPage;
			this.minimumPageWidth = minimumPageWidth;
			this.maximumPageWidth = maximumPageWidth;
			this.minimumPageHeight = minimumPageHeight;
			this.maximumPageHeight = maximumPageHeight;
			this.minimumConfidence = minimumConfidence;
		}

		/// <summary>The color that a replaced border takes.</summary>
		public Color PadColor { get { return padColor; } set { padColor = value; } }
		/// <summary>White specks in the border up to this many pixels are taken as border.</summary>
		public int BorderSpeckSize { get { return borderSpeckSize; } set { borderSpeckSize = value; } }
		/// <summary>Black specks on the page edge up to this many pixels are taken as page.</summary>
		public int PageSpeckSize { get { return pageSpeckSize; } set { pageSpeckSize = value; } }
		/// <summary>Whether the image is cut to the page.</summary>
		public bool CropBorder { get { return cropBorder; } set { cropBorder = value; } }
		/// <summary>Whether the border is painted in PadColor, where it is not cropped.</summary>
		public bool ReplaceBorder { get { return replaceBorder; } set { replaceBorder = value; } }
		/// <summary>Whether the page is also deskewed.</summary>
		public bool DeskewBorder { get { return deskewBorder; } set { deskewBorder = value; } }
		/// <summary>0 to 100: from 50 on, deskewing is smoother and slower.</summary>
		public int Quality { get { return quality; } set { quality = value; } }
		/// <summary>Pixels added to each side of the page found.</summary>
		public int AmountToExpandPage { get { return amountToExpandPage; } set { amountToExpandPage = value; } }
		/// <summary>The narrowest page, in pixels, that is taken.</summary>
		public int MinimumPageWidth { get { return minimumPageWidth; } set { minimumPageWidth = value; } }
		/// <summary>The widest page, in pixels, that is taken.</summary>
		public int MaximumPageWidth { get { return maximumPageWidth; } set { maximumPageWidth = value; } }
		/// <summary>The lowest page, in pixels, that is taken.</summary>
		public int MinimumPageHeight { get { return minimumPageHeight; } set { minimumPageHeight = value; } }
		/// <summary>The highest page, in pixels, that is taken.</summary>
		public int MaximumPageHeight { get { return maximumPageHeight; } set { maximumPageHeight = value; } }
		/// <summary>Below this confidence (0 to 100) that the border is one, the image stays as it is.</summary>
		public int MinimumConfidence { get { return minimumConfidence; } set { minimumConfidence = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalBorderRemovalOptions
	{
		internal RGBQUAD padColor;
		internal int borderSpeckSize;
		internal int pageSpeckSize;
		internal bool cropBorder;
		internal bool replaceBorder;
		internal bool deskewBorder;
		internal int quality;
		internal int amountToExpandPage;
		internal int minimumPageWidth;
		internal int maximumPageWidth;
		internal int minimumPageHeight;
		internal int maximumPageHeight;
		internal int minimumConfidence;

		internal static InternalBorderRemovalOptions FromExternalOptions(BorderRemovalOptions options)
		{
			InternalBorderRemovalOptions worker = new InternalBorderRemovalOptions();
			worker.padColor = RGBQUAD.FromColor(options.PadColor);
			worker.borderSpeckSize = options.BorderSpeckSize;
			worker.pageSpeckSize = options.PageSpeckSize;
			worker.cropBorder = options.CropBorder;
			worker.replaceBorder = options.ReplaceBorder;
			worker.deskewBorder = options.DeskewBorder;
			worker.quality = options.Quality;
			worker.amountToExpandPage = options.AmountToExpandPage;
			worker.minimumPageWidth = options.MinimumPageWidth;
			worker.maximumPageWidth = options.MaximumPageWidth;
			worker.minimumPageHeight = options.MinimumPageHeight;
			worker.maximumPageHeight = options.MaximumPageHeight;
			worker.minimumConfidence = options.MinimumConfidence;
			return worker;
		}
	}

	/// <summary>
	/// Options of RemoveCombs: a comb is a horizontal line with teeth rising from it at a
	/// regular spacing. It has the worker's record as it is.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class CombRemovalOptions
	{
		internal int x, y, width, height;
		internal int combSpacing = 60;
		internal int minimumCombLength = 300;
		internal int combHeight = 40;
		internal int horizontalLineThickness = 3;
		internal int verticalLineThickness = 3;
		internal int minimumConfidence = 50;

		public CombRemovalOptions()
		{
		}

		public CombRemovalOptions(Rectangle area, int combSpacing, int minimumCombLength, int combHeight,
			int horizontalLineThickness, int verticalLineThickness, int minimumConfidence)
		{
			Area = area;
			this.combSpacing = combSpacing;
			this.minimumCombLength = minimumCombLength;
			this.combHeight = combHeight;
			this.horizontalLineThickness = horizontalLineThickness;
			this.verticalLineThickness = verticalLineThickness;
			this.minimumConfidence = minimumConfidence;
		}

		/// <summary>Where combs are looked for; empty for the whole image.</summary>
		public Rectangle Area
		{
			get { return new Rectangle(x, y, width, height); }
			set { x = value.X; y = value.Y; width = value.Width; height = value.Height; }
		}
		/// <summary>The distance, in pixels, between the teeth.</summary>
		public int CombSpacing { get { return combSpacing; } set { combSpacing = value; } }
		/// <summary>The shortest comb, in pixels, that is removed.</summary>
		public int MinimumCombLength { get { return minimumCombLength; } set { minimumCombLength = value; } }
		/// <summary>The height, in pixels, of the teeth.</summary>
		public int CombHeight { get { return combHeight; } set { combHeight = value; } }
		/// <summary>The thickness, in pixels, of the comb's line.</summary>
		public int HorizontalLineThickness { get { return horizontalLineThickness; } set { horizontalLineThickness = value; } }
		/// <summary>The thickness, in pixels, of the teeth.</summary>
		public int VerticalLineThickness { get { return verticalLineThickness; } set { verticalLineThickness = value; } }
		/// <summary>The share, in percent, of its teeth that a removed comb has.</summary>
		public int MinimumConfidence { get { return minimumConfidence; } set { minimumConfidence = value; } }
	}

	[StructLayout(LayoutKind.Sequential)]
	internal class InternalCombRemovalOptions
	{
		internal int x, y, width, height;
		internal int combSpacing;
		internal int minimumCombLength;
		internal int combHeight;
		internal int horizontalLineThickness;
		internal int verticalLineThickness;
		internal int minimumConfidence;

		internal static InternalCombRemovalOptions FromExternalOptions(CombRemovalOptions options)
		{
			InternalCombRemovalOptions worker = new InternalCombRemovalOptions();
			worker.x = options.x;
			worker.y = options.y;
			worker.width = options.width;
			worker.height = options.height;
			worker.combSpacing = options.combSpacing;
			worker.minimumCombLength = options.minimumCombLength;
			worker.combHeight = options.combHeight;
			worker.horizontalLineThickness = options.horizontalLineThickness;
			worker.verticalLineThickness = options.verticalLineThickness;
			worker.minimumConfidence = options.minimumConfidence;
			return worker;
		}
	}

	/// <summary>
	/// Options of RegisterImage: where the image's content is moved to.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class ImageRegistrationOptions
	{
		private int horizontalPosition = 150;
		private int verticalPosition = 150;
		private bool registerHorizontally = true;
		private bool registerVertically = true;

		/// <summary>Where the left of the content goes, in pixels from the image's left.</summary>
		public int HorizontalPosition { get { return horizontalPosition; } set { horizontalPosition = value; } }
		/// <summary>Where the top of the content goes, in pixels from the image's top.</summary>
		public int VerticalPosition { get { return verticalPosition; } set { verticalPosition = value; } }
		/// <summary>Whether the content is moved sideways.</summary>
		public bool RegisterHorizontally { get { return registerHorizontally; } set { registerHorizontally = value; } }
		/// <summary>Whether the content is moved up or down.</summary>
		public bool RegisterVertically { get { return registerVertically; } set { registerVertically = value; } }
	}

	/// <summary>Options of AutoBinarize in an enhancement batch; it has none.</summary>
	public class AutoBinarizeOptions
	{
	}

	/// <summary>Options of Flip in an enhancement batch; it has none.</summary>
	public class FlipOptions
	{
	}

	/// <summary>Options of Mirror in an enhancement batch; it has none.</summary>
	public class MirrorOptions
	{
	}

	/// <summary>Options of Negate in an enhancement batch; it has none.</summary>
	public class NegateOptions
	{
	}

	/// <summary>Options of SmoothZoom in an enhancement batch; it has none.</summary>
	public class SmoothZoomOptions
	{
	}
}
