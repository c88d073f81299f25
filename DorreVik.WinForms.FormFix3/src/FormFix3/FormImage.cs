/*
 * Wraps a native form-image object, held through the pObject handle, and converts images between
 * it and GDI+ bitmaps or Windows bitmap handles. Each static factory first creates an empty native
 * object through the internal constructor and then asks the engine to fill it. If any step throws,
 * the factory disposes that object, so a caller gets either a filled image or an exception. Every
 * property and method forwards to a WorkerImports call that returns nonzero on failure and fills
 * an ErrorInfo, which FormFixException.ThrowErrorInfo turns into an exception. GC.KeepAlive after
 * each call keeps the wrapper reachable until the native call returns, so the finalizer cannot
 * release pObject while the engine is still using it.
 */
namespace DorreVik.WinForms.FormFix3
{
	using System;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.ComponentModel;

	/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.FormImage"]/*' />
	public class FormImage : IDisposable
	{
		#region P/Invoke

		/// <exclude />
		[DllImport ("gdi32.dll")]
		private static extern bool DeleteObject (IntPtr hObject);

		#endregion
		#region Public Static Methods and Properties

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.FromBitmap(System.Drawing.Bitmap,DorreVik.WinForms.FormFix3.FormFix)"]/*' />
		public static FormImage FromBitmap (Bitmap bitmap, FormFix workspace)
		{
			// This check runs before the native object exists, so a wrong pixel format throws with
			// nothing to clean up. An 8bpp or 24bpp bitmap is rejected here rather than converted.
			if (bitmap.PixelFormat != PixelFormat.Format1bppIndexed)
			{
				throw new FormFixException 
					(ErrorNumber.ImageType,
					"Bitonal image is required.");
			}

			Rectangle rect = new Rectangle (0, 0, bitmap.Width,
				bitmap.Height);
			// minIsBlack tells the engine whether bit value 0 is the darker colour. With a
			// two-entry palette it is true when entry 0 is darker: black then white gives true,
			// and white then black gives false. Any other palette length keeps it true.
			bool minIsBlack = true;
			if (bitmap.Palette.Entries.Length == 2)
			{
				Color zeroColor = bitmap.Palette.Entries [0];
				Color oneColor = bitmap.Palette.Entries [1];
				minIsBlack = zeroColor.GetBrightness () <
					oneColor.GetBrightness ();
			}
			FormImage formImage = new FormImage (workspace);
			try
			{
				// The pixels are locked read-only in their own format, so Stride and Scan0
				// describe the 1bpp rows exactly as stored, including any row padding.
				BitmapData data = bitmap.LockBits (rect, 
					ImageLockMode.ReadOnly, bitmap.PixelFormat);
				try
				{
					ErrorInfo error = new ErrorInfo ();
					if (WorkerImports.WorkerFormImage_FromBitmap 
						(formImage.pObject, 
						bitmap.Width,
						bitmap.Height,
						bitmap.HorizontalResolution,
						bitmap.VerticalResolution,
						data.Stride,
						data.Scan0,
						minIsBlack ? 1 : 0,
						error) != 0)
					{
						FormFixException.ThrowErrorInfo (error);
					}
				}
				finally
				{
					// Unlocking in finally leaves the caller's bitmap usable even when the engine
					// reports an error.
					bitmap.UnlockBits (data);
				}
			}
			catch (Exception)
			{
				// Releases the half-built native object before rethrowing, so a failed conversion
				// does not leave it behind for the finalizer.
				formImage.Dispose ();
				throw;
			}
			return formImage;
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.FromHbitmap(System.IntPtr,DorreVik.WinForms.FormFix3.FormFix)"]/*' />
		public static FormImage FromHbitmap (IntPtr hbitmap, 
			FormFix workspace)
		{
			FormImage formImage = new FormImage (workspace);
			try
			{
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormImage_FromHbitmap 
					(formImage.pObject, hbitmap, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
			}
			catch (Exception)
			{
				formImage.Dispose ();
				throw;
			}
			return formImage;
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.FromHdib(System.IntPtr,DorreVik.WinForms.FormFix3.FormFix)"]/*' />
		public static FormImage FromHdib (IntPtr hdib, FormFix workspace)
		{
			FormImage formImage = new FormImage (workspace);
			try
			{
				ErrorInfo error = new ErrorInfo ();
				// This overload goes through the copy entry point. The three-argument FromHdib
				// instead passes its ownDib flag to a separate entry point as 1 or 0.
				if (WorkerImports.WorkerFormImage_FromHdibCopy 
					(formImage.pObject, hdib, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
			}
			catch (Exception)
			{
				formImage.Dispose ();
				throw;
			}
			return formImage;
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.FromHdib(System.IntPtr,System.Boolean,DorreVik.WinForms.FormFix3.FormFix)"]/*' />
		public static FormImage FromHdib (IntPtr hdib, bool ownDib, 
			FormFix workspace)
		{
			FormImage formImage = new FormImage (workspace);
			try
			{
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormImage_FromHdib 
					(formImage.pObject, hdib, ownDib ? 1 : 0, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
			}
			catch (Exception)
			{
				formImage.Dispose ();
				throw;
			}
			return formImage;
		}

		#endregion
		#region File Format, Resolution and Compression Properties

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormImage.HorizontalResolution"]/*' />
		public float HorizontalResolution
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				float horizontalResolution;
				if (WorkerImports.WorkerFormImage_GetHorizontalResolution 
					(pObject, out horizontalResolution, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return horizontalResolution;
			}
			set
			{
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormImage_SetHorizontalResolution 
					(pObject, value, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
				GC.KeepAlive (this);
			}
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormImage.VerticalResolution"]/*' />
		public float VerticalResolution
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				float verticalResolution;
				if (WorkerImports.WorkerFormImage_GetVerticalResolution 
					(pObject, out verticalResolution, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return verticalResolution;
			}
			set
			{
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormImage_SetVerticalResolution 
					(pObject, value, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
				GC.KeepAlive (this);
			}
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormImage.ResolutionUnit"]/*' />
		public GraphicsUnit ResolutionUnit
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				GraphicsUnit resolutionUnit;
				if (WorkerImports.WorkerFormImage_GetResolutionUnit 
					(pObject, out resolutionUnit, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return resolutionUnit;
			}
			set
			{
				// Only Document, Inch, Point and Millimeter reach the engine. Pixel, Display or
				// World throw InvalidEnumArgumentException first, and the native value is left
				// unchanged.
				switch (value)
				{
					case GraphicsUnit.Document:
					case GraphicsUnit.Inch:
					case GraphicsUnit.Point:
					case GraphicsUnit.Millimeter:
						break;
					default:
						throw new InvalidEnumArgumentException 
							("ResolutionUnit", (int) value,
							typeof (GraphicsUnit));
				}
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormImage_SetResolutionUnit 
					(pObject, value, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
				GC.KeepAlive (this);
			}
		}

		#endregion
		#region Bitmap Settings Properties

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormImage.Width"]/*' />
		public int Width
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				int width;
				if (WorkerImports.WorkerFormImage_GetWidth 
					(pObject, out width, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return width;
			}
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormImage.Height"]/*' />
		public int Height
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				int height;
				if (WorkerImports.WorkerFormImage_GetHeight 
					(pObject, out height, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return height;
			}
		}

		#endregion
		#region Public Methods

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.ToBitmap(System.Boolean)"]/*' />
		public Bitmap ToBitmap (bool release)
		{
			Bitmap bitmap = null;

			//this code is here so we can check the resolution
			ErrorInfo error = new ErrorInfo ();
			IntPtr hbitmap = IntPtr.Zero;
			// The native call runs before the try block, but its error code is acted on inside it,
			// so DeleteObject in the finally runs on both the success and the failure path.
			int errorCode = WorkerImports.WorkerFormImage_ToHbitmap 
				(pObject, out hbitmap, release ? 1 : 0, error);

			try
			{
				if (errorCode != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				// Image.FromHbitmap builds a separate GDI+ bitmap from the handle, which is why
				// the HBITMAP can be deleted in the finally once the copy exists.
				bitmap = Image.FromHbitmap (hbitmap);
	
				// The resolution is read back from the native object and converted to dots per
				// inch for SetResolution. A Document unit is 1/300 inch, so 0.5 per unit becomes
				// 150. Millimeter multiplies by 25.4, so 8 per millimetre becomes 203.2, and Point
				// multiplies by 72. Inch falls through to the default case unchanged.
				float horizResolution = HorizontalResolution;
				float vertResolution = VerticalResolution;
				switch (ResolutionUnit)
				{
					case GraphicsUnit.Document:
						horizResolution *= 300;
						vertResolution *= 300;
						break;
					case GraphicsUnit.Millimeter:
						horizResolution *= 25.4f;
						vertResolution *= 25.4f;
						break;
					case GraphicsUnit.Point:
						horizResolution *= 72;
						vertResolution *= 72;
						break;
					default:
						break;
				}
				// A zero or negative result, meaning anything below 0.00001, is replaced by 200,
				// so SetResolution always receives a positive value.
				if (horizResolution < 0.00001)
				{
					horizResolution = 200;
				}
				if (vertResolution < 0.00001)
				{
					vertResolution = 200;
				}
				bitmap.SetResolution (horizResolution, vertResolution);
	
				GC.KeepAlive (this);
				return bitmap;
			}
			finally
			{
				DeleteObject (hbitmap);
			}
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.ToHbitmap(System.Boolean)"]/*' />
		public IntPtr ToHbitmap (bool release)
		{
			// Unlike ToBitmap, the handle is returned as is and nothing here deletes it. The
			// release flag goes to the engine as 1 or 0.
			ErrorInfo error = new ErrorInfo ();
			IntPtr hbitmap;
			if (WorkerImports.WorkerFormImage_ToHbitmap 
				(pObject, out hbitmap, release ? 1 : 0, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
			return hbitmap;
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.ToHdib(System.Boolean)"]/*' />
		public IntPtr ToHdib (bool release)
		{
			ErrorInfo error = new ErrorInfo ();
			IntPtr hdib;
			if (WorkerImports.WorkerFormImage_ToHdib 
				(pObject, out hdib, release ? 1 : 0, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
			return hdib;
		}

		#endregion
		#region Constructor, Destructor and Dispose

		/// <summary>
		/// Stored from the constructor argument; the native object itself is created from
		/// workspace.Worker.
		/// </summary>
		private readonly FormFix workspace;

		// pObject member needs I-E-D scope to write conversion routines 
		//in FormFix
		internal IntPtr pObject = IntPtr.Zero;

		/// <summary>
		/// Creates an empty native object. The From factories call this and then have the engine
		/// fill the object. A nonzero result throws before the wrapper is returned.
		/// </summary>
		internal FormImage (FormFix workspace)
		{
			this.workspace = workspace;
			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormImage_Constructor 
				(workspace.Worker, out pObject, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}
			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.Finalize"]/*' />
		~FormImage ()
		{
			// A live handle at this point means Dispose was never called, so a message is written
			// to the engine log through that handle before the handle is released.
			if (pObject != IntPtr.Zero)
			{
			ErrorInfo error = new ErrorInfo ();
			WorkerImports.WorkerWriteSatelliteLog (pObject,
				"Object is being finalized, but should have " +
				"been Disposed.", 0, error);
			}

			FormFix.DisposeOfSecondaryObject (ref pObject);
			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormImage.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormImage.Dispose"]/*' />
		public void Dispose ()
		{
			// pObject is passed by reference so the shared helper can update the field itself.
			// SuppressFinalize then keeps the finalizer from running for this object.
			FormFix.DisposeOfSecondaryObject (ref pObject);
			GC.SuppressFinalize (this);
			GC.KeepAlive (this);
		}

		#endregion
	}
}
