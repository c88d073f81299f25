using System.Drawing;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// A bubble as an analysis found it.
    /// </summary>
    public class OmrBubbleResult
    {
        private readonly Rectangle m_Area;
        private readonly int m_iRemovedInk;

        internal OmrBubbleResult(Rectangle area, int removedInk)
        {
            m_Area = area;
            m_iRemovedInk = removedInk;
        }

        /// <summary>
        /// Gets the area of the bubble, in image pixel co-ordinates.
        /// </summary>
        public Rectangle Area
        {
            get
            {
                return m_Area;
            }
        }

        /// <summary>
        /// Gets the ink removed from the bubble.
        /// </summary>
        public int RemovedInk
        {
            get
            {
                return m_iRemovedInk;
            }
        }
    }

    /// <summary>
    /// The bubbles of an analyzed segment, in order.
    /// </summary>
    public class OmrBubbleResultCollection : System.Collections.CollectionBase
    {
        public OmrBubbleResult this[int index]
        {
            get { return((OmrBubbleResult)List[index]); }
        }

        public int Add(OmrBubbleResult value)
        {
            return(List.Add(value));
        }
    }
}
