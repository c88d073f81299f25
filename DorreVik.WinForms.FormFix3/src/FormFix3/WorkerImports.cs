/*
 * Declares the managed entry points into one native form-processing module, and the code that
 * loads that module from a resource embedded in this assembly. Every extern binds by export name
 * to the same module file and returns an int status, where WORKER_SUCCESSFUL is 0. Each also takes
 * an ErrorInfo that is marshaled in and back out, so the native side can report detail alongside
 * the status. A worker pointer comes from WorkerInitialize, and each _Constructor import turns it
 * into a native object pointer. Objects such as form images, form models, processors and result
 * objects are then configured with Set calls and passed to one another as IntPtr.
 * LoadWorkerDllFromResource and UnloadWorkerDll share the static loader state under a lock on this
 * class's Type.
 */
namespace DorreVik.WinForms.FormFix3

{
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using WorkerLoader = DorreVik.WinForms.Loader.WorkerLoader;


/// <summary>
/// Has only static members, so every caller in an AppDomain shares one loader and one loaded flag.
/// </summary>
internal class WorkerImports
{

#region Constants
/// <summary>
/// Length of 512 for OMR segment result text. Wherever a StringBuilder receives native text, the
/// buffer size passed alongside it must not exceed the builder's capacity; for example, new
/// StringBuilder(512) goes with a size of 512, or the native side may write past it.
/// </summary>
public const int OMR_MAX_SEGMENT_RESULT_LENGTH = 512;

/// <summary>
/// Zero, the value of the segmentError outputs in the OMR result calls that this constant names as
/// no error.
/// </summary>
public const int OMR_NO_SEGMENT_ERROR = 0;

/// <summary>
/// Status an extern returns when it succeeds. Anything else, including WORKER_NOT_SUCCESSFUL, means
/// the ErrorInfo passed to the call is the place to look for detail.
/// </summary>
public const int WORKER_SUCCESSFUL = 0;

/// <summary>
/// Failure status; it is 1 here, but callers comparing against WORKER_SUCCESSFUL also catch any
/// other nonzero code.
/// </summary>
public const int WORKER_NOT_SUCCESSFUL = 1;
/// <summary>
/// Handed to the loader together with the module name and the resource name; nothing else in this
/// class reads it.
/// </summary>
private const string pegasusComponentGuid = "{145F2833-4751-4ced-A23D-5BC2656754CF}";

#endregion // Constants

#region Workerloader
/// <summary>
/// Becomes true only after WorkerLoaderInitialize returns without throwing. A failed load therefore
/// leaves it false, and the next call tries again with a new loader.
/// </summary>
private static bool workerDllLoaded = false;
/// <summary>
/// Replaced on each fresh load. It is only meaningful while workerDllLoaded is true, and
/// UnloadWorkerDll terminates it.
/// </summary>
private static WorkerLoader workerLoader;
#endregion // Workerloader




#region Factory Methods


#region Delegates
/// <summary>
/// Because the return type is Boolean and no MarshalAs is given, the native side sees a 4-byte
/// Win32 BOOL. The delegate must stay referenced for as long as native code may call it, or the
/// garbage collector can reclaim it and leave the native pointer dangling.
/// </summary>
internal delegate Boolean DesignRunProc(System.IntPtr worker);

/// <summary>
/// Callbacks of this type hand a checksum back through the out parameter and return an int status.
/// dwUser is whatever value was given at registration, so one delegate can tell its registrations
/// apart.
/// </summary>
internal delegate int ReadChecksumCallback(out int Checksum, [In][Out] ErrorInfo errorInfo, int dwUser);

/// <summary>
/// Type arrives as a UTF-16 string. Content goes back as a raw pointer that the marshaler does not
/// manage, so whatever it points at has to remain readable while native code uses it.
/// </summary>
internal delegate int ReadDataItemCallback([MarshalAs(UnmanagedType.LPWStr)] [In] string Type, out System.IntPtr Content, [In][Out] ErrorInfo errorInfo, int dwUser);

/// <summary>
/// Same shape as ReadDataItemCallback; it is registered with the FormModel, which is the only place
/// this type is used.
/// </summary>
internal delegate int ReadFormImageCallback([MarshalAs(UnmanagedType.LPWStr)] [In] string Type, out System.IntPtr Content, [In][Out] ErrorInfo errorInfo, int dwUser);

/// <summary>
/// Unlike the read callbacks, both strings come in as UTF-16 text, so nothing has to be allocated
/// for the return path.
/// </summary>
internal delegate int WriteDataItemCallback([MarshalAs(UnmanagedType.LPWStr)] [In] string Type, [MarshalAs(UnmanagedType.LPWStr)] [In] string Content, [In][Out] ErrorInfo errorInfo, int dwUser);
#endregion // Delegates



/// <summary>
/// Every extern here leaves out EntryPoint, so the managed method name is the native export name it
/// binds to; renaming a method breaks its binding. CharSet.Unicode passes additionalDebugLogLines
/// as a wide string. The worker pointer returned here is the one every _Constructor import and the
/// license and diagnostics calls take.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerInitialize(
		out IntPtr worker,
		String additionalDebugLogLines,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Second initialization step. It works on a worker already returned by WorkerInitialize and hands
/// back dwPegID through an out pointer.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerInitialize2(
		IntPtr worker,
		out IntPtr dwPegID,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Releases the worker itself; the objects built from it are released separately, through
/// WorkerDestructor.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDestroy(
		IntPtr worker,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Takes neither a worker nor an ErrorInfo, so its int result is the only thing it reports.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerCanDestroy();

#region License Management

/// <summary>
/// The native side keeps pfnDR and dwUser and may call the delegate later, so the delegate instance
/// has to be held in a field on the managed side for as long as the worker exists.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetDesignRun(
        IntPtr worker,
		DesignRunProc pfnDR,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// dwMode is passed through as a plain int, with no type checking on the managed side.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetRunTime(
        IntPtr worker,
        int dwMode,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerGetEvalMode(
        IntPtr worker,
        out int pVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The mode is marshaled as its underlying integer value.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetEvalMode(
        IntPtr worker,
        EvaluationMode mode,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerGetLicenseEdition(
        IntPtr worker,
        out int pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetLicenseEdition(
        IntPtr worker,
        LicenseEditionType edition,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The key is passed as four separate 32-bit values, in the order pw0 to pw3.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerUnlockRuntime(
        IntPtr worker,
		int pw0,
		int pw1,
		int pw2,
		int pw3,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// unlockString is marshaled as a UTF-16 string and is not kept by the marshaler after the call
/// returns.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerUnlockWeb(
        IntPtr worker,
		String unlockString,
		[In][Out] ErrorInfo errorInfo);
#endregion // License Management

#region Diagnostics

/// <summary>
/// The debug setting is read back as a plain int through the out parameter.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerGetDebug(
        IntPtr worker,
        out int pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetDebug(
        IntPtr worker,
        int newVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The log file path comes back as a raw pointer, not a string. The caller reads it, for example
/// with Marshal.PtrToStringUni, and the marshaler neither copies nor frees that memory.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerGetDebugLogFile(
        IntPtr worker,
        out IntPtr pVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Same property as WorkerGetDebugLogFile, but the setter takes a managed string that is copied as
/// UTF-16 for the duration of the call.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerSetDebugLogFile(
        IntPtr worker,
        string newVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerGetErrorLevel(
        IntPtr worker,
        out ErrorLevel pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerSetErrorLevel(
        IntPtr worker,
        ErrorLevel newVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// msg goes out as UTF-16; val is passed along with it unchanged.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerLogMessage(
        IntPtr worker,
		string msg,
		int val,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Like the other out IntPtr string getters, it returns a pointer that the caller turns into text.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerGetInfo(
        IntPtr worker,
        out IntPtr pVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Takes an object pointer from one of the _Constructor imports rather than the worker, so it is
/// the release path for those objects.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDestructor(
        IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Takes an object pointer rather than the worker, unlike WorkerLogMessage, which otherwise has the
/// same parameters.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerWriteSatelliteLog(
        IntPtr pObject,
		string msg,
		int val,
		[In][Out] ErrorInfo errorInfo);
#endregion // Diagnostics

#region Global Methods

/// <summary>
/// Needs no worker and no ErrorInfo, so it can be called before WorkerInitialize as long as the
/// module can be found.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerGetBuildType(
        out int type);

/// <summary>
/// Despite being listed with the global methods, it takes an object pointer and returns the text as
/// a raw pointer.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerGetVersion(
		IntPtr pObject,
		out IntPtr pVal,
		[In][Out] ErrorInfo errorInfo);
#endregion // Global Methods

#region Drop Out Processor

/// <summary>
/// The object pointer written to pObject is what every WorkerDropOutProcessor_ call below takes as
/// its first argument.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// fieldImage and filledImage are form image objects and formModel a form model object, all passed
/// as raw pointers. registrationInformation comes from a registration result. Confidence is written
/// through the out parameter.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_CreateImageOfField(
        IntPtr pObject,
		IntPtr fieldImage,
		out Int32 Confidence,
		IntPtr filledImage,
		IntPtr registrationInformation,
		IntPtr formModel,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The area is four separate ints in X, Y, Width, Height order, and GetArea returns them in the
/// same order.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_SetArea(
        IntPtr pObject,
		int X,
		int Y,
		int Width,
		int Height,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_GetArea(
		IntPtr pObject,
		out int X,
		out int Y,
		out int Width,
		out int Height,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_SetDropOutMethod(
		IntPtr pObject,
		DropOutMethod DropOutMethod,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_GetDropOutMethod(
		IntPtr pObject,
		out DropOutMethod DropOutMethod,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The tolerance is an int, passed as is.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_SetAllowableMisRegistration(
		IntPtr pObject,
		int AllowableMisRegistration,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_GetAllowableMisRegistration(
		IntPtr pObject,
		out int AllowableMisRegistration,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The flag crosses as a 32-bit int; the Get form returns it the same way.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_SetPerformReconstruction(
		IntPtr pObject,
		int PerformReconstruction,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerDropOutProcessor_GetPerformReconstruction(
		IntPtr pObject,
		out int PerformReconstruction,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The stored settings are exchanged as a UTF-16 string. WriteToStream returns a raw pointer, so
/// round-tripping means converting that pointer to a string before passing it back to
/// ReadFromStream.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerDropOutProcessor_ReadFromStream(
		IntPtr pObject,
		string stream,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerDropOutProcessor_WriteToStream(
		IntPtr pObject,
		out IntPtr stream,
		[In][Out] ErrorInfo errorInfo);
#endregion // Drop Out Processor

#region FormImage

/// <summary>
/// Creates the image object that the FormModel, processors and registration calls take as an
/// IntPtr.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The arguments mirror a locked GDI+ bitmap: width and height in pixels, resolutions, stride in
/// bytes per row, and scan0 as the first row. scan0 must stay valid until the call returns, so the
/// bitmap stays locked across it. zeroIsBlack is a flag passed as an int.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_FromBitmap(
		IntPtr pObject,
		int width,
		int height,
		float horizontalResolution,
		float verticalResolution,
		int stride,
		IntPtr scan0,
		int zeroIsBlack,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Builds the image from a GDI bitmap handle in one call, instead of from raw pixel data.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_FromHbitmap(
		IntPtr pObject,
		IntPtr hbitmap,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Named as a copy, so it differs from WorkerFormImage_FromHdib, which also takes the ownDib flag.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_FromHdibCopy(
		IntPtr pObject,
		IntPtr hdib,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// ownDib is passed as an int flag alongside the handle. Whether the caller may still free the
/// handle afterwards depends on how the native side treats that flag.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_FromHdib(
		IntPtr pObject,
		IntPtr hdib,
		int ownDib,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// release is an int flag passed with the request. The handle comes back through the out parameter,
/// and the caller holds it from then on.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_ToHbitmap(
		IntPtr pObject,
		out IntPtr hbitmap,
		int release,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_ToHdib(
		IntPtr pObject,
		out IntPtr hdib,
		int release,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Resolutions cross as 32-bit floats, matching the resolution arguments of FromBitmap.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_SetHorizontalResolution(
		IntPtr pObject,
		float HorizontalResolution,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_GetHorizontalResolution(
		IntPtr pObject,
		out float HorizontalResolution,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_SetVerticalResolution(
		IntPtr pObject,
		float VerticalResolution,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_GetVerticalResolution(
		IntPtr pObject,
		out float VerticalResolution,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// GraphicsUnit from System.Drawing is marshaled as its underlying int value.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_SetResolutionUnit(
		IntPtr pObject,
		GraphicsUnit ResolutionUnit,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_GetResolutionUnit(
		IntPtr pObject,
		out GraphicsUnit ResolutionUnit,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Width and height are read-only from managed code here; there are no setters for them.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_GetWidth(
		IntPtr pObject,
		out int Width,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormImage_GetHeight(
		IntPtr pObject,
		out int Height,
		[In][Out] ErrorInfo errorInfo);
#endregion // FormImage

#region FormModel

/// <summary>
/// Creates the form model object that identification, drop-out and OMR calls take.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// These four registrations store a delegate and dwUser on the native model, so each delegate
/// passed must stay referenced by managed code while the model can still call it.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetReadChecksumCallback(
        IntPtr pObject,
		ReadChecksumCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetReadDataItemCallback(
        IntPtr pObject,
		ReadDataItemCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetWriteDataItemCallback(
        IntPtr pObject,
		WriteDataItemCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetReadFormImageCallback(
        IntPtr pObject,
		ReadFormImageCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// uniqueIdentifier is passed as an int on both the construct and verify calls, so the same value
/// can be used for both.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_ConstructTestDataItems(
        IntPtr pObject,
		int uniqueIdentifier,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_VerifyTestDataItems(
        IntPtr pObject,
		int uniqueIdentifier,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_ConstructDataItems(
		IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Takes only the object and an ErrorInfo.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_ReleaseCachedData(
		IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Only getters exist for the model's size and resolutions; they come from the image given to
/// WorkerFormModel_SetToCopyOfImage.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_GetWidth(
		IntPtr pObject,
		out int Width,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_GetHeight(
		IntPtr pObject,
		out int Height,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_GetHorizontalResolution(
		IntPtr pObject,
		out float HorizontalResolution,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_GetVerticalResolution(
		IntPtr pObject,
		out float VerticalResolution,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetResolutionUnit(
		IntPtr pObject,
		GraphicsUnit ResolutionUnit,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_GetResolutionUnit(
		IntPtr pObject,
		out GraphicsUnit ResolutionUnit,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// formImage is a pointer from WorkerFormImage_Constructor, and the name says a copy is taken.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerFormModel_SetToCopyOfImage(
		IntPtr pObject,
		IntPtr formImage,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The name comes back as a raw pointer that the caller converts, while SetName takes a managed
/// string.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerFormModel_GetName(
		IntPtr pObject,
		out IntPtr name,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerFormModel_SetName(
		IntPtr pObject,
		string name,
		[In][Out] ErrorInfo errorInfo);
#endregion // FormModel

#region Identification Processor

/// <summary>
/// Creates the processor that matches an unknown image against the models given through
/// WorkerIdentificationProcessor_SetFormModels.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Same callback registrations as on the form model, with the same need to keep each delegate
/// referenced.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetReadChecksumCallback(
        IntPtr pObject,
		ReadChecksumCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetReadDataItemCallback(
        IntPtr pObject,
		ReadDataItemCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetWriteDataItemCallback(
        IntPtr pObject,
		WriteDataItemCallback callback,
		int dwUser,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// identificationResult and registrationResult are pointers to objects built beforehand with their
/// own _Constructor imports. Identify fills them, so both have to exist before this call.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_Identify(
		IntPtr pObject,
		IntPtr unknownImage,
		IntPtr identificationResult,
		IntPtr registrationResult,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_ConstructTestDataItems(
		IntPtr pObject,
		int uniqueIdentifier,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_VerifyTestDataItems(
		IntPtr pObject,
		int uniqueIdentifier,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_ConstructDataItems(
		IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// First step of a two-step read: it writes the number of models similar to indexOfModel into
/// ResultCount.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetSimilarFormModels_1(
		IntPtr pObject,
		out int ResultCount,
		int indexOfModel,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Takes no index and no length, so the array must be large enough for what the native side writes;
/// ResultCount from the _1 call is the size to allocate. An int array is blittable, so it is pinned
/// and native writes land directly in it.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetSimilarFormModels_2(
		IntPtr pObject,
		int[] ResultArray,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// ModelCount is passed separately from the array, so it should equal ModelArray.Length; each entry
/// is a form model pointer.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetFormModels(
		IntPtr pObject,
		IntPtr[] ModelArray,
		int ModelCount,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The tuning values below, through the adaptation flag, are each passed and returned as a plain
/// int.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentificationQuality(
		IntPtr pObject,
		int IdentificationQuality,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetIdentificationQuality(
		IntPtr pObject,
		out int IdentificationQuality,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentificationCertainty(
		IntPtr pObject,
		int IdentificationCertainty,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetIdentificationCertainty(
		IntPtr pObject,
		out int IdentificationCertainty,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetMinimumIdentificationConfidence(
		IntPtr pObject,
		int MinimumIdentificationConfidence,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetMinimumIdentificationConfidence(
		IntPtr pObject,
		out int MinimumIdentificationConfidence,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetMaximumIdentificationBestMatches(
		IntPtr pObject,
		int MaximumIdentificationBestMatches,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetMaximumIdentificationBestMatches(
		IntPtr pObject,
		out int MaximumIdentificationBestMatches,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Each rotation flag has its own setter and getter. The identification result reports separately
/// which rotations it compared.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentifyRotated90(
		IntPtr pObject,
		int IdentifyRotated90,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetIdentifyRotated90(
		IntPtr pObject,
		out int IdentifyRotated90,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentifyRotated180(
		IntPtr pObject,
		int IdentifyRotated180,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetIdentifyRotated180(
		IntPtr pObject,
		out int IdentifyRotated180,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentifyRotated270(
		IntPtr pObject,
		int IdentifyRotated270,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetIdentifyRotated270(
		IntPtr pObject,
		out int IdentifyRotated270,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetEnableIdentificationAdaptation(
		IntPtr pObject,
		int EnableIdentificationAdaptation,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetEnableIdentificationAdaptation(
		IntPtr pObject,
		out int EnableIdentificationAdaptation,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetLimitIdentificationToSubset(
		IntPtr pObject,
		int LimitIdentificationToSubset,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_GetLimitIdentificationToSubset(
		IntPtr pObject,
		out int LimitIdentificationToSubset,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Same array-and-count shape as SetFormModels: IdentificationSubsetCount should match the array
/// length, and the subset only matters while LimitIdentificationToSubset is on.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationProcessor_SetIdentificationSubset(
		IntPtr pObject,
		int[] IdentificationSubsetArray,
		int IdentificationSubsetCount,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Settings round-trip as text: WriteToStream returns a pointer, and ReadFromStream takes a UTF-16
/// string.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerIdentificationProcessor_ReadFromStream(
		IntPtr pObject,
		string stream,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerIdentificationProcessor_WriteToStream(
		IntPtr pObject,
		out IntPtr stream,
		[In][Out] ErrorInfo errorInfo);
#endregion // Identification Processor

#region Identification Result

/// <summary>
/// Creates the empty result object that WorkerIdentificationProcessor_Identify fills.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetState(
		IntPtr pObject,
		out IdentificationState pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetFormModelIndex(
		IntPtr pObject,
		out int pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetComparedRotated90(
		IntPtr pObject,
		out int pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetComparedRotated180(
		IntPtr pObject,
		out int pVal,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetComparedRotated270(
		IntPtr pObject,
		out int pVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The count sets the valid range of bestMatchIndex for GetBestMatch. For example, a count of 3
/// allows indexes 0, 1 and 2.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetCountOfBestMatches(
		IntPtr pObject,
		out int pVal,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Returns the model index and orientation of one match. The orientation comes back as Int32, so it
/// needs a cast before it is passed to GetConfidence, which takes IdentificationOrientation.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetBestMatch(
		IntPtr pObject,
		Int32 bestMatchIndex,
		out Int32 formModelIndex,
		out Int32 orientation,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetConfidence(
		IntPtr pObject,
		out int Result,
		int formModelIndex,
		IdentificationOrientation orientation,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Result is a registration result object that this call fills for the given model and orientation;
/// here orientation is a plain int.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetSecondaryRegistrationResult(
		IntPtr pObject,
		IntPtr Result,
		int formModelIndex,
		int orientation,
		[In][Out] ErrorInfo errorInfo);
#endregion // Identification Result

#region Registration Processor

/// <summary>
/// Creates the processor whose two Register calls fill a registration result object passed in as
/// Result.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationProcessor_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Registers an image against a form model object.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationProcessor_RegisterToModel(
		IntPtr pObject,
		IntPtr Result,
		IntPtr imageToRegister,
		IntPtr model,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Registers an image against another image instead of a model.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationProcessor_RegisterToImage(
		IntPtr pObject,
		IntPtr Result,
		IntPtr imageToRegister,
		IntPtr modelImage,
		[In][Out] ErrorInfo errorInfo);
#endregion // Registration Processor

#region Registration Result

/// <summary>
/// Creates the object that the registration processor and Identify fill, and that AlignImage and
/// the drop-out processor read.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationResult_Constructor(
        IntPtr worker,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Writes into hAlignedImage from hUnalignedImage using this result. modelWidth and modelHeight
/// give the size to align to, such as the values from WorkerFormModel_GetWidth and GetHeight.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationResult_AlignImage(
        IntPtr pObject,
		IntPtr hAlignedImage,
		IntPtr hUnalignedImage,
		int modelWidth,
		int modelHeight,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerRegistrationResult_GetState(
		IntPtr pObject,
		out RegistrationState Value,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The export name is the identification-result name even though it sits among the
/// registration-result calls, and the binding follows that name.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerIdentificationResult_GetDetectedOrientation(
		IntPtr pObject,
		out IdentificationOrientation Value,
		[In][Out] ErrorInfo errorInfo);
#endregion // Registration Result

#region OMR Processor

/// <summary>
/// The pointer written to pObject is the first argument of every WorkerOMRProcessor_ call below.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_Constructor(
        IntPtr workerID,
        out IntPtr pObject,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetArea(
        IntPtr pObject,
		int X,
		int Y,
		int Width,
		int Height,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetArea(
		IntPtr pObject,
		out int X,
		out int Y,
		out int Width,
		out int Height,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The clip origin is an X and Y pair, with a getter that returns the same pair.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetOriginOfClip(
        IntPtr pObject,
		int X,
		int Y,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetOriginOfClip(
		IntPtr pObject,
		out int X,
		out int Y,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// pFFFormModel is a form model pointer from WorkerFormModel_Constructor.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetFormModel(
        IntPtr pObject,
		IntPtr pFFFormModel,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Sets the segment count and the bubbles-per-segment count in one call; they are read back by
/// separate getters.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts(
		IntPtr pObject,
		int numSegments,
		int numSegmentBubbles,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetNumSegments(
		IntPtr pObject,
		out int numSegments,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetNumSegmentBubbles(
		IntPtr pObject,
		out int numSegmentBubbles,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Addresses one bubble by segment index and bubble index and gives it a UTF-16 value string.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_SetSegmentBubbleValue(
		IntPtr pObject,
		int segmentIndex,
		int bubbleIndex,
		string bubbleValue,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The caller allocates bubbleValue and passes its capacity as valueBufferSize. The native side
/// writes up to that many characters into the builder.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_GetSegmentBubbleValue(
		IntPtr pObject,
		int segmentIndex,
		int bubbleIndex,
        StringBuilder bubbleValue,
		int valueBufferSize,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Sets the text used for a segment with no mark; its getter follows the same
/// StringBuilder-and-size rule.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_SetUnmarkedSegmentResultValue(
		IntPtr pObject,
		string value,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_GetUnmarkedSegmentResultValue(
		IntPtr pObject,
        StringBuilder value,
		int valueBufferSize,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Both bubble thresholds are plain ints, passed as is.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetUnmarkedBubbleThreshold(
		IntPtr pObject,
		int UnmarkedBubbleThreshold,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetUnmarkedBubbleThreshold(
		IntPtr pObject,
		out int UnmarkedBubbleThreshold,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetMarkedBubbleThreshold(
		IntPtr pObject,
		int markedBubbleThreshold,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetMarkedBubbleThreshold(
		IntPtr pObject,
		out int markedBubbleThreshold,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetMarkScheme(
		IntPtr pObject,
		int markScheme,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetMarkScheme(
		IntPtr pObject,
		out int markScheme,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetMultiSegmentReadDirection(
		IntPtr pObject,
		int MultiSegmentReadDirection,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetMultiSegmentReadDirection(
		IntPtr pObject,
		out int MultiSegmentReadDirection,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetAnalysisComparisonMethod(
		IntPtr pObject,
		int ComparisonMethod,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetAnalysisComparisonMethod(
		IntPtr pObject,
		out int ComparisonMethod,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// The delimiter is UTF-16 text, read back through a caller-sized StringBuilder.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_SetMultiMarkDelimiter(
		IntPtr pObject,
		string value,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_GetMultiMarkDelimiter(
		IntPtr pObject,
		StringBuilder value,
		int valueBufferSize,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetBubbleShape(
		IntPtr pObject,
		int BubbleShape,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetBubbleShape(
		IntPtr pObject,
		out int BubbleShape,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_SetOrientation(
		IntPtr pObject,
		int Orientation,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetOrientation(
		IntPtr pObject,
		out int Orientation,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Unlike the other ReadFromStream imports, this one takes StreamLength with the string, so the
/// length must match the text passed.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_ReadFromStream(
		IntPtr pObject,
		string stream,
		int StreamLength,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_WriteToStream(
		IntPtr pObject,
		out IntPtr stream,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Runs the analysis on a form image object. The GetField result calls below read what this call
/// produced, so it comes first.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_AnalyzeField(
		IntPtr pObject,
		IntPtr formImage,
		[In][Out] ErrorInfo errorInfo);

[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetFieldResultArea(
		IntPtr pObject,
		out int X,
		out int Y,
		out int Width,
		out int Height,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Fills result up to resultBufferSize characters and returns a confidence and segmentError for
/// segmentIndex. A segmentError equal to OMR_NO_SEGMENT_ERROR (0) reports no error for that
/// segment.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_GetFieldSegmentResult(
		IntPtr pObject,
		int segmentIndex,
        StringBuilder result,
		int resultBufferSize,
		out int segmentConfidence,
		out int segmentError,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Returns how many marks a segment holds. Valid multiMarkIndex values for the next call run from 0
/// to multiMarkCount minus 1.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount(
		IntPtr pObject,
		int segmentIndex,
		out int multiMarkCount,
		out int segmentError,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Reads one of those marks into a caller-sized buffer and returns a segmentError for it, just as
/// the single-result call does.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm", CharSet=CharSet.Unicode)]
internal static extern int WorkerOMRProcessor_GetFieldSegmentMultiMarkResult(
		IntPtr pObject,
		int segmentIndex,
		int multiMarkIndex,
        StringBuilder result,
		int resultBufferSize,
		out int segmentError,
		[In][Out] ErrorInfo errorInfo);

/// <summary>
/// Returns the rectangle of one bubble, in the same X, Y, Width, Height order as the other area
/// getters.
/// </summary>
[DllImport("DorreVik.Common.FormFix3.3.0.39.0.ssm")]
internal static extern int WorkerOMRProcessor_GetSegmentBubbleResultArea(
		IntPtr pObject,
		int segmentIndex,
		int bubbleIndex,
		out int X,
		out int Y,
		out int Width,
		out int Height,
		[In][Out] ErrorInfo errorInfo);
#endregion // OMR Processor



#endregion // Factory Methods

#region Loader Methods

	//////////////////////////////////////////////////////////////
	/// <summary>Get the worker name.</summary>
	/// <returns>The worker name.</returns>
	private static string GetWorkerDllName()
	{ 
		// Same file name that every DllImport attribute in this class names. The loader works with
		// the name given here, so the two must be changed together.
		return "DorreVik.Common.FormFix3.3.0.39.0.ssm";
	}
	
	
	//////////////////////////////////////////////////////////////
	/// <summary>Get the name of the assembly resource that holds the worker.</summary>
	/// <returns><see cref="System.String"/> the worker resource name</returns>
	private static string GetWorkerDllResourceName()
	{
		// Manifest resource name of the embedded module: the assembly namespace followed by the
		// module file name.
		return "DorreVik.WinForms.FormFix3.DorreVik.Common.FormFix3.3.0.39.0.ssm";
	}

	
	////////////////////////////////////////////////////////////////////////// 
	/// <summary>Load the unmanaged dll from a precompiled assembly dll resource.</summary>
	internal static void LoadWorkerDllFromResource()
	{
		// Locking on the Type serializes this method with UnloadWorkerDll. Two threads cannot both
		// see the flag as false and create two loaders.
		lock(typeof(WorkerImports))
		{				
			// Only WorkerLoaderException is caught; any other exception from the loader propagates
			// unchanged, and the flag stays false.
			try
			{

				// Repeated calls after a successful load do nothing. Loads are not counted, so one
				// UnloadWorkerDll undoes any number of them.
				if (!workerDllLoaded)
				{
					// Only the loader that loads the module is kept, so UnloadWorkerDll frees it.
					workerLoader = new WorkerLoader();
					// Takes the module file name, the component identifier and the resource name;
					// the flag is set only if this returns normally.
					workerLoader.WorkerLoaderInitialize(GetWorkerDllName(), pegasusComponentGuid, GetWorkerDllResourceName());
					// Set last, so an exception from the constructor or from
					// WorkerLoaderInitialize leaves the class marked as not loaded.
					workerDllLoaded = true;
				}
			}
			catch (DorreVik.WinForms.Loader.WorkerLoaderException e)
			{
				// If this loader exception is thrown, and the extracted file exists, something may
                // be wrong with the files in the app folder so throw a more specific error
                // that we can explain to the user.
                if (File.Exists(workerLoader.GetExtractionNameAndPath()))
                {
                    // This replaces the loader exception with one carrying
                    // ErrorNumber.ComponentInitialization, so the caller sees the component error
                    // instead of the loader's.
                    throw new FormFixException(DorreVik.WinForms.FormFix3.ErrorNumber.ComponentInitialization, "Could not initialize FormFix, are all of the correct files on this PC?");
                }

				// Reached when no extracted file is found; the loader exception goes on to the
				// caller.
				throw e;
			}
		}		

	}	



	////////////////////////////////////////////////////////////////////////// 
	///<summary>Unload the unmanaged dll if it is loaded</summary>
	internal static void UnloadWorkerDll()
	{
		// Same lock as the load path, so an unload cannot interleave with a load in progress.
		lock(typeof(WorkerImports))
		{
			// When nothing is loaded, this returns without touching workerLoader, so calling it
			// twice is harmless.
			if(workerDllLoaded)
			{
				// If WorkerLoaderTerminate throws, the flag below is not cleared and the class
				// still counts as loaded.
				workerLoader.WorkerLoaderTerminate();
				// Clearing the flag lets a later LoadWorkerDllFromResource create and initialize a
				// new loader.
				workerDllLoaded = false;
			}
		}
	}
#endregion // Loader Methods
}
}
