/*
 * Parses, validates and regenerates hyphen-separated license strings. Each string encodes an
 * optional expiry date, a 32-bit set of feature bits, a workplace count, an optional seconds stamp
 * with an algorithm character, a checksum and a free-text identifier. LoadLicenseKey splits the
 * text into these fields, rebuilds the canonical string with CreateLicenseString, and accepts the
 * key only if the rebuilt text equals the input exactly. That single comparison checks both the
 * checksum and the formatting. Helper properties turn the feature bits into display names, format
 * lists and time-limit answers. Equality and hashing rest only on the originally loaded text.
 */
using System;
using System.Collections.ObjectModel;

namespace FenveLin.CopyProtection
{
    public class LicenseKey
    {
        /// <summary>
        /// Raw text last given to LoadLicenseKey. ToString falls back on it for invalid keys, and
        /// equality and hashing use it.
        /// </summary>
        private string _loadedKey;
        /// <summary>
        /// Set only by LoadLicenseKey, so keys built by the factory methods stay invalid.
        /// </summary>
        private bool _valid;
        private string _aganIdentifier;
        private DateTime _timeLimit;
        private FeatureCode _features;

        // these features are not licensable, all other features are previously licensed, therefore they are used to create the viewer license option
        private const FeatureCode _licenseViewer = FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83 | FeatureCode.F_D85 | FeatureCode.F_D86 | FeatureCode.F_FREMD_DA84;

        // these features are not licensable, all other features are previously licensed, therefore they are used to create the demo license option
        private const FeatureCode _licenseDemo = FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83 | FeatureCode.F_D84 | FeatureCode.F_D85 | FeatureCode.F_D86 | FeatureCode.F_GAEB_XML | FeatureCode.F_KONVERT | FeatureCode.F_AG_FEST | FeatureCode.F_AN_FEST | FeatureCode.F_DEMO;

        /// <summary>
        /// Feature set given to keys from CreateVerifiererLicense. Like the viewer set, it leaves
        /// out F_D84.
        /// </summary>
        private const FeatureCode _licenseVerifier = FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83 | FeatureCode.F_D85 | FeatureCode.F_D86 | FeatureCode.F_VALIDIERUNG;

        /// <summary>
        /// The identifier strings also act as markers: IsViewerLicense compares AGANIdentifier with
        /// the verifier one.
        /// </summary>
        public const string DemoLicenseAGANIdentifier = "melrelin DEMO";
        public const string ViewerLicenseAGANIdentifier = "melrelin Viewer";
        public const string VerfifierLicenseAGANIdentifier = "melrelin Verifier";
        

        public LicenseKey()
        {
            _loadedKey = "";
            _valid = false;
            _aganIdentifier = "";
            // default(DateTime) here is what HasTimeLimit reads as "no date stored".
            TimeLimit = new DateTime();
            Workplaces = 0;
            _features = FeatureCode.F_None;
            CommandLineKey = false;
            AddedFromLicenseFile = false;
        }

        /// <summary>
        /// Validity is recorded in ValidLicense rather than by throwing, so a malformed string just
        /// yields an invalid key.
        /// </summary>
        public LicenseKey(string licenseKey, bool ignoreGaebXmlFeature = false) : this()
        {
            LoadLicenseKey(licenseKey, ignoreGaebXmlFeature);
        }

        /// <summary>
        /// A null licenseString passes a null key, which loads as an empty, invalid key.
        /// </summary>
        public LicenseKey(LicenseString licenseString, bool ignoreGaebXmlFeature = false) : this(licenseString?.LicenseKey, ignoreGaebXmlFeature)
        {
            if (licenseString != null && licenseString.AddedFromLicenseFile)
            {
                AddedFromLicenseFile = true;
            }
        }

