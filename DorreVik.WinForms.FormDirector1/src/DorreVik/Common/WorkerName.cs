/*
 * Holds the worker library file name as one shared string constant.
 */
#nullable disable

namespace DorreVik.Common
{
	internal class WorkerName
	{

		public const string workerDLL = "DorreVik.Common.FormDirector1.1.0.22.0.ssm";

	}

}
