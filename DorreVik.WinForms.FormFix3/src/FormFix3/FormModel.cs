/*
 * Holds a native form model and connects the engine to application code through callbacks and
 * events. The constructor creates the native object, wraps four private methods in delegates kept
 * in fields, and registers them with the engine. When the engine calls back, each method raises
 * the matching event, hands the handler's answer back through out parameters, and turns any
 * exception into an ErrorInfo plus a failure code. The event argument classes carry data between
 * those callbacks and the handlers. The Test methods raise the same events directly and require
 * exactly one handler, and the two collections are typed lists over CollectionBase.
 */
namespace DorreVik.WinForms.FormFix3
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.ComponentModel;

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.ReadChecksumEventArgs"]/*' />
	public class ReadChecksumEventArgs : EventArgs
	{
		/// <summary>
		/// Starts at 0; ReadChecksumCallback and TestReadChecksumEvent return whatever value the
		/// handler leaves here.
		/// </summary>
		private int checksum;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.ReadChecksumEventArgs.Checksum"]/*' />
		public int Checksum
		{
			get
			{
				return checksum;
			}
			set
			{
				checksum = value;
			}
		}
	}

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.ReadFormImageEventArgs"]/*' />
	public class ReadFormImageEventArgs : EventArgs
	{
		/// <summary>
		/// Defaults to an empty string rather than null; the callbacks overwrite it with the type
		/// string that the engine passes.
		/// </summary>
		private string type = "";

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.ReadFormImageEventArgs.Type"]/*' />
		public string Type 
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Stays null unless a handler assigns an image. ReadFormImageCallback treats null as a
		/// failure, while TestReadFormImageEvent returns it unchanged.
		/// </summary>
		private FormImage formImage = null;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.ReadFormImageEventArgs.FormImage"]/*' />
		public FormImage FormImage
		{
			get
			{
				return formImage;
			}
			set
			{
				formImage = value;
			}
		}
	}

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.DataItemEventArgs"]/*' />
	public class DataItemEventArgs : EventArgs
	{
		private string type = "";

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.DataItemEventArgs.Type"]/*' />
		public string Type 
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Defaults to an empty string, so a ReadDataItem handler that never assigns Content makes
		/// ReadDataItemCallback pass an empty string to Marshal.StringToBSTR.
		/// </summary>
		private string content = "";

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.DataItemEventArgs.Content"]/*' />
		public string Content 
		{
			get
			{
				return content;
			}
			set
			{
				content = value;
			}
		}
	}

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.FormModel"]/*' />
	public class FormModel : IDisposable
	{
		#region Events

		/// <summary>
		/// Backing delegate for ReadChecksum. The Synchronized accessors lock on this instance, so
		/// concurrent add and remove calls cannot lose a handler between the combine and the
		/// assignment. The same pattern backs the other three events.
		/// </summary>
		private ReadChecksumEventHandler readChecksumHandler;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="E:DorreVik.WinForms.FormFix3.FormModel.ReadChecksum"]/*' />
		public event ReadChecksumEventHandler ReadChecksum 
		{
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			add
			{
				readChecksumHandler += value;
			}
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			remove
			{
				readChecksumHandler -= value;
			}
		}

		private ReadFormImageEventHandler readFormImageHandler;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="E:DorreVik.WinForms.FormFix3.FormModel.ReadFormImage"]/*' />
		public event ReadFormImageEventHandler ReadFormImage 
		{
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			add
			{
				readFormImageHandler += value;
			}
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			remove
			{
				readFormImageHandler -= value;
			}
		}

		private DataItemEventHandler readDataItemHandler;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="E:DorreVik.WinForms.FormFix3.FormModel.ReadDataItem"]/*' />
		public event DataItemEventHandler ReadDataItem 
		{
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			add
			{
				readDataItemHandler += value;
			}
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			remove
			{
				readDataItemHandler -= value;
			}
		}

		private DataItemEventHandler writeDataItemHandler;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="E:DorreVik.WinForms.FormFix3.FormModel.WriteDataItem"]/*' />
		public event DataItemEventHandler WriteDataItem 
		{
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			add
			{
				writeDataItemHandler += value;
			}
			[
				MethodImpl (MethodImplOptions.Synchronized)
			]
			remove
			{
				writeDataItemHandler -= value;
			}
		}

		#endregion
		#region Callbacks

		/// <summary>
		/// Passed as the integer argument that follows each callback in the constructor's four
		/// registration calls.
		/// </summary>
		private const int USELESS_PARAM = 17;

		/// <summary>
		/// The delegates are kept in fields so they stay reachable for the life of this object. The
		/// engine holds only function pointers to them, and a delegate referenced only from native
		/// code could be collected while the engine can still call it.
		/// </summary>
		private WorkerImports.ReadChecksumCallback 
			readChecksumCallback;
		private WorkerImports.ReadDataItemCallback 
			readDataItemCallback;
		private WorkerImports.ReadFormImageCallback 
			readFormImageCallback;
		private WorkerImports.WriteDataItemCallback 
			writeDataItemCallback;

		/// <summary>
		/// Called by the engine. It must never let an exception escape into native code: every
		/// failure is written to errorInfo and reported as a return value of 1. The delegate types
		/// carry the marshaling; Mono hands a null errorInfo to a callback whose own parameter is
		/// marked [In, Out], so these parameters are left unmarked.
		/// </summary>
		private int ReadChecksumCallback (out int Checksum,
			ErrorInfo errorInfo, int dwUser)
		{
			Checksum = 0;
			try
			{
				// For the checksum, a missing handler is an error: the throw is caught below and
				// reported as a failure with ErrorNumber.EventHandler.
				if (readChecksumHandler == null)
				{
					Checksum = 0;
					throw new FormFixException (
						ErrorNumber.EventHandler, 
						"The FormModel.ReadChecksum event is " +
						"not being handled. It must be handled " +
						"for proper operation.");
				}
		
				// If several handlers are attached, they all run on the same args, so the value
				// left by the last one is the one returned.
				ReadChecksumEventArgs e =
					new ReadChecksumEventArgs ();
				readChecksumHandler (this, e);
				Checksum = e.Checksum;
			}
			catch (FormFixException e)
			{
				// A FormFixException keeps its own error number; any other exception is reported
				// as ErrorNumber.Generic with its message.
				errorInfo.Number = (int) e.ErrorNumber;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			catch (Exception e)
			{
				errorInfo.Number = (int) ErrorNumber.Generic;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			return WorkerImports.WORKER_SUCCESSFUL;
		}

		private int ReadDataItemCallback (string Type,
			out IntPtr Content,
			ErrorInfo errorInfo, int dwUser)
		{
			Content = IntPtr.Zero;

			try
			{
				// Unlike the other callbacks, a missing ReadDataItem handler is not an error: the
				// engine gets success, and Content stays IntPtr.Zero.
				if (readDataItemHandler == null)
				{
					return WorkerImports.WORKER_SUCCESSFUL;
				}

				DataItemEventArgs e =
					new DataItemEventArgs ();
				e.Type = Type;
				readDataItemHandler (this, e);

				// The string is copied into a newly allocated BSTR whose pointer goes to the
				// engine; nothing in this method frees it.
				Content = Marshal.StringToBSTR (
					e.Content);
			}
			catch (FormFixException e)
			{
				errorInfo.Number = (int) e.ErrorNumber;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			catch (Exception e)
			{
				errorInfo.Number = (int) ErrorNumber.Generic;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			return WorkerImports.WORKER_SUCCESSFUL;
		}

		private int ReadFormImageCallback (string Type, 
			out IntPtr Content, 
			ErrorInfo errorInfo, int dwUser)
		{
			Content = IntPtr.Zero;
			try
			{
				// The image is required: having no handler, or a handler that leaves FormImage
				// null, is reported as a failure.
				if (readFormImageHandler == null)
				{
					throw new FormFixException (
						ErrorNumber.EventHandler, 
						"The FormModel.ReadFormImage event is " +
						"not being handled. It must be handled " +
						"for proper operation.");
				}

				ReadFormImageEventArgs e = 
					new ReadFormImageEventArgs ();
				e.Type = Type;
				readFormImageHandler (this, e);

				if (e.FormImage == null)
				{
					throw new FormFixException (
						ErrorNumber.EventHandler,
						"The FormModel.ReadFormImage event " +
						"did not return an image.");
				}

				// Ownership of the native image passes to the engine. The wrapper's pObject is set
				// to zero, so that FormImage's finalizer skips its log message and its Dispose
				// gives the helper a zero handle instead of the one the engine now holds.
				Content = e.FormImage.pObject;
				e.FormImage.pObject = IntPtr.Zero;
			}
			catch (FormFixException e)
			{
				errorInfo.Number = (int) e.ErrorNumber;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			catch (Exception e)
			{
				errorInfo.Number = (int) ErrorNumber.Generic;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}

			return WorkerImports.WORKER_SUCCESSFUL;
		}

		private int WriteDataItemCallback (string Type, string Content,
			ErrorInfo errorInfo, int dwUser)
		{
			try
			{
				// A missing handler is reported to the engine as a failure rather than silently
				// dropping the written item.
				if (writeDataItemHandler == null)
				{
					throw new FormFixException (
						ErrorNumber.EventHandler, 
						"The FormModel.WriteDataItem event is " +
						"not being handled. It must be handled " +
						"for proper operation.");
				}

				DataItemEventArgs e = new DataItemEventArgs ();
				e.Type = Type;
				e.Content = Content;
				writeDataItemHandler (this, e);
			}
			catch (FormFixException e)
			{
				errorInfo.Number = (int) e.ErrorNumber;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			catch (Exception e)
			{
				errorInfo.Number = (int) ErrorNumber.Generic;
				errorInfo.Message = e.Message;
				return WorkerImports.WORKER_NOT_SUCCESSFUL;
			}
			return WorkerImports.WORKER_SUCCESSFUL;
		}

		#endregion
		#region Testing Events and Helper Methods

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.TestReadChecksumEvent"]/*' />
		public int TestReadChecksumEvent ()
		{
			// The null test comes first because calling GetInvocationList on a null delegate would
			// throw. Together the two checks require exactly one handler, so this method fails
			// with zero or two handlers, whereas the callback would run them all.
			if (readChecksumHandler == null || readChecksumHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"The FormModel.ReadChecksum event is not being " +
					"handled. It must be handled for proper operation.");
			}

			if (readChecksumHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.ReadChecksum event handlers. " +
					"There can be only one.");
			}

			ReadChecksumEventArgs e =
				new ReadChecksumEventArgs ();
			// Unlike ReadChecksumCallback, this method lets exceptions from the handler propagate
			// to the caller instead of turning them into an ErrorInfo.
			readChecksumHandler (this, e);
			return e.Checksum;
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.TestReadFormImageEvent(System.String)"]/*' />
		public FormImage TestReadFormImageEvent (string type)
		{
			if (readFormImageHandler == null || readFormImageHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler, 
					"The FormModel.ReadFormImage event is " +
					"not being handled. It must be handled " +
					"for proper operation.");
			}

			if (readFormImageHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.ReadFormImage " +
					"event handlers. There can be only one.");
			}

			ReadFormImageEventArgs e = 
				new ReadFormImageEventArgs ();
			e.Type = type;
			readFormImageHandler (this, e);
			// The returned wrapper keeps its pObject, unlike in ReadFormImageCallback, so the
			// caller still holds the native image.
			return e.FormImage;
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.TestReadDataItemEvent(System.String)"]/*' />
		public string TestReadDataItemEvent (string type)
		{
			// ReadDataItemCallback treats a missing handler as success, but this test throws when
			// none is attached.
			if (readDataItemHandler == null || readDataItemHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler, 
					"The FormModel.ReadDataItem event is " +
					"not being handled. For best operation, " +
					"it should be handled.");
			}

			if (readDataItemHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.ReadDataItem " +
					"event handlers. There can be only one.");
			}

			DataItemEventArgs e =
				new DataItemEventArgs ();
			e.Type = type;
			readDataItemHandler (this, e);
			return e.Content;
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.TestWriteDataItemEvent(System.String,System.String)"]/*' />
		public void TestWriteDataItemEvent (string type, string content)
		{
			if (writeDataItemHandler == null || writeDataItemHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler, 
					"The FormModel.WriteDataItem event is " +
					"not being handled. For best operation, " +
					"it should be handled.");
			}

			if (writeDataItemHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.WriteDataItem " +
					"event handlers. There can be only one.");
			}

			DataItemEventArgs e = new DataItemEventArgs ();
			e.Type = type;
			e.Content = content;
			writeDataItemHandler (this, e);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.ConstructTestDataItems(System.Int32)"]/*' />
		public void ConstructTestDataItems (int uniqueIdentifier)
		{
			// Requires exactly one WriteDataItem handler before the engine is asked to build test
			// items; the identifier is passed through unchanged.
			if (writeDataItemHandler == null || writeDataItemHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler, 
					"The FormModel.WriteDataItem event is " +
					"not being handled. For best operation, " +
					"it should be handled.");
			}

			if (writeDataItemHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.WriteDataItem " +
					"event handlers. There can be only one.");
			}

			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormModel_ConstructTestDataItems 
				(pObject, uniqueIdentifier, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.VerifyTestDataItems(System.Int32)"]/*' />
		public void VerifyTestDataItems (int uniqueIdentifier)
		{
			// The read-side counterpart: requires exactly one ReadDataItem handler before the
			// engine is asked to verify items for the given identifier.
			if (readDataItemHandler == null || readDataItemHandler.GetInvocationList ().Length < 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler, 
					"The FormModel.ReadDataItem event is " +
					"not being handled. For best operation, " +
					"it should be handled.");
			}

			if (readDataItemHandler.GetInvocationList ().Length > 1)
			{
				throw new FormFixException (
					ErrorNumber.EventHandler,
					"There are multiple FormModel.ReadDataItem " +
					"event handlers. There can be only one.");
			}

			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormModel_VerifyTestDataItems 
				(pObject, uniqueIdentifier, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		#endregion
		#region Public Methods

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.ConstructDataItems"]/*' />
		public void ConstructDataItems ()
		{
			// Forwards straight to the engine with no managed handler checks; any handler
			// requirement is met or reported by the callbacks above.
			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormModel_ConstructDataItems 
				(pObject, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.ReleaseCachedData"]/*' />
		public void ReleaseCachedData ()
		{
			// Only the native side is affected; Tag and the registered handlers are untouched.
			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormModel_ReleaseCachedData 
				(pObject, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		/// <summary>
		/// Passes the image's handle without clearing it, unlike ReadFormImageCallback, so the
		/// caller's FormImage keeps its native object.
		/// </summary>
		internal void SetToCopyOfImage (FormImage formImage)
		{
			ErrorInfo error = new ErrorInfo ();
			if (WorkerImports.WorkerFormModel_SetToCopyOfImage 
				(pObject, formImage.pObject, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		#endregion
		#region Bitmap Settings Properties

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.Width"]/*' />
		public int Width
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				int width;
				if (WorkerImports.WorkerFormModel_GetWidth 
					(pObject, out width, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return width;
			}
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.Height"]/*' />
		public int Height
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				int height;
				if (WorkerImports.WorkerFormModel_GetHeight 
					(pObject, out height, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return height;
			}
		}

		#endregion
		#region Resolution and ResolutionUnit Properties

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.HorizontalResolution"]/*' />
		public float HorizontalResolution
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				float horizontalResolution;
				if (WorkerImports.WorkerFormModel_GetHorizontalResolution 
					(pObject, out horizontalResolution, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return horizontalResolution;
			}
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.VerticalResolution"]/*' />
		public float VerticalResolution
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				float verticalResolution;
				if (WorkerImports.WorkerFormModel_GetVerticalResolution 
					(pObject, out verticalResolution, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return verticalResolution;
			}
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.ResolutionUnit"]/*' />
		public GraphicsUnit ResolutionUnit
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				GraphicsUnit resolutionUnit;
				if (WorkerImports.WorkerFormModel_GetResolutionUnit 
					(pObject, out resolutionUnit, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				GC.KeepAlive (this);
				return resolutionUnit;
			}
			set
			{
				// Accepts the same four units as FormImage.ResolutionUnit; any other GraphicsUnit
				// throws before the engine sees it.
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
				if (WorkerImports.WorkerFormModel_SetResolutionUnit 
					(pObject, value, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
				GC.KeepAlive (this);
			}
		}

		#endregion
		#region Name and Tag Properties

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.Name"]/*' />
		public string Name
		{
			get
			{
				ErrorInfo error = new ErrorInfo ();
				IntPtr bstrName;
				if (WorkerImports.WorkerFormModel_GetName 
					(pObject, out bstrName, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}

				// PtrToStringUni copies the UTF-16 text up to the first null character into a
				// managed string; a zero pointer gives null.
				string returnValue = 
					Marshal.PtrToStringUni (bstrName);
				GC.KeepAlive (this);
				return returnValue;
			}
			set
			{
				ErrorInfo error = new ErrorInfo ();
				if (WorkerImports.WorkerFormModel_SetName 
					(pObject, value, error) != 0)
				{
					FormFixException.ThrowErrorInfo (error);
				}
				GC.KeepAlive (this);
			}
		}

		/// <summary>
		/// Kept only in managed memory for the caller's own use; it never reaches the engine.
		/// </summary>
		object tag;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModel.Tag"]/*' />
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		#endregion
		#region Constructor, Destructor and Dispose

		private readonly FormFix workspace;

		/// <summary>
		/// Handle to the native model, filled by the constructor's native call; Dispose and the
		/// finalizer hand it to DisposeOfSecondaryObject.
		/// </summary>
		internal IntPtr pObject = IntPtr.Zero;

		/// <exclude />
		public FormModel (FormFix workspace)
		{
			this.workspace = workspace;
			ErrorInfo error = new ErrorInfo ();
			// The native object must exist before any callback is registered, because each
			// registration call takes pObject.
			if (WorkerImports.WorkerFormModel_Constructor 
				(workspace.Worker, out pObject, error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			readChecksumCallback = new 
				WorkerImports.ReadChecksumCallback (
				this.ReadChecksumCallback);

			readDataItemCallback = new 
				WorkerImports.ReadDataItemCallback (
				this.ReadDataItemCallback);

			readFormImageCallback = new 
				WorkerImports.ReadFormImageCallback (
				this.ReadFormImageCallback);

			writeDataItemCallback = new 
				WorkerImports.WriteDataItemCallback (
				this.WriteDataItemCallback);

			// The callbacks are registered one after another with the shared ErrorInfo. A failure
			// throws at that point, and the callbacks after it stay unregistered.
			if (WorkerImports.WorkerFormModel_SetReadChecksumCallback 
				(pObject, readChecksumCallback, 
				FormModel.USELESS_PARAM, 
				error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			if (WorkerImports.WorkerFormModel_SetReadDataItemCallback 
				(pObject, readDataItemCallback, 
				FormModel.USELESS_PARAM, 
				error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			if (WorkerImports.WorkerFormModel_SetReadFormImageCallback 
				(pObject, readFormImageCallback, 
				FormModel.USELESS_PARAM, 
				error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			if (WorkerImports.WorkerFormModel_SetWriteDataItemCallback 
				(pObject, writeDataItemCallback, 
				FormModel.USELESS_PARAM, 
				error) != 0)
			{
				FormFixException.ThrowErrorInfo (error);
			}

			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.Finalize"]/*' />
		~FormModel ()
		{
			if (pObject != IntPtr.Zero)
			{
			ErrorInfo error = new ErrorInfo ();
			// A live handle here means Dispose was never called, so the engine log gets a message
			// before the handle is released.
			WorkerImports.WorkerWriteSatelliteLog (pObject,
				"Object is being finalized, but should have " +
				"been Disposed.", 0, error);
			}

			FormFix.DisposeOfSecondaryObject (ref pObject);
			GC.KeepAlive (this);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModel.Dispose"]/*' />
		public void Dispose ()
		{
			// pObject is passed by reference so the helper can update the field itself;
			// SuppressFinalize then keeps the finalizer from running.
			FormFix.DisposeOfSecondaryObject (ref pObject);
			GC.SuppressFinalize (this);
			GC.KeepAlive (this);
		}

		#endregion
	}

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.FormModelCollection"]/*' />
	public class FormModelCollection : CollectionBase
	{
		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.#ctor"]/*' />
		public FormModelCollection()
		{
		}


		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.Add(DorreVik.WinForms.FormFix3.FormModel)"]/*' />
		public int Add(FormModel value)
		{
			// Returns the index at which the model was stored, which is Count minus one right
			// after the add.
			return(List.Add(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.IndexOf(DorreVik.WinForms.FormFix3.FormModel)"]/*' />
		public int IndexOf(FormModel value)
		{
			return(List.IndexOf(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.Insert(System.Int32,DorreVik.WinForms.FormFix3.FormModel)"]/*' />
		public void Insert(int index, FormModel value)
		{
			List.Insert(index, value);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.Remove(DorreVik.WinForms.FormFix3.FormModel)"]/*' />
		public void Remove(FormModel value)
		{
			List.Remove(value);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.Contains(DorreVik.WinForms.FormFix3.FormModel)"]/*' />
		public bool Contains(FormModel value)
		{
			return(List.Contains(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.FormModelCollection.CopyTo(DorreVik.WinForms.FormFix3.FormModel[],System.Int32)"]/*' />
		public void CopyTo(FormModel[] array, int index)
		{
			// Copies from the start of the list and stops at the end of the array instead of
			// throwing. With 5 items, an array of length 4 and index 2, items 0 and 1 land in
			// slots 2 and 3, and the rest are skipped.
			for (int i=0;i<this.Count;i++)
			{
				if (index+i >= array.Length)
				{ break; }
				array[i+index] = this[i];
			}
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.FormModelCollection.Item(System.Int32)"]/*' />
		public FormModel this[int index]
		{
			get
			{
				return(FormModel) List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.IdentificationMatch"]/*' />
	public class IdentificationMatch
	{
		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatch.#ctor"]/*' />
		public IdentificationMatch()
		{
		}
		/// <summary>
		/// A value of -1 marks a match with no model index assigned; neither accessor does any
		/// range checking.
		/// </summary>
		int formModelIndex = -1;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.IdentificationMatch.FormModelIndex"]/*' />
		public int FormModelIndex
		{
			get 
			{
				return formModelIndex;
			}
			set
			{
				formModelIndex = value;
			}
		}

		IdentificationOrientation orientation = 
			IdentificationOrientation.NoRotation;

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.IdentificationMatch.Orientation"]/*' />
		public IdentificationOrientation Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				// Only the four right-angle orientations are stored. Any other value, such as a
				// cast integer, throws and leaves the previous orientation in place.
				switch (value)
				{
					case IdentificationOrientation.NoRotation:
					case IdentificationOrientation.Rotate90:
					case IdentificationOrientation.Rotate180:
					case IdentificationOrientation.Rotate270:
						orientation = value;
						break;
					default:
						throw new InvalidEnumArgumentException 
							("Orientation", (int) value,
							typeof (IdentificationOrientation));
				}
			}
		}
	}

	/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="T:DorreVik.WinForms.FormFix3.IdentificationMatchCollection"]/*' />
	public class IdentificationMatchCollection : CollectionBase
	{
		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.#ctor"]/*' />
		public IdentificationMatchCollection()
		{
		}


		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.Add(DorreVik.WinForms.FormFix3.IdentificationMatch)"]/*' />
		public int Add(IdentificationMatch value)
		{
			return(List.Add(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.IndexOf(DorreVik.WinForms.FormFix3.IdentificationMatch)"]/*' />
		public int IndexOf(IdentificationMatch value)
		{
			return(List.IndexOf(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.Insert(System.Int32,DorreVik.WinForms.FormFix3.IdentificationMatch)"]/*' />
		public void Insert(int index, IdentificationMatch value)
		{
			List.Insert(index, value);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.Remove(DorreVik.WinForms.FormFix3.IdentificationMatch)"]/*' />
		public void Remove(IdentificationMatch value)
		{
			List.Remove(value);
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.Contains(DorreVik.WinForms.FormFix3.IdentificationMatch)"]/*' />
		public bool Contains(IdentificationMatch value)
		{
			return(List.Contains(value));
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="M:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.CopyTo(DorreVik.WinForms.FormFix3.IdentificationMatch[],System.Int32)"]/*' />
		public void CopyTo(IdentificationMatch[] array, int index)
		{
			// Same clipping as FormModelCollection.CopyTo: copying stops once index plus i reaches
			// the array length.
			for (int i=0;i<this.Count;i++)
			{
				if (index+i >= array.Length)
				{ break; }
				array[i+index] = this[i];
			}
		}

		/// <include file='Doc/FormModel.xml' path='doc/members/member[@name="P:DorreVik.WinForms.FormFix3.IdentificationMatchCollection.Item(System.Int32)"]/*' />
		public IdentificationMatch this[int index]
		{
			get
			{
				return(IdentificationMatch) List[index];
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
