using System;
using System.Collections;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// Summary description for OmrSegmentModelCollection.
    /// </summary>

    public class OmrSegmentModelCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OmrSegmentModelCollection"/> class.
        /// </summary>
        public OmrSegmentModelCollection()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="OmrSegmentModel"/> at the specified index.
        /// </summary>
        /// <value></value>
        public OmrSegmentModel this[int index]
        {
            get { return((OmrSegmentModel)List[index]); }
            set { List[index] = value; }
        }

        /// <summary>
        /// Adds the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public int Add(OmrSegmentModel value)
        {
            return(List.Add(value));
        }

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public int IndexOf(OmrSegmentModel value)
        {
            return(List.IndexOf(value));
        }
        /// <summary>
        /// Insert the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void Insert(int index, OmrSegmentModel value)
        {
            // Index may equal Count to append; larger indices throw.
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Remove(OmrSegmentModel value)
        {
            List.Remove(value);
        }

        
        /// <summary>
        /// Determines whether the specified value contains value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if the specified value contains value; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(OmrSegmentModel value)
        {
            return(List.Contains(value));
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        public void CopyTo(OmrSegmentModel[] array, int index)
        {
            // Copies only as many items as fit; items beyond the array's end are skipped without
            // error.
            for (int i = 0; (i < this.Count) && (index + i < array.Length); i++)
            {
                array[i + index] = this[i];
            }
        }

    }
}
