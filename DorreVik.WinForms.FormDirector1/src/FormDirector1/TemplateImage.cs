using System;
using System.Runtime.InteropServices;


namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// Template image stored as compressed data.
	/// </summary>
	public class TemplateImage : IDisposable
	{
        #region variables

        //internal pointer instance of FormDirector
        private IntPtr worker = IntPtr.Zero;
        /// <summary>
        /// True if anything has been changed, otherwise false
        /// </summary>
        private bool hasChanged = false;

        //encoded bitmap in a byte array
        private byte[] compressedData = null;
        //the type of image(translated into a compressor type on worker import)
        private string type = "";

		//internal variables that give full access from FormDefinition
		//during the XML reading.
		internal int imageWidth = 0;
		/// <summary>
		/// These are fields rather than properties because the native import calls receive them by
		/// ref and overwrite them. Changing them this way never sets hasChanged on its own.
		/// </summary>
		internal int imageHeight = 0;
		internal float horizontalResolution = 0;
		internal float verticalResolution = 0;
        #endregion

        #region Constructors

        /// <summary>
        /// Each successful construction adds one reference to the workspace's native worker, and
        /// Dispose releases it. A zero worker throws FormDirectorException before any reference is
        /// taken.
        /// </summary>
        public TemplateImage(FormDirector workspace)
        {
            this.worker = workspace.Worker;

            if (this.worker != IntPtr.Zero)
            {
                //workspace (the director) has imported the core and initialized
                WorkerImports.WorkerAddReference(this.worker);
            }
            else
            {
                throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
            }

        }
       
		//for deserialization
		internal TemplateImage(System.IntPtr worker)
		{
            // Same rule as the public constructor, applied to a raw worker pointer.
            this.worker = worker;

			if (this.worker != IntPtr.Zero)
			{
                //workspace (the director) has imported the core and initialized
                WorkerImports.WorkerAddReference(this.worker);
			}
			else
			{
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}
		}
        /// <summary>
        /// finalizer
        /// </summary>
        ~TemplateImage()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Cleanup the managed and unmanaged resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The Dispose and finalizer paths do the same work here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The field is passed by ref so the shared helper can update the stored worker
            // pointer.
            FormDirector.DisposeUnmanagedContent(ref this.worker);

            //make sure this object survives through this call
            System.GC.KeepAlive(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the form has been modified since it was last read or saved.
        /// The field value may affect whether the director notices the change.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                return this.hasChanged;
            }
            set
            {
                this.hasChanged = value;
            }
        }

        #region xml worker methods
        /// <summary>
        /// Write the template image as part of the Transpector Form XML
        /// </summary>
        internal void WriteToXml(System.IntPtr worker)
        {
            if (this.CompressedData != null)
            {

                #region writing the template image
                // Nothing is written while CompressedData is null. Width, height and resolutions
                // come from the last import or ReadFromXml. The worker used is the one passed in,
                // not this.worker.
                int result = WorkerImports.WorkerWriteFormTemplateImage(worker, this.Type, this.CompressedData, this.CompressedData.Length,
                    this.Width, this.Height, this.HorizontalResolution,
                    this.VerticalResolution);
            
				ErrorHandler.HandleFormIoError(result);
                #endregion
            }
        }

		/// <summary>
		/// Read the template image from the XML (helper method)
		/// </summary>
		/// <param name="type"></param>
		/// <param name="compressedImage"></param>
		/// <param name="length"></param>
		/// <param name="imgWidth"></param>
		/// <param name="imgHeight"></param>
		/// <param name="resX"></param>
		/// <param name="resY"></param>
		internal void ReadFromXml(string type, 
			byte[] compressedImage, int length, int imgWidth, int imgHeight,
			float resX, float resY)
		{
            // Assignment goes through the properties, so the CompressedData setter leaves
            // HasChanged true after every read.
            this.Type = type;
            this.CompressedData = compressedImage;
            imageWidth = imgWidth;
            imageHeight = imgHeight;
            horizontalResolution = resX;
            verticalResolution = resY;
		}
        #endregion


        //compressed image data.  supported file types are listed in type
        public byte[] CompressedData
        {
            get
            {
                return this.compressedData;
            }
            set
            {
                // The caller's array is stored without copying and the flag is set even when the
                // same array is assigned again. Later edits made to that array do not set the
                // flag.
                this.hasChanged = true;
                this.compressedData = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of Image (GIF/BMP/JPG/JBIG encoding)
        /// <para>Changes to this property will be read by the director
        /// when saving the template.</para>
        /// </summary>
        /// <value>
        /// The type of the image compression used as a string
        /// </value>
        /// <remarks>
        /// The types that are supported are any compressors that are registered in the
        /// image core with the exception of PEGCLIENTSERVER, RAW and TIFFG4 which are 
        /// not supported.
        /// </remarks>
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                // The flag is set only when the string actually differs.
                if (this.type != value)
                {
                    this.type = value;
                    this.hasChanged = true;
                }
            }
        }

		/// <summary>
		/// Width of the image
		/// </summary>
		public int Width
        {
            get
            {
                return this.imageWidth;
            }
        }
		/// <summary>
		/// Height of the image
		/// </summary>
		public int Height
        {
            get
            {
                return this.imageHeight;
            }
        }

		/// <summary>
        /// Horizontal resolution of the image
        /// </summary>
        public float HorizontalResolution
        {
            get
            {
                return this.horizontalResolution;
            }
        }

		/// <summary>
		/// Vertical resolution of the image
		/// </summary>
		public float VerticalResolution
        {
            get
            {
                return this.verticalResolution;
            }
        }
        #endregion

        #region Image Conversions
        /// <summary>
        /// Translate the compressed data into a .NET Bitmap
        /// </summary>
        /// <exception cref="System.OutOfMemoryException">memory allocation failure</exception>
        /// <exception cref="System.ObjectDisposedException">The FormDirector object has been disposed</exception>
        public System.Drawing.Bitmap Bitmap
        {
            get
            {
                // Null data gives a null bitmap without any native call.
                if (this.compressedData == null)
                {
                    return null;
                }

                int result = 0;
                //handle the bitmap
                IntPtr hbitmap = IntPtr.Zero;
                System.Drawing.Bitmap returnBitmap = null;

                result = WorkerImports.WorkerExportToHbitmap(this.worker, this.compressedData, this.compressedData.Length, ref hbitmap);

                if (result  != 0)
                {
					ErrorHandler.HandleFormIoError(result);
                }

                if(hbitmap != IntPtr.Zero)
                {
                    // The Bitmap is built from the handle, and the handle is deleted right after,
                    // so the returned Bitmap belongs to the caller. Resolution is reapplied from
                    // the stored values.
                    returnBitmap = System.Drawing.Image.FromHbitmap(hbitmap);

                    // Data set through CompressedData leaves the stored resolution unknown; the
                    // bitmap then keeps the resolution that the data carries.
                    if (this.HorizontalResolution > 0 && this.VerticalResolution > 0)
                        returnBitmap.SetResolution(this.HorizontalResolution, this.VerticalResolution);

                    FormDirector.DeleteObject(hbitmap);
                }

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

                return returnBitmap;
			}
			set
			{

				//setting the data
                int result = 0;
				int resultCompressedLength = 0;
                IntPtr compressedDataPtr = IntPtr.Zero;

                // A null value leaves the data, dimensions and flag unchanged.
                if (value == null)
                {
                    return;
                }

				System.Drawing.Bitmap image = value;

				//get the pointer info for the bitmap
				System.Drawing.Imaging.BitmapData bits;
				BitmapInfo bmi = FormDirector.GetBitmapInfo(image, out bits);
				
				//get the ptr to the RGBQUAD array
				RGBQUAD[] table = FormDirector.TranslateToGDIColorTable(image.Palette);
				
				//call the worker method to import the image into the raw buffer
				result = WorkerImports.WorkerImportFromImage(this.worker, ref compressedDataPtr, ref resultCompressedLength,
					ref imageWidth, ref imageHeight, ref horizontalResolution, ref verticalResolution, ref bmi, ref table[0]);
				// The worker has read the pixels, so the bits are unlocked before the result is checked.
				image.UnlockBits(bits);
				if (result != 0)
				{
					ErrorHandler.HandleFormIoError(result);
				}

				// The data is replaced only when the native call returned a buffer. Otherwise the
				// previous bytes stay, although the ref dimension fields and the flag may still
				// change.
				if(resultCompressedLength > 0 && compressedDataPtr != IntPtr.Zero)
				{
					// The native buffer is copied before it is freed with the worker's own
					// deallocator. Reversing these two steps would read freed memory.
					this.compressedData = new byte[resultCompressedLength];
					Marshal.Copy(compressedDataPtr, this.compressedData, 0, this.compressedData.Length);

					WorkerImports.WorkerDeleteNativeMemory(this.worker, compressedDataPtr);
				}

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

                this.hasChanged = true;

            }
        }
        /// <summary>
        /// .NET Image, see Bitmap.
        /// </summary>
        public System.Drawing.Image Image
        {
            get
            {
                return this.Bitmap;
            }
            set
            {
                // Any Image that is not a Bitmap fails this cast with InvalidCastException.
                this.Bitmap = (System.Drawing.Bitmap)value;
            }
        }

        /// <summary>
        /// Gets or sets as Windows Handle to a bitmap. This call provides a standard Windows GDI-compatible 
        /// bitmap handle, suitable for pass to the ::DeleteObject API if necessary. This property may be 
        /// undefined per individual implementations.
        /// </summary>
        /// <value>
        /// The technology preview returns an image that does not have a color palette table.
        /// </value>
		public IntPtr Hbitmap
        {
			// Each read exports a new GDI handle. Unlike the Bitmap getter, nothing here deletes
			// it, so the caller owns it.
			get
			{
				IntPtr returnVal = IntPtr.Zero;

				if(this.compressedData != null)
				{
					int result = WorkerImports.WorkerExportToHbitmap(this.worker, this.compressedData, this.compressedData.Length, ref returnVal);

					ErrorHandler.HandleFormIoError(result);
				}

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

				return returnVal;
			}
            set
            {
				// A zero handle is a no-op and the flag stays unchanged.
				if(value == IntPtr.Zero)
				{
					return;
				}

				int result = 0;
				int resultCompressedLength = 0;
				IntPtr compressedDataPtr = IntPtr.Zero;

                // The incoming handle is not deleted here; ownership stays with the caller.
                result = WorkerImports.WorkerImportFromHbitmap(this.worker, ref compressedDataPtr, 
                    ref resultCompressedLength, ref imageWidth,
                    ref imageHeight, ref horizontalResolution, 
                    ref verticalResolution, value);
                
				if (result != 0)
				{
					ErrorHandler.HandleFormIoError(result);
				}

				// Same copy-then-free order as the Bitmap setter.
				if(resultCompressedLength > 0 && compressedDataPtr != IntPtr.Zero)
				{
					this.compressedData = new byte[resultCompressedLength];
					Marshal.Copy(compressedDataPtr, this.compressedData, 0, this.compressedData.Length);

					WorkerImports.WorkerDeleteNativeMemory(this.worker, compressedDataPtr);
				}

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

                this.hasChanged = true;
            }
        }

		/// <summary>
		/// Gets or sets the Handle to a WINDOWS DIB.  The Handle will be destroyed
		/// after the call to this function via the GlobalFree  Api function. If the .NET
		/// application requires its own control of the memory, it is recommended to
		/// use a copy of this value.
		/// </summary>
		public IntPtr Hdib
        {
			get
			{
				IntPtr hdib = IntPtr.Zero;

				if(this.compressedData != null)
				{
					// Each read allocates a new DIB from the compressed bytes.
					int result = WorkerImports.WorkerExportToHdib(this.worker, this.compressedData, this.compressedData.Length, ref hdib);
					ErrorHandler.HandleFormIoError(result);
				}

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

				return hdib;
			}
            set
            {
                int result = 0;
				int resultCompressedLength = 0;
				IntPtr compressedDataPtr = IntPtr.Zero;

				//don't even bother calling anything
				if(value == IntPtr.Zero) 
				{
					return;
				}

				result = WorkerImports.WorkerImportFromHdib(this.worker,
					ref compressedDataPtr, ref resultCompressedLength, 
                    ref imageWidth, ref imageHeight,
                    ref horizontalResolution, 
                    ref verticalResolution, 
					value);

				if (result != 0)
				{
					ErrorHandler.HandleFormIoError(result);
				}

				// Same copy-then-free order as the Bitmap setter.
				if(resultCompressedLength > 0 && compressedDataPtr != IntPtr.Zero)
				{
					this.compressedData = new byte[resultCompressedLength];

					Marshal.Copy(compressedDataPtr, this.compressedData, 0, this.compressedData.Length);

					WorkerImports.WorkerDeleteNativeMemory(this.worker, compressedDataPtr);
				}

				//make sure this object survives through this call
				System.GC.KeepAlive(this);

                this.hasChanged = true;
            }
        }

        #endregion

        #region Hashcodes, equals, and serialization
        /// <summary>
        /// Hash code for use in comparisons
        /// </summary>
        /// <returns>value type int</returns>
        public override int GetHashCode()
        {
            // Only the type and the bytes count here; dimensions and resolutions do not. Data
            // {2,3} adds 5 + 1*2 + 2*3 = 13, while {3,2} adds 12, so byte order matters. An empty
            // array adds 5 and null adds 0.
            int result = 11;

            if (this.type != null)
            {
                result += this.type.GetHashCode() * 13;
            }
            if (this.compressedData != null)
            {
                result += 5;

                //go through and use each index of the array
                for (int i = 0; i < this.compressedData.Length; i++)
                {
                    // The loop runs once per byte on every call, and large images wrap under
                    // unchecked arithmetic.
                    result += (i + 1) * this.compressedData[i];
                }
            }
         
            return result;
        }
        #endregion
    }
}
