/*
 * Turns a free-form currency input into a normalized short code and a German long name, and
 * compares instances by value. The constructor is the only place the two properties get their
 * values, and unknown or missing input falls back to Euro. DefaultCurrencies lists the codes the
 * constructor recognizes, so each of them maps back to itself.
 */
using System;

namespace WinGAEB.Settings
{
    public class CurrencyStrings
    {
        public string CurrencyShort { get; set; }
        public string CurrencyLong { get; set; }

        public CurrencyStrings(string init)
        {
            // Null or empty input becomes EUR; whitespace-only input such as "  " is not caught
            // here, but it trims to "" and reaches the default case, so it also ends as EUR.
            if (init == null || init.Length == 0)
            {
                init = "EUR";       // Defaultvalue
            }

            // Trimming and upper-casing before the switch lets " usd " match the "USD" case; the
            // symbols "€" and "$" pass through unchanged.
            init = init.Trim().ToUpper();

            switch (init)
            {
                // A currency symbol is mapped to its code, so "€" yields CurrencyShort "EUR"
                // rather than the symbol.
                case "€":
                    CurrencyShort = "EUR";
                    CurrencyLong = "Euro";
                    break;
                case "EUR":
                    CurrencyShort = init;
                    CurrencyLong = "Euro";
                    break;
                case "CHF":
                    CurrencyShort = init;
                    CurrencyLong = "Schweizer Franken";
                    break;
                case "DKK":
                    CurrencyShort = init;
                    CurrencyLong = "Dänische Kronen";
                    break;
                case "GBP":
                    CurrencyShort = init;
                    CurrencyLong = "Pfund Sterling";
                    break;
                case "HUF":
                    CurrencyShort = init;
                    CurrencyLong = "Forint";
                    break;
                case "LTL":
                    CurrencyShort = init;
                    CurrencyLong = "Litas";
                    break;
                case "LVL":
                    CurrencyShort = init;
                    CurrencyLong = "Lats";
                    break;
                case "NOK":
                    CurrencyShort = init;
                    CurrencyLong = "Norwegische Kronen";
                    break;
                case "PLN":
                    CurrencyShort = init;
                    CurrencyLong = "Polnische Zloty";
                    break;
                case "RON":
                    CurrencyShort = init;
                    CurrencyLong = "Rumänischer Leu";
                    break;
                case "SEK":
                    CurrencyShort = init;
                    CurrencyLong = "Schwedische Krone";
                    break;
                case "TRY":
                    CurrencyShort = init;
                    CurrencyLong = "Türkische Lira";
                    break;
                case "$":
                    CurrencyShort = "USD";
                    CurrencyLong = "US-Dollar";
                    break;
                case "USD":
                    CurrencyShort = init;
                    CurrencyLong = "US-Dollar";
                    break;
                case "DM":
                    CurrencyShort = init;
                    CurrencyLong = "Deutsche Mark";
                    break;
                // Any unlisted input, for example "JPY", silently becomes EUR, so CurrencyShort
                // never holds a code outside this switch.
                default:
                    CurrencyShort = "EUR";    // Defaultvalue
                    CurrencyLong = "Euro";
                    break;
            }
        }

        /// <summary>
        /// A new array is built on each call, so callers may change it without affecting later
        /// calls.
        /// </summary>
        public static string[] DefaultCurrencies()
        {
            string[] values = new string[] { "EUR", "CHF", "DKK", "GBP", "HUF", "LTL", "LVL", "NOK", "PLN", "RON", "SEK", "TRY", "USD", "DM" };
            return values;
        }

        /// <summary>
        /// Both operands are cast to object so the null checks do not call this operator again; two
        /// nulls are equal, exactly one null is unequal.
        /// </summary>
        public static bool operator == (CurrencyStrings op1, CurrencyStrings op2)
        {
            bool iAmNull = (object)op1 == null && (object)op2 == null;
            bool bothAreNotNull = (object)op1 != null && (object)op2 != null;

            if (iAmNull)
            {
                return true;
            }
            else if (!bothAreNotNull)
            {
                return false;
            }
            else
            {
                return op1.CurrencyShort == op2.CurrencyShort && op1.CurrencyLong == op2.CurrencyLong;
            }
        }

        public static bool operator !=(CurrencyStrings op1, CurrencyStrings op2)
        {
            return !(op1 == op2);
        }

        public override bool Equals(object op2)
        {
            // A null argument or an argument of another type gives false; otherwise the value
            // comparison of == decides.
            return (op2 is CurrencyStrings) && this == (CurrencyStrings)op2;
        }

        /// <summary>
        /// The hash is built from the same two fields that == compares, so instances that compare
        /// equal get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            string hashString = this.CurrencyShort + this.CurrencyLong;
            return hashString.GetHashCode();
        }

        /// <summary>
        /// Gives, for example, "USD US-Dollar".
        /// </summary>
        public override string ToString()
        {
            return $"{CurrencyShort} {CurrencyLong}";
        }

    }

}
