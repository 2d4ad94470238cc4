/*
 * Exposes a CurrencyChanged callback that starts as a no-op delegate, so it can be invoked before
 * anyone subscribes.
 */
namespace FenveLin
{
    public class SettingsManagerBase
    {
        public delegate void CurrencyChangedType(Settings.CurrencyStrings newVal);
        public CurrencyChangedType CurrencyChanged = delegate (FenveLin.Settings.CurrencyStrings newVal) { return; };
    }
}
