/*
 * Represents an unordered list whose items are list entries (tgli) or nested ordered and unordered
 * lists. It converts the list either to a ul markup element holding the converted items or to
 * indented text lines. Both conversions recurse into nested tgol and tgul items, and the copy
 * constructor copies each item through its own type's copy constructor.
 */
namespace GaebXmlData
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Newtonsoft.Json;
    using FenveLin;
    using FenveLin.LoadStatistics;
    using static FenveLin.WinGAEBStyleBase;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgul : IXml2Markup
    {
        /// <summary>
        /// Items in document order: tgli, tgol or nested tgul; null means the list has no content.
        /// </summary>
        private object[] itemsField;

        private string styleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("li", typeof(tgli))]
        [System.Xml.Serialization.XmlElementAttribute("ol", typeof(tgol))]
        [System.Xml.Serialization.XmlElementAttribute("ul", typeof(tgul))]
        public object[] Items
        {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="normalizedString")]
        public string style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }

        public tgul() : base()
        {
            this.itemsField = null;
            this.styleField = null;
        }

        public tgul(tgul src)
        {
            if (src.itemsField != null)
            {
                this.itemsField = new object[src.itemsField.Length];
                if (src.itemsField.Length > 0)
                {
                    var k = 0;
                    foreach (var src1 in src.itemsField)
                    {
                        if (src1 is tgli tgli)
                        {
                            this.itemsField[k++] = new tgli(tgli);
                        }
                        else if (src1 is tgol tgol)
                        {
                            this.itemsField[k++] = new tgol(tgol);
                        }
                        else if (src1 is tgul tgul)
                        {
                            this.itemsField[k++] = new tgul(tgul);
                        }
                    }
                }
            }

            if (src.styleField != null)
            {
                this.styleField = src.styleField;
            }
        }

        /// <summary>
        /// Konvertiert die Objekt-Daten in eine Liste neuer MarkupElement-Objekte.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            // Null Items yields an empty list, not an empty ul element.
            List<MarkupElement> list = new List<MarkupElement>();
            if (Items != null)
            {
                // The ul takes this list's style, or "" when it is null; each item's markup is
                // appended as its children in order.
                var ul = new MarkupElement(ElementType.ul) { Content = null, Style = style ?? "" };
                list.Add(ul);

                foreach (var item in Items)
                {
                    if (item is tgli tgli)
                    {
                        ul.Children.AddRange(tgli.MarkupElements(parentInfo));
                    }
                    else if (item is tgol tgol)
                    {
                        ul.Children.AddRange(tgol.MarkupElements(parentInfo));
                    }
                    else if (item is tgul tgul)
                    {
                        ul.Children.AddRange(tgul.MarkupElements(parentInfo));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Konvertiert die Objekt-Daten in eine Liste von Text-Zeilen.
        /// </summary>
        public List<string> Strings(string prefix, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<string> list = new List<string>();
            // Each nesting level appends one "-" to the prefix. Called with "", the entries get
            // "-", a list nested inside gets "--", and so on.
            var pre = prefix + "-";

            // A null Items is treated as an empty list, as in MarkupElements.
            foreach (var item in Items ?? new object[0])
            {
                if (item is tgli tgli)
                {
                    // Each tgli first emits a line holding only the prefix and a space, then its
                    // own lines, built with the same prefix.
                    list.Add(pre + " ");
                    list.AddRange(tgli.Strings(pre, loadStatistics, messageSource));
                }
                else if (item is tgol tgol)
                {
                    // Nested lists receive the extended prefix and extend it again for their own
                    // entries.
                    list.AddRange(tgol.Strings(pre, loadStatistics, messageSource));
                }
                else if (item is tgul tgul)
                {
                    list.AddRange(tgul.Strings(pre, loadStatistics, messageSource));
                }
            }

            return list;
        }
    }
}
