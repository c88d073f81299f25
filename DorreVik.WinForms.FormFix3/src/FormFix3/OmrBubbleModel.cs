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
        }

        public int Add(OmrBubbleModel value)
        {
            return(List.Add(value));
        }

        public void Insert(int index, OmrBubbleModel value)
        {
            List.Insert(index, value);
        }
    }
}
