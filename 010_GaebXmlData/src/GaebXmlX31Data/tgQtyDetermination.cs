/*
 * Models the header and root of a quantity-determination document for XmlSerializer, and starts
 * the ordinal-number walk over its bill of quantities. tgQtyDetermInfo keeps each date as a
 * DateTime field plus a bool flag. For the two service provision dates, the serialized member is a
 * string property that formats the field as yyyy-MM-dd on write and parses text on read, while an
 * XmlIgnore'd AsDate property exposes the raw DateTime. tgQtyDetermination holds the header,
 * parties, texts and a tgBoQQD, and its BuildOZ hands the prefix to tgBoQQD, which passes it on to
 * tgBoQBodyQD and into nested categories.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using GaebXmlData;

namespace GaebXmlX31Data
    {
    [System.SerializableAttribute()]
public class tgQtyDetermInfo {
        
        private tgQtyDetermInfoMethodDescription methodDescriptionField;
        
        private string ordDescrField;
        
        private string projDescrField;
        
        /// <summary>
        /// Holds DateTime.MinValue until a date is parsed or assigned, and goes back to MinValue
        /// after a failed parse.
        /// </summary>
        private System.DateTime serviceProvisionStartDateField;
        
        /// <summary>
        /// XmlSerializer pairs a property named XSpecified with X, so this flag decides whether the
        /// ServiceProvisionStartDate element is written; the string setter keeps it in step with
        /// the parse result.
        /// </summary>
        private bool serviceProvisionStartDateSpecifiedField;
        
        private System.DateTime serviceProvisionEndDateField;
        
        private bool serviceProvisionEndDateSpecifiedField;
        
        private tgAddress creatorField;
        
        private tgAddress profilerField;
        
        private string contrNoField;
        
        private System.DateTime contrDateField;
        
        private bool contrDateSpecifiedField;
        
        private tgCnstSite cnstSiteField;
        
        private System.DateTime captureDateField;
        
        private bool captureDateSpecifiedField;

        public tgQtyDetermInfoMethodDescription MethodDescription {
            get {
                return this.methodDescriptionField;
            }
            set {
                this.methodDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string OrdDescr {
            get {
                return this.ordDescrField;
            }
            set {
                this.ordDescrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string ProjDescr {
            get {
                return this.projDescrField;
            }
            set {
                this.projDescrField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string ServiceProvisionStartDate {
            get {
                // A fixed pattern and the en-US culture keep the text independent of the thread
                // culture; an unset field formats as 0001-01-01, which stays out of the output
                // while the flag is false.
                CultureInfo ci = new System.Globalization.CultureInfo("en-US");
                return this.serviceProvisionStartDateField.ToString("yyyy-MM-dd", ci);
            }
            set {
                // The stored form yyyy-MM-dd is read culture-free first; other text, such as a date
                // picker's display, is read in the current culture. Parsing fills the field and sets the flag; a
                // failure, including null, clears both to MinValue and false, so bad input drops
                // the element instead of throwing.
                if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.serviceProvisionStartDateField)
                    || DateTime.TryParse(value, out this.serviceProvisionStartDateField))
                {
                    this.serviceProvisionStartDateSpecifiedField = true;
                }
                else
                {
                    this.serviceProvisionStartDateField = System.DateTime.MinValue;
                    this.serviceProvisionStartDateSpecifiedField = false;
                }
            }
        }


        
        /// <summary>
        /// Reads and writes the field directly and leaves ServiceProvisionStartDateSpecified alone,
        /// so a date assigned here is not serialized until that flag is also set to true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime ServiceProvisionStartDateAsDate
        {
            get
            {
                return this.serviceProvisionStartDateField;
            }
            set
            {
                this.serviceProvisionStartDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServiceProvisionStartDateSpecified {
            get {
                return this.serviceProvisionStartDateSpecifiedField;
            }
            set {
                this.serviceProvisionStartDateSpecifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string ServiceProvisionEndDate
        {
            get
            {
                // Uses the same fixed-pattern formatting as the start date; the default MinValue
                // comes out as 0001-01-01.
                CultureInfo ci = new CultureInfo("en-US");
                return this.serviceProvisionEndDateField.ToString("yyyy-MM-dd", ci);
            }
            set
            {
                // Uses the same two-step parse as the start date: exact yyyy-MM-dd under the
                // invariant culture, then the current culture. Each TryParse writes straight into
                // the backing field through its out argument.
                if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out this.serviceProvisionEndDateField)
                    || DateTime.TryParse(value, out this.serviceProvisionEndDateField))
                {
                    this.serviceProvisionEndDateSpecifiedField = true;
                }
                else
                {
                    // Clearing the flag means text that fails to parse drops the element instead
                    // of writing it as 0001-01-01.
                    this.serviceProvisionEndDateField = System.DateTime.MinValue;
                    this.serviceProvisionEndDateSpecifiedField = false;
                }
            }
        }
        
        /// <summary>
        /// Like the start-date counterpart, this skips parsing and leaves
        /// ServiceProvisionEndDateSpecified unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.DateTime ServiceProvisionEndDateAsDate
        {
            get
            {
                return this.serviceProvisionEndDateField;
            }
            set
            {
                this.serviceProvisionEndDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServiceProvisionEndDateSpecified {
            get {
                return this.serviceProvisionEndDateSpecifiedField;
            }
            set {
                this.serviceProvisionEndDateSpecifiedField = value;
            }
        }
        
        /// <summary>
        /// Goes through the string setter, so the text is parsed and the Specified flag is updated
        /// the same way as during deserialization.
        /// </summary>
        public void SetServiceProvisionEndDate(string value) {
            this.ServiceProvisionEndDate = value;
        }
        
        public tgAddress Creator {
            get {
                return this.creatorField;
            }
            set {
                this.creatorField = value;
            }
        }
        
        public tgAddress Profiler {
            get {
                return this.profilerField;
            }
            set {
                this.profilerField = value;
            }
        }
        
        /// <summary>
        /// Serialized in the namespace named in the attribute rather than the document's default,
        /// as are CnstSite, ContrDate and CaptureDate.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString", Namespace="http://www.wingaeb.de/DA31/3.2")]
        public string ContrNo {
            get {
                return this.contrNoField;
            }
            set {
                this.contrNoField = value;
            }
        }
        
        /// <summary>
        /// DataType date makes XmlSerializer write and read only the date part; the element is
        /// written only when ContrDateSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Namespace="http://www.wingaeb.de/DA31/3.2")]
        public System.DateTime ContrDate {
            get {
                return this.contrDateField;
            }
            set {
                this.contrDateField = value;
            }
        }

        /// <summary>
        /// Set this to true after assigning ContrDate; otherwise the element is left out even
        /// though a date is held.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrDateSpecified {
            get {
                return this.contrDateSpecifiedField;
            }
            set {
                this.contrDateSpecifiedField = value;
            }
        }

        
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.wingaeb.de/DA31/3.2")]
        public tgCnstSite CnstSite {
            get {
                return this.cnstSiteField;
            }
            set {
                this.cnstSiteField = value;
            }
        }
        
        /// <summary>
        /// Same date-only mapping as ContrDate, gated by CaptureDateSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Namespace="http://www.wingaeb.de/DA31/3.2")]
        public System.DateTime CaptureDate {
            get {
                return this.captureDateField;
            }
            set {
                this.captureDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CaptureDateSpecified {
            get {
                return this.captureDateSpecifiedField;
            }
            set {
                this.captureDateSpecifiedField = value;
            }
        }
    }

    /// <summary>
    /// Root of the quantity-determination model; properties without an XmlElement name serialize
    /// under their own property names.
    /// </summary>
    public class tgQtyDetermination 
    {
        
        private tgQtyDetermInfo qtyDetermInfoField;
        
        private string dpField;
        
        private tgOWN oWNField;
        
        private tgCTR cTRField;
        
        private tgAddText[] addTextField;
        
        private tgBoQQD boQField;

        #region Properties

        public tgQtyDetermInfo QtyDetermInfo
        {
            get
            {
                return this.qtyDetermInfoField;
            }
            set
            {
                this.qtyDetermInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string DP
        {
            get
            {
                return this.dpField;
            }
            set
            {
                this.dpField = value;
            }
        }
        
        public tgOWN OWN
        {
            get
            {
                return this.oWNField;
            }
            set
            {
                this.oWNField = value;
            }
        }
        
        public tgCTR CTR
        {
            get
            {
                return this.cTRField;
            }
            set
            {
                this.cTRField = value;
            }
        }
        
        /// <summary>
        /// A named XmlElement on an array writes each entry as a repeated AddText element directly
        /// under the parent, with no wrapping container element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public tgAddText[] AddText
        {
            get
            {
                return this.addTextField;
            }
            set
            {
                this.addTextField = value;
            }
        }
        
        public tgBoQQD BoQ
        {
            get
            {
                return this.boQField;
            }
            set
            {
                this.boQField = value;
            }
        }
        
        #endregion

        /// <summary>
        /// Returns null when BoQ is absent, and tgBoQQD returns null when it has no body, so
        /// callers must handle null. An empty ozPart makes a top-level category start the ordinal
        /// with its own RNoPart and no leading dot.
        /// </summary>
        public FenveLin.DoubleInt BuildOZ(string ozPart, string normalizedOzPart)
        {
            FenveLin.DoubleInt y = null;
            if (this.BoQ != null)
            {
                y = this.BoQ.BuildOZ(ozPart, normalizedOzPart);
            }
            return y;
        }
    }
}
