namespace DorreVik.WinForms.SmartZone1
{
using System;
using System.ComponentModel;

/// <summary>
/// This class contains information about a text line within a text block.
/// </summary>
public class TextLineResult : Result
{
	private CharacterResult[] m_Characters;
	
	/// <summary>
	/// Constructor.
	/// </summary>
	internal TextLineResult()
	{
		m_Characters = null;
	}
	
	/// <summary>
	/// Text of the text line.  This is from the concatenation of all character
	/// results.
	/// </summary>
	public override string Text
	{
		get
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			// append all of the characters themselves
			if (m_Characters != null)
			{
				// Characters are joined with no separator. Any spaces come only from the
				// characters' own text.
				for (int i = 0; i < m_Characters.Length; i++)
				{
					CharacterResult l = m_Characters[i];
					sb.Append(l.Text);
				}
			}
			
			return sb.ToString();
		}
	}

	/// <summary>
	/// Confidence value of the text line.  This an integer between
	/// 0 (very poor confidence) and 255 (100% confidence).
	/// This is derived from the average of all of the character results'
	/// confidence values.
	/// </summary>
	public override int Confidence
	{
		get
		{
			return base.Confidence;
		}
	}
	
	/// <summary>
	/// Bounding area of the text line.
	/// </summary>
	public override System.Drawing.Rectangle Area
	{
		get
		{
			return base.Area;
		}
	}
	
	/// <summary>
	/// The number of characters found.  This will have a value of 0 if no
	/// characters are found.
	/// </summary>
	public int NumberCharacters
	{
		get
		{
			if (m_Characters == null)
			{
				return 0;
			}
			return m_Characters.Length;
		}
	}
	
	/// <summary>
	/// Gets the character result object at the specified index.
	/// 
	/// <para>Valid for 0..NumberCharacters-1.</para>
	/// </summary>
	/// <param name="index">
	/// Index into the collection of character results.
	/// </param>
	/// <returns>
	/// The result that represents the character at the passed
	/// in index.
	/// </returns>
	public CharacterResult Character(int index)
	{
		// does not need to call into worker in order to get values
		if (index < 0)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		// This check also rejects every index when the array is null, because NumberCharacters is
		// 0 then.
		if (index >= NumberCharacters)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		return m_Characters[index];
	}

	/// <summary>
	/// Deletes the character result object at the specified index.
	/// 
	/// <para>Valid range for new indeces after function returns:
	/// 0..NumberCharacters-1.</para>
	/// </summary>
	/// <param name="index">
	/// Index into the collection of character results which indicates which object to delete.
	/// </param>
	public void DeleteCharacter(int index)
	{
		// does not need to call into worker in order to get values
		if (index < 0)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		if (index >= NumberCharacters)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		
		// remove the object from the array by creating a new, smaller array
		int i;
		// The index checks guarantee at least one element, so the new length is never negative.
		CharacterResult[] newCharacters = new CharacterResult[m_Characters.Length - 1];
		for (i = 0; i < index; i++)
		{
			newCharacters[i] = m_Characters[i];
		}
		// Skips the deleted slot. Later characters move down one place, so deleting index 0 of
		// [x,y] gives [y].
		i++;
		for (; i < m_Characters.Length; i++)
		{
			newCharacters[i-1] = m_Characters[i];
		}
		
		// overwrite old array with new array
		m_Characters = newCharacters;
	}

	/// <summary>
	/// Fills in the entire object with values passed from the worker.
	/// </summary>
	/// <param name="SmartZoneId">
	/// The only required parameter, the SmartZone identifier, used each
	/// worker call to point to the current Field's Text Line information.
	/// </param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal void FillResult(int SmartZoneId)
	{
		// text line area
		int code = 0;
		int x = 0;
		int y = 0;
		int w = 0;
		int h = 0;
		code = WorkerImports.WorkerGetTextLineArea(SmartZoneId, out x, out y, out w, out h);
		// Every worker call returns 0 on success. Any other code goes to ErrorHandler before the
		// out values are used.
		if (code != 0)
		{
			ErrorHandler.HandleError(code);
		}
		base.Area = new System.Drawing.Rectangle(x, y, w, h);
		
		// text line characters
		int numberCharacters = 0;
		code = WorkerImports.WorkerGetTextLineNumberCharacters(SmartZoneId, out numberCharacters);
		if (code != 0)
		{
			ErrorHandler.HandleError(code);
		}
		int confidence = 0;
		// A zero or negative count leaves the array null. NumberCharacters and Text treat null as
		// no characters.
		if (numberCharacters <= 0)
		{
			m_Characters = null;
		}
		else
		{
			// dynamically create an array of character objects
			m_Characters = new CharacterResult[numberCharacters];
			// Calls that take only SmartZoneId act on the character selected last.
			// WorkerSelectCharacter must come before cr.FillResult. This runs while the parent
			// text line is still the selected one.
			for (int i = 0; i < numberCharacters; i++)
			{
				code = WorkerImports.WorkerSelectCharacter(SmartZoneId, i);
				if (code != 0)
				{
					ErrorHandler.HandleError(code);
				}
				
				// create the character result object and add to array
				CharacterResult cr = new CharacterResult();
				// The object is stored before it is filled, so every slot holds a character even
				// if filling throws.
				m_Characters[i] = cr;
				cr.FillResult(SmartZoneId);
				// The character's confidence is read only after its FillResult has set it.
				confidence += cr.Confidence;
			}
			// Integer division truncates the average. Characters of 255, 254 and 250 give 759 / 3
			// = 253. The divisor is never zero because this branch needs numberCharacters > 0.
			confidence /= numberCharacters;
		}
		// A line with no characters gets confidence 0.
		base.Confidence = confidence;
	}
}
}
