using System;
using DorreVik.Common;
using System.Runtime.InteropServices;
using System.IO;

#nullable disable

#pragma warning disable 1591

namespace DorreVik.WinForms.FormDirector1
{
	///<summary>
	///	Component Class FormSetFile.
	///</summary>
	///<remarks>
	///	This class is derived from the FormSet base class, and encapsulates a FormDirector 
	///	FormSetFile object, which is used for reading and writing XML formset files.
	///</remarks>
	///<seealso cref="DorreVik.WinForms.FormDirector1.FormSet" />
	public class FormSetFile : FormSet
	{
#region Class to do event handling

		/// <summary>
		/// Passed as the extra argument to every event registration below; it stays zero.
		/// </summary>
		private IntPtr USELESS_PARAM = IntPtr.Zero;
       	private string filename = "";
		private string newFormFilenamePrefix = "form";
		private string newFormFilenameSuffix = ".frd";
		/// <summary>
		/// Delegates handed to the worker are kept in fields so they stay reachable, and are not
		/// collected, for as long as this object lives.
		/// </summary>
		internal WorkerImports.FormSetEvent ptrFormSetEvent;
		internal WorkerImports.FormSetFormDefinitionEvent ptrFormSetFormDefinitionEvent;
		internal WorkerImports.FormSetOperationEvent ptrFormSetOperationEvent;
		internal WorkerImports.FormSetIdentificationEvent ptrFormSetIdentificationEvent;
		internal WorkerImports.FormSetOtherDataItemEvent ptrFormSetOtherDataItemEvent;

		/// <summary>
		/// Shared worker handle from the owning FormDirector. The constructor adds a reference and
		/// Dispose releases it, so the two must stay paired.
		/// </summary>
		private IntPtr worker = IntPtr.Zero;
		/// <summary>
		/// Nonzero exactly while the file is locked; Lock, Unlock, IsLocked, Filename and Write all
		/// key off this.
		/// </summary>
		private IntPtr fileHandle = IntPtr.Zero;
		/// <summary>
		/// Stays 0 until a read reaches the root element callback.
		/// </summary>
		private double fileVersion = 0;

		///<summary>
		///	Constructor
		///</summary>
		///<param name="workspace">
		///	The FormSet object needs a reference to the parent FormDirector
		///	object, so that it may obtain the Workspace...
		///</param>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSet" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDirector" />
		public FormSetFile(FormDirector workspace)
		{
			//	Worker MUST be valid for creation...
			worker = workspace.Worker;
			// A zero worker means the FormDirector holds no native instance; no reference is taken
			// in that case, so nothing needs releasing when this throws.
			if (worker != IntPtr.Zero)
			{
				WorkerImports.WorkerAddReference(worker);
			}
			else
			{
				//	Could not create a FormSetFile object.  Workspace isn't valid.
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}

			//	Setup the event handlers....for struct parsing...
			ptrFormSetEvent = new WorkerImports.FormSetEvent(OnFormSet);
			ptrFormSetFormDefinitionEvent = new WorkerImports.FormSetFormDefinitionEvent(OnFormSetFormDefinition);
			ptrFormSetOperationEvent = new WorkerImports.FormSetOperationEvent(OnFormSetOperation);
			ptrFormSetIdentificationEvent = new WorkerImports.FormSetIdentificationEvent(OnFormSetIdentification);
			ptrFormSetOtherDataItemEvent = new WorkerImports.FormSetOtherDataItemEvent(OnFormSetOtherDataItem);
		}

		/// <summary>
		/// The file is closed before the worker reference is released, because the close call still
		/// needs the worker.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			//	Close our files / handle
			try
			{
				Unlock();
			}
			finally
			{
				// Cleanup unmanaged resources, even when the close reported an error
				FormDirector.DisposeUnmanagedContent(ref worker);
			}

		}
		#endregion
		
	#region Properties

		internal IntPtr Worker
		{
			get
			{
				return worker;
			}
		}

