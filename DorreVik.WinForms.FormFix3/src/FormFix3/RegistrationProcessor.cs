using System;
using System.Drawing;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// RegistrationProcessor is used to register FormImages to FormModels or other FormImages.
    /// </summary>
    /// <remarks>
    /// Image registration aligns an image with a model image. Registration causes the image being
    /// aligned to adopt the resolution of the model image. Registration also causes the image to
    /// transform from real world units to image pixel units. Registration also enables comparison
    /// of a captured image to a model image. Registration is required in order to process fields
    /// using OCR, OMR, and bar codes.
    /// </remarks>
    public class RegistrationProcessor: IDisposable
    {
        // ---------------------- PRIVATE MEMBERS ---------------------

        private readonly FormFix workspace;
        /// <summary>
        /// Native registration processor handle; set to zero by disposal.
        /// </summary>
        private IntPtr pObject = IntPtr.Zero;

        // ---------------------- CONSTRUCTORS ---------------------

        /// <summary>
        /// The default constructor is used to instantiate a RegistrationProcessor object.
        /// </summary>
        /// <param name="workspace">
        /// A FormFix object, required exclusively by all constructors and factories of form fix library classes.
        /// This parameter represents the intended parent or owner of this class or object and facilitates the
        /// flow of data and method requests within the Form Fix Library.
        /// </param>
        public RegistrationProcessor(FormFix workspace)
        {
            this.workspace = workspace;
            ErrorInfo error = new ErrorInfo();
            if (WorkerImports.WorkerRegistrationProcessor_Constructor(workspace.Worker, out pObject, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }
            GC.KeepAlive(this);
        }

        // ---------------------- PUBLIC METHODS ---------------------

        /// <summary>
        /// RegisterToModel method will register a FormImage to a FormModel instance.
        /// </summary>
        /// <param name="imageToRegister">The image to register.</param>
        /// <param name="model">The model.</param>
        /// <returns></returns>
        public RegistrationResult RegisterToModel(FormImage imageToRegister, FormModel model)
        {
            // Created before the native call so the native side can write into it; it is disposed
            // if registration fails so its handle is not leaked.
            RegistrationResult registrationResult = new RegistrationResult(workspace);		
            try
            {
                ErrorInfo error = new ErrorInfo();
                int status = WorkerImports.WorkerRegistrationProcessor_RegisterToModel(
                                            this.pObject, 
                                            registrationResult.pObject, 
                                            imageToRegister.pObject, 
                                            model.pObject,
                                            error);
                if (status != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }
                // The caller keeps ownership of the model, which AlignImage and dropout use.
                registrationResult.FormModel = model;
            }
            catch(Exception)
            {
                // Disposes on any exception, including one thrown by ThrowErrorInfo, then rethrows
                // the original.
                registrationResult.Dispose();
                throw;
            }
            GC.KeepAlive(this);
            return registrationResult;
        }

        /// <summary>
        /// Registers to image.
        /// </summary>
        /// <param name="imageToRegister">The image to register.</param>
        /// <param name="modelImage">The model image.</param>
        /// <returns></returns>
        public RegistrationResult RegisterToImage(FormImage imageToRegister, FormImage modelImage)
        {
            RegistrationResult registrationResult = new RegistrationResult(workspace);
            try
            {
                ErrorInfo error = new ErrorInfo();
                int status = WorkerImports.WorkerRegistrationProcessor_RegisterToImage(
                                            this.pObject, 
                                            registrationResult.pObject,
                                            imageToRegister.pObject, 
                                            modelImage.pObject, 
                                            error);
                if (status != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }
                // The result owns this model and disposes it with itself, unlike a model assigned
                // through FormModel.
                registrationResult.SetAutoDisposeFormModel(new FormModel(workspace));
                // The model copies the model image so AlignImage can later take its size and
                // resolution from it.
                registrationResult.FormModel.SetToCopyOfImage(modelImage);
            }
            catch(Exception)
            {
                registrationResult.Dispose();
                throw;
            }
            GC.KeepAlive(this);
            return registrationResult;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        public void Dispose()
        {
            FormFix.DisposeOfSecondaryObject(ref pObject);
			
            GC.SuppressFinalize(this);
            // Keeps this object reachable until the native release and SuppressFinalize have run.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="RegistrationProcessor"/> class.
        /// </summary>
        ~RegistrationProcessor()
        {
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
