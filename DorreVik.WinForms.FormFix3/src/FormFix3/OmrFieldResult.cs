using System;
using System.Drawing;
using System.Text;

namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// Summary description for OmrFieldResult.
    /// </summary>
    public class OmrFieldResult
    {

        /// <summary>
        /// Filled in segment order by FillResult, so with a reversed read direction the last
        /// segment of the field comes first.
        /// </summary>
        private readonly OmrSegmentResultCollection m_Segments = new OmrSegmentResultCollection();

        ///<summary>
        ///Gets the Rectangle indicating the area on the image that was analyzed for this field, in image pixel co-ordinates.
        ///</summary>
        private Rectangle m_Area;

        /// <summary>
        /// Gathers the text of every segment that read without error, in the order the segments are
        /// visited; failed segments add nothing.
        /// </summary>
        private StringBuilder m_strFieldResult = new StringBuilder();

        /// <summary>
        /// Gets the string result of this OMR field.
        /// </summary>
        public string Text
        {
            get
            {
                return m_strFieldResult.ToString();
            }
        }

        /// <summary>
        /// Holds a running sum of segment confidences until FillResult divides it by the segment
        /// count, so it is an average only after FillResult returns.
        /// </summary>
        private int m_iAveragedFieldConfidence;

        /// <summary>
        /// Counts segments whose read reported an error; such segments are still added to Segments
        /// but leave no text and no bubbles.
        /// </summary>
        private int m_iFieldSegmentErrors;

        /// <summary>
        /// Gets the Confidence value of this field, averaged over its segments.
        /// </summary>
        public int Confidence
        {
            get
            {
                return m_iAveragedFieldConfidence;
            }
        }


        /// <summary>
        /// Gets the collection of OmrSegmentResult objects defining the results and confidence reported for each segment of this field.
        /// </summary>
        public OmrSegmentResultCollection Segments
        {
            get
            {
                return m_Segments;
            }
        }

        // ---------------------------- INTERNAL METHODS ----------------------------

        internal void FillResult(IntPtr pObject)
        {

            // get field result area
            int iXOrigin = 0;
            int iYOrigin = 0;
            int iWidth = 0;
            int iHeight = 0;

            // One ErrorInfo is reused by every native call below; each failure throws at once, so
            // the result may be left partly filled.
            ErrorInfo error = new ErrorInfo();

            if (WorkerImports.WorkerOMRProcessor_GetFieldResultArea(pObject, out iXOrigin, out iYOrigin, out iWidth, out iHeight, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            m_Area.X = iXOrigin;
            m_Area.Y = iYOrigin;
            m_Area.Width = iWidth;
            m_Area.Height = iHeight;

            // get mark scheme

            bool bMultiMark = false;
            int iMarkScheme;

            if (WorkerImports.WorkerOMRProcessor_GetMarkScheme(pObject, out iMarkScheme, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            if ((OmrMarkScheme)iMarkScheme == OmrMarkScheme.MultiMark)
            {
                bMultiMark = true;
            }

            // get segment read direction

            bool bReverse = false;
            int iReadDirection;

            if (WorkerImports.WorkerOMRProcessor_GetMultiSegmentReadDirection(pObject, out iReadDirection, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            // Only Reversed flips the walk; any other value read back is treated as Normal.
            if ((OmrMultiSegmentReadDirection)iReadDirection == OmrMultiSegmentReadDirection.Reversed)
            {
                bReverse = true;
            }

            // get number of segments in field

            int iNumFieldSegments = 0;

            if (WorkerImports.WorkerOMRProcessor_GetNumSegments(pObject, out iNumFieldSegments, error) !=  (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            // get number of bubbles in each segment

            int iNumSegmentBubbles = 0;

            if (WorkerImports.WorkerOMRProcessor_GetNumSegmentBubbles(pObject, out iNumSegmentBubbles, error) !=  (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            // Reused for every segment, so each native call must overwrite it in full; a failed
            // segment's Text is whatever that call left in it.
            StringBuilder strSegmentResult = new StringBuilder(FormFix.MAXSTRING);

            // for each segment in the Field, get the result and confidence

            int i = bReverse ? iNumFieldSegments - 1 : 0;

            while (i >= 0 && i < iNumFieldSegments)
            {
                // Stays empty unless the segment read cleanly under the multi-mark scheme with at
                // least one value, so MultiMarkValues is never null.
                string[] strValues = new string[0];
                int iConfidence = 0;
                int iError = 0;

                if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentResult(pObject, i, strSegmentResult, FormFix.MAXSTRING, out iConfidence, out iError, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                // if no error - put result in result accumulator and get multi-mark values (if in multi-mark scheme)
                // otherwise, omit from result accumulator and leave multi-mark collection empty

                if (iError == WorkerImports.OMR_NO_SEGMENT_ERROR)
                {
                    // add to field result
                    m_strFieldResult.Append(strSegmentResult);

                    if (bMultiMark)
                    {
                        int iNumMultiMarkResults = 0;
                        int iMultiMarkError = 0;

                        if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount(pObject, i, out iNumMultiMarkResults, out iMultiMarkError, error) != (int)ErrorCodes.ERR_SUCCESS)
                        {
                            FormFixException.ThrowErrorInfo(error);
                        }

                        if (iNumMultiMarkResults > 0)
                        {
                            strValues = new String[iNumMultiMarkResults];

                            for (int j = 0; j < iNumMultiMarkResults; j++)
                            {
                                StringBuilder strMultiMark = new StringBuilder(FormFix.MAXSTRING);

                                if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentMultiMarkResult(pObject, i, j, strMultiMark, FormFix.MAXSTRING, out iMultiMarkError, error) != (int)ErrorCodes.ERR_SUCCESS)
                                {
                                    FormFixException.ThrowErrorInfo(error);
                                }

                                strValues[j] = strMultiMark.ToString();
                            }
                        }
                    }
                }

                // Built after the multi-mark values are read because the constructor copies them;
                // it is created even for failed segments.
                OmrSegmentResult segment = new OmrSegmentResult(strSegmentResult.ToString(),iConfidence,strValues);

                if (iError == WorkerImports.OMR_NO_SEGMENT_ERROR)
                {
                    // Every segment is given the same bubble count, read once for the whole field.
                    for (int j = 0; j < iNumSegmentBubbles; j++)
                    {
                        iXOrigin = iYOrigin = iWidth = iHeight = 0;

                        if (WorkerImports.WorkerOMRProcessor_GetSegmentBubbleResultArea(pObject, i, j, out iXOrigin, out iYOrigin, out iWidth, out iHeight, error) != (int)ErrorCodes.ERR_SUCCESS)
                        {
                            FormFixException.ThrowErrorInfo(error);
                        }

                        // OmrBubbleResult(rectArea, removedInk)
                        OmrBubbleResult bubble = new OmrBubbleResult(new Rectangle(iXOrigin, iYOrigin, iWidth, iHeight),0);

                        segment.Bubbles.Add(bubble);
                    }
                    // add to field average confidence
                    m_iAveragedFieldConfidence +=  iConfidence;
                }
                else
                {
                    m_iFieldSegmentErrors++;

                }

                m_Segments.Add(segment);


                if (bReverse == true)
                    i--;
                else
                    i++;
            }


            // Guards the division; with no segments Confidence stays zero.
            if (iNumFieldSegments > 0)
            {
                // Divides by all segments, failed ones included, so errors lower the average.
                // Example: confidences 80 and 60 with a third segment failing give 140 / 3 = 46
                // after integer division.
                m_iAveragedFieldConfidence /= iNumFieldSegments;
            }

            // Keeps this object reachable until the native calls above have finished.
            GC.KeepAlive(this);

        }

    }
}
