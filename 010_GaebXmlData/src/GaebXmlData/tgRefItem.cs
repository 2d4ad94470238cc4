/*
 * References an item either by an IDREF taken from the XML or, when built in code, by an OZ
 * string, and IDIsOZ records which of the two is in use. Only IDRef is serialized, since IDIsOZ
 * and RefOZ are marked XmlIgnore. MarkupElements shows IDRef as one span without any lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveLin.Tools;
using FenveLin;
using FenveLin.DataObjects;

namespace GaebXmlData
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgRefItem : IXml2Markup
    {

        private string iDRefField;

        private bool iDIsOZField;

        private string refOZField;

        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            System.Collections.Generic.List<MarkupElement> markupElements = new List<MarkupElement>();
            try
            {
                // When the reference was built from an OZ, IDRef is null and the span gets null
                // text; RefOZ is not shown here.
                MarkupElement spa2 = MarkupElement.Span(this.iDRefField);
                markupElements.Add(spa2);
            }
            catch (Exception ex)
            {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgRefItem::MarkupElements()", ex);
            }
            return markupElements;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string IDRef {
            get {
                return this.iDRefField;
            }
            set {
                this.iDRefField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IDIsOZ {
            get {
                return this.iDIsOZField;
            }
            set {
                this.iDIsOZField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string RefOZ {
            get {
                return this.refOZField;
            }
            set {
                this.refOZField = value;
            }
        }

        public tgRefItem()
        {
            this.iDRefField = null;
            this.refOZField = null;
            this.iDIsOZField = false;
        }

        /// <summary>
        /// A null source yields the same state as the parameterless constructor: no ID, no OZ,
        /// IDIsOZ false.
        /// </summary>
        public tgRefItem(tgRefItem src) : this()
        {
            if (src != null)
            {
                this.iDRefField = src.iDRefField;
                this.iDIsOZField = src.iDIsOZField;
                this.refOZField = src.refOZField;
            }
        }

        /// <summary>
        /// The reference goes into exactly one field. For example, ("01.02", true) sets RefOZ and
        /// leaves IDRef null, so nothing is written to the XML. ("I5", false) sets IDRef only.
        /// </summary>
        public tgRefItem(string reference, bool idIsOz) : this()
        {
            if (idIsOz)
            {
                this.refOZField = reference;
                this.IDIsOZ = true;
            }
            else
            {
                this.iDRefField = reference;
                this.IDIsOZ = false;
            }
        }
    }
}
