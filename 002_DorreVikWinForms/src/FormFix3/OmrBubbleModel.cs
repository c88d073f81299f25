namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// A bubble of an OMR segment and the value that marking it reads as.
    /// </summary>
    public class OmrBubbleModel
    {
        private string m_strValue;

        /// <summary>
        /// Creates a bubble that reads as the given value.
        /// </summary>
        public OmrBubbleModel(string value)
        {
            m_strValue = value;
        }

        /// <summary>
        /// Gets or sets the value that marking this bubble reads as.
        /// </summary>
        public string Value
        {
            get
            {
                return m_strValue;
            }
            set
            {
                m_strValue = value;
            }
        }
    }

    /// <summary>
    /// The bubbles of an OMR segment, in order.
    /// </summary>
    public class OmrBubbleModelCollection : System.Collections.CollectionBase
    {
        public OmrBubbleModel this[int index]
        {
            get { return((OmrBubbleModel)List[index]); }
            set { List[index] = value; }
        }

        public int Add(OmrBubbleModel value)
        {
            return(List.Add(value));
        }

        public int IndexOf(OmrBubbleModel value)
        {
            return(List.IndexOf(value));
        }

        public void Insert(int index, OmrBubbleModel value)
        {
            List.Insert(index, value);
        }

        public void Remove(OmrBubbleModel value)
        {
            List.Remove(value);
        }

        public bool Contains(OmrBubbleModel value)
        {
            return(List.Contains(value));
        }

        public void CopyTo(OmrBubbleModel[] array, int index)
        {
            for (int i = 0; (i < this.Count) && (index + i < array.Length); i++)
            {
                array[i + index] = this[i];
            }
        }
    }
}
