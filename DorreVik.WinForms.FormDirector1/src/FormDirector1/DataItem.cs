using System;

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// Data used by different parts of the FormsDirector classes
    /// </summary>
	public class DataItem
	{
        /// <summary>
	    /// The Type() property contains information about what kind of data is found 
	    /// in the Content() property.
        /// </summary>
        public string Type
        {
            get
            {
                return this.type; 
            }
            set
            {
                // Assigning the same value leaves the flag alone, so only a real edit marks the
                // item as changed.
                if (this.type != value)
                {
                    this.type = value; 
                    this.hasChanged = true;
                }
            }
        }

		/// <summary>
		/// The Content() property contains the detail specified by the Type() property.
		///  For example, if the Type property is set to "BarcodePdf417Filter" then the Content
		///  property will be set to the physical location of the hDib cropping region.
        /// </summary>
        public string Content
        {
            get
            {
                return this.content; 
            }
            set
            {
                if (this.content != value)
                {
                    this.content = value; 
                    this.hasChanged = true;
                }
            }
        }

        /// <summary>
        /// Whether or not this <see cref="DataItem"/> has changed
        /// since it was last read from a form library file or written
        /// to one.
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

        /// <summary>
        /// Sets the data for a new <see cref="DataItem"/> read from a form
        /// library file
        /// </summary>
        /// <param name="elementType">The {@link Type} for the new
        /// <see cref="DataItem"/></param>
        /// <param name="elementContent">The {@link Content} for the new
        /// <see cref="DataItem"/></param>
        internal void ReadFromXml(string elementType, string elementContent)
        {
            // Both setters may raise the flag, so it is cleared last to make a freshly read item
            // count as unchanged.
            Type = elementType;
            Content = elementContent;
            HasChanged = false;
        }

        /// <summary>
        /// Uses prime factors to help ensure uniqueness
        /// </summary>
        /// <returns>A hash code based on this objects
        /// unique attributes</returns>
        public override int GetHashCode()
        {
            // Null parts are skipped. Both fields start as empty strings, so normally both
            // contribute, e.g. 11 + h(type)*13 + h(content)*17. Overflow wraps under the default
            // unchecked arithmetic.
            int hash = 11;
            if (this.type != null)
            {
                hash += this.type.GetHashCode() * 13;
            }
            if (this.content != null)
            {
                hash += this.content.GetHashCode() * 17;
            }
            return hash;
        }

        #region Private Data

        private bool hasChanged = false;        
        private string type = "";
        private string content = "";

        #endregion //Private Data
	}
}
