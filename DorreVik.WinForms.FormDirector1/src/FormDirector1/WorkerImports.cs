/*
 * Declares the native entry points of the library "DorreVik.Common.FormDirector1.1.0.22.0.ssm",
 * the delegate shapes it calls back through, and a guarded load and unload of that library.
 * LoadWorkerDllFromResource gives a WorkerLoader the same library name the DllImport attributes
 * carry, together with a resource name and a constant identifier. A lock on the type and the
 * static workerDllLoaded flag keep load and unload in step across threads. Every import except
 * WorkerCanDestroy takes an IntPtr dwID first. Set*Event imports register the delegates declared
 * near the end of the class, and Begin, Write and End imports carry data the other way.
 */
namespace DorreVik.WinForms.FormDirector1
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using DorreVik.WinForms.Loader;

    internal class WorkerImports
    {
        #region Private member variables

        /// <summary>
        /// Shared by load and unload and read or written only inside the lock on the type, so it
        /// reflects whether the current workerLoader has finished initializing.
        /// </summary>
        private static bool workerDllLoaded = false;

        /// <summary>
        /// Passed unchanged as the second argument of WorkerLoaderInitialize on every load; the
        /// code here never reads it for anything else.
        /// </summary>
        private const string formDirectorGuid = "{9B80327D-2A7F-45de-A0D9-80A9A331E150}";
        
        /// <summary>
        /// Replaced only when LoadWorkerDllFromResource loads the dll, so UnloadWorkerDll
        /// terminates the instance that loaded it.
        /// </summary>
        private static WorkerLoader workerLoader;
        #endregion

        #region Methods
        //Setups callbacks for class FormSet to retrieve FormSetParameters
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormSetEvent(IntPtr dwID, FormSetEvent pfnCB, IntPtr dwUser);

        /// <summary>
        /// For every Set*Event import, the marshaller keeps the delegate alive only for the
        /// registration call itself. The managed caller must hold its own reference for as long as
        /// the native side may still invoke it, or the collector can reclaim it and a later
        /// callback lands on freed memory.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormSetFormDefinitionEvent(IntPtr dwID, FormSetFormDefinitionEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormSetOperationEvent(IntPtr dwID, FormSetOperationEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormSetIdentificationEvent(IntPtr dwID, FormSetIdentificationEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormSetOtherDataItemEvent(IntPtr dwID, FormSetOtherDataItemEvent pfnCB, IntPtr dwUser);

        //Setups callbacks for class FormDefinition to retrieve FormDefinitionParameters
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefEvent(IntPtr dwID, FormDefEvent pfnCB, IntPtr dwUser);

        /// <summary>
        /// Registers the handler for FormDefFieldEvent, the one callback here with an out
        /// parameter. The fieldId the handler writes is an Int32 of the same type that the field
        /// construction, operation and other-data callbacks receive, so a handler can use it to
        /// match those later calls to this field.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefFieldEvent(IntPtr dwID, FormDefFieldEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefFieldConstructionEvent(IntPtr dwID, FormDefFieldConstructionEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefFieldOperationEvent(IntPtr dwID, FormDefFieldOperationEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefFieldOtherDataItemEvent(IntPtr dwID, FormDefFieldOtherDataItemEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefTemplateImageEvent(IntPtr dwID, FormDefTemplateImageEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefOperationEvent(IntPtr dwID, FormDefOperationEvent pfnCB, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetFormDefOtherDataItemEvent(IntPtr dwID, FormDefOtherDataItemEvent pfnCB, IntPtr dwUser);                
    
        //Generic Worker methods
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerInitialize(out IntPtr pID, 
            [MarshalAs(UnmanagedType.LPWStr)]String additionalDebugLogLines);
        
        /// <summary>
        /// WorkerInitialize just above yields an IntPtr through pID and takes its debug text as a
        /// null-terminated UTF-16 string. This call instead takes an existing dwID and yields a
        /// second IntPtr through dwPegID.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerInitialize2(IntPtr dwID, out IntPtr dwPegID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerDestroy(IntPtr dwID);

        /// <summary>
        /// This is the only import with no dwID, so its answer cannot depend on a particular
        /// instance. The Boolean return uses the default marshalling, a four-byte Win32 BOOL in
        /// which any non-zero value becomes true.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Boolean WorkerCanDestroy();

        /// <summary>
        /// Declared as a pair with WorkerDeleteReference below; both take only the instance handle
        /// and return an Int32 status.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerAddReference(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerDeleteReference(IntPtr dwID);

        /// <summary>
        /// The DesignRunProc registered here follows the same keep-alive rule as the event
        /// delegates. Its Boolean return travels back to native code as a four-byte BOOL.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetDesignRun(IntPtr dwID, DesignRunProc pfnDR, IntPtr dwUser);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetRunTime(IntPtr dwID, Int32 dwMode);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerUnlockRuntime(IntPtr dwID, Int32 pw0, Int32 pw1, Int32 pw2, Int32 pw3);

        /// <summary>
        /// This import sets CharSet.Ansi and puts no MarshalAs on the string, so unlockKey is
        /// passed as a null-terminated ANSI string. The neighbouring imports pass their strings as
        /// UTF-16.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm", CharSet=CharSet.Ansi)]
        internal static extern Int32 WorkerUnlockWeb(IntPtr dwID, string unlockKey);

        /// <summary>
        /// The getter returns a plain Int32 through pVal, while WorkerSetEvalMode takes an
        /// EvaluationMode, which is marshalled as its underlying integer. A caller must therefore
        /// cast the value read here before comparing it with enum members.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetEvalMode(IntPtr dwID, out Int32 pVal);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetEvalMode(IntPtr dwID, EvaluationMode mode);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetDebug(IntPtr dwID, out Int32 pVal);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetDebug(IntPtr dwID, Int32 newVal);

        /// <summary>
        /// With an out BStr, the marshaller copies the native BSTR into a managed string and then
        /// frees the BSTR with SysFreeString. The native side must therefore allocate it as a BSTR,
        /// and the managed caller never frees it.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetDebugLogFile(IntPtr dwID, 
            [MarshalAs(UnmanagedType.BStr)] out string pVal);

        /// <summary>
        /// For an in BStr, the marshaller allocates a BSTR from newVal for the duration of the call
        /// and frees it afterwards. The native side must copy the text if it needs it later.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetDebugLogFile(IntPtr dwID, 
            [MarshalAs(UnmanagedType.BStr)] string newVal);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetErrorLevel(IntPtr dwID, out Int32 pVal);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetErrorLevel(IntPtr dwID, Int32 newVal);
    
        /// <summary>
        /// The filename is passed as UTF-16. safetyLevel and fileType are raw Int32 values with no
        /// enum type at this boundary, so nothing here checks their range. The handle comes back
        /// through fileHandle.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerOpenFileForRead(IntPtr dwID, 
                [MarshalAs(UnmanagedType.LPWStr)] string filename,
                out IntPtr fileHandle,
                Int32 safetyLevel,
                Int32 fileType);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerOpenFileForReadWrite(IntPtr dwID, 
                [MarshalAs(UnmanagedType.LPWStr)] string filename,
                out IntPtr fileHandle,
                Int32 safetyLevel,
                Int32 fileType);
    
        /// <summary>
        /// Takes the same kind of IntPtr that the two open imports hand out through fileHandle,
        /// together with the instance handle.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerCloseFile(IntPtr dwID,
                IntPtr fileHandle);
        
        /// <summary>
        /// The new file name comes back as a raw IntPtr rather than a string, so the caller must
        /// turn it into managed text itself and must know who owns the memory behind it.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerCreateNewFormDefinitionFile(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string formsetFilename,
            [MarshalAs(UnmanagedType.LPWStr)] string prefix,
            [MarshalAs(UnmanagedType.LPWStr)] string suffix,
            out IntPtr newFilename);

        /// <summary>
        /// Takes a file handle rather than a name. Any parse results can only reach managed code
        /// through the Set*Event delegates registered earlier, because this import returns nothing
        /// but an Int32.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerParseFormSetFile(IntPtr dwID,
            IntPtr fileHandle);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerParseFormDefinitionFile(IntPtr dwID,
            IntPtr fileHandle);

        /// <summary>
        /// The Begin, Write and End imports that follow take only dwID and data, never a file
        /// handle. This call is therefore the only place in the class where a write target is
        /// named, and it has to come before them.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerSetWriterFileHandle(IntPtr dwID,
            IntPtr fileHandle);
      
        /// <summary>
        /// Begin and End imports are declared in matching pairs, such as FormSetFile, the several
        /// collections, FormFile and FormField. Each Write import sits between the Begin and End of
        /// its own collection.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormSetFile(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormSetFile(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormSetFormDefinitionCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormSetFormDefinition(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string content);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormSetFormDefinitionCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormSetOperationCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormSetOperation(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormSetOperationCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormSetIdentification(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormSetOtherDataItemCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormSetOtherDataItem(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormSetOtherDataItemCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormFile(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormFile(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormFieldCollection(IntPtr dwID);
        
        /// <summary>
        /// Takes the same name and x, y, width and height values that FormDefFieldEvent delivers
        /// when reading, so a field written here and read back has the same shape on both sides.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormField(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string name, 
            Int32 x, Int32 y, Int32 width, Int32 height);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormFieldConstruction(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormFieldOperationCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormFieldOperation(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormFieldOperationCollection(IntPtr dwID);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormFieldOtherDataItemCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormFieldOtherDataItem(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormFieldOtherDataItemCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormField(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormFieldCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormTemplateImageCollection(IntPtr dwID);


        /// <summary>
        /// SizeParamIndex counts from zero, so index 3 names length: dwID is 0, type is 1,
        /// compressedData is 2 and length is 3. For a managed array passed inward, the marshaller
        /// passes the whole array regardless. The length value must therefore not exceed
        /// compressedData.Length, or native code reads past the buffer.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormTemplateImage(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] compressedData,
            Int32 length, Int32 width, Int32 height, float xres, float yres);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormTemplateImageCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormOperationCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormOperation(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormOperationCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerBeginFormOtherDataItemCollection(IntPtr dwID);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerWriteFormOtherDataItem(IntPtr dwID,
            [MarshalAs(UnmanagedType.LPWStr)] string type,
            [MarshalAs(UnmanagedType.LPWStr)] string content);


        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerEndFormOtherDataItemCollection(IntPtr dwID);

        /// <summary>
        /// Every image description is returned through ref parameters. compressedData comes back as
        /// a raw IntPtr, not an array, so the byte count written to length is the only bound on how
        /// much may be read from it.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerImportFromHdib(IntPtr dwID, ref IntPtr compressedData, 
            ref Int32 length, ref Int32 imageWidth, 
            ref Int32 imageHeight, ref Single imageXres, ref Single imageYres, IntPtr hdib);
        
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerImportFromHbitmap(IntPtr dwID, ref IntPtr compressedData, 
            ref Int32 length, ref Int32 imageWidth, 
            ref Int32 imageHeight, ref Single imageXres, ref Single imageYres, IntPtr hbitmap);

        /// <summary>
        /// Passing a single RGBQUAD by ref hands native code a pointer to that one struct. Any
        /// further palette entries it reads must follow the struct contiguously in memory.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerImportFromImage(IntPtr dwID, ref IntPtr compressedData, ref Int32 length, 
            ref Int32 imageWidth, ref Int32 imageHeight, ref Single imageXres, ref Single imageYres, 
            ref BitmapInfo bmpInfo, ref RGBQUAD pPalette);
        
        /// <summary>
        /// SizeParamIndex 2 names length here: dwID is 0, compressedData is 1 and length is 2. The
        /// resulting handle is written back through the ref hdib.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerExportToHdib(IntPtr dwID, 
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] Byte[] compressedData, 
            Int32 length,
            ref IntPtr hdib);

        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerExportToHbitmap(IntPtr dwID, 
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] Byte[] compressedData, 
            Int32 length,
            ref IntPtr hbitmap);

        //Extracts Cropped Area of Image
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetCropRectangleFromHdib(IntPtr dwID, IntPtr hdib, 
            ref IntPtr recthdib, Int32 x, Int32 y, Int32 w, Int32 h);
        
        /// <summary>
        /// Works like the HDIB variant above on an HBITMAP. x, y, w and h describe the crop
        /// rectangle, and the cropped bitmap handle comes back through recthbitmap.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetCropRectangleFromHbitmap(IntPtr dwID, IntPtr hbitmap, 
            ref IntPtr recthbitmap, Int32 x, Int32 y, Int32 w, Int32 h);
        
        /// <summary>
        /// Takes the source image as a BitmapInfo with palette, passed by ref as in
        /// WorkerImportFromImage, and returns the cropped result as a bitmap handle rather than raw
        /// data.
        /// </summary>
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerGetCropRectangleFromImage(IntPtr dwID, ref BitmapInfo bmpInfo, 
            ref RGBQUAD pPalette,
            ref IntPtr recthbitmap, Int32 x, Int32 y, Int32 w, Int32 h);

        //Delete a .NET supplied IntPtr
        [DllImport("DorreVik.Common.FormDirector1.1.0.22.0.ssm")]
        internal static extern Int32 WorkerDeleteNativeMemory(IntPtr dwID, IntPtr pMemToDelete);

        //Callback Delegates
        internal delegate Boolean DesignRunProc(IntPtr dwID);

        //FormSetEvent Callback
        internal delegate void FormSetEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String version, 
            [MarshalAs(UnmanagedType.LPWStr)] String name, 
            [MarshalAs(UnmanagedType.LPWStr)] String xmlns);

        /// <summary>
        /// The set-level callbacks share one shape: an Instance pointer first, then UTF-16 strings
        /// that the marshaller converts to managed strings before the handler runs.
        /// </summary>
        internal delegate void FormSetFormDefinitionEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String filename);

        internal delegate void FormSetIdentificationEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        internal delegate void FormSetOperationEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        internal delegate void FormSetOtherDataItemEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);


        //FormDefinitionEvent Callback
        internal delegate void FormDefEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String version, 
            [MarshalAs(UnmanagedType.LPWStr)] String name, 
            [MarshalAs(UnmanagedType.LPWStr)] String xmlns);

        internal delegate void FormDefFieldConstructionEvent(IntPtr Instance, Int32 fieldId, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        /// <summary>
        /// The handler must assign fieldId before returning, because C# requires every out
        /// parameter to be set. The value written is the one native code receives.
        /// </summary>
        internal delegate void FormDefFieldEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String name, 
            Int32 x, 
            Int32 y, 
            Int32 width, 
            Int32 height, 
            out Int32 fieldId);

        internal delegate void FormDefFieldOperationEvent(IntPtr Instance, Int32 fieldId, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        internal delegate void FormDefFieldOtherDataItemEvent(IntPtr Instance, Int32 fieldId, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        internal delegate void FormDefOperationEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        internal delegate void FormDefOtherDataItemEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPWStr)] String content);

        /// <summary>
        /// When native code calls in, SizeParamIndex 3 names length, counting Instance as 0, type
        /// as 1 and compressedImage as 2. The marshaller therefore builds a new byte[] of exactly
        /// length bytes. For example, a length of 512 yields a 512-byte array copied from the
        /// native pointer.
        /// </summary>
        internal delegate void FormDefTemplateImageEvent(IntPtr Instance, 
            [MarshalAs(UnmanagedType.LPWStr)] String type, 
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=3)] byte[] compressedImage, 
            Int32 length, 
            Int32 imgWidth, 
            Int32 imgHeight, 
            float resX, 
            float resY);
        #endregion

        /// <summary>
        /// Must return the same string the DllImport attributes use, so that the library the loader
        /// brings in is the one those imports bind to. Change both together.
        /// </summary>
        private static string GetWorkerDllName()
        {
            return "DorreVik.Common.FormDirector1.1.0.22.0.ssm";
        }

        /// <summary>
        /// Embedded resource names are the default namespace, a dot, then the file name. Here that
        /// gives "DorreVik.WinForms.FormDirector1.DorreVik.Common.FormDirector1.1.0.22.0.ssm".
        /// Renaming the namespace or the file breaks the lookup.
        /// </summary>
        private static string GetWorkerDllResourceName()
        {
            return "DorreVik.WinForms.FormDirector1" + 
                ".DorreVik.Common.FormDirector1.1.0.22.0.ssm"; 
        }

        /// <summary>
        /// Safe to call repeatedly: after one successful load, later calls find the flag set and do
        /// nothing. A failed load leaves the flag false, so the next call tries again from scratch.
        /// </summary>
        internal static void LoadWorkerDllFromResource()
        {
            // Taking the lock before the flag check means two racing threads cannot both see an
            // unloaded state and build two loaders. It also keeps a concurrent UnloadWorkerDll
            // from interleaving with initialization.
            lock (typeof(WorkerImports))
            {
                try
                {
                    if (!workerDllLoaded)
                    {
                        // Each load attempt that reaches here replaces workerLoader with a new
                        // instance, including a retry after an earlier failure.
                        workerLoader = new WorkerLoader();

						// load and initialize our dll
                        workerLoader.WorkerLoaderInitialize(GetWorkerDllName(),
                           formDirectorGuid, GetWorkerDllResourceName());

                        // Set only after WorkerLoaderInitialize returns normally. Any exception
                        // from it leaves the flag false.
                        workerDllLoaded = true;
                    }
                }
                catch(WorkerLoaderException exc)
                {
                    // Only WorkerLoaderException is handled here, and other exception types pass
                    // through unchanged. When a file already exists at the path the loader
                    // reports, the failure is rethrown as an InternalErrorException carrying a
                    // message about missing files.
                    if(File.Exists(workerLoader.GetExtractionNameAndPath()))
                    {
                        throw new InternalErrorException("Could not initialize " +
                            "FormDirector, are all of the correct files on this PC?");
                    }

                    else
                    {
                        // When no file exists at the reported path, the caught
                        // WorkerLoaderException itself propagates to the caller.
                        throw exc;
                    }
                }
            }
        }
    

        /// <summary>
        /// Uses the same lock as LoadWorkerDllFromResource, so a load and an unload cannot overlap.
        /// </summary>
        internal static void UnloadWorkerDll()
        {
            lock (typeof(WorkerImports))
            {
                // When nothing is loaded, this is a no-op, so calling it twice or before any load
                // does no harm.
                if (workerDllLoaded)
                {
                    // unload the dll
                    workerLoader.WorkerLoaderTerminate();

                    // Clearing the flag after termination means the next LoadWorkerDllFromResource
                    // builds and initializes a fresh loader instead of reusing this one.
                    workerDllLoaded = false;
                }
            }

        }
    }
}
