using System;
using System.Runtime.Serialization;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// Exception raised when a type string is not valid.
	/// </summary>
    [Serializable]
	public sealed class InvalidTypeStringException : ApplicationException
	{
        #region constructors

        /// <summary>
        ///Initializes a new instance of the InvalidTypeStringException Class
        /// </summary>
        public InvalidTypeStringException()
        {
        }
        /// <summary>
        ///Initializes a new instance of the InvalidTypeStringException Class using the error code
        /// </summary>
        /// <param name="errorNumber">The error code which will be associated with the error</param>
        public InvalidTypeStringException(int errorNumber) : base()
        {
        }

        /// <summary>
        ///Initializes a new instance of the InvalidTypeStringException Class using the message 
        /// </summary>
        /// <param name="message">The message which will be associated with the exception</param>
        public InvalidTypeStringException(string message): base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the InvalidTypeStringException Class using an error code and a message
        /// </summary>
        /// <param name="errorNumber">The error code which will be associated with the error</param>
        /// <param name="message">The message which will be associated with the error</param>
        public InvalidTypeStringException(int errorNumber, string message) : base(message)
        {
        }
        /// <summary>
        /// Initializes a new instance of the InvalidTypeStringException Class using an inner exception object
        /// </summary>
        /// <param name="message">The message which will be associated with the exception</param>
        /// <param name="innerException">An inner exception object which provides additional information about the exception</param>
        public InvalidTypeStringException(string message, Exception innerException): base(message, innerException)
        {
        }
        /// <summary>
        /// Initializes a new instance of the InvalidTypeStringException Class using serialization and streaming objects
        /// </summary>
        ///<param name="info">Holds the serialized data associated with the InvalidTypeStringException</param>
        ///<param name="context">Contains the contextual information about the source or destination</param>
        private InvalidTypeStringException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        #endregion
    }
}
