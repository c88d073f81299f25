using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// A Class representing the FormDirector object.
	/// </summary>
	[ToolboxBitmap(typeof(FormDirector),"FormDirector.ico")]
	public class FormDirector : System.ComponentModel.Component
	{
		private const int USELESS_PARAM = 17;
		private WorkerImports.DesignRunProc ptrDesignRun;
		/// <summary>
		/// Serialises loading, initialising and unloading of the native DLL across all instances,
		/// because the DLL is shared by every process-wide caller.
		/// </summary>
		private static object dllProtector=new object();
		/// <summary>
		/// gdi32.dll
		/// </summary>
		[DllImport("gdi32.dll")] internal static extern bool DeleteObject(IntPtr hObject);

		private System.ComponentModel.Container components = null;
		private IntPtr worker = IntPtr.Zero;
        private IntPtr PegLicenseId = IntPtr.Zero;
		private Licensing license = null;

		/// <summary>
		/// The Constructor of the FormDirector object.
		/// </summary>
		/// <param name="container">
		/// System.ComponentModel.IContainer.
		/// </param>
		public FormDirector(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
            ConstructorHelper();//These are the portions of the constructor that were defined pre-designer.
		}

		/// <summary>
		/// The Constructor of the FormDirector object.
		/// </summary>
		public FormDirector()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();
            ConstructorHelper();//These are the portions of the constructor that were defined pre-designer.
		}
		/// <summary>
		/// The Finalize method of the FormDirector object.
		/// </summary>
		~FormDirector()
		{
			Dispose(false);
		}
        /// <summary>
        /// The helper method to the constructors of the FormDirector object.
        /// </summary>
        /// <exception cref="FormDirectorException">
        /// In the event of an internal FormStore error.
        /// </exception>
        private void ConstructorHelper()
        {
            int tRet;
            int tRun;
            string initWorkerString;
            lock (dllProtector)
            {
                tRet = 0;
                // The native library is loaded from an embedded resource before any worker
                // function is called.
                WorkerImports.LoadWorkerDllFromResource();
                if (this.DesignMode)//determine if there is a Design run
                {
                    tRun = 0;
                }
                else
                {
                    tRun = 1;
                }
                // Version details of the component and runtime are handed to the native engine at
                // initialisation.
                initWorkerString = "Version:  " + this.GetType().Assembly.GetName().Version.ToString();
                initWorkerString += "\n.NET Runtime Version:  " + new Object().GetType().Assembly.GetName().Version.ToString();
                initWorkerString += "\nComponent:  " + this.GetType().Assembly.CodeBase;
                tRet = WorkerImports.WorkerInitialize(out worker, initWorkerString);
                if (tRet != 0)
                {
                    ErrorHandler.HandleFormIoError(tRet);
                }
                // This reference is dropped in DisposeUnmanagedContent; the native count reaching
                // zero decides when the worker is destroyed.
                WorkerImports.WorkerAddReference(worker);
                tRet = WorkerImports.WorkerSetRunTime(worker, tRun);//sets the runtime code based upon variable created above
                if (tRet != 0)
                {
                    ErrorHandler.HandleFormIoError(tRet);
                }
                // The delegate is kept in a field so it is not collected while native code can
                // still call it.
                this.ptrDesignRun = new WorkerImports.DesignRunProc(this.OnDesignRun);//creation of the instance to the 
                    //DesignRun delegate.
                tRet = WorkerImports.WorkerSetDesignRun(worker, this.ptrDesignRun, IntPtr.Zero);//registration of the
                //instance of the DesignRun delegate.
                if (tRet != 0)
                {
                    ErrorHandler.HandleFormIoError(tRet);
                }
                tRet = WorkerImports.WorkerInitialize2(worker, out PegLicenseId);
                if (tRet != 0)
                {
                    ErrorHandler.HandleFormIoError(tRet);
                }
                // Keeps this object alive until native initialisation has finished, so the
                // finalizer cannot release the worker during the calls.
                GC.KeepAlive(this);
                license = new Licensing(this);
            }
        }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#region Static+Member field accessors
		/// <summary>
		/// A property pointer to the worker of the Form Director object.
		/// This property has no browse-able features.
		/// </summary>
		internal IntPtr Worker
		{
			get
			{
				// Keeps the owner alive through the read, so the finalizer cannot free the worker
				// while a caller is taking its handle.
				GC.KeepAlive(this);
				return worker;
			}
		}
		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			// Runs on both the Dispose and finalizer paths; setting the field to zero makes
			// repeated calls no-ops.
			FormDirector.DisposeUnmanagedContent(ref worker);
            GC.KeepAlive(this);
		}
		
		/// <summary>
		/// This method to determine if the Form Director object is to be disposed.
		/// </summary>
		/// <param name="worker">
		/// The pointer to the worker of the Form Director.
		/// </param>
		/// <exception cref="FormDirectorException">
		/// In the event of an Internal FormStore error.
		/// </exception>
		internal static void DisposeUnmanagedContent(ref IntPtr worker)
		{
			int result;
			lock(dllProtector)
			{
				if(worker!=IntPtr.Zero)
				{
					// The worker is destroyed only when the last reference is gone; otherwise only
					// this holder's pointer is cleared.
					if(WorkerImports.WorkerDeleteReference(worker)==0)
					{
						result=WorkerImports.WorkerDestroy(worker);
						if (result != 0)
						{
							ErrorHandler.HandleFormIoError(result);
						}
						// The DLL is unloaded only when the native side reports that no workers
						// remain.
						if(WorkerImports.WorkerCanDestroy())
						{
							WorkerImports.UnloadWorkerDll();
						}
					}
					worker=IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance off the FormDirector object.
		/// </summary>
		/// <param name="worker">
		/// A Pointer to the worker of the Form Director object.
		/// </param>
		/// <returns>
		/// A value of true, if the Form Director object is in Design Run mode.
		/// </returns>
		internal bool OnDesignRun(IntPtr worker)
		{
			if(this.DesignMode)
			{
				return true;
			}
			return false;
		}

		#region Visible Interface

		[CategoryAttribute("FormDirector")]
		/// <summary>
		/// Displays the FormDirectorLicensing About Box.
		/// </summary>
		public void AboutBox()
		{	
			using (Common.AboutBox aboutBox = new Common.AboutBox())
			{
				aboutBox.ShowDialog();
			}
		}

		/// <summary>
		/// returns the formdirector licensing object
		/// </summary>
		public Licensing License
		{
			get
			{
				return license;
			}
		}
		
		/// <summary>
		/// Gets or sets the Debug setting for the Form Director object.
		/// </summary>
		/// <value><p>
		/// This property is Read/Write.
		/// </P><p>
		/// A Boolean value to set the property
		/// that determines whether or not to debug the Form Director object.
		/// The value is true to debug the Form Director and false if not.
		/// If Debug is true, errors encountered by the Form Director object
		/// component will be menioned in the log file.
		/// If Debug is false, errors
		/// encountered by the Form Director component will not be menioned
		/// in the log file.
		/// </P><p>
		/// </p></value>
		/// <returns>
		/// A Boolen value message of the debug.  
		/// True if the Form Director is debugging; false
		/// if the Form Director is not debugging.
		/// </returns>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error.
		/// </exception>
		[BrowsableAttribute(true)]
		public bool Debug
		{
			get
			{
				int result=0;
				int tDebug=0;
				result=WorkerImports.WorkerGetDebug(worker,out tDebug);
				// Keeps this object alive until the native call has returned, before the result is
				// checked.
				GC.KeepAlive(this);
				if(0 != result)
				{
					ErrorHandler.HandleFormIoError(result);
				}
				// Any non-zero value from native code reads as true.
				return Convert.ToBoolean(tDebug);
			}
			set
			{
				int result=0;
				result=WorkerImports.WorkerSetDebug(worker,Convert.ToInt32(value));
				GC.KeepAlive(this);
				if(0 != result)
				{
					ErrorHandler.HandleFormIoError(result);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Log File of the Form Director object.
		/// </summary>
		/// <value><p>
		/// This property is Read/Write.
		/// </P><p>
		/// The file name indicating where the Form Director component
		/// will indicate that it has debug messages (if Debug is true).
		/// When Debug is true and a LogFile is specified, errors
		/// encountered by the Form Director object component will be menioned
		/// in the log file.  If no log file name is specified (default state), the Form
		/// Director object will print messages in a message box.
		/// </P><p>
		/// </p></value>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error
		/// </exception>
		[BrowsableAttribute(true)]
		public string DebugLogFile
		{
			get
			{
				int result=0;
				string tLogFile="";
				result=WorkerImports.WorkerGetDebugLogFile(worker,out tLogFile);
				GC.KeepAlive(this);
				if(result != 0)
				{
					ErrorHandler.HandleFormIoError(result);
				}
				return tLogFile;
			}
			set
			{
				int result=0;
				result=WorkerImports.WorkerSetDebugLogFile(worker,value);
				GC.KeepAlive(this);
				if(result != 0)
				{
					ErrorHandler.HandleFormIoError(result);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Error level of the Form Director object.
		/// </summary>
		/// <value><p>
		/// This property is Read/Write.
		/// </P><p>
		/// The level of error that the Form Director component will report.
		/// Warnings are reported by default.
		/// </P><p>
		/// </p></value>
		/// <returns>
		/// A ErrorLevel value message for the Error Level.
		/// </returns>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error
		/// </exception>
		[BrowsableAttribute(true)]
		public ErrorLevel ErrorLevel
		{
			get
			{
				int result=0;
				int tErrorLvl=0;
				result=WorkerImports.WorkerGetErrorLevel(worker, out tErrorLvl);
				GC.KeepAlive(this);
				if(0 != result)
				{
					ErrorHandler.HandleFormIoError(result);
				}
				// The native integer is cast without a range check, so an unknown value yields an
				// undefined ErrorLevel member.
				return (ErrorLevel)tErrorLvl;
			}
			set
			{
				int result=0;
				result=WorkerImports.WorkerSetErrorLevel(worker, (int)value);
				GC.KeepAlive(this);
				if(0 != result)
				{
					ErrorHandler.HandleFormIoError(result);
				}
			}
		}
		#endregion
		#region Static methods for translation from arrays of standard .NET classes to arrays of native struct instances
		/// <summary>
		/// A method for translating color tables for System.Drawing.Imaging.ColorPalette to RGBQUAD[]  
		/// </summary>
		/// <param name="colorPalette">
		/// System.Drawing.Imaging.ColorPalette to be translated into a RGBQUAD[] for a System.Drawing.Bitmap
		/// </param>
		internal static RGBQUAD[] TranslateToGDIColorTable(System.Drawing.Imaging.ColorPalette colorPalette)
		{
			int paletteSize = colorPalette.Entries.GetLength(0);
			// An empty palette gives null rather than an empty array.
			if(paletteSize==0)
			{
				return null;
			}
			RGBQUAD[] retPalette = new RGBQUAD[paletteSize];

			// The loop indexes retPalette with the source bounds, which assumes a zero-based
			// palette array.
			for(int i=colorPalette.Entries.GetLowerBound(0); i<=colorPalette.Entries.GetUpperBound(0); i++)
			{
				retPalette[i].rgbBlue=colorPalette.Entries[i].B;
				retPalette[i].rgbGreen=colorPalette.Entries[i].G;
				retPalette[i].rgbRed=colorPalette.Entries[i].R;
				retPalette[i].rgbReserved=0;
			}

			return retPalette;
		}
		/// <summary>
		/// A method that return an instance of BitmapInfo to allow access to the data of a bitonal bitmap
		/// </summary>
		/// <param name="bitmap">
		/// System.Drawing.Bitmap to be accessed
		/// </param>
		/// <param name="bmpData">
		/// The locked bits, which the caller unlocks once the worker has read them
		/// </param>
		/// <exception cref="UnsupportedImageFormatException">
		/// If the bitmap is not a 1 bit per pixel image.
		/// </exception>
		internal static BitmapInfo GetBitmapInfo(System.Drawing.Bitmap bitmap, out System.Drawing.Imaging.BitmapData bmpData)
		{
			int bpp=0;
			int zeroColor=0;

			bmpData=null;

			if(bitmap.PixelFormat==System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
			{
				bpp=1;
				// A zero red channel in the first palette entry is read as black, so bit value 0
				// is black; otherwise 0 is taken as white.
				if(bitmap.Palette.Entries[bitmap.Palette.Entries.GetLowerBound(0)].R==0)
				{
					zeroColor=0;
				}
				else
				{
					zeroColor=1;
				}
			}
			else
			{
				throw new UnsupportedImageFormatException("The FormDirector component only allows 1 bit per pixel (bitonal) images.");
			}

			try
			{
				Rectangle bmpRect=new Rectangle(0,0,bitmap.Width,bitmap.Height);
				bmpData=bitmap.LockBits(bmpRect,System.Drawing.Imaging.ImageLockMode.ReadOnly,bitmap.PixelFormat);

				BitmapInfo retBmpData;
				retBmpData.bpp=bpp;
				retBmpData.planes=1;
				retBmpData.stride=bmpData.Stride;
				retBmpData.xres=bitmap.HorizontalResolution;
				retBmpData.yres=bitmap.VerticalResolution;
				retBmpData.width=bmpData.Width;
				retBmpData.height=bmpData.Height;
				retBmpData.zeroColor=zeroColor;
				// Scan0 is only valid while the bits are locked, so they stay locked for the caller.
				retBmpData.buf=bmpData.Scan0;
				retBmpData.nColors=bitmap.Palette.Entries.GetLength(0);

				return retBmpData;
			}
			catch
			{
				// The bits are unlocked here only when they were locked and no info is returned.
				if(bmpData!=null)
				{
					bitmap.UnlockBits(bmpData);
				}
				throw;
			}
		}
		#endregion
	}
}
