/*
 * Represents one list item whose children may be line breaks, divs, paragraphs, spans and nested
 * ordered or unordered lists, and converts it to markup or to a flat list of strings.
 * MarkupElements wraps the children's markup in a single li element. Strings flattens the children
 * into text pieces separated by "<br>" markers and passes the numbering prefix down to nested
 * lists. The two conversions treat br differently: the markup drops it, while the strings keep it.
 * The copy constructor deep-copies every known child type through that type's own copy
 * constructor.
 */
namespace GaebXmlData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Linq;
    using FenveLin;
    using FenveLin.LoadStatistics;

    // note: all properties need to be null as soon as the tags are empty
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgli : IXml2Markup
    {
        /// <summary>
        /// Holds the children in document order. The XML element name decides the runtime type, and
        /// br is read as a string.
        /// </summary>
        private object[] itemsField;

        private string styleField;

        public tgli()
        {
            this.itemsField = null;
            this.styleField = null;
        }

        /// <summary>
        /// Each known child type is cloned through its copy constructor, and br strings are shared.
        /// An unknown item is skipped without advancing i, which leaves a null slot at the end of
        /// the new array.
        /// </summary>
        public tgli(tgli src)
        {
            if (src.itemsField != null)
            {
                this.itemsField = new object[src.itemsField.Length];
                if (src.itemsField.Length > 0)
                {
                    int i = 0;
                    foreach (var o in src.itemsField)
                    {
                        if (o is string)
                        {
                            this.itemsField[i++] = (string)o;
                        }
                        else if (o is tgdiv)
                        {
                            this.itemsField[i++] = new tgdiv(o as tgdiv);
                        }
                        else if (o is tgp)
                        {
                            this.itemsField[i++] = new tgp(o as tgp);
                        }
                        else if (o is tgspan)
                        {
                            this.itemsField[i++] = new tgspan(o as tgspan);
                        }
                        else if (o is tgul)
                        {
                            this.itemsField[i++] = new tgul(o as tgul);
                        }
                        else if (o is tgol)
                        {
                            this.itemsField[i++] = new tgol(o as tgol);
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
        /// With null Items the result is empty. Otherwise it holds one li element whose children
        /// come from each item in order. A paragraph contributes its inner markup rather than a
        /// wrapping element, so its content sits directly under the li.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            var list = new List<MarkupElement>();

            if (this.Items != null)
            {
                var markupElement = new MarkupElement(ElementType.li);
                markupElement.Content = null;
                markupElement.Style = this.style ?? "";
                list.Add(markupElement);

                foreach (var o in this.Items)
                {
                    if (o is string)
                    {
                        // line breaks inside a list item are not rendered
                    }
                    else if (o is tgdiv)
                    {
                        markupElement.Children.AddRange((o as tgdiv).MarkupElements(parentInfo));
                    }
                    else if (o is tgp)
                    {
                        markupElement.Children.AddRange((o as tgp).InnerMarkupElements(parentInfo));
                    }
                    else if (o is tgspan)
                    {
                        markupElement.Children.AddRange((o as tgspan).MarkupElements(parentInfo));
                    }
                    else if (o is tgul)
                    {
                        markupElement.Children.AddRange((o as tgul).MarkupElements(parentInfo));
                    }
                    else if (o is tgol)
                    {
                        markupElement.Children.AddRange((o as tgol).MarkupElements(parentInfo));
                    }
                }
            }

            // This loop covers only the li element in the list, not its children. When Items is
            // null the list is empty and StripStyle is never called.
            foreach (var markupElement3 in list)
            {
                markupElement3.StripStyle("text-align:justify");
                markupElement3.StripStyle("text-indent:-");
                markupElement3.StripStyle("margin-left");
            }

            return list;
        }

        /// <summary>
        /// Builds the item's text as a sequence of pieces in which "&lt;br&gt;" marks a line break.
        /// For example, a span "A" followed by an ol that yields ["1.1. ", "x", "&lt;br&gt;"] gives
        /// ["A", "&lt;br&gt;", "1.1. ", "x", "&lt;br&gt;"], because a break is inserted before the
        /// nested list.
        /// </summary>
        public List<string> Strings(string prefix, LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            var list = new List<string>();
            if (Items != null)
            {
                foreach (var o in Items)
                {
                    if (o is string)
                    {
                        list.Add("<br>");
                    }
                    else
                    {
                        var div = o as tgdiv;
                        if (div != null)
                        {
                            list.AddRange(div.Strings(loadStatistics, messageSource));
                        }
                        else
                        {
                            var p = o as tgp;
                            if (p != null)
                            {
                                list.AddRange(p.Strings(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress));
                                // The check looks at the whole list built so far. So a paragraph
                                // that produced nothing still adds a break when an earlier piece
                                // was text.
                                if (list.Count > 0 && list.Last() != "<br>")
                                {
                                    list.Add("<br>");
                                }
                            }
                            else
                            {
                                var span = o as tgspan;
                                if (span != null)
                                {
                                    string item = span.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                                    if (item != null)
                                    {
                                        list.Add(item);
                                    }
                                }
                                else
                                {
                                    var ul = o as tgul;
                                    if (ul != null)
                                    {
                                        // The prefix is passed on unchanged, so the nested list
                                        // numbers its items under the prefix the enclosing ol gave
                                        // this item.
                                        var additional = ul.Strings(prefix, loadStatistics, messageSource);
                                        // A break is inserted only when neither the text so far
                                        // ends with one nor the nested list starts with one. This
                                        // prevents both a missing break and a doubled break at the
                                        // join.
                                        if (list.Count > 0 && list.Last() != "<br>" && additional.Count > 0 && additional.First() != "<br>")
                                        {
                                            list.Add("<br>");
                                        }
                                        list.AddRange(additional);
                                    }
                                    else
                                    {
                                        var ol = o as tgol;
                                        if (ol != null)
                                        {
                                            var additional = ol.Strings(prefix, loadStatistics, messageSource);
                                            if (list.Count > 0 && list.Last() != "<br>" && additional.Count > 0 && additional.First() != "<br>")
                                            {
                                                list.Add("<br>");
                                            }
                                            list.AddRange(additional);
                                        }
                                        else
                                        {
                                            // An item of an unexpected type is reported as an
                                            // internal error and contributes no text. The
                                            // remaining items are still processed.
                                            StringHelper.ShowError("Strings(): unbekanntes objekt in \"tgli.Items\"", ErrorLevel.Error, ErrorAudience.Internal);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Makes sure a non-empty result ends with a break, so each following list item
                // starts on a new line. An item that produced no output stays empty.
                if (list.Count > 0 && list.Last() != "<br>")
                {
                    list.Add("<br>");
                }
            }
            else
            {
                // A null Items yields an empty list after the error report, so the enclosing ol
                // still emits the item's number before this empty text.
                StringHelper.ShowError("\"Strings()\" auf leerem tgli objekt aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }

            return list;
        }

        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string), DataType = "normalizedString")]
        [System.Xml.Serialization.XmlElementAttribute("div", typeof(tgdiv))]
        [System.Xml.Serialization.XmlElementAttribute("p", typeof(tgp))]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(tgspan))]
        [System.Xml.Serialization.XmlElementAttribute("ul", typeof(tgul))]
        [System.Xml.Serialization.XmlElementAttribute("ol", typeof(tgol))]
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
    }
}
