namespace DorreVik.WinForms.FormFix3
{
	/// <summary>
	///	Provides methods for licensing the FormFix component.
	/// </summary>
	///<seealso cref="DorreVik.WinForms.FormFix3.FormFix" />
	public class Licensing
	{
		/// <summary>
		/// Worker is read from the workspace on each call rather than cached here.
		/// </summary>
		FormFix workspace;

		internal Licensing(FormFix workspace)
		{
			this.workspace = workspace;
		}

		/// <summary>
		/// Unlocks licenseable runtime features in the component.
		/// </summary>
		/// <param name="code1">first part of your Run-Time license</param>
		/// <param name="code2">second part of your Run-Time license</param>
		/// <param name="code3">third part of your Run-Time license</param>
		/// <param name="code4">fourth part of your Run-Time license</param>
		public void UnlockRuntime(int code1, int code2, int code3, int code4)
		{
			ErrorInfo errorInfo = new ErrorInfo();
			if (WorkerImports.WorkerUnlockRuntime(workspace.Worker, code1, code2, code3, code4, errorInfo) != 0)
				FormFixException.ThrowErrorInfo(errorInfo);
		}

		/// <summary>
		/// Unlocks licenseable runtime features in the component, based on an unlocking key.
		/// </summary>
		/// <param name="unlockKey">The unlocking sequence.</param>
		public void UnlockWeb(string unlockKey)
		{
			ErrorInfo errorInfo = new ErrorInfo();
			if (WorkerImports.WorkerUnlockWeb(workspace.Worker, unlockKey, errorInfo) != 0)
				FormFixException.ThrowErrorInfo(errorInfo);
		}

		/// <summary>
		/// Gets or sets the evaluation mode of the component.
		/// </summary>
		public EvaluationMode EvaluationMode
		{
			get
			{
				int mode;
				ErrorInfo errorInfo = new ErrorInfo();
				if (WorkerImports.WorkerGetEvalMode(workspace.Worker, out mode, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
				return (EvaluationMode)mode;
			}
			set
			{
				switch (value)
				{
					case EvaluationMode.Automatic:
					case EvaluationMode.Timeout:
					{
						ErrorInfo errorInfo = new ErrorInfo();
						if (WorkerImports.WorkerSetEvalMode(workspace.Worker, value, errorInfo) != 0)
							FormFixException.ThrowErrorInfo(errorInfo);
						break;
					}
					default:
						throw new System.ComponentModel.InvalidEnumArgumentException("EvaluationMode", (int)value, typeof(EvaluationMode));
				}
			}
		}

		/// <summary>
		/// Gets or sets the license edition of the component.
		/// </summary>
		public LicenseEditionType LicenseEdition
		{
			get
			{
				int edition;
				ErrorInfo errorInfo = new ErrorInfo();
				if (WorkerImports.WorkerGetLicenseEdition(workspace.Worker, out edition, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
				return (LicenseEditionType)edition;
			}
			set
			{
				ErrorInfo errorInfo = new ErrorInfo();
				if (WorkerImports.WorkerSetLicenseEdition(workspace.Worker, value, errorInfo) != 0)
					FormFixException.ThrowErrorInfo(errorInfo);
			}
		}
	}
}