        /// <summary>
        /// The copy re-parses the source's loaded text with ignoreGaebXmlFeature left at false, so
        /// validity is recomputed rather than copied. CommandLineKey is not carried over.
        /// </summary>
        public LicenseKey(LicenseKey licenseKey) : this()
        {
            LoadLicenseKey(licenseKey._loadedKey);
            if (licenseKey.AddedFromLicenseFile)
            {
                AddedFromLicenseFile = true;
            }
        }

        public string Key
        {
            get
            {
                return ToString();
            }
        }
        public bool CommandLineKey
        {
            set; get;
        }
        public bool AddedFromLicenseFile
        {
            set; get;
        }

        public string AGANIdentifier
        {
            get
            {
                return _aganIdentifier;
            }
            // Null is ignored, and longer values are cut to 60 characters. Because the identifier
            // is part of the regenerated string, a key whose identifier exceeds 60 characters
            // cannot match on reload and loads as invalid.
            set
            {
                if (value != null)
                {
                    _aganIdentifier = value;
                    if (_aganIdentifier.Length > 60)
                        _aganIdentifier = _aganIdentifier.Substring(0, 60);
                }
            }
        }

        public bool IsPortalLicense
        {
            get
            {
                // A key with neither F_AG_FEST nor F_AN_FEST counts as a portal license, and that
                // includes an empty key with no features.
                return (Features & (FeatureCode.F_AG_FEST | FeatureCode.F_AN_FEST)) == 0;
            }
        }
        public bool HasFeatureCommandLine
        {
            get
            {
                return (Features & FeatureCode.F_KOMMANDOZEILE) != 0;
            }
        }


        public bool ValidLicense
        {
            get
            {
                return _valid;
            }
        }

        public string LicenseName
        {
            get
            {
                return FeatureCodeToLicenseName((int)Features);
            }
        }

        public string FeatureCodeToLicenseName(int featureCode)
        {
            string name;
            // Bits 24 to 27 are forced on before matching, so codes that differ only there map to
            // the same name. That is why every case label has that nibble set.
            switch (featureCode | 0xF000000)
            {
                //  Bietertool 
                case 0x0F0480FC:
                case 0x0F1480FC:
                    name = "melrelinxml Bietertool Basis";
                    break;
                case 0x0F25E0FC:
                case 0x0F35E1FC:
                    name = "melrelinxml Bietertool Plus";
                    break;
                case 0x0F2DE0FF:
                case 0x0F3DE3FF:
                    name = "melrelinxml Bietertool Pro";
                    break;
                case 0x0F25E8FC:
                case 0x0F35E8FC:
                    name = "melrelinxml Bietertool Abo";
                    break;
                //  Validierungstool 
                case 0x0FB7E0FC:
                    name = "melrelinxml Validierungstool Basis";
                    break;
                case 0x0FB7E1FC:
                    name = "melrelinxml Validierungstool Plus";
                    break;
                case 0x0FE3E0FC:
                case 0x0FEBE0FE:
                case 0x0FFBE3FE:
                    name = "melrelinxml Validierungstool Pro";
                    break;
                //  Validierungstool mit Preisspiegel 
                case 0x2FA7E0FC:
                case 0x2FB7F0FC:
                    // This feature pattern is split by workplace count: fewer than 5 gives the
                    // Basis name, and 5 or more gives the Plus name.
                    if (Workplaces < 5)
                        name = "melrelinxml Validierungstool mit Preisspiegel Basis";
                    else
                        name = "melrelinxml Validierungstool mit Preisspiegel Plus";
                    break;
                case 0x0FA7E8FC:
                    name = "melrelinxml Validierungstool Abo-Lizenz";
                    break;
                case 0x2FB7F2FC:
                    name = "melrelinxml Validierungstool mit Preisspiegel Pro";
                    break;
                //  BCF
                case 0x4F8080FC:
                    name = "melrelinxml Portallizenz";
                    break;
                case 0x4F8090FC:
                    name = "melrelinxml Portallizenz (BC)";
                    break;
                //  melrelinXML for SAP
                case 0x1FE3E0FC:
                case 0x1FF3E1FC:
                    name = "melrelinxml für SAP";
                    break;
                case 0x1FEBE0FE:
                case 0x1FFBE1FE:
                    name = "melrelinxml für SAP mit Leistungserfassung";
                    break;
                case 0x0F31E8FC:
                    name = "freie Bieterlizenz";
                    break;
                default:
                    // Codes that match no exact pattern are classified by single bits, tested in
                    // this order. A code with both 0x20000 and 0x40000 set is therefore named by
                    // the first test.
                    if ((featureCode & 0x20000) != 0)
                        name = "melrelinxml Validierungstool (individuell)";
                    else if ((featureCode & 0x40000) != 0)
                        name = "melrelinxml Bietertool (individuell)";
                    else
                        name = "Individuelle Lizenz";
                    break;
            }
            return name;
        }

