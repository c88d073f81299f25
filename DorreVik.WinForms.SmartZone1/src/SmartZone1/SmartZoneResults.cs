using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.ComponentModel;

namespace DorreVik.WinForms.SmartZone1
{
	#region Result
	/// <summary>
	/// Base class that encapsulates all the common result functionality.
	/// </summary>
	public class Result
	{
		#region Private Member Variables
		private Rectangle m_Area;
		private int m_Confidence;
		#endregion

		#region Public Properties
		/// <summary>
		/// Text string containing result
		/// </summary>
		public virtual string Text 
		{
			// CharacterResult hides this property to give it a setter, so its text is read here.
			get { return this is CharacterResult ? ((CharacterResult)this).Text : ""; }
		}

		/// <summary>
		/// Confidence indicator that measures the chance this result is correct.
		/// Indicator from 0 to 100 % certainty.
		/// </summary>
		public virtual int Confidence
		{
			get
			{
				return m_Confidence;
			}
			set
			{
				m_Confidence = value;
			}
		}

		/// <summary>
		/// Rectangle indicating where a character was found in an image.
		/// </summary>
		public virtual Rectangle Area
		{
			get
			{
				return m_Area;
			}
			set
			{
				m_Area = value;
			}
		}
		#endregion
	}
	#endregion

	#region CharacterResult
	/// <summary>
	/// Stores the result of using a CharacterZone to perform Optical Character Recognition
	/// </summary>
	public class CharacterResult:Result
	{
		#region Constructor
		/// <summary>
		/// m_Confidences starts with one slot so the Text setter can always write index 0 without
		/// resizing.
		/// </summary>
		internal CharacterResult()
		{
			// default the alternates to default size
			m_NumberResults = 0;
			m_Strings = new StringCollection();
			m_Confidences = new int[1];
		}
		#endregion

		#region Private Member Variables
		private int m_NumberResults;
		private StringCollection m_Strings;
		private int[] m_Confidences;
		#endregion

		#region Public Methods
		/// <summary>
		/// Return the top result of the optical character recognition
		/// </summary>
		public new string Text
		{
			get
			{
				// An empty result reads as "", not null.
				if (m_Strings.Count > 0)
					return m_Strings[0];
				return "";
			}
			// Setting Text replaces every alternate with a single result of confidence 100, so
			// NumberResults becomes 1.
			set
			{
				m_Strings.Clear();
				m_Strings.Add(value);

				m_Confidences[0] = 100;

				m_NumberResults = 1;
				base.Confidence = 100;
			}
		}

		/// <summary>
		/// Returns the confidence of the top result of the optical character recognition
		/// </summary>
		public override int Confidence
		{
			// Read-only here; the value comes from the top alternate in FillResult or from the
			// Text setter.
			get
			{
				return base.Confidence;
			}
		}

		/// <summary>
		/// Rectangle in the image which encompasses the character or area of text.
		/// Top, Left, Bottom and Right coordinates of the rectangle.
		/// </summary>
		public override Rectangle Area
		{
			get
			{
				return base.Area;
			}
		}

		/// <summary>
		/// Total number of alternate results.
		/// </summary>
		public int NumberResults
		{
			get
			{
				return m_NumberResults;
			}
		}

		/// <summary>
		/// Returns an alternate recognition for the character or area of text
		/// </summary>
		/// <param name="index">Zero based index to indicate which alternate text to retrieve</param>
		/// <exception cref="InvalidIndexException">index is out of bounds</exception>
		/// <returns>alternate text string</returns>
		public string AlternateText(int index)
		{
			// Valid indexes are 0 to NumberResults - 1; both bounds raise the same error code
			// SMARTZONE_ERROR_INVALID_INDEX.
			if (index < 0)
				throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");

			if (index >= m_NumberResults)
				throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");

			return m_Strings[index];
		}

