using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DorreVik.WinForms.Common;

namespace DorreVik.WinForms.ScanFix5
{
	/// <summary>
	/// Provides a component for correcting scanned images
	/// </summary>
	[
	ToolboxBitmapAttribute(typeof(ScanFix), "ScanFix.ico")
	]		
	public class ScanFix : System.ComponentModel.Component
	{
		#region Constructors
		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		public ScanFix(System.ComponentModel.IContainer container)
		{		
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
            // Adding to the container first gives the component its Site before the native worker
            // is set up in ConstructorHelper.
            InitializeComponent();
			this.ConstructorHelper();	
			
		}

		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		public ScanFix()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			InitializeComponent();
            ConstructorHelper();
		
		}

		/// <summary>
		/// Loads the native worker, creates a worker instance, tells it whether it runs at design
		/// time and registers the design-run callback. Every other member passes ScanFixId, so none
		/// of them works before this has run.
		/// </summary>
		private void ConstructorHelper()
		{
			/// Extract the DLL and load it
			WorkerImports.LoadWorkerDllFromResource();

			// The worker receives 0 at design time and 1 at run time; the value is sent before
			// WorkerInitialize2 registers the callback.
			int runtime;
			if (this.DesignMode)
			{
				runtime = 0;
			}
			else
			{
				runtime = 1;
			}

			// The worker returns its instance id as a pointer. It is narrowed to an int because
			// every later call identifies the instance by that int.
			WorkerImports.WorkerInitialize(out this.pScanFixId);
			ScanFixId = pScanFixId.ToInt32();
			WorkerImports.WorkerSetRunTime(ScanFixId, runtime);

			/// Simple C style callback
			this.ptrDesignRun = new WorkerImports.DesignRunProc(this.OnDesignRun);

			// ScanFixId is passed twice: once to pick the instance and once as the value the
			// worker hands back to OnDesignRun as dwID.
			WorkerImports.WorkerInitialize2(ScanFixId, out PegLicenseId, ptrDesignRun , ScanFixId);

			this.prvLicense = new License(ScanFixId);

            // Resolution receives this instance by reference, so it is created only after the
            // worker id is set.
            inst = this;
            prvResolution = new Resolution(ref inst);

			// Keeps this object reachable until the native calls above have returned, so the
			// finalizer cannot run Dispose in the middle of them. The same call follows the native
			// calls throughout this class.
			GC.KeepAlive(this);
		}

		
		/// <summary>
		/// Finalizer for this class.
		/// </summary>
		~ScanFix ()
		{
			// Runs from the finalizer with disposing false, so only the native worker and image
			// are released here.
			this.Dispose(false);
		}  

        private const int USELESS_PARAM = 17;

		/// <summary>
		/// ID of the Scan Fix instance
		/// </summary>
		private int ScanFixId = 0;

		/// <summary>
		/// Local errors on failure
		/// </summary>
		internal const int SF_LOCAL_ERROR = 14900;
		
		/// <summary>
		/// our license ID
		/// </summary>
		private IntPtr PegLicenseId;
		
		/// <summary>
		/// our ScanFix ID
		/// </summary>
		private IntPtr pScanFixId;

		private License prvLicense;

		internal Resolution prvResolution;

		internal ScanFix inst = null;

		internal IntPtr currentHdib = IntPtr.Zero;

		internal float horizontalPixelsPerMeter = 0;

		internal float verticalPixelsPerMeter = 0;

		internal GraphicsUnit resolutionUnits = GraphicsUnit.Inch;

		/// <summary>
		/// DeleteObject method used in Bitmap to release hbitmap.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(System.IntPtr hObject);

		
		/// <summary> 
        /// Releases the unmanaged resources used by the ScanFix.
		/// </summary>
		/// <param name="disposing">true if called from Dispose; 
		/// false if called from the Finalizer.
		/// </param>
		protected override void Dispose (bool disposing)
		{
			// Releases the current image before destroying the worker instance, because ReleaseDib
			// still needs a live ScanFixId. Setting the id to 0 makes a second Dispose skip this
			// block.
			base.Dispose (disposing);	

			if (ScanFixId != 0)
			{
				this.ReleaseDib(this.currentHdib);
                WorkerImports.WorkerDestroy(ScanFixId);
				ScanFixId = 0;
			}
	
			// This call is outside the id check, so it runs on every Dispose call, including
			// repeated ones.
			WorkerImports.UnloadWorkerDll();
			GC.KeepAlive(this);		
		}				
       
		/// <summary>
		/// Required method for Windows.Forms Class Composition Designer support 
		/// - do not modify the contents of this method.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		#region ScanFix Properties

		/// <summary>
		/// Provides access to licensing information
		/// </summary>
		[BrowsableAttribute(false)]
		public DorreVik.WinForms.ScanFix5.License License
		{
			get
			{				
				return this.prvLicense;				
			}
		}		

        /// <summary>
        /// Provides access to the resolution conversions
        /// </summary>
        [
		BrowsableAttribute(false)
		]
		public DorreVik.WinForms.ScanFix5.Resolution ImageResolution
		{
			get
			{
				return prvResolution;
			}
		}
		#endregion
        
        /// <summary>
        /// Field that keeps the callback delegate reachable for as long as this component exists;
        /// see ConstructorHelper.
        /// </summary>
        internal WorkerImports.DesignRunProc ptrDesignRun;