        public string WorkplacesString
        {
            get
            {
                string workplaces = this.Workplaces.ToString();
                // An exact match of this feature set wins over the company-license case, so such a
                // key shows "Unbegrenzt" even with 255 workplaces. Otherwise 255 shows
                // "Firmenlizenz", and any other count shows its decimal value.
                if (Features == (FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83 | FeatureCode.F_D84 |
                                FeatureCode.F_D85 | FeatureCode.F_D86 |
                                FeatureCode.F_PLUS | FeatureCode.F_EXCEL | FeatureCode.F_GAEB_XML | FeatureCode.F_AG_FEST))
                {
                    workplaces = "Unbegrenzt";
                }
                else if (Workplaces == 255)
                {
                    workplaces = "Firmenlizenz";
                }

                return workplaces;
            }
        }
        public DateTime TimeLimit { get => _timeLimit; set => _timeLimit = value; }
        public bool HasTimeLimit
        {
            get
            {
                // A key is time-limited if F_ZEITBEGRENZT is set or if a date other than
                // default(DateTime) is stored.
                if ((Features & FeatureCode.F_ZEITBEGRENZT) == 0)
                {
                    return _timeLimit != new DateTime();
                }
                else
                    return true;
            }
        }
        public bool TimeLimitCheck()
        {
            bool result = true;
            if (HasTimeLimit)
            {
                // Fails only when the limit lies strictly before now; a key without a limit
                // passes.
                if (DateTime.Compare(_timeLimit, DateTime.Now) == -1)
                {
                    result = false;
                }
            }
            return result;
        }
        public int? TimeLimitForecast()
        {
            int? count = null;

            // Returns null when there is no limit or when the limit is 31 days or more ahead.
            // Otherwise it returns whole days remaining, truncated toward zero: 10.5 days left
            // gives 10, and a limit 2.3 days past gives -2.
            if (HasTimeLimit)
            {
                DateTime limit = DateTime.Now;
                //Forecast for 1 month
                limit = limit.AddDays(31);
                if (DateTime.Compare(_timeLimit, limit) < 0)
                {
                    count = (_timeLimit - DateTime.Now).Days;
                }
            }
            return count;
        }

        public bool VersionCheck()
        {
            bool result = false;
            // LoadLicenseKey fills AlgorithmChar only for keys in the long format, so a
            // short-format key fails unless the property is set afterwards. Among the four release
            // bits, exactly F_RELEASE_1 must be set.
            if (!string.IsNullOrWhiteSpace(this.AlgorithmChar))
            {
                if(((Features & FeatureCode.F_RELEASE_1) != 0)
                    && ((Features & FeatureCode.F_RELEASE_2) == 0)
                    && ((Features & FeatureCode.F_RELEASE_3) == 0)
                    && ((Features & FeatureCode.F_RELEASE_4) == 0))
                {
                    result=true;
                }
            }
                return result;
        }