		/// <summary>
		/// Returns a confidence for an alternate result from the optical character recognition
		/// </summary>
		/// <param name="index">Zero based index to indicate which alternate text to retrieve</param>
		/// <exception cref="InvalidIndexException">index is out of bounds</exception>
		/// <returns>alternate confidence</returns>
		public int AlternateConfidence(int index)
		{
			if (index < 0)
				throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");

			if (index >= m_NumberResults)
				throw new InvalidIndexException((int) ErrorCodes.SMARTZONE_ERROR_INVALID_INDEX, "Invalid index");

			// The confidence array can be longer than NumberResults after a smaller refill, so the
			// bound check above is what keeps stale slots out.
			return m_Confidences[index];
		}
		#endregion

		#region Internal Methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void FillResult(int SmartZoneId)
		{		
			int ret = 0;		

			int left = 0, top = 0, width = 0, height = 0;

			// get the rectangle of the UnknownArea
			ret = WorkerImports.WorkerGetCharacterArea(SmartZoneId, out left, out top, out width, out height);

			switch (ret)
			{
				case (int) ErrorCodes.SMARTZONE_OK:
					break;
				case (int) ErrorCodes.SMARTZONE_ERROR_IMAGENOTAVAILABLE:
					break;
				default:
					ErrorHandler.HandleError(ret);
					break;
			}


			// Rectangle takes x, y, width, height; the engine reports left, top, width and height
			// in that order.
			base.Area = new Rectangle(left, top, width, height);

			

			// get the number of results
			int NumberResults = 0;
			// As with the area, SMARTZONE_ERROR_IMAGENOTAVAILABLE is accepted as success here.
			ret = WorkerImports.WorkerGetCharacterNumberResults(SmartZoneId, out NumberResults);
			switch (ret)
			{
				case (int) ErrorCodes.SMARTZONE_OK:
					break;
				case (int) ErrorCodes.SMARTZONE_ERROR_IMAGENOTAVAILABLE:
					break;
				default:
					ErrorHandler.HandleError(ret);
					break;
			}

			// reset confidence array if needs larger array
			if (NumberResults > m_Confidences.Length)
				m_Confidences = new int[NumberResults];

			// The count and strings are rebuilt from zero so they match only the entries written in
			// this pass.
			m_NumberResults = 0;
			m_Strings.Clear();
			for(int index = 0; index < NumberResults; index ++)
			{
				string tempString = "";
				IntPtr pString;

				// get the indexed string
				ret = WorkerImports.WorkerGetCharacterText(SmartZoneId, index, out pString);
				if (ret != 0)
					ErrorHandler.HandleError(ret);

				// The engine returns a pointer to a UTF-16 string, read here into a managed copy.
				tempString = Marshal.PtrToStringUni(pString);

				int confidence;

				// get the confidence for the indexed string
				ret = WorkerImports.WorkerGetCharacterConfidence(SmartZoneId, index, out confidence);
				if (ret != 0)
					ErrorHandler.HandleError(ret);

				// add result to collection of results
				m_Strings.Add(tempString);
				m_Confidences[m_NumberResults] = confidence;
				m_NumberResults ++;
			}
			// The overall confidence is that of the first alternate, or 0 when the engine reports
			// no results.
			base.Confidence = m_NumberResults > 0 ? m_Confidences[0] : 0;
		}
		#endregion
	}
	#endregion

	#region CharacterSet
	/// <summary>
	/// This class manages I/O for the SmartZone Character Set.  Characters that
	/// are "On" are the only characters that will be recognized in a CharacterZone object.<p>
	/// A character set with default settings includes all characters.</p>
	/// </summary>
	public class CharacterSet
	{
		#region Enum
		/// <summary>
		/// Possible values for the CharacterSet.
		/// </summary>
		internal enum EnumCharacterSet
		{
			/// <summary>
			/// User modified the character set from a pre-defined set.
			/// </summary>
			Custom = 0,

			/// <summary>
			/// a through z.
			/// </summary>
			LowerCaseAlpha = 1,

