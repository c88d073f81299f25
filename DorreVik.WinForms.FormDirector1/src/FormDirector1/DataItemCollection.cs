using System;
using System.Collections;

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// A collection of DataItem objects
    /// </summary>
    public class DataItemCollection : CollectionBase 
	{
    	#region Private Data
		private bool hasChanged = false;
        #endregion //Private Data

        #region Collection manipulation

        /// <summary>
        /// Determines whether or not the DataItemsCollection has changed
        /// </summary>
        public bool HasChanged
        {
            // The collection counts as changed if its own flag is set by Add, Insert, Remove or
            // replacement, or if any item has changed.
            get
            {
                if (this.hasChanged)
                {
                    return true;
                }
                DataItem dataItem;
                foreach (object genericDataItem in this)
                {
                    dataItem = (DataItem)genericDataItem;
                    if (dataItem.HasChanged)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                this.hasChanged = value;

                // Clearing the flag also clears every item. Setting it to true leaves the items
                // untouched.
                if (!this.hasChanged)
                {
                    DataItem dataItem;
                    foreach (object genericDataItem in this)
                    {
                        dataItem = (DataItem)genericDataItem;
                        dataItem.HasChanged = false;
                    }
                }
            }
        }
		 
        /// <summary>
        /// Gets or sets the <see cref="DataItem"/> in this collection at the
        /// index.  On <see>set operation</see>, replaced the existing 
        /// <see cref="DataItem"/> with the new one.
        /// </summary>
        /// <remarks>
        /// This is the default property for the DataItemCollection.
        /// </remarks> 
        public DataItem this[object index]
        {
            get
            {
                int realIndex;
                // A string index finds the first item with that exact Type. Any other index must
                // be a boxed int, or the cast throws InvalidCastException.
                if(index is String)
                {
                    realIndex = this.GetIndexOfType((index as String));
                    if (realIndex < 0)
                    {
                        throw new ApplicationException("There is no DataItem with the given type in this list.");
                    }

                }
                else
                {
                    realIndex = (int)index;
                }
                return ((DataItem)(this.List[realIndex])); 
            }
            set
            {
                int realIndex;
                if (index is String)
                {
                    realIndex = this.GetIndexOfType((index as String));
                    if (realIndex < 0)
                    {
                        throw new ApplicationException("There is no DataItem with the given type in this list.");
                    }
                }
                else
                {
                    realIndex = (int)index;
                }
                // This compares references, so storing the same instance again does not mark the
                // collection as changed.
                if (this.List[realIndex] != value)
                {
                    this.List[realIndex] = value; 
                    this.hasChanged = true;
                }
            }
        }
		
		/// <summary>
		/// Adds an instance of type DataItem to the end of this DataItemCollection.
		/// </summary>
		/// <param name="value">
		/// The DataItem to be added to the end of this 
		///     DataItemCollection.
		/// </param> 
		/// <returns>
		/// The position into which the new element was inserted, 
		/// or -1 if the element could not be added.
		/// </returns>
        public int Add(DataItem value)
		{
			// The flag is raised before the add, so the collection stays marked as changed even if
			// List.Add throws.
			this.hasChanged = true;
			return (this.List.Add(value));
		}
		
		/// <summary>
		/// Determines the index of a specific DataItem in this DataItemCollection.
		/// </summary>     
		/// <returns>
		/// The index of value if found in the list; otherwise, -1.
		/// </returns>
        public int IndexOf(DataItem value)
		{
			return this.List.IndexOf(value);
		}
		
		/// <summary>
		/// Inserts a DataItem the specified position within this DataItemCollection.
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
		/// DataItemCollection is read-only.- or -DataItemCollection is a fixed size.
		/// </exception>
        public void Insert(int index, DataItem value)
		{
			this.hasChanged = true;
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific DataItem from this 
		///     DataItemCollection.
		/// </summary>
		/// <param name="value">
		/// The DataItem to remove from this DataItemCollection.
		/// </param>
		/// <exception cref="System.NotSupportedException">
		/// DataItemCollection is read-only.- or -DataItemCollection is a fixed size.
		/// </exception>
        public void Remove(DataItem value)
		{
			this.hasChanged = true;
			this.List.Remove(value);
		}
		
		/// <summary>
		/// Determines whether a specfic DataItem value is in this DataItemCollection.
		/// </summary>    
		/// <returns>
		/// true if value is found in this DataItemCollection; otherwise, false.
		/// </returns>
        public bool Contains(DataItem value)
		{
			return this.List.Contains(value);
		}

        /// <summary>
		/// Reads one <see cref="DataItem"/> from the XML data that is one of the data
        /// items in the data items collection.
		/// </summary>        
		/// <param name="elementType">
		/// A System.String containing the type of the <see cref="DataItem"/>.
		/// </param>
		/// <param name="elementContent">
		/// A System.String containing the content of the <see cref="DataItem"/>.
		/// </param>
        internal void ReadFromXml(string elementType, string elementContent)
		{
			// The new item itself is clean, but Add marks the collection as changed. A reader must
			// clear HasChanged after loading.
			DataItem localDataItem = new DataItem();

			localDataItem.ReadFromXml(elementType, elementContent);

			this.Add(localDataItem);
		}

		/// <summary>
		/// Returns a zero-based index of the <see cref="DataItem"/> with the given
        /// {@link DataItem#Type}.  Search begins at index 0 and continues to Count -
        /// 1.
		/// </summary>
		/// <param name="type">
		/// The  {@link DataItem#Type} to search for
		/// </param>
		/// <returns>
		/// The index of the DataItem with the given type if found in the list; otherwise, -1.
		/// </returns>
        public int GetIndexOfType(string type)
		{
			// The comparison is an exact, case-sensitive string match. With duplicate types, only
			// the first is ever found.
			for (int i = 0; i < this.List.Count; i++)
			{
				if (((DataItem)this.List[i]).Type == type)
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// Copies the elements of the <see cref="DataItemCollection"/> to an <see cref="Array"/> , 
        /// starting at the specified index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the 
        /// elements copied from <see cref="DataItemCollection"/> . 
        /// The <see cref="Array"/> must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        /// <exception cref="NullReferenceException"><paramref name="array"/> is Null</exception>
        public void CopyTo(DataItem[] array, int index)
        {
            //will throw exception for NULL
            //copying stops at the end of the destination array
            for (int count = 0; (count < this.Count) && (((index + count) < array.Length)); count++)
            {
                // Copying stops at the end of the destination, and surplus items are dropped
                // without error. A negative index throws from the array access.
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
            // The weight 2i+1 makes order matter. Items a, b give 2 + h(a)*1 + h(b)*3, which
            // differs from b, a.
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

        #endregion //Collection manipulation       
	}
}
