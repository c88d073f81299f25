using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.FormFix3
{
	/// <summary>
	/// The DropOutProcessor class performs the "form dropout" operation which creates a clean image from a filled image by removing as much 
	/// user-supplied data as possible.  This operation is limited to the region of the image called the DropOutArea.  In other areas, user-
	/// supplied data will not be removed.
	/// 
	/// The result of the dropout operation is a new, clean image of the filled in form.  Dropout can operate in two different ways.  In one 
	/// way, it simply keeps all of the black pixels that are inside the boundaries of the blank form plus the allowable mis-registration.  In 
	/// this way, any user-supplied writing that happens to go over a blank form line will be removed.
	/// 
	/// In the other way, the dropout will reconstruct the form lines that the user's writing has overlaid.
	/// 
	/// The dropout operation will look in a known area determined from the blank image and from the registration result.  As text is identified,
	///	it will be removed from the image.
	/// </summary>
    public partial class DropOutProcessor : IDisposable
	{
		/// <summary>
		/// Owning workspace; it supplies the native worker handle and must outlive this processor.
		/// </summary>
		private readonly FormFix workspace;
		private Rectangle area = new Rectangle();
		/// <summary>
		/// Native dropout object; zero once disposed, which makes Dispose and the finalizer no-ops.
		/// </summary>
		private IntPtr pObject = IntPtr.Zero;

		public DropOutProcessor(FormFix workspace)
		{
            this.workspace = workspace;
            {
                ErrorInfo errorInfo = new ErrorInfo();
                if (WorkerImports.WorkerDropOutProcessor_Constructor(workspace.Worker, out pObject, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                // Keeps this wrapper reachable until the native call returns so the finalizer
                // cannot free pObject mid-call.
                GC.KeepAlive(this);
            }

            // Seeds the cached Area from the native object so the getter matches the engine's
            // default before any set.
            CopyAreaFromWorkerToWrapper();
		}

        /// <summary>
        /// Runs dropout on filledImage using the registration result; the caller owns the returned
        /// image.
        /// </summary>
        public DropOutResult CreateImageOfField(FormImage filledImage, RegistrationResult registrationInformation)
		{
			int confidence = 0;
			// Allocated before the native call so the engine can write into it; disposed below if
			// anything fails.
			FormImage result = new FormImage(workspace);
			try
			{
				ErrorInfo errorInfo = new ErrorInfo();
				// The native call needs both the registration and its form model handles; a zero
				// model handle means the result cannot be used.
				if (registrationInformation.FormModel == null || registrationInformation.FormModel.pObject == IntPtr.Zero)
					throw new ArgumentException("registrationInformation is corrupt", "registrationInformation");

				if (WorkerImports.WorkerDropOutProcessor_CreateImageOfField(this.pObject, result.pObject, out confidence, filledImage.pObject, registrationInformation.pObject, registrationInformation.FormModel.pObject, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
				GC.KeepAlive(this);
			}
			catch (Exception)
			{
                // Free the native image on any failure so it does not wait on the finalizer, then
                // rethrow unchanged.
                result.Dispose();
				throw;
			}

			DropOutResult dropOutResult = new DropOutResult();
			dropOutResult.SetValues(confidence, result);
			return dropOutResult;
		}

		public Rectangle Area
		{
            get 
            { 
                return area;
            }
            set
            {
                // The cached value is updated only after the native call succeeds, so a failed set
                // leaves the getter returning the engine's rectangle.
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_SetArea(pObject, value.X, value.Y, value.Width, value.Height, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    area = value;
                    GC.KeepAlive(this);
                }
            }
		}

		public DropOutMethod DropOutMethod
		{
			get
			{
                DropOutMethod retval;
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_GetDropOutMethod(pObject, out retval, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    GC.KeepAlive(this);
                }
                return retval;
			}

			set
			{
				// Only the two defined methods reach the engine; a value cast from any other
				// integer is rejected here.
				switch (value)
				{
					case DropOutMethod.Clip:
					case DropOutMethod.DropOut:
                        {
                            ErrorInfo errorInfo = new ErrorInfo();
                            if (WorkerImports.WorkerDropOutProcessor_SetDropOutMethod(pObject, value, errorInfo) != 0)
                                FormFixException.ThrowErrorInfo(errorInfo);
                            GC.KeepAlive(this);
                        }
                        break;

					default:
						throw new System.ComponentModel.InvalidEnumArgumentException("DropOutMethod", (int)value, typeof(DropOutMethod));
				}
			}
		}

        public int AllowableMisRegistration
        {
            get
            {
                int ret;
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_GetAllowableMisRegistration(pObject, out ret, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    GC.KeepAlive(this);
                }
                return ret;
            }
            set
            {
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_SetAllowableMisRegistration(pObject, value, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    GC.KeepAlive(this);
                }
            }
        }

        public bool PerformReconstruction
        {
            get
            {
                // The engine passes booleans as int: nonzero means true, and true is sent as 1.
                int val;
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_GetPerformReconstruction(pObject, out val, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    GC.KeepAlive(this);
                }
                return val != 0;
            }
            set
            {
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    if (WorkerImports.WorkerDropOutProcessor_SetPerformReconstruction(pObject, value ? 1 : 0, errorInfo) != 0)
                        FormFixException.ThrowErrorInfo(errorInfo);
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
		/// The settings for the DropOutProcessor are read from a string stream.
		/// </summary>
		/// <param name="stream">The Param Stream String.</param>
		public void ReadFromStream(string stream)
		{
            {
                ErrorInfo errorInfo = new ErrorInfo();
                if (WorkerImports.WorkerDropOutProcessor_ReadFromStream(pObject, stream, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                GC.KeepAlive(this);
            }
            // The restored area replaces the cached one.
            CopyAreaFromWorkerToWrapper();
        }

		/// <summary>
		/// The settings for the DropOutProcessor are written to a string stream.
		/// </summary>
		/// <returns>The Param Stream String.</returns>
		public string WriteToStream()
		{
            IntPtr stream;
            {
                ErrorInfo errorInfo = new ErrorInfo();
                if (WorkerImports.WorkerDropOutProcessor_WriteToStream(pObject, out stream, errorInfo) != 0)
                    FormFixException.ThrowErrorInfo(errorInfo);
                // Copy the native UTF-16 text into a managed string before returning.
                string retval = Marshal.PtrToStringUni(stream);
                GC.KeepAlive(this);
                return retval;
            }
		}

		#region IDisposable Members

		/// <summary>
		/// This member supports the .NET Framework infrastructure and is not intended 
		/// to be used dirrectly from your code.
		/// </summary>
		public void Dispose() 
		{
			// Frees the native object and may unload the worker DLL when nothing else uses it.
			FormFix.DisposeOfSecondaryObject(ref pObject);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		#endregion

		/// <summary>
		/// This member supports the .NET Framework infrastructure and is not intended 
		/// to be used dirrectly from your code.
		/// </summary>
		~DropOutProcessor()
		{
			// Reaching the finalizer with a live handle means Dispose was skipped; this is written
			// to the engine's log.
			if (this.pObject != IntPtr.Zero)
			{
                ErrorInfo errorInfo = new ErrorInfo();
                WorkerImports.WorkerWriteSatelliteLog(pObject, "Object is being finalized, but should have been Disposed.", 0, errorInfo);
			}
			GC.KeepAlive(this);
			FormFix.DisposeOfSecondaryObject(ref pObject);
		}
	}

	/// <summary>
	/// The result of a form drop out operation.
	/// </summary>
	public class DropOutResult
	{
		private int confidence;
		private FormImage image;

        /// <summary>
		/// DropOutResult constructor.
		/// </summary>
		public DropOutResult()
		{
		}

		/// <summary>
		/// Internal so only the processor fills in a result; the result holds the image without
		/// disposing it.
		/// </summary>
		internal void SetValues(int newConfidence, FormImage newImage)
		{
			this.confidence = newConfidence;
			this.image = newImage;
		}

		/// <summary>
		/// Confidence of the operation.  Measured in 0-100% terms.
		/// </summary>
		public int Confidence
		{
			get
			{
				return confidence;
			}
		}

		/// <summary>
		/// The image resulting from the form drop out operation.
		/// </summary>
		public FormImage Image
		{
			get
			{
				return image;
			}
		}
	}
}
