/*
 * Holds one license key string for XML serialization in a vendor namespace; the default
 * constructor leaves the key null, and the other constructor sets it as given.
 */
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <remarks/>
    [XmlType(Namespace = "http://www.vendor.example/toBeReleased")]
    public class tgVendorBlock
    {
        /// <remarks/>
        private string licenseKeyField;
        public string LicenseKey
        {
            get
            {
                return this.licenseKeyField;
            }
            set
            {
                this.licenseKeyField = value;
            }
        }

        // Konstruktor
        public tgVendorBlock()
        {
            this.licenseKeyField = null;
        }

        public tgVendorBlock(string key)
        {
            this.licenseKeyField = key;
        }
    }
}
