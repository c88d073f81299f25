namespace DorreVik.WinForms.SmartZone1
{
using System;
using System.ComponentModel;

/// <summary>
/// This class contains information about a text block found on the Field image.
/// </summary>
public class TextBlockResult : Result
{
	private TextLineResult[] m_TextLines;
	
	/// <summary>
	/// Constructor.
	/// </summary>
	internal TextBlockResult()
	{
		m_TextLines = null;
	}
	
	/// <summary>
	/// Text of the text block.  This is from the concatenation of all text lines.
	/// </summary>
	public override string Text
	{
		get
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			// append all of the text lines
			if (m_TextLines != null)
			{
				for (int i = 0; i < m_TextLines.Length; i++)
				{
					// Lines are joined with CRLF, with none before the first line or after the
					// last. Two lines "AB" and "CD" give "AB\r\nCD".
					if (i > 0)
					{
						// line break between multiple text lines
						sb.Append("\r\n");
					}
					TextLineResult l = m_TextLines[i];
					sb.Append(l.Text);
				}
			}
			
			return sb.ToString();
		}
	}

	/// <summary>
	/// Confidence value of the text block.  This an integer between
	/// 0 (very poor confidence) and 255 (100% confidence).
	/// This is derived from the average of all text lines' confidence values.
	/// </summary>
	public override int Confidence
	{
		get
		{
			return base.Confidence;
		}
	}
	
	/// <summary>
	/// Bounding area of the text block.
	/// </summary>
	public override System.Drawing.Rectangle Area
	{
		get
		{
			return base.Area;
		}
	}
	
	/// <summary>
	/// The number of text lines found.  This will have a value of 0 if no
	/// text lines are found.
	/// </summary>
	public int NumberTextLines
	{
		get
		{
			if (m_TextLines == null)
			{
				return 0;
			}
			return m_TextLines.Length;
		}
	}
	
	/// <summary>
	/// Gets the text line result object at the specified index.
	/// 
	/// <para>Valid for 0..NumberTextLines-1.</para>
	/// </summary>
	/// <param name="index">
	/// Index into the collection of text line results.
	/// </param>
	/// <returns>
	/// The result that represents the text line at the passed
	/// in index.
	/// </returns>
	public TextLineResult TextLine(int index)
	{
		// does not need to call into worker in order to get values
		if (index < 0)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		// This check also rejects every index when the array is null, because NumberTextLines is 0
		// then.
		if (index >= NumberTextLines)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		return m_TextLines[index];
	}

	/// <summary>
	/// Deletes the text line result object at the specified index.
	/// 
	/// <para>Valid range for new indeces after function returns:
	/// 0..NumberTextLines-1.</para>
	/// </summary>
	/// <param name="index">
	/// Index into the collection of text line results which indicates which object to delete.
	/// </param>
	public void DeleteTextLine(int index)
	{
		// does not need to call into worker in order to get values
		if (index < 0)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		if (index >= NumberTextLines)
		{
			throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");
		}
		
		// remove the object from the array by creating a new, smaller array
		int i;
		// The array is at least length 1 here, since the index checks passed, so the new length is
		// never negative.
		TextLineResult[] newTextLines = new TextLineResult[m_TextLines.Length - 1];
		for (i = 0; i < index; i++)
		{
			newTextLines[i] = m_TextLines[i];
		}
		// Skips the deleted slot. Later elements move down one place, so deleting index 1 of
		// [a,b,c] gives [a,c].
		i++;
		for (; i < m_TextLines.Length; i++)
		{
			newTextLines[i-1] = m_TextLines[i];
		}
		
		// overwrite old array with new array
		m_TextLines = newTextLines;
	}
	
	/// <summary>
	/// Fills in the entire object with values passed from the worker.
	/// </summary>
	/// <param name="SmartZoneId">
	/// The only required parameter, the SmartZone identifier, used each
	/// worker call to point to the current Field's Text Block information.
	/// </param>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal void FillResult(int SmartZoneId)
	{
		// text block area
		int code = 0;
		int x = 0;
		int y = 0;
		int w = 0;
		int h = 0;
		code = WorkerImports.WorkerGetTextBlockArea(SmartZoneId, out x, out y, out w, out h);
		// Every worker call returns 0 on success. Any other code goes to ErrorHandler, and the
		// call's out values are not used until it has run.
		if (code != 0)
		{
			ErrorHandler.HandleError(code);
		}
		// The rectangle is taken as x, y, width and height in the order the worker fills them.
		base.Area = new System.Drawing.Rectangle(x, y, w, h);
		
		// number of text lines
		int numberTextLines = 0;
		code = WorkerImports.WorkerGetTextBlockNumberTextLines(SmartZoneId, out numberTextLines);
		if (code != 0)
		{
			ErrorHandler.HandleError(code);
		}
		int confidence = 0;
		// A zero or negative count leaves the array null rather than empty. NumberTextLines and
		// Text both treat null as zero lines.
		if (numberTextLines <= 0)
		{
			m_TextLines = null;
		}
		else
		{
			// dynamically create an array of result objects
			m_TextLines = new TextLineResult[numberTextLines];
			// Calls that take only SmartZoneId act on whichever line was selected last. The select
			// must come before tl.FillResult, or the line reads the previous line's data.
			for (int i = 0; i < numberTextLines; i++)
			{
				code = WorkerImports.WorkerSelectTextLine(SmartZoneId, i);
				if (code != 0)
				{
					ErrorHandler.HandleError(code);
				}
				
				// create the text line result object and add to array
				TextLineResult tl = new TextLineResult();
				// The object is stored before it is filled, so every slot holds a line even if
				// filling throws partway.
				m_TextLines[i] = tl;
				tl.FillResult(SmartZoneId);
				// The line's confidence is only valid after its FillResult has run, so the sum
				// must follow the fill.
				confidence += tl.Confidence;
			}
			// Integer division truncates the average. Lines of 200 and 201 give 401 / 2 = 200. The
			// divisor is never zero here because this branch needs numberTextLines > 0.
			confidence /= numberTextLines;
		}
		// With no lines the block confidence stays 0.
		base.Confidence = confidence;
	}
}
}
