/*
 * Defines a family of serializable exceptions rooted at SmartZoneException, which adds an integer
 * error number to the message and inner exception that ApplicationException already carries. Each
 * sealed subtype only forwards its constructors to the matching base constructor, so the subtypes
 * differ by type alone. Callers can catch one kind, or catch SmartZoneException to take them all.
 * The number travels through serialization under the key "Number": GetObjectData writes it after
 * the base state and the protected constructor reads it back, so both sides must keep that key in
 * step.
 */
using System;
using System.Runtime.Serialization;

namespace DorreVik.WinForms.SmartZone1 {

	[Serializable]
	public class SmartZoneException : ApplicationException
	{
		/// <summary>
		/// Backs Number; it stays 0 for every constructor that takes no errorNumber, so a 0 cannot
		/// be told apart from a number never set.
		/// </summary>
		private int localErrorNumber;
		public SmartZoneException() {}
		public SmartZoneException(int errorNumber)
		{
			localErrorNumber = errorNumber;
		}
		public SmartZoneException(string message) : base(message){}
		public SmartZoneException (int errorNumber, string message) : base (message)
		{
			localErrorNumber = errorNumber;
		}
		/// <summary>
		/// No overload pairs an error number with an inner exception, so wrapping another exception
		/// always leaves Number at 0.
		/// </summary>
		public SmartZoneException (string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Protected so each subtype can chain to it. The base state and the error number that
		/// GetObjectData wrote are rebuilt here.
		/// </summary>
		protected SmartZoneException (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// GetInt32 throws a SerializationException if the stored data has no "Number" entry,
			// so data written without that key cannot be read back into any of these types.
			localErrorNumber = info.GetInt32("Number");
		}
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// The base call stores message, inner exception and stack data first; the number is
			// then added beside them under the same key the serialization constructor reads.
			base.GetObjectData(info, context);
			info.AddValue("Number", localErrorNumber);
		}

		/// <summary>
		/// Read-only, with no setter, so the number is fixed once the exception is constructed or
		/// deserialized.
		/// </summary>
		public int Number
		{
			get
			{
				return localErrorNumber;
			}
		}
	}

