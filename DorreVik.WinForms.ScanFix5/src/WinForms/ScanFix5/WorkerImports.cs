/*
 * Declares the managed entry points into a native imaging library and loads that library from a
 * resource embedded in this assembly. Most entry points take an int session identifier first and
 * return an int status, with an ErrorInfo object marshaled both ways for details. Image operations
 * pass the image handle by reference, so the native side can hand back a different handle. A
 * second group of entry points builds a per-session list of operations by index, runs that list on
 * one image, then reads each step's options and results back by index. LoadWorkerDllFromResource
 * and UnloadWorkerDll share two static fields under a lock on the type, so the library is set up
 * once and is only set up again after an unload.
 */
using System;
using System.Runtime.InteropServices;
using DorreVik.WinForms.Loader;

namespace DorreVik.WinForms.ScanFix5
{
	/// <summary>
	/// Holds only static members: the P/Invoke declarations plus the load and unload state for the
	/// native library they call.
	/// </summary>
	internal class WorkerImports
	{
		/// <summary>
		/// The single loader for the whole process. It is created on the first load, used again by
		/// UnloadWorkerDll, and replaced by a new instance on any load that follows an unload.
		/// </summary>
		private static WorkerLoader workerLoader;
		/// <summary>
		/// True between a successful LoadWorkerDllFromResource and the next UnloadWorkerDll. It is
		/// read and written only inside lock(typeof(WorkerImports)), so a load and an unload on two
		/// threads cannot interleave.
		/// </summary>
		private static bool workerDllLoaded = false;

		#region FUNCTIONS

		#region Control Structure

		/// <summary>
		/// Returns the new session identifier through dwID as an IntPtr. The other entry points
		/// take dwID as an int, so callers convert the value before passing it on.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerInitialize")]
		internal static extern int WorkerInitialize(out IntPtr dwID);
	
		/// <summary>
		/// Takes an existing identifier as an int and returns a second one through dwPegID. It also
		/// registers a DesignRunProc callback with an int of caller data, in the same way as
		/// SetDesignRun.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerInitialize2")]
		internal static extern int WorkerInitialize2(int dwID, out IntPtr dwPegID, DesignRunProc pfnDRProc, int dwDRData);
	
		/// <summary>
		/// Ends the session named by dwID. No ErrorInfo is passed, so the int return is the only
		/// outcome the caller gets.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDestroy")]
		internal static extern int WorkerDestroy (int dwID);
	
		/// <summary>
		/// Marshaled to native code as a function pointer, and its bool return goes back as a
		/// 4-byte Win32 BOOL. Keep a managed reference to any delegate passed to WorkerInitialize2
		/// or SetDesignRun for as long as native code may call it. The garbage collector does not
		/// track the native copy, and a collected delegate leaves a dangling pointer.
		/// </summary>
		internal delegate bool DesignRunProc(int dwID);
	
		/// <summary>
		/// The managed name differs from the export, which EntryPoint names as "DesignRun".
		/// ExactSpelling makes the runtime look up exactly that name, without trying an A or W
		/// suffix.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="DesignRun", ExactSpelling=true)]
		internal static extern int SetDesignRun(int dwID, DesignRunProc pfnDR, int dwUser);
	
		/// <summary>
		/// The four key words go in as separate ints. The bool result is read from a 4-byte BOOL,
		/// so any nonzero native value becomes true.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerIntegratorKey")]
		internal static extern bool WorkerIntegratorKey(int dwID, int pw0, int pw1, int pw2, int pw3);

        /// <summary>
        /// No CharSet is set, so the string is copied to native memory as an ANSI string for the
        /// call and is only passed in. Like UnlockControl, it takes no session identifier.
        /// </summary>
        [DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint = "SetLicensedURL", ExactSpelling = true)]
        internal static extern int WorkerSetLicensedURL(string LicensedURL);

		/// <summary>
		/// dwMode is passed as a raw int; what each value means is decided on the native side.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetRunTime")]
		internal static extern int WorkerSetRunTime(int dwID, int dwMode);
	
