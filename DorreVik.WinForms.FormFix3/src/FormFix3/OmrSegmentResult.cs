using System.Collections.Specialized;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// Summary description for OmrSegmentResult.
    /// </summary>
    public class OmrSegmentResult
    {
        /// <summary>
        /// The values array must not be null; it is copied element by element, so later changes to
        /// it do not affect this result.
        /// </summary>
        internal OmrSegmentResult(string strResult, int iConfidence, string[] arrayMultiMarkValues)
        {
            m_strResult = strResult;
            m_iConfidence = iConfidence;

            for (int i = 0; i < arrayMultiMarkValues.GetLength(0); i++)
            {
                m_collectionMultiMarkValues.Add(arrayMultiMarkValues[i]);
            }
        }

        private string m_strResult; 
        private int m_iConfidence = 0; 

        /// <summary>
        /// Filled by OmrFieldResult after construction, only for segments that read without error.
        /// </summary>
        private readonly OmrBubbleResultCollection  m_collectionBubbles = new OmrBubbleResultCollection();
        /// <summary>
        /// Empty unless the field used the multi-mark scheme and the segment read cleanly.
        /// </summary>
        private readonly StringCollection       m_collectionMultiMarkValues = new StringCollection();
        
        /// <summary>
        /// Gets the OMR segment text.
        /// </summary>
        public string Text
        {
            get
            {
                return m_strResult;
            }
        }
        
        /// <summary>
        /// Gets the OMR segment confidence.
        /// </summary>
        public int Confidence
        {
            get
            {
                return m_iConfidence;
            }
        }

        /// <summary>
        /// Gets the OMR bubbles.
        /// </summary>
        public OmrBubbleResultCollection Bubbles
        {
            get
            {
                return m_collectionBubbles;
            }
        }

        /// <summary>
        /// Gets the OMR MultiMark values.
        /// </summary>
        public StringCollection MultiMarkValues
        {
            get
            {
                return m_collectionMultiMarkValues;
            }
        }
        
    }
}
