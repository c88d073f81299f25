using System;
using System.Collections;
using DorreVik.Common;

#nullable disable

namespace DorreVik.WinForms.FormDirector1
{
	///<summary>
	///	Component Class TemplateImageCollection.
	///</summary>
	///<remarks>
	///	Inherits from the CollectionBase class and provides IntelliSense for template image objects.
	///</remarks>
	///<seealso cref="System.Collections.CollectionBase" />
	///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
	///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
	public class TemplateImageCollection : CollectionBase
	{
		/// <summary>
		///	public TemplateImageCollection constructor.
		/// </summary>
		/// <remarks>
		///	Inherits from the CollectionBase class.
		/// </remarks>
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		public TemplateImageCollection()
		{
		}

		/// <summary>
		/// Covers changes to membership only; each image keeps its own flag, and the getter
		/// combines both.
		/// </summary>
		private bool hasChanged = false;

		/// <summary>
		/// Public property that returns data about whether
		/// this TemplateImageCollection object or any of its
		/// TemplateImage objects have changed.
		/// </summary>
		/// <seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public bool HasChanged
		{
			get
			{
				//  Check to see if this instance has been marked as changed...
				if (this.hasChanged)
					return ( true );

				//  Check to see if any of the TemplateImages in us, have been flagged for change...
				foreach (TemplateImage image in this)
					if (image.HasChanged)
						return ( true );

				//  In none are marked as changed, we're cool.
				return ( false );
			}
			// Clearing propagates to every image, but setting true marks only the collection, not
			// the images.
			set
			{
				//  Set this object's HasChanged field to whatever the user decides...
				hasChanged = value;

				//  If setting it to false, mark all child templates as false as well...
				if ( ! value )
					foreach (TemplateImage image in this)
						image.HasChanged = false;
			}
		}

		///<summary>
		///	Public property.
		///</summary>
		///<remarks>
		///	Because TemplateImageCollection objects maintain both an array property, which is ordinally
		///	indexed, as well as an associative style index (the template type string), we have chosen to provide
		///	the index property with the ability to handle looking up templates through either of these two methods.
		///	If the user passes in an object of type Integer, the property will assume that the value passed in is the
		///	index of the template being passed back.  If the user passed in a string, the index will assume that
		///	the string is the template type that the user is searching for, and return it.
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public TemplateImage this[object index]
		{
			// A string index finds the first image with that Type; anything else is unboxed as
			// int, so a long, a short or null throws instead of indexing. An out-of-range ordinal
			// is rejected by the underlying list.
			get
			{
				int i;

				//  Are they trying to look up by the template type?
				if (index is string)
				{
					i = GetIndexOfType((string)index);
					if (i < 0)
						throw new ApplicationException("There is no TemplateImage with the given type in this list.");
				}
				else
					//  Are they trying to look up by the ordinal of the template?
					i = (int)index;
				//  And return the actual object we've just found...
				return ( (TemplateImage)this.List[ i ] );
			}
			set
			{
				int i;

				//  Are they trying to set by the template type?
				if (index is string)
				{
					i = GetIndexOfType((string)index);
					//  If there was no item of that type available...
					if (i < 0)
						throw new ApplicationException("There is no TemplateImage with the given type in this list.");
				}
				else
					//  Or by the ordinal value of the template?
					i = (int)index;

				//  Replace the value in the list, if it isn't already set to the provided value.
				if (this.List[i] != value)
				{
					// The comparison above is by reference, so assigning the same instance again
					// does not mark the collection changed.
					this.List[i] = value;
					hasChanged = true;
				}
			}
		}

		///<summary>
		///	Public method...
		///</summary>
		///<remarks>
		///	Standard Add method, also sets the HasChanged flag.
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public int Add(TemplateImage value)
		{
			// The flag is set before the add, so it stays set even when the list rejects the item,
			// such as a null, which CollectionBase refuses.
			hasChanged = true;		//  We changed something...
			return( List.Add(value) );	//  Add it to the list
		}
		
		///<summary>
		///	Public method...
		///</summary>
		///<remarks>
		///	Standard IndexOf
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public int IndexOf(TemplateImage value)
		{
			return( List.IndexOf(value) );
		}
		
