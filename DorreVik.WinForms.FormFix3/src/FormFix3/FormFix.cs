using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using Common = DorreVik.WinForms.Common;

namespace DorreVik.WinForms.FormFix3
{
	/// <summary>
	/// Representation of the FormFix thread workspace.  There is usually only one of these per thread.
	/// </summary>
    [System.Drawing.ToolboxBitmap(typeof(FormFix), "form_fix_8bit_all.ico")]
    public class FormFix : Component
	{
		/// <summary>
		/// Sent to WorkerSetDesignRun as its third argument.
		/// </summary>
		private const int USELESS_PARAM = 17;

		/// <summary>
		/// The buffer size, in characters, that the OMR calls pass for their strings.
		/// </summary>
		internal const int MAXSTRING = WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH;

        /// <summary>
        /// Serialises loading, initialising and unloading of the shared worker DLL across all
        /// instances and threads.
        /// </summary>
        private static readonly object dllProtector = new object(); // for internal thread protection during constructors

		private WorkerImports.DesignRunProc ptrDesignRun;
		private Licensing licensing = null;

		private IntPtr worker = IntPtr.Zero;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor with Component container.
		/// </summary>
		/// <param name="container"></param>
		public FormFix(System.ComponentModel.IContainer container)
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			container.Add(this);
			InitializeComponent();
            ConstructorHelper();
		}