		///<summary>
		///	the Lock method takes the filename from the Filename field, and opens the file for read
		///	and write operations.  Typically, FormSet objects will be locked, then read, except in
		///	the case of a new form set file, which should be locked for writing... after new FormDefinition
		///	objects have been created.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Unlock" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.IsLocked" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Filename" />
		public override void Lock()
		{
			//	Lock the file
			if ( fileHandle != IntPtr.Zero )
			{
				//	The file has already been locked...  This object
				//	will not be guaranteed to return correct values to
				//	the outside world until you either lock, or unlock,
				//	depending on your intended use.  If you wish to
				//	continue working with this FormSetFile, you should
				//	call Unlock() before attempting to Lock() it again.
				return;
			}

			//	call the proper OpCode to open the document for reading and writing
			ErrorHandler.HandleFormIoError 
				(
				WorkerImports.WorkerOpenFileForReadWrite(worker, this.filename, out fileHandle, 0x00, 0)
				);
		}
		
		///<summary>
		///	unlock the file.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Lock" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.IsLocked" />
		public override void Unlock()
		{
			//	File not open, so can't close it
			if ( fileHandle == IntPtr.Zero )
			{
				return;
			}

			// The handle is cleared in finally, so a failed close still leaves the object unlocked
			// and a second Unlock does not close the same handle again.
			try
			{
				ErrorHandler.HandleFormIoError 
					(
					WorkerImports.WorkerCloseFile(worker, fileHandle)
					);
							
			}
			finally
			{
				//	Cleanup
				fileHandle = IntPtr.Zero;
			}
		}

		///<summary>
		///	Check for the locked status of the current Form Set File Object.
		///	Returns a value of true if the object is currently locked, and false
		///	if it is not.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Lock" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Unlock" />
		public override bool IsLocked
		{
			get
			{
				return ( fileHandle != IntPtr.Zero );
			}
		}

		///<summary>
		///	Filename used for read and write operations.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.FileVersion" />
		public string Filename
		{
			get
			{
				return filename;
			}

			set
			{
				// Renaming while locked is refused, so the name always matches the open handle.
				if ( fileHandle != IntPtr.Zero)
				{
					throw new FileAlreadyLockedException("The existng Form Set File is currently locked. Use the Unlock method to release this file before setting a new one");
				}
			
				//	it's not locked, so set the filename
				filename = value;
			}
		}

		///<summary>
		///	Version of the currently loaded form set file...
		///	0.0 if the file has not been read...
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Filename" />
		public double FileVersion
		{
			get
			{
				//	return what we're wrapping up
				return fileVersion;
			}
		}

		///<summary>
		///	String used as a prefix when creating new FormDefinition files. Default is "form", 
		///	but you can use this field to provide alternate naming schemes if you wish...
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.NewFormFilenameSuffix" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.CreateNewForm" />
		public string NewFormFilenamePrefix
		{
			get
			{
				//	return what we're wrapping up
				return newFormFilenamePrefix;
			}

			set
			{
				newFormFilenamePrefix = value;
			}
		}

		///<summary>
		///	String used as a suffix when creating new FormDefinition files.
		///	This value must be set, prior to any calls to CreateNewForm() in
		///	order to have any effect...
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.NewFormFilenamePrefix" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.CreateNewForm" />
		public string NewFormFilenameSuffix
		{
			get
			{
				//	return what we're wrapping up
				return newFormFilenameSuffix;
			}

			set
			{
				newFormFilenameSuffix = value;
			}
		}

	#endregion
	
	#region Methods