		///<summary>
		///	Public method...
		///</summary>
		///<remarks>
		///	Standard Insert, also sets the HasChanged flag.
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public void Insert(int index, TemplateImage value)
		{
			// As with Add, the flag is set before the list can reject the index or the value.
			hasChanged = true;				//  We changed something...
			List.Insert(index, value);	//  Add it to the list at the specied index
		}
		
		///<summary>
		///	 Public method...
		///</summary>
		///<remarks>
		///	Standard Remove, also sets the HasChanged flag.
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public void Remove(TemplateImage value)
		{
			// The flag is set before the removal; CollectionBase throws ArgumentException when the
			// item is not in the list, and the flag stays set anyway.
			hasChanged = true;	//  We changed something...
			List.Remove(value);	//  Remove it from the list
		}
		
		///<summary>
		///	Public method...
		///</summary>
		///<remarks>
		///	Standard Contains.
		///</remarks>
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.FormDefinition" />
		///<seealso cref="System.Collections.CollectionBase" />
		///<seealso cref="DorreVik.WinForms.FormDirector1.TemplateImage" />
		public bool Contains(TemplateImage value)
		{
			return( List.Contains(value) );
		}
		
		//  This methods writes the TemplateImageCollection to an XML file...
		//  The XML file is presumed to be opened and locked by the Writer...
		internal void WriteToXml(IntPtr worker)
		{
            //  Write out to XML stream.
			ErrorHandler.HandleFormIoError
				(
				WorkerImports.WorkerBeginFormTemplateImageCollection(worker)
				);
				
			// Images are written in list order inside one Begin/End pair; an error from an image
			// leaves the collection flag as it was.
			foreach(TemplateImage ti in this)
			{
				ti.WriteToXml(worker);
			}

			ErrorHandler.HandleFormIoError
				(
				WorkerImports.WorkerEndFormTemplateImageCollection(worker)
				);
			
			// Only the collection's own flag is cleared; HasChanged still reports true if any
			// image's own flag remains set.
			hasChanged = false;		//  We reset the HasChanged flag...
		}
		
		//  This method reads the TemplateImageCollection from the an existing XML File
		//  The XML file is presumed to be opened and locked by the Reader...  This method
		//  is invoked via an Event that is fired when a TemplatImage appears in the XML reader read position.
		internal void ReadFromXml(IntPtr worker, string type, byte [] compressedImage, int length, int imgWidth, int imgHeight,
			float resX, float resY)
		{
			//  First create the new TemplateImage Object...
			TemplateImage templateImage = new TemplateImage( worker );
			// Add marks the collection changed; that flag is cleared below so loaded images do not
			// count as edits. If the image read throws, the image stays in the list and the flag
			// stays set.
			Add(templateImage);

			//  Then, read/assign it's values...
			templateImage.ReadFromXml(type, compressedImage, length, imgWidth, imgHeight, resX, resY);

			//  We reset the HasChanged flag...
			hasChanged = false;		
		}
		
		//  Get the index of the template type requested by the user...
		public int GetIndexOfType( string type )
		{
			// Linear scan with ordinal, case-sensitive string equality; with duplicate types only
			// the first is reachable by type. Returns -1 when none matches.
			for (int i = 0; i < this.List.Count; i++ )
			{
				if (((TemplateImage)this.List[i]).Type == type)
					return ( i );
			}
			//  If we fall out, they are requesting an Item that we do not have in our collection...
			return ( -1 );
		}
		
		//  Copy Semantics from CollectionBase
		public void CopyTo( TemplateImage [] array, int index)
		{
			// Copies only what fits instead of throwing: with 5 images, an array of length 4 and
			// index 2, images 0 and 1 land in slots 2 and 3. A negative index throws
			// IndexOutOfRangeException.
			for (int j = 0; j < Count && ( index + j ) < array.Length; j ++)
			{
				// j is boxed as int, so the indexer takes its ordinal path.
				array[ j + index ] = this[j];
			}
		}
		
		public override int GetHashCode()
		{
			// Count plus each image's hash weighted by 2i+1, so order matters: hashes 10 and 20
			// give 2 + 1*10 + 3*20 = 72, swapped they give 2 + 20 + 30 = 52. Null entries add
			// nothing, and in the default unchecked context the sum wraps on overflow.
			int hashCode = this.Count;
			for (int i = this.Count - 1; i >= 0; i --)
			{
				if (this[i] != null)
					hashCode += ( i * 2 + 1 ) * this[i].GetHashCode();
			}
			return ( hashCode );
		}
	}
}
