/*
 * Refers to a lot by the ID stored in an IDREF attribute and renders that reference as a single
 * span. MarkupElements looks the ID up in the parent info's OZ and short-text maps and falls back
 * to the raw ID when either lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.Tools;

namespace GaebXmlData
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgRefBoQCtgy : IXml2Markup
    {

        private string iDRefField;

        public tgRefBoQCtgy()
        {
            this.iDRefField = null;
        }

        /// <summary>
        /// Copies only the ID; the reference has no other state.
        /// </summary>
        public tgRefBoQCtgy(tgRefBoQCtgy src)
        {
            if (src.iDRefField != null)
                this.iDRefField = src.iDRefField;
        }

        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            System.Collections.Generic.List<MarkupElement> markupElements = new List<MarkupElement>();
            try
            {
                // Find OZ and Description of Ctgy
                string refText = null;
                string refOz = null;
                string refShortTxt = null;
                // Both lookups must succeed. For an ID "L1" with OZ "01" and short text "Rohbau",
                // the span reads "Los 01: Rohbau". If either map lacks "L1", it reads "L1".
                if (parentInfo.RefIDPositionOZs.TryGetValue(this.iDRefField, out refOz) &&
                    parentInfo.RefIDPositionShortTexts.TryGetValue(this.iDRefField, out refShortTxt))
                {
                    refText = "Los " + refOz + ": " + refShortTxt;
                }
                else
                {
                    refText = this.iDRefField;
                }
                MarkupElement spa2 = MarkupElement.Span(refText);
                markupElements.Add(spa2);
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the list is returned with whatever was added before
                // the failure, so the caller's cell may stay empty.
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgRefBoQCtgy::MarkupElements()", ex);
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
    }
}