			/// <summary>
			/// A through Z.
			/// </summary>
			UpperCaseAlpha = 2,

			/// <summary>
			/// 0 through 9.
			/// </summary>
			Digits = 3,

			/// <summary>
			/// Punctuation !"#%&amp;'()*,-./:;?@[\]_{|}.
			/// </summary>
			Punctuation = 4,

			/// <summary>
			/// Currency symbols $¢£¥€. 
			/// </summary>
			CurrencySymbols = 5,

			/// <summary>
			/// Arithmetic symbols +&lt;=&gt;
			/// </summary>
			ArithmeticSymbols = 6,

			/// <summary>
			/// All upper and lower case alphas.
			/// </summary>
			AllAlphas = 7,

			/// <summary>
			/// 0-9, A-Z, a-z.
			/// </summary>
			AlphaNumeric = 8,

			/// <summary>
			/// 0-9 plus special symbols.
			/// </summary>
			Currency = 9,

			/// <summary>
			/// 0-9, punctuation and arithmetic symbols.
			/// </summary>
			Arithmetic = 10,

			/// <summary>
			/// All characters.
			/// </summary>
			AllCharacters = 11
		}
		#endregion
	
		#region Private Member Variables
		/// <summary>
		/// True when the set differs from what was last written to or read from the engine;
		/// WriteParameters skips the engine call when false unless forced.
		/// </summary>
		private bool m_Modified; 
		private EnumCharacterSet m_CharSet;
		/// <summary>
		/// One flag per slot from CharToIndex, 256 in all; most slots can never be set because
		/// CharToIndex rejects them.
		/// </summary>
		private bool[] m_OnArray;
		#endregion

