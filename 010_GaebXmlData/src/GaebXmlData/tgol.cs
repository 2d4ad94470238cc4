/*
 * Represents an ordered list whose items are list items or further nested lists, and converts it
 * to markup or to numbered strings. MarkupElements builds one ol element that carries the raw
 * start attribute and appends each child's markup. Strings computes the numbers itself: it starts
 * from start when that parses as an integer, otherwise from 1. It builds dotted prefixes such as
 * "2.3.", which it hands down to nested items and lists. The copy constructor deep-copies li, ol
 * and ul children.
 */
namespace GaebXmlData
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Serialization;
    using FenveLin;
    using FenveLin.Tools;
    using FenveLin.LoadStatistics;

    // note: all properties need to be null as soon as the tags are empty
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgol : IXml2Markup
    {
        private object[] itemsField;

        private string styleField;

        /// <summary>
        /// Kept as the attribute text. MarkupElements passes it on unchanged, while Strings parses
        /// it and falls back to 1 when it is blank or not an integer.
        /// </summary>
        private string startField;

        public tgol()
        {
            this.itemsField = null;
            this.styleField = null;
        }

        /// <summary>
        /// startField is copied, so a cloned list keeps its numbering.
        /// </summary>
        public tgol(tgol src)
        {
            // An item of any other kind is skipped without advancing i, so the new array keeps the
            // source length with null slots at its end.
            if (src.itemsField != null)
            {
                this.itemsField = new object[src.itemsField.Length];
                if (src.itemsField.Length > 0)
                {
                    int i = 0;
                    foreach (var o in src.itemsField)
                    {
                        if (o is tgli)
                        {
                            this.itemsField[i++] = new tgli((tgli)o);
                        }
                        else if (o is tgol)
                        {
                            this.itemsField[i++] = new tgol((tgol)o);
                        }
                        else if (o is tgul)
                        {
                            this.itemsField[i++] = new tgul((tgul)o);
                        }
                    }
                }
            }

            if (src.styleField != null)
            {
                this.styleField = src.styleField;
            }

            this.startField = src.startField;
        }

        /// <summary>
        /// With null Items the result is empty. Otherwise it holds one ol element whose StartValue
        /// is the unparsed start text. An unknown item is reported as a warning in parentInfo's
        /// load statistics and in the file log instead of being rendered, which needs a non-null
        /// parentInfo.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            var list = new List<MarkupElement>();

            if (this.Items != null)
            {
                var ol = new ListMarkupElement(ElementType.ol);
                ol.Content = null;
                ol.Style = this.style ?? "";
                ol.StartValue = this.start;
                list.Add(ol);

                foreach (var o in this.Items)
                {
                    if (o is tgli)
                    {
                        ol.Children.AddRange((o as tgli).MarkupElements(parentInfo));
                    }
                    else if (o is tgol)
                    {
                        ol.Children.AddRange((o as tgol).MarkupElements(parentInfo));
                    }
                    else if (o is tgul)
                    {
                        ol.Children.AddRange((o as tgul).MarkupElements(parentInfo));
                    }
                    else
                    {
                        var msg = "MarkupElements(): unbekanntes Objekt in \"tgol.Items\"";
                        parentInfo.LoadStats.AddWarning(msg);
                        ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error,
                            "tgol::MarkupElements()", msg);
                    }
                }
            }
            return list;
        }

        public List<string> Strings(string prefix, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            var list = new List<string>();

            // For example, start "3" makes the first item number 3, while start "x" or a blank
            // value keeps 1. The block scope keeps the parsed temporary from clashing with later
            // names.
            var start = 1;
            {
                int i;
                if (!string.IsNullOrWhiteSpace(this.start) && int.TryParse(this.start, out i))
                {
                    start = i;
                }
            }

            if (Items != null)
            {
                foreach (var o in Items)
                {
                    // The counter advances for every item, including nested lists and unknown
                    // items, so an ol or ul placed directly in this list takes a number of its
                    // own. With prefix "2." and start 3, the first item's prefix is "2.3.".
                    var pre = prefix + (start++) + ".";
                    var li = o as tgli;
                    if (li != null)
                    {
                        // Only li items emit their number, followed by a space, for example "2.3.
                        // ". The li then receives the same prefix, so lists inside it continue as
                        // "2.3.1." and so on.
                        list.Add(pre + " ");
                        list.AddRange(li.Strings(pre, loadStatistics, messageSource));
                    }
                    else
                    {
                        var ol = o as tgol;
                        if (ol != null)
                        {
                            // A nested list directly in this list emits no number line of its own.
                            // Its items are numbered under the prefix this position consumed.
                            list.AddRange(ol.Strings(pre, loadStatistics, messageSource));
                        }
                        else
                        {
                            var ul = o as tgul;
                            if (ul != null)
                            {
                                list.AddRange(ul.Strings(pre, loadStatistics, messageSource));
                            }
                            else
                            {
                                StringHelper.ShowError("Strings(): unbekanntes objekt in \"tgol.Items\"", ErrorLevel.Error, ErrorAudience.Internal);
                            }
                        }
                    }
                }
            }
            else
            {
                // A null Items yields an empty list after the error report.
                StringHelper.ShowError("\"Strings()\" auf leerem Markup Text aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }

            return list;
        }

        [System.Xml.Serialization.XmlElementAttribute("li", typeof(tgli))]
        [System.Xml.Serialization.XmlElementAttribute("ol", typeof(tgol))]
        [System.Xml.Serialization.XmlElementAttribute("ul", typeof(tgul))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string start
        {
            get
            {
                return this.startField;
            }
            set
            {
                this.startField = value;
            }
        }
    }
}
