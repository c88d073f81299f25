/*
 * Declares the platform-invoke entry points of the native OCR worker library named by
 * WorkerName.workerDLL and manages loading and unloading that library. Nearly every import returns
 * an int status code, and the result classes pass any nonzero code to ErrorHandler.HandleError.
 * Results are read through selection state held by the worker: TextBlockResult selects a text
 * line, and TextLineResult then selects a character inside it before reading that item's values.
 * LoadWorkerDllFromResource and UnloadWorkerDll share the static workerLoader and workerDllLoaded
 * fields under one lock.
 */
namespace DorreVik.WinForms.SmartZone1
{
using System;
using System.Runtime.InteropServices;
using DorreVik.Common;
using DorreVik.WinForms.Loader;

// import a DLL by specifying DllImport or its short form Import. 
// DllImport takes a string that is the name of the DLL to import.
// You can also specify other items in the attribute, say the CallingConvention

/// <summary>
/// Defines the various methods that can be called by managed code in 
/// this assembly.
/// The actual implementation for the methods are in external unmanaged C/C++ DLLs.
/// </summary>
internal class WorkerImports
{
	#region "Data Members"
	
	/// <summary>
	/// The GUID for the OCR module.  This is a seperate GUID from
	/// document imaging.
	/// </summary>
	private const string OCRGUID = "{5F3EFC44-1447-4a97-9997-919BA1F604FC}";
	
	/// <summary>
	/// Holds an instance of the worker loader object.
	/// </summary>
	private static WorkerLoader workerLoader;
	
	/// <summary>
	/// Has the worker dll been loaded.
	/// </summary>
	private static bool workerDllLoaded = false;
	#endregion
	#region "Methods"

