using System;
using System.Collections;
using System.Windows.Forms;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// A collection of Field objects
	/// </summary>
	public class FieldCollection : CollectionBase 
	{
		#region Private Data
		private bool hasChanged = false;
		#endregion //Private Data

		#region Properties 
        
		/// <summary>
		/// Determines whether or not the <see cref="FieldCollection"/> has changed
        /// since it was last read from a form library file or written
        /// to one.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the field collection has changed;
        /// otherwise, <see langword="false"/>
		/// </returns>
        public bool HasChanged
        {
            // The collection counts as changed if its own flag is set by Add, Insert, Remove or
            // replacement, or if any field reports a change, including a moved location.
            get
            {
                if (this.hasChanged)
                {
                    return true;
                }
                Field element;
                foreach (object genericElement in this)
                {
                    element = (Field)genericElement;
                    if (element.HasChanged)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                this.hasChanged = value;

                // Clearing cascades to every field, which also takes new location snapshots.
                // Setting it to true leaves the fields untouched.
                if (!value)
                {
                    Field element;
                    foreach (object genericElement in this)
                    {
                        element = (Field)genericElement;
                        element.HasChanged = false;
                    }
                }
            }
        }
		 
		#endregion //Properties 

		#region Collection manipulation

		/// <summary>
		/// Gets or sets the <see cref="Field"/> in this collection at the
		/// index.  On <see>set operation</see>, replaced the existing 
		/// <see cref="Field"/> with the new one.
		/// </summary>
		/// <remarks>
		/// This is the default property for the FieldCollection.
		/// </remarks> 
        public Field this[object index]
		{
			get
            { 
                int realIndex;
                // A string index finds the first field with that exact, case-sensitive Name. Any
                // other index must be a boxed int, or the cast throws.
                if (index is string)
                {
                    realIndex = this.GetIndexOfName((index as string));
                    if (realIndex < 0)
                    {
                        throw new ApplicationException("There is no field with the given name in this list.");
                    }
                }
                else 
                {
                    realIndex = (int)index;
                }
                return ((Field)(this.List[realIndex])); 
            }
			set
            {
                int realIndex;
                if (index is string)
                {
                    realIndex = this.GetIndexOfName((index as string));
                    if (realIndex < 0)
                    {
                        throw new ApplicationException("There is no field with the given name in this list.");
                    }
                }
                else
                {
                    realIndex = (int)index;
                }
                // This compares references. Storing the same Field instance again does not mark
                // the collection as changed.
                if (this.List[realIndex] != value)
                {
                    this.List[realIndex] = value; 
                    this.hasChanged = true;
                }
            }
		}
		
		/// <summary>
		/// Adds an instance of type Field to the end of this FieldCollection.
		/// </summary>
		/// <param name="value">
		/// The Field to be added to the end of this 
		///     FieldCollection.
		/// </param> 
		/// <returns>
		/// The position into which the new element was inserted, 
		/// or -1 if the element could not be added.
		/// </returns>
        public int Add(Field value)
		{
			// The flag is raised before the add, so it stays set even if List.Add throws.
			this.hasChanged = true;
			return (this.List.Add(value));
		}
		
		/// <summary>
		/// Determines the index of a specific Field in this FieldCollection.
		/// </summary>     
		/// <returns>
		/// The index of value if found in the list; otherwise, -1.
		/// </returns>
        public int IndexOf(Field value)
		{
			return this.List.IndexOf(value);
		}
		
		/// <summary>
		/// Inserts a Field the specified position within this FieldCollection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which value should be inserted.
		/// </param>
		/// <param name="value">
		/// The System.Object to insert.  The value can be null.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// index is less than zero.- or -index is greater than Count.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// FieldCollection is read-only.- or -FieldCollection is a fixed size.
		/// </exception>
        public void Insert(int index, Field value)
		{
			this.hasChanged = true;
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific Field from this 
		///     FieldCollection.
		/// </summary>
		/// <param name="value">
		/// The Field to remove from this FieldCollection.
		/// </param>
		/// <exception cref="System.NotSupportedException">
		/// FieldCollection is read-only.- or -FieldCollection is a fixed size.
		/// </exception>
        public void Remove(Field value)
		{
			this.hasChanged = true;
			this.List.Remove(value);
		}
		
		/// <summary>
		/// Determines whether a specfic Field value is in this FieldCollection.
		/// </summary>    
		/// <returns>
		/// true if value is found in this FieldCollection; otherwise, false.
		/// </returns>
        public bool Contains(Field value)
		{
			return this.List.Contains(value);
		}

		#endregion //Collection manipulation

		#region Initialization

        #region Internal Methods
        
		/// <summary>
		/// Writes the information for this field collection to the form xml
		/// </summary>        
		/// <param name="worker">
		/// The worker object to write to
        /// </param>
        internal void WriteToXml(IntPtr worker)
		{
			// All fields are written between one Begin/End pair in list order. Each field clears
			// its own flags as it is written, but this collection's flag is not cleared here.
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormFieldCollection(worker));
			foreach (Field element in this)
			{
				element.WriteToXml(worker);
			}
			ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormFieldCollection(worker));
		}

		/// <summary>
		/// Reads a field element from a form library file
		/// </summary>        
		/// <param name="worker">
		/// The worker object to read from
		/// </param>
		/// <param name="fName">
		/// The element name for this element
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
		/// <returns>
		/// The index of the element in the FieldCollection
		/// </returns>
        internal int ReadFromXml(IntPtr worker, string fName,
            int fX, int fY, int fWidth,
            int fHeight)
		{
            // The new field reads as clean, but Add marks the collection as changed. The caller
            // must clear HasChanged after loading.
            Field localField = new Field();

            localField.ReadFromXml(fName, fX, fY, fWidth, fHeight);

			// The returned index lets the caller fill the construction item and collections of the
			// field just added.
			int result = this.Add(localField);

			return result;
		}
        #endregion 
		#endregion //Initialization

		#region Positional methods
		/// <summary>
		/// Returns a zero-based index of the <see cref="Field"/> with the given
        /// {@link Field#Name}.  Search begins at index 0 and continues to Count -
        /// 1.
		/// </summary>
		/// <param name="name">
		/// The element name to search for
		/// </param>
		/// <returns>
		/// The index of the Field with the given name if found in the list; otherwise, -1.
		/// </returns>
        public int GetIndexOfName(string name)
		{
			// With duplicate names, only the first field is found. A null name matches a field
			// whose Name is null.
			for (int i = 0; i < this.List.Count; i++)
			{
				if (((Field)this.List[i]).Name == name)
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// Copies the elements of the <see cref="FieldCollection"/> to an <see cref="Array"/> , 
        /// starting at the specified index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the 
        /// elements copied from <see cref="FieldCollection"/> . 
        /// The <see cref="Array"/> must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        /// <exception cref="NullReferenceException"><paramref name="array"/> is Null</exception>
        public void CopyTo(Field[] array, int index)
        {
            //will throw exception for NULL
            //copying stops at the end of the destination array
            for (int count = 0; (count < this.Count) && (((index + count) < array.Length)); count++)
            {
                // Copying stops at the end of the destination, and surplus fields are dropped
                // without error.
                array[count + index] = this[count];
            }
        }

        /// <summary>
        /// Uses prime factors to help ensure uniqueness
        /// </summary>
        /// <returns>A hash code based on this objects
        /// unique attributes</returns>
        public override int GetHashCode()
        {
            // The weight 2i+1 makes order matter. Fields a, b give 2 + h(a) + h(b)*3, so
            // reordering changes the hash.
            int hashCode = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hashCode += ((this[i].GetHashCode()) * ((i * 2) + 1));
                }
            }
            return hashCode;
        }

        /// <summary>
        /// Partial hash code that doesn't include fields changed in the
        /// current session.  To be used by FormDirector
        /// </summary>
        /// <returns>A hash code based on the partial hash codes of the fields</returns>
        public int GetPartialHashCode()
        {
            // This uses the same order weighting with each field's partial hash. Renames and edits
            // to other data items leave it unchanged, while moves, construction changes and
            // operation changes alter it.
            int hashCode = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hashCode += ((this[i].GetPartialHashCode()) * ((i * 2) + 1));
                }
            }
            return hashCode;
        }
		#endregion //Positional methods
	}
}
