/*
 * Wraps one native OMR processor created inside the worker and exposes its settings as properties.
 * Each property forwards to a WorkerImports call and turns a non-success return into an exception
 * through FormFixException.ThrowErrorInfo. The managed Segments layout reaches the worker only
 * when it is pushed across, which AnalyzeField and WriteToStream do first; ReadFromStream pulls
 * the worker's layout back into it afterwards. AnalyzeField runs the native analysis, then builds
 * a fresh OmrFieldResult by reading back from the same native object. Dispose or the finalizer
 * releases the native object, and the finalizer logs when Dispose was skipped.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Text;
using System.ComponentModel;


namespace DorreVik.WinForms.FormFix3
{
    /// <summary>
    /// Summary description for OmrProcessor.
    /// </summary>
    public class OmrProcessor : IDisposable
    {
        internal static Rectangle OMR_PROCESSOR_AREA_DEFAULT = Rectangle.Empty;
        internal const int OMR_PROCESSOR_UNMARKEDBUBBLETHRESHOLD_DEFAULT = 8;
        internal const int OMR_PROCESSOR_MARKEDBUBBLETHRESHOLD_DEFAULT = 25;
        internal static Point OMR_PROCESSOR_ORIGINOFCLIP_DEFAULT = Point.Empty;
        internal const OmrOrientation OMR_PROCESSOR_ORIENTATION_DEFAULT = OmrOrientation.HorizontalSegments;
        internal const OmrBubbleShape OMR_PROCESSOR_BUBBLESHAPE_DEFAULT = OmrBubbleShape.Circle;
        internal const OmrMarkScheme OMR_PROCESSOR_MARKSCHEME_DEFAULT = OmrMarkScheme.SingleMark;
        internal const FormModel OMR_PROCESSOR_FORMMODEL_DEFAULT = null;
        internal const string OMR_PROCESSOR_UNMARKEDSEGMENTRESULT_DEFAULT = " ";
        internal const string OMR_PROCESSOR_MULTIMARKDELIMITER_DEFAULT = ",";
        internal const OmrAnalysisComparisonMethod OMR_PROCESSOR_ANALYSISCOMPARISONMETHOD_DEFAULT = OmrAnalysisComparisonMethod.None;
        internal const OmrMultiSegmentReadDirection OMR_PROCESSOR_MULTISEGMENTREADDIRECTION_DEFAULT = OmrMultiSegmentReadDirection.Normal;

        private readonly FormFix workspace;
        /// <summary>
        /// Worker handle copied from the FormFix workspace; in this class it is only passed to the
        /// native constructor.
        /// </summary>
        private IntPtr m_workerID			= IntPtr.Zero;
        /// <summary>
        /// Handle of the native OMR processor. The properties and methods pass it to every worker
        /// call, and Dispose and the finalizer hand it by reference to
        /// FormFix.DisposeOfSecondaryObject.
        /// </summary>
        private IntPtr m_pObject			= IntPtr.Zero;
        /// <summary>
        /// Managed segment and bubble layout. Edits to it reach the worker only through
        /// SetWorkerSegmentBubbleData, and ReadFromStream replaces its contents with the worker's
        /// layout.
        /// </summary>
        private readonly OmrSegmentModelCollection m_Segments = new OmrSegmentModelCollection();
        /// <summary>
        /// Managed reference cached by the FormModel setter; the getter returns it without asking
        /// the worker, and this class never disposes it.
        /// </summary>
        private FormModel m_formModel		= null;

        /// <summary>
        /// Initializes a new instance of the <see cref="OmrProcessor"/> class.
        /// </summary>
        /// <param name="formFix">The form fix workspace.</param>
        public OmrProcessor(FormFix formFix)
        {
            workspace =formFix;
            m_workerID = formFix.Worker;

            ErrorInfo error = new ErrorInfo();

            // Creates the native processor inside the worker and stores its handle; a failure
            // throws out of the constructor, so the caller never receives a processor whose native
            // creation failed.
            if (WorkerImports.WorkerOMRProcessor_Constructor(m_workerID, out m_pObject, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }
        }

        /// <summary>
        /// Gets or sets the area of the OMR mark processor.
        /// </summary>
        public Rectangle Area
        {
            get 
            {
                ErrorInfo error = new ErrorInfo();
				int iXOrigin = 0;
				int iYOrigin = 0;
				int iWidth = 0;
				int iHeight = 0;

                // The worker reports the area as four separate integers, which are reassembled
                // into a Rectangle; the setter splits a Rectangle into the same four values.
                if (WorkerImports.WorkerOMRProcessor_GetArea(m_pObject, out iXOrigin, out iYOrigin, out iWidth, out iHeight, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                // GC.KeepAlive keeps this wrapper reachable until the native call has returned, so
                // the finalizer cannot release m_pObject while the worker is still using it; most
                // native calls in this class end with the same step.
                GC.KeepAlive(this);

                return new Rectangle(iXOrigin,iYOrigin,iWidth,iHeight); 
            }
            set 
            {
                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetArea(m_pObject, value.X, value.Y, value.Width, value.Height, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the method for comparing the captured image clip with the model form image. 
        /// </summary>
        public OmrAnalysisComparisonMethod AnalysisComparisonMethod
        {
            get
            {
                ErrorInfo error = new ErrorInfo();

                int iAnalysisComparisonMethod = 0;

                if (WorkerImports.WorkerOMRProcessor_GetAnalysisComparisonMethod(m_pObject, out iAnalysisComparisonMethod, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return (OmrAnalysisComparisonMethod)iAnalysisComparisonMethod;
            }
            set
            {
                // Values outside the three defined members, such as an integer cast to the enum,
                // are rejected here before any native call. The other enum setters below follow
                // the same check-then-forward pattern.
                switch (value)
                {
                    case OmrAnalysisComparisonMethod.None:
                    case OmrAnalysisComparisonMethod.CompareClipToFormModel:
                    case OmrAnalysisComparisonMethod.CompareFullImageToFormModel:
                        break;
                    default: 
                        throw new InvalidEnumArgumentException("AnalysisComparisonMethod", (int) value, typeof(OmrAnalysisComparisonMethod));
                }

                ErrorInfo error = new ErrorInfo();

                // The enum crosses to the worker as its underlying integer, and the getter casts
                // the returned integer back without checking it.
                if (WorkerImports.WorkerOMRProcessor_SetAnalysisComparisonMethod (m_pObject, (int)value ,error) !=  (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Gets or sets the origin of the clip.
        /// </summary>
        public Point OriginOfClip
        {
            get
            {
                ErrorInfo error = new ErrorInfo();
				int iOriginOfClipX = 0;
				int iOriginOfClipY = 0;

                if (WorkerImports.WorkerOMRProcessor_GetOriginOfClip(m_pObject, out iOriginOfClipX, out iOriginOfClipY, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return new Point(iOriginOfClipX,iOriginOfClipY);
            }
            set
            {
                ErrorInfo error = new ErrorInfo();
                if (WorkerImports.WorkerOMRProcessor_SetOriginOfClip(m_pObject, value.X, value.Y, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }


    /// <summary>
    /// Gets or sets the model of the original form against which the result image was most recently registered.
    /// </summary>
        public FormModel FormModel
        {
            get
            {
                return m_formModel;
            }
            set
            {
                ErrorInfo error = new ErrorInfo();

                // A null model is sent as IntPtr.Zero; otherwise the model's own native handle is
                // passed, so the worker refers to an object that this class neither owns nor
                // disposes.
                if (WorkerImports.WorkerOMRProcessor_SetFormModel(m_pObject, value == null ? IntPtr.Zero : value.pObject, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                        FormFixException.ThrowErrorInfo(error);
                }
                GC.KeepAlive(this);

                // The cache changes only after the native call succeeds, so a failed set leaves
                // the getter returning the previous model.
                m_formModel = value;
            }
        }


        /// <summary>
        /// Gets or sets the unmarked bubble threshold value.
        /// </summary>
        public int UnmarkedBubbleThreshold
        {
            get
            { 
                ErrorInfo error = new ErrorInfo();

                int iUnmarkedBubbleThreshold = 0;

                // Thresholds travel as plain integers; this class applies no range check to either
                // threshold.
                if (WorkerImports.WorkerOMRProcessor_GetUnmarkedBubbleThreshold(m_pObject, out iUnmarkedBubbleThreshold,error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return iUnmarkedBubbleThreshold;
            }
            set
            {
                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetUnmarkedBubbleThreshold(m_pObject, value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the marked bubble threshold value.
        /// </summary>
        public int MarkedBubbleThreshold
        {
            get
            {
                ErrorInfo error = new ErrorInfo();

                int iMarkedBubbleThreshold = 0;


                if (WorkerImports.WorkerOMRProcessor_GetMarkedBubbleThreshold(m_pObject, out iMarkedBubbleThreshold,error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }
                GC.KeepAlive(this);

                return iMarkedBubbleThreshold;
            }
            set
            {
                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetMarkedBubbleThreshold(m_pObject, value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the unmarked segment result value.
        /// </summary>
        public string UnmarkedSegmentResult
        {
            get
            {
                ErrorInfo error = new ErrorInfo();

                // The buffer is created with FormFix.MAXSTRING capacity and that same size is
                // passed, which tells the worker how many characters it may write into it.
                StringBuilder strUnmarkedSegmentResult = new StringBuilder(FormFix.MAXSTRING);

                if (WorkerImports.WorkerOMRProcessor_GetUnmarkedSegmentResultValue(m_pObject, strUnmarkedSegmentResult, FormFix.MAXSTRING, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return strUnmarkedSegmentResult.ToString();
            }
            set
            {
                ErrorInfo error = new ErrorInfo();

                // The string is passed to the worker as given, with no null or length check on
                // this side.
                if (WorkerImports.WorkerOMRProcessor_SetUnmarkedSegmentResultValue(m_pObject, value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the omr mark processor mark scheme.
        /// </summary>
        public OmrMarkScheme MarkScheme
        {
            get 
            {
                ErrorInfo error = new ErrorInfo();

                int iMarkScheme = 0;

                if (WorkerImports.WorkerOMRProcessor_GetMarkScheme(m_pObject, out iMarkScheme, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return (OmrMarkScheme)iMarkScheme; 
            }
            set 
            {
                // Only SingleMark and MultiMark are accepted. MultiMark also makes
                // OmrFieldResult.FillResult fetch the separate multi-mark values for each segment
                // that has no error.
                switch (value)
                {
                    case OmrMarkScheme.SingleMark:
                    case OmrMarkScheme.MultiMark:
                        break;
                    default: 
                        throw new InvalidEnumArgumentException("MarkScheme", (int) value, typeof(OmrMarkScheme));
                }

                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetMarkScheme(m_pObject, (int)value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the multi-mark delimiter used to separate numbers in the captured string.
        /// </summary>
        public string MultiMarkDelimiter
        {
            get
            {
                ErrorInfo error = new ErrorInfo();

                StringBuilder strMultiMarkDelimiter = new StringBuilder(FormFix.MAXSTRING);

                // Same fixed-capacity buffer pattern as UnmarkedSegmentResult, sized by
                // FormFix.MAXSTRING.
                if (WorkerImports.WorkerOMRProcessor_GetMultiMarkDelimiter(m_pObject, strMultiMarkDelimiter, FormFix.MAXSTRING, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

            return strMultiMarkDelimiter.ToString();
            }
            set
            {
                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetMultiMarkDelimiter(m_pObject, value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the omr mark processor bubble shape.
        /// </summary>
        public OmrBubbleShape BubbleShape
        {
            get 
            {
                ErrorInfo error = new ErrorInfo();

                int iBubbleShape;

                if (WorkerImports.WorkerOMRProcessor_GetBubbleShape(m_pObject, out iBubbleShape, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return (OmrBubbleShape)iBubbleShape; 
            }
            set 
            {
                switch (value)
                {
                    case OmrBubbleShape.Circle:
                    case OmrBubbleShape.Rectangle:
                    case OmrBubbleShape.OpenRectangle:
                        break;
                    default: 
                        throw new InvalidEnumArgumentException("BubbleShape", (int) value, typeof(OmrBubbleShape));
                }

                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetBubbleShape(m_pObject, (int)value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the omr mark processor orientation.
        /// </summary>
        public OmrOrientation Orientation
        {
            get 
            {
                ErrorInfo error = new ErrorInfo();

                int iOrientation;

                if (WorkerImports.WorkerOMRProcessor_GetOrientation(m_pObject, out iOrientation, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return (OmrOrientation)iOrientation; 
            }
            set 
            {
                switch (value)
                {
                    case OmrOrientation.HorizontalSegments:
                    case OmrOrientation.VerticalSegments:
                        break;
                    default: 
                        throw new InvalidEnumArgumentException("Orientation", (int) value, typeof(OmrOrientation));
                }

                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetOrientation(m_pObject, (int)value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets the direction in which segments are read for multi-segment resulting processes.
        /// </summary>
        public OmrMultiSegmentReadDirection MultiSegmentReadDirection
        {
            get
            {
                ErrorInfo error = new ErrorInfo();

                int iMultiSegmentReadDirection = 0;

                // OmrFieldResult.FillResult reads this same setting: Reversed makes it gather
                // segment results from the last segment to the first, so the field text is built
                // in that order.
                if (WorkerImports.WorkerOMRProcessor_GetMultiSegmentReadDirection(m_pObject, out iMultiSegmentReadDirection, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);

                return (OmrMultiSegmentReadDirection)iMultiSegmentReadDirection;
            }
            set
            {
                switch (value)
                {
                    case OmrMultiSegmentReadDirection.Normal:
                    case OmrMultiSegmentReadDirection.Reversed:
                        break;
                    default: 
                        throw new InvalidEnumArgumentException("MultiSegmentReadDirection", (int) value, typeof(OmrMultiSegmentReadDirection));
                }

                ErrorInfo error = new ErrorInfo();

                if (WorkerImports.WorkerOMRProcessor_SetMultiSegmentReadDirection(m_pObject, (int)value, error) != (int)ErrorCodes.ERR_SUCCESS)
                {
                    FormFixException.ThrowErrorInfo(error);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the live collection rather than a copy. Changes made through it apply to the
        /// worker at the next AnalyzeField or WriteToStream call.
        /// </summary>
        public OmrSegmentModelCollection Segments
        {
            get
            {
                return m_Segments;
            }
        }



        // ----------------------- PUBLIC METHODS ------------------------------

        /// <summary>
        /// Processes an OMR field using the current settings of the OmrProcessor and the most recent registration state
        /// </summary>
        /// <param name="formImage">The form image.</param>
        /// <returns></returns>
        public OmrFieldResult AnalyzeField(FormImage formImage)
        {

			// set OMRProcessor segments and bubbles
			SetWorkerSegmentBubbleData();

			// Segments were pushed just above, so the analysis uses the current managed layout.
			// formImage must not be null, because its handle is read directly.
			ErrorInfo error = new ErrorInfo();

            if (WorkerImports.WorkerOMRProcessor_AnalyzeField(m_pObject, formImage.pObject, error) != (int)ErrorCodes.ERR_SUCCESS)
            {
                FormFixException.ThrowErrorInfo(error);
            }

            GC.KeepAlive(this);

            // A new result object is built and filled on each call, so results returned by earlier
            // calls are not changed by later analyses.
            OmrFieldResult omrResult = new OmrFieldResult();
            omrResult.FillResult(m_pObject);

            return omrResult;
        }


        /// <summary>
        /// Restores the state of the OmrProcessor to a state read from a stream previously written by WriteToStream
        /// </summary>
        /// <param name="stream"></param>
		public void ReadFromStream(string stream)
		{
			ErrorInfo error = new ErrorInfo();

			// The string's character count is passed as its length; a null stream throws at
			// stream.Length before the worker is called.
			if (WorkerImports.WorkerOMRProcessor_ReadFromStream(m_pObject, stream, stream.Length, error) != (int)ErrorCodes.ERR_SUCCESS)
			{
				FormFixException.ThrowErrorInfo(error);
			}

			GC.KeepAlive(this);

			// Once the worker has loaded its state, the managed Segments collection is rebuilt
			// from it, which replaces any managed edits made before the read.
			GetWorkerSegmentBubbleData();
		}


		/// <summary>
		/// Writes this instance of the OmrProcessor to a stream
		/// </summary>
		/// <returns></returns>
		public string WriteToStream()
		{
			// set OMRProcessor segments and bubbles
			SetWorkerSegmentBubbleData();

			ErrorInfo error = new ErrorInfo();

			IntPtr pStream;

			// The managed layout was pushed just before this call, so the written state includes
			// the current Segments.
			if (WorkerImports.WorkerOMRProcessor_WriteToStream(m_pObject, out pStream, error) != (int)ErrorCodes.ERR_SUCCESS)
			{
				FormFixException.ThrowErrorInfo(error);
			}

			// The worker returns a pointer to a null-terminated UTF-16 string, which is copied
			// into a managed string here.
			string strStream = Marshal.PtrToStringUni(pStream);

			GC.KeepAlive(this);

			return strStream;
		}


		private void SetWorkerSegmentBubbleData()
		{
			ErrorInfo error = new ErrorInfo();

			// The bubble count is taken from the first segment and applied to every segment. With
			// 3 segments of 10 bubbles each, the worker is told (3, 10) and receives 30 values.
			// Every later segment must hold at least that many bubbles, and any bubbles beyond
			// that count are not sent. An empty collection sends (0, 0) and no values.
			int iNumSegments = m_Segments.Count;
			int iNumSegmentBubbles = 0;
			if (iNumSegments > 0)
				iNumSegmentBubbles = m_Segments[0].Bubbles.Count;

			// Counts are sent before any value; the loop below then writes each bubble value by
			// its segment and bubble index.
			if (WorkerImports.WorkerOMRProcessor_SetNumSegmentsAndNumSegmentBubblesCounts(m_pObject, iNumSegments, iNumSegmentBubbles, error) != (int)ErrorCodes.ERR_SUCCESS)
			{
				FormFixException.ThrowErrorInfo(error);
			}

			// fill in values
			for (int i = 0; i < iNumSegments; i++)
			{
				for (int j = 0; j < iNumSegmentBubbles; j++)
				{
					if (WorkerImports.WorkerOMRProcessor_SetSegmentBubbleValue(m_pObject, i, j, m_Segments[i].Bubbles[j].Value, error) != (int)ErrorCodes.ERR_SUCCESS)
					{
						FormFixException.ThrowErrorInfo(error);
					}
				}
			}

			GC.KeepAlive(this);
		}

		private void GetWorkerSegmentBubbleData()
		{
			ErrorInfo error = new ErrorInfo();

			// Reads the worker's counts and rebuilds the collection with the same bubble count in
			// every segment, mirroring the layout that SetWorkerSegmentBubbleData sends.
			int iNumSegments = 0;

			if (WorkerImports.WorkerOMRProcessor_GetNumSegments(m_pObject, out iNumSegments, error) != (int)ErrorCodes.ERR_SUCCESS)
			{
				FormFixException.ThrowErrorInfo(error);
			}

			int iNumSegmentBubbles = 0;

			if (WorkerImports.WorkerOMRProcessor_GetNumSegmentBubbles(m_pObject, out iNumSegmentBubbles, error) != (int)ErrorCodes.ERR_SUCCESS)
			{
				FormFixException.ThrowErrorInfo(error);
			}

			// Existing segments are dropped before rebuilding. If a later native call throws, the
			// collection holds only the segments completed up to that point.
			m_Segments.Clear();
			for (int i = 0; i < iNumSegments; i++)
			{
				OmrSegmentModel segment = new OmrSegmentModel();

				for (int j = 0; j < iNumSegmentBubbles; j++)
				{
					// Each value is read through a fresh buffer of FormFix.MAXSTRING capacity,
					// with that same size passed to the worker.
					StringBuilder strValue = new StringBuilder(FormFix.MAXSTRING);

					if (WorkerImports.WorkerOMRProcessor_GetSegmentBubbleValue(m_pObject, i, j,strValue,FormFix.MAXSTRING, error) != (int)ErrorCodes.ERR_SUCCESS)
					{
						FormFixException.ThrowErrorInfo(error);
					}

					OmrBubbleModel bubble = new OmrBubbleModel(strValue.ToString());

					// Inserting at the current count appends, so managed indexes match the
					// worker's segment and bubble order.
					segment.Bubbles.Insert(j, bubble);
				}
				m_Segments.Insert(i, segment);

			}

			GC.KeepAlive(this);
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes the specified disposing.
		/// </summary>
		public void Dispose()
		{
            // Releases the native object through the shared FormFix helper, then suppresses
            // finalization so the finalizer's log step cannot run for a disposed processor.
            FormFix.DisposeOfSecondaryObject(ref m_pObject);

			GC.SuppressFinalize(this);
			}

		/// <summary>
		/// Finalizes an instance of the <see cref="OmrProcessor"/> class.
		/// </summary>
		~OmrProcessor()
		{
			// The finalizer runs only when Dispose did not reach GC.SuppressFinalize. If a handle
			// is still held, that is written to the worker's satellite log before the handle is
			// released.
			if (m_pObject != IntPtr.Zero)
			{
				ErrorInfo error = new ErrorInfo();
				WorkerImports.WorkerWriteSatelliteLog (m_pObject, "Object is being finalized, but should have been Disposed.", 0, error);
			}
            FormFix.DisposeOfSecondaryObject(ref m_pObject);

			GC.KeepAlive(this);
        }

		#endregion

	}
}
