using System;
using System.Linq;
using System.Globalization;

namespace FenveLin.Import
{
	/// <summary>
	/// format masks here! We are not using three digit counts for prices, only two!
    /// fixed point masks with span, delimiter and sign bit
	/// </summary>
	public class FixedPointMask
	{
		#region Member variables

		private int _rightDecimalDigits;		// = 2 (not 3
		private char _delimiter;               // localized decimal separator

		#endregion
        #region Constructors
        public FixedPointMask(int rightDecimalDigits)
		{
			this._rightDecimalDigits = rightDecimalDigits;
			CultureInfo currentCult = System.Globalization.CultureInfo.CurrentCulture;
			this._delimiter = System.Convert.ToChar(currentCult.NumberFormat.NumberDecimalSeparator);
		}

        public FixedPointMask(int rightDecimalDigits, char delimiter)
        {
            _rightDecimalDigits = rightDecimalDigits;
            _delimiter = delimiter;            
        }
        #endregion

		/// <summary>
		/// removes a leading zeroesand inserts a separator character
		/// </summary>
		/// <param name="rawQty">The QU string as found in the quote file( = without dot or comma)</param>
		/// <returns>QU value with decimal delimiter</returns>
		public string PrettyPrint(string rawQty)
		{
			string quText = "";
            // An empty trim set removes leading whitespace only.
            string trimmedQty = rawQty.TrimStart(new char[] { });
			bool nonZeroSeen = false;

            // Digits are walked from the right, and the delimiter is inserted after
            // _rightDecimalDigits of them. Example with 2 digits: "00012345" becomes "000123,45",
            // then "123,45".
            if (trimmedQty.Length > _rightDecimalDigits)
            {
                int iCtr = 0;
                // alle raus die hinter dem Trenner stehen, desweiteren alle auch die in der Mitte stehen
                foreach (char charToVerify in Enumerable.Reverse(trimmedQty.ToCharArray(0, trimmedQty.Length)))
                {
                    if (iCtr++ == _rightDecimalDigits)
                    {
                        quText = _delimiter + quText;
                    }
                    // nonZeroSeen  - ist nur true wenn Zahlen von 1 ? 10 gefunden werden
                    if (!nonZeroSeen && (iCtr > _rightDecimalDigits) && (charToVerify > '0') && (charToVerify <= '9'))
                    {
                        nonZeroSeen = true;
                    }
                    quText = charToVerify + quText;
                }
                // nonZeroSeen ist nur true wenn von 1-10 Zahlen gefunden werden
                if (nonZeroSeen)
                {
                    // Null an der Stelle 1.00 raus
                    quText = quText.TrimStart(new char[] { '0' });
                }
                else if (quText.Length > (_rightDecimalDigits + 2))
                {
                    quText = quText.Substring(quText.Length - (_rightDecimalDigits + 2));
                }
            }
            else if (trimmedQty.Length == _rightDecimalDigits)
            {
                // Exactly _rightDecimalDigits digits means a value below one: "45" becomes "0,45".
                quText = "0" + _delimiter + trimmedQty;
            }
            else if (trimmedQty == "0")
            {
                quText = "0";
            }

			// Shorter input other than "0" gives an empty string.
			return quText;
		}
	}
}
