/*
 * Looks up one entry in a semicolon-separated "key:value" style string, comparing keys without
 * regard to case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FenveLin
{
    public class WinGAEBStyleBase
    {
        /// <summary>
        /// Returns the first entry whose key matches and whose value is not blank; the pair it
        /// returns is lowercased and trimmed. Entries without exactly one colon are skipped.
        /// Example: "Color: Red; size:12" with key "COLOR" gives ("color", "red") and true. No
        /// match, or a null string, gives false with the pair ("", ""). The key argument itself is
        /// not trimmed.
        /// </summary>
        public static bool GetKeyValuePairFromStyleString( string styleString, string key, out KeyValuePair<string, string> keyValuePair)
        {
            bool retVal = false;
            keyValuePair = new KeyValuePair<string, string>("", "");
            if (styleString != null)
            {
                string[] parts = styleString.Split(';');
                foreach (string part in parts)
                {
                    if (!String.IsNullOrWhiteSpace(part))
                    {
                        string[] styleParts = part.Split(':');
                        if (styleParts.Length == 2)
                        {
                            string partKey = styleParts[0].ToLower(CultureInfo.InvariantCulture).Trim();
                            string partValue = styleParts[1].ToLower(CultureInfo.InvariantCulture).Trim();
                            if (partKey == key.ToLower(CultureInfo.InvariantCulture)
                                && !String.IsNullOrWhiteSpace(partValue))
                            {
                                keyValuePair = new KeyValuePair<string, string>(partKey, partValue);
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }
    }
}
