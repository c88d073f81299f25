/*
 * Maps integer status codes returned by native worker calls onto exceptions, through one static
 * method that callers wrap around each worker call. A code of 0 returns normally and every other
 * value throws, so control only passes the call when the worker reported success. Codes come in
 * bands: general failures below 18010, form definition reads 18011–18016, form set reads
 * 18020–18024, reader system and refused formats 18030–18034, file operations 18040–18050, image
 * input 18055–18060 and type strings 18062–18069. Any other number falls to a generic exception
 * that carries it.
 */
using System;
using System.IO;

#nullable disable

#pragma warning disable 1591

namespace DorreVik.WinForms.FormDirector1
{
    /// <summary>
    /// General ErrorHandler class. Used by all components.
    /// </summary>
    class ErrorHandler
    {

		/// <summary>
		/// Private so the class is never instantiated, and all use goes through the static method.
		/// </summary>
		private ErrorHandler()
        {
        }


		/// <summary>
		///  Translates an error number returned by the worker into the matching exception.
		/// </summary>

		 
		internal static void HandleFormIoError(int errorNumber)
        {
			// Only case 0 leaves the switch without throwing, so a new case that just breaks would
			// make its code count as success.
			switch(errorNumber)
			{
				case 0 :
					//	No error
					break;

				// This resolves to a type taking (number, message), since
				// System.OutOfMemoryException has no such constructor.
				case 18000:
				{
					//	Memory exception
					throw new OutOfMemoryException(errorNumber, "Out of Memory");
				}

				case 18001:
				{
					//	Invalid argument
					throw new InvalidParameterException(errorNumber, "Invalid Parameter");
				}

				case 18005:
				{
					//	Invalid bitmap
					throw new InvalidBitmapException(errorNumber, "Invalid bitmap");
				}

				case 18006:
				{
					//	Invalid license
					throw new InvalidLicenseException(errorNumber, "Invalid license");
				}

				// Both codes share one exception type, and the thrown object keeps whichever
				// number arrived, so 18008 and 18009 stay distinguishable.
				case 18008:
				case 18009:
				{			
					//	Internal error
					throw new InternalErrorException(errorNumber, "Internal Error");
				}
					
				// Codes 18011–18016 all raise FormDefinitionReadException and differ only in
				// message and number.
				case 18011:
				{
					throw new FormDefinitionReadException(errorNumber, "The root <Form> element was not found in the specified file.");
				}

				case 18012:
				{
					throw new FormDefinitionReadException(errorNumber, "The version is missing in the specified file.");
				}

				case 18013:
				{
					throw new FormDefinitionReadException(errorNumber, "The version of the specified file is newer than expected.");
				}

				case 18014:
				{
					throw new FormDefinitionReadException(errorNumber, "The version of the specified file is older than expected.");
				}

				case 18015:
				{
					throw new FormDefinitionReadException(errorNumber, "The template image length is invalid in the specified file.");
				}

				case 18016:
				{
					throw new FormDefinitionReadException(errorNumber, "A form set file was detected during a form definition file read.");
				}

				// Codes 18020–18024 mirror the form definition cases for form set files, and 18016
				// and 18024 are the cross cases where the other kind of file was read.
				case 18020:
				{
					throw new FormSetReadException(errorNumber, "The root <FormSet> element was not found in the specified file.");
				}

				case 18021:
				{
					throw new FormSetReadException(errorNumber, "The version is missing in the specified file.");
				}

				case 18022:
				{
					throw new FormSetReadException(errorNumber, "The version of the specified file is newer than expected.");
				}

				case 18023:
				{
					throw new FormSetReadException(errorNumber, "The version of the specified file is older than expected.");
				}

				case 18024:
				{
					throw new FormSetReadException(errorNumber, "A form definition file was detected during a form set file read.");
				}

				// Codes 18030–18034 report reader-system start or stop failures and file kinds
				// this component refuses to read.
				case 18030:
				{
					throw new GeneralReadException(errorNumber, "An error occurred while initializing the file reader system.");
				}

				case 18031:
				{
					throw new GeneralReadException(errorNumber, "An error occurred while terminating the file reader system.");
				}

				case 18032:
				{
					throw new GeneralReadException(errorNumber, "This file is a FormFix version 2 table file and it is unsupported by this component.");
				}

				case 18033:
				{
					throw new GeneralReadException(errorNumber, "This file is a SmartScan Xpress FDT file and it is unsupported by this component.");
				}

				case 18034:
				{
					throw new GeneralReadException(errorNumber, "This file is a PrizmIP file and it is unsupported by this component.");
				}


                // Raised as the standard FileNotFoundException built from the message alone, so
                // the error number is not carried on it.
                case 18040:
				{
                    throw new System.IO.FileNotFoundException("The specified file was not found for the current Read operation.");
				}

				case 18041:
				{
					//	Path not found
					throw new PathNotFoundException(errorNumber, "The specified path of the filename was not found.");
				}

				case 18042:
				{
					//	File already locked
					throw new FileAlreadyLockedException(errorNumber, "The file is in use by another process, and cannot be opened.");
				}

				// This IOException overload takes the error number as the HResult, so 18043 ends
				// up in the exception's HResult property; the same holds for 18044–18046 and
				// 18049.
				case 18043:
				{
					throw new System.IO.IOException ("The file open operation could not be completed.",errorNumber);
				}

				case 18044:
				{
					throw new System.IO.IOException ("The file close operation could not be completed.",errorNumber);
				}

				case 18045:
				{
					throw new System.IO.IOException ("The file write operation could not be completed.",errorNumber);			
				}

				case 18046:
				{
					throw new System.IO.IOException ("The file read operation could not be completed.",errorNumber);
				}

				case 18047:
				{
					throw new FileNotLockedException(errorNumber, "The current file has not been locked.");
				}

				case 18048:
				{
					throw new InvalidFilenameException(errorNumber, "The Filename property has not been set.");
				}

				case 18049:
				{
					throw new System.IO.IOException ("The file reset operation could not be completed.",errorNumber);
				}

				case 18050:
				{
					throw new InvalidFileFormatException(errorNumber, "The input file is invalid or corrupt and could not be parsed.");
				}
				
				// Codes 18055–18060 build their exceptions from the message alone, without the
				// error number; 18057 uses the message-only form of InternalErrorException.
				case 18055:
				{
					throw new PicToolsException("A Northwind Corp. OpCode returned an error. See logfile for more information.");
				}
					
				case 18056:
				{
					throw new ImageNullException("The input HDIB or HBITMAP handle is null.");
				}
				
				case 18057:
				{
					throw new InternalErrorException("The input compressed image data is null.");
				}
				
				case 18058:
				{
					throw new ZeroDataLengthException("The input compressed image data length is less than or equal to 0.");
				}

				case 18059:
				{
					throw new PicToolsException("A Northwind Corp. OpCode failed to load from this component's resources.");
				}

				case 18060:
				{
					throw new UnsupportedImageFormatException("The FormDirector component only allows 1 bit per pixel (bitonal) images.");
				}

				// Codes 18062–18069 each name the property whose type string was rejected, and the
				// message says custom strings begin with an underscore.
				case 18062:
				{
					throw new InvalidTypeStringException(errorNumber, "The FormSet.Identification.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18063:
				{
					throw new InvalidTypeStringException(errorNumber, "The FormSet.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18064:
				{
					throw new InvalidTypeStringException(errorNumber, "The FormSet.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18065:
				{
					throw new InvalidTypeStringException(errorNumber, "The Field.Construction.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18066:
				{
					throw new InvalidTypeStringException(errorNumber, "The Field.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18067:
				{
					throw new InvalidTypeStringException(errorNumber, "The Field.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18068:
				{
					throw new InvalidTypeStringException(errorNumber, "The FormDefinition.Operation.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				case 18069:
				{
					throw new InvalidTypeStringException(errorNumber, "The FormDefinition.OtherDataItem.Type property contains an invalid string. See help file for supported strings, or begin the string with an underscore '_' to indicate a custom string.");
				}

				// Any unlisted code lands here, including gaps such as 18002 or 18010 and negative
				// values.
				default:
				{
					//  Unknown error
					System.Globalization.CultureInfo  culture = new System.Globalization.CultureInfo("");
					String errorString;

					// Example: 18099 becomes the message "General FormDirector error  --> 18099",
					// with the number formatted through the culture built above rather than the
					// current thread's culture.
					errorString = errorNumber.ToString(culture);

					throw new FormDirectorException ( errorNumber, "General FormDirector error  --> " + errorString);
				}
			}
     	}
    }
}