		/// <summary>
		/// Reads the mode as a plain int through pVal, while WorkerSetEvalMode takes
		/// License.EvaluationChoice. Callers cast between the two.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetEvalMode")]
		internal static extern int WorkerGetEvalMode(int dwID, out int pVal);
	
		/// <summary>
		/// The enum argument crosses as its underlying integer type.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetEvalMode")]
		internal static extern int WorkerSetEvalMode(int dwID, License.EvaluationChoice mode);
	
		/// <summary>
		/// Reads the edition as a plain int, which callers cast back to License.LicenseChoice to
		/// match the setter below.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetLicenseEdition")]
		internal static extern int WorkerGetLicenseEdition(int dwID, out int pVal);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetLicenseEdition")]
		internal static extern int WorkerSetLicenseEdition(int dwID, License.LicenseChoice edition);
	
		/// <summary>
		/// Takes no session identifier, unlike most calls here. ExactSpelling makes the runtime
		/// bind to the export name "UnlockControl" exactly.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="UnlockControl", ExactSpelling=true)]
		internal static extern int WorkerUnlockControl(int pw0, int pw1, int pw2, int pw3);
	
		/// <summary>
		/// The debug flag is read through pVal as an int, and WorkerSetDebug below writes it as an
		/// int.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetDebug")]
		internal static extern int WorkerGetDebug(int dwID, out int pVal);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetDebug")]
		internal static extern int WorkerSetDebug(int dwID, int newVal);
	
		/// <summary>
		/// Returns the log file name as a raw unmanaged pointer, not a string, so the marshaler
		/// neither copies nor frees it. Because no string parameter is marshaled here,
		/// CharSet.Unicode only changes the export lookup: the runtime tries the W-suffixed name
		/// first, then the plain one.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetDebugLogFile", CharSet=CharSet.Unicode)]
		internal static extern int WorkerGetDebugLogFile(int dwID, out IntPtr pVal);
	
