/*
 * Has the same member layout as tgMarkupItemCTR under another XML type name: RefItem entries, a
 * Markup decimal with its MarkupSpecified flag, Description, CtlgAssign and three identifying
 * strings. The class has no logic beyond getters and setters. tgMastAgrItems maps this type to the
 * element name MarkupItemOWN.
 */
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <remarks/>
    [System.Xml.Serialization.XmlType]
    public class tgMarkupItemOWN
    {

        /// <remarks/>
        private tgRefItem[] refItemField;

        /// <remarks/>
        private decimal markupField;

        /// <remarks/>
        private bool markupFieldSpecified;

        /// <remarks/>
        private tgDescription descriptionField;

        /// <remarks/>
        private tgCtlgAssign[] ctlgAssignField;

        /// <remarks/>
        private string idField;

        /// <summary>
        /// A null RNoPart, like a null RNoIndex, is left out of the XML because neither one has a
        /// flag.
        /// </summary>
        private string rNoPartField;

        private string rNoIndexField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RefItem")]
        public tgRefItem[] RefItem
        {
            // Entries are written as sibling RefItem elements, in array order, with no wrapper
            // element.
            get
            {
                return this.refItemField;
            }
            set
            {
                this.refItemField = value;
            }
        }

        /// <remarks/>
        public decimal Markup
        {
            get
            {
                return this.markupField;
            }
            // Assigning a value does not set MarkupSpecified; without that flag, the markup is not
            // written.
            set
            {
                this.markupField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkupSpecified
        {
            get
            {
                return this.markupFieldSpecified;
            }
            set
            {
                this.markupFieldSpecified = value;
            }
        }

        /// <remarks/>
        public tgDescription Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public tgCtlgAssign[] CtlgAssign
        {
            // Written inside a CtlgAssign wrapper element, because no XmlElement attribute
            // flattens it the way RefItem is flattened.
            get
            {
                return this.ctlgAssignField;
            }
            set
            {
                this.ctlgAssignField = value;
            }
        }

        /// <remarks/>
        public string ID
        {
            // Serialized as a child element, because it has no XmlAttribute.
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <remarks/>
        public string RNoPart
        {
            get
            {
                return this.rNoPartField;
            }
            set
            {
                this.rNoPartField = value;
            }
        }

        /// <remarks/>
        public string RNoIndex
        {
            get
            {
                return this.rNoIndexField;
            }
            set
            {
                this.rNoIndexField = value;
            }
        }
    }
}