	/// <summary>
	/// Inside this namespace the simple name OutOfMemoryException resolves to this type and not to
	/// System.OutOfMemoryException, so a catch for the system type does not catch this one, and the
	/// reverse holds too.
	/// </summary>
	[Serializable]
	public sealed class OutOfMemoryException : SmartZoneException
	{
		public OutOfMemoryException() {}
		public OutOfMemoryException(int errorNumber) : base(errorNumber){}
		public OutOfMemoryException(string message) : base(message){}
		public OutOfMemoryException(int errorNumber, string message) : base (errorNumber, message) {}
		public OutOfMemoryException (string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Private because the class is sealed; the serialization machinery reaches it by
		/// reflection, and Number is restored by the base constructor it chains to.
		/// </summary>
		private OutOfMemoryException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public sealed class InvalidParameterException : SmartZoneException
	{
		public InvalidParameterException() {}
		public InvalidParameterException(int errorNumber) : base(errorNumber){}
		public InvalidParameterException(string message) : base(message){}
		public InvalidParameterException(int errorNumber, string message) : base (errorNumber, message) {}
		public InvalidParameterException (string message, Exception innerException) : base(message, innerException) {}
		private InvalidParameterException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public sealed class ParameterOutOfRangeException : SmartZoneException
	{
		public ParameterOutOfRangeException() {}
		public ParameterOutOfRangeException(int errorNumber) : base(errorNumber){}
		public ParameterOutOfRangeException(string message) : base(message) {}
		public ParameterOutOfRangeException(int errorNumber, string message) : base (errorNumber, message) {}
		public ParameterOutOfRangeException (string message, Exception innerException) : base(message, innerException) {}
		private ParameterOutOfRangeException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public sealed class InvalidBitmapException : SmartZoneException
	{
		public InvalidBitmapException() {}
		public InvalidBitmapException(int errorNumber) : base(errorNumber){}
		public InvalidBitmapException(string message) : base(message){}
		public InvalidBitmapException(int errorNumber, string message) : base (errorNumber, message) {}
		public InvalidBitmapException (string message, Exception innerException) : base(message, innerException) {}
		private InvalidBitmapException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	
	[Serializable]
	public sealed class UnableReadBitmapException : SmartZoneException
	{
		public UnableReadBitmapException() {}
		public UnableReadBitmapException(int errorNumber) : base(errorNumber){}
		public UnableReadBitmapException(string message) : base(message){}
		public UnableReadBitmapException(int errorNumber, string message) : base (errorNumber, message) {}
		public UnableReadBitmapException (string message, Exception innerException) : base(message, innerException) {}
		private UnableReadBitmapException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// For example, new InvalidIndexException(7, "x") gives Number 7 and Message "x", while new
	/// InvalidIndexException("x") gives Number 0 with the same message.
	/// </summary>
	[Serializable]
	public sealed class InvalidIndexException : SmartZoneException
	{
		public InvalidIndexException() {}
		public InvalidIndexException(int errorNumber) : base(errorNumber){}
		public InvalidIndexException(string message) : base(message){}
		public InvalidIndexException(int errorNumber, string message) : base (errorNumber, message) {}
		public InvalidIndexException (string message, Exception innerException) : base(message, innerException) {}
		private InvalidIndexException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	[Serializable]
	public sealed class InvalidLicenseException : SmartZoneException
	{
		public InvalidLicenseException() {}
		public InvalidLicenseException(int errorNumber) : base(errorNumber){}
		public InvalidLicenseException(string message) : base(message) {}
		public InvalidLicenseException(int errorNumber, string message) : base (errorNumber, message) {}
		public InvalidLicenseException (string message, Exception innerException) : base(message, innerException) {}
		private InvalidLicenseException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	
	/// <summary>
	/// Derives from ApplicationException through SmartZoneException and not from
	/// System.TimeoutException, so handlers written for that system type will not catch it.
	/// </summary>
	[Serializable]
	public sealed class TimeoutErrorException : SmartZoneException
	{
		public TimeoutErrorException() {}
		public TimeoutErrorException(int errorNumber) : base(errorNumber){}
		public TimeoutErrorException(string message) : base(message) {}
		public TimeoutErrorException(int errorNumber, string message) : base (errorNumber, message) {}
		public TimeoutErrorException (string message, Exception innerException) : base(message, innerException) {}
		private TimeoutErrorException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	
	[Serializable]
	public sealed class ImageNotAvailableException : SmartZoneException
	{
		public ImageNotAvailableException() {}
		public ImageNotAvailableException(int errorNumber) : base(errorNumber){}
		public ImageNotAvailableException(string message) : base(message) {}
		public ImageNotAvailableException(int errorNumber, string message) : base (errorNumber, message) {}
		public ImageNotAvailableException (string message, Exception innerException) : base(message, innerException) {}
		private ImageNotAvailableException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	
	[Serializable]
	public sealed class InternalErrorException : SmartZoneException
	{
		public InternalErrorException() {}
		public InternalErrorException(int errorNumber) : base(errorNumber){}
		public InternalErrorException(string message) : base(message) {}
		public InternalErrorException(int errorNumber, string message) : base (errorNumber, message) {}
		public InternalErrorException (string message, Exception innerException) : base(message, innerException) {}
		private InternalErrorException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	
	/// <summary>
	/// Like every subtype here it declares no state of its own; Number, Message and InnerException
	/// all come from SmartZoneException and its base.
	/// </summary>
	[Serializable]
	public sealed class InvalidAreaException : SmartZoneException
	{
		public InvalidAreaException() {}
		public InvalidAreaException(int errorNumber) : base(errorNumber){}
		public InvalidAreaException(string message) : base(message) {}
		public InvalidAreaException(int errorNumber, string message) : base (errorNumber, message) {}
		public InvalidAreaException (string message, Exception innerException) : base(message, innerException) {}
		private InvalidAreaException (SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
