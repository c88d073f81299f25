using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace DorreVik.WinForms.SmartZone1
{
	/// <summary>
	/// This class handles a significant portion of the OCR interface tasks
	/// between the native OCR engine and the Visual Studio component.
	/// </summary>
	public class Reader
	{
		/// <summary>
		/// Member variables cache data about the component
		/// </summary>
		private Segmentation m_Segmentation;
		private CharacterSet m_CharacterSet;

		/// <summary>
		/// Shared engine handle; every call from this reader targets the same native instance as
		/// the owning control.
		/// </summary>
		private int m_OCR_ID = 0;

		/// <summary>
		/// Both settings objects start out flagged as modified, so the first analysis pushes their
		/// defaults to the engine.
		/// </summary>
		public Reader(int instanceId)
		{
			m_OCR_ID = instanceId;
			m_Segmentation = new Segmentation();
			m_CharacterSet = new CharacterSet();
		}

		/// <summary>
		/// Apply recognition to a destination handle containing a character contained
		/// within an HGLOBAL.  Using this method, the handle is passed from outside
		/// of the assembly.
		/// </summary>
		/// <param name="handle">Destination UIntPtr handle</param>
		/// <returns>TextBlockResult v containing the result of the OCR analysis</returns>
		public TextBlockResult AnalyzeField(IntPtr handle)
		{
			/// LoadWorkerDLL should have been loaded when a SmartZone instance was 
			/// created and throw an exception if the DLL was not found.

			/// First we need to update all of the pertinent parameters
			WriteParameters();

			// Let the library do it's OCR work
			int error = 0;
			// Settings were written just before this call so the engine analyses with the current
			// segmentation and character set.
			error = WorkerImports.WorkerAnalyzeField(m_OCR_ID, handle);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}

			// Get the result from the OCR process
			TextBlockResult result = new TextBlockResult();
			// The result is read back from engine state after the call, so a failed analysis
			// throws before stale results can be read.
			result.FillResult(m_OCR_ID);

			return(result);
		}

		/// <summary>
		/// Apply recognition to a Bitmap object. Valid bitmap formats are:
		/// 1 BPP indexed without color linkage a la CLIE
		/// </summary>
		/// <param name="bitmap">The Bitmap object to recognize</param>
		/// <returns>TextBlockResult containing the result of the OCR analysis</returns>
		public TextBlockResult AnalyzeField(Bitmap bitmap)
		{
			/// LoadWorkerDLL should have been loaded when a SmartZone instance was 
			/// created and throw an exception if the DLL was not found.

			/// First we need to update all of the pertinent parameters
			WriteParameters();

			// Only 1-bit indexed bitmaps are accepted; any other format ends in HandleError, which
			// throws before the result is read.
			if(bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
				{
				Rectangle rect = new Rectangle(0,0,bitmap.Width, bitmap.Height);
				// ReadWrite lock on the full image; the bits stay pinned until UnlockBits so Scan0
				// remains valid for the native call.
				BitmapData bmd = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);

				int black_is_one = 0;
				// With a two-entry palette, index 1 means black when entry 0 is the brighter
				// colour, e.g. palette {white, black} gives 1.
				if(bitmap.Palette.Entries.Length == 2)
					{
					Color paletteEntry0 = bitmap.Palette.Entries[0];
					Color paletteEntry1 = bitmap.Palette.Entries[1];
					if(paletteEntry0.GetBrightness() > paletteEntry1.GetBrightness())
						black_is_one = 1;
					}

				// Written a second time even though WriteParameters already ran; after the first
				// write both objects are unmodified, so this is normally a no-op.
				m_Segmentation.WriteParameters(m_OCR_ID, false);
				m_CharacterSet.WriteParameters(m_OCR_ID, false);

				int error = 0;
				// Stride is passed separately because each row is padded, e.g. a 100 pixel wide
				// image needs 13 bytes but has a stride of 16.
				error = WorkerImports.WorkerAnalyzeFieldBitmap1bpp(m_OCR_ID,
					bmd.Height, bitmap.Width, bmd.Stride, black_is_one, bmd.Scan0);
				// Unlocked before the error check, so the bits are released even when the worker
				// reports failure.
				bitmap.UnlockBits(bmd);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
			else {
				// Throws, so execution never reaches the result fill for unsupported formats.
				ErrorHandler.HandleError((int) ErrorCodes.SMARTZONE_ERROR_INVALID_BITMAP);
			}

			// Get the result from the OCR process
			TextBlockResult result = new TextBlockResult();
			result.FillResult(m_OCR_ID);

			return(result);
		}

		/// <summary>
		/// Apply recognition to a destination handle containing a character contained
		/// within an HGLOBAL.  Using this method, the handle is passed from outside
		/// of the assembly.
		/// </summary>
		/// <param name="handle">Destination UIntPtr handle</param>
		/// <returns>CharacterResult containing the result of the OCR analysis</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CharacterResult AnalyzeCharacter(IntPtr handle)
		{
			/// LoadWorkerDLL should have been loaded when a SmartZone instance was 
			/// created and throw an exception if the DLL was not found.

			/// First we need to update all of the pertinent parameters
			WriteParameters();

			// Let the library do it's OCR work
			int error = 0;
			error = WorkerImports.WorkerAnalyzeCharacter(m_OCR_ID, handle);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}

			// Get the result from the OCR process
			CharacterResult result = new CharacterResult();
			result.FillResult(m_OCR_ID);

			return(result);
		}

		/// <summary>
		/// Apply recognition to a Bitmap object. Valid bitmap formats are:
		/// 1 BPP indexed without color linkage a la CLIE
		/// </summary>
		/// <param name="bitmap">The Bitmap object to recognize</param>
		/// <returns>CharacterResult containing the result of the OCR analysis</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CharacterResult AnalyzeCharacter(Bitmap bitmap)
		{
			/// LoadWorkerDLL should have been loaded when a SmartZone instance was 
			/// created and throw an exception if the DLL was not found.

			/// First we need to update all of the pertinent parameters
			WriteParameters();

			// Same 1-bit-only rule and palette handling as the field overload, without the
			// repeated settings write.
			if(bitmap.PixelFormat == PixelFormat.Format1bppIndexed)
				{
				Rectangle rect = new Rectangle(0,0,bitmap.Width, bitmap.Height);
				BitmapData bmd = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format1bppIndexed);

				int black_is_one = 0;
				if(bitmap.Palette.Entries.Length == 2)
					{
					Color paletteEntry0 = bitmap.Palette.Entries[0];
					Color paletteEntry1 = bitmap.Palette.Entries[1];
					if(paletteEntry0.GetBrightness() > paletteEntry1.GetBrightness())
						black_is_one = 1;
					}

				int error = 0;
				error = WorkerImports.WorkerAnalyzeCharacterBitmap1bpp(m_OCR_ID,
					bmd.Height, bitmap.Width, bmd.Stride, black_is_one, bmd.Scan0);
				// Released before HandleError may throw, so the bitmap is never left locked.
				bitmap.UnlockBits(bmd);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
			else {
				ErrorHandler.HandleError((int) ErrorCodes.SMARTZONE_ERROR_INVALID_BITMAP);
			}

			// Get the result from the OCR process
			CharacterResult result = new CharacterResult();
			result.FillResult(m_OCR_ID);

			return(result);
		}

		/// <summary>
		/// Apply recognition to a destination handle containing a character contained
		/// within an HGLOBAL.  Using this method, the handle is passed from outside
		/// of the assembly.
		/// </summary>
		/// <param name="handle">Destination UIntPtr handle</param>
		/// <param name="trainChar">Char to be associated with the specified training data</param>
		/// <param name="trainType">Type of training data</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void TrainCharacter(IntPtr handle, int trainChar, int trainType)
		{
			/// LoadWorkerDLL should have been loaded when a SmartZone instance was 
			/// created and throw an exception if the DLL was not found.

			/// First we need to update all of the pertinent parameters
			WriteParameters();

			// Let the library do it's OCR work
			int error = 0;
			// trainChar and trainType go to the worker unchecked; range errors surface only as
			// worker error codes.
			error = WorkerImports.WorkerTrainCharacter(m_OCR_ID, handle, trainChar, trainType);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public Segmentation Segmentation {
			get {
				return(m_Segmentation);
			}
			set {
				// The assigned object replaces the cached one and is written with force, so the
				// engine matches it even if its modified flag was clear.
				m_Segmentation = value;
				// A null value throws here, after the field has already been replaced.
				m_Segmentation.WriteParameters(m_OCR_ID, true);
			}
		}

		/// <summary>
		/// Override the current character set settings
		/// </summary>
		public CharacterSet CharacterSet {
			get {
				return(m_CharacterSet);
			}
			set {
				// Same forced write as Segmentation; a null assignment fails after the field is
				// replaced.
				m_CharacterSet = value;
				m_CharacterSet.WriteParameters(m_OCR_ID, true);
			}
		}

		/// <summary>
		/// Override the classifier used during recognition
		/// </summary>
		public Classifier Classifier {
			// Read directly from the engine and not cached, so it reflects values loaded by
			// ReadFromStream.
			get {
				// Let the library do it's OCR work
				int error = 0;
				int result;
				error = WorkerImports.WorkerGetClassifier(m_OCR_ID, out result);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				// No range check: an unknown classifier number is returned as an undefined enum
				// value.
				return((Classifier) result);
			}
			set {
				int error = 0;
				error = WorkerImports.WorkerSetClassifier(m_OCR_ID, (int) value);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
		}

		/// <summary>
		/// Override the OCR analysis area
		/// </summary>
		public Rectangle Area {
			get {
				// Let the library do it's OCR work
				int error = 0;
				int x;
				int y;
				int width;
				int height;
				error = WorkerImports.WorkerGetArea(m_OCR_ID, out x, out y, out width, out height);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}

				// The worker reports x, y, width and height; Rectangle keeps width and height
				// rather than right and bottom corners.
				Rectangle result = new Rectangle(x, y, width, height);
				return(result);
			}
			set {
				int error = 0;
				// Range checking is the engine's; an area it rejects comes back as an error code
				// and is thrown by HandleError.
				error = WorkerImports.WorkerSetArea(m_OCR_ID, value.X, value.Y, value.Width, value.Height);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
		}

		/// <summary>
		/// Override the minimum character confidence
		/// </summary>
		public int MinimumCharacterConfidence {
			get {
				// Let the library do it's work
				int error = 0;
				int conf;
				error = WorkerImports.WorkerGetMinimumCharacterConfidence(m_OCR_ID, out conf);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				return(conf);
			}
			set {
				int error = 0;
				error = WorkerImports.WorkerSetMinimumCharacterConfidence(m_OCR_ID, value);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
		}

		/// <summary>
		/// Override the character to be used in place of a rejected character
		/// </summary>
		public Char RejectionCharacter {
			get {
				// Let the library do it's work
				int error = 0;
				int rejectChar;
				error = WorkerImports.WorkerGetRejectCharacter(m_OCR_ID, out rejectChar);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				// Convert.ToChar throws OverflowException for values below 0 or above 65535 before
				// any error handling here.
				return(Convert.ToChar(rejectChar));
			}
			set {
				int error = 0;
				// The char's UTF-16 code unit goes to the engine, e.g. '?' is sent as 63.
				int i = Convert.ToInt32(value);
				error = WorkerImports.WorkerSetRejectCharacter(m_OCR_ID, i);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
			}
		}

		/// <summary>
		/// This method will write the modified settings of the object to
		/// the OCR engine pointed to by m_OCR_ID
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void WriteParameters() {
			// Each object writes only when flagged as modified, so repeated calls between changes
			// make no engine calls.
			m_Segmentation.WriteParameters(m_OCR_ID, false);
			m_CharacterSet.WriteParameters(m_OCR_ID, false);
		}

		/// <summary>
		/// This method will update the internal state of the object by
		/// looking at the object pointed to by m_OCR_ID
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void ReadParameters() {
			// Called after the engine loads settings so the cached copies match; this also clears
			// their modified flags.
			m_Segmentation.ReadParameters(m_OCR_ID);
			m_CharacterSet.ReadParameters(m_OCR_ID);
		}
	}
}
