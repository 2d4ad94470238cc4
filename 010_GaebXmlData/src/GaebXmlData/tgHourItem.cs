/*
 * Plain XML-serializable data for one hour item. Each value whose default cannot show absence
 * (MarkupIt, the decimals and QU) is paired with an XxxSpecified flag, which XmlSerializer reads
 * to decide whether to write the element and sets to true when it reads one. Description, ID,
 * RNoPart and RNoIndex carry no flag; as references, they are left out on write when null. The
 * class has no logic beyond getters and setters.
 */
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <remarks/>
    [System.Xml.Serialization.XmlType]
    public class tgHourItem
    {

        /// <remarks/>		
        private tgYesNo markupItField;

        /// <remarks/>		
        private bool markupItFieldSpecified;

        /// <remarks/>		
        private decimal predQtyField;

        /// <remarks/>		
        private bool predQtyFieldSpecified;

        /// <remarks/>		
        private decimal qtyField;

        /// <remarks/>		
        private bool qtyFieldSpecified;

        /// <remarks/>		
        private string quField;

        /// <remarks/>		
        private bool quFieldSpecified;

        /// <remarks/>		
        private decimal upField;

        /// <remarks/>		
        private bool upFieldSpecified;

        /// <remarks/>		
        private decimal itField;

        /// <remarks/>		
        private bool itFieldSpecified;

        /// <remarks/>		
        private tgDescription descriptionField;

        /// <remarks/>		
        private string idField;

        /// <summary>
        /// Has no Specified flag; a null value leaves the RNoPart element out of the XML.
        /// </summary>
        private string rNoPartField;

        /// <summary>
        /// Like RNoPart, this has no flag and is omitted only when null.
        /// </summary>
        private string rNoIndexField;



        /// <remarks/>
        public tgYesNo MarkupIt
        {
            get
            {
                return this.markupItField;
            }
            set
            {
                this.markupItField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkupItSpecified
        {
            // XmlIgnore keeps this flag out of the XML itself; XmlSerializer pairs it with
            // MarkupIt by name, so renaming either one breaks the link.
            get
            {
                return this.markupItFieldSpecified;
            }
            set
            {
                this.markupItFieldSpecified = value;
            }
        }

        /// <remarks/>
        public decimal Qty
        {
            get
            {
                return this.qtyField;
            }
            // Setting Qty alone does not make it appear in the output; QtySpecified must also be
            // true, and only then is a value of 0 written.
            set
            {
                this.qtyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified
        {
            get
            {
                return this.qtyFieldSpecified;
            }
            set
            {
                this.qtyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public decimal PredQty
        {
            // Holds 0 after reading a document that lacks the element; PredQtySpecified tells that
            // case apart from an explicit 0.
            get
            {
                return this.predQtyField;
            }
            set
            {
                this.predQtyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PredQtySpecified
        {
            get
            {
                return this.predQtyFieldSpecified;
            }
            set
            {
                this.predQtyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string QU
        {
            get
            {
                return this.quField;
            }
            // QU is a string but is still gated by QUSpecified, so a non-null value is dropped on
            // write unless the flag is set.
            set
            {
                this.quField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QUSpecified
        {
            get
            {
                return this.quFieldSpecified;
            }
            set
            {
                this.quFieldSpecified = value;
            }
        }

        /// <remarks/>
        public decimal UP
        {
            get
            {
                return this.upField;
            }
            // UP and IT follow the same rule as Qty: their Specified flags must be set for the
            // values to be written.
            set
            {
                this.upField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPSpecified
        {
            get
            {
                return this.upFieldSpecified;
            }
            set
            {
                this.upFieldSpecified = value;
            }
        }

        /// <remarks/>
        public decimal IT
        {
            get
            {
                return this.itField;
            }
            set
            {
                this.itField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ITSpecified
        {
            get
            {
                return this.itFieldSpecified;
            }
            set
            {
                this.itFieldSpecified = value;
            }
        }

        /// <remarks/>
        public tgDescription Description
        {
            get
            {
                return this.descriptionField;
            }
            // Has no flag: a null Description is simply omitted on write.
            set
            {
                this.descriptionField = value;
            }
        }

        /// <remarks/>
        public string ID
        {
            get
            {
                return this.idField;
            }
            // Has no XmlAttribute, so ID is written as a child element and not as an attribute.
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