        public int Workplaces
        {
            get;
            set;
        }
        public FeatureCode Features
        {
            get
            {
                return _features;
            }
            // Only code inside this class assigns features: LoadLicenseKey and the initializers in
            // the factory methods.
            private set
            {
                _features = value;
            }
        }

        public string SecondsStamp
        {
            get;
            set;
        }
        public string AlgorithmChar
        {
            get;
            set;
        }
        public string GAEBFileFormats
        {
            get
            {
                string formats = "";
                // Enum.GetValues returns values sorted by unsigned magnitude, so formats appear in
                // bit order. The loop stops once F_XML has been visited, whether or not it is set,
                // so values after it are never listed here.
                foreach (FeatureCode featureCode in Enum.GetValues(typeof(FeatureCode)))
                {
                    if(featureCode == FeatureCode.F_None || featureCode == FeatureCode.F_ZEITBEGRENZT)
                    {
                        continue;
                    }
                    string currentCode = Enum.GetName(typeof(FeatureCode), featureCode);
                    if ((Features & featureCode) != 0)
                    {
                        if (currentCode.StartsWith("F_D"))
                        {
                            // F_Dnn becomes "Xnn/Dnn, ", so F_D83 gives "X83/D83, ". The trailing
                            // separator of the last entry is trimmed on return.
                            formats += currentCode.Replace("F_D", "X");
                            formats += "/" + currentCode.Replace("F_D", "D") + ", ";
                        }
                        else if (currentCode.StartsWith("F_X"))
                        {
                            formats += currentCode.Replace("F_X", "X") + ", ";
                        }
                    }
                    if (featureCode == FeatureCode.F_XML)
                    {
                        break;
                    }
                }
                return formats.TrimEnd(' ', ',');
            }
        }
        public string OtherFileFormats
        {
            get
            {
                string formats = "";
                // noComma suppresses the separator before the first entry only. The result is "A,
                // B, C" with no trailing comma, or empty when none of these bits is set.
                bool noComma = true;
                foreach (FeatureCode featureCode in Enum.GetValues(typeof(FeatureCode)))
                {
                    string currentCode = null;
                    switch (featureCode)
                    {
                        case FeatureCode.F_XSLT:
                        case FeatureCode.F_XPAGE:
                        case FeatureCode.F_PDF:
                        case FeatureCode.F_KANKORE:
                        case FeatureCode.F_SIGNATUR:
                        case FeatureCode.F_VERSCHLUESSELUNG:
                            if ((Features & featureCode) != 0)
                            {
                                currentCode = Enum.GetName(typeof(FeatureCode), featureCode);
                                if (noComma)
                                {
                                    noComma = false;
                                }
                                else
                                {
                                    formats += ", ";
                                }
                                formats += currentCode.Replace("F_", "");
                            }
                            break;
                        case FeatureCode.F_FREMD_DA84:
                            if ((Features & featureCode) != 0)
                            {
                                if (noComma)
                                {
                                    noComma = false;
                                }
                                else
                                {
                                    formats += ", ";
                                }
                                formats += "FREMD DA84";
                            }
                            break;
                        case FeatureCode.F_PSS:
                            if ((Features & featureCode) != 0)
                            {
                                if (noComma)
                                {
                                    noComma = false;
                                }
                                else
                                {
                                    formats += ", ";
                                }
                                formats += "PREISSPIEGEL";
                            }
                            break;
                        case FeatureCode.F_ABO:
                            if ((Features & featureCode) != 0)
                            {
                                if (noComma)
                                {
                                    noComma = false;
                                }
                                else
                                {
                                    formats += ", ";
                                }
                                formats += "ABO";
                            }
                            break;
                        case FeatureCode.F_BIM:
                            if ((Features & featureCode) != 0)
                            {
                                if (noComma)
                                {
                                    noComma = false;
                                }
                                else
                                {
                                    formats += ", ";
                                }
                                formats += "BIM/IFC";
                            }
                            break;
                    }
                }
                return formats;
            }
        }