		///<summary>
		///	Read method... used to read in an entire formset file.  This OpCode
		///	enables event handling to parse all of the tags in the formset file.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Write" />
		public override void Read()
		{
			//	Clear all of the items in the current version
			foreach (FormDefinition formDefinition in FormDefinitions)
			{
				// Existing definitions are disposed, not only dropped. Everything is cleared
				// before the file is opened, so a failed open or parse leaves the object empty or
				// partly filled.
				formDefinition.Dispose();
			}
			FormDefinitions.Clear();

			Identification.Type = "";
			Identification.Content = "";
			Operations.Clear();
			OtherDataItems.Clear();
			// Local copy: when unlocked, a temporary read-only handle is opened into it and closed
			// afterwards; when locked, the locked handle is used and left open.
			IntPtr fileHandle = this.fileHandle;

			//	read the actual file.
			lock(this)
			{
				// The finally closes only a handle this call opened. A close error thrown there
				// replaces any error already raised by the parse.
				try
				{
					//  We must open the file...
					if ( IntPtr.Zero == fileHandle )
						ErrorHandler.HandleFormIoError 
							(
							WorkerImports.WorkerOpenFileForRead(worker, this.filename, out fileHandle, 0x00, 0)
							);

					// Callbacks must be registered before parsing, since the parse fills this
					// object only through them.
					InitializeEventCallbacks();

					//	now read the file
					ErrorHandler.HandleFormIoError 
						(
						WorkerImports.WorkerParseFormSetFile(worker, fileHandle)
						);

					//  Set the private data members back to false, now that our object properties
					//  are filling them in...
					HasChanged = false;
				}
				finally
				{
					//  Close the file we have opened, if it is ours...
					if ( fileHandle != IntPtr.Zero && fileHandle != this.fileHandle )
						ErrorHandler.HandleFormIoError 
							(
							WorkerImports.WorkerCloseFile(worker, fileHandle)
							);
				}
			}
		}

