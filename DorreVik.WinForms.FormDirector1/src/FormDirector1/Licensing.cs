#nullable disable

using DorreVik.Common;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	///	Provides methods for licensing the FormDirector component.
	/// </summary>
	///<remarks>
	///	For more information on the licensing of the components,
	///	please see the help file included with the Imaging Studio.
	///</remarks>
	///<seealso cref="DorreVik.WinForms.FormDirector1.FormDirector" />
	public class Licensing
	{
		/// <summary>
		/// Worker is read from the workspace on each call rather than cached here.
		/// </summary>
		FormDirector workspace;
		internal Licensing(FormDirector workspace)
		{
			this.workspace = workspace;
		}


		/// <summary>
		/// Unlocks licenseable runtime features in the component.
		/// </summary>
		/// <remarks>
		/// A Run-Time license, purchased separately enables the component in runtime mode.
		/// The method accepts four arguments to unlock the component.
		/// </remarks>
		/// <param name="code1">first part of your Run-Time license</param>
		/// <param name="code2">second part of your Run-Time license</param>
		/// <param name="code3">third part of your Run-Time license</param>
		/// <param name="code4">fourth part of your Run-Time license</param>
		public void UnlockRuntime(int code1, int code2, int code3, int code4)
		{
			int op = 0;
			op = WorkerImports.WorkerUnlockRuntime(workspace.Worker, code1,code2,code3,code4);
			// The handler throws for every nonzero code, so a failed unlock surfaces as the mapped
			// exception.
			if(op != 0)
				ErrorHandler.HandleFormIoError(op);
		}

		/// <summary>
		/// Unlocks licenseable runtime features in the component, based on a unlocking key.
		/// </summary>
		/// <remarks>
		/// A Run-Time license, purchased separately, enables the component in runtime mode.
		/// The method accepts a string argument to unlock the component. This string is 40 characters in length.
		/// </remarks>
		/// <param name="unlockKey">40 character unlocking sequence.</param>
		public void UnlockWeb(string unlockKey)
		{
			int op = 0;
			op = WorkerImports.WorkerUnlockWeb(workspace.Worker, unlockKey);
			if(op != 0)
				ErrorHandler.HandleFormIoError(op);
		}

		/// <summary>
		/// Gets or sets the evaluation mode of thecomponent.
		/// </summary>
		public EvaluationMode EvaluationMode
		{	get
			{
				int mode;
				int op = 0;
				op = WorkerImports.WorkerGetEvalMode(workspace.Worker, out mode);
				if(op != 0)
					ErrorHandler.HandleFormIoError(op);
				// The raw worker value is cast unchecked; a value outside EvaluationMode is
				// returned as is.
				return (EvaluationMode)mode;
			}
			set
			{

				// Only Automatic and Timeout reach the worker; any other value throws
				// InvalidEnumArgumentException first.
				switch((int)value)
				{
					case (int)EvaluationMode.Automatic:
					case (int)EvaluationMode.Timeout:
					{
					int op = 0;
					op = WorkerImports.WorkerSetEvalMode(workspace.Worker, value);
					if(op != 0)
						ErrorHandler.HandleFormIoError(op);
						break;
					}
					default:
					{
						throw (new System.ComponentModel.InvalidEnumArgumentException("EvaluationMode",(int)value,typeof(EvaluationMode)));
					}
				}
			}
		}
	}
}
