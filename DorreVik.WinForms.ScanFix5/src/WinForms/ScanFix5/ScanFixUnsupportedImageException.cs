using System;

using System.Runtime.Serialization;

namespace DorreVik.WinForms.ScanFix5
{
	/// <summary>
	/// Exception
	/// </summary>
	[Serializable()]
	public class ScanFixUnsupportedImageException : ScanFixException
	{
		/// <summary>
		///	default constructor
		/// </summary>
		public ScanFixUnsupportedImageException() : base()
		{}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="errorInfo">the error details</param>
		internal ScanFixUnsupportedImageException(ErrorInfo errorInfo) : base(errorInfo)
		{}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		public ScanFixUnsupportedImageException(string message) : base(message)
		{
		}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="number"></param>
		public ScanFixUnsupportedImageException(string message, int number) : base(message, number)
		{
		}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public ScanFixUnsupportedImageException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ScanFixUnsupportedImageException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