		///<summary>
		///	Write method... used to write out an entire formset file.
		///</summary>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.Read" />
		public override void Write()
		{
			lock (this)
			{
				// Unlike Read, writing never opens a file itself; Lock must have been called
				// first.
				if ( IntPtr.Zero == fileHandle )
				{
					throw new FileNotLockedException("The FormSet is not locked. FormSet objects must be locked before they can be written to.");
				}

				// The writer is bound to the locked handle before any element is begun.
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerSetWriterFileHandle(worker, fileHandle)
					);

				// Begin and End calls must stay balanced and in this order: definitions,
				// operations, identification, other data items. If any step throws, HasChanged
				// stays true and the file may be partly written.
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerBeginFormSetFile(worker, Name)
					);

				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerBeginFormSetFormDefinitionCollection(worker)
					);
						
				// Only each definition's filename is written, not its contents. Each entry is
				// cast to FormDefinitionFile, so any other FormDefinition in the list raises
				// InvalidCastException.
				foreach(FormDefinitionFile formDefinition in FormDefinitions)
				{
					//  Write the current item, which as of now, is the FormDefinitionFilename...
					ErrorHandler.HandleFormIoError
						(
						WorkerImports.WorkerWriteFormSetFormDefinition(worker, formDefinition.Filename)
						);
					
				}
				
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerEndFormSetFormDefinitionCollection(worker)
					);

				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerBeginFormSetOperationCollection(worker)
					);
						
				foreach(DataItem operation in Operations)
				{
					ErrorHandler.HandleFormIoError
						(
						WorkerImports.WorkerWriteFormSetOperation(worker, operation.Type, operation.Content)
						);
				}
						
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerEndFormSetOperationCollection(worker)
					);

				// Identification is a single element, written without a surrounding
				// collection.
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerWriteFormSetIdentification(worker, Identification.Type, Identification.Content)
					);

				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerBeginFormSetOtherDataItemCollection(worker)
					);
						
				foreach(DataItem otherDataItem in OtherDataItems)
				{
					ErrorHandler.HandleFormIoError
						(
						WorkerImports.WorkerWriteFormSetOtherDataItem(worker, otherDataItem.Type, otherDataItem.Content)
						);
				}

				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerEndFormSetOtherDataItemCollection(worker)
					);
				ErrorHandler.HandleFormIoError
					(
					WorkerImports.WorkerEndFormSetFile(worker)
					);
			}
			//  Once we have done all our writes, set the HasChanged flag back
			//  to false...
			HasChanged = false;
		}

		///<summary>
		///	Create a new FormDefinitionFile based on the FormSetFile's NewFormFilenamePrefix
		///	and NewFormFilenameSuffix properties.
		///</summary>
		///<remarks>
		///	The Form Set File object can be used to manage Form Definition files...
		///	This method will read the FormSetFile.Filename to determine where to
		///	save the new Form Definition files... it will also return an instance of
		///	the new FormDefinitionFile object...
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.NewFormFilenamePrefix" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormSetFile.NewFormFilenameSuffix" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinitionFile" />
		public override FormDefinition CreateNewForm()
		{
			// Receives the worker's new filename as a pointer to a UTF-16 string, or zero.
			IntPtr	newFileNamePointer = IntPtr.Zero;
			FormDefinitionFile formDefinition = null;

			//  Create the formDefinition, and get the new filename, then we'll
			//  go from there.
			ErrorHandler.HandleFormIoError	
				(
				WorkerImports.WorkerCreateNewFormDefinitionFile
				(
				worker, this.filename, newFormFilenamePrefix, newFormFilenameSuffix, out newFileNamePointer
				)
				);

			// A zero pointer or an empty string gives a null return and nothing is added to
			// FormDefinitions.
			string newFileName = "";			
			//  Check to see if the new filename returned by a pointer to a null-character...
			//  If it is, the string will be "", if there is a filename we'll assign
			//  it to the temporary string we're using to create the lil' fella...
			if ( newFileNamePointer != IntPtr.Zero )
				newFileName = Marshal.PtrToStringUni( newFileNamePointer );
			
			//  Add the newly created formDefinition into our collection...
			if (newFileName.Length > 0)
			{
				formDefinition = new FormDefinitionFile(this);
				this.FormDefinitions.Add(formDefinition);

				//  Store the fileName for the present FormDefinitionFile object
				//  n.b. - We do this after adding the formDefinition into the list to guarantee the fileName
				//	will be in the list when it is to be written.
				formDefinition.Filename = newFileName;
			}
			else
			{
				formDefinition = null;
			}
			
			return ( formDefinition );
		}

		#region Events

		/// <summary>
		/// Called on every Read, just before parsing, so the worker's callbacks point at this
		/// object for that parse.
		/// </summary>
		private void InitializeEventCallbacks()
		{
			//	Read the file, and assign must events
			WorkerImports.WorkerSetFormSetEvent(worker, ptrFormSetEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetFormDefinitionEvent(worker, ptrFormSetFormDefinitionEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetOperationEvent(worker, ptrFormSetOperationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetIdentificationEvent(worker, ptrFormSetIdentificationEvent, USELESS_PARAM);
			WorkerImports.WorkerSetFormSetOtherDataItemEvent(worker, ptrFormSetOtherDataItemEvent, USELESS_PARAM);
		}

		/// <summary>
		/// The version is parsed with a culture built here rather than the thread's current one, so
		/// the result does not follow the user's locale. A null version gives 0.0; a malformed one
		/// throws FormatException from inside the parse callback.
		/// </summary>
		private void OnFormSet(IntPtr Instance, string version, string name, string xmlns)
		{
			//	Event occurs from a type of XML tag for the parser
			System.Globalization.CultureInfo  culture = new System.Globalization.CultureInfo("");

			//	Version
			fileVersion = Convert.ToDouble(version , culture);

			//	Name	
			Name = name;
			
		}

		/// <summary>
		/// Each definition element becomes a FormDefinitionFile holding only its filename; its
		/// contents are not read here.
		/// </summary>
		private void OnFormSetFormDefinition(IntPtr Instance, string filename)
		{
			//	Event occurs from a type of XML tag for the parser
			FormDefinitionFile formDefinition = new FormDefinitionFile(this);
			formDefinition.Filename = filename;
			FormDefinitions.Add(formDefinition);
			
		}

		private void OnFormSetOperation(IntPtr Instance, string type, string content)
		{
			//	Event occurs from a type of XML tag for the parser
			Operations.ReadFromXml(type, content);
		}

		private void OnFormSetIdentification(IntPtr Instance, string type, string content)
		{
			//	Event occurs from a type of XML tag for the parser
			Identification.ReadFromXml(type, content);
		}

		private void OnFormSetOtherDataItem(IntPtr Instance, string type, string content)
		{
			//	Event occurs from a type of XML tag for the parser
			OtherDataItems.ReadFromXml(type, content);
		}
		#endregion

	#endregion	//	End Methods

	}
}
