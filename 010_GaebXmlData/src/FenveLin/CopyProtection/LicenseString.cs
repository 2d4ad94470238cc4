/*
 * Pairs a license key with a CTRAddress for XML serialization, plus a flag, kept out of the XML,
 * marking whether the entry came from a license file. Equality and hashing look only at the key,
 * so entries that differ just in CTR or the flag compare equal.
 */
using System.Xml.Serialization;

namespace FenveLin.CopyProtection
{
    public class LicenseString
    {
        public LicenseString()
        {
            this.LicenseKey = "";
            CTR = null;
            AddedFromLicenseFile = false;
        }

        /// <summary>
        /// A null source leaves the defaults set by the chained parameterless constructor.
        /// </summary>
        public LicenseString(LicenseString src) : this()
        {
            if (src != null)
            {
                this.LicenseKey = src.LicenseKey;
                this.CTR = src.CTR;
                this.AddedFromLicenseFile = src.AddedFromLicenseFile;
            }
        }

        public string LicenseKey {get; set;}

        public CTRAddress CTR {get; set;}

        /// <summary>
        /// XmlSerializer skips this flag, so deserialized instances keep the constructor's false.
        /// </summary>
        [XmlIgnore]
        public bool AddedFromLicenseFile {get; set;}

        public static bool operator ==(LicenseString op1, LicenseString op2)
        {
            // Casting to object avoids re-entering this operator; two null references count as
            // equal, one null as unequal.
            bool
                ret = (((object)op1 != null) && ((object)op2 != null)),
                nullcheck = (((object)op1 == null) && ((object)op2 == null));

            if (ret)
                ret = ((op1.LicenseKey == null && op2.LicenseKey == null) ||
                       (op1.LicenseKey != null && op2.LicenseKey != null && op1.LicenseKey == op2.LicenseKey));
            else
            {
                ret = nullcheck;
            }

            return ret;
        }

        public static bool operator !=(LicenseString op1, LicenseString op2)
        {
            return !(op1 == op2);
        }

        public override bool Equals(object op2)
        {
            return ((op2 is LicenseString) && this == (LicenseString)op2);
        }

        public override int GetHashCode()
        {
            // Matches the operator: equal keys, or two null keys (hash 0), give equal hashes.
            return this.LicenseKey == null ? 0 : this.LicenseKey.GetHashCode();
        }
    }
}