		#region Some Constants
		private const string LowerCaseAlphaString = "abcdefghijklmnopqrstuvwxyz";
		private const string UpperCaseAlphaString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		private const string DigitsString = "0123456789";
		private const string PunctuationString = "!\"#%&'()*,-./:;?@[\\]_{|}";
		private const string CurrencyString = "$¢£¥€";
		private const string CurrencyPunctuationString = ",.";
		private const string ArithmeticString = "+<=>";
		private const string ArithmeticPunctuationString = "%-.";
		/// <summary>
		/// Slots 0 to 255; CharToIndex maps the two characters above this range into slots 34 and
		/// 128.
		/// </summary>
		private const int OnArraySize = 256;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a default CharacterSet object<p>
		/// Initial character set will be all characters.</p>
		/// </summary>
		public CharacterSet ()
		{
			// set everything to default
			m_Modified = true;
			m_OnArray = new bool[OnArraySize];
			Set(EnumCharacterSet.AllCharacters);
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="cs">original CharacterSet</param>
		public CharacterSet(CharacterSet cs)
		{
			m_Modified = true;
			m_OnArray = new bool[OnArraySize];
			for(int i = 0; i < m_OnArray.Length; i ++)
				m_OnArray[i] = cs.m_OnArray[i];

			// The flags are copied element by element, so the copy and the original change
			// independently afterwards.
			m_CharSet = cs.m_CharSet;
		}
		#endregion

		#region InternalMethods
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal CharacterSet (EnumCharacterSet inSet)
		{
			m_OnArray = new bool[OnArraySize];
			Set(inSet);
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal void Set (EnumCharacterSet inSet)
		{
			// The set is cleared first, so Set replaces rather than adds.
			Array.Clear(m_OnArray, 0, OnArraySize);

			switch (inSet)
			{
				case EnumCharacterSet.LowerCaseAlpha:
					AddString(LowerCaseAlphaString);
					break;

				case EnumCharacterSet.UpperCaseAlpha:
					AddString(UpperCaseAlphaString);
					break;

				case EnumCharacterSet.Digits:
					AddString(DigitsString);
					break;

				case EnumCharacterSet.Punctuation:
					AddString(PunctuationString);
					break;

				case EnumCharacterSet.CurrencySymbols:
					AddString(CurrencyString);
					break;

				case EnumCharacterSet.ArithmeticSymbols:
					AddString(ArithmeticString);
					break;

				case EnumCharacterSet.AllAlphas:
					AddString(LowerCaseAlphaString);
					AddString(UpperCaseAlphaString);
					break;

				case EnumCharacterSet.AlphaNumeric:
					AddString(LowerCaseAlphaString);
					AddString(UpperCaseAlphaString);
					AddString(DigitsString);
					break;

				case EnumCharacterSet.Currency:
					AddString(DigitsString);
					AddString(CurrencyString);
					AddString(CurrencyPunctuationString);
					break;

				case EnumCharacterSet.Arithmetic:
					AddString(DigitsString);
					AddString(ArithmeticString);
					AddString(ArithmeticPunctuationString);
					break;

				case EnumCharacterSet.AllCharacters:
					AddString(LowerCaseAlphaString);
					AddString(UpperCaseAlphaString);
					AddString(DigitsString);
					AddString(PunctuationString);
					AddString(CurrencyString);
					AddString(ArithmeticString);
					break;

				default:
					// An unlisted value such as Custom leaves the set empty and does not change
					// m_CharSet.
					return;
			}
			// Assigned after the AddString calls, because each AddString that turns a flag on
			// resets m_CharSet to Custom.
			m_CharSet = inSet;
		}

		#endregion
		#region PublicMethods
		/// <summary>
		/// Indicates whether this character set is known to one of the CharacterSet enumerations defined in SmartZone.<p>
		/// Which defined character sets:<br></br>
		/// LowerCaseAlpha<br></br>
		/// UpperCaseAlpha<br></br>
		/// Digits<br></br>
		/// Punctuation<br></br>
		/// CurrencySymbols<br></br>
		/// ArithmeticSymbols<br></br>
		/// AllAlphas<br></br>
		/// AlphaNumeric<br></br>
		/// Currency<br></br>
		/// Arithmetic<br></br>
		/// AllCharacters<br></br></p>
		/// </summary>
		public bool IsKnownCharacterSet
		{
			get 
			{ 
				// A Custom set is compared with each predefined set in turn and, on a match, is
				// relabelled; so this getter can change m_CharSet, and with it the code
				// WriteParameters sends.
				if (m_CharSet == EnumCharacterSet.Custom)
				{
					if (CharacterSet.LowerCase.Equals(this))
						m_CharSet = EnumCharacterSet.LowerCaseAlpha;
					else if (CharacterSet.UpperCase.Equals(this))
						m_CharSet = EnumCharacterSet.UpperCaseAlpha;
					else if (CharacterSet.Digits.Equals(this))
						m_CharSet = EnumCharacterSet.Digits;
					else if (CharacterSet.Punctuation.Equals(this))
						m_CharSet = EnumCharacterSet.Punctuation;
					else if (CharacterSet.CurrencySymbols.Equals(this))
						m_CharSet = EnumCharacterSet.CurrencySymbols;
					else if (CharacterSet.ArithmeticSymbols.Equals(this))
						m_CharSet = EnumCharacterSet.ArithmeticSymbols;
					else if (CharacterSet.AllAlphas.Equals(this))
						m_CharSet = EnumCharacterSet.AllAlphas;
					else if (CharacterSet.AlphaNumeric.Equals(this))
						m_CharSet = EnumCharacterSet.AlphaNumeric;
					else if (CharacterSet.Currency.Equals(this))
						m_CharSet = EnumCharacterSet.Currency;
					else if (CharacterSet.Arithmetic.Equals(this))
						m_CharSet = EnumCharacterSet.Arithmetic;
					else if (CharacterSet.AllCharacters.Equals(this))
						m_CharSet = EnumCharacterSet.AllCharacters;
				}
				return m_CharSet != EnumCharacterSet.Custom; 
			}
		}

		/// <summary>
		/// a through z.
		/// </summary>
		public static CharacterSet LowerCase
		{
			// Each static property returns a new instance, so callers may modify it without
			// affecting others.
			get { return new CharacterSet(EnumCharacterSet.LowerCaseAlpha); }
		}


		/// <summary>
		/// A through Z.
		/// </summary>
		public static CharacterSet UpperCase
		{
			get	{ return new CharacterSet(EnumCharacterSet.UpperCaseAlpha); }
		}
		
		/// <summary>
		/// 0 through 9.
		/// </summary>
		public static CharacterSet Digits
		{
			get	{ return new CharacterSet(EnumCharacterSet.Digits); }
		}

		/// <summary>
		/// Punctuation !"#%&amp;'()*,-./:;?@[\]_{|}.
		/// </summary>
		public static CharacterSet Punctuation
		{
			get	{ return new CharacterSet(EnumCharacterSet.Punctuation); }
		}

		/// <summary>
		/// Currency symbols $¢£¥€.
		/// </summary>
		public static CharacterSet CurrencySymbols
		{
			get	{ return new CharacterSet(EnumCharacterSet.CurrencySymbols); }
		}

		/// <summary>
		/// Arithmetic symbols +&lt;=&gt;
		/// </summary>
		public static CharacterSet ArithmeticSymbols
		{
			get	{ return new CharacterSet(EnumCharacterSet.ArithmeticSymbols); }
		}

		/// <summary>
		/// All upper and lower case alphas.
		/// </summary>
		public static CharacterSet AllAlphas
		{
			get	{ return new CharacterSet(EnumCharacterSet.AllAlphas); }
		}

		/// <summary>
		/// 0-9, A-Z, a-z.
		/// </summary>
		public static CharacterSet AlphaNumeric
		{
			get	{ return new CharacterSet(EnumCharacterSet.AlphaNumeric); }
		}

		/// <summary>
		/// 0-9 plus special symbols.
		/// </summary>
		public static CharacterSet Currency
		{
			get	{ return new CharacterSet(EnumCharacterSet.Currency); }
		}

		/// <summary>
		/// 0-9, punctuation and arithmetic symbols.
		/// </summary>
		public static CharacterSet Arithmetic
		{
			get	{ return new CharacterSet(EnumCharacterSet.Arithmetic); }
		}

		/// <summary>
		/// All characters.
		/// </summary>
		public static CharacterSet AllCharacters
		{
			get { return new CharacterSet(EnumCharacterSet.AllCharacters); }
		}

		/// <summary>
		/// Determines whether two <b>CharacterSet</b> objects match.
		/// </summary>
		/// <param name="obj">the object to compare with this <b>CharacterSet</b></param>
		/// <returns>true or false</returns>
		public override bool Equals(object obj) 
		{
			if (obj != null && obj is CharacterSet) 
			{
				CharacterSet cs = (CharacterSet)obj;
				// Equality compares only the flags, not m_CharSet or m_Modified; a Custom set with
				// the same characters as Digits equals Digits.
				for (int i = 0; i < m_OnArray.Length; i++) 
				{
					if (m_OnArray[i] != cs.m_OnArray[i]) 
						return false;
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks to see if this character set contains a character
		/// </summary>
		/// <param name="character">a character to test with</param>
		/// <returns>true if character is in set, else no</returns>
		public virtual bool Contains(char character)
		{
			int index = CharToIndex(character);

			// Characters with no slot are never contained.
			if (index < 0)
				return false;

			return m_OnArray[CharToIndex(character)];
		}

		/// <summary>
		/// Adds characters to this CharacterSet
		/// </summary>
		/// <param name="characters">characters to try to add to this characterset</param>
		public virtual void Add(string characters)
		{
			AddString(characters);
		}

		/// <summary>
		/// Adds one character set to this character set
		/// </summary>
		/// <param name="inSet">a character set to add to this set</param>
		public virtual void Add (CharacterSet inSet)
		{
			for (int i = 0; i < inSet.m_OnArray.Length; i ++)
			{
				// A flag is changed, and the set marked modified and Custom, only when it actually
				// flips from off to on.
				if (inSet.m_OnArray[i] == true && m_OnArray[i] == false)
				{
					m_OnArray[i] = true;
					m_Modified = true;
					m_CharSet = EnumCharacterSet.Custom;
				}
			}
		}

		/// <summary>
		/// Removes characters from this CharacterSet which are contained in string
		/// </summary>
		/// <param name="characters">characters to try to remove from this characterset</param>
		public virtual void Remove(string characters)
		{
			for (int i = 0; i < characters.Length; i++)
			{
				int index = CharToIndex(characters[i]);
				if (index >= 0)
				{
					if (m_OnArray[index] == true)
					{
						m_OnArray[index] = false;
						m_Modified = true;
						m_CharSet = EnumCharacterSet.Custom;
					}
				}
			}
		}

		/// <summary>
		/// Removes one character set from this character set
		/// </summary>
		/// <param name="inSet">a character set to remove from this set</param>
		public virtual void Remove (CharacterSet inSet)
		{
			for (int i = 0; i < inSet.m_OnArray.Length; i ++)
			{
				if (inSet.m_OnArray[i] == true && m_OnArray[i] == true)
				{
					m_OnArray[i] = false;
					m_Modified = true;
					m_CharSet = EnumCharacterSet.Custom;
				}
			}
		}
		#endregion

		#region InternalMethods
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal void AddString (string characters)
		{
			// Characters with no slot are skipped without error, so adding unsupported characters
			// is a no-op.
			for (int i = 0; i < characters.Length; i ++)
			{
				int index = CharToIndex(characters[i]);
				if (index >= 0)
				{
					if (m_OnArray[index] == false)
					{
						m_OnArray[index] = true;
						m_Modified = true;
						m_CharSet = EnumCharacterSet.Custom;
					}
				}
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal string GetOnString()
		{
			StringBuilder b = new StringBuilder();
			// Output is in slot order, not in the order characters were added; slot 128 is emitted
			// as the character with code 8364.
			for (int index = 0; index < m_OnArray.Length; index ++)
			{
				if (m_OnArray[index] == true)
					b.Append(IndexToChar(index));
			}
			return b.ToString();
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal void WriteParameters(int smartZoneId, bool force)
		{
			if (force || m_Modified)
			{
				int ret = 0;
			
				// Known sets are sent as a numeric code; custom sets, and known sets whose code is
				// 0, are sent as the string of their characters.
				if (!IsKnownCharacterSet)
					ret = WorkerImports.WorkerSetCharacterSetString(smartZoneId, GetOnString());
				else
				{
					int charSet = WorkerDefineSet;
					if (charSet == 0)
						ret = WorkerImports.WorkerSetCharacterSetString(smartZoneId, GetOnString());
					else
						ret = WorkerImports.WorkerSetCharacterSetLong(smartZoneId, charSet);
				}
				if (ret != 0)
					ErrorHandler.HandleError(ret);
				// Cleared only after a successful or handled call, so the next non-forced write is
				// skipped.
				m_Modified = false;
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal void ReadParameters (int smartZoneId)
		{
			// Assumed Custom until the engine reports a known type that DefineSet maps.
			m_CharSet = EnumCharacterSet.Custom;

			int ret = 0;

			bool isKnown;
			ret = WorkerImports.WorkerCharacterSetIsKnown(smartZoneId, out isKnown);
			if (ret != 0)
				ErrorHandler.HandleError(ret);

			if (isKnown)
			{
				int charSet;
				ret = WorkerImports.WorkerGetCharacterSetType(smartZoneId, out charSet);
				if (ret != 0)
					ErrorHandler.HandleError(ret);
				m_CharSet = DefineSet(charSet);
			}

			// For a custom set the engine is asked about every slot, so 256 single-character
			// queries are made.
			if (m_CharSet == EnumCharacterSet.Custom)
			{
				Array.Clear(m_OnArray, 0, OnArraySize);

				for (int i = 0; i < OnArraySize; i ++)
				{
					bool isContained;

					string testChar = this.IndexToChar(i).ToString();

					ret = WorkerImports.WorkerCharacterSetIsContained(smartZoneId, testChar, out isContained);
					if (ret != 0)
						ErrorHandler.HandleError(ret);
				
					if (isContained)
						m_OnArray[i] = true;
				}
			}
			else
			{
				// A known type rebuilds the flags locally rather than querying each character.
				Set(m_CharSet);
			}
			// The state now matches the engine, so no write is needed until the set changes again.
			m_Modified = false;
		}
		#endregion
		#region InternalProperties
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		internal int WorkerDefineSet
		{
			get
			{
				// Codes sent to the engine; the combined sets are sums of others, for example 7 =
				// 1 + 2 + 4 and 272 = 256 + 16. These values must stay in step with DefineSet.
				int charSet = 0;
				switch(m_CharSet)
				{
					case EnumCharacterSet.LowerCaseAlpha:
						charSet = 1;
						break;
					case EnumCharacterSet.UpperCaseAlpha:
						charSet = 2;
						break;
					case EnumCharacterSet.AllAlphas:
						charSet = 3;
						break;
					case EnumCharacterSet.Digits:
						charSet = 4;
						break;
					case EnumCharacterSet.AlphaNumeric:
						charSet = 7;
						break;
					case EnumCharacterSet.Punctuation:
						charSet = 8;
						break;
					case EnumCharacterSet.CurrencySymbols:
						charSet = 16;
						break;
					case EnumCharacterSet.ArithmeticSymbols:
						charSet = 32;
						break;
					case EnumCharacterSet.AllCharacters:
						charSet = 255;
						break;
					case EnumCharacterSet.Currency:
						charSet = 272;
						break;
					case EnumCharacterSet.Arithmetic:
						charSet = 288;
						break;
					default:
						charSet = 0;
						break;
				}
				return charSet;
			}
		}
		#endregion
		#region PrivateOperations
		/// <summary>
		/// Inverse of WorkerDefineSet; any code it does not list maps to Custom.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private EnumCharacterSet DefineSet(long charSet)
		{
			switch (charSet)
			{
				case 1:
					return EnumCharacterSet.LowerCaseAlpha;
				case 2:
					return EnumCharacterSet.UpperCaseAlpha;
				case 3:
					return EnumCharacterSet.AllAlphas;
				case 4:
					return EnumCharacterSet.Digits;
				case 7:
					return EnumCharacterSet.AlphaNumeric;
				case 8:
					return EnumCharacterSet.Punctuation;
				case 16:
					return EnumCharacterSet.CurrencySymbols;
				case 32:
					return EnumCharacterSet.ArithmeticSymbols;
				case 255:
					return EnumCharacterSet.AllCharacters;
				case 272:
					return EnumCharacterSet.Currency;
				case 288:
					return EnumCharacterSet.Arithmetic;
			}
			return EnumCharacterSet.Custom;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private int CharToIndex (char inChar)
		{
			// Accepted slots are 33 to 125 except 94 and 96, plus 162, 163 and 165, plus 8217
			// mapped to 34 and 8364 mapped to 128. Everything else returns -1.
			int index = Convert.ToInt32(inChar);

			if (index >= 255)
			{
				switch (index)
				{
					case 8217:
						return 34;

					case 8364:
						return 128;
				}
				return -1;
			}

			if (index <= 32)
				return -1;

			if (index <= 125)
			{
				if (index == 94 || index == 96)
					return -1;
			}
			else if (index != 162 && index != 163 && index != 165)
				return -1;

			return index;
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private char IndexToChar (int inIndex)
		{
			char retChar;

			// Slot 128 stands for the character with code 8364, matching CharToIndex; any other
			// slot converts to the character with that code.
			if (inIndex == 128)
				inIndex = 8364;

			retChar = Convert.ToChar(inIndex);
	
			return retChar;
		}
		#endregion
	}
	#endregion
}
