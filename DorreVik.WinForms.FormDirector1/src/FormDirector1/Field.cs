using System.Drawing;
using System;
using System.Windows.Forms;

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// Contains information for dealing with a field from a form library item(including
    /// location, type and data)
    /// </summary>
	public class Field
	{
        #region Private Data

        private object tag;

        private bool hasChanged;

        /// <summary>
        /// This is a snapshot of location from the last read or write. The Location setter never
        /// raises hasChanged, so moves are detected only by comparing against this snapshot.
        /// </summary>
        private Rectangle unchangedLocation;
        private string name;
        private Rectangle location;
        private DataItem construction;
        private DataItemCollection operations;
        private DataItemCollection otherDataItems;

        #endregion Private Data
        #region Public Properties
        /// <summary>
        /// Determines whether or not the <see cref="Field"/> has changed
        /// since it was last read from a form library file or written
        /// to one.
        /// </summary>
        /// <returns><see langword="true"/> if the field has changed;
        /// otherwise, <see langword="false"/></returns>
        public bool HasChanged
        {
            get
            {
                if (this.hasChanged)
                {
                    return true;
                }
                if (this.construction.HasChanged)
                {
                    return true;
                }
                if (this.operations.HasChanged)
                {
                    return true;
                }
                if (this.otherDataItems.HasChanged)
                {
                    return true;
                }
                // Moving a field back to its saved rectangle makes it count as unchanged again.
                if (!unchangedLocation.Equals(location))
                {
                    return true;
                }
                return false;
            }
            set
            {
                this.hasChanged = value;
                // Clearing the flag takes a new location snapshot and clears the construction item
                // and both collections. Setting it to true changes only the field's own flag.
                if (!value)
                {
                    this.unchangedLocation = this.location;
                    this.construction.HasChanged = false;
                    this.operations.HasChanged = false;
                    this.otherDataItems.HasChanged = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a name for this <see cref="Field"/> as stored in
        /// the <see cref="FormDirector"/> library file. This Name() property
        /// is how a user will 
        /// access this particular <see cref="Field"/>. This property is required.
        ///  Note: Field names are case sensitive.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Assigning the same name leaves the flag alone. Names compare case-sensitively.
                if (name != value)
                {
                    this.hasChanged = true;
                    this.name = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets an object of any type for this <see cref="Field"/>
        /// that can be used by the applicaion.
        /// </summary>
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

        /// <summary>
        /// Gets or sets a rectangle that describes the location where this
        /// field will potentially be located as described in the formLibrary file.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The rectangle has a negative coordinate or size
        /// </exception>
        public Rectangle Location
        {
            get
            {
                return location;
            }
            set
            {
                // A zero width or height passes here, but every clip method rejects it later.
                if ((value.X < 0) || (value.Y < 0) || (value.Width < 0) || (value.Height < 0))
                {
                    throw new ArgumentOutOfRangeException("The Field Location coordinates must be positive values.");
                }
                location = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataItem"/> that represents the object type and 
        /// and serialized construction parameters of the object that represents this field.
        /// </summary>
        public DataItem Construction
        {
            get
            {
                return construction;
            }
        }

        /// <summary>
        /// Gets a <see cref="DataItemCollection"/> that represents the operatons that
        /// should be performed to this <see cref="Field"/>
        /// </summary>
        public DataItemCollection Operations
        {
            get
            {
                return operations;
            }
        }

        /// <summary>
        /// Gets a <see cref="DataItemCollection"/> that represents the data items
        /// associated with this <see cref="Field"/>
        /// </summary>
        public DataItemCollection OtherDataItems
        {
            get
            {
                return otherDataItems;
            }
        }
        #endregion Public Properties

        #region Initialization 
        /// <summary>
        /// Creates a field with an empty construction item and empty operations and other data
        /// items.
        /// </summary>
        public Field()
        {
            this.construction = new DataItem();
            this.operations = new DataItemCollection();
            this.otherDataItems = new DataItemCollection();
        }

        #region Internal Methods
        /// <summary>
		/// Writes a <see cref="Field"/> to a form library file
		/// </summary>        
        /// <param name="worker">
        /// The worker object used for serialization
        /// </param>
        internal void WriteToXml(IntPtr worker)
        {
			// The Begin and End calls must stay paired and in this order, because they define the
			// nesting of field, construction, operations and other data items in the file. Each
			// native status goes through HandleFormIoError.
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormField(
				    worker, this.Name, this.Location.X, this.Location.Y, 
                    this.Location.Width, this.Location.Height));

            // write the construction data item
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerWriteFormFieldConstruction(worker, Construction.Type,
                    Construction.Content));

            // open up the operations node
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormFieldOperationCollection(worker));

			foreach (DataItem operation in this.Operations)
			{
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerWriteFormFieldOperation(worker,operation.Type, operation.Content));
			}

            // close up the operations node
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormFieldOperationCollection(worker));

            // open up the otherDataItems
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormFieldOtherDataItemCollection(worker));

			foreach (DataItem otherDataItem in this.OtherDataItems)
			{
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerWriteFormFieldOtherDataItem(worker, otherDataItem.Type,
					otherDataItem.Content));
			}

            // close up the otherDataItems node
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormFieldOtherDataItemCollection(worker));

            // close up the field
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormField(worker));

			// The field is marked clean only after every write call has returned. If the error
			// handler throws earlier, the change flags stay set.
			this.HasChanged = false;
        }

		/// <summary>
		/// Reads data from an xml element that represents one <see cref="Field"/>
		/// </summary>      
		/// <param name="fName">
		/// The element name of this xml element
		/// </param>
		/// <param name="fX">
		/// The left coordinate of the element rectangle
		/// </param>		
		/// <param name="fY">
		/// The top coordinate of the element rectangle
		/// </param>		
		/// <param name="fWidth">
		/// The width of the element rectangle
		/// </param>	
		/// <param name="fHeight">
		/// The height of the element rectangle
		/// </param>
        internal void ReadFromXml(string fName, int fX, int fY,
            int fWidth, int fHeight)
		{
            this.Name = fName;
            // The backing field is written directly, skipping the setter's range check, so
            // rectangles from the file are taken as stored. HasChanged = false then takes them as
            // the unchanged snapshot.
            this.location.X = fX;
            this.location.Y = fY;
            this.location.Width = fWidth;
            this.location.Height = fHeight;
            this.HasChanged = false;
        }



        #endregion Internal Methods 
        #endregion //Initialization 

        #region Clipping region 

        /// <summary>
        /// Creates a cropped version of the source image using the
        /// current clipping region.
        /// </summary>
        /// <param name="workspace">The <see cref="FormDirector"/> that will create this</param>
        /// <param name="fullImage">The full, uncropped image</param>
        /// <returns>A cropped version of the source bitmap created according
        /// to the {@link Location} clipping region.</returns>
        /// <remarks><para>The cropped image returned by this method is usually not the same
        /// data as the original. The cropped image will be a copy of the array and include
        /// a copy of the source image's color palette.</para></remarks>
        /// <exception cref="ArgumentNullException">The FormDirector has not been initialized</exception>
        public System.Drawing.Image ClipImage(FormDirector workspace, System.Drawing.Image fullImage)
        {
            // An image that is not a Bitmap makes this cast throw InvalidCastException.
            return ClipBitmap(workspace, (System.Drawing.Bitmap)(fullImage));
        }

        /// <summary>
        /// Creates a cropped version of the source image using the
        /// current clipping region.
        /// </summary>
        /// <param name="workspace">The <see cref="FormDirector"/> that will create this</param>
        /// <param name="fullImage">The full, uncropped image</param>
        /// <returns>A cropped version of the source bitmap created according
        /// to the {@link Location} clipping region.</returns>

        public System.Drawing.Bitmap ClipBitmap(FormDirector workspace, System.Drawing.Bitmap fullImage)
        {
            int status = 0;
            Bitmap outputBitmap = null;

            if (workspace == null)
            {
                throw new System.ArgumentNullException("workspace", "The FormDirector object must be initialized");
            }

            // Clipping needs a strictly positive width and height, which is stricter than the
            // Location setter.
            if ((this.Location.X < 0) || (this.Location.Y < 0) || (this.Location.Width <= 0) || (this.Location.Height <= 0))
            {
                throw (new FormDirectorException("The clip rectangle is invalid. Use the" +
                    " Location property of this object to specify a clipping region."));
            }

			System.Drawing.Imaging.BitmapData bits;
			BitmapInfo bitmapInfo = FormDirector.GetBitmapInfo(fullImage, out bits);
			RGBQUAD[] paletteInfo = FormDirector.TranslateToGDIColorTable(fullImage.Palette);
			IntPtr hBitmap = IntPtr.Zero;
            {
                // The palette goes to native code as a reference to its first element.
                status = WorkerImports.WorkerGetCropRectangleFromImage(workspace.Worker, ref bitmapInfo,
                    ref paletteInfo[0], ref hBitmap, this.Location.X, this.Location.Y, this.Location.Width, this.Location.Height);
                // The worker has read the pixels, so the bits are unlocked before the status is checked.
                fullImage.UnlockBits(bits);
                if (status != 0)
                {
                    ErrorHandler.HandleFormIoError(status);
                }

                if (hBitmap != IntPtr.Zero)
                {
                    // FromHbitmap builds a managed copy, so the GDI handle is deleted right after.
                    // The source resolution is copied so the crop keeps the same DPI.
                    outputBitmap = Image.FromHbitmap(hBitmap);
                    outputBitmap.SetResolution(fullImage.HorizontalResolution, fullImage.VerticalResolution);
                    FormDirector.DeleteObject(hBitmap);
                }

            }
        
            // This returns null when native code gives back no handle.
            return outputBitmap;
        }

        /// <summary>
        /// Creates a cropped version of the source image using a specified
        /// clipping region.
        /// </summary>
        /// <param name="workspace">The <see cref="FormDirector"/> that will create this</param>
		/// <param name="fullImageHbitmap">The HBITMAP handle of the image to clip</param>
        /// <returns>A cropped version of the source HBITMAP created according
        /// to the Field {@link Location} clipping region.</returns>

        public System.IntPtr ClipHbitmap(FormDirector workspace, System.IntPtr fullImageHbitmap)
        {
            int status = 0;
            IntPtr hBitmapStore = IntPtr.Zero;

            if (workspace == null)
            {
                throw new System.ArgumentNullException("workspace", "The FormDirector object must be initialized");
            }

            if ((this.Location.X < 0) || (this.Location.Y < 0) || (this.Location.Width <= 0) || (this.Location.Height <= 0))
            {
                throw (new FormDirectorException("The clip rectangle is invalid. Use the" +
                    " Location property of this object to specify a clipping region."));
            }

            // The returned HBITMAP belongs to the caller, who must release it.
            status = WorkerImports.WorkerGetCropRectangleFromHbitmap(workspace.Worker, fullImageHbitmap, ref hBitmapStore,
                this.Location.X, this.Location.Y, this.Location.Width, this.Location.Height);
            if (status != 0)
            {
                ErrorHandler.HandleFormIoError(status);
            }

            return hBitmapStore;
        }

        /// <summary>
        /// Creates a cropped version of the source image using a specified
        /// clipping region.
        /// </summary>
        /// <param name="workspace">The <see cref="FormDirector"/> that will create this</param>
        /// <param name="fullImageHdib">The HDIB handle of the image to clip</param>
        /// <returns>A cropped version of the source HDIB created according
        /// to the Field {@link Location} clipping region.</returns>
        public System.IntPtr ClipHdib(FormDirector workspace, System.IntPtr fullImageHdib)
        {
            int status = 0;
            IntPtr hBitmapStore = IntPtr.Zero;

            if (workspace == null)
            {
                throw new System.ArgumentNullException("workspace", "The FormDirector object must be initialized");
            }

            if ((this.Location.X < 0) || (this.Location.Y < 0) || (this.Location.Width <= 0) || (this.Location.Height <= 0))
            {
                throw (new FormDirectorException("The clip rectangle is invalid. Use the" +
                    " Location property of this object to specify a clipping region."));
            }

            // The returned handle belongs to the caller, who must release it.
            status = WorkerImports.WorkerGetCropRectangleFromHdib(workspace.Worker, fullImageHdib, ref hBitmapStore,
                this.Location.X, this.Location.Y, this.Location.Width, this.Location.Height);
            if (status != 0)
            {
                ErrorHandler.HandleFormIoError(status);
            }

            return hBitmapStore;        
        }

        #endregion //Clipping region     

		#region Collection manipulation
        /// <summary>
        /// Uses prime factors to help ensure uniqueness
        /// </summary>
        /// <returns>A hash code based on this objects
        /// unique attributes</returns>
        public override int GetHashCode()
        {
            // This adds the name and other data items to the partial hash. Renaming a field
            // changes this value but not GetPartialHashCode.
            int hashCode = GetPartialHashCode();

            if (name != null)
            {
                hashCode += (this.name.GetHashCode() * 13);
            }           

            hashCode += (this.otherDataItems.GetHashCode() * 29);
            return hashCode;
        }

        /// <summary>
        /// Gets a hashcode that doesnt include the name or otherDataItems.
        /// To be used by FieldCollection to deal with name changes
        /// </summary>
        /// <returns>A hash code based on the location, construction and operations</returns>
        public int GetPartialHashCode()
        {
            int hashCode = 11;
            // The location always contributes. The construction item and operations are skipped
            // when null.
            hashCode += (this.location.GetHashCode() * 17);

            if (construction != null)
            {
                hashCode += (this.construction.GetHashCode() * 19);
            }

            if (operations != null)
            {
                hashCode += (this.operations.GetHashCode() * 23);
            }

            return hashCode;
        }
        #endregion //Collection manipulation
	}
}