        // quote <uint32_t *licenseID><uint32_t *characteristic><uint8_t *workplaces>[-<uint32_t *anzahl_sec>-<char version>]
        public bool LoadLicenseKey(string licenseKey, bool ignoreGaebXmlFeature = false)
        {
            // Features, workplaces, seconds stamp and algorithm character are reset first, so a
            // failed parse leaves none of them behind. _valid stays false unless every later step
            // succeeds.
            bool success = false;
            _valid = false;

            _loadedKey = licenseKey;
            Features = FeatureCode.F_None;
            Workplaces = 0;
            SecondsStamp = null;
            AlgorithmChar = null;
            bool timeLimitKey = false;
            if (!string.IsNullOrWhiteSpace(licenseKey))
            {
                // parse readable license key string
                try
                {
                    // The identifier may itself contain hyphens, so the parts after the fixed
                    // fields are re-joined below.
                    string[] parts = licenseKey.Split(new char[] { '-' });
                    // check if there is a time limitation in license key
                    if (licenseKey[6] == '-')
                    {
                        long ts = Int64.Parse(parts[0], System.Globalization.NumberStyles.HexNumber);
                        String dateString = ts.ToString();
                        if (dateString.Length == 7)
                            dateString = "0" + dateString;
                        TimeLimit = new DateTime(Int32.Parse(dateString.Substring(4, 4)),
                                                   Int32.Parse(dateString.Substring(0, 2)),
                                                   Int32.Parse(dateString.Substring(2, 2)));
                        timeLimitKey = true;
                    }

                    // When there is no date part, step shifts every index down by one, so features
                    // are parts[1] with a date and parts[0] without. Lengths are compared as if
                    // the date part were always present.
                    int step = ((timeLimitKey) ? 0 : 1);

                    bool seconds = false;
                    // The long format is recognised only when the algorithm field reads exactly
                    // "X". Any other value there falls through to the short format.
                    if ((parts.Length + step) >= 7) // min 7 parts needed (timeLimit, features, wp, seconds, sec version, checksum, AG-ID)
                    {
                        if (parts[4 - step] == "X")
                        {
                            seconds = true;
                        }
                    }
                    if (seconds)
                    {
                        if ((parts.Length + step) >= 7)
                        {
                            Features = (FeatureCode)UInt32.Parse(parts[1 - step], System.Globalization.NumberStyles.HexNumber);
                            // Workplaces are parsed as hex, so "FF" means 255, which
                            // WorkplacesString reports as a company license.
                            Workplaces = Convert.ToInt32(parts[2 - step], 16);
                            SecondsStamp = parts[3 - step];
                            AlgorithmChar = parts[4 - step];
                            // parts[5 - step] holds the checksum and is skipped here; it is
                            // verified later by regenerating the whole string.
                            int index = 6 - step;
                            int len = parts.Length;
                            string identifier = parts[index];
                            if (len > (index + 1))
                            {
                                for (int j = (index + 1); j < len; j++)
                                {
                                    identifier = identifier + "-" + parts[j];
                                }
                            }
                            AGANIdentifier = identifier;
                            success = true;
                        }
                    }
                    else if ((parts.Length + step) >= 4) // min 4 parts needed (timeLimit, features, wp, checksum, AG-ID)
                    {
                        Features = (FeatureCode)UInt32.Parse(parts[1 - step], System.Globalization.NumberStyles.HexNumber);
                        Workplaces = Convert.ToInt32(parts[2 - step], 16);
                        // In the short format, the four-character checksum is glued directly to
                        // the identifier without a hyphen, so the first four characters of the
                        // re-joined tail are dropped. For example, parts "1A2Bname" and "x" join
                        // to "1A2Bname-x" and yield "name-x". A tail shorter than four characters
                        // throws and the key stays invalid.
                        int index = 3 - step;
                        int len = parts.Length;
                        string identifier = parts[index];
                        if (len > (index + 1))
                        {
                            for (int j = (index + 1); j < len; j++)
                            {
                                identifier = identifier + "-" + parts[j];
                            }
                        }
                        AGANIdentifier = identifier.Substring(4, identifier.Length - 4);
                        success = true;
                    }

                }
                catch (Exception)
                {
                }
            }

            // generate new checksum
            if (success)
            {
                // Rebuilding from the parsed fields and demanding an exact match checks the
                // checksum and the canonical form together. Lower-case hex, a different number of
                // digits or an altered identifier all make the strings differ.
                string nLoadedKey = CreateLicenseString();

                _valid = (nLoadedKey == licenseKey);
                // Unless the caller waives it, a key without F_GAEB_XML is invalid even with a
                // correct checksum.
                _valid &= (ignoreGaebXmlFeature || (Features & FeatureCode.F_GAEB_XML) != 0);
            }
            return _valid;
        }

