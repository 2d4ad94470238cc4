/*
 * XML-serializable data for one material item. PredIT and BidUpDownPct are decimals gated by their
 * Specified flags, while Description, ID, RNoPart and RNoIndex are written whenever they are not
 * null. The class has no logic beyond getters and setters; it is one of the element types that
 * tgMastAgrItems accepts.
 */
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <remarks/>
    [System.Xml.Serialization.XmlType]
    public class tgMaterialItem
    {

        /// <remarks/>		
        private decimal predITField;

        /// <remarks/>		
        private bool predITFieldSpecified;

        /// <remarks/>		
        private tgDescription descriptionField;

        /// <remarks/>		
        private decimal bidUpDownPctField;

        /// <remarks/>		
        private bool bidUpDownPctFieldSpecified;

        /// <remarks/>		
        private string idField;

        /// <summary>
        /// RNoPart and RNoIndex carry no Specified flag; null keeps each of them out of the XML.
        /// </summary>
        private string rNoPartField;

        private string rNoIndexField;


        /// <remarks/>
        public decimal PredIT
        {
            get
            {
                return this.predITField;
            }
            // A PredIT of 0 is written only when PredITSpecified is true; after a read, that flag
            // shows whether the element was present.
            set
            {
                this.predITField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PredITSpecified
        {
            get
            {
                return this.predITFieldSpecified;
            }
            // XmlIgnore hides the flag itself; XmlSerializer links it to PredIT by name, so both
            // must be renamed together.
            set
            {
                this.predITFieldSpecified = value;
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
        public decimal BidUpDownPct
        {
            get
            {
                return this.bidUpDownPctField;
            }
            // Follows the same rule as PredIT: BidUpDownPctSpecified must be set as well, or the
            // value is dropped on write.
            set
            {
                this.bidUpDownPctField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BidUpDownPctSpecified
        {
            get
            {
                return this.bidUpDownPctFieldSpecified;
            }
            set
            {
                this.bidUpDownPctFieldSpecified = value;
            }
        }

        /// <remarks/>		
        public string ID
        {
            get
            {
                return this.idField;
            }
            // Has no XmlAttribute, so ID is written as an element like the other members.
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
