/*
 * Represents a div whose content is a sequence of span and br children, and turns it into
 * renderable markup, plain strings for export, or editing hooks. MarkupElements and Strings walk
 * Items in order and map each span to its own output and each br to a line break.
 * EditableElements, EditableElementStyles and SetterFunctions each pick the first span in Items.
 * Their results therefore line up index by index and hold at most one entry each. The copy
 * constructor deep-copies spans and shares the br strings.
 */
namespace GaebXmlData
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using FenveLin;
    using FenveLin.Tools;
    using FenveLin.LoadStatistics;

    // note: all properties need to be null as soon as the tags are empty
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgdiv : IXml2Markup
    {
        /// <summary>
        /// XmlSerializer fills this with br elements as strings and span elements as tgspan, in
        /// document order. It stays null when the div has no children.
        /// </summary>
        private object[] itemsField;

        private string styleField;

        public tgdiv()
        {
            this.itemsField = null;
            this.styleField = null;
        }

        /// <summary>
        /// Spans are copied through the tgspan copy constructor and br strings are shared. Any
        /// other kind of item is skipped without advancing i, so the new array keeps the source
        /// length and its unused slots at the end stay null.
        /// </summary>
        public tgdiv(tgdiv src)
        {
            if (src.itemsField != null)
            {
                this.itemsField = new object[src.itemsField.Length];
                if (src.itemsField.Length > 0)
                {
                    int i = 0;
                    foreach (var o in src.itemsField)
                    {
                        if (o is tgspan)
                        {
                            this.itemsField[i++] = new tgspan((tgspan)o);
                        }
                        else if (o is string)
                        {
                            this.itemsField[i++] = (string)o;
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
        /// Always returns exactly one div element, even when Items is null, and a null style
        /// becomes an empty string. Span markup is appended as the div's children, and each br adds
        /// an empty br child in the same position.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            var list = new List<MarkupElement>();
            var div = new MarkupElement(ElementType.div);
            div.Content = null;
            div.Style = this.style ?? "";
            list.Add(div);

            if (Items != null)
            {
                foreach (var o in Items)
                {
                    if (o is tgspan)
                    {
                        div.Children.AddRange((o as tgspan).MarkupElements(parentInfo));
                    }
                    else if (o is string)
                    {
                        var markupElement = new MarkupElement(ElementType.br);
                        div.Children.Add(markupElement);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the text of the first span only, or an empty list when no span exists. A null
        /// Items also reports an internal error. Reading the text turns a null span value into an
        /// empty string on that span.
        /// </summary>
        public List<string> EditableElements(InfoClass parentInfo)
        {
            var list = new List<string>();
            if (Items != null)
            {
                foreach (var o in Items)
                {
                    if (o is tgspan)
                    {
                        list.Add((o as tgspan).EditableElement());
                        break;
                    }
                }
            }
            else
            {
                StringHelper.ShowError("EditableElements auf leerem div aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }
            return list;

        }

        /// <summary>
        /// Returns the style of the same first span that EditableElements uses. The entry can be
        /// null, because the span's style is added without a null check.
        /// </summary>
        public List <string> EditableElementStyles (InfoClass parentInfo)
        {
            var list = new List<string>();
            if (Items != null)
            {
                foreach (var o in Items)
                {
                    if (o is tgspan)
                    {
                        list.Add((o as tgspan).style);
                        break;
                    }
                }
            }
            else
            {
                StringHelper.ShowError("EditableElementStyles auf leerem div aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }
            return list;
        }

        /// <summary>
        /// Returns the setter of the same first span that EditableElements uses, so a value written
        /// through it replaces that span's text.
        /// </summary>
        public List<MarkupElement.FunctionToCallOnEditType> SetterFunctions()
        {
            var list = new List<MarkupElement.FunctionToCallOnEditType>();
            if (Items != null)
            {
                foreach (var o in Items)
                {
                    if (o is tgspan)
                    {
                        list.Add((o as tgspan).SetterFunction());
                        break;
                    }
                }
            }
            else
            {
                StringHelper.ShowError("SetterFunctions auf leerem div aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }
            return list;
        }

        /// <summary>
        /// Span text is taken with strike-through suppression, so a struck-out span becomes a
        /// single space, and a span whose value is null contributes nothing. Each br contributes
        /// the literal "&lt;br&gt;". For example, span "A", br, span "B" gives ["A", "&lt;br&gt;",
        /// "B"].
        /// </summary>
        public List<string> Strings(LoadStatistics loadStatistics, tMessageSource messageSource)
        {
            List<string> list = new List<string>();

            if (Items != null)
            {
                foreach (var o in Items)
                {
                    tgspan span = o as tgspan;
                    if (span != null)
                    {
                        string value = span.String(loadStatistics, messageSource, tgspan.SuppressStrikeThrough.Suppress);
                        if (value != null)
                        {
                            list.Add(value);    
                        }
                    }
                    else if (o is string)
                    {
                        list.Add("<br>");
                    }
                }
            }
            else
            {
                StringHelper.ShowError("Strings() auf leerem div aufgerufen", ErrorLevel.Error, ErrorAudience.Internal);
            }

            return list;

        }

        [System.Xml.Serialization.XmlElementAttribute("br", typeof(string), DataType = "normalizedString")]
        [System.Xml.Serialization.XmlElementAttribute("span", typeof(tgspan))]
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
