namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// Summary description for OmrSegmentModel.
    /// </summary>
    public class OmrSegmentModel
    {
        /// <summary>
        /// Created once and never replaced, so callers may hold the reference.
        /// </summary>
        private readonly OmrBubbleModelCollection m_Bubbles = new OmrBubbleModelCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="OmrSegmentModel"/> class.
        /// </summary>
        public OmrSegmentModel()
        {

        }

        /// <summary>
        /// Gets the collection of bubbles indicating the predicted bubbles of a segment.
        /// </summary>
        public OmrBubbleModelCollection Bubbles
        {
            get
            {
                return m_Bubbles;
            }
        }

    }
}
