/*
 * Turns a product element into a flat list of table-style markup rows and deep-copies product
 * objects. MarkupElements always emits a header row, then the manufacturer address block when one
 * is set, then the rows of every additional text and every article in array order, passing the
 * same parent info to each child. The copy constructor rebuilds each child through that child's
 * own copy constructor, so the copy shares no child objects or arrays with the source.
 */
using System.Collections.Generic;
using FenveLin;
using FenveLin.DataObjects;

namespace GaebXmlData
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class tgProduct : IXml2Markup
    {

        private tgAddress addressField;

        private tgAddText[] addTextField;

        private tgArticle[] articleField;

        /// <summary>
        /// The result order is fixed: header, address label and address rows, texts, then articles;
        /// if all three parts are null, only the header row comes back.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            List<MarkupElement> me = new List<MarkupElement>();

            //produktinformationen
            var produktinfos = TableElementBuilder.Row(
                TableElementBuilder.Cell("Produktinformationen:", null, spanStyle: "font-size:large;"),
                TableElementBuilder.Cell("")
                );

            me.Add(produktinfos);

            // The address label row is added only together with the address rows, so no label
            // appears without an address beneath it.
            if (addressField != null)
            {
                //adress info
                var prodadrinfos = TableElementBuilder.Row(
                    TableElementBuilder.Cell("Herstelleradresse:"),
                    TableElementBuilder.Cell(""));

                me.Add(prodadrinfos);

                me.AddRange(addressField.MarkupElements(parentInfo));
            }

            if (AddText != null && AddText.Length > 0)
                foreach (var atm in AddText)
                {
                    me.AddRange(atm.MarkupElements(parentInfo));
                }

            if (Article != null && Article.Length > 0)
                foreach (var art in Article)
                {
                    me.AddRange(art.MarkupElements(parentInfo));
                }
            return me;
        }

        public tgProduct()
        {
            addressField = null;
            addTextField = null;
            articleField = null;
        }

        /// <summary>
        /// src must not be null, since its fields are read directly; null arrays in src stay null
        /// in the copy.
        /// </summary>
        public tgProduct(tgProduct src)
        {
            if (src.addressField != null)
            {
                this.addressField = new tgAddress(src.addressField);
            }

            if (src.addTextField != null)
            {
                // The new array has the source length and is filled in the same order through a
                // running index, so positions match.
                this.addTextField = new tgAddText[src.addTextField.Length];
                int i = 0;
                foreach (var x in src.addTextField)
                {
                    this.addTextField[i++] = new tgAddText(x);
                }
            }

            if (src.articleField != null)
            {
                this.articleField = new tgArticle[src.articleField.Length];
                int i = 0;
                foreach (var x in src.articleField)
                {
                    this.articleField[i++] = new tgArticle(x);
                }
            }
        }

        /// <remarks/>
        public tgAddress Address
        {
            get
            {
                return this.addressField;
            }
            set
            {
                this.addressField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public tgAddText[] AddText
        {
            // Because of the XmlElement attribute, each entry is serialized as a repeated AddText
            // element with no wrapper element.
            get
            {
                return this.addTextField;
            }
            set
            {
                this.addTextField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Article")]
        public tgArticle[] Article
        {
            get
            {
                return this.articleField;
            }
            set
            {
                this.articleField = value;
            }
        }
    }
}
