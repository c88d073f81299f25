namespace DorreVik.Common
{
using System.Security;

/// <summary>
/// Defines the DLL name for NT/2000 and Win98 platform.
/// </summary>
internal class WorkerName
{
	/// <summary>
	///		Constructor.
	/// </summary>
	public WorkerName()
    {
    }

	/// <summary>
	///		The name and version number of the worker DLL file.
	/// </summary>
	public const string workerDLL = "DorreVik.Common.SmartZone1.1.0.52.0.ssm";

}

}
