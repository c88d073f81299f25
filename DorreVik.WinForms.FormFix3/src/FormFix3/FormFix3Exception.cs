using System.ComponentModel;

namespace DorreVik.WinForms.FormFix3
{
	/// <summary>
	/// FormFixException's base exception class.
	/// </summary>
	[System.Serializable]
	public class FormFixException : System.ApplicationException
	{
		/// <summary>
		/// Keeps the enum's default value unless the constructor taking a number is used.
		/// </summary>
		private ErrorNumber errorNumber;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FormFixException()
		{
		}

		/// <summary>
		/// Constructor with error number and message.
		/// </summary>
		/// <param name="number">ErrorNumber enum value.</param>
		/// <param name="message">Additional information on the exception.</param>
		public FormFixException(ErrorNumber number, string message) : base(message)
		{
			this.errorNumber = number;
		}

		/// <summary>
		/// Constructor with message.
		/// </summary>
		/// <param name="message">Additional information on the exception.</param>
		public FormFixException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor with message and inner exception.
		/// </summary>
		/// <param name="message">Additional information on the exception.</param>
		/// <param name="inner">Exception that caused the exception to be created.</param>
		public FormFixException(string message, System.Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// The ErrorNumber enum value. 
		/// </summary>
		public ErrorNumber ErrorNumber
		{
			get
			{
				return this.errorNumber;
			}
		}
		

		/// <summary>
		/// Constructor with serialization information and streaming context.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected FormFixException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) 
			: base(info, context)
		{
			this.errorNumber = (ErrorNumber)info.GetInt32("ErrorNumber");
		}

		/// <summary>
		/// Writes the error number with the exception's other data.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		public override void GetObjectData(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ErrorNumber", (int)this.errorNumber);
		}

		/// <summary>
		/// Always throws and never returns. Only the codes listed below become standard exceptions,
		/// so callers catching FormFixException will not see those cases.
		/// </summary>
		internal static void ThrowErrorInfo(ErrorInfo errorInfo)
		{
			// Cast without a range check, so any number reaches the switch.
			switch ((ErrorNumber)errorInfo.Number)
			{
				case ErrorNumber.NullArgument:
					throw new System.ArgumentNullException(errorInfo.Message);

				case ErrorNumber.ParmRange:
					throw new System.ArgumentOutOfRangeException(errorInfo.Message);
				
				case ErrorNumber.NullImage:
					throw new System.InvalidOperationException(errorInfo.Message);

				case ErrorNumber.BadEnumeration:
					throw new InvalidEnumArgumentException(errorInfo.Message);

				case ErrorNumber.OutOfMemory:
					throw new System.OutOfMemoryException(errorInfo.Message);

				case ErrorNumber.NotInitialized:
					// Ignores the supplied message and uses DisposeException's fixed text. The
					// result still reports ErrorNumber.NotInitialized through its base
					// constructor.
					throw new DisposeException();

				default:
					// Every unmapped code, including values with no named enum member, lands here
					// with its number and message kept, so callers can switch on ErrorNumber.
					throw new FormFixException((ErrorNumber)errorInfo.Number,errorInfo.Message);
			}
		}	
	}

	/// <summary>
	/// FormFixException thrown when accessing a disposed object.
	/// </summary>
	[System.Serializable]
	public class DisposeException : FormFixException
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DisposeException() : 
			base(ErrorNumber.NotInitialized, "This object has been Disposed and can no longer be used.")
		{
		}

		/// <summary>
		/// Constructor with message.
		/// </summary>
		/// <param name="message">Additional information on the exception.</param>
		public DisposeException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor with message and inner exception.
		/// </summary>
		/// <param name="message">Additional information on the exception.</param>
		/// <param name="inner">Exception that caused the exception to be created.</param>
		public DisposeException(string message, System.Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Constructor with serialization information and streaming context.
		/// </summary>
		/// <param name="info">Serialization information.</param>
		/// <param name="context">Streaming context.</param>
		protected DisposeException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) 
			: base(info, context)
		{
		}
	}
}
