using System;
using System.Runtime.InteropServices;

namespace DorreVik.WinForms.SmartZone1
{
	/// <summary>
	/// SmartZone Licensing Information
	///
	/// This class is used to provide details concerning the license of the current
	/// instance of the control.  In addition, a couple of methods are provided to
	/// allow the caller to unlock the specific instance of the control being
	/// used and all prior instances of the control.
	///
	/// The methods UnlockControl and UnlockRuntime are provided to
	/// allow the control to determine if and what licensing exists for the
	/// specific instance of the control being created.
	/// </summary>
	public class Licensing {
		/// <summary>
		/// Identifies the instance of the control to which the code will apply
		/// </summary>
		private int SmartZoneId = 0;

		/// <summary>
		/// Instance the license under which each instance of the control will operate
		/// </summary>
		/// <param name="instanceId">The internal identifier of the control whose licensing will be set</param>
		public Licensing(int instanceId) {
			// Every later licensing call passes this id to the worker, so it must be the engine
			// handle of the owning control, not a fresh number.
			SmartZoneId = instanceId;
		}

		/// <summary>
		/// This method is used during design-time to unlock the control for
		/// the current control being created.
		/// </summary>
		/// <param name="code1">First 32 bits of unlock code</param>
		/// <param name="code2">Second 32 bits of unlock code</param>
		/// <param name="code3">Third 32 bits of unlock code</param>
		/// <param name="code4">Fourth 32 bits of unlock code</param>
		public static void UnlockControl(int code1, int code2, int code3, int code4) {
			// Static and independent of any instance, so the worker library may not be loaded yet;
			// it is loaded here before the unlock call.
			WorkerImports.LoadWorkerDllFromResource();
			WorkerImports.UnlockControl(code1, code2, code3, code4);
		}

		/// <summary>
		/// This method allows the user to set their licensed web application so SmartZone will run on
		/// that web application or virtual directory.
		/// </summary>
		/// <param name="webUnlockKey">Sets which web application this instance of SmartZone will work in.</param>
		public void UnlockWeb(String webUnlockKey) {
			// Unlike the other members this ignores SmartZoneId and any returned status, so a
			// rejected key raises no exception here.
			WorkerImports.WorkerSetLicensedURL(webUnlockKey);
		}

		/// <summary>
		/// This method is used during run-time to unlock the control for
		/// the current instance of the control.
		/// </summary>
		/// <param name="code1">First 32 bits of unlock code</param>
		/// <param name="code2">Second 32 bits of unlock code</param>
		/// <param name="code3">Third 32 bits of unlock code</param>
		/// <param name="code4">Fourth 32 bits of unlock code</param>
		public void UnlockRuntime(int code1, int code2, int code3, int code4) {
			// Assumes the worker library is already loaded, which the owning control's constructor
			// does.
			WorkerImports.WorkerIntegratorKey(SmartZoneId, code1, code2, code3, code4);
		}

		/// <summary>
		/// Sets the type of evaluation mode used by both the unlicensed and license-locked
		/// runtimes of the control.  The unlicensed runtime defaults to the "TrialDialog" mode.
		/// This setting is used to override the mode when using a license-locked runtime.
		/// </summary>
		public EvaluationMode EvaluationMode {
			get {
				// Fallback result: any mode value the worker returns that is not TrialDialog or
				// Timeout is reported as TrialDialog.
				EvaluationMode ret = EvaluationMode.TrialDialog;
				int access;
				int error = WorkerImports.WorkerGetEvalMode(SmartZoneId, out access);
				// HandleError throws for every code it receives, so the switch below runs only
				// after a successful read.
				if (error != (Int32) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				switch((EvaluationMode) access) {
					case EvaluationMode.TrialDialog:
						ret = EvaluationMode.TrialDialog;
						break;
					case EvaluationMode.Timeout:
						ret = EvaluationMode.Timeout;
						break;
				}
				return(ret);
			}
			set {
				// The worker's status result is discarded here, so an invalid mode is not reported
				// to the caller.
				WorkerImports.WorkerSetEvalMode(SmartZoneId, value);
			}
		}

		/// <summary>
		/// Returns the license edition type of the control.
		/// </summary>
		public LicenseEditionType LicenseEdition {
			get
			{
				int edition = 0;
				int error = WorkerImports.WorkerGetLicenseEdition(SmartZoneId, out edition);
				if (error != (Int32) ErrorCodes.SMARTZONE_OK) {
					ErrorHandler.HandleError(error);
				}
				// The raw integer is cast without range checking, so an unknown edition value
				// comes back as an undefined enum member.
				return((LicenseEditionType) edition);
			}
			set
			{
				// As with the evaluation mode setter, no status is checked on write.
				WorkerImports.WorkerSetLicenseEdition(SmartZoneId, value);
			}
		}
	}
}
