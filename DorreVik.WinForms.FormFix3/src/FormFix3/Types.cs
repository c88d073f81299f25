namespace DorreVik.WinForms.FormFix3
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// The error that a worker call or a model callback reports: it goes to every worker call,
	/// which fills it when the call fails.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal class ErrorInfo
	{
		internal int Number;
		internal string Message;
	}

	/// <summary>
	/// The status values of the worker calls.
	/// </summary>
	internal enum ErrorCodes
	{
		ERR_SUCCESS = 0
	}

	/// <summary>
	/// The kinds of error that FormFix reports.
	/// </summary>
	public enum ErrorNumber
	{
		/// <summary>The component could not be initialized.</summary>
		ComponentInitialization = 1,
		/// <summary>A required argument was null.</summary>
		NullArgument = 2,
		/// <summary>An argument was out of its range.</summary>
		ParmRange = 3,
		/// <summary>An image was missing or empty.</summary>
		NullImage = 4,
		/// <summary>An enumeration value was not defined.</summary>
		BadEnumeration = 5,
		/// <summary>Memory ran out.</summary>
		OutOfMemory = 6,
		/// <summary>The object was disposed or never initialized.</summary>
		NotInitialized = 7,
		/// <summary>The image is of a type that is not supported.</summary>
		ImageType = 8,
		/// <summary>An event was not handled, or its handler failed.</summary>
		EventHandler = 9,
		/// <summary>Any other error.</summary>
		Generic = 10
	}

	/// <summary>
	/// The level of error that FormFix reports.
	/// </summary>
	public enum ErrorLevel
	{
		/// <summary>Errors only.</summary>
		Production = 0,
		/// <summary>Errors and warnings.</summary>
		Development = 1,
		/// <summary>Errors, warnings and detailed diagnostics.</summary>
		Detailed = 2
	}

	/// <summary>
	/// The evaluation mode of the unlicensed component.
	/// </summary>
	public enum EvaluationMode
	{
		/// <summary>The evaluation runs without a time limit being shown.</summary>
		Automatic = 0,
		/// <summary>The evaluation ends after a time limit.</summary>
		Timeout = 1
	}

	/// <summary>
	/// The licensed edition of the component.
	/// </summary>
	public enum LicenseEditionType
	{
		/// <summary>The standard edition.</summary>
		Standard = 0,
		/// <summary>The professional edition.</summary>
		Professional = 1
	}

	/// <summary>
	/// How DropOutProcessor makes the image of a field.
	/// </summary>
	public enum DropOutMethod
	{
		/// <summary>The field as it is in the registered filled image.</summary>
		Clip = 0,
		/// <summary>The field with the form model's own printing removed.</summary>
		DropOut = 1
	}

	/// <summary>
	/// The rotation of a form image against its form model.
	/// </summary>
	public enum IdentificationOrientation
	{
		/// <summary>Not rotated.</summary>
		NoRotation = 0,
		/// <summary>Rotated by 90 degrees.</summary>
		Rotate90 = 1,
		/// <summary>Rotated by 180 degrees.</summary>
		Rotate180 = 2,
		/// <summary>Rotated by 270 degrees.</summary>
		Rotate270 = 3
	}

	/// <summary>
	/// Whether a form image was identified.
	/// </summary>
	public enum IdentificationState
	{
		/// <summary>No identification has been made.</summary>
		NotIdentified = 0,
		/// <summary>The image was identified.</summary>
		Identified = 1,
		/// <summary>The image matched no form model.</summary>
		IdentificationFailed = 2
	}

	/// <summary>
	/// Whether a form image was registered to its form model.
	/// </summary>
	public enum RegistrationState
	{
		/// <summary>No registration has been made.</summary>
		NotRegistered = 0,
		/// <summary>The image was registered.</summary>
		Registered = 1,
		/// <summary>The image could not be matched to the model.</summary>
		RegistrationFailed = 2
	}

	/// <summary>
	/// How the segments of an OMR field lie.
	/// </summary>
	public enum OmrOrientation
	{
		/// <summary>Each segment is a row, its bubbles from left to right.</summary>
		HorizontalSegments = 0,
		/// <summary>Each segment is a column, its bubbles from top to bottom.</summary>
		VerticalSegments = 1
	}

	/// <summary>
	/// The shape of the bubbles of an OMR field.
	/// </summary>
	public enum OmrBubbleShape
	{
		/// <summary>A circle or ellipse filling its cell.</summary>
		Circle = 0,
		/// <summary>A filled rectangle: the whole cell counts.</summary>
		Rectangle = 1,
		/// <summary>A rectangle outline: only its inside counts.</summary>
		OpenRectangle = 2
	}

	/// <summary>
	/// How many bubbles of a segment may be marked.
	/// </summary>
	public enum OmrMarkScheme
	{
		/// <summary>One bubble a segment.</summary>
		SingleMark = 0,
		/// <summary>Any number of bubbles a segment.</summary>
		MultiMark = 1
	}

	/// <summary>
	/// Whether the form model's printing is left out when bubbles are read.
	/// </summary>
	public enum OmrAnalysisComparisonMethod
	{
		/// <summary>Every dark pixel counts.</summary>
		None = 0,
		/// <summary>The image is a clip of the field at OriginOfClip; the model's printing is left out.</summary>
		CompareClipToFormModel = 1,
		/// <summary>The image is the whole registered form; the model's printing is left out.</summary>
		CompareFullImageToFormModel = 2
	}

	/// <summary>
	/// The order in which the segments of a field make its text.
	/// </summary>
	public enum OmrMultiSegmentReadDirection
	{
		/// <summary>First segment first.</summary>
		Normal = 0,
		/// <summary>Last segment first.</summary>
		Reversed = 1
	}

	/// <summary>
	/// Handles FormModel.ReadChecksum.
	/// </summary>
	public delegate void ReadChecksumEventHandler(object sender, ReadChecksumEventArgs e);

	/// <summary>
	/// Handles FormModel.ReadFormImage.
	/// </summary>
	public delegate void ReadFormImageEventHandler(object sender, ReadFormImageEventArgs e);

	/// <summary>
	/// Handles FormModel.ReadDataItem and FormModel.WriteDataItem.
	/// </summary>
	public delegate void DataItemEventHandler(object sender, DataItemEventArgs e);
}
