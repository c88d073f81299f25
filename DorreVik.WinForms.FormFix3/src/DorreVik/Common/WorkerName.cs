namespace DorreVik.Common
{
	/// <summary>
	/// Holds the worker file name for this assembly; the number in it must match the worker file
	/// that ships alongside.
	/// </summary>
	class WorkerName
	{
		// Worker per .NET assembly
		public const string workerDLL  = "DorreVik.Common.FormFix3.3.0.39.0.ssm";
	}
}
