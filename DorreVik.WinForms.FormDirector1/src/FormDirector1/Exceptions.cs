/*
 * Defines the exceptions this library throws, in two families. Five sealed types derive from
 * FormDirectorException and share its error number, which survives binary serialization through
 * the "Number" entry. The rest derive directly from System.ApplicationException: four unsealed
 * ones keep a number field of their own, and the remaining sealed ones carry only a message and an
 * optional inner exception. Every type offers the same five public constructors plus a
 * serialization constructor, so a throw site can switch types without changing its arguments. A
 * catch on FormDirectorException therefore sees only InvalidBitmapException and the four types
 * declared right after it, not read, file, path or other image errors.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace DorreVik.WinForms.FormDirector1 {
	#region FormDirectorException

	/// <summary>
	/// This is the base exception for FormDirector1
	/// </summary>
	[Serializable]
	public class FormDirectorException : System.ApplicationException {
		/// <summary>
		/// Error number shared by every subclass; it stays 0 unless a constructor taking
		/// errorNumber is used.
		/// </summary>
		private int localErrorNumber;
		
		/// <summary>
		/// The constructors without an errorNumber parameter, including the message plus
		/// inner-exception one, leave Number at its default of 0.
		/// </summary>
		public FormDirectorException() : base() {}
		/// <summary>
		/// Example: new FormDirectorException(7).Number returns 7, while Message falls back to the
		/// default text the base Exception supplies.
		/// </summary>
		public FormDirectorException(int errorNumber) : base() {
			localErrorNumber = errorNumber;
		}
		public FormDirectorException(String message) : base(message) {}
		public FormDirectorException(int errorNumber, String message) : base(message) {
			localErrorNumber = errorNumber;
		}
		/// <summary>
		/// No overload takes both an error number and an inner exception, so wrapping a caught
		/// exception always yields Number 0.
		/// </summary>
		public FormDirectorException(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Restores the base Exception state and the error number that GetObjectData wrote. The
		/// constructor is protected so derived types can chain to it.
		/// </summary>
		protected FormDirectorException(SerializationInfo info, StreamingContext context) : base(info, context) {
			localErrorNumber = info.GetInt32("Number");
		}
		/// <summary>
		/// Writes the base Exception state first, then the number under "Number". The key must
		/// match the GetInt32 call in the protected constructor, or deserialization fails because
		/// the entry is missing.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("Number", localErrorNumber);
		}

		/// <summary>
		/// Read-only; the number can only be set through a constructor or restored from serialized
		/// data.
		/// </summary>
		public int Number {
			get {
				return localErrorNumber;
			}
		}
	}
	#endregion

	#region OutOfMemoryException

	/// <summary>
	/// Out of memory exception.
	/// </summary>
	[Serializable]
	public sealed class OutOfMemoryException : FormDirectorException {
		
		/// <summary>
		/// Inside this namespace the simple name OutOfMemoryException binds to this class, not
		/// System.OutOfMemoryException, so code here that wants the runtime type must use its full
		/// name. Catching this class also does not catch the runtime's out-of-memory exception.
		/// </summary>
		public OutOfMemoryException() : base() {}
		public OutOfMemoryException(int errorNumber) : base(errorNumber) {}
		public OutOfMemoryException(String message) : base(message) {}
		public OutOfMemoryException(int errorNumber, String message) : base(errorNumber, message) {}
		public OutOfMemoryException(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Private because the class is sealed. It chains to the protected base constructor, which
		/// restores the number, and there is no override of GetObjectData because this class adds
		/// no state.
		/// </summary>
		private OutOfMemoryException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InvalidParameterException

	/// <summary>
	/// Invalid parameter exception.
	/// </summary>
	[Serializable]
	public sealed class InvalidParameterException : FormDirectorException {
		
		/// <summary>
		/// Passes errorNumber to the base class, so Number on an InvalidParameterException reports
		/// what the throw site gave, for example 3 from new InvalidParameterException(3, "x").
		/// </summary>
		public InvalidParameterException() : base() {}
		public InvalidParameterException(int errorNumber) : base(errorNumber) {}
		public InvalidParameterException(String message) : base(message) {}
		public InvalidParameterException(int errorNumber, String message) : base(errorNumber, message) {}
		public InvalidParameterException(string message, Exception innerException) : base(message, innerException) {}
		private InvalidParameterException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InvalidLicenseException

	/// <summary>
	/// Error in licensing or license not found.
	/// </summary>
	[Serializable]
	public sealed class InvalidLicenseException : FormDirectorException {
		
		/// <summary>
		/// Being a FormDirectorException, it is caught by handlers for the base type along with the
		/// other library errors.
		/// </summary>
		public InvalidLicenseException() : base() {}
		public InvalidLicenseException(int errorNumber) : base(errorNumber) {}
		public InvalidLicenseException(String message) : base(message) {}
		public InvalidLicenseException(int errorNumber, String message) : base(errorNumber, message) {}
		public InvalidLicenseException(string message, Exception innerException) : base(message, innerException) {}
		private InvalidLicenseException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InternalErrorException

	/// <summary>
	/// Some generic inernal error.
	/// </summary>
	[Serializable]
	public sealed class InternalErrorException : FormDirectorException {
		
		/// <summary>
		/// Same constructor set as the other FormDirectorException subclasses; the number is stored
		/// in and read from the base class.
		/// </summary>
		public InternalErrorException() : base() {}
		public InternalErrorException(int errorNumber) : base(errorNumber) {}
		public InternalErrorException(String message) : base(message) {}
		public InternalErrorException(int errorNumber, String message) : base(errorNumber, message) {}
		public InternalErrorException(string message, Exception innerException) : base(message, innerException) {}
		private InternalErrorException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region FormSetReadException

	/// <summary>
	/// Error while reading a form set.
	/// </summary>
	[Serializable]
	public class FormSetReadException : System.ApplicationException {
		/// <summary>
		/// Its own number field, unrelated to FormDirectorException.Number, because this class
		/// derives directly from ApplicationException.
		/// </summary>
		private int localErrorNumber;
		
		public FormSetReadException() : base() {}
		public FormSetReadException(int errorNumber) : base() {
			localErrorNumber = errorNumber;
		}
		public FormSetReadException(String message) : base(message) {}
		public FormSetReadException(int errorNumber, String message) : base(message) {
			localErrorNumber = errorNumber;
		}
		public FormSetReadException(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Protected so that subclasses can chain their own serialization constructors to it.
		/// </summary>
		protected FormSetReadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		
		/// <summary>
		/// Returns 0 when the exception was built without an errorNumber argument.
		/// </summary>
		public int Number {
			get {
				return localErrorNumber;
			}
		}
	}
	#endregion

	#region FormDefinitionReadException

	/// <summary>
	/// Error while reading a form definition.
	/// </summary>
	[Serializable]
	public class FormDefinitionReadException : System.ApplicationException {
		/// <summary>
		/// Kept separately in each read exception; code that needs the number must catch this exact
		/// type, since no common base exposes it.
		/// </summary>
		private int localErrorNumber;
		
		public FormDefinitionReadException() : base() {}
		public FormDefinitionReadException(int errorNumber) : base() {
			localErrorNumber = errorNumber;
		}
		public FormDefinitionReadException(String message) : base(message) {}
		public FormDefinitionReadException(int errorNumber, String message) : base(message) {
			localErrorNumber = errorNumber;
		}
		public FormDefinitionReadException(string message, Exception innerException) : base(message, innerException) {}
		protected FormDefinitionReadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		
		public int Number {
			get {
				return localErrorNumber;
			}
		}
	}
	#endregion

	#region GeneralReadException

	/// <summary>
	/// General read error.
	/// </summary>
	[Serializable]
	public class GeneralReadException : System.ApplicationException {
		/// <summary>
		/// Same layout as FormSetReadException and FormDefinitionReadException, but the three share
		/// no base beyond ApplicationException, so one catch clause cannot handle them all short of
		/// catching ApplicationException.
		/// </summary>
		private int localErrorNumber;
		
		public GeneralReadException() : base() {}
		public GeneralReadException(int errorNumber) : base() {
			localErrorNumber = errorNumber;
		}
		public GeneralReadException(String message) : base(message) {}
		public GeneralReadException(int errorNumber, String message) : base(message) {
			localErrorNumber = errorNumber;
		}
		public GeneralReadException(string message, Exception innerException) : base(message, innerException) {}
		protected GeneralReadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		
		public int Number {
			get {
				return localErrorNumber;
			}
		}
	}
	#endregion


	#region PathNotFoundException

	/// <summary>
	/// Path not found exception.
	/// </summary>
	[Serializable]
	public sealed class PathNotFoundException : System.ApplicationException {
		
		/// <summary>
		/// Has no Number property, so a handler can read only Message and InnerException.
		/// </summary>
		public PathNotFoundException() : base() {}
		public PathNotFoundException(int errorNumber) : base() {}
		public PathNotFoundException(String message) : base(message) {}
		public PathNotFoundException(int errorNumber, String message) : base(message) {}
		public PathNotFoundException(string message, Exception innerException) : base(message, innerException) {}
		private PathNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region FileAlreadyLockedException

	/// <summary>
	/// File already locked exception.
	/// </summary>
	[Serializable]
	public sealed class FileAlreadyLockedException : System.ApplicationException {
		
		/// <summary>
		/// Sealed and derived from ApplicationException; a catch on FormDirectorException does not
		/// see it.
		/// </summary>
		public FileAlreadyLockedException() : base() {}
		public FileAlreadyLockedException(int errorNumber) : base() {}
		public FileAlreadyLockedException(String message) : base(message) {}
		public FileAlreadyLockedException(int errorNumber, String message) : base(message) {}
		public FileAlreadyLockedException(string message, Exception innerException) : base(message, innerException) {}
		private FileAlreadyLockedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region FileNotLockedException

	/// <summary>
	/// File not locked exception.
	/// </summary>
	[Serializable]
	public sealed class FileNotLockedException : System.ApplicationException {
		
		/// <summary>
		/// Same constructor set as FileAlreadyLockedException, so either can be thrown with
		/// identical arguments.
		/// </summary>
		public FileNotLockedException() : base() {}
		public FileNotLockedException(int errorNumber) : base() {}
		public FileNotLockedException(String message) : base(message) {}
		public FileNotLockedException(int errorNumber, String message) : base(message) {}
		public FileNotLockedException(string message, Exception innerException) : base(message, innerException) {}
		private FileNotLockedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InvalidFilenameException

	/// <summary>
	/// Invalid filename exception.
	/// </summary>
	[Serializable]
	public sealed class InvalidFilenameException : System.ApplicationException {
		
		/// <summary>
		/// Like the other file and path exceptions, it exposes no error number.
		/// </summary>
		public InvalidFilenameException() : base() {}
		public InvalidFilenameException(int errorNumber) : base() {}
		public InvalidFilenameException(String message) : base(message) {}
		public InvalidFilenameException(int errorNumber, String message) : base(message) {}
		public InvalidFilenameException(string message, Exception innerException) : base(message, innerException) {}
		private InvalidFilenameException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InvalidFileFormatException

	/// <summary>
	/// Invalid file format exception.
	/// </summary>
	[Serializable]
	public sealed class InvalidFileFormatException : System.ApplicationException {
		
		/// <summary>
		/// Holds only a message and an optional inner exception, for example the exception raised
		/// while parsing.
		/// </summary>
		public InvalidFileFormatException() : base() {}
		public InvalidFileFormatException(int errorNumber) : base() {}
		public InvalidFileFormatException(String message) : base(message) {}
		public InvalidFileFormatException(int errorNumber, String message) : base(message) {}
		public InvalidFileFormatException(string message, Exception innerException) : base(message, innerException) {}
		private InvalidFileFormatException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region PicToolsException

	/// <summary>
	/// Base exception for image tool errors.
	/// </summary>
	[Serializable]
	public class PicToolsException : System.ApplicationException {
		/// <summary>
		/// Number field for image tool errors, independent of FormDirectorException.Number.
		/// </summary>
		private int localErrorNumber;
		
		public PicToolsException() : base() {}
		public PicToolsException(int errorNumber) : base() {
			localErrorNumber = errorNumber;
		}
		public PicToolsException(String message) : base(message) {}
		public PicToolsException(int errorNumber, String message) : base(message) {
			localErrorNumber = errorNumber;
		}
		public PicToolsException(string message, Exception innerException) : base(message, innerException) {}
		/// <summary>
		/// Protected and the class is unsealed, so derived image exceptions can chain to this
		/// constructor.
		/// </summary>
		protected PicToolsException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		
		public int Number {
			get {
				return localErrorNumber;
			}
		}
	}
	#endregion

	#region ImageNullException

	/// <summary>
	/// Image Null exception.
	/// </summary>
	[Serializable]
	public sealed class ImageNullException : System.ApplicationException {
		
		/// <summary>
		/// Derives from ApplicationException rather than PicToolsException, so a catch on
		/// PicToolsException does not see it.
		/// </summary>
		public ImageNullException() : base() {}
		public ImageNullException(int errorNumber) : base() {}
		public ImageNullException(String message) : base(message) {}
		public ImageNullException(int errorNumber, String message) : base(message) {}
		public ImageNullException(string message, Exception innerException) : base(message, innerException) {}
		private ImageNullException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region ZeroDataLengthException

	/// <summary>
	/// The data length is 0.
	/// </summary>
	[Serializable]
	public sealed class ZeroDataLengthException : System.ApplicationException {
		
		/// <summary>
		/// Also derives directly from ApplicationException, outside both numbered families.
		/// </summary>
		public ZeroDataLengthException() : base() {}
		public ZeroDataLengthException(int errorNumber) : base() {}
		public ZeroDataLengthException(String message) : base(message) {}
		public ZeroDataLengthException(int errorNumber, String message) : base(message) {}
		public ZeroDataLengthException(string message, Exception innerException) : base(message, innerException) {}
		private ZeroDataLengthException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region InvalidBitmapException

	/// <summary>
	/// The bitmap is invalid
	/// </summary>
	[Serializable]
	public sealed class InvalidBitmapException : FormDirectorException {
		
		/// <summary>
		/// Unlike the other image exceptions, this one derives from FormDirectorException, so it
		/// has the shared Number and is caught by handlers for that base.
		/// </summary>
		public InvalidBitmapException() : base() {}
		public InvalidBitmapException(int errorNumber) : base(errorNumber) {}
		public InvalidBitmapException(String message) : base(message) {}
		public InvalidBitmapException(int errorNumber, String message) : base(errorNumber, message) {}
		public InvalidBitmapException(string message, Exception innerException) : base(message, innerException) {}
		private InvalidBitmapException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion

	#region UnsupportedImageFormatException

	/// <summary>
	/// The image format is not supported.
	/// </summary>
	[Serializable]
	public sealed class UnsupportedImageFormatException : System.ApplicationException {
		
		/// <summary>
		/// Derives from ApplicationException; it is caught by neither PicToolsException nor
		/// FormDirectorException handlers.
		/// </summary>
		public UnsupportedImageFormatException() : base() {}
		public UnsupportedImageFormatException(int errorNumber) : base() {}
		public UnsupportedImageFormatException(String message) : base(message) {}
		public UnsupportedImageFormatException(int errorNumber, String message) : base(message) {}
		public UnsupportedImageFormatException(string message, Exception innerException) : base(message, innerException) {}
		private UnsupportedImageFormatException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	#endregion
}