		/// <summary>
		/// Constructor with no Component container.
		/// </summary>
		public FormFix()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
            ConstructorHelper();
		}

        private void ConstructorHelper()
        {
            lock (dllProtector)
            {
                ErrorInfo errorInfo = new ErrorInfo();
                // The DLL must be loaded from resources before any other worker import is called.
                WorkerImports.LoadWorkerDllFromResource();
                int runtimeFlag;
                // The engine flag is 0 at design time and 1 at run time.
                if (DesignMode)
                    runtimeFlag = 0;
                else
                    runtimeFlag = 1;

                // Startup text handed to the engine: component version, .NET runtime version and
                // the component's path.
                string initWorkerString = "Version:  " + this.GetType().Assembly.GetName().Version.ToString();
                initWorkerString += "\n.NET Runtime Version:  " + (new System.Object()).GetType().Assembly.GetName().Version.ToString();
                initWorkerString += "\nComponent:  " + this.GetType().Assembly.CodeBase;

                if (WorkerImports.WorkerInitialize(out this.worker, initWorkerString, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                if (WorkerImports.WorkerSetRunTime(worker, runtimeFlag, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                // Kept in a field so the delegate is not collected while native code still holds
                // the callback pointer.
                ptrDesignRun = new WorkerImports.DesignRunProc(this.OnDesignRun);
                if (WorkerImports.WorkerSetDesignRun(worker, ptrDesignRun, USELESS_PARAM, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                IntPtr obj;
                if (WorkerImports.WorkerInitialize2(worker, out obj, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);

                // Created only after the worker is fully initialised, since Licensing receives
                // this instance.
                licensing = new Licensing(this);

                int buildTypeFlag;
                if (WorkerImports.WorkerGetBuildType(out buildTypeFlag) != 0)
                    throw new FormFixException(ErrorNumber.ComponentInitialization, "");
                // A nonzero build type means the loaded DLL was built for a different kind of
                // component, so construction fails.
                if (buildTypeFlag != 0)
                    throw new FormFixException(ErrorNumber.ComponentInitialization, "Mismatched DLL types");

                GC.KeepAlive(this);
            }
        }

		/// <summary>
		/// Callback the engine uses to ask whether the component is in design mode.
		/// </summary>
		internal bool OnDesignRun(IntPtr worker)
		{
			if (DesignMode)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Frees the resource object used when the object is release.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			ErrorInfo errorInfo = new ErrorInfo();
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			else if (worker != IntPtr.Zero)
			{
                // Finalizing with a live worker means Dispose was skipped; this is logged before
                // the worker is destroyed.
                WorkerImports.WorkerLogMessage(worker, "Object is being finalized, but should have been Disposed.", 0, errorInfo);
			}
			WorkerImports.WorkerDestroy(worker, errorInfo);
			// A second Dispose then destroys nothing, even where a newer worker took this address.
			worker = IntPtr.Zero;
			// Unloads the DLL once the engine reports no remaining objects.
			UnloadWorkerIfUnused();
			GC.KeepAlive(this);
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Windows.Forms Class Composition Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			// container
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// "About" (i.e., licensing) information.
		/// </summary>
		public void AboutBox()
		{
			using (Common.AboutBox aboutBox = new Common.AboutBox())
			{
				string info;
				ErrorInfo errorInfo = new ErrorInfo();
				IntPtr p;

				// If getting the info fails, the error text is shown in its place.
				if (WorkerImports.WorkerGetInfo(worker, out p, errorInfo) != 0)
					info = errorInfo.Message;
				else
					info = Marshal.PtrToStringUni(p);

                GC.KeepAlive(this);

				aboutBox.WorkerInfo = info;

				// Modal with no owner window; the using block disposes the dialog after it closes.
				aboutBox.ShowDialog(null);

			}
		}

		/// <summary>
		/// Gets the Licensing property to facilitate registering intent to distribute your component.
		/// </summary>
		public Licensing Licensing
		{
			get
			{
				return licensing;
			}
		}

		/// <summary>
		///  Gets/sets the debug mode of the component.  This will cause the component to 
		///  write a lot of information to the debug log file.
		/// </summary>
		public bool Debug 
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
                int val;
                if (WorkerImports.WorkerGetDebug(worker, out val, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                GC.KeepAlive(this);
                return val != 0;
			}

			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (WorkerImports.WorkerSetDebug(worker, value ? 1 : 0, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Gets/sets the debug log file of the component if turned on.  only used with FormFix.Debug = true.
		/// </summary>
		public string DebugLogFile 
		{
			get
			{	
				ErrorInfo errorInfo = new ErrorInfo();
				IntPtr file;
				if (WorkerImports.WorkerGetDebugLogFile(worker, out file, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                string retval = Marshal.PtrToStringUni(file);
                GC.KeepAlive(this);
                return retval;
			}

			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (WorkerImports.WorkerSetDebugLogFile(worker, value, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Gets/sets the error level of what type of error messages.
		/// </summary>
		public ErrorLevel ErrorLevel 
		{
			get
			{
				ErrorInfo errorInfo = new ErrorInfo();
				ErrorLevel val;
				if (WorkerImports.WorkerGetErrorLevel(worker, out val, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                GC.KeepAlive(this);
                return val;
			}

			set
			{
				switch(value)
				{
					case ErrorLevel.Production:
					case ErrorLevel.Development:
					case ErrorLevel.Detailed:
						{
							ErrorInfo errorInfo = new ErrorInfo();
							if (WorkerImports.WorkerSetErrorLevel(worker, value, errorInfo) != 0)
								FormFixException.ThrowErrorInfo(errorInfo);
							GC.KeepAlive(this);
						}
						break;
					default:
						throw new System.ComponentModel.InvalidEnumArgumentException("ErrorLevel", (int)value, typeof(ErrorLevel));
				}
			}
		}

		// internal parts

		internal IntPtr Worker
		{
			get
			{
				// Guards every native call that needs a worker, so an uninitialised workspace
				// gives a clear error.
				if (worker == IntPtr.Zero)
					throw new FormFixException("An instance of the FormFix class must be initialized before you perform this operation.");

				return worker;
			}
		}

		/// <summary>
		/// Shared teardown for processor objects: destroy natively, zero the caller's handle, then
		/// possibly unload the DLL.
		/// </summary>
		internal static void DisposeOfSecondaryObject(ref IntPtr pObject)
		{
			// nothing to do
			if (pObject == IntPtr.Zero)
				return;

            ErrorInfo errorInfo = new ErrorInfo();
            if (WorkerImports.WorkerDestructor(pObject, errorInfo) != 0)
                FormFixException.ThrowErrorInfo(errorInfo);
			// Runs only after a successful destroy; if WorkerDestructor fails the handle stays set
			// and this method throws.
			pObject = IntPtr.Zero;

			UnloadWorkerIfUnused();
		}

		internal static void UnloadWorkerIfUnused()
		{
			lock (dllProtector)
			{
				// Zero means objects still exist, so the DLL stays loaded.
				if (WorkerImports.WorkerCanDestroy() == 0)
					return;
				WorkerImports.UnloadWorkerDll();
			}
		}
	}
}
