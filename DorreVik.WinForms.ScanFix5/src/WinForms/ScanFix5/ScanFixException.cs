using System;
using System.Runtime.Serialization;

namespace DorreVik.WinForms.ScanFix5
{
	/// <summary>
	/// Exception
	/// </summary>
	[Serializable()]
	public class ScanFixException : Exception
	{
		/// <summary>
		///	default constructor
		/// </summary>
		public ScanFixException() : base()
		{}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="errorInfo">the error details</param>
		internal ScanFixException(ErrorInfo errorInfo) : base(errorInfo.Message)
		{
			// Keeps the error number reported by the worker dll, so callers can tell its failures
			// apart by Number.
			errorNumber = errorInfo.Number;
		}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		public ScanFixException(string message) : base(message)
		{
			// -1 marks an exception raised with only a message, not one from the worker.
			errorNumber = -1;
		}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="number"></param>
		public ScanFixException(string message, int number) : base(message)
		{
			errorNumber = number;
		}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerException"></param>
		public ScanFixException(string message, Exception innerException) : base(message, innerException)
		{}

		/// <summary>
		/// exception constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ScanFixException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			errorNumber = info.GetInt32("Number");
		}

		/// <summary>
		/// Writes the error number with the exception's other data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Number", errorNumber);
		}

		/// <summary>
		/// Error number that originated from the worker dll
		/// </summary>
		public int Number
		{
			get
			{
				// Constructors that set no number leave this at the field default of 0, not -1.
				return errorNumber;
			}
		}

		/// <summary>
		/// error number
		/// </summary>
		private int errorNumber;

	}
}