        private string MakeChecksum()
        {
            // The checksum variant follows the format: the four-character sum A for short keys,
            // and the eight-digit W for keys with a seconds stamp.
            if (String.IsNullOrWhiteSpace(SecondsStamp))
            {
                return MakeChecksumA();
            }
            else
                return MakeChecksumW();
        }

        private string MakeChecksumA()
        {
            string ptr = ToStringWithoutChecksumLeft();
            string fs = ToStringWithoutChecksumRight();
            if (!HasTimeLimit)
            {
                // Keys without a date are summed as though a "000000-" prefix were present, so
                // that prefix counts toward the sum even though it is absent from the key text.
                ptr = "000000-" + ptr;
            }
            int iPm = 0x23DE;
            var c = ptr.ToCharArray();
            for (int i = 0; i < ptr.Length; i++)
            {
                // Each character is cast to sbyte, so only its low byte counts, and values above
                // 127 become negative. For example, 'A' adds 65.
                iPm += (sbyte)c[i];
            }
            c = fs.ToCharArray();
            for (int i = 0; i < fs.Length; i++)
            {
                iPm += (sbyte)c[i];
            }
            // Written as hex, upper-cased, and padded on the left with spaces to a width of at
            // least four.
            return String.Format("{0,4:x}", iPm).ToUpper();
        }

        private string MakeChecksumW()
        {
            string ts = ToStringWithoutChecksumLeft();

            string fs = ToStringWithoutChecksumRight();
            if (!HasTimeLimit)
            {
                ts = "000000-" + ts;
            }
            UInt32 iPm = 0xA0918273;
            // secret + timeLimit + "-" + features + "-" + "-" + seconds + "-" + algoritm + "-" + agid);
            var c = ts.ToCharArray();
            for (int i = 0; i < ts.Length; i++)
            {
                // Position i modulo 4 picks which byte the character is shifted into, so "AB" at
                // positions 0 and 1 adds 65 + 66·256 = 16961. The sum wraps modulo 2^32, and
                // negative sbyte values subtract. The index restarts at zero for the right-hand
                // part.
                iPm += (UInt32)(((sbyte)c[i]) << (8 * (i % 4)));
            }

            // key = checksum + timeLimit + "-" + features + "-" + "-" + seconds + "-" + algoritm + "-" + agid;
            c = fs.ToCharArray();
            for (int i = 0; i < fs.Length; i++)
            {
                iPm += (UInt32)(((sbyte)c[i]) << (8 * (i % 4)));
            }

            // Always eight upper-case hex digits, which is the checksum field width in the long
            // format.
            return String.Format("{0,8:x8}", iPm).ToUpper();
        }

        public string LoadedKey
        {
            get
            {
                return _loadedKey;
            }
        }

