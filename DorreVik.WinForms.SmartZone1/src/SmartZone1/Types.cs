namespace DorreVik.WinForms.SmartZone1
{
	/// <summary>
	/// The status codes of the worker calls; ErrorHandler maps each error to its exception.
	/// </summary>
	internal enum ErrorCodes
	{
		SMARTZONE_OK = 0,
		SMARTZONE_ERROR_OUTOFMEMORY = 8001,
		SMARTZONE_ERROR_INVALIDPARAMETER = 8002,
		SMARTZONE_ERROR_PARAMETEROUTOFRANGE = 8003,
		SMARTZONE_ERROR_INVALID_BITMAP = 8004,
		/// <summary>No image or character is there to report on; result readers take it as empty.</summary>
		SMARTZONE_ERROR_IMAGENOTAVAILABLE = 8005,
		SMARTZONE_ERROR_INVALID_INDEX = 8006,
		SMARTZONE_ERROR_UNABLE_READ_BITMAP = 8007,
		SMARTZONE_ERROR_INVALIDLICENSE = 8008,
		SMARTZONE_ERROR_TIMEOUTERROR = 8009,
		SMARTZONE_ERROR_INTERNAL = 8010,
		SMARTZONE_ERROR_INVALIDAREA = 8011
	}

	/// <summary>
	/// The evaluation modes of the unlicensed runtime.
	/// </summary>
	public enum EvaluationMode
	{
		/// <summary>A dialog tells that the control is being evaluated.</summary>
		TrialDialog = 0,
		/// <summary>The evaluation ends after a time limit.</summary>
		Timeout = 1
	}

	/// <summary>
	/// The licensed editions.
	/// </summary>
	public enum LicenseEditionType
	{
		/// <summary>The standard edition.</summary>
		Standard = 0,
		/// <summary>The professional edition.</summary>
		Professional = 1
	}

	/// <summary>
	/// The recognition algorithm.
	/// </summary>
	public enum Classifier
	{
		/// <summary>Neural nets.</summary>
		NeuralNet = 0,
		/// <summary>Support vector machines.</summary>
		SupportVectorMachine = 1,
		/// <summary>Hidden Markov models.</summary>
		HiddenMarkovModel = 2
	}

	/// <summary>
	/// The level of error that SmartZone reports.
	/// </summary>
	public enum ErrorLevelInfo
	{
		/// <summary>Errors only.</summary>
		Production = 0,
		/// <summary>Errors and warnings.</summary>
		Development = 1,
		/// <summary>Errors, warnings and detailed diagnostics.</summary>
		Detailed = 2
	}
}
