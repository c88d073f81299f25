using System;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// RegistrationResult holds the result of image registration and also can be used to align an image.
    /// </summary>
    public class RegistrationResult: IDisposable
    {
        // ---------------------- PRIVATE MEMBERS ---------------------
        private bool autoDisposeFormModel = false;
        /// <summary>
        /// AlignImage reads its size and resolution, so it must be set before AlignImage is called;
        /// RegisterToModel and RegisterToImage set it.
        /// </summary>
        private FormModel formModel = null;
        private readonly FormFix workspace;
        /// <summary>
        /// Internal so the registration processor can pass it to the native side as the output
        /// object.
        /// </summary>
        internal IntPtr pObject = IntPtr.Zero;

        // ---------------------- CONSTRUCTORS ---------------------

        /// <summary>
        /// The default constructor is used to generate a new instance of a RegistrationResult instance.
        /// </summary>
        public RegistrationResult(FormFix workspace)
        {
            this.workspace = workspace;
            ErrorInfo error = new ErrorInfo();
            if (WorkerImports.WorkerRegistrationResult_Constructor(workspace.Worker, out pObject, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }
            GC.KeepAlive(this);
        }

        // ---------------------- PUBLIC METHODS ---------------------

        /// <summary>
        /// AlignImage is used to generate a new aligned image. The registration result
        /// from a previous registration is used to align or coarse register an entire
        /// image. This method may be used in situations when only "best effort"
        /// registration of full images (lossy alignment) is needed. To further improve
        /// registration accuracy and fidelity, use AlignField.
        /// </summary>
        /// <param name="unalignedImage">The unaligned image.</param>
        /// <returns></returns>
        public FormImage AlignImage(FormImage unalignedImage)
        {
            FormImage alignedImage = new FormImage(workspace);
            try
            {
                ErrorInfo error = new ErrorInfo();
                // The aligned image takes the model's width and height.
                int status = WorkerImports.WorkerRegistrationResult_AlignImage(this.pObject, alignedImage.pObject,
                    unalignedImage.pObject, formModel.Width, formModel.Height, error);
                if (status != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }
                // Set after a successful native call so the aligned image reports the model's
                // resolution rather than the source's.
                alignedImage.HorizontalResolution = formModel.HorizontalResolution;
                alignedImage.VerticalResolution = formModel.VerticalResolution;
                alignedImage.ResolutionUnit = formModel.ResolutionUnit;
            }
            catch(Exception)
            {
                // Disposes the new image on any failure, including a missing form model, so its
                // native handle is not leaked.
                alignedImage.Dispose();
                throw;
            }
            GC.KeepAlive(this);
            return alignedImage;
        }
        
        /// <summary>
        /// State describes the current state of the registration result.
        /// </summary>
        public RegistrationState State
        {
            get
            {
                RegistrationState result;
                ErrorInfo error = new ErrorInfo();
                if (WorkerImports.WorkerRegistrationResult_GetState(pObject, out result, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        // ---------------------- INTERNAL METHODS ---------------------
        internal FormModel FormModel
        {
            get
            {
                return formModel;
            }
            // Assigning through this setter hands ownership back to the caller, so Dispose will
            // leave the model alone.
            set
            {
                autoDisposeFormModel = false;
                formModel = value;
            }
        }
        /// <summary>
        /// Transfers ownership of the model to this result, which disposes it in Dispose.
        /// </summary>
        internal void SetAutoDisposeFormModel(FormModel formModel)
        {
            autoDisposeFormModel = true;
            this.formModel = formModel;
        }


        #region IDisposable Members

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        public void Dispose()
        {
            // Only a model set through SetAutoDisposeFormModel is disposed; the finalizer never
            // disposes it.
            if (autoDisposeFormModel)
            {
                if (formModel != null)
                {
                    formModel.Dispose();
                    formModel = null;
                }
            }

            FormFix.DisposeOfSecondaryObject(ref pObject);

            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Finalizes an instance of the <see cref="RegistrationResult"/> class.
        /// </summary>
        ~RegistrationResult()
        {
            // A handle still set here means Dispose was never called, which is logged before
            // release.
            if(pObject!= IntPtr.Zero)
            {
                ErrorInfo error = new ErrorInfo();
                WorkerImports.WorkerWriteSatelliteLog (pObject, "Object is being finalized, but should have been Disposed.", 0, error);
            }
            FormFix.DisposeOfSecondaryObject(ref pObject);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