        public override string ToString()
        {
            // A valid key is re-emitted from its fields, so later changes made through public
            // setters such as Workplaces or AGANIdentifier show up here. An invalid key returns
            // its raw loaded text, which may be empty or null.
            if (_valid)
            {
                return CreateLicenseString();
            }
            else
            {
                return _loadedKey;
            }
        }
        // quote <uint32_t *licenseID><uint32_t *characteristic><uint8_t *workplaces>[-<uint32_t *anzahl_sec>-<char version>]
        public string CreateLicenseString()
        {
            // The layout is [date-]FEATURES-WP-[SECONDS-ALG-]CHECKSUM[-]IDENTIFIER, with the
            // checksum computed over the parts on either side of it.
            return String.Format("{0}{1}{2}", ToStringWithoutChecksumLeft(), MakeChecksum(), ToStringWithoutChecksumRight());
        }
        private string ToStringWithoutChecksumLeft()
        {
            string key = "";
            string strTime = null;

            if (HasTimeLimit)
            {
                // The date's MMddyyyy digits are read as a decimal number and written as six
                // upper-case hex digits, which is the reverse of the parsing in LoadLicenseKey.
                var dateString = string.Format("{0:MMddyyyy}", _timeLimit);
                long ts = long.Parse(dateString);
                strTime = String.Format("{0,6:x6}", ts).ToUpper();
            }
            if(!string.IsNullOrWhiteSpace(strTime))
            {
                key =  string.Format("{0}-", strTime);
            }
            // Features are written as eight hex digits and workplaces as at least two, so 255
            // workplaces gives "FF".
            key = string.Format("{0}{1:X8}-{2,2:X2}-", key, (uint)Features, Workplaces);
            if (!string.IsNullOrWhiteSpace(SecondsStamp))
            {
                key = string.Format("{0}{1}-{2}-", key, SecondsStamp, AlgorithmChar);
            }

            return key;
        }

        private string ToStringWithoutChecksumRight()
        {
            string key = "";
            
            if (!string.IsNullOrWhiteSpace(SecondsStamp))
            {
                // Only the long format separates checksum and identifier with a hyphen. The
                // missing separator in the short format is why parsing strips four characters.
                key = "-";
            }

            key += AGANIdentifier;

            return key;
        }
        public static LicenseKey CreateDemoLicense()
        {
            // Factory keys never pass through LoadLicenseKey, so they are not valid, and their
            // ToString and LoadedKey are empty.
            LicenseKey licenseKey = new LicenseKey() {  AGANIdentifier = DemoLicenseAGANIdentifier, Features = (FeatureCode)_licenseDemo };
            return licenseKey;
        }
        public static LicenseKey CreateViewerLicense()
        {
            LicenseKey licenseKey = new LicenseKey() { AGANIdentifier = ViewerLicenseAGANIdentifier, Features = (FeatureCode)_licenseViewer };
            return licenseKey;
        }
        public static LicenseKey CreateVerifiererLicense()
        {
            LicenseKey licenseKey = new LicenseKey() { AGANIdentifier = VerfifierLicenseAGANIdentifier, Features = (FeatureCode)_licenseVerifier };
            return licenseKey;
        }
        // Check request for a certain feature in license
        public bool IsFeatureLicensed(FeatureCode featureCode)
        {
            bool result = false;
            {
                // True if any bit of featureCode is set, so a combined mask means "any of"; F_None
                // always yields false.
                if ((_features & featureCode) != 0)
                {
                    result = true;
                }
            }
            return result;
        }
        // Check if the license is ONLY a viewer license
        public bool IsViewerLicense()
        {
            bool readOnly = false;
            if (AGANIdentifier == VerfifierLicenseAGANIdentifier)
            {
                readOnly = true;
            }
            return readOnly;
        }
        public bool IsBietertoolBasisPattern()
        {
            bool result = false;
            FeatureCode bietertoolBasis = FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83
                | FeatureCode.F_D84 | FeatureCode.F_D85 | FeatureCode.F_D86 | FeatureCode.F_GAEB_XML | FeatureCode.F_AN_FEST;
            // The features are masked to the listed bits and must then equal the basis set
            // exactly: every basis bit present and no other masked bit set. Bits outside the mask
            // are ignored.
            if (((_features & (FeatureCode.UNUSED1 | FeatureCode.F_X31
                | FeatureCode.F_D81 | FeatureCode.F_D82 | FeatureCode.F_D83 | FeatureCode.F_D84 | FeatureCode.F_D85 | FeatureCode.F_D86
                | FeatureCode.F_BIM | FeatureCode.UNUSED2 | FeatureCode.UNUSED3 | FeatureCode.F_ABO | FeatureCode.F_KOMMANDOZEILE
                | FeatureCode.F_PLUS | FeatureCode.F_EXCEL | FeatureCode.F_GAEB_XML | FeatureCode.F_KONVERT | FeatureCode.F_AG_FEST | FeatureCode.F_AN_FEST
                | FeatureCode.F_ABRECHNUNG)) == bietertoolBasis))
            {
                result = true;
            }
            return result;
        }

