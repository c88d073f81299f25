/*
 * Turns a status code from the native OCR worker into a thrown exception. Callers elsewhere
 * compare each worker call's result with SMARTZONE_OK and pass any other value here. Every branch
 * throws, so the method never returns normally. Known codes map to a specific exception type with
 * a fixed message, and each exception keeps the raw code. Unknown codes fall through to a general
 * SmartZoneException.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace DorreVik.WinForms.SmartZone1 {
    internal class ErrorHandler {
        /// <summary>
        /// The private constructor stops the class from being instantiated; only the static method
        /// is used.
        /// </summary>
        private ErrorHandler() {
        }

        /// <summary>
        /// Control never comes back from this void method, so any cleanup a caller needs, such as
        /// unlocking a bitmap, must run before the call.
        /// </summary>
        public static void HandleError(int errorNumber) {
            String errorString;
            CultureInfo invariantCulture;

            switch(errorNumber) {
                case (Int32) ErrorCodes.SMARTZONE_ERROR_OUTOFMEMORY:
                    throw new OutOfMemoryException(errorNumber, "Out of Memory");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_INVALIDPARAMETER:
                    throw new InvalidParameterException(errorNumber, "Invalid Parameter");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_PARAMETEROUTOFRANGE:
                    throw new ParameterOutOfRangeException(errorNumber, "Parameter out of range");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_INVALID_BITMAP:
                    throw new InvalidBitmapException(errorNumber, "Invalid bitmap");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_UNABLE_READ_BITMAP:
                    throw new UnableReadBitmapException(errorNumber, "Unable to read bitmap");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX:
                    throw new InvalidIndexException(errorNumber, "Invalid index");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_INVALIDLICENSE:
                    throw new InvalidLicenseException(errorNumber, "Invalid license");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_TIMEOUTERROR:
                    throw new TimeoutErrorException(errorNumber, "Timeout Error");
                case (Int32) ErrorCodes.SMARTZONE_ERROR_IMAGENOTAVAILABLE:
                    throw new ImageNotAvailableException(errorNumber, "Image not available");
                case ((Int32) ErrorCodes.SMARTZONE_ERROR_INTERNAL):
                    throw new InternalErrorException(errorNumber, "Internal Error");
                case ((Int32) ErrorCodes.SMARTZONE_ERROR_INVALIDAREA):
                    throw new InvalidAreaException(errorNumber, "Area is outside required range");
                default:
                    // An empty culture name gives the invariant culture, so the number is
                    // formatted the same way under any thread culture; for example, code 42 yields
                    // "General error  --> 42".
                    invariantCulture = new CultureInfo("");
                    errorString = errorNumber.ToString(invariantCulture);
                    throw new SmartZoneException(errorNumber, "General error  --> " + errorString);
            }
        }
    }
}