	/// <summary>
	/// Signatures for DLL functions for OCR worker.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerInitialize")]
	internal extern static int WorkerInitialize (out IntPtr dwID);
	/// <summary>
	/// Unlike WorkerInitialize, which hands back the id as an IntPtr, this takes the id as an int.
	/// It also takes a DesignRunProc delegate, marshaled as a function pointer, plus an int that is
	/// passed alongside it. The delegate must stay referenced on the managed side for as long as
	/// native code may call it.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerInitialize2")]
	internal extern static int WorkerInitialize2 (int dwID, out IntPtr dwPegID, DesignRunProc pfnDRProc, int dwDRData);
	/// <summary>
	/// Returns bool directly instead of a status code, so there is no error code to check. By
	/// default it marshals as a four-byte Win32 BOOL.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerCanDestroy")]
	internal extern static bool WorkerCanDestroy ();
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerDestroy")]
	internal extern static int WorkerDestroy(int dwID);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetDebug")]
	internal extern static int WorkerGetDebug(int dwID, out int pVal);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetDebug")]
	internal extern static int WorkerSetDebug(int dwID, int newVal);
	/// <summary>
	/// The log file path comes back as an unmanaged pointer, not a managed string, so callers must
	/// convert it themselves.
	/// </summary>
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerGetDebugLogFile")]
	internal extern static int WorkerGetDebugLogFile(int dwID, out IntPtr pVal);
	/// <summary>
	/// CharSet.Unicode sends the path as a UTF-16 string.
	/// </summary>
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerSetDebugLogFile")]
	internal extern static int WorkerSetDebugLogFile(int dwID, string newVal);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetErrorLevel")]
	internal extern static int WorkerGetErrorLevel(int dwID, out int pVal);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetErrorLevel")]
	internal extern static int WorkerSetErrorLevel(int dwID, int newVal);
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerReadFromStream")]
	internal extern static int WorkerReadFromStream(int dwID, string stream);
	/// <summary>
	/// Reading takes a managed string, but writing returns a raw pointer that the caller must
	/// convert.
	/// </summary>
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerWriteToStream")]
	internal extern static int WorkerWriteToStream(int dwID, out IntPtr stream);
	/// <summary>
	/// The managed name SetDesignRun differs from the entry point DesignRun. ExactSpelling stops
	/// the runtime from also trying A- or W-suffixed names.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="DesignRun", ExactSpelling=true)]
	internal extern static int SetDesignRun(int dwID, DesignRunProc pfnDR, int dwUser);
	/// <summary>
	/// Returns bool rather than a status code and takes four int values along with the worker id.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerIntegratorKey")]
	internal extern static bool WorkerIntegratorKey(int dwID, int pw0, int pw1, int pw2, int pw3);
	/// <summary>
	/// No CharSet is given here, so the string uses the default ANSI marshaling, unlike the
	/// Unicode-declared imports in this class.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="SetLicensedURL", ExactSpelling=true)]
	internal extern static int WorkerSetLicensedURL(string LicensedURL);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetRunTime")]
	internal extern static int WorkerSetRunTime(int dwID, int dwMode);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetEvalMode")]
	internal extern static int WorkerGetEvalMode(int dwID, out int pVal);
	/// <summary>
	/// The enum is passed as its underlying integer value.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetEvalMode")]
	internal extern static int WorkerSetEvalMode(int dwID, EvaluationMode mode);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetLicenseEdition")]
	internal extern static int WorkerGetLicenseEdition(int dwID, out int pVal);
	/// <summary>
	/// The enum is passed as its underlying integer value.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetLicenseEdition")]
	internal extern static int WorkerSetLicenseEdition(int dwID, LicenseEditionType edition);
	/// <summary>
	/// Unlike most imports in this class, this one takes no worker id.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="UnlockControl", ExactSpelling=true)]
	internal extern static int UnlockControl(int pw0, int pw1, int pw2, int pw3);
	/// <summary>
	/// hDIB is passed as a raw handle and is not managed by the marshaler.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerAnalyzeField")]
	internal extern static int WorkerAnalyzeField(int dwID, IntPtr hDIB);
	/// <summary>
	/// The caller supplies a raw one-bit-per-pixel buffer. Note that height comes before Width.
	/// Stride is the number of bytes per row, at least (width+7)/8; for example, a 100-pixel-wide
	/// row needs at least 13 bytes.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerAnalyzeFieldBitmap1bpp")]
	internal extern static int WorkerAnalyzeFieldBitmap1bpp(int dwID, int height, int Width, 
                                                                    int stride, int color, IntPtr pPixels);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerAnalyzeCharacter")]
	internal extern static int WorkerAnalyzeCharacter(int dwID, IntPtr hDIB);
	/// <summary>
	/// Takes the same raw buffer layout as WorkerAnalyzeFieldBitmap1bpp.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerAnalyzeCharacterBitmap1bpp")]
	internal extern static int WorkerAnalyzeCharacterBitmap1bpp(int dwID, int height, int Width, 
                                                                        int stride, int color, IntPtr pPixels);
	/// <summary>
	/// The trained character and its training type are both passed as int codes.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerTrainCharacter")]
	internal extern static int WorkerTrainCharacter(int dwID, IntPtr hDIB, int trainChar, int trainType);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetClassifier")]
	internal extern static int WorkerGetClassifier(int dwID, out int classifier);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetClassifier")]
	internal extern static int WorkerSetClassifier(int dwID, int classifier);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetArea")]
	internal extern static int WorkerGetArea(int dwID, out int pX, out int pY, out int pWidth, out int pHeight);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetArea")]
	internal extern static int WorkerSetArea(int dwID, int newX, int newY, int newWidth, int newHeight);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetFieldType")]
	internal extern static int WorkerGetFieldType(int dwID, out int fieldType);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetFieldType")]
	internal extern static int WorkerSetFieldType(int dwID, int fieldType);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetMinimumCharacterConfidence")]
	internal extern static int WorkerGetMinimumCharacterConfidence(int dwID, out int confidence);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetMinimumCharacterConfidence")]
	internal extern static int WorkerSetMinimumCharacterConfidence(int dwID, int confidence);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetRejectCharacter")]
	internal extern static int WorkerGetRejectCharacter(int dwID, out int rejectChar);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetRejectCharacter")]
	internal extern static int WorkerSetRejectCharacter(int dwID, int rejectChar);
	/// <summary>
	/// The mask list length is set separately from its entries. Each entry is addressed by index
	/// and set either as a string or as an int.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetCustomCharacterMasksLength")]
	internal extern static int WorkerSetCustomCharacterMasksLength(int dwID, int length);
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerSetCustomCharacterMasksString")]
	internal extern static int WorkerSetCustomCharacterMasksString(int dwID, int index, string charSet);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetCustomCharacterMasksLong")]
	internal extern static int WorkerSetCustomCharacterMasksLong(int dwID, int index, int charSet);
	/// <summary>
	/// The out bool is marshaled as a four-byte BOOL by default.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerCharacterSetIsKnown")]
	internal extern static int WorkerCharacterSetIsKnown(int dwID, out bool isKnown);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetCharacterSetType")]
	internal extern static int WorkerGetCharacterSetType(int dwID, out int charSet);
	/// <summary>
	/// MarshalAs LPWStr makes the UTF-16 pointer marshaling explicit for this string argument.
	/// </summary>
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerCharacterSetIsContained")]
	internal extern static int WorkerCharacterSetIsContained(int dwID, [MarshalAs(UnmanagedType.LPWStr)] string charSet, out bool isContained);
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerSetCharacterSetString")]
	internal extern static int WorkerSetCharacterSetString(int dwID, [MarshalAs(UnmanagedType.LPWStr)] string charSet);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetCharacterSetLong")]
	internal extern static int WorkerSetCharacterSetLong(int dwID, int charSet);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationSplitOverlappingChars")]
	internal extern static int WorkerGetSegmentationSplitOverlappingChars(int dwID, out bool split);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationSplitOverlappingChars")]
	internal extern static int WorkerSetSegmentationSplitOverlappingChars(int dwID, bool split);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationSplitMergedChars")]
	internal extern static int WorkerGetSegmentationSplitMergedChars(int dwID, out bool split);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationSplitMergedChars")]
	internal extern static int WorkerSetSegmentationSplitMergedChars(int dwID, bool split);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationDetectSpaces")]
	internal extern static int WorkerGetSegmentationDetectSpaces(int dwID, out bool detect);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationDetectSpaces")]
	internal extern static int WorkerSetSegmentationDetectSpaces(int dwID, bool detect);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationMultipleTextLines")]
	internal extern static int WorkerGetSegmentationMultipleTextLines(int dwID, out bool multiple);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationMultipleTextLines")]
	internal extern static int WorkerSetSegmentationMultipleTextLines(int dwID, bool multiple);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationMaximumBlobSize")]
	internal extern static int WorkerGetSegmentationMaximumBlobSize(int dwID, out int size);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationMaximumBlobSize")]
	internal extern static int WorkerSetSegmentationMaximumBlobSize(int dwID, int size);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationMinimumTextLineHeight")]
	internal extern static int WorkerGetSegmentationMinimumTextLineHeight(int dwID, out int height);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationMinimumTextLineHeight")]
	internal extern static int WorkerSetSegmentationMinimumTextLineHeight(int dwID, int height);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationCharacterBaseline")]
	internal extern static int WorkerGetSegmentationCharacterBaseline(int dwID, out int pBaseline);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationCharacterBaseline")]
	internal extern static int WorkerSetSegmentationCharacterBaseline(int dwID, int baseline);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetSegmentationCharacterAscenderHeight")]
	internal extern static int WorkerGetSegmentationCharacterAscenderHeight(int dwID, out int pHeight);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSetSegmentationCharacterAscenderHeight")]
	internal extern static int WorkerSetSegmentationCharacterAscenderHeight(int dwID, int height);
	/// <summary>
	/// TextBlockResult.FillResult uses the text block imports to read the block's area and line
	/// count, then selects each line by index.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetTextBlockArea")]
	internal extern static int WorkerGetTextBlockArea(int dwID, out int areaX, out int areaY, out int areaWidth, out int areaHeight);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetTextBlockNumberTextLines")]
	internal extern static int WorkerGetTextBlockNumberTextLines(int dwID, out int numTextLines);
	/// <summary>
	/// Selection changes state inside the worker. Calls made after it on the same id refer to the
	/// chosen line until another line is selected.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSelectTextLine")]
	internal extern static int WorkerSelectTextLine(int dwID, int index);
	/// <summary>
	/// TextLineResult.FillResult calls this right after WorkerSelectTextLine, so the area returned
	/// belongs to the line selected most recently.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetTextLineArea")]
	internal extern static int WorkerGetTextLineArea(int dwID, out int areaX, out int areaY, out int areaWidth, out int areaHeight);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetTextLineNumberCharacters")]
	internal extern static int WorkerGetTextLineNumberCharacters(int dwID, out int numCharacters);
	/// <summary>
	/// Character selection happens within the currently selected text line, so a character index
	/// only makes sense after the matching WorkerSelectTextLine call.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerSelectCharacter")]
	internal extern static int WorkerSelectCharacter(int dwID, int index);
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetCharacterArea")]
	internal extern static int WorkerGetCharacterArea(int dwID, out int areaX, out int areaY, out int areaWidth, out int areaHeight);
	/// <summary>
	/// A single character can have several results, so the text and confidence calls below each
	/// take a resultIndex.
	/// </summary>
	[DllImport(WorkerName.workerDLL, EntryPoint="WorkerGetCharacterNumberResults")]
	internal extern static int WorkerGetCharacterNumberResults(int dwID, out int numResults);
	/// <summary>
	/// The character text comes back as an unmanaged pointer that the caller converts.
	/// </summary>
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerGetCharacterText")]
	internal extern static int WorkerGetCharacterText(int dwID, int resultIndex, out IntPtr text);
	[DllImport(WorkerName.workerDLL, CharSet=CharSet.Unicode, EntryPoint="WorkerGetCharacterConfidence")]
	internal extern static int WorkerGetCharacterConfidence(int dwID, int resultIndex, out int resultConfidence);
	#endregion
	#region "Methods - C# support for manipulation of function pointers"