        public static ObservableCollection<LicenseKey> CopyObservableCollection(ObservableCollection<LicenseKey> toCopy)
        {
            ObservableCollection<LicenseKey> workCopy = new ObservableCollection<LicenseKey>();
            // Each entry is rebuilt through the copy constructor, so the copies are separate
            // objects whose validity is recomputed from their loaded text.
            foreach (var license in toCopy)
            {
                workCopy.Add(new LicenseKey(license));
            }
            return workCopy;
        }

        /// <summary>
        /// Equals operator, overwriiten for checking two objects for Equality
        /// </summary>
        /// <param name="op1">left objects</param>
        /// <param name="op2">right object</param>
        /// <returns>return true for objects are equals, false otherwise</returns>
        public static bool operator ==(LicenseKey op1, LicenseKey op2)
        {
            // Casting to object keeps the null checks from recursing into this operator.
            bool bnull1 = (object)op1 == null;
            bool bnull2 = (object)op2 == null;

            bool brnotnull = (object)op1 != null && (object)op2 != null;

            if (bnull1 && bnull2) return true;
            if (!brnotnull) return false;

            // Equality compares only the loaded text, not validity or the current field values.
            return op1.LoadedKey == op2.LoadedKey;
        }

        /// <summary>
        /// Not equals operator, overwriiten for checking two objects for Non-Equality
        /// </summary>
        /// <param name="op1">left objects</param>
        /// <param name="op2">right object</param>
        /// <returns>return true for objects are not equals, false otherwise</returns>
        public static bool operator !=(LicenseKey op1, LicenseKey op2)
        {
            return !(op1 == op2);
        }

        /// <summary>
        /// A strongly-typed implemention called by the default implementation of Equals() with defined object type.
        /// </summary>
        /// <param name="other">License object to check with.</param>
        /// <returns>Return true for equality, false for unequality.</returns>
        public bool Equals(LicenseKey other)
        {
            // Uses the overloaded == above, which handles null without calling Equals.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return object.Equals(other.LoadedKey, this.LoadedKey);
        }

        /// <summary>
        /// A non-strongly-typed implemention called by the default implementation of Equals() with defined License type.
        /// </summary>
        /// <param name="obj">Object to check against for equality.</param>
        /// <returns>Returns true for equality by pass object as License. Return false for inequality.</returns>
        public override bool Equals(object obj)
        {
            // If this and obj do not refer to the same type, then they cannot be equal.
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is LicenseKey))
            {
                return false;
            }

            // The comparison can be delegated to the strongly-typed method. The case where obj
            // as License == null (for a non-null MyObject) is also handled by MyObject.Equals(License).
            return Equals((LicenseKey)obj);
        }

        public override int GetHashCode()
        {
            // Null and empty loaded text both hash to 0.
            if (string.IsNullOrEmpty(this.LoadedKey))
            {
                return 0;
            }

            return this.LoadedKey.GetHashCode();
        }
    }
}
