using System.ComponentModel;

namespace DorreVik.WinForms.SmartZone1
{
	/// <summary>
	/// Holds the segmentation settings used when splitting an image into
	/// text lines and characters.
	/// </summary>
	public class Segmentation
	{
		/// <summary>
		/// Member variables cache the segmentation settings
		/// </summary>
		private bool m_Modified;
		/// <summary>
		/// Cache of engine settings; m_Modified records whether they differ from what was last
		/// written to or read from the engine.
		/// </summary>
		private bool m_SplitOverlappingChars;
		private bool m_SplitMergedChars;
		private bool m_DetectSpaces;
		private bool m_MultipleTextLines;
		private int m_MaximumBlobSize;
		private int m_MinimumTextLineHeight;
		private int m_CharacterBaseline;
		private int m_CharacterAscenderHeight;

		public Segmentation()
		{
			// Starts modified so the defaults below are pushed on first use even though the engine
			// was never told them.
			m_Modified = true;
			m_SplitOverlappingChars = true;
			m_SplitMergedChars = true;
			m_DetectSpaces = true;
			m_MultipleTextLines = true;
			m_MaximumBlobSize = 0;
			// The minimum text line height defaults to 8; the other numeric settings default to 0.
			m_MinimumTextLineHeight = 8;
			m_CharacterBaseline = 0;
			m_CharacterAscenderHeight = 0;
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public bool SplitOverlappingChars {
			get {
				return(m_SplitOverlappingChars);
			}
			set {
				// Assigning an equal value leaves the flag unchanged, so no needless engine write
				// follows.
				if (m_SplitOverlappingChars != value) {
					m_SplitOverlappingChars = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public bool SplitMergedChars {
			get {
				return(m_SplitMergedChars);
			}
			set {
				if (m_SplitMergedChars != value) {
					m_SplitMergedChars = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public bool DetectSpaces {
			get {
				return(m_DetectSpaces);
			}
			set {
				if (m_DetectSpaces != value) {
					m_DetectSpaces = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public bool MultipleTextLines {
			get {
				return(m_MultipleTextLines);
			}
			set {
				if (m_MultipleTextLines != value) {
					m_MultipleTextLines = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public int MaximumBlobSize {
			get {
				return(m_MaximumBlobSize);
			}
			set {
				if (m_MaximumBlobSize != value) {
					m_MaximumBlobSize = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		public int MinimumTextLineHeight {
			get {
				return(m_MinimumTextLineHeight);
			}
			set {
				if (m_MinimumTextLineHeight != value) {
					m_MinimumTextLineHeight = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int CharacterBaseline {
			get {
				return(m_CharacterBaseline);
			}
			set {
				if (m_CharacterBaseline != value) {
					m_CharacterBaseline = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// Override the current segmentation settings
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int CharacterAscenderHeight {
			get {
				return(m_CharacterAscenderHeight);
			}
			set {
				if (m_CharacterAscenderHeight != value) {
					m_CharacterAscenderHeight = value;
					m_Modified = true;
				}
			}
		}

		/// <summary>
		/// This method will write the segmentation settings to the OCR engine
		/// if required, but can be forced to write by setting force to true
		/// </summary>
		/// <param name="smartZoneId">Internal handle to the OCR engine</param>
		/// <param name="force">Force write regardless of modification state</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteParameters(int smartZoneId, bool force) {
			// If the structure has been modified from the time it was last used
			if(force == true || m_Modified == true) {
				// All eight settings are written together in a fixed order; a failure throws
				// midway and leaves m_Modified true, so the next write retries all of them.
				int error = 0;
				error = WorkerImports.WorkerSetSegmentationDetectSpaces(smartZoneId, m_DetectSpaces);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationSplitOverlappingChars(smartZoneId, m_SplitOverlappingChars);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationSplitMergedChars(smartZoneId, m_SplitMergedChars);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationMultipleTextLines(smartZoneId, m_MultipleTextLines);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationMaximumBlobSize(smartZoneId, m_MaximumBlobSize);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationMinimumTextLineHeight(smartZoneId, m_MinimumTextLineHeight);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				error = WorkerImports.WorkerSetSegmentationCharacterBaseline(smartZoneId, m_CharacterBaseline);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				// Each setter is checked separately so the first failing setting is the one
				// reported.
				error = WorkerImports.WorkerSetSegmentationCharacterAscenderHeight(smartZoneId, m_CharacterAscenderHeight);
				if(error != (int) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}

				// Reset it. We no longer need to write segmentation
				m_Modified = false;
			}
		}

		/// <summary>
		/// This method will read the segmentation settings into the managed environment
		/// </summary>
		/// <param name="smartZoneId">Internal handle to the OCR engine</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReadParameters(int smartZoneId) {
			// The out arguments overwrite the cached fields directly; a throw midway leaves some
			// fields updated and the rest unchanged.
			int error = 0;
			error = WorkerImports.WorkerGetSegmentationDetectSpaces(smartZoneId, out m_DetectSpaces);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationSplitOverlappingChars(smartZoneId, out m_SplitOverlappingChars);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationSplitMergedChars(smartZoneId, out m_SplitMergedChars);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationMultipleTextLines(smartZoneId, out m_MultipleTextLines);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationMaximumBlobSize(smartZoneId, out m_MaximumBlobSize);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationMinimumTextLineHeight(smartZoneId, out m_MinimumTextLineHeight);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			error = WorkerImports.WorkerGetSegmentationCharacterBaseline(smartZoneId, out m_CharacterBaseline);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			// The modified flag is cleared only after every read succeeds.
			error = WorkerImports.WorkerGetSegmentationCharacterAscenderHeight(smartZoneId, out m_CharacterAscenderHeight);
			if(error != (int) ErrorCodes.SMARTZONE_OK) {
				ErrorHandler.HandleError(error);
			}
			// We're not modified any longer because we've read in the settings
			m_Modified = false;
		}
	}
}
