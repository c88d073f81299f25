using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.SmartZone1 {
    /// <summary>
    /// SmartZone OCR .Net component
    ///
    /// The SmartZone control provides the latest character recognition
    /// capabilities and technology for both batch Imaging recognition
    /// and automated OCR solutions.  The control is built on a core
    /// framework with Parallel Processing, on Machine Learning
    /// recognition algorithms (Neural Nets, Support Vector Machines
    /// and Hidden Markov Models), and is supplied with an extensive
    /// font library of over 200 type faces.
    /// </summary>
    [ToolboxBitmap(typeof(SmartZone), "SmartZone.ico")]
    public class SmartZone : System.ComponentModel.Component {
        /// <summary>
        /// Internal handle to the OCR engine
        /// </summary>
        private int SmartZoneId = 0;

        /// <summary>
        /// Internal handle to the engine's license
        /// </summary>
        private IntPtr PegLicenseId;

        /// <summary>
        /// Internal handle to the license object
        /// </summary>
        private Licensing m_Licensing;

        /// <summary>
        /// Internal handle to the reader object
        /// </summary>
        private Reader m_Reader;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// Pointer variable to the DesignRunProc
        /// </summary>
        internal WorkerImports.DesignRunProc ptrDesignRun;

        /// <summary>
        /// Creates the component and initializes the OCR engine.
        /// </summary>
        public SmartZone() {
            // Must run before DesignMode is read or any engine call is made.
            InitializeComponent();

            int error = 0;
            // Loaded before any worker call; Dispose unloads it again for each instance.
            WorkerImports.LoadWorkerDllFromResource();
            int designMode;
            // Runtime flag for the engine: 0 in the designer, 1 at run time.
            if(DesignMode) {
                designMode = 0;
            }
            else {
                designMode = 1;
            }

            IntPtr ocrId;
            // The handle is converted to int and kept as the id for every later call; a zero id
            // marks it as absent in Dispose.
            error = WorkerImports.WorkerInitialize(out ocrId);
            SmartZoneId = ocrId.ToInt32();

            // Checked after storing the id, so a failed initialize still leaves whatever handle
            // the worker returned.
            if(error != (int) ErrorCodes.SMARTZONE_OK) {
                ErrorHandler.HandleError(error);
            }
            error = WorkerImports.WorkerSetRunTime(SmartZoneId, designMode);
            if(error != (int) ErrorCodes.SMARTZONE_OK) {
                ErrorHandler.HandleError(error);
            }

            // Held in a field so the delegate outlives the native callback and the garbage
            // collector cannot collect it while the engine may call it.
            ptrDesignRun = new WorkerImports.DesignRunProc(OnDesignRun);

            error = WorkerImports.WorkerInitialize2(SmartZoneId, out PegLicenseId
              , ptrDesignRun, SmartZoneId);
            if(error != (int) ErrorCodes.SMARTZONE_OK) {
                ErrorHandler.HandleError(error);
            }

            // Created last, so both helpers receive the final engine id.
            m_Licensing = new Licensing(SmartZoneId);
            m_Reader = new Reader(SmartZoneId);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }
            }
            // Guards against destroying twice; the id is zeroed before the error check so a throw
            // does not trigger a second destroy.
            if(SmartZoneId != 0) {
                int error = 0;
                error = WorkerImports.WorkerDestroy(SmartZoneId);
                SmartZoneId = 0;
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }
            }
            // Runs on every Dispose, including a second call after the engine is already
            // destroyed.
            WorkerImports.UnloadWorkerDll();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Reader object used for recognition
        /// </summary>
        public DorreVik.WinForms.SmartZone1.Reader Reader {
            get{ 
                return(m_Reader);
            }
        }

        /// <summary>
        /// Shows the About Dialog Box
        /// </summary>
        public void AboutBox() {
            DorreVik.WinForms.Common.AboutBox about = new DorreVik.WinForms.Common.AboutBox();
            about.ShowDialog();
        }

        /// <summary>
        /// Enables/Disables debugging of the control.  Enabling debugging
        /// will cause the control to create an output file with progress of
        /// various operations.
        ///
        /// When executing inside of Visual Studio, this information is written to
        /// the Debug output window.
        /// </summary>
        [Browsable(true)]
        public Boolean Debug {
            get {
                int error = 0;
                int outDebug = 0;
                error = WorkerImports.WorkerGetDebug(SmartZoneId, out outDebug);
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }

                // Any nonzero value from the engine reads as true.
                return(Convert.ToBoolean(outDebug));
            }
            set {
                int error = 0;
                // true is sent as 1, false as 0.
                error = WorkerImports.WorkerSetDebug(SmartZoneId, Convert.ToInt32(value));
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }
            }
        }

        /// <summary>
        /// DebugLogFile File Name
        /// </summary>
        [Browsable(true)]
        public String DebugLogFile {
            get {
                int error = 0;
                String logName = "";
                IntPtr outStr;

                error = WorkerImports.WorkerGetDebugLogFile(SmartZoneId, out outStr);
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }

                // The worker is expected to return a UTF-16 string pointer; a zero pointer yields
                // null.
                logName = Marshal.PtrToStringUni(outStr);
                return(logName);
            }
            set {
                int error = 0;
                error = WorkerImports.WorkerSetDebugLogFile(SmartZoneId, value);
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }
            }
        }

        /// <summary>
        /// Error Level
        /// </summary>
        [Browsable(true)]
        public ErrorLevelInfo ErrorLevel {
            get {
                int error = 0;
                int outLevel = 0;
                error = WorkerImports.WorkerGetErrorLevel(SmartZoneId, out outLevel);
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }

                return((ErrorLevelInfo) outLevel);
            }
            set {
                int error = 0;
                error = WorkerImports.WorkerSetErrorLevel(SmartZoneId, (int) value);
                if(error != (int) ErrorCodes.SMARTZONE_OK) {
                    ErrorHandler.HandleError(error);
                }
            }
        }

        /// <summary>
        /// This method can be used to open a property file to automatically
        /// configure the SmartZone control and set all output and processing
        /// options at once.
        /// </summary>
        public void ReadFromStream(String stream) {
            int error = 0;
            // The engine loads the settings first; the cached reader settings are then refreshed,
            // otherwise a later WriteParameters could overwrite them with stale values.
            error = WorkerImports.WorkerReadFromStream(SmartZoneId, stream);
            if(error != (int) ErrorCodes.SMARTZONE_OK) {
                ErrorHandler.HandleError(error);
            }

            // Update the reader component
            m_Reader.ReadParameters();
        }

        /// <summary>
        /// This method can be used to write the current control settings to
        /// a property file.
        /// </summary>
        public String WriteToStream() {
            // Pending cached changes are pushed first so the saved text includes them.
            m_Reader.WriteParameters();

            int error = 0;
            String stream = "";
            IntPtr outStr;

            error = WorkerImports.WorkerWriteToStream(SmartZoneId, out outStr);
            if(error != (int) ErrorCodes.SMARTZONE_OK) {
                ErrorHandler.HandleError(error);
            }

            // Decoded as UTF-16, matching the DebugLogFile getter.
            stream = Marshal.PtrToStringUni(outStr);

            return(stream);
        }

        /// <summary>
        /// Licensing
        /// </summary>
        [Browsable(false)]
        public DorreVik.WinForms.SmartZone1.Licensing Licensing {
            get {
                return(m_Licensing);
            }
        }

        /// <summary>
        /// Setup OnDesignRun
        /// </summary>
        private bool OnDesignRun(int dwID) {
            // Callback from the engine: returns true only while hosted in the designer.
            if(DesignMode) {
                return true;
            }
            return false;
        }


    }
}
