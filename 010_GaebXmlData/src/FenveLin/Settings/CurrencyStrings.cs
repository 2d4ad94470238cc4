/*
 * Maps a currency code or symbol to a short code and a German long name, and gives value equality
 * over that pair. The parameterised constructor normalises its input and picks both strings in a
 * switch. Equality, hashing and ToString all read the same two properties, so changing either
 * property after construction changes how instances compare.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security.Permissions;

namespace FenveLin.Settings {
	public class CurrencyStrings {
		public string CurrencyShort { get; set; }
		public string CurrencyLong { get; set; }
		public CurrencyStrings() {
		}

		/// <summary>
		/// Null or empty input becomes "EUR", so the result always has both properties set.
		/// </summary>
		public CurrencyStrings(string  init) {
			if (init is null || init.Length == 0) {
				init = "EUR";
			}
			// Matching ignores surrounding spaces and case: " usd " becomes "USD" and hits the USD
			// case.
			init = init.Trim().ToUpper();
			switch(init) {
			// The symbols "€" and "$" store the code "EUR" or "USD", not the symbol, so they
			// compare equal to instances built from those codes.
			case "€" : 
				CurrencyShort = "EUR";
				CurrencyLong = "Euro";
				break;
			case "EUR" : 
				CurrencyShort = init;
				CurrencyLong = "Euro";
				break;
			case "CHF" : 
				CurrencyShort = init;
				CurrencyLong = "Schweizer Franken";
				break;
			case "DKK" : 
				CurrencyShort = init;
				CurrencyLong = "Dänische Kronen";
				break;
			case "GBP" : 
				CurrencyShort = init;
				CurrencyLong = "Pfund Sterling";
				break;
			case "HUF" : 
				CurrencyShort = init;
				CurrencyLong = "Forint";
				break;
			case "LTL" : 
				CurrencyShort = init;
				CurrencyLong = "Litas";
				break;
			case "LVL" : 
				CurrencyShort = init;
				CurrencyLong = "Lats";
				break;
			case "NOK" : 
				CurrencyShort = init;
				CurrencyLong = "Norwegische Kronen";
				break;
			case "PLN" : 
				CurrencyShort = init;
				CurrencyLong = "Polnische Zloty";
				break;
			case "RON" : 
				CurrencyShort = init;
				CurrencyLong = "Rumänischer Leu";
				break;
			case "SEK" : 
				CurrencyShort = init;
				CurrencyLong = "Schwedische Krone";
				break;
			case "TRY" : 
				CurrencyShort = init;
				CurrencyLong = "Türkische Lira";
				break;
			case "$" : 
				CurrencyShort = "USD";
				CurrencyLong = "US-Dollar";
				break;
			case "USD" : 
				CurrencyShort = init;
				CurrencyLong = "US-Dollar";
				break;
			case "DM" : 
				CurrencyShort = init;
				CurrencyLong = "Deutsche Mark";
				break;
			// Any code not listed, such as "JPY", silently becomes EUR.
			default : 
				CurrencyShort = "EUR";
				CurrencyLong = "Euro";
				break;

			}
		}

		/// <summary>
		/// The constructor also accepts LTL and LVL, which this list does not contain.
		/// </summary>
		public static string[] DefaultCurrencies() {
			return new string[] {"EUR", "CHF", "DKK", "GBP", "HUF", "NOK", "PLN", "RON", "SEK", "TRY", "USD", "DM"};
		}

		public static bool operator ==(CurrencyStrings op1, CurrencyStrings op2) {
			// Casting to object avoids calling this operator again when checking for null.
			bool op1n = (object)op1 == null;
			bool op2n = (object)op2 == null;
			bool bothnull = op1n && op2n;
			bool nonull = !op1n && !op2n;
			if (bothnull) return true;
			if (!nonull) return false;
			return op1.CurrencyShort == op2.CurrencyShort && op1.CurrencyLong == op2.CurrencyLong;
		}
		public static bool operator !=(CurrencyStrings op1, CurrencyStrings op2) {
			return !(op1 == op2);
		}
		public override bool Equals(object op2) {
			if (!(op2 is CurrencyStrings)) {
				return false;
			}
			return this == (CurrencyStrings)op2;
		}
		/// <summary>
		/// Built from both compared strings, so equal instances get equal hashes.
		/// </summary>
		public override int GetHashCode() {
			return (CurrencyShort + CurrencyLong).GetHashCode();
		}
		public override string ToString() {
			return $"{CurrencyShort} {CurrencyLong}";
		}
	} // class
} // namespace