		/// <summary>
		/// newVal is marshaled as a UTF-16 string because of CharSet.Unicode. Problems with setting
		/// the log file come back through errorInfo.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetDebugLogFile", CharSet=CharSet.Unicode)]
		internal static extern int WorkerSetDebugLogFile(int dwID, string newVal, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Error level is passed as a raw int in both directions; WorkerSetErrorLevel below also
		/// reports through errorInfo.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetErrorLevel")]
		internal static extern int WorkerGetErrorLevel(int dwID, out int pVal);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetErrorLevel")]
		internal static extern int WorkerSetErrorLevel(int dwID, int newVal, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Sends a UTF-16 message plus an int value to the session's log.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerLogMessage", CharSet=CharSet.Unicode)]
		internal static extern int WorkerLogMessage(int dwID, string msg, int val, [In, Out] ErrorInfo errorInfo);
	
		#endregion
	
		#region Image Import/Export

		/// <summary>
		/// buf is a raw IntPtr, so the marshaler neither pins nor copies the pixel data. The caller
		/// must keep that memory valid and fixed for the whole call. The caller also supplies the
		/// geometry (bpp, planes, stride, width, height, resolution) that describes buf. The
		/// palette travels as a reference to one RGBQUAD, with nColors alongside it. The resulting
		/// image handle comes back through hdib.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerImportFromBitmap")]
		internal static extern int WorkerImportFromBitmap(int dwID, ref IntPtr hdib, int bpp, int planes, int stride, int xres, int yres, int width, int height, int zeroColor, IntPtr buf, int nColors, ref RGBQUAD pPalette, [In, Out] ErrorInfo errorInfo);

		/// <summary>
		/// The same import as WorkerImportFromBitmap, but without the zeroColor, nColors and
		/// palette arguments.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerImportFromBitmap24")]
		internal static extern int WorkerImportFromBitmap24(int dwID, ref IntPtr hdib, int bpp, int planes, int stride, int xres, int yres, int width, int height, IntPtr buf, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Builds a native image from an existing bitmap handle and returns it through hdib. The
		/// bitmap handle itself is passed by value.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerImportFromHbitmap")]
		internal static extern int WorkerImportFromHbitmap(int dwID, ref IntPtr hdib, IntPtr hbitmap, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// hdib is only read here; the new bitmap handle is written into hbitmap.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerExportToHbitmap")]
		internal static extern int WorkerExportToHbitmap(int dwID, IntPtr hdib, ref IntPtr hbitmap, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Produces a second handle in newHdib and leaves the source hdib as it was passed, so the
		/// caller holds both afterwards.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerExportToHdib")]
		internal static extern int WorkerExportToHdib(int dwID, IntPtr hdib, ref IntPtr newHdib, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Releases the image behind hdib. After this the handle must not be passed to any other
		/// call.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerFreeImage")]
		internal static extern int WorkerFreeImage(int dwID, IntPtr hdib, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// imageWidth is passed by ref, so it goes in with its current value and comes back holding
		/// what the native side wrote. WorkerGetImageHeight below works the same way.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetImageWidth")]
		internal static extern int WorkerGetImageWidth(int dwID, IntPtr hdib, ref int imageWidth, [In, Out] ErrorInfo errorInfo);

		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetImageHeight")]
		internal static extern int WorkerGetImageHeight(int dwID, IntPtr hdib, ref int imageHeight, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Both values come back as floats through ref. The names give the unit as pixels per
		/// meter; at that unit, 300 dots per inch is 300 / 0.0254, which is about 11811.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetImageResolution")]
		internal static extern int WorkerGetImageResolution(int dwID, IntPtr hdib, ref float xPixelsPerMeter, ref float yPixelsPerMeter, [In, Out] ErrorInfo errorInfo);

		/// <summary>
		/// Unlike the getter, the setters take hdib by ref, so setting a resolution can return a
		/// different handle.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetImageXResolution")]
		internal static extern int WorkerSetImageXResolution(int dwID, ref IntPtr hdib, float xPixelsPerMeter, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSetImageYResolution")]
		internal static extern int WorkerSetImageYResolution(int dwID, ref IntPtr hdib, float yPixelsPerMeter, [In, Out] ErrorInfo errorInfo);

		#endregion
	
		#region Image Processing Functions

		/// <summary>
		/// This is the pattern for the processing calls that follow. hdib is by ref, and the caller
		/// must keep the handle that comes back. The options object is copied in only, since
		/// reference types default to [In]. The results object is [In, Out], so what the native
		/// side writes is copied back into it.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDeskew")]
		internal static extern int WorkerDeskew(int dwID, ref IntPtr hdib, InternalDeskewOptions options, [In, Out] DeskewResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDespeckle")]
		internal static extern int WorkerDespeckle(int dwID, ref IntPtr hdib, DespeckleOptions options, [In, Out] DespeckleResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveLines")]
		internal static extern int WorkerRemoveLines(int dwID, ref IntPtr hdib, LineRemovalOptions options, [In, Out] LineRemovalResults results, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// rotationAngle is a double. padColor is passed by reference to fill the area the rotation
		/// uncovers.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRotate")]
		internal static extern int WorkerRotate(int dwID, ref IntPtr hdib, double rotationAngle, ref RGBQUAD padColor, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Takes no options, and WorkerFlip and WorkerNegate below do the same, so only the handle
		/// and the error details cross the boundary.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerMirror")]
		internal static extern int WorkerMirror(int dwID, ref IntPtr hdib, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerFlip")]
		internal static extern int WorkerFlip(int dwID, ref IntPtr hdib, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerNegate")]
		internal static extern int WorkerNegate(int dwID, ref IntPtr hdib, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// DilateOptions is passed in only, and WorkerErode takes ErodeOptions the same way;
		/// neither call has a results object.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDilate")]
		internal static extern int WorkerDilate(int dwID, ref IntPtr hdib, DilateOptions options, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerErode")]
		internal static extern int WorkerErode(int dwID, ref IntPtr hdib, ErodeOptions options, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// allowPadding is marshaled as a 4-byte BOOL. padColor gives the fill for any part of the
		/// x, y, w, h rectangle that falls outside the image when padding is allowed.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerGetRectangle")]
		internal static extern int WorkerGetRectangle(int dwID, ref IntPtr hdib, int x, int y, int w, int h, bool allowPadding, ref RGBQUAD padColor, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSmoothZoom")]
		internal static extern int WorkerSmoothZoom(int dwID, ref IntPtr hdib, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Takes the angle as a double, together with a pad color, in the same way as WorkerRotate.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerShear")]
		internal static extern int WorkerShear(int dwID, ref IntPtr hdib, double degreesClockwise, ref RGBQUAD padColor, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Detection calls still take hdib by ref, like the calls that change the image, so callers
		/// treat the returned handle the same way.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDetectBlankPage")]
		internal static extern int WorkerDetectBlankPage(int dwID, ref IntPtr hdib, BlankPageDetectOptions options, [In, Out] BlankPageDetectResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerDetectBlankRectangle")]
		internal static extern int WorkerDetectBlankRectangle(int dwID, ref IntPtr hdib, InternalBlankRectangleDetectOptions options, [In, Out] BlankRectangleDetectResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerCorrectNegativePage")]
		internal static extern int WorkerCorrectNegativePage(int dwID, ref IntPtr hdib, NegativeCorrectionOptions options, [In, Out] NegativeCorrectionResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveBlobs")]
		internal static extern int WorkerRemoveBlobs(int dwID, ref IntPtr hdib, InternalBlobRemovalOptions options, [In, Out] BlobRemovalResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveDotShading")]
		internal static extern int WorkerRemoveDotShading(int dwID, ref IntPtr hdib, DotShadingRemovalOptions options, [In, Out] DotShadingRemovalResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveInverseText")]
		internal static extern int WorkerRemoveInverseText(int dwID, ref IntPtr hdib, InverseTextOptions options, [In, Out] InverseTextResults results, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Separate doubles give the horizontal and vertical factors, so the two axes can be scaled
		/// independently.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerScale")]
		internal static extern int WorkerScale(int dwID, ref IntPtr hdib, double horizontal, double vertical, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerSmoothObjects")]
		internal static extern int WorkerSmoothObjects(int dwID, ref IntPtr hdib, int amount, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// This is the one direct processing call whose options are [In, Out], so values the native
		/// side writes into them are copied back to the caller's object. autoBinarize is marshaled
		/// as a 4-byte BOOL.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerBinarize")]
		internal static extern int WorkerBinarize(int dwID, ref IntPtr hdib, [In, Out] InternalBinarizeOptions options, bool autoBinarize, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Border removal takes the Internal options type, and WorkerRemoveCombs below takes the
		/// public CombRemovalOptions.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveBorder")]
		internal static extern int WorkerRemoveBorder(int dwID, ref IntPtr hdib, InternalBorderRemovalOptions options, [In, Out] BorderRemovalResults results, [In, Out] ErrorInfo errorInfo);
	
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRemoveCombs")]
		internal static extern int WorkerRemoveCombs(int dwID, ref IntPtr hdib, CombRemovalOptions options, [In, Out] CombRemovalResults results, [In, Out] ErrorInfo errorInfo);
	
		/// <summary>
		/// Image registration follows the options-in, results-in-and-out pattern of WorkerDeskew.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerRegisterImage")]
		internal static extern int WorkerRegisterImage(int dwID, ref IntPtr hdib, ImageRegistrationOptions options, [In, Out] ImageRegistrationResults results, [In, Out] ErrorInfo errorInfo);
	
		#endregion
	
		#region Reading / Writing

		/// <summary>
		/// ErrorInfo comes before the data argument here, unlike the image calls. The Stream
		/// argument is a UTF-16 string carrying the session's saved settings.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerReadFromStream", CharSet=CharSet.Unicode)]
		internal static extern int WorkerReadFromStream(int dwID, [In, Out] ErrorInfo info, string Stream);

		/// <summary>
		/// Returns the written data as a raw pointer. The declaration leaves reading that memory
		/// and releasing it to the caller.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerWriteToStream", CharSet=CharSet.Unicode)]
		internal static extern int WorkerWriteToStream(int dwID, [In, Out] ErrorInfo info, out IntPtr Stream);
	
		#endregion
	
		#region Enhancements

		/// <summary>
		/// Runs the session's list of operations on one image. The list is built with the Insert
		/// calls below, in index order. hdib is by ref, so the caller keeps the handle that comes
		/// back. The step results can then be read with the GetResult calls.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerExecuteEnhancements")]
		internal static extern int WorkerExecuteEnhancements(int dwID, ref IntPtr hdib, [In, Out] ErrorInfo info);
	
		/// <summary>
		/// Empties the session's operation list, so any indexes used for earlier Insert or Get
		/// calls no longer apply.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsClear")]
		internal static extern int WorkerEnhancementsClear(int dwID, [In, Out] ErrorInfo info);
	
		/// <summary>
		/// count is by ref and is filled with the number of operations in the list. Valid indexes
		/// for the Get calls are then 0 to count - 1, assuming the list is zero-based.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetCount")]
		internal static extern int WorkerEnhancementsGetCount(int dwID, [In, Out] ErrorInfo info, ref int count);
	
		/// <summary>
		/// The int is passed by value.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsRemove")]
		internal static extern int WorkerEnhancementsRemove(int dwID, [In, Out] ErrorInfo info, [In,Out]int count);
	
		/// <summary>
		/// This is the pattern for every Insert call. The options are copied in as they are at the
		/// time of the call, and Index gives the position in the list. Changing the managed options
		/// object afterwards does not change the stored step unless the operation is inserted
		/// again.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertDeskew")]
		internal static extern int WorkerEnhancementsInsertDeskew(int dwID,[In]InternalDeskewOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertDespeckle")]
		internal static extern int WorkerEnhancementsInsertDespeckle(int dwID,[In]DespeckleOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveLines")]
		internal static extern int WorkerEnhancementsInsertRemoveLines(int dwID,[In]LineRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRotate")]
		internal static extern int WorkerEnhancementsInsertRotate(int dwID,[In]InternalRotateOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Operations with no settings take only the index, as Flip, Negate, SmoothZoom and
		/// AutoBinarize do below.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertMirror")]
		internal static extern int WorkerEnhancementsInsertMirror(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertFlip")]
		internal static extern int WorkerEnhancementsInsertFlip(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertNegate")]
		internal static extern int WorkerEnhancementsInsertNegate(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertDilate")]
		internal static extern int WorkerEnhancementsInsertDilate(int dwID,[In]DilateOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertErode")]
		internal static extern int WorkerEnhancementsInsertErode(int dwID,[In]ErodeOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// In the list, the rectangle settings travel as one InternalGetRectangleOptions object,
		/// while the direct WorkerGetRectangle takes separate scalars.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertGetRectangle")]
		internal static extern int WorkerEnhancementsInsertGetRectangle(int dwID,[In]InternalGetRectangleOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertSmoothZoom")]
		internal static extern int WorkerEnhancementsInsertSmoothZoom(int dwID,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// The list form of shear takes an InternalShearOptions object in place of the direct
		/// call's angle and pad color arguments.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertShear")]
		internal static extern int WorkerEnhancementsInsertShear(int dwID,[In]InternalShearOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertDetectBlankPage")]
		internal static extern int WorkerEnhancementsInsertDetectBlankPage(int dwID,[In]BlankPageDetectOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertDetectBlankRectangle")]
		internal static extern int WorkerEnhancementsInsertDetectBlankRectangle(int dwID,[In]InternalBlankRectangleDetectOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertCorrectNegativePage")]
		internal static extern int WorkerEnhancementsInsertCorrectNegativePage(int dwID,[In]NegativeCorrectionOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveBlobs")]
		internal static extern int WorkerEnhancementsInsertRemoveBlobs(int dwID,[In]InternalBlobRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveDotShading")]
		internal static extern int WorkerEnhancementsInsertRemoveDotShading(int dwID, [In]DotShadingRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveInverseText")]
		internal static extern int WorkerEnhancementsInsertRemoveInverseText(int dwID,[In]InverseTextOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// The list step is named Rescale and takes RescaleOptions, whereas the direct call is
		/// WorkerScale with two doubles.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRescale")]
		internal static extern int WorkerEnhancementsInsertRescale(int dwID,[In]RescaleOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// SmoothObjectsOptions stands in for the single int amount of WorkerSmoothObjects.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertSmoothObjects")]
		internal static extern int WorkerEnhancementsInsertSmoothObjects(int dwID,[In]SmoothObjectsOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Fixed and automatic binarization are separate list entries, in place of the bool flag
		/// that WorkerBinarize takes.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertBinarize")]
		internal static extern int WorkerEnhancementsInsertBinarize(int dwID, [In]InternalBinarizeOptions options, [In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Automatic binarization takes no options object and is stored at Index.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertAutoBinarize")]
		internal static extern int WorkerEnhancementsInsertAutoBinarize(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveBorder")]
		internal static extern int WorkerEnhancementsInsertRemoveBorder(int dwID,[In]InternalBorderRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// The list form takes InternalCombRemovalOptions, while the direct WorkerRemoveCombs takes
		/// CombRemovalOptions.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRemoveCombs")]
		internal static extern int WorkerEnhancementsInsertRemoveCombs(int dwID,[In]InternalCombRemovalOptions options,[In,Out] ErrorInfo info, int Index);

		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsInsertRegisterImage")]
		internal static extern int WorkerEnhancementsInsertRegisterImage(int dwID,[In]ImageRegistrationOptions options,[In,Out] ErrorInfo info, int Index);

		/// <summary>
		/// Writes the kind of operation at index into optionType. This tells the caller which
		/// WorkerEnhancementsGet… call matches the options stored there.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetOptionType")]
		internal static extern int WorkerEnhancementsGetOptionType(int dwID,[In,Out] ErrorInfo info, int index, ref SF_Enhancements optionType);
		
		/// <summary>
		/// This is the pattern for the Get calls. The options object is [In, Out], so the stored
		/// settings at Index are copied back into the caller's object.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDeskew")]
		internal static extern int WorkerEnhancementsGetDeskew(int dwID,[In,Out] InternalDeskewOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDespeckle")]
		internal static extern int WorkerEnhancementsGetDespeckle(int dwID,[In,Out] DespeckleOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveLines")]
		internal static extern int WorkerEnhancementsGetRemoveLines(int dwID,[In,Out] LineRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRotate")]
		internal static extern int WorkerEnhancementsGetRotate(int dwID,[In,Out] InternalRotateOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Operations with no settings have Get calls that return only a status, as Flip, Negate,
		/// SmoothZoom and AutoBinarize do below.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetMirror")]
		internal static extern int WorkerEnhancementsGetMirror(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetFlip")]
		internal static extern int WorkerEnhancementsGetFlip(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetNegate")]
		internal static extern int WorkerEnhancementsGetNegate(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDilate")]
		internal static extern int WorkerEnhancementsGetDilate(int dwID,[In,Out] DilateOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetErode")]
		internal static extern int WorkerEnhancementsGetErode(int dwID,[In,Out] ErodeOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetGetRectangle")]
		internal static extern int WorkerEnhancementsGetGetRectangle(int dwID,[In,Out] InternalGetRectangleOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetSmoothZoom")]
		internal static extern int WorkerEnhancementsGetSmoothZoom(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetShear")]
		internal static extern int WorkerEnhancementsGetShear(int dwID,[In,Out] InternalShearOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDetectBlankPage")]
		internal static extern int WorkerEnhancementsGetDetectBlankPage(int dwID,[In,Out] BlankPageDetectOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDetectBlankRectangle")]
		internal static extern int WorkerEnhancementsGetDetectBlankRectangle(int dwID,[In,Out] InternalBlankRectangleDetectOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetCorrectNegativePage")]
		internal static extern int WorkerEnhancementsGetCorrectNegativePage(int dwID,[In,Out] NegativeCorrectionOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveBlobs")]
		internal static extern int WorkerEnhancementsGetRemoveBlobs(int dwID,[In,Out] InternalBlobRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveDotShading")]
		internal static extern int WorkerEnhancementsGetRemoveDotShading(int dwID,[In,Out] DotShadingRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveInverseText")]
		internal static extern int WorkerEnhancementsGetRemoveInverseText(int dwID,[In,Out] InverseTextOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRescale")]
		internal static extern int WorkerEnhancementsGetRescale(int dwID,[In,Out] RescaleOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetSmoothObjects")]
		internal static extern int WorkerEnhancementsGetSmoothObjects(int dwID,[In,Out] SmoothObjectsOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Reads back the stored binarize settings at Index into the caller's
		/// InternalBinarizeOptions.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetBinarize")]
		internal static extern int WorkerEnhancementsGetBinarize(int dwID,[In,Out] InternalBinarizeOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetAutoBinarize")]
		internal static extern int WorkerEnhancementsGetAutoBinarize(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveBorder")]
		internal static extern int WorkerEnhancementsGetRemoveBorder(int dwID,[In,Out] InternalBorderRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveCombs")]
		internal static extern int WorkerEnhancementsGetRemoveCombs(int dwID,[In,Out] InternalCombRemovalOptions options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRegisterImage")]
		internal static extern int WorkerEnhancementsGetRegisterImage(int dwID,[In,Out] ImageRegistrationOptions options,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Writes the kind of result stored at index into resultType, so the caller can choose the
		/// matching GetResult call.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetResultType")]
		internal static extern int WorkerEnhancementsGetResultType(int dwID,[In,Out] ErrorInfo info, int index, ref SF_Enhancements resultType);
		
		/// <summary>
		/// Gives the number of stored results through count. It may differ from the operation
		/// count, so the two counts are read separately.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetResultsCount")]
		internal static extern int WorkerEnhancementsGetResultsCount(int dwID,[In,Out] ErrorInfo info, ref int count);
		
		/// <summary>
		/// Copies the deskew results recorded for step Index into the [In, Out] Results object.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDeskewResult")]
		internal static extern int WorkerEnhancementsGetDeskewResult(int dwID,[In, Out] DeskewResults Results,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDespeckleResult")]
		internal static extern int WorkerEnhancementsGetDespeckleResult(int dwID, [In, Out] DespeckleResults Results,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveLinesResult")]
		internal static extern int WorkerEnhancementsGetRemoveLinesResult(int dwID, [In, Out] LineRemovalResults Results,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Rotate has no results type, so this and the other object-free result getters below
		/// return only a status for Index.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRotateResult")]
		internal static extern int WorkerEnhancementsGetRotateResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetMirrorResult")]
		internal static extern int WorkerEnhancementsGetMirrorResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetFlipResult")]
		internal static extern int WorkerEnhancementsGetFlipResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetNegateResult")]
		internal static extern int WorkerEnhancementsGetNegateResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDilateResult")]
		internal static extern int WorkerEnhancementsGetDilateResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetErodeResult")]
		internal static extern int WorkerEnhancementsGetErodeResult(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetGetRectangleResult")]
		internal static extern int WorkerEnhancementsGetGetRectangleResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetSmoothZoomResult")]
		internal static extern int WorkerEnhancementsGetSmoothZoomResult(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetShearResult")]
		internal static extern int WorkerEnhancementsGetShearResult(int dwID, [In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDetectBlankPageResult")]
		internal static extern int WorkerEnhancementsGetDetectBlankPageResult(int dwID,[In, Out] BlankPageDetectResults Results,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetDetectBlankRectangleResult")]
		internal static extern int WorkerEnhancementsGetDetectBlankRectangleResult(int dwID,[In, Out] BlankRectangleDetectResults Results,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetCorrectNegativePageResult")]
		internal static extern int WorkerEnhancementsGetCorrectNegativePageResult(int dwID, [In, Out] NegativeCorrectionResults Results,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// The parameter is named options but has the type BlobRemovalResults; it is filled like
		/// the other results objects. The two calls after this one follow the same shape.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveBlobsResult")]
		internal static extern int WorkerEnhancementsGetRemoveBlobsResult(int dwID, [In, Out] BlobRemovalResults options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveDotShadingResult")]
		internal static extern int WorkerEnhancementsGetRemoveDotShadingResult(int dwID, [In, Out] DotShadingRemovalResults options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveInverseTextResult")]
		internal static extern int WorkerEnhancementsGetRemoveInverseTextResult(int dwID, [In, Out] InverseTextResults options,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRescaleResult")]
		internal static extern int WorkerEnhancementsGetRescaleResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetSmoothObjectsResult")]
		internal static extern int WorkerEnhancementsGetSmoothObjectsResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetBinarizeResult")]
		internal static extern int WorkerEnhancementsGetBinarizeResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetAutoBinarizeResult")]
		internal static extern int WorkerEnhancementsGetAutoBinarizeResult(int dwID,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Border removal results for step Index are copied back into the caller's
		/// BorderRemovalResults.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveBorderResult")]
		internal static extern int WorkerEnhancementsGetRemoveBorderResult(int dwID, [In, Out] BorderRemovalResults Results,[In,Out] ErrorInfo info, int Index);
		
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRemoveCombsResult")]
		internal static extern int WorkerEnhancementsGetRemoveCombsResult(int dwID, [In, Out] CombRemovalResults Results,[In,Out] ErrorInfo info, int Index);
		
		/// <summary>
		/// Image registration results for step Index come back through the [In, Out] Results
		/// object.
		/// </summary>
		[DllImport("DorreVik.Common.ScanFix5.5.0.58.0.ssm", EntryPoint="WorkerEnhancementsGetRegisterImageResult")]
		internal static extern int WorkerEnhancementsGetRegisterImageResult(int dwID, [In, Out] ImageRegistrationResults Results,[In,Out] ErrorInfo info, int Index);

		#endregion

		#endregion
	
		#region DLL NAME
		/// <summary>
		/// Get the file name of the worker dll
		/// </summary>
		static string GetWorkerDllName()
		{	
				// This is the same literal used as the library name in every DllImport attribute
				// above. If one copy is changed without the others, they name different files.
				return "DorreVik.Common.ScanFix5.5.0.58.0.ssm";
		}
		/// <summary>
		/// This is the resource name for our remote dll
		/// </summary>
		/// <returns>remote dll resource name</returns>
		static string GetWorkerDllResourceName()
		{
			string sNewDllName = "DorreVik.Common.ScanFix5.5.0.58.0.ssm";
			sNewDllName = sNewDllName.Replace(".dll",".ssm");
			// Gives "DorreVik.WinForms.ScanFix5.DorreVik.Common.ScanFix5.5.0.58.0.ssm", which must
			// equal the manifest resource name of the embedded file.
			return "DorreVik.WinForms.ScanFix5." + sNewDllName;
		}
		/// <summary>
		///  Loads the worker dll from the embedded resource.
		///  If the dll was already loaded this does not load it again.
		/// </summary>
		internal static void LoadWorkerDllFromResource()
		{
			// Locking on the type object serializes this method with UnloadWorkerDll. Two threads
			// calling at once therefore cannot both create a WorkerLoader.
			lock(typeof(WorkerImports))
			{
				// Repeated calls are no-ops while the library stays loaded.
				if(workerDllLoaded == false)
				{
					//create our shared instance within the same process of the worker
					//loader
					workerLoader = new WorkerLoader();
					// Passes the file name, a fixed GUID string and the manifest resource name to
					// the loader. If this throws, the flag below is not set, so a later call tries
					// again with a new loader.
					workerLoader.WorkerLoaderInitialize(WorkerImports.GetWorkerDllName(), "{FE74FCB3-C4B6-423f-9CD4-348E737F8A63}", WorkerImports.GetWorkerDllResourceName());
					// The flag is set only after WorkerLoaderInitialize returns normally.
					workerDllLoaded = true;
				}				
			}
		}
		/// <summary>
		/// Frees the dll straight from memory
		/// </summary>
		internal static void UnloadWorkerDll()
		{
			// Takes the same lock as LoadWorkerDllFromResource, so an unload cannot run in the
			// middle of a load.
			lock(typeof(WorkerImports))
			{
				// Calling this method when nothing is loaded, or calling it twice, does nothing.
				if(workerDllLoaded == true)
				{
					// Releases the library through the same loader instance that loaded it.
					workerLoader.WorkerLoaderTerminate();
					// workerLoader still refers to the terminated loader. The next
					// LoadWorkerDllFromResource replaces it with a new one.
					workerDllLoaded = false;
				}
			}
		}
		#endregion
	}
}
