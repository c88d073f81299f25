/*
 * A typed list of OmrSegmentResult built on CollectionBase; each member forwards to the inner
 * List, and the indexer casts on read.
 */
using System;

namespace DorreVik.WinForms.FormFix3
{
	/// <summary>
	/// Summary description for OmrSegmentResultCollection.
	/// </summary>
	public class OmrSegmentResultCollection : System.Collections.CollectionBase
	{
        public OmrSegmentResultCollection()
        {
        }

        public OmrSegmentResult this[int index]
        {
            get { return((OmrSegmentResult)List[index]); }
            set { List[index] = value; }
        }
        public int Add(OmrSegmentResult value)
        {
            return(List.Add(value));
        }
        public int IndexOf(OmrSegmentResult value)
        {
            return(List.IndexOf(value));
        }
        public void Insert(int index, OmrSegmentResult value)
        {
            List.Insert(index, value);
        }
        public void Remove(OmrSegmentResult value)
        {
            List.Remove(value);
        }
        public bool Contains(OmrSegmentResult value)
        {
            return(List.Contains(value));
        }
        public void CopyTo(OmrSegmentResult[] array, int index)
        {
            // Copying stops at whichever ends first, the collection or the array. For example, 5
            // items copied into a length-4 array at index 2 fill slots 2 and 3 with items 0 and 1,
            // and the rest are skipped without error.
            for (int i = 0; (i < this.Count) && (index + i < array.Length); i++)
            {
                array[i + index] = this[i];
            }
        }
	}
}
