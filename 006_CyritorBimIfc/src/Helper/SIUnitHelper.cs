/*
 * Turns a unit name and prefix from the model into a display symbol and a numeric factor.
 * GetString joins two private lookups, prefix symbol then unit symbol, while PrefixFactor gives
 * the power of ten of the prefix alone. The three switches share no state and can be called in any
 * order.
 */
using Cyritor.Bim.Ifc;

namespace Cyritor.Bim.Helper
{
    /// <summary>
    /// Symbols and factors of the SI units and prefixes the model declares.
    /// </summary>
    public static class SIUnitHelper
    {
        /// <summary>
        /// The prefix symbol goes before the unit symbol, so Milli and Square_Metre give "mm²";
        /// an unknown name or prefix adds nothing.
        /// </summary>
        public static string GetString(IfcUnitName name, IfcUnitPrefix prefix)
        {
            // Kilo with Metre gives "k" + "m" = "km"; with None the prefix part is empty and only
            // "m" is left.
            return PrefixSymbol(prefix) + UnitSymbol(name);
        }

        /// <summary>
        /// Factor of the prefix against the unprefixed unit, e.g. 0.001 for Milli; None and
        /// Unknown give 1.
        /// </summary>
        public static double PrefixFactor(IfcUnitPrefix prefix)
        {
            // Multiplying by the factor converts to the unprefixed unit: 250 with Centi becomes
            // 2.5.
            switch (prefix)
            {
                case IfcUnitPrefix.Exa: return 1e18;
                case IfcUnitPrefix.Peta: return 1e15;
                case IfcUnitPrefix.Tera: return 1e12;
                case IfcUnitPrefix.Giga: return 1e9;
                case IfcUnitPrefix.Mega: return 1e6;
                case IfcUnitPrefix.Kilo: return 1e3;
                case IfcUnitPrefix.Hecto: return 1e2;
                case IfcUnitPrefix.Deca: return 1e1;
                case IfcUnitPrefix.Deci: return 1e-1;
                case IfcUnitPrefix.Centi: return 1e-2;
                case IfcUnitPrefix.Milli: return 1e-3;
                case IfcUnitPrefix.Micro: return 1e-6;
                case IfcUnitPrefix.Nano: return 1e-9;
                case IfcUnitPrefix.Pico: return 1e-12;
                case IfcUnitPrefix.Fempto: return 1e-15;
                case IfcUnitPrefix.Atto: return 1e-18;
                // Any value without a case, including an out-of-range cast, leaves a quantity
                // unchanged.
                default: return 1.0;
            }
        }

        /// <summary>
        /// The cases match PrefixFactor one for one, so a prefix with a factor other than 1 also
        /// has a symbol; Deca is the only two-letter symbol.
        /// </summary>
        private static string PrefixSymbol(IfcUnitPrefix prefix)
        {
            switch (prefix)
            {
                case IfcUnitPrefix.Exa: return "E";
                case IfcUnitPrefix.Peta: return "P";
                case IfcUnitPrefix.Tera: return "T";
                case IfcUnitPrefix.Giga: return "G";
                case IfcUnitPrefix.Mega: return "M";
                case IfcUnitPrefix.Kilo: return "k";
                case IfcUnitPrefix.Hecto: return "h";
                case IfcUnitPrefix.Deca: return "da";
                case IfcUnitPrefix.Deci: return "d";
                case IfcUnitPrefix.Centi: return "c";
                case IfcUnitPrefix.Milli: return "m";
                // This and the ³, ², ° and Ω symbols below are not ASCII, so the result needs a
                // font and encoding that show them.
                case IfcUnitPrefix.Micro: return "µ";
                case IfcUnitPrefix.Nano: return "n";
                case IfcUnitPrefix.Pico: return "p";
                case IfcUnitPrefix.Fempto: return "f";
                case IfcUnitPrefix.Atto: return "a";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// A name without a case gives an empty string, so GetString then returns only the prefix,
        /// e.g. "k" for Kilo.
        /// </summary>
        private static string UnitSymbol(IfcUnitName name)
        {
            switch (name)
            {
                case IfcUnitName.Ampere: return "A";
                case IfcUnitName.Becquerel: return "Bq";
                case IfcUnitName.Candela: return "cd";
                case IfcUnitName.Coulomb: return "C";
                // The exponent is part of the unit symbol, so Milli with Cubic_Metre gives "mm³",
                // while PrefixFactor still returns 1e-3, the factor of the prefix alone, not 1e-9.
                case IfcUnitName.Cubic_Metre: return "m³";
                case IfcUnitName.Degree_Celsius: return "°C";
                case IfcUnitName.Farad: return "F";
                case IfcUnitName.Gram: return "g";
                case IfcUnitName.Gray: return "Gy";
                case IfcUnitName.Henry: return "H";
                case IfcUnitName.Hertz: return "Hz";
                case IfcUnitName.Joule: return "J";
                case IfcUnitName.Kelvin: return "K";
                case IfcUnitName.Lumen: return "lm";
                case IfcUnitName.Lux: return "lx";
                case IfcUnitName.Metre: return "m";
                case IfcUnitName.Mole: return "mol";
                case IfcUnitName.Newton: return "N";
                case IfcUnitName.Ohm: return "Ω";
                case IfcUnitName.Pascal: return "Pa";
                case IfcUnitName.Radian: return "rad";
                case IfcUnitName.Second: return "s";
                case IfcUnitName.Siemens: return "S";
                case IfcUnitName.Sievert: return "Sv";
                case IfcUnitName.Square_Metre: return "m²";
                case IfcUnitName.Steradian: return "sr";
                case IfcUnitName.Tesla: return "T";
                case IfcUnitName.Volt: return "V";
                case IfcUnitName.Watt: return "W";
                case IfcUnitName.Weber: return "Wb";
                case IfcUnitName.Foot: return "ft";
                case IfcUnitName.Square_Foot: return "ft²";
                default: return string.Empty;
            }
        }
    }
}