	/// <summary>
	/// DesignRun.
	/// </summary>
	internal delegate bool DesignRunProc(int dwID);
	#endregion
	
	/// <summary>
	/// Returns the simple name of the worker DLL.
	/// </summary>
	private static string GetWorkerDllName()
	{
		// This is the same constant used as the DllImport target, so the loader receives exactly
		// the library name the imports bind to.
		return WorkerName.workerDLL;
	}
	
	/// <summary>
	/// Returns the name of the worker DLL.
	/// </summary>
	private static string GetWorkerDllResourceName()
	{
		// Prefixes the library name with the namespace to form the embedded manifest resource name
		// passed to the loader.
		return "DorreVik.WinForms.SmartZone1." + WorkerName.workerDLL;
	}
	
	/// <summary>
	/// Loads the worker DLL from the resource.
	/// </summary>
	internal static void LoadWorkerDllFromResource()
	{
		// Serializes loading and unloading across threads so that workerLoader and workerDllLoaded
		// change together.
		lock (typeof(WorkerImports))
		{
			try
			{
				// After a successful load, later calls do nothing. The flag is set only once
				// WorkerLoaderInitialize returns, so a failed attempt leaves it false and the next
				// call retries with a fresh loader.
				if (workerDllLoaded == false)
				{
					// Only the loader that loads the library is kept, so UnloadWorkerDll frees it.
					workerLoader = new WorkerLoader();
					// Passes three values to the loader: the simple library name, the module GUID
					// and the resource name.
					workerLoader.WorkerLoaderInitialize(GetWorkerDllName(),
						OCRGUID, GetWorkerDllResourceName());
					workerDllLoaded = true;
				}
			}
			catch (WorkerLoaderException e)
			{
				// Checks whether the loader's extraction path exists on disk. If it does, the file
				// was extracted but initialization still failed, and that case is reported as an
				// InternalErrorException with a fixed message and no inner exception.
				if (System.IO.File.Exists(workerLoader.GetExtractionNameAndPath()))
				{
					throw new InternalErrorException("Could not initialize SmartZone, are all of the correct files on this PC?");
				}
				else
				{
					// If no extracted file exists, the loader's own exception propagates to the
					// caller.
					throw e;
				}
			}
		}
	}
	
	/// <summary>
	/// Unloads the worker DLL.
	/// </summary>
	internal static void UnloadWorkerDll()
	{
		lock (typeof(WorkerImports))
		{
			// Unloading when nothing is loaded is a no-op, so this call is safe to repeat.
			if (workerDllLoaded)
			{
				// Terminates the same loader instance that performed the load.
				workerLoader.WorkerLoaderTerminate();
				// The flag is cleared only after WorkerLoaderTerminate returns, so a later
				// LoadWorkerDllFromResource creates a new loader. If Terminate throws, the flag
				// stays true.
				workerDllLoaded = false;
			}
		}
	}

}

}
