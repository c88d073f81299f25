namespace DorreVik.WinForms.Loader
{
using System;

/// <summary>
///		This exception is thrown whenever the WorkerLoader finds an
///		error condition.
/// </summary>
[Serializable]
internal class WorkerLoaderException : Exception, System.Runtime.Serialization.ISerializable
{
	/// <summary>
	///     Constructs a <see cref='DorreVik.WinForms.Loader.WorkerLoaderException'/> with no specified detail message.
	/// </summary>
	public WorkerLoaderException() : base()
	{
	}
	/// <summary>
	///     Constructs a <see cref='DorreVik.WinForms.Loader.WorkerLoaderException'/> with the specified detail message.
	/// </summary>
	/// <param name="message">The detail message.</param>
	public WorkerLoaderException(string message) : base(message)
	{
	}

	/// <summary>
	///     Constructs a <see cref='DorreVik.WinForms.Loader.WorkerLoaderException'/> with the specified detail message and underlying
	///     cause.
	/// </summary>
	/// <param name="message">The detail message.</param>
	/// <param name="innerException">The underlying cause.</param>
    public WorkerLoaderException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
}
