using System;
using System.IO;
using System.Globalization;
using System.Threading;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// A form definition stored in a form set file (xml file format)
	/// </summary>
	public class FormDefinitionFile : FormDefinition
	{
		private FormSetFile parent=null;
		/// <summary>
		/// Passed as the user-data argument when the parse callbacks are registered; it is always
		/// IntPtr.Zero.
		/// </summary>
		private IntPtr USELESS_PARAM = IntPtr.Zero;
		private string filename="";
		private IntPtr worker=IntPtr.Zero;
		private IntPtr fileHandle=IntPtr.Zero;
		/// <summary>
		/// Set from the version attribute while a file is parsed; stays 0 until Read has run.
		/// </summary>
		double fileVersion=0;

		/// <summary>
		/// Delegate event to the Form Definition.
		/// </summary>
		internal WorkerImports.FormDefEvent ptrFormDefEvent;
		/// <summary>
		/// Delegate event to the Form Definition Fields.
		/// </summary>
		internal WorkerImports.FormDefFieldEvent ptrFormDefFieldEvent;
		/// <summary>
		/// Delegate event to the Field Construction.
		/// </summary>
		internal WorkerImports.FormDefFieldConstructionEvent ptrFormDefFieldConstructionEvent;
		/// <summary>
		/// Delegate event to the Field Operation.
		/// </summary>
		internal WorkerImports.FormDefFieldOperationEvent ptrFormDefFieldOperationEvent;
		/// <summary>
		/// Delegate event to the Field Other Data Item.
		/// </summary>
		internal WorkerImports.FormDefFieldOtherDataItemEvent ptrFormDefFieldOtherDataItemEvent;
		/// <summary>
		/// Delegate event to the Template Image.
		/// </summary>
		internal WorkerImports.FormDefTemplateImageEvent ptrFormDefTemplateImageEvent;
		/// <summary>
		/// Delegate event to the Operation.
		/// </summary>
		internal WorkerImports.FormDefOperationEvent ptrFormDefOperationEvent;
		/// <summary>
		/// Delegate event to the Other Data Item.
		/// </summary>
		internal WorkerImports.FormDefOtherDataItemEvent ptrFormDefOtherDataItemEvent;
		
		/// <summary>
		/// The constructor for the Form Definition File class object.
		/// </summary>
		public FormDefinitionFile(FormSetFile parent) : base()
		{
			this.parent=parent;
			// Each instance takes its own reference on the parent's native worker, and Dispose
			// releases it, so the worker outlives the parent while this file is alive.
			worker=parent.Worker;
			if(worker!=IntPtr.Zero)
			{
				WorkerImports.WorkerAddReference(worker);
			}
			else
			{
				throw new FormDirectorException("A new instance of the FormDirector object has not been created.");
			}

			// The delegates are kept in fields so the garbage collector cannot reclaim them while
			// native code still holds them as callback pointers.
			ptrFormDefEvent=new WorkerImports.FormDefEvent(OnFormDef);
			ptrFormDefFieldEvent=new WorkerImports.FormDefFieldEvent(OnFormDefField);
			ptrFormDefFieldConstructionEvent=new WorkerImports.FormDefFieldConstructionEvent(OnFormDefFieldConstruction);
			ptrFormDefFieldOperationEvent=new WorkerImports.FormDefFieldOperationEvent(OnFormDefFieldOperation);
			ptrFormDefFieldOtherDataItemEvent=new WorkerImports.FormDefFieldOtherDataItemEvent(OnFormDefFieldOtherDataItem);
			ptrFormDefTemplateImageEvent=new WorkerImports.FormDefTemplateImageEvent(OnFormDefTemplateImage);
			ptrFormDefOperationEvent=new WorkerImports.FormDefOperationEvent(OnFormDefOperation);
			ptrFormDefOtherDataItemEvent=new WorkerImports.FormDefOtherDataItemEvent(OnFormDefOtherDataItem);
		}

		/// <summary>
		/// The Dispose method for disposing this component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The file is closed before the worker reference is released, because closing needs a
			// live worker. The reference is released even when the close reports an error.
			try
			{
				Unlock();
			}
			finally
			{
				FormDirector.DisposeUnmanagedContent(ref worker);
			}
		}
		
		/// <summary>
		/// Locks the Form Definition by opening its file for reading and writing.
		/// </summary>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error.
		/// </exception>
		public override void Lock()
		{
			// Locking twice is a no-op; the handle opened first stays in use.
			if(fileHandle!=IntPtr.Zero)
			{
				return;
			}
			ErrorHandler.HandleFormIoError(
				WorkerImports.WorkerOpenFileForReadWrite(worker,FullPath,out fileHandle,0,1));
		}
		/// <summary>
		/// Unlocks the Form Definition.
		/// </summary>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error.
		/// </exception>
		public override void Unlock()
		{
			if(fileHandle==IntPtr.Zero)
			{
				return;
			}
			try
			{
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerCloseFile(worker,fileHandle));
			}
			finally
			{
				// The handle is cleared even if closing fails, so a later Lock opens the file
				// again instead of reusing a stale handle.
				fileHandle=IntPtr.Zero;
			}
		}
		/// <summary>
		/// Gets the lock status of the form definition.
		/// </summary>
		public override bool IsLocked
		{
			get
			{
				return (fileHandle!=IntPtr.Zero);
			}
		}

		/// <summary>
		/// Gets or sets the path to the file containing the FormDefinition
		/// </summary>
		public string Filename
		{
			get
			{
				return filename;
			}
			set
			{
				// The path cannot change while a handle is open, so the locked file and FullPath
				// always name the same file.
				if(fileHandle==IntPtr.Zero)
				{
					filename=value;
				}
				else
				{
					throw new FileAlreadyLockedException("The existng Form Definition File is currently locked. Use the Unlock method to release this file before setting a new one");
				}
			}
		}

		/// <summary>
		/// Retrieve the xml schema version of the Form Set File containing this form definition
		/// </summary>
		public double FileVersion
		{
			get
			{
				return fileVersion;
			}
		}

		/// <summary>
		///  Retrieve the fully qualified path to the xml file containing the FormDefinition
		/// </summary>
		public string FullPath
		{
			//get the complete filename: either the filenameonly or the filename+path (if it was given previous to this call)
			get
			{
				// A relative name is resolved against the directory of the parent form set file;
				// an empty, rooted or parentless name is returned as it is.
				if(filename.Length<1 || Path.IsPathRooted(filename) || parent==null)
				{
					return filename;
				}
				else
				{
					return Path.Combine(Path.GetDirectoryName(parent.Filename),filename);
				}
			}
		}

		/// <summary>
		/// Reads in a form definition from the current xml file
		/// </summary>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error.
		/// </exception>
		/// <exception cref="FormDefinitionFileException">
		/// In the event of an internal FormStore error relating to the form file.
		/// </exception>
		public override void Read()
		{
			//remove previous content
			Fields.Clear();
			// Template images are disposed before the list is cleared because they hold native
			// resources; the other lists are only cleared.
			foreach (TemplateImage ti in TemplateImages)
			{
				ti.Dispose();
			}
			TemplateImages.Clear();
			Operations.Clear();
			OtherDataItems.Clear();

			//read in new content
			IntPtr useFileHandle=fileHandle;
			try
			{
				// Without a lock the file is opened just for this read and closed in finally; a
				// locked file keeps its handle.
				if(useFileHandle==IntPtr.Zero)
				{
					ErrorHandler.HandleFormIoError(
						WorkerImports.WorkerOpenFileForRead(worker,FullPath,out useFileHandle,0,1));
				}
				// The callbacks fill this object's collections, so registration and parsing happen
				// under one lock and do not interleave with Write.
				lock(this)
				{
					InitializeEventCallbacks();
					ErrorHandler.HandleFormIoError(WorkerImports.WorkerParseFormDefinitionFile(worker,useFileHandle));
				}
				// Loaded content matches the file, so the flags of this object and its children
				// are reset.
				HasChanged=false;
			}
			finally
			{
				// Closes only a handle opened here, never the lock handle.
				if(useFileHandle!=IntPtr.Zero && useFileHandle!=fileHandle)
				{
					ErrorHandler.HandleFormIoError(WorkerImports.WorkerCloseFile(worker,useFileHandle));
				}
			}
		}
		/// <summary>
		/// Write out a form to the current open xml file
		/// </summary>
		/// <exception cref="FormDirectorException">
		/// In the event of an internal FormStore error.
		/// </exception>
		/// <exception cref="FormDefinitionFileException">
		/// In the event of an internal FormStore error relating to the form file.
		/// </exception>
		public override void Write()
		{
			lock(this)
			{
				// Writing needs the lock handle; no file is opened implicitly here.
				if(fileHandle==IntPtr.Zero)
				{
					throw new FileNotLockedException("The FormDefinition is not locked. FormDefinition objects must be locked before they can be written to.");
				}
				//connect writer to file
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerSetWriterFileHandle(worker,fileHandle));
				//add header and store name
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormFile(worker,Name));
				//iterate within field collection
				Fields.WriteToXml(worker);
				//iterate over template image elements
				TemplateImages.WriteToXml(worker);
				//collect together operations
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormOperationCollection(worker));
				// Each collection is bracketed by begin and end calls, and the writer expects
				// this exact order of header, fields, images, operations, other data and end.
				foreach(DataItem di in Operations)
				{
					ErrorHandler.HandleFormIoError(WorkerImports.WorkerWriteFormOperation(worker,di.Type,di.Content));
				}
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormOperationCollection(worker));
				//collect together other data items
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerBeginFormOtherDataItemCollection(worker));
				foreach(DataItem di in OtherDataItems)
				{
					ErrorHandler.HandleFormIoError(WorkerImports.WorkerWriteFormOtherDataItem(worker,di.Type,di.Content));
				}
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormOtherDataItemCollection(worker));
				//terminate form element
				ErrorHandler.HandleFormIoError(WorkerImports.WorkerEndFormFile(worker));
			}
			HasChanged=false;
		}
		/// <summary>
		/// A method to initialise the event delegates handling all form definition parsing through SAX
		/// </summary>
		private void InitializeEventCallbacks()
		{
			//set data events
			WorkerImports.WorkerSetFormDefEvent(worker,ptrFormDefEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldEvent(worker,ptrFormDefFieldEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldConstructionEvent(worker,ptrFormDefFieldConstructionEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldOperationEvent(worker,ptrFormDefFieldOperationEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefFieldOtherDataItemEvent(worker,ptrFormDefFieldOtherDataItemEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefTemplateImageEvent(worker,ptrFormDefTemplateImageEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefOperationEvent(worker,ptrFormDefOperationEvent,USELESS_PARAM);
			WorkerImports.WorkerSetFormDefOtherDataItemEvent(worker,ptrFormDefOtherDataItemEvent,USELESS_PARAM);
		}

		#region delegated event definitions
		//these delegates event definitions trap the events fire from the SAX parser (PXSax/expat)
		//and respond to these event errors by correctly populating the FormDirector object
		//with the data retrieved from the FormSetFile/FormDef.
		private void OnFormDef(IntPtr Instance,String version, String name, String xmlns)
		{
			// The invariant culture reads the version as "1.5" with a period whatever the thread's
			// culture is.
			System.Globalization.CultureInfo invariantCulture = new System.Globalization.CultureInfo("");
		
			fileVersion = Convert.ToDouble(version,invariantCulture);
			Name=name;
		}
		private void OnFormDefField(IntPtr Instance,string name, int x, int y, int width, int height, out int fieldId)
		{
			// The returned id is passed back to native code, which uses it in the later field
			// callbacks to index Fields.
			fieldId=Fields.ReadFromXml(worker,name,x,y,width,height);
		}
		private void OnFormDefFieldConstruction(IntPtr Instance,int fieldId, string type, string content)
		{
			Fields[fieldId].Construction.ReadFromXml(type,content);
		}
		private void OnFormDefFieldOperation(IntPtr Instance,int fieldId, string type, string content)
		{
			Fields[fieldId].Operations.ReadFromXml(type,content);
		}
		private void OnFormDefFieldOtherDataItem(IntPtr Instance,int fieldId, string type, string content)
		{
			Fields[fieldId].OtherDataItems.ReadFromXml(type,content);
		}
		private void OnFormDefTemplateImage(IntPtr Instance,string type, byte[] compressedImage,
			int length, int imgWidth, int imgHeight, float resX, float resY)
		{
			TemplateImages.ReadFromXml(worker,type,compressedImage,length,imgWidth,imgHeight,resX,resY);
		}
		private void OnFormDefOperation(IntPtr Instance,string type, string content)
		{
			Operations.ReadFromXml(type,content);
		}
		private void OnFormDefOtherDataItem(IntPtr Instance,string type, string content)
		{
			OtherDataItems.ReadFromXml(type,content);
		}
		#endregion
	}
}