        /// <summary>
        /// Designtime for the control.
        /// </summary>
        internal bool OnDesignRun(int dwID)
        {
            if (DesignMode)
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Launch an about box
		/// </summary>
		public void AboutBox ()
		{			
            AboutBox((IWin32Window)null);
		}

		/// <summary>
		/// Launch an about box
		/// </summary>
		public void AboutBox(IWin32Window owner)
		{			
			DorreVik.WinForms.Common.AboutBox aboutBox = new DorreVik.WinForms.Common.AboutBox();

			aboutBox.ShowDialog(owner);
		}

		#region Public Properties	
		/// <summary>
		/// Width of the loaded image in pixels
		/// </summary>
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ImageWidth
		{
			get 
			{
				int width = 0;

				/// Create a new error information object
				ErrorInfo err = new ErrorInfo();

				int retval = 0;

				// Asks the worker for the width of the current image. A return of 0 means failure,
				// and the details in err are turned into an exception. This applies even when no
				// image is loaded.
				retval = WorkerImports.WorkerGetImageWidth(ScanFixId, currentHdib,
					ref width, err);
				GC.KeepAlive(this);

				if( retval == 0 )
					throw ErrorHandler.HandleLibraryError(err);

				return width;
			}
		}

		/// <summary>
		/// Height of the loaded image in pixels.
		/// </summary>
		[BrowsableAttribute(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ImageHeight
		{
			get 
			{
				int height = 0;

				// Create a new error information object
				ErrorInfo err = new ErrorInfo();

				int retval = 0;


				retval = WorkerImports.WorkerGetImageHeight(ScanFixId, currentHdib,
					ref height, err);
				GC.KeepAlive(this);

				if( retval == 0 )
					throw ErrorHandler.HandleLibraryError(err);

				return height;
			}
		}

		/// <summary>
		/// Horizontal resolution of the image in the units set by ResolutionUnits
		/// </summary>
		[
		BrowsableAttribute(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public float HorizontalResolution
		{
			// Converts the cached pixels per meter into the current ResolutionUnits; the worker is
			// not called. Example: 11811 pixels per meter read in inches is about 300, because 300
			// / 0.0254 ≈ 11811. A value of 0 is returned until an image has been loaded.
			get 
			{
				// Initialize
				float resolution = 0;

				// Retrieve resolution value and specified units type
				resolution = this.prvResolution.FromPixelsPerMeter(this.resolutionUnits, this.horizontalPixelsPerMeter);

				return resolution;
			}
			set
			{
				// The new value is read in the current ResolutionUnits and stored in the image as
				// pixels per meter.
				this.SetDibHorizontalResolution(value);
			}
		}
				
		/// <summary>
		/// Vertical image resolution in the units set by ResolutionUnits
		/// </summary>
		[
		BrowsableAttribute(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public float VerticalResolution
		{
			get 
			{
				// Initialize
				float resolution = 0;

                resolution = this.prvResolution.FromPixelsPerMeter(this.resolutionUnits, this.verticalPixelsPerMeter);

				return resolution;
			}
			set
			{
				this.SetDibVerticalResolution(value);
			}
		}

        /// <summary>
		/// Units of the resolution property. The default is inches. Resolution is stored in pixels/meter.
		/// </summary>
		[BrowsableAttribute(true)]		 
        public GraphicsUnit ResolutionUnits
		{
			get
			{				              
				return this.resolutionUnits;                
			}
			set
			{
                // Only the units that Resolution can convert are accepted. World and any value
                // outside the enum are logged and raised as error 14003, and the stored unit stays
                // unchanged.
                switch(value)
				{
                    case GraphicsUnit.Display: 
						this.resolutionUnits = value;
					break; 
					case GraphicsUnit.Document: 
						this.resolutionUnits = value;
                    break; 
					case GraphicsUnit.Inch: 
						this.resolutionUnits = value;
					break; 
					case GraphicsUnit.Millimeter: 
						this.resolutionUnits = value;
					break; 
					case GraphicsUnit.Pixel: 
						this.resolutionUnits = value;
					break; 
					case GraphicsUnit.Point: 
						this.resolutionUnits = value;
					break; 
					case GraphicsUnit.World:
                    default: 
						ErrorInfo err = new ErrorInfo();
						err.Number = 14003;
						err.Message = "The resolution unit is set to a bad enum value of: " + value.ToString(CultureInfo.CurrentCulture);

						this.WriteToWorkerLog(ErrorLevel.Development, err.Message);

						throw ErrorHandler.HandleLibraryError(err);						
				}

			}
		}
		
		/// <summary>
		/// Set to true to enable debug logging.
		/// </summary>
		[BrowsableAttribute(true)]	
		public bool Debug
		{
			get
			{
				int retval = 0;				
				// The worker reports the flag as an int; any nonzero value reads as true.
				WorkerImports.WorkerGetDebug(ScanFixId, out retval);
				GC.KeepAlive(this);
				return Convert.ToBoolean(retval);					
			}
			set
			{
				WorkerImports.WorkerSetDebug(ScanFixId, Convert.ToInt32(value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Level of detail of the error diagnostics.
		/// </summary>
		[BrowsableAttribute(true)]	
        public DorreVik.WinForms.ScanFix5.ErrorLevel ErrorLevel
		{
			get
			{
				int worker_level = 0;

				// The int from the worker is mapped back to the enum. An unknown level is logged
				// and raised as error 14003 instead of being cast blindly.
				int retval = WorkerImports.WorkerGetErrorLevel(ScanFixId, out worker_level);
				GC.KeepAlive(this);

                switch(worker_level)
				{
                    case (int)DorreVik.WinForms.ScanFix5.ErrorLevel.Detailed: 
                        return DorreVik.WinForms.ScanFix5.ErrorLevel.Detailed; 
                    case (int)DorreVik.WinForms.ScanFix5.ErrorLevel.Development: 
						return DorreVik.WinForms.ScanFix5.ErrorLevel.Development; 
                    case (int)DorreVik.WinForms.ScanFix5.ErrorLevel.Production: 
                        return DorreVik.WinForms.ScanFix5.ErrorLevel.Production; 
                    default: 
						ErrorInfo err = new ErrorInfo();
						err.Number = 14003;
						err.Message = "The error level is set to a bad enum value of: " + worker_level.ToString(CultureInfo.CurrentCulture);

						this.WriteToWorkerLog(ErrorLevel.Development, err.Message);

						throw ErrorHandler.HandleLibraryError(err);						
				}
			}
			set
			{           
				ErrorInfo err = new ErrorInfo();

				int retval = 0;
				
				retval = WorkerImports.WorkerSetErrorLevel(ScanFixId, (int) value, err);
				GC.KeepAlive(this);

				if( retval == 0 )
					throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Name of the debug log, leave blank for the default.
		/// </summary>
		[BrowsableAttribute(true)]
		public string DebugLogFile
		{
			get
			{
				string debugFile = "";
				IntPtr debugFilePointer;

				WorkerImports.WorkerGetDebugLogFile(ScanFixId, out debugFilePointer);

				// PtrToStringUni returns null when the worker hands back a zero pointer.
				debugFile = Marshal.PtrToStringUni(debugFilePointer);

				return debugFile;
			}
			set
			{
				ErrorInfo err = new ErrorInfo();

				int retval = 0;			
				
				retval = WorkerImports.WorkerSetDebugLogFile(ScanFixId, value, err);
				GC.KeepAlive(this);

				if( retval == 0 )
					throw ErrorHandler.HandleLibraryError(err);
			}
		}
		#endregion

		/// <summary>
		/// Loads an image from an hbitmap.
		/// All operations will then work on the image.
		/// </summary>
		public void FromHbitmap(IntPtr hbitmap)
		{
			// Loads a new image from an hbitmap and makes it the current image. The image is
			// imported first and the old one is freed only after the import succeeded, so a failed
			// import leaves the current image and its resolution untouched.
			ErrorInfo err = new ErrorInfo();
			IntPtr hNewDIB = IntPtr.Zero;

			int retval = 0;					

			retval = WorkerImports.WorkerImportFromHbitmap(ScanFixId, ref hNewDIB, hbitmap, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			// Release the current dib
			this.ReleaseDib(this.currentHdib);

			// Store the new hbitmap
			this.currentHdib = hNewDIB;

			// Refreshes the cached resolution from the new image. If this call fails, both cached
			// values stay at 0.
			this.getDibResolution();								
		}

		/// <summary>
		/// Loads an image from an hdib.
		/// All operations will then work on the image.
		/// </summary>
		public void FromHdib(IntPtr hdib)
		{
			// Release the current dib
			this.ReleaseDib(this.currentHdib);

			// The old image is freed before the new handle is stored. Passing in the handle that
			// is already loaded would free it and then keep the freed handle.
			GC.KeepAlive(this);

			// Store the new hbitmap
			this.currentHdib = hdib;	

			this.getDibResolution();
		}

		/// <summary>
		/// Loads an image from a Bitmap.
		/// </summary>
		public void FromBitmap(Bitmap bitmap)
		{
			ErrorInfo err = new ErrorInfo();
			IntPtr hNewDIB = IntPtr.Zero;
			int retval = 0;			
			int numBitsPixel;
			int whiteAsZero = 0;
			
			// Maps the GDI+ pixel format to a bit depth for the worker. 24-bit, both 16-bit 555
			// formats, and 8, 4 and 1 bit indexed formats are accepted; every other format is
			// logged and raised as error 14100 before any bits are locked.
			if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb)
			{
				numBitsPixel = 24;
			}
			else if ((bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppRgb555) ||
				     (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format16bppArgb1555))
			{
				numBitsPixel = 16;
			}
			else if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
			{
				numBitsPixel = 8;
			}
			else if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format4bppIndexed)
			{
				numBitsPixel = 4;
			}
			else if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
			{
				numBitsPixel = 1;
				
				// For a 1-bit image, a red value of 0 in the first palette entry marks index 0 as
				// black. Any other value makes whiteAsZero 1, so the worker reads pixel value 0 as
				// white.
				if(bitmap.Palette.Entries[bitmap.Palette.Entries.GetLowerBound(0)].R == 0)
				{
					whiteAsZero = 0;
				}
				else
				{
					whiteAsZero = 1;
				}
			}
			else
			{
				err.Number = 14100;
				err.Message = "The input image format is not supported by ScanFix.";

				this.WriteToWorkerLog(ErrorLevel.Development, err.Message);

				throw ErrorHandler.HandleLibraryError(err);
			}

			// The whole image is locked read-only in its own pixel format, so the worker receives
			// the raw rows and the Stride with their padding.
			Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			System.Drawing.Imaging.BitmapData myBmpData = new System.Drawing.Imaging.BitmapData();
			
			try
			{
				// Lock the bits of the bitmap
				myBmpData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);

				// Palettized formats need the color table as well. Passing colorTable[0] by ref hands
				// the worker a pointer to the start of the array, and the entry count tells it the
				// length. The 16 and 24-bit path sends no palette; it passes the bit depth.
				if( numBitsPixel < 16 )
				{
					RGBQUAD[] colorTable = this.TranslateToGDIColorTable(bitmap.Palette);

					// Resolution is cut to whole dots per inch, since Bitmap reports it as a
					// float.
					retval = WorkerImports.WorkerImportFromBitmap(ScanFixId, ref hNewDIB, numBitsPixel, 1,
						myBmpData.Stride, 
						(int)bitmap.HorizontalResolution, (int)bitmap.VerticalResolution,
						myBmpData.Width, myBmpData.Height, whiteAsZero, myBmpData.Scan0, 
						bitmap.Palette.Entries.GetLength(0), ref colorTable[0],
						err);
				}
				else
				{
					retval = WorkerImports.WorkerImportFromBitmap24(ScanFixId, ref hNewDIB, numBitsPixel, 1,
						myBmpData.Stride, 
						(int)bitmap.HorizontalResolution, (int)bitmap.VerticalResolution,
						myBmpData.Width, myBmpData.Height, myBmpData.Scan0, 
						err);
				}
				GC.KeepAlive(this);

				// This exception is caught just below and converted by ErrorHandler, so callers
				// see the same exception type as from the other methods.
				if( retval == 0 )
					throw new ScanFixException(err);

				// Release the current dib
				this.ReleaseDib(currentHdib);
				
				// Store the new hbitmap
				currentHdib = hNewDIB;
				
				this.getDibResolution();								
			}
			catch(ScanFixException em)
			{
				ErrorInfo errInfo = new ErrorInfo();
				errInfo.Number = em.Number;
				errInfo.Message = em.Message;

				throw ErrorHandler.HandleLibraryError(errInfo);					
			}
			catch(Exception ex)
			{					
				this.WriteToWorkerLog(ErrorLevel.Development, ex.Message);					
				throw ex;
			}
			// Unlock the bits
			finally
			{
				// Unlocks the bits on every path, including the failure paths.
				bitmap.UnlockBits(myBmpData);	
			}
		}
		

		/// <summary>
		/// Loads an image from an image, treats it as a Bitmap
		/// </summary>
		public void FromImage(System.Drawing.Image image)
		{
            // The cast throws InvalidCastException for an Image that is not a Bitmap.
            FromBitmap((Bitmap)image);
		}

		/// <summary>
		/// Returns an hdib from the currently loaded image.
		/// </summary>
		public IntPtr ToHdib(bool release)
		{
			// With release true, ownership of the current image passes to the caller. The
			// component is then left empty, the cached resolution is set to 0 and the units go
			// back to inches. With release false, the worker exports a separate handle and the
			// current image stays loaded.
			IntPtr hdib = IntPtr.Zero;

			if( release == true )
			{			
				hdib = this.currentHdib;			
				this.currentHdib = IntPtr.Zero;

				this.horizontalPixelsPerMeter = 0;
				this.verticalPixelsPerMeter = 0;
				this.resolutionUnits = GraphicsUnit.Inch;
			}
			else
			{
				ErrorInfo err = new ErrorInfo();

				int retval = 0;

				retval = WorkerImports.WorkerExportToHdib(ScanFixId, this.currentHdib, ref hdib, err);
				GC.KeepAlive(this);

				if( retval == 0 )
					throw ErrorHandler.HandleLibraryError(err);			
			}
		
			return hdib;
		}

		/// <summary>
		/// Returns a Bitmap from the currently loaded image.
		/// The resultant Bitmap will be 24bpp
		/// </summary>
		public Bitmap ToBitmap()
		{
			// The result comes from an hbitmap made by the worker, so its format follows that
			// export and not the format of the image that was loaded.
			Bitmap bitmap = null;
			ErrorInfo err = new ErrorInfo();

			IntPtr hbitmap = IntPtr.Zero;

			int retval = 0;
			
			// convert the hdib to an hbitmap
			retval = WorkerImports.WorkerExportToHbitmap(ScanFixId, this.currentHdib, ref hbitmap, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			

			// convert the hbitmap to a .NET Image
			bitmap = Bitmap.FromHbitmap(hbitmap);

			// delete the hbitmap
			DeleteObject(hbitmap);

			return bitmap;
		}

		/// <summary>
		/// Returns an Image from the currently loaded image.
		/// The resultant Image will be 24bpp
		/// </summary>
		public Image ToImage()
		{
			Image image = null;
			ErrorInfo err = new ErrorInfo();

			IntPtr hbitmap = IntPtr.Zero;

			int retval = 0;			
			
			// convert the hdib to an hbitmap
			retval = WorkerImports.WorkerExportToHbitmap(ScanFixId, this.currentHdib, ref hbitmap, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			

			// convert the hbitmap to a .NET Image
			image = Bitmap.FromHbitmap(hbitmap);

			// delete the hbitmap
			DeleteObject(hbitmap);

			return image;
		}


        /// <summary>
        /// Remark:
        /// 		Executes the Deskew routine using the default options.
        /// <para>Remark:</para>
        ///    <para>
        ///         This program will evaluate a binary image and deskew it if the angle of the image is &lt= 5.0  
        ///         degrees.  If the angle of the image is &gt 5.0 then there is a possibility that the image will 
        ///         be incorrectly deskewed.  The input image should be binary, not forensic or color. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Deskew();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Deskew(DorreVik.WinForms.ScanFix5.DeskewOptions)">Deskew</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DeskewOptions">DeskewOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DeskewResults">DeskewResults</seealso>
        /// </summary>
		public DeskewResults Deskew()
		{
			return Deskew(new DeskewOptions());

		}


        /// <summary>
        /// <para>Remark:</para>
        ///    <para>
        ///         This program will evaluate a binary image and deskew it if the angle of the image is &lt= 5.0  
        ///         degrees.  If the angle of the image is &gt 5.0 then there is a possibility that the image will 
        ///         be incorrectly deskewed.  The input image should be binary, not forensic or color. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Deskew();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Deskew()">Deskew</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DeskewOptions">DeskewOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DeskewResults">DeskewResults</seealso>
        /// </summary>
        /// <param name="options">
        //      DeskewOptions structure.
        /// </param>
		public DeskewResults Deskew(DeskewOptions options)
		{
			DeskewResults results = new DeskewResults();
            InternalDeskewOptions worker_options;
			ErrorInfo err = new ErrorInfo();

			int retval = 0;		
			
			// convert structures, the .NET enums are non-blittable
            worker_options = InternalDeskewOptions.FromExternalOptions(options);

            // The worker may replace the image, so the handle is passed by ref and currentHdib is
            // updated in place. The same holds for every other operation that takes ref
            // currentHdib.
            retval = WorkerImports.WorkerDeskew(ScanFixId, ref this.currentHdib, worker_options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			

			return results;
		}
        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Removes specks from an image that consist of less than a calculated minimum size.   
        ///                 The program will calculate a default minimum size based upon the size of the image input. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Despeckle();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Despeckle(DorreVik.WinForms.ScanFix5.DespeckleOptions)">Despeckle</seealso>      
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DespeckleOptions">DespeckleOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DespeckleResults">DespeckleResults</seealso>
		/// </summary>
		public DespeckleResults Despeckle()
		{
			return Despeckle(new DespeckleOptions());
		}
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         DespeckleOptions options = new DespeckleOptions();
        ///         options.MinimumSize = 3;
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Despeckle(ref options);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Despeckle()">Despeckle</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DespeckleOptions">DespeckleOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.DespeckleResults">DespeckleResults</seealso>
        /// </summary>
        /// <param name="options">
        //      DespeckleOptions structure.
        /// </param>
		public DespeckleResults Despeckle(DespeckleOptions options)
		{
			DespeckleResults results = new DespeckleResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;		
			
			retval = WorkerImports.WorkerDespeckle(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			

			return results;
		}

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Removes horizontal and vertical lines found in the image.   
        ///                             The lines are determined by the minimum horizontal/vertical length parameters. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         LineRemovalOptions options = new LineRemovalOptions();
        ///         options.HorizontalLineLength = 10;
        ///         options.RemoveHorizontalLines = True;
        ///         options.RemoveVerticalLines = True;
        ///         options.VerticalLineLength = 10;
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.RemoveLines(ref options);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.RemoveLines(DorreVik.WinForms.ScanFix5.LineRemovalOptions)">RemoveLines</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.LineRemovalOptions">LineRemovalOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.LineRemovalResults">LineRemovalResults</seealso>
        /// </summary>
		public LineRemovalResults RemoveLines()
		{
			return RemoveLines(new LineRemovalOptions());

		}
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         LineRemovalOptions options = new LineRemovalOptions();
        ///         options.HorizontalLineLength = 10;
        ///         options.RemoveHorizontalLines = True;
        ///         options.RemoveVerticalLines = True;
        ///         options.VerticalLineLength = 10;
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.RemoveLines(ref options);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.RemoveLines()">RemoveLines</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.LineRemovalOptions">LineRemovalOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.LineRemovalResults">LineRemovalResults</seealso>
        /// </summary>
        /// <param name="options">
        //      LineRemovalOptions structure.
        /// </param>
		public LineRemovalResults RemoveLines(LineRemovalOptions options)
		{
			LineRemovalResults results = new LineRemovalResults();
            ErrorInfo err = new ErrorInfo();

			int retval = 0;		
			
			retval = WorkerImports.WorkerRemoveLines(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						

			return results;
		}

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Rotates the loaded image using the specified angle in relation to horizontal.</para>
        ///    <para>Remarks: The rotation uses bi-linear interpolation method which will smooth the image.  The new image
        ///           size will expand to accommodate the revolved image. Any additional image area introduced by 
        ///           rotation will be padded using the PadColor argument.  The areas of the new image that are 
        ///           not a direct rotation of the original indicate an area that could not be fully computed due 
        ///           to data lost in the conversation from ANGL_HORZ to ANGL_VERT. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Rotate(2);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Rotate(double, System.Drawing.Color)">Rotate</seealso> 
        /// </summary>
        /// <param name="rotationAngle"> 
        //      The rotation angle. 
        /// </param>
		public void Rotate(double rotationAngle)
		{
			Rotate(rotationAngle, Color.White);			
		}
	
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Rotate(2, Me.BackColor);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Rotate(double)">Rotate</seealso>
        /// </summary>
        /// <param name="rotationAngle">
        //      Specifies an angle in degrees to revolve the image.
        /// </param>
        /// <param name="padColor">
        /// Specifies the RGBQUAD color used to fill empty areas created by the rotation.
        /// </param>
		public void Rotate(double rotationAngle, Color padColor)
		{
			ErrorInfo err = new ErrorInfo();
			// The pad color is sent as an RGBQUAD; alpha is dropped and the reserved byte is
			// always 0.
			RGBQUAD rgb;
			rgb = new RGBQUAD();

			int retval = 0;				
			
			rgb.rgbRed = padColor.R;
			rgb.rgbGreen = padColor.G;
			rgb.rgbBlue = padColor.B;
			rgb.rgbReserved = 0;
			
			retval = WorkerImports.WorkerRotate(ScanFixId, ref this.currentHdib, rotationAngle, ref rgb, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						
		}
		
        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Shears the loaded image using the specified angle in relation to the vertical.</para>
        ///    <para>Shearing will adjust the top section of the image by the number of lines specified by 
        ///           shearAngle calculated using RoundTangent function.. </para>
        ///    <para>Default parameters for the shear method are as follows: fill all new area using the RGB 
        ///           function Rgb(255,255,255). </para>
        ///    <para>This method is only valid for binary  images.  If the input image is not binary the error 
        ///           message will be  displayed.</para>
        ///    <para>Remarks: The shear angle property is a floating point value that is used to specify by which 
        ///           angle in degrees the entire image will be sheared. Limits upon the value of this property 
        ///           are strictly math  driven. Any angle in excess of 20 degrees or less than -20 degrees is 
        ///           unlikely due to the rapidly degrading physical image -- the results may contain adverse 
        ///           artifacts. This method can be used to compensate for scanning artifacts, with the range of 
        ///           -5 to 5 degrees. To shear left specify a negative shear angle. To shear right specify a 
        ///           positive shear angle. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         Shear.ShearAngle = 5;
        ///         Shear.PadColor = Me.BackColor;
        ///         
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Shear(ref Shear);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Shear(double, System.Drawing.Color)">Shear</seealso>
        /// </summary>
        /// <param name="shearAngle">
        //      Specifies an angle in degrees to shear the image.
        /// </param>
		public void Shear(double shearAngle)
		{
			Shear(shearAngle, Color.White);

		}
        
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         Shear.ShearAngle = 5;
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Shear(ref Shear);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.Shear(double)">Shear</seealso>
        /// </summary>
        /// <param name="shearAngle">
        //      Specifies an angle in degrees to shear the image.
        /// </param>
        /// <param name="padColor">
        //      PadColor, an RGBQUAD structure.
        /// </param>
		public void Shear(double shearAngle, Color padColor)
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;			
			// Built the same way as in Rotate; the alpha of padColor is not sent.
			RGBQUAD rgb;
			rgb = new RGBQUAD();

			rgb.rgbRed = padColor.R;
			rgb.rgbGreen = padColor.G;
			rgb.rgbBlue = padColor.B;
			rgb.rgbReserved = 0;
						
			retval = WorkerImports.WorkerShear(ScanFixId, ref this.currentHdib, shearAngle, ref rgb, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						
		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Mirror();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void Mirror()
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				

			retval = WorkerImports.WorkerMirror(ScanFixId, ref this.currentHdib, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			

		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Flip();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void Flip()
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				

			retval = WorkerImports.WorkerFlip(ScanFixId, ref this.currentHdib, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);					
		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Negate();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void Negate()
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				

			retval = WorkerImports.WorkerNegate(ScanFixId, ref this.currentHdib, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			
		}


        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Dilate();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void Dilate()
		{
			Dilate(new DilateOptions()); 
			
		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         DilateOptions options = new DilateOptions();
        ///         options.LoS = SF_DILATE_LoS.SF_DILATE_LoS_SQUARE;
        ///         options.Size = 3;
        ///         
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         ScanFix1.Dilate(options);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
        /// <param name="options">
        //      DilateOptions structure.
        /// </param>
		public void Dilate(DilateOptions options)
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				
			
			retval = WorkerImports.WorkerDilate(ScanFixId, ref this.currentHdib, options, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						
		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Erode();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void Erode()
		{
			Erode(new ErodeOptions()); 			
		}

        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         ErodeOptions options = new ErodeOptions();
        ///         options.LoS = SF_ERODE_LoS.SF_ERODE_LoS_SQUARE;
        ///         options.Size = 3;         
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         ScanFix1.Erode(options);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
        /// <param name="options">
        //      ErodeOptions structure.
        /// </param>
		public void Erode(ErodeOptions options)
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				
			
			retval = WorkerImports.WorkerErode(ScanFixId, ref this.currentHdib, options, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);
		}

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Retrieves the specified rectangle from the image and replaces the entire image buffer with 
        ///           the new image dimensions. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         Rectangle area;
        ///         area.X = 3;
        ///         area.Y = 3;
        ///         area.Width = 300;            
        ///         area.Height = 300;            
        ///    </code>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.GetRectangle(area, Me.BackColor, false);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///         
        ///    </code>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         Dim area As Rectangle;
        ///        
        ///         area.X = 3
        ///         area.Y = 3
        ///         area.Width = 300            
        ///         area.Height = 300            
        ///         pegScanFix.GetRectangle(area);
        ///         ' The special case of getting a genuine image area with no padding     
        ///         pegScanFix.GetRectangle(area, Me.BackColor, false);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.GetRectangle(System.Drawing.Rectangle, System.Drawing.Color, bool)">GetRectangle</seealso> 
        /// </summary>
        /// <param name="area">
        ///    Area of the image to stay visible, specified as a Rectangle structure.
        /// </param>
		public void GetRectangle(Rectangle area)
		{
			GetRectangle(area, Color.White, false);
		}
        
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         Rectangle area;
        ///         area.X = 3;
        ///         area.Y = 3;
        ///         area.Width = 300;            
        ///         area.Height = 300;            
        ///    </code>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.GetRectangle(area, Me.BackColor, false);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///         
        ///    </code>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         Dim area As Rectangle;
        ///        
        ///         area.X = 3
        ///         area.Y = 3
        ///         area.Width = 300            
        ///         area.Height = 300            
        ///         pegScanFix.GetRectangle(area);
        ///         ' The special case of getting a genuine image area with no padding     
        ///         pegScanFix.GetRectangle(area, Me.BackColor, false);
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.GetRectangle(System.Drawing.Rectangle)">GetRectangle</seealso>
        /// </summary>
        /// <param name="area">
        ///    Area of the image to stay visible, specified as a Rectangle structure.
        /// </param>
        /// <param name="padColor">
        ///      Specifies the RGBQUAD color used to fill empty areas.  System.Drawing.RGB( 255, 255, 255)
        /// </param>
        /// <param name="allowPadding">
        ///    true to allow padding, false to fill the area outside the rectangle with the closest pixel value.
        /// </param>
		public void GetRectangle(Rectangle area, Color padColor, bool allowPadding)
		{
			ErrorInfo err = new ErrorInfo();
			RGBQUAD rgb;
			rgb = new RGBQUAD();

			int retval = 0;				

			// The pad color is also sent when allowPadding is false.
			rgb.rgbBlue = padColor.B;
			rgb.rgbGreen = padColor.G;
			rgb.rgbRed = padColor.R;
			rgb.rgbReserved = 0;
						
			// The rectangle is passed as four separate ints in the order x, y, width, height.
			retval = WorkerImports.WorkerGetRectangle(ScanFixId, ref this.currentHdib, 
				area.X, area.Y, area.Width, area.Height, allowPadding,
				ref rgb, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);		
		}

		/// <summary>
		/// Smooths (anti-alias) the entire image by averaging a pixel with the pixels that are around it.
		/// </summary>
		public void SmoothZoom()
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				
			
			retval = WorkerImports.WorkerSmoothZoom(ScanFixId, ref this.currentHdib, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);				
		}

		/// <summary>
		/// Determines if an image is Blank based on defined a boundary calculation.
		/// </summary>
		public BlankPageDetectResults DetectBlankPage()
		{
			return DetectBlankPage(new BlankPageDetectOptions());
		}      

        /// <summary>
        /// <para>Remark:</para>
		///    <para>Determines if an image is blank based on defined boundary points and pixel count.  </para>
		///    <para>Determines if an image is blank based on defined blob size and count.  The boundary points 
        ///           and pixel count of the image are analyzed against values defined in the input structure. Use  this blank 
        ///           page detection method to distinguish between non-blank images that contain boundary points 
        ///           grouped closely within the image area. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///          BlankPageResult results;
        ///          pegScanFix.FromHbitmap(OpenImage.Handle);
        ///          results = pegScanFix.DetectBlankPage();
        ///          MessageBox.Show("The image is " + Convert.ToString(results.IsImageBlank));
        ///    </code>
		/// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.DetectBlankPage(DorreVik.WinForms.ScanFix5.BlankPageDetectOptions)">DetectBlankPage</seealso>       
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.BlankPageDetectOptions">BlankPageDetectOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.BlankPageDetectResults">BlankPageDetectResults</seealso>
        /// </summary>
        /// <param name="options">
        ///  BlankPageDetectOptions structure.   
        /// </param>
		public BlankPageDetectResults DetectBlankPage(BlankPageDetectOptions options)
		{
			BlankPageDetectResults results = new BlankPageDetectResults();
			ErrorInfo err = new ErrorInfo();
			
			int retval = 0;							
			
			retval = WorkerImports.WorkerDetectBlankPage(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						

			return results;
		}
        
        /// <summary>
        ///  <para>Code Snippet: </para>
        ///    <code>
        ///          BlankRectangleDetectResults results;
        ///          BlankRectangleDetectOptions Rectangle;
        ///          
        ///          pegScanFix.FromHbitmap(OpenImage.Handle);
        ///          Rectangle.Height = 500
        ///          Rectangle.Width = 500
        ///          Rectangle.LeftX = 1
        ///          Rectangle.TopY = 1
        ///          Rectangle.IgnoreBorder = False
        ///          Rectangle.MinimumObjectDimension = 5
        ///                      
        ///          results = pegScanFix.DetectBlankRectangle(Rectangle);
        ///          MessageBox.Show("The image is " + results.IsImageBlank);
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.DetectBlankRectangle(DorreVik.WinForms.ScanFix5.BlankRectangleDetectOptions)">DetectBlankRectangle</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.BlankRectangleDetectOptions">BlankRectangleDetectOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.BlankRectangleDetectResults">BlankRectangleDetectResults</seealso>
        /// </summary>
        /// <param name="options">
        //     BlankPageDetectOptions structure.   
        /// </param>
		public BlankRectangleDetectResults DetectBlankRectangle(BlankRectangleDetectOptions options)
		{
			BlankRectangleDetectResults results = new BlankRectangleDetectResults();
			InternalBlankRectangleDetectOptions worker_options;
			ErrorInfo err = new ErrorInfo();

			int retval = 0;		
			
			// convert structures, the .NET enums are non-blittable
			worker_options = InternalBlankRectangleDetectOptions.FromExternalOptions(options);
			
			retval = WorkerImports.WorkerDetectBlankRectangle(ScanFixId, ref this.currentHdib, worker_options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);					

			return results;
		}


        /// <summary>
        /// <para>Remark:</para>
        ///    <para>negative page is inverted from the source color scheme. A normal, white background with 
        ///           black text page can be one bit per pixel. A negative page, white text on a black 
        ///           background can be differentiated from a normal page 256 grayscales. Use the hints found 
        ///           in the following function listing to determine the nature of the image pixels. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.CorrectNegativePage();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.CorrectNegativePage(DorreVik.WinForms.ScanFix5.NegativeCorrectionOptions)">CorrectNegativePage</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.NegativeCorrectionOptions">NegativeCorrectionOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.NegativeCorrectionResults">NegativeCorrectionResults</seealso>
        /// </summary>
        public NegativeCorrectionResults CorrectNegativePage()
		{
			return CorrectNegativePage(new NegativeCorrectionOptions());
		}
        
        /// <summary>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.CorrectNegativePage();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.CorrectNegativePage()">CorrectNegativePage</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.NegativeCorrectionOptions">NegativeCorrectionOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.NegativeCorrectionResults">NegativeCorrectionResults</seealso>
        /// </summary>
        /// <param name="options">
        ///      NegativeCorrectionOptions structure.
        /// </param>
		public NegativeCorrectionResults CorrectNegativePage(NegativeCorrectionOptions options)
		{
			NegativeCorrectionResults results = new NegativeCorrectionResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;				
			
			retval = WorkerImports.WorkerCorrectNegativePage(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			return results;
		}       

		/// <summary>
		/// Removes blobs from an image.
		/// </summary>
		public BlobRemovalResults RemoveBlobs()
		{
			return RemoveBlobs(new BlobRemovalOptions());
		}

		/// <summary>
		/// Removes blobs from an image.
		/// </summary>
		public BlobRemovalResults RemoveBlobs(BlobRemovalOptions options)
		{
			BlobRemovalResults results = new BlobRemovalResults();
			InternalBlobRemovalOptions worker_options;
			ErrorInfo err = new ErrorInfo();

			int retval = 0;

			worker_options = InternalBlobRemovalOptions.FromExternalOptions(options);

			retval = WorkerImports.WorkerRemoveBlobs(ScanFixId, ref this.currentHdib, worker_options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			return results;
		}

		/// <summary>
		/// Removes dot shading from an image.
		/// </summary>
		public DotShadingRemovalResults RemoveDotShading()
		{
			return RemoveDotShading(new DotShadingRemovalOptions());
		}

		/// <summary>
		/// Removes dot shading from an image.
		/// </summary>
		public DotShadingRemovalResults RemoveDotShading(DotShadingRemovalOptions options)
		{
			DotShadingRemovalResults results = new DotShadingRemovalResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;

			retval = WorkerImports.WorkerRemoveDotShading(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			return results;
		}

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Removes black or white space or as defined in the Options.InverseTextType input parameter. 
        ///           Find empty sequences of black or white pixels and replace them with the pixels indicating a 
        ///           space. Useful for OCR procedures.</para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.CorrectInverseText();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.CorrectInverseText(DorreVik.WinForms.ScanFix5.InverseTextOptions)">CorrectInverseText</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.InverseTextOptions">InverseTextOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.InverseTextResults">InverseTextResults</seealso>
        /// </summary>
		public InverseTextResults CorrectInverseText()
		{
			return CorrectInverseText(new InverseTextOptions());
		}       

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Removes black or white space or as defined in the Options.InverseTextType input parameter. 
        ///           Find empty sequences of black or white pixels and replace them with the pixels indicating a 
        ///           space. Useful for OCR procedures.</para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.CorrectInverseText();
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// <para>See Also:  </para>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.ScanFix.CorrectInverseText()">CorrectInverseText</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.InverseTextOptions">InverseTextOptions</seealso>
        ///      <seealso cref="DorreVik.WinForms.ScanFix5.InverseTextResults">InverseTextResults</seealso>
        /// </summary>
        /// <param name="options">
        ///      InverseTextOptions structure.
        /// </param>
		public InverseTextResults CorrectInverseText(InverseTextOptions options)
		{
			InverseTextResults results = new InverseTextResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;						
			
			retval = WorkerImports.WorkerRemoveInverseText(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			return results;
		}

        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Calls WorkerScale</para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///         pegScanFix.FromHbitmap(OpenImage.Handle);
        ///         pegScanFix.Rescale(300, 300);              
        ///         FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
        /// <param name="horizontal">
        //      New horizontal resolution
        /// </param>
        /// <param name="vertical">
        //      New vertical resolution
        /// </param>
		public void Rescale(double horizontal, double vertical)
        {
            ErrorInfo err = new ErrorInfo();

            int retval = 0;

            retval = WorkerImports.WorkerScale(ScanFixId, ref this.currentHdib, horizontal, vertical, err);
            GC.KeepAlive(this);

            if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			
            // The image now has the new resolution; the cached one follows it.
            this.getDibResolution();

		}

		/// <summary>
		/// Performs smoothing (anti-aliasing) on the current binary image.
		/// </summary>
		public void SmoothObjects(int amount)
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;			
			
			retval = WorkerImports.WorkerSmoothObjects(ScanFixId, ref this.currentHdib, amount, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			
		}
      
        /// <summary>
        /// <para>Remark:</para>
        ///    <para>Performs smoothing (anti-aliasing) on the current binary image. </para>
        /// <para>Code Snippet: </para>
        ///    <code>
        ///          pegScanFix.FromHbitmap(OpenImage.Handle);
        ///          pegScanFix.SmoothObjects(2);
        ///          FixPicture1.Image = (Bitmap)pegScanFix.ToBitmap();
        ///    </code>
        /// </summary>
		public void SmoothObjects()
		{
			// The default smoothing amount is 3.
			int amount = 3;
			SmoothObjects(amount);
		}

		/// <summary>
		/// Autobinarizes the image.
		/// </summary>
		public void AutoBinarize()
		{
			// AutoBinarize sends default options with the auto flag set to true; Binarize sends
			// the caller's options with the flag set to false.
			BinarizeOptions default_options = new BinarizeOptions();
            InternalBinarizeOptions worker_options;

			ErrorInfo err = new ErrorInfo();

			int retval = 0;						
			
			worker_options = InternalBinarizeOptions.FromExternalOptions(default_options);

			retval = WorkerImports.WorkerBinarize(ScanFixId, ref this.currentHdib, worker_options, 
				true, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);			
		}

		/// <summary>
		/// Binarizes the image.
		/// </summary>
		public void Binarize(BinarizeOptions options)
		{
            InternalBinarizeOptions worker_options;

			ErrorInfo err = new ErrorInfo();

			int retval = 0;						

			worker_options = InternalBinarizeOptions.FromExternalOptions(options);

			retval = WorkerImports.WorkerBinarize(ScanFixId, ref this.currentHdib, worker_options, 
				false, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);					
		}

		/// <summary>
		/// Removes borders from an image.
		/// </summary>
		public BorderRemovalResults RemoveBorder()
		{
			return RemoveBorder(new BorderRemovalOptions());
		}

		/// <summary>
		/// Removes borders from an image.
		/// </summary>
		public BorderRemovalResults RemoveBorder(BorderRemovalOptions options)
        {
            BorderRemovalResults results = new BorderRemovalResults();
            InternalBorderRemovalOptions worker_options;
            ErrorInfo err = new ErrorInfo();

            int retval = 0;		
			
			// convert structures, the .NET enums are non-blittable
			worker_options = InternalBorderRemovalOptions.FromExternalOptions(options);

            // The options are converted to the worker's layout before the call.
            retval = WorkerImports.WorkerRemoveBorder(ScanFixId, ref this.currentHdib, worker_options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);					
			
			return results;
		}    

		/// <summary>
		/// Removes combs from an image.
		/// </summary>
		public CombRemovalResults RemoveCombs()
		{
			return RemoveCombs(new CombRemovalOptions());
		}

		/// <summary>
		/// Removes combs from an image.
		/// </summary>
		public CombRemovalResults RemoveCombs(CombRemovalOptions options)
		{
			CombRemovalResults results = new CombRemovalResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;							
			
			retval = WorkerImports.WorkerRemoveCombs(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);					

			return results;
		}

		/// <summary>
		/// Register an image to a normative form. This API is used with SDKs that permit parallel
		/// scanning of images that may be out of alignment or the same physical page has been
		/// scanned at different rotational angles due to paper feed multiplay rotating the image
		/// through the scan path.
		/// </summary>
		public ImageRegistrationResults RegisterImage()
		{
			return RegisterImage(new ImageRegistrationOptions());
		}

		/// <summary>
		/// Register an image to a normative form. This API is used with SDKs that permit parallel
		/// scanning of images that may be out of alignment or the same physical page has been
		/// scanned at different rotational angles due to paper feed multiplay rotating the image
		/// through the scan path.
		/// </summary>
		public ImageRegistrationResults RegisterImage(ImageRegistrationOptions options)
		{
			ImageRegistrationResults results = new ImageRegistrationResults();
			ErrorInfo err = new ErrorInfo();

			int retval = 0;					
			
			retval = WorkerImports.WorkerRegisterImage(ScanFixId, ref this.currentHdib, options, results, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						

			return results;
		}

		/// <summary>
		/// Sets the pixels per meter of the image in the horizontal.
		/// </summary>
		internal void SetDibHorizontalResolution(float newHorizontalResolution)
		{
			// Sets the image's horizontal resolution from a value in the current ResolutionUnits.
			// The cached value is updated only after the worker succeeds, so on failure the getter
			// still returns the old resolution.
			ErrorInfo err = new ErrorInfo();
			int retval = 0;
			float ppm = 0;

			ppm = this.prvResolution.ToPixelsPerMeter(this.resolutionUnits, newHorizontalResolution);
			
			retval = WorkerImports.WorkerSetImageXResolution(ScanFixId, ref this.currentHdib, ppm, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);						

			this.horizontalPixelsPerMeter = ppm;			
		}

		/// <summary>
		/// Sets the pixels per meter of the image in the vertical.
		/// </summary>
		internal void SetDibVerticalResolution(float newVerticalResolution)
		{
			// Same as SetDibHorizontalResolution, for the vertical axis.
			ErrorInfo err = new ErrorInfo();
			int retval = 0;
			float ppm = 0;
			
			// Convert to pixels per meter
			ppm = this.prvResolution.ToPixelsPerMeter(this.resolutionUnits, newVerticalResolution);
			
			// Set image resolution
			retval = WorkerImports.WorkerSetImageYResolution(ScanFixId, ref this.currentHdib, ppm, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);								
			
			this.verticalPixelsPerMeter = ppm;
		}

		/// <summary>
		/// Reloads the cached pixels per meter from the current image. Both values are reset to 0
		/// first, so if the worker fails the cache reads 0 rather than the values of the previous
		/// image.
		/// </summary>
		private void getDibResolution()
		{
			ErrorInfo err = new ErrorInfo();
			int retval = 0;
			float horizontal_ppm = 0;
			float vertical_ppm = 0;

			// Internal store for resolution.
			this.horizontalPixelsPerMeter = 0;
			this.verticalPixelsPerMeter = 0;
			
			retval = WorkerImports.WorkerGetImageResolution(ScanFixId, this.currentHdib, 
				ref horizontal_ppm, ref vertical_ppm, err);
			GC.KeepAlive(this);

			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);								

			this.horizontalPixelsPerMeter = horizontal_ppm;
			this.verticalPixelsPerMeter = vertical_ppm;
			
		}
		
		/// <summary>
		/// Returns dib to system memory
		/// </summary>
		private void ReleaseDib(IntPtr hdib)
		{			
			// Don't release null dibs
			if( hdib != IntPtr.Zero )
			{
				ErrorInfo err = new ErrorInfo();

				WorkerImports.WorkerFreeImage(ScanFixId, hdib, err);
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Translates from .NET color palette to Win32 RGBQUADs
		/// </summary>
		private RGBQUAD[] TranslateToGDIColorTable(System.Drawing.Imaging.ColorPalette colorPalette)
		{
			int entryCount;
			RGBQUAD[] gdi_table;

			// An empty palette yields null instead of a zero-length table.
			entryCount = colorPalette.Entries.GetLength(0);
			
			if( entryCount == 0 )
			{
				return null;
			}
			else
			{
				gdi_table = new RGBQUAD[entryCount];
			}
			
			// Copies each palette entry in index order. Alpha is dropped and the reserved byte is
			// set to 0, as in a Win32 RGBQUAD.
			for(int curEntry = colorPalette.Entries.GetLowerBound(0); 
				curEntry <= colorPalette.Entries.GetUpperBound(0); ++curEntry)
			{
				gdi_table[curEntry].rgbBlue = colorPalette.Entries[curEntry].B;
				gdi_table[curEntry].rgbGreen = colorPalette.Entries[curEntry].G;
				gdi_table[curEntry].rgbRed = colorPalette.Entries[curEntry].R;
				gdi_table[curEntry].rgbReserved = 0;
			}
			
			return gdi_table;
		}

		/// <summary>
		/// Sends a message to the worker's log at the given level; failures are not raised.
		/// </summary>
		internal void WriteToWorkerLog(DorreVik.WinForms.ScanFix5.ErrorLevel level, string message)
		{
			ErrorInfo err = new ErrorInfo();

			WorkerImports.WorkerLogMessage(ScanFixId, message, (int) level, err);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Internal method to read the options from a stream
		/// </summary>
		[BrowsableAttribute(false)]
		internal void ReadFromStream(Enhancements enhancements, string StreamIn)
		{
			// The worker parses the text and keeps the chain itself. The managed list is then
			// rebuilt from the worker, so it matches exactly what was parsed.
			ErrorInfo err = new ErrorInfo();

			int retval = 0;

            retval = WorkerImports.WorkerReadFromStream(ScanFixId, err, StreamIn);
			GC.KeepAlive(this);
				
			if( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);

			enhancements.Options.Clear();
			this.ReadEnhancementOptions(enhancements);
		}
		
		/// <summary>
		/// Internal method to write the options to a stream
		/// </summary>
		[BrowsableAttribute(false)]
		internal string WriteToStream(Enhancements enhancements)
		{
			ErrorInfo err = new ErrorInfo();

			int retval = 0;

			// Loads the managed list into the worker first, since the worker writes out its own
			// chain and not the managed one.
			this.LoadEnhancementOptions(enhancements);

			string ret = "";
            IntPtr retStr;

			// An error returned by the worker is thrown, so empty options are never returned in
			// place of the chain.
			retval = WorkerImports.WorkerWriteToStream(ScanFixId, err, out retStr);
			GC.KeepAlive(this);

			if ( retval == 0 )
				throw ErrorHandler.HandleLibraryError(err);
			
			ret = Marshal.PtrToStringUni(retStr);

			return ret;

		}
		
		/// <summary>
		/// Executes the specified list of enhancements
		/// </summary>
		public void ExecuteEnhancements(Enhancements enhancements)
		{
			// Runs the whole chain inside the worker in one call. The order is: load the options,
			// execute, then read the results. The results must be read right after the run,
			// because they describe this run only.
			ErrorInfo err = new ErrorInfo();
			
			this.LoadEnhancementOptions(enhancements);

			// The worker may replace the image while running the chain; currentHdib is updated by
			// ref.
			if( WorkerImports.WorkerExecuteEnhancements(ScanFixId, ref this.currentHdib, err) == 0 )
				throw ErrorHandler.HandleLibraryError(err);
			// A step such as Rescale may have changed the resolution; the cached one follows it.
			this.getDibResolution();

			this.ReadEnhancementResults(enhancements);
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Loads the enhancement options to the worker
		/// </summary>
		private void LoadEnhancementOptions(Enhancements enhancements)
		{			
			ErrorInfo err = new ErrorInfo();
			if( WorkerImports.WorkerEnhancementsClear(ScanFixId, err) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}


			for(int i = 0; i < enhancements.Options.Count; i++)
			{
				object o = enhancements.Options[i];

				// The type checks run in this order, and the first one that matches decides which
				// insert is used.
				if( o is AutoBinarizeOptions )
					this.LoadAutoBinarizeOptionToWorker((AutoBinarizeOptions) o, i);
				else if( o is BinarizeOptions )
					this.LoadBinarizeOptionsToWorker((BinarizeOptions) o, i);
				else if( o is InverseTextOptions )
					this.LoadInverseTextOptionsToWorker((InverseTextOptions) o, i);
				else if( o is NegativeCorrectionOptions )
					this.LoadNegativeCorrectionOptionsToWorker((NegativeCorrectionOptions) o, i);
				else if( o is DeskewOptions )
					this.LoadDeskewOptionsToWorker((DeskewOptions) o, i);
				else if( o is DespeckleOptions )
					this.LoadDespeckleOptionsToWorker((DespeckleOptions) o, i);
				else if( o is BlankPageDetectOptions )
					this.LoadBlankPageDetectOptionsToWorker((BlankPageDetectOptions) o, i);
				else if( o is BlankRectangleDetectOptions )
					this.LoadBlankRectangleOptionsToWorker((BlankRectangleDetectOptions) o, i);
				else if( o is DilateOptions )
					this.LoadDilateOptionsToWorker((DilateOptions) o, i);
				else if( o is ErodeOptions )
					this.LoadErodeOptionsToWorker((ErodeOptions) o, i);
				else if( o is FlipOptions )
					this.LoadFlipOptionsToWorker((FlipOptions) o, i);
				else if( o is GetRectangleOptions )
					this.LoadGetRectangleOptionsToWorker((GetRectangleOptions) o, i);
				else if( o is MirrorOptions )
					this.LoadMirrorOptionsToWorker((MirrorOptions) o, i);
				else if( o is NegateOptions )
					this.LoadNegateOptionsToWorker((NegateOptions) o, i);
				else if( o is BlobRemovalOptions )
					this.LoadBlobRemovalOptionsToWorker((BlobRemovalOptions) o, i);
				else if( o is BorderRemovalOptions )
					this.LoadBorderRemovalOptionsToWorker((BorderRemovalOptions) o, i);
				else if( o is CombRemovalOptions )
					this.LoadCombRemovalOptionsToWorker((CombRemovalOptions) o, i);
				else if( o is DotShadingRemovalOptions )
					this.LoadDotShadingRemovalOptionsToWorker((DotShadingRemovalOptions) o, i);
				else if( o is LineRemovalOptions )
					this.LoadLineRemovalOptionsToWorker((LineRemovalOptions) o, i);
				else if( o is RescaleOptions )
					this.LoadRescaleOptionsToWorker((RescaleOptions) o, i);
				else if( o is RotateOptions )
					this.LoadRotateOptionsToWorker((RotateOptions) o, i);
				else if( o is ShearOptions )
					this.LoadShearOptionsToWorker((ShearOptions) o, i);
				else if( o is SmoothObjectsOptions )
					this.LoadSmoothObjectsOptionsToWorker((SmoothObjectsOptions) o, i);
				else if( o is SmoothZoomOptions )
					this.LoadSmoothZoomOptionsToWorker((SmoothZoomOptions) o, i);
				else if( o is ImageRegistrationOptions )
					this.LoadRegisterImageOptionsToWorker((ImageRegistrationOptions) o, i);
			}
		}

		
		/// <summary>
		/// Loads the AutoBinarize option into the worker
		/// </summary>
		private void LoadAutoBinarizeOptionToWorker(AutoBinarizeOptions options, int Index)
		{	
			// AutoBinarize carries no settings; only its position is sent.
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertAutoBinarize(ScanFixId, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the Binarize options into the worker
		/// </summary>
		private void LoadBinarizeOptionsToWorker(BinarizeOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			InternalBinarizeOptions worker_options = InternalBinarizeOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertBinarize(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the InverseText options into the worker
		/// </summary>
		private void LoadInverseTextOptionsToWorker(InverseTextOptions option, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertRemoveInverseText(ScanFixId, option, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the NegativeCorrection options into the worker
		/// </summary>
		private void LoadNegativeCorrectionOptionsToWorker(NegativeCorrectionOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertCorrectNegativePage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the Deskew options into the worker
		/// </summary>
		private void LoadDeskewOptionsToWorker(DeskewOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

            InternalDeskewOptions worker_options = InternalDeskewOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertDeskew(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the Despeckle options into the worker
		/// </summary>
		private void LoadDespeckleOptionsToWorker(DespeckleOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertDespeckle(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the BlankPageDetect options into the worker
		/// </summary>
		private void LoadBlankPageDetectOptionsToWorker(BlankPageDetectOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
		
			if( WorkerImports.WorkerEnhancementsInsertDetectBlankPage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Loads the BlankRectangle options into the worker
		/// </summary>
		private void LoadBlankRectangleOptionsToWorker(BlankRectangleDetectOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalBlankRectangleDetectOptions worker_options = InternalBlankRectangleDetectOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertDetectBlankRectangle(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Dilate options into the worker
		/// </summary>
		private void LoadDilateOptionsToWorker(DilateOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertDilate(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Erode options into the worker
		/// </summary>
		private void LoadErodeOptionsToWorker(ErodeOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertErode(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Flip options into the worker
		/// </summary>
		private void LoadFlipOptionsToWorker(FlipOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			// Flip carries no settings, so the options object is not sent. The same holds for
			// Mirror, Negate and SmoothZoom.
			if( WorkerImports.WorkerEnhancementsInsertFlip(ScanFixId, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the GetRectangle options into the worker
		/// </summary>
		private void LoadGetRectangleOptionsToWorker(GetRectangleOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalGetRectangleOptions worker_options = InternalGetRectangleOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertGetRectangle(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Mirror options into the worker
		/// </summary>
		private void LoadMirrorOptionsToWorker(MirrorOptions options, int Index)
        {
            ErrorInfo err = new ErrorInfo();

            if ( WorkerImports.WorkerEnhancementsInsertMirror(ScanFixId, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Negate options into the worker
		/// </summary>
		private void LoadNegateOptionsToWorker(NegateOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

            if ( WorkerImports.WorkerEnhancementsInsertNegate(ScanFixId, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the BlobRemoval options into the worker
		/// </summary>
		private void LoadBlobRemovalOptionsToWorker(BlobRemovalOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalBlobRemovalOptions worker_options = InternalBlobRemovalOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertRemoveBlobs(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the BorderRemoval options into the worker
		/// </summary>
		private void LoadBorderRemovalOptionsToWorker(BorderRemovalOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

            InternalBorderRemovalOptions worker_options = InternalBorderRemovalOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertRemoveBorder(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the CombRemoval options into the worker
		/// </summary>
		private void LoadCombRemovalOptionsToWorker(CombRemovalOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalCombRemovalOptions worker_options = InternalCombRemovalOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertRemoveCombs(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the DotShading options into the worker
		/// </summary>
		private void LoadDotShadingRemovalOptionsToWorker(DotShadingRemovalOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertRemoveDotShading(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the LineRemoval options into the worker
		/// </summary>
		private void LoadLineRemovalOptionsToWorker(LineRemovalOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertRemoveLines(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Rescale options into the worker
		/// </summary>
		private void LoadRescaleOptionsToWorker(RescaleOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertRescale(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Rotate options into the worker
		/// </summary>
		private void LoadRotateOptionsToWorker(RotateOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalRotateOptions worker_options = InternalRotateOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertRotate(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the Shear options into the worker
		/// </summary>
		private void LoadShearOptionsToWorker(ShearOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalShearOptions worker_options = InternalShearOptions.FromExternalOptions(options);

			if( WorkerImports.WorkerEnhancementsInsertShear(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the SmoothObjects options into the worker
		/// </summary>
		private void LoadSmoothObjectsOptionsToWorker(SmoothObjectsOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertSmoothObjects(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the SmoothZoom options into the worker
		/// </summary>
		private void LoadSmoothZoomOptionsToWorker(SmoothZoomOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

            if ( WorkerImports.WorkerEnhancementsInsertSmoothZoom(ScanFixId, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Load the RegisterImage options into the worker
		/// </summary>
		private void LoadRegisterImageOptionsToWorker(ImageRegistrationOptions options, int Index)
		{
			ErrorInfo err = new ErrorInfo();

			if( WorkerImports.WorkerEnhancementsInsertRegisterImage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}
		}

		/// <summary>
		/// Reads the option types from the worker and loads them into the enhancements object
		/// </summary>
		private void ReadEnhancementOptions(Enhancements enhancements)
		{
			ErrorInfo err = new ErrorInfo();
			enhancements.Options.Clear();

			int count = 0;
			if( WorkerImports.WorkerEnhancementsGetCount(ScanFixId, err, ref count) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			for(int i = 0; i < count; i++)
			{
				// This value is only a starting value; the worker overwrites it for index i.
				SF_Enhancements enhancement_type = SF_Enhancements.AutoBinarize;

				if( WorkerImports.WorkerEnhancementsGetOptionType(ScanFixId, err, i, ref enhancement_type) == 0 )
				{
					GC.KeepAlive(this);
					throw ErrorHandler.HandleLibraryError(err);
				}

				switch( enhancement_type)
				{
					case SF_Enhancements.AutoBinarize:
						enhancements.Options.Add(this.ReadAutoBinarizeOptionFromWorker(i));
						break;
					case SF_Enhancements.Binarize:
						enhancements.Options.Add(this.ReadBinarizeOptionsFromWorker(i));								
						break;
					case SF_Enhancements.CorrectInverseText:
						enhancements.Options.Add(this.ReadInverseTextOptionsFromWorker(i));
						break;
					case SF_Enhancements.CorrectNegativePage:
						enhancements.Options.Add(this.ReadNegativeCorrectionOptionsFromWorker(i));
						break;
					case SF_Enhancements.Deskew:
						enhancements.Options.Add(this.ReadDeskewOptionsFromWorker(i));
						break;
					case SF_Enhancements.Despeckle:
						enhancements.Options.Add(this.ReadDespeckleOptionsFromWorker(i));
						break;
					case SF_Enhancements.DetectBlankPage:
						enhancements.Options.Add(this.ReadBlankPageDetectOptionsFromWorker(i));
						break;
					case SF_Enhancements.DetectBlankRectangle:
						enhancements.Options.Add(this.ReadBlankRectangleOptionsFromWorker(i));
						break;
					case SF_Enhancements.Dilate:
						enhancements.Options.Add(this.ReadDilateOptionsFromWorker(i));
						break;
					case SF_Enhancements.Erode:
						enhancements.Options.Add(this.ReadErodeOptionsFromWorker(i));
						break;
					case SF_Enhancements.Flip:
						enhancements.Options.Add(this.ReadFlipOptionsFromWorker(i));
						break;
					case SF_Enhancements.GetRectangle:
						enhancements.Options.Add(this.ReadGetRectangleOptionsFromWorker(i));
						break;
					case SF_Enhancements.Miror:
						enhancements.Options.Add(this.ReadMirrorOptionsFromWorker(i));
						break;
					case SF_Enhancements.Negate:
						enhancements.Options.Add(this.ReadNegateOptionsFromWorker(i));
						break;
					case SF_Enhancements.RemoveBlobs:
						enhancements.Options.Add(this.ReadBlobRemovalOptionsFromWorker(i));
						break;
					case SF_Enhancements.RemoveBorder:
						enhancements.Options.Add(this.ReadBorderRemovalOptionsFromWorker(i));
						break;
					case SF_Enhancements.RemoveCombs:
						enhancements.Options.Add(this.ReadCombRemovalOptionsFromWorker(i));
						break;
					case SF_Enhancements.RemoveDotShading:
						enhancements.Options.Add(this.ReadDotShadingRemovalOptionsFromWorker(i));
						break;
					case SF_Enhancements.RemoveLines:
						enhancements.Options.Add(this.ReadLineRemovalOptionsFromWorker(i));
						break;
					case SF_Enhancements.Rescale:
						enhancements.Options.Add(this.ReadRescaleOptionsFromWorker(i));
						break;
					case SF_Enhancements.Rotate:
						enhancements.Options.Add(this.ReadRotateOptionsFromWorker(i));
						break;
					case SF_Enhancements.Shear:
						enhancements.Options.Add(this.ReadShearOptionsFromWorker(i));
						break;
					case SF_Enhancements.SmoothObjects:
						enhancements.Options.Add(this.ReadSmoothObjectsOptionsFromWorker(i));
						break;
					case SF_Enhancements.SmoothZoom:
						enhancements.Options.Add(this.ReadSmoothZoomOptionsFromWorker(i));
						break;
					case SF_Enhancements.RegisterImage:
						enhancements.Options.Add(this.ReadImageRegistrationOptionsFromWorker(i));
						break;
					default:
						err.Number = 14002;
						err.Message = "Invalid options type";
						GC.KeepAlive(this);
						throw ErrorHandler.HandleLibraryError(err);
				}				
			}
		}

		/// <summary>
		/// Reads the 'AutoBinarize' option from the worker
		/// </summary>
		private AutoBinarizeOptions ReadAutoBinarizeOptionFromWorker(int Index)
		{
			AutoBinarizeOptions options = new AutoBinarizeOptions();

			return options;
		}

		/// <summary>
		/// Reads the 'Binarize' option from the worker
		/// </summary>
		private BinarizeOptions ReadBinarizeOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalBinarizeOptions worker_options = new InternalBinarizeOptions();

			if( WorkerImports.WorkerEnhancementsGetBinarize(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			// The worker's blur value is cast back to the BinarizeBlur enum.
			BinarizeOptions options = new BinarizeOptions(worker_options.loThreshold,
				worker_options.hiThreshold, (BinarizeBlur) worker_options.blur, worker_options.lceFactor);

			return options;
		}

		/// <summary>
		/// Reads the 'InverseText' option from the worker
		/// </summary>
		private InverseTextOptions ReadInverseTextOptionsFromWorker(int Index)
		{	
			ErrorInfo err = new ErrorInfo();
			InverseTextOptions options = new InverseTextOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveInverseText(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'NegativeCorrection' option from the worker
		/// </summary>
		private NegativeCorrectionOptions ReadNegativeCorrectionOptionsFromWorker(int Index)
		{	
			ErrorInfo err = new ErrorInfo();
			NegativeCorrectionOptions options = new NegativeCorrectionOptions();

			if( WorkerImports.WorkerEnhancementsGetCorrectNegativePage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'Deskew' option from the worker
		/// </summary>
		private DeskewOptions ReadDeskewOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
            InternalDeskewOptions worker_options = new InternalDeskewOptions();

			if( WorkerImports.WorkerEnhancementsGetDeskew(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			// The pad color is rebuilt with full alpha, since the RGBQUAD carries no alpha.
			DeskewOptions options = new DeskewOptions(
				worker_options.maximumAcceptableAngle,
				worker_options.minimumConfidence,
				Color.FromArgb(worker_options.padColor.rgbRed, 
								worker_options.padColor.rgbGreen, 
								worker_options.padColor.rgbBlue),
				worker_options.maintainOriginalSize, 
				worker_options.quality
				);

			return options;
		}

		/// <summary>
		/// Reads the 'Despeckle' option from the worker
		/// </summary>
		private DespeckleOptions ReadDespeckleOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DespeckleOptions options = new DespeckleOptions();

			if( WorkerImports.WorkerEnhancementsGetDespeckle(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'BlankPageDetect' option from the worker
		/// </summary>
		private BlankPageDetectOptions ReadBlankPageDetectOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			BlankPageDetectOptions options = new BlankPageDetectOptions();

			if( WorkerImports.WorkerEnhancementsGetDetectBlankPage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'BlankRectangle' option from the worker
		/// </summary>
		private BlankRectangleDetectOptions ReadBlankRectangleOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalBlankRectangleDetectOptions worker_options = new InternalBlankRectangleDetectOptions();

			if( WorkerImports.WorkerEnhancementsGetDetectBlankRectangle(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			// The worker stores the rectangle as separate fields; they are joined back into a
			// Rectangle here.
			BlankRectangleDetectOptions opts = new BlankRectangleDetectOptions(
				new Rectangle(worker_options.x, worker_options.y, worker_options.width, worker_options.height),
				worker_options.ignoreBorder, 
				worker_options.minimumObjectDimension,
				worker_options.gapFill);

			return opts;
		}

		/// <summary>
		/// Reads the 'Dilate' option from the worker
		/// </summary>
		private DilateOptions ReadDilateOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DilateOptions options = new DilateOptions();			

			if( WorkerImports.WorkerEnhancementsGetDilate(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'Erode' option from the worker
		/// </summary>
		private ErodeOptions ReadErodeOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			ErodeOptions options = new ErodeOptions();

			if( WorkerImports.WorkerEnhancementsGetErode(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'Flip' option from the worker
		/// </summary>
        private FlipOptions ReadFlipOptionsFromWorker(int Index)
        {
			FlipOptions options = new FlipOptions();

			return options;
		}

		/// <summary>
		/// Reads the 'GetRectangle' option from the worker
		/// </summary>
		private GetRectangleOptions ReadGetRectangleOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalGetRectangleOptions worker_options = new InternalGetRectangleOptions();

			if( WorkerImports.WorkerEnhancementsGetGetRectangle(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			GetRectangleOptions options = new GetRectangleOptions(
				new Rectangle(worker_options.x, worker_options.y, worker_options.width, worker_options.height),
				Color.FromArgb(worker_options.padColor.rgbRed, worker_options.padColor.rgbGreen, worker_options.padColor.rgbBlue),
				worker_options.allowPadding);

			return options;
		}

		/// <summary>
		/// Reads the 'Mirror' option from the worker
		/// </summary>
        private MirrorOptions ReadMirrorOptionsFromWorker(int Index)
        {
			MirrorOptions options = new MirrorOptions();
			
			return options;
		}

		/// <summary>
		/// Reads the 'Negate' option from the worker
		/// </summary>
        private NegateOptions ReadNegateOptionsFromWorker(int Index)
        {
			NegateOptions options = new NegateOptions();

			return options;
		}

		/// <summary>
		/// Reads the 'BlobRemoval' option from the worker
		/// </summary>
		private BlobRemovalOptions ReadBlobRemovalOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalBlobRemovalOptions worker_options = new InternalBlobRemovalOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveBlobs(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			BlobRemovalOptions options = new BlobRemovalOptions(
					new Rectangle(worker_options.x, worker_options.y, worker_options.width, worker_options.height),
					worker_options.minimumPixelCount, worker_options.maximumPixelCount, 
					worker_options.minimumDensity);

			return options;
		}

		/// <summary>
		/// Reads the 'BorderRemoval' option from the worker
		/// </summary>
		private BorderRemovalOptions ReadBorderRemovalOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
            InternalBorderRemovalOptions worker_options = new InternalBorderRemovalOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveBorder(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			BorderRemovalOptions options = new BorderRemovalOptions(
					Color.FromArgb(worker_options.padColor.rgbRed, worker_options.padColor.rgbGreen, worker_options.padColor.rgbBlue),
					worker_options.borderSpeckSize, worker_options.pageSpeckSize,
					worker_options.cropBorder, worker_options.replaceBorder, worker_options.deskewBorder,
					worker_options.quality, worker_options.amountToExpandPage, worker_options.minimumPageWidth, 
					worker_options.maximumPageWidth, worker_options.minimumPageHeight,
					worker_options.maximumPageHeight, worker_options.minimumConfidence);

			return options;
		}

		/// <summary>
		/// Reads the 'CombRemoval' option from the worker
		/// </summary>
		private CombRemovalOptions ReadCombRemovalOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalCombRemovalOptions worker_options = new InternalCombRemovalOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveCombs(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			CombRemovalOptions options = new CombRemovalOptions(
				new Rectangle(worker_options.x, worker_options.y, worker_options.width, worker_options.height),
				worker_options.combSpacing, worker_options.minimumCombLength, worker_options.combHeight,
				worker_options.horizontalLineThickness, worker_options.verticalLineThickness,
				worker_options.minimumConfidence
				);

			return options;
		}

		/// <summary>
		/// Reads the 'DotShading' option from the worker
		/// </summary>
		private DotShadingRemovalOptions ReadDotShadingRemovalOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DotShadingRemovalOptions options = new DotShadingRemovalOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveDotShading(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'LineRemoval' option from the worker
		/// </summary>
		private LineRemovalOptions ReadLineRemovalOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			LineRemovalOptions options = new LineRemovalOptions();

			if( WorkerImports.WorkerEnhancementsGetRemoveLines(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'Rescale' option from the worker
		/// </summary>
		private RescaleOptions ReadRescaleOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			RescaleOptions options = new RescaleOptions();

			if( WorkerImports.WorkerEnhancementsGetRescale(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'Rotate' option from the worker
		/// </summary>
		private RotateOptions ReadRotateOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalRotateOptions worker_options = new InternalRotateOptions();

			if( WorkerImports.WorkerEnhancementsGetRotate(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			RotateOptions options = new RotateOptions(
				worker_options.rotateAngle,
				Color.FromArgb(worker_options.padColor.rgbRed, worker_options.padColor.rgbGreen, worker_options.padColor.rgbBlue));

			return options;
		}

		/// <summary>
		/// Reads the 'Shear' option from the worker
		/// </summary>
		private ShearOptions ReadShearOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InternalShearOptions worker_options = new InternalShearOptions();

			if( WorkerImports.WorkerEnhancementsGetShear(ScanFixId, worker_options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			ShearOptions options = new ShearOptions(
				worker_options.shearAngle,
				Color.FromArgb(worker_options.padColor.rgbRed, worker_options.padColor.rgbGreen, worker_options.padColor.rgbBlue));

			return options;
		}

		/// <summary>
		/// Reads the 'SmoothObjects' option from the worker
		/// </summary>
		private SmoothObjectsOptions ReadSmoothObjectsOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			SmoothObjectsOptions options = new SmoothObjectsOptions();

			if( WorkerImports.WorkerEnhancementsGetSmoothObjects(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Reads the 'SmoothZoom' option from the worker
		/// </summary>
        private SmoothZoomOptions ReadSmoothZoomOptionsFromWorker(int Index)
        {
			SmoothZoomOptions options = new SmoothZoomOptions();

			return options;
		}

		/// <summary>
		/// Reads the 'RegisterImage' option from the worker
		/// </summary>
		private ImageRegistrationOptions ReadImageRegistrationOptionsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			ImageRegistrationOptions options = new ImageRegistrationOptions();

			if( WorkerImports.WorkerEnhancementsGetRegisterImage(ScanFixId, options, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return options;
		}

		/// <summary>
		/// Rebuilds the Results list from the worker's results of the last run. A type the switch
		/// does not know raises error 14002.
		/// </summary>
		private void ReadEnhancementResults(Enhancements enhancements)
		{
			ErrorInfo err = new ErrorInfo();
			enhancements.Results.Clear();

			int count = 0;
			if( WorkerImports.WorkerEnhancementsGetResultsCount(ScanFixId, err, ref count) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			for(int i = 0; i < count; i++)
			{
				SF_Enhancements enhancement_type = SF_Enhancements.AutoBinarize;

				if( WorkerImports.WorkerEnhancementsGetResultType(ScanFixId, err, i, ref enhancement_type) == 0 )
				{
					GC.KeepAlive(this);
					throw ErrorHandler.HandleLibraryError(err);
				}

				switch( enhancement_type)
				{
					case SF_Enhancements.AutoBinarize:
						enhancements.Results.Add(this.ReadAutoBinarizeResultFromWorker(i));
						break;
					case SF_Enhancements.Binarize:
						enhancements.Results.Add(this.ReadBinarizeResultsFromWorker(i));								
						break;
					case SF_Enhancements.CorrectInverseText:
						enhancements.Results.Add(this.ReadInverseTextResultsFromWorker(i));
						break;
					case SF_Enhancements.CorrectNegativePage:
						enhancements.Results.Add(this.ReadNegativeCorrectionResultsFromWorker(i));
						break;
					case SF_Enhancements.Deskew:
						enhancements.Results.Add(this.ReadDeskewResultsFromWorker(i));
						break;
					case SF_Enhancements.Despeckle:
						enhancements.Results.Add(this.ReadDespeckleResultsFromWorker(i));
						break;
					case SF_Enhancements.DetectBlankPage:
						enhancements.Results.Add(this.ReadBlankPageDetectResultsFromWorker(i));
						break;
					case SF_Enhancements.DetectBlankRectangle:
						enhancements.Results.Add(this.ReadBlankRectangleResultsFromWorker(i));
						break;
					case SF_Enhancements.Dilate:
						enhancements.Results.Add(this.ReadDilateResultsFromWorker(i));
						break;
					case SF_Enhancements.Erode:
						enhancements.Results.Add(this.ReadErodeResultsFromWorker(i));
						break;
					case SF_Enhancements.Flip:
						enhancements.Results.Add(this.ReadFlipResultsFromWorker(i));
						break;
					case SF_Enhancements.GetRectangle:
						enhancements.Results.Add(this.ReadGetRectangleResultsFromWorker(i));
						break;
					case SF_Enhancements.Miror:
						enhancements.Results.Add(this.ReadMirrorResultsFromWorker(i));
						break;
					case SF_Enhancements.Negate:
						enhancements.Results.Add(this.ReadNegateResultsFromWorker(i));
						break;
					case SF_Enhancements.RemoveBlobs:
						enhancements.Results.Add(this.ReadBlobRemovalResultsFromWorker(i));
						break;
					case SF_Enhancements.RemoveBorder:
						enhancements.Results.Add(this.ReadBorderRemovalResultsFromWorker(i));
						break;
					case SF_Enhancements.RemoveCombs:
						enhancements.Results.Add(this.ReadCombRemovalResultsFromWorker(i));
						break;
					case SF_Enhancements.RemoveDotShading:
						enhancements.Results.Add(this.ReadDotShadingRemovalResultsFromWorker(i));
						break;
					case SF_Enhancements.RemoveLines:
						enhancements.Results.Add(this.ReadLineRemovalResultsFromWorker(i));
						break;
					case SF_Enhancements.Rescale:
						enhancements.Results.Add(this.ReadRescaleResultsFromWorker(i));
						break;
					case SF_Enhancements.Rotate:
						enhancements.Results.Add(this.ReadRotateResultsFromWorker(i));
						break;
					case SF_Enhancements.Shear:
						enhancements.Results.Add(this.ReadShearResultsFromWorker(i));
						break;
					case SF_Enhancements.SmoothObjects:
						enhancements.Results.Add(this.ReadSmoothObjectsResultsFromWorker(i));
						break;
					case SF_Enhancements.SmoothZoom:
						enhancements.Results.Add(this.ReadSmoothZoomResultsFromWorker(i));
						break;
					case SF_Enhancements.RegisterImage:
						enhancements.Results.Add(this.ReadRegisterImageResultsFromWorker(i));
						break;
					default:
						err.Number = 14002;
						err.Message = "Invalid results type";
						GC.KeepAlive(this);
						throw ErrorHandler.HandleLibraryError(err);
				}				
			}
		}

		/// <summary>
		/// Returns an empty results object without calling the worker. The same pattern is used for
		/// Binarize, Dilate, Erode, Flip, GetRectangle, Mirror, Negate, Rescale, Rotate, Shear,
		/// SmoothObjects and SmoothZoom.
		/// </summary>
		private AutoBinarizeResults ReadAutoBinarizeResultFromWorker(int Index)
		{	
			AutoBinarizeResults results = new AutoBinarizeResults();
			return results;
		}
		
		private BinarizeResults ReadBinarizeResultsFromWorker(int Index)
		{
			BinarizeResults results = new BinarizeResults();
			return results;
		}
		
		private InverseTextResults ReadInverseTextResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			InverseTextResults results = new InverseTextResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveInverseTextResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private NegativeCorrectionResults ReadNegativeCorrectionResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			NegativeCorrectionResults results = new NegativeCorrectionResults();

			if( WorkerImports.WorkerEnhancementsGetCorrectNegativePageResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private DeskewResults ReadDeskewResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DeskewResults results = new DeskewResults();

			if( WorkerImports.WorkerEnhancementsGetDeskewResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private DespeckleResults ReadDespeckleResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DespeckleResults results = new DespeckleResults();

			if( WorkerImports.WorkerEnhancementsGetDespeckleResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private BlankPageDetectResults ReadBlankPageDetectResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			BlankPageDetectResults results = new BlankPageDetectResults();

			if( WorkerImports.WorkerEnhancementsGetDetectBlankPageResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private BlankRectangleDetectResults ReadBlankRectangleResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			BlankRectangleDetectResults results = new BlankRectangleDetectResults();

			if( WorkerImports.WorkerEnhancementsGetDetectBlankRectangleResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private DilateResults ReadDilateResultsFromWorker(int Index)
		{	
			DilateResults results = new DilateResults();
			return results;
		}
		
		private ErodeResults ReadErodeResultsFromWorker(int Index)
		{	
			ErodeResults results = new ErodeResults();
			return results;
		}
		
		private FlipResults ReadFlipResultsFromWorker(int Index)
		{	
			FlipResults results = new FlipResults();
			return results;
		}
		
		private GetRectangleResults ReadGetRectangleResultsFromWorker(int Index)
		{	
			GetRectangleResults results = new GetRectangleResults();
			return results;
		}
		
		private MirrorResults ReadMirrorResultsFromWorker(int Index)
		{	
			MirrorResults results = new MirrorResults();
			return results;
		}
		
		private NegateResults ReadNegateResultsFromWorker(int Index)
		{	
			NegateResults results = new NegateResults();
			return results;
		}
		
		private BlobRemovalResults ReadBlobRemovalResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			BlobRemovalResults results = new BlobRemovalResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveBlobsResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private BorderRemovalResults ReadBorderRemovalResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			BorderRemovalResults results = new BorderRemovalResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveBorderResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private CombRemovalResults ReadCombRemovalResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			CombRemovalResults results = new CombRemovalResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveCombsResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private DotShadingRemovalResults ReadDotShadingRemovalResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			DotShadingRemovalResults results = new DotShadingRemovalResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveDotShadingResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
		
		private LineRemovalResults ReadLineRemovalResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			LineRemovalResults results = new LineRemovalResults();

			if( WorkerImports.WorkerEnhancementsGetRemoveLinesResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}

		private RescaleResults ReadRescaleResultsFromWorker(int Index)
		{	
			RescaleResults results = new RescaleResults();
			return results;
		}
		
		private RotateResults ReadRotateResultsFromWorker(int Index)
		{	
			RotateResults results = new RotateResults();
			return results;
		}
		
		private ShearResults ReadShearResultsFromWorker(int Index)
		{	
			ShearResults results = new ShearResults();
			return results;
		}
		
		private SmoothObjectsResults ReadSmoothObjectsResultsFromWorker(int Index)
		{	
			SmoothObjectsResults results = new SmoothObjectsResults();
			return results;
		}
		
		private SmoothZoomResults ReadSmoothZoomResultsFromWorker(int Index)
		{	
			SmoothZoomResults results = new SmoothZoomResults();
			return results;
		}
		
		private ImageRegistrationResults ReadRegisterImageResultsFromWorker(int Index)
		{
			ErrorInfo err = new ErrorInfo();
			ImageRegistrationResults results = new ImageRegistrationResults();

			if( WorkerImports.WorkerEnhancementsGetRegisterImageResult(ScanFixId, results, err, Index) == 0 )
			{
				GC.KeepAlive(this);
				throw ErrorHandler.HandleLibraryError(err);
			}

			return results;
		}
	}
}
