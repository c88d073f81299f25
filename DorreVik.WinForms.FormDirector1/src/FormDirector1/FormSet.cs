using System;

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// A form set is a collection of form definitions.  A form set also allows the 
    /// user to lock and unlock access to the forms.
    /// </summary>
    public abstract class FormSet : System.IDisposable
	{
        #region Form Member Variables

        //string representation of the set
        private string name = ""; 

        //collection of Form Definitions
        private FormDefinitionCollection forms = new FormDefinitionCollection();

        //User Identification used for locking a Form Set
        private DataItem identification = new DataItem();

        // Define InitialOperationID for this Form Set.
        private DataItemCollection operations = new DataItemCollection();

        //Contains Train OCR requirements, ROCwords and Confusion map data
        private DataItemCollection otherDataItems = new DataItemCollection();

        //user-defined class used to attach user data to a form
        private object tag = null;

        //true if any fields in the form set have been changed
        private bool hasChanged = false;
        #endregion

        #region Form Constructors/Destructors

        /// <summary>
        /// Instances come only from subclasses, which supply reading, writing, locking and
        /// unmanaged disposal.
        /// </summary>
        protected FormSet()
        {
        }
        //Destructor for unmanaged code
        ~FormSet()
        {
            // The finalizer passes false and does not touch the form definitions. They are
            // disposed only by the public Dispose.
            Dispose(false);
        }
        #endregion

        #region Form Property Accessors

        /// <summary>
        /// Gets a value indicating whether the form set has been modified since it was 
        /// last read.
        /// <para>This is a field that the Director sets internally.  Changing this value 
        /// may result in run-time errors.</para>
        /// </summary>
        /// <value>
        /// false if the form set has not been modified, true if one or more of the form set fields 
        /// have been modified or their properties changed.
        /// </value>
        /// <remarks>
        /// This value applies to the entire contents of the form set.  For example, if 
        /// any form has been added or removed.
        /// </remarks>
        public bool HasChanged
        {
            // This ORs the set's own flag with the flags of the four contained objects. An edit
            // made directly on a form collection, identification or data item collection shows
            // here even while this set's own field is false.
            get
            {
                //check for any changes in this collection
                if (hasChanged == true)
                {
                    //has changed
                    return true;
                }
                //a form has been added or deleted
                if (forms.HasChanged)
                {
                    //has changed
                    return true;
                }

                //check for changes in identification
                if (identification.HasChanged)
                {
                    return true;
                }

                //check for changes in operations
                if (operations.HasChanged)
                {
                    return true;
                }

                //check for changes in the other dataItems
                if (otherDataItems.HasChanged)
                {
                    return true;
                }

                //no changes
                return false;
            }
            set
            {
                // Setting true marks only this set and leaves the children's flags alone.
                hasChanged = value;
                //clear the forms in the collection if not true
                if (hasChanged == false)
                {
                    // Setting false also clears the four children's flags, so the getter reads
                    // false afterwards. Only the collection-level flags are reset here.
                    forms.HasChanged = false;
                    identification.HasChanged = false;
                    operations.HasChanged = false;
                    otherDataItems.HasChanged = false;
                }
            }
        }
        /// <summary>
        /// Gets or sets the string representation of the form set.
        /// </summary>
        /// <value>
        /// The string representation of the form set.
        /// </value>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigning the current name again leaves the change flag untouched.
                if (name != value)
                {
                    hasChanged = true;
                    name = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a user-defined object attached to the form.
        /// </summary>
        /// <value>
        /// A user-defined object associated with a form.
        /// </value>
        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                // Tag is not part of change tracking or either hash.
                tag = value;
            }
        }
        /// <summary>
        /// Gets the collection of form definitions associated with the
        /// form set.
        /// </summary>
        /// <value>
        /// The form definitions within the form stored in a 
        /// <see cref="FormDefinitionCollection"/>.
        /// </value>
        public FormDefinitionCollection FormDefinitions
        {
            get
            {
                return this.forms;
            }
        }

        /// <summary>
        /// The user id needed to lock/unlock a Form Set
        /// </summary>
        /// <value>
        /// The identification used to lock/unlock a Form Set as a <see cref="DataItem"/>
        /// </value>
        public DataItem Identification
        {
            get
            {
                return this.identification;
            }
        }
        /// <summary>
        /// The operations identification field for this given Form Set
        /// </summary>
        /// <value>
        /// The Operations Identification that binds to this Form Set
        /// </value>
        public DataItemCollection Operations
        {
            get
            {
                return this.operations;
            }
        }
        /// <summary>
        /// Other misc data useful for train OCR training.
        /// </summary>
        /// <value>
        /// Contains form's train OCR requirements, ROCwords, and confusion map data as a 
        /// <see cref="DataItemCollection"/>
        /// </value>
        /// <remarks>
        /// There are three dataItems that need to be pre-configured to access the Train OCR requirements:<para/>
        /// DataItems[0] = required word characters and punctuation symbols.  Must have DataItem.Description = "TARGET_CHARACTERS".<para/>
        /// DataItems[1] = ROCwords.  Must have DataItem.Description = "ROC_WORDS".  <para/>
        /// DataItems[2] = confusion map.  Must have DataItem.Description = "CONFUSION_MAP".
        /// </remarks>
        public DataItemCollection OtherDataItems
        {
            get
            {
                return this.otherDataItems;
            }
        }
        #endregion

        #region Form Methods

        /// <summary>
        /// Read the Form Set from the Transpector Template
        /// </summary>
        public abstract void Read();

        /// <summary>
        /// Write the Form Set to the Transpector Template
        /// </summary>
        public abstract void Write();
        /// <summary>
        /// Create a new form definition.  You must set the form's SheetDefinition property, and then
		/// add the definition to the form set using FormDefinitions.Add.
        /// </summary>
        /// <returns>A new Form Definition</returns>
        public abstract FormDefinition CreateNewForm();
        /// <summary>
        /// Indicate if any of the stored Forms or their items have been locked
        /// </summary>
        /// <returns>True if Form Set is locked</returns>
        public abstract bool IsLocked {get;}

        /// <summary>
        /// Lock the Form Set, can be unlocked by the User
        /// </summary>
        public abstract void Lock();

        /// <summary>
        /// Unlock the Form Set
        /// </summary>
        public abstract void Unlock();

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose of the unmanaged resources used by the form set
        /// </summary>
        /// <param name="disposing">true when called from Dispose, false when called from the finalizer</param>
        protected abstract void Dispose(bool disposing);

		/// <summary>
		/// Dispose of the managed and unmanaged resources used by the form set
		/// </summary>
        public void Dispose()
        {
			//loop through the form definition collection and dispose of the forms
			foreach (FormDefinition f in this.FormDefinitions)
			{
				// Every form definition is disposed before the subclass's Dispose(true) runs. The
				// collection itself is left populated.
				f.Dispose();
			}


			//call the collection's dispose routine
            Dispose(true);

            // This keeps the finalizer from running Dispose(false) again after cleanup has already
            // happened.
            System.GC.SuppressFinalize(this);
        }

        #endregion
        #region Hashcodes, Equals, and serialization
        /// <summary>
        /// Hash code of the form set, used to determine whether the template has changed.
        /// </summary>
        /// <returns>A value type int</returns>
        public override int GetHashCode()
        {
            // The full hash starts from the partial hash and then adds the name and the other data
            // items. Two sets that differ only in name therefore share a partial hash but not a
            // full hash. With every member null the partial hash is 11, so the full result is 11 +
            // 13*name.GetHashCode() + 29*otherDataItems.GetHashCode(). Under the default unchecked
            // context the sum wraps on overflow.
            int result = this.GetPartialHashCode();
         
            if (this.name != null)
            {
                result += this.name.GetHashCode() * 13;
            }

			//no matter what, the otherData items need to be checked
			result += this.otherDataItems.GetHashCode() * 29;

            return result;
        }
		/// <summary>
		/// A partial hash code, not including the "name"
		/// </summary>
		/// <returns></returns>
        public int GetPartialHashCode()
        {
			// The seed is 11 and each member gets its own prime multiplier (17, 19, 23), so the
			// same value held by a different member gives a different sum. If forms,
			// identification and operations are all null, the result is 11.
			int result = 11;
			  
			if (this.forms != null)
			{
				// This uses the collection's partial hash, not its full GetHashCode.
				result += this.forms.GetPartialHashCode() * 17;
			}
			if (this.identification != null)
			{
				result += this.identification.GetHashCode() * 19;
			}
			if (this.operations != null)
			{
				result += this.operations.GetHashCode() * 23;
			}
			
			
			return result;
        }

        #endregion
    }
}
