/*
 * Asks the native processor for its area and caches it as a Rectangle, throwing the worker's error
 * if the call fails.
 */
namespace DorreVik.WinForms.FormFix3
{
	using System;

	public partial class DropOutProcessor
	{
		/// <summary>
		/// Fills the cached Area from the native processor.
		/// </summary>
		private void CopyAreaFromWorkerToWrapper()
		{
			int x, y, width, height;
			ErrorInfo errorInfo = new ErrorInfo();
			if (WorkerImports.WorkerDropOutProcessor_GetArea(pObject, out x, out y, out width, out height, errorInfo) != 0)
				FormFixException.ThrowErrorInfo(errorInfo);
			// Keeps this object reachable until the native call on pObject has returned.
			GC.KeepAlive(this);
			area = new System.Drawing.Rectangle(x, y, width, height);
		}
	}
}
