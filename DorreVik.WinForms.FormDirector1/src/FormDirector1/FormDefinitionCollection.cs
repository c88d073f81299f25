using System;
using System.Collections;

namespace DorreVik.WinForms.FormDirector1
{
	/// <summary>
	/// Zero-Based Collection of <see cref="FormDefinition"/> objects
	/// </summary>
	public class FormDefinitionCollection : CollectionBase
	{
		/// <summary>
		/// Tracks changes to the list itself (add, insert, remove, replace); changes inside items
		/// are reported by the items' own flags.
		/// </summary>
		private bool hasChanged=false;
		/// <summary>
		/// Constructs a new empty <see cref="FormDefinition"/> collection
		/// </summary>
		public FormDefinitionCollection()
		{
			
		}

		/// <summary>
		/// Set/read the state of the Has Changed flag
		/// </summary>
		public bool HasChanged
		{
			get
			{
				// The collection counts as changed if its own flag is set or any item reports a
				// change.
				if(hasChanged)
				{
					return true;
				}

				foreach(FormDefinition o in this)
				{
					if(o.HasChanged)
					{
						return true;
					}
				}

				return false;
			}
			set
			{
				hasChanged=value;

				// Setting true marks only the collection; setting false also clears every item's
				// flag, so one assignment resets the whole tree after a save or load.
				if(!hasChanged)
				{
					foreach(FormDefinition o in this)
					{
						o.HasChanged=value;
					}
				}
			}
		}
		
		/// <summary>
		/// Return a <see cref="FormDefinition"/> item either by index or name
		/// </summary>
		public FormDefinition this[object index]
		{
			get
			{
				int indexNumber;
				// A string is looked up by name; any other object must unbox as int, otherwise the
				// cast throws InvalidCastException.
				if(index is string)
				{
					indexNumber=GetIndexOfName(index as string);
					if(indexNumber<0)
					{
						throw new ApplicationException("There is no form with the given name in this list.");
					}
				}
				else
				{
					indexNumber=(int)index;
				}
				return (FormDefinition)List[indexNumber];
			}
			set
			{
				int indexNumber;
				if(index is string)
				{
					indexNumber=GetIndexOfName(index as string);
					if(indexNumber<0)
					{
						throw new ApplicationException("There is no form with the given name in this list.");
					}
				}
				else
				{
					indexNumber=(int)index;
				}
				// Replacing an item with the same reference leaves the change flag untouched.
				if(List[indexNumber]!=value)
				{
					List[indexNumber]=value;
					hasChanged=true;
				}
			}
		}
		
		/// <summary>
		/// Add a <see cref="FormDefinition"/> to the end of the collection
		/// </summary>
		public int Add(FormDefinition value)
		{
			hasChanged=true;
			return List.Add(value);
		}

		/// <summary>
		/// Indicates the index of a specified item
		/// </summary>
		public int IndexOf(FormDefinition value)
		{
			return List.IndexOf(value); 
		}

		/// <summary>
		/// Insert a <see cref="FormDefinition"/> item at the specified index
		/// </summary>
		public void Insert(int index, FormDefinition value) 
		{
			hasChanged=true; 
			List.Insert(index, value);
		}

		/// <summary>
		/// Remove a <see cref="FormDefinition"/> item from the collection
		/// </summary>
		public void Remove(FormDefinition value)
		{  
			hasChanged=true;
			List.Remove(value);
		}
		
		/// <summary>
		/// Test for the existence of a <see cref="FormDefinition"/> item in the collection
		/// </summary>
		public bool Contains(FormDefinition value)
		{
			return List.Contains(value); 
		}

		/// <summary>
		/// Retrieves the index of the first occurance of an item with the given name,
		/// or -1 if no item is found with the specified name.
		/// </summary>
		public int GetIndexOfName(string name)
		{
			for(int i=0; i<Count; i++)
			{
				// Names are compared with ordinal string equality, so the match is case-sensitive
				// and the first duplicate wins.
				if(((FormDefinition)List[i]).Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Copies the content of this <see cref="FormDefinitionCollection"/> instance to an array
		/// </summary>
		/// <param name="array">The array to receive the copy</param>
		/// <param name="index">Starting array index</param>
		public void CopyTo(FormDefinition[] array, int index)
		{
			// Stops at the end of the target array instead of throwing, so a short array receives
			// only as many items as fit.
			for(int i=0; (i<Count && index+i<array.Length); i++)
			{
				array[i+index]=this[i];
			}
		}

		public override int GetHashCode()
		{
			int rc=Count;

			for(int i=Count-1; i>=0; i--)
			{
				if(this[i]!=null)
				{
					// Each hash is weighted by an odd factor from its position, so reordering
					// items changes the result. Example: two items with hashes 5 and 7 give 2 +
					// 1*5 + 3*7 = 28. The arithmetic may overflow and wrap in an unchecked
					// context.
					rc+=(i*2+1)*this[i].GetHashCode();
				}
			}

			return rc;
		}

		public int GetPartialHashCode()
		{
			int rc=Count;
			
			for(int i=Count-1; i>=0; i--)
			{
				if(this[i]!=null)
				{
					rc+=(i*2+1)*this[i].GetPartialHashCode();
				}
			}
			
			return rc;
		}
	}
}
