using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// An abstract base class that is the base definition for different formats of a form.
    /// </summary>
    public abstract class FormDefinition : IDisposable
    {

        #region Protected Methods
        /// <summary>
		/// Destructor for a Form Definition class.
		/// Used if Dispose() was not called
		/// </summary>
        ~FormDefinition()
        {
            // Passes false, so an override should release only unmanaged resources on this path.
            Dispose(false);
        }

        /// <summary>
        /// Implement IDisposable.
        /// </summary>
        public void Dispose()
        {
            // Template images are disposed only on an explicit Dispose call. The finalizer path
            // skips them because other managed objects may already have been finalized when it
            // runs.
            foreach (TemplateImage image in TemplateImages)
                image.Dispose();

            Dispose(true);
            // Dispose(true) has already run, so the finalizer is suppressed and Dispose(false) is
            // not called a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Override this method to dispose unmanged resources
        /// </summary>
        /// <param name="disposing">
        ///	True if called from Dispose(), or false if called from destructor.
        /// </param>
        protected abstract void Dispose(bool disposing);
        #endregion

        #region Public Read/Write Methods
        public abstract void Read();
        public abstract void Write();
        #endregion

        #region Public Lock Methods and Properties
        /// <summary>
        /// Returns true if this form is locked.
        /// </summary>
        public abstract bool IsLocked {get;}

		/// <summary>
		/// Lock this form.  
		/// </summary>
		public abstract void Lock();
	
		/// <summary>
		/// Unlock this form.
		/// </summary>
		public abstract void Unlock();
		#endregion

        #region Public Members
        /// <summary>
        /// The fields to be used for generating or validating on a form.  
        /// This includes static text, region-of-interest, or barcode.
        /// </summary>
        public FieldCollection Fields
        {
            get {return fields;}
        }

        /// <summary>
        /// The images that are part of this FormDefinition
        /// </summary>
        public TemplateImageCollection TemplateImages
        {
            get {return templateImages;}
        }

        /// <summary>
        /// Pre and Post OCR Operations that can be applied to a form
        /// </summary>
        public DataItemCollection Operations
        {
            get {return operations;}
        }

        /// <summary>
        /// Other data items that may be used when sending data to clients.
        /// </summary>
        public DataItemCollection OtherDataItems
        {
            get {return otherDataItems;}
        }

        /// <summary>
        /// Optional, user-defined data.
        /// </summary>
        public object Tag
        {
            get 
            {return tag;}
            set 
            {tag = value;}
        }

        /// <summary>
        /// The name of our form definition.
        /// </summary>
        public string Name
        {
            get {return name;}
            set 
            {
                // Assigning the same name does not mark the definition as changed.
                if (name != value)
                {
                    hasChanged = true;
                    name = value;
                }
            }
        }

        /// <summary>
        /// Has this definition changed since last write.
        /// </summary>
        public bool HasChanged
        {
            // Reports a change if this object or any member collection has changed. It stays true
            // until the setter is given false.
            get 
            {
                // check our flag
                if (hasChanged)
                    return true;

                // start querying members
                if (fields.HasChanged)
                    return true;

                if (templateImages.HasChanged)
                    return true;

                if (operations.HasChanged)
                    return true;

                if (otherDataItems.HasChanged)
                    return true;

                return false;
            }
            set 
            {
                hasChanged = value;
                // Only clearing the flag is passed on to the member collections. Setting it to
                // true marks just this object, and the collections keep their own flags.
                if (hasChanged == false)
                {
                    fields.HasChanged = false;
                    templateImages.HasChanged = false;
                    operations.HasChanged = false;
                    otherDataItems.HasChanged = false;
                }
            }
        }
        #endregion

        #region Public Altered Hash
        /// <summary>
        /// Overriden for low-level list comparator
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() 
		{
			// Each member gets its own prime multiplier, so the same values held in different
			// members give different sums. The additions wrap silently on overflow in the default
			// unchecked context. For example, if only the name is set and its hash is 2, the
			// result is 11 + 2 * 13 = 37.
			int ret = 11;

			// The setter accepts null, so the name is checked before hashing.
			if (name != null)
				ret += name.GetHashCode() * 13;
			if (fields != null)
				ret += fields.GetHashCode() * 17;
			if (templateImages != null)
				ret += templateImages.GetHashCode() * 19;
			if (operations != null)
				ret += operations.GetHashCode() * 23;
            ret += otherDataItems.GetHashCode() * 29;

			return ret;
		}

        /// <summary>
        /// Doesn't include the name for hash purposes.
        /// </summary>
        /// <returns></returns>
        public int GetPartialHashCode() 
        {
            // The name is left out, so definitions that differ only by name give equal values.
            // Fields contribute their partial hash rather than their full hash.
            int ret = 11;
            if (fields != null)
                ret += fields.GetPartialHashCode() * 17;
            if (templateImages != null)
                ret += templateImages.GetHashCode() * 19;
            if (operations != null)
                ret += operations.GetHashCode() * 23;

            return ret;
        }
        #endregion

        #region Private Members
		/// <summary>
		/// Has our form definition been changed.
		/// </summary>
		private bool hasChanged = false;
        #endregion

        #region Private Members
        /// <summary>
        /// The name of our form definition
        /// </summary>
		private string name = "";

		/// <summary>
		/// The form-level fields of our form definition.
		/// </summary>
        private FieldCollection fields = new FieldCollection();

		/// <summary>
		/// The images embedded in our form definition.
		/// </summary>
        private TemplateImageCollection templateImages = new TemplateImageCollection();

        /// <summary>
        /// The operations for quality enhancements of our forms
        /// </summary>
		private DataItemCollection operations = new DataItemCollection();

        /// <summary>
        /// Other data items of our form definition.
        /// </summary>
		private DataItemCollection otherDataItems = new DataItemCollection();

        /// <summary>
        /// optional, developer defined data to associate with our form definition
        /// </summary>
        private object tag = null;
        #endregion
    }
}
