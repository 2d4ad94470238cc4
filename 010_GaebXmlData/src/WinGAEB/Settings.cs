/*
 * Holds the application settings, a GAEB90 flag and the CTR address, and a manager that exposes
 * them together with a currency-change callback.
 */
using System;

namespace WinGAEB
{
    public class ApplicationSettings
    {
        public Boolean GAEB90InsistComplTSBField { get; set; }
        public CTRAddress CTR { get; set; }
    }


    public class SettingsManager
    {
	    public void SetCurrencyFromLV(WinGAEB.Settings.CurrencyStrings value)
        {
        }

        public ApplicationSettings WinGAEBApplicationSettings { get; set; }

        public delegate void CurrencyChangedType(WinGAEB.Settings.CurrencyStrings newVal);
        static CurrencyChangedType fr;
        /// <summary>
        /// Starts as an empty delegate, so it can be invoked before anyone subscribes, without a
        /// null check.
        /// </summary>
        public CurrencyChangedType CurrencyChanged = new CurrencyChangedType(delegate (WinGAEB.Settings.CurrencyStrings newVal) { });
    }
}
