// The following pragma turns off the unused field compiler warning, as worker name is
// just a constant and won't be read as a field.
#pragma warning disable 169

namespace DorreVik.Common
{
	/// <summary>
	/// Encapsulated the worker ssm name.
	/// </summary>
	class WorkerName
	{
		/// <summary>
		/// Const: a renamed worker module needs this string changed and a rebuild.
		/// </summary>
		public const string workerDLL = "DorreVik.Common.ScanFix5.5.0.58.0.ssm";
	}
}
#pragma warning restore 169
