/*
 * Holds an image element that XmlSerializer reads and writes: attributes for alignment, spacing,
 * size, image type, name and encoding, with the image data as the element's text. MarkupElements
 * turns it into at most one ImageMarkupElement and uses only the type, the text and the width. The
 * other attributes are kept through serialization and copying but do not reach the markup. The
 * copy constructor gives a separate instance whose string fields point to the same immutable
 * strings as the source.
 */
namespace GaebXmlData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Serialization;
    using FenveLin;
    using EnumConverter = FenveLin.EnumConverter;
    using FenveLin.LoadStatistics;
    using FenveLin.Tools;

    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgImage : IXml2Markup
    {
        private tgAttAlign alignField;

        /// <summary>
        /// Pairs with align under the XmlSerializer Specified convention. align is written only
        /// while this flag is true, and the serializer sets the flag when it reads the attribute.
        /// So a default-constructed image emits no align attribute, even though alignField holds
        /// center.
        /// </summary>
        private bool alignFieldSpecified;

        private string borderField;

        private string hspaceField;

        private string vspaceField;

        private string widthField;

        private tgImageType typeField;

        private string nameField;

        private tgImageEncoding encodingField;

        private string valueField;

        /// <summary>
        /// Starts with centered alignment (not yet specified), JPEG type and base64 encoding. All
        /// string attributes and the data start null, so XmlSerializer writes no attribute for any
        /// of them until a value is set.
        /// </summary>
        public tgImage()
        {
            this.alignField = tgAttAlign.center;
            this.alignFieldSpecified = false;
            this.borderField = null;
            this.hspaceField = null;
            this.vspaceField = null;
            this.widthField = null;
            this.typeField = tgImageType.imagejpeg;
            this.nameField = null;
            this.encodingField = tgImageEncoding.base64;
            this.valueField = null;
        }

        /// <summary>
        /// Copies every field from src, and a null string in src leaves the matching field null
        /// here too. A null src throws on the first field access.
        /// </summary>
        public tgImage(tgImage src)
        {
            this.alignField = src.alignField;
            this.alignFieldSpecified = src.alignFieldSpecified;
            if (src.borderField != null)
            {
                this.borderField = src.borderField;
            }
            if (src.hspaceField != null)
            {
                this.hspaceField = src.hspaceField;
            }
            if (src.vspaceField != null)
            {
                this.vspaceField = src.vspaceField;
            }
            if (src.widthField != null)
            {
                this.widthField = src.widthField;
            }
            this.typeField = src.typeField;
            if (src.nameField != null)
            {
                this.nameField = src.nameField;
            }
            this.encodingField = src.encodingField;
            if (src.valueField != null)
            {
                this.valueField = src.valueField;
            }
        }

        /// <summary>
        /// Returns an empty list when the text is null, empty or whitespace, so an image without
        /// data produces no markup. parentInfo is not used.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            var list = new List<MarkupElement>();
            if (string.IsNullOrWhiteSpace(Value))
            {
                return list;
            }

            // The element is built from Type only. Encoding is never read, so the content is
            // passed on exactly as it stands in the XML text.
            var markupElement = new ImageMarkupElement(EnumConverter.Extension(this.Type));
            markupElement.Content = this.Value;

            // A blank width adds no style. Otherwise the value is inserted as written, so a width
            // of "120px" gives the style "width:120px;".
            if (!string.IsNullOrWhiteSpace(this.width))
            {
                markupElement.Style = "width:" + this.width + ";";
            }

            list.Add(markupElement);

            return list;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgAttAlign align
        {
            get
            {
                return this.alignField;
            }
            set
            {
                this.alignField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool alignSpecified
        {
            get
            {
                return this.alignFieldSpecified;
            }
            set
            {
                this.alignFieldSpecified = value;
            }
        }

        /// <summary>
        /// Typed as an xsd integer for the schema but held as a string, so the text is stored as
        /// written and never parsed here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string border
        {
            get
            {
                return this.borderField;
            }
            set
            {
                this.borderField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string hspace
        {
            get
            {
                return this.hspaceField;
            }
            set
            {
                this.hspaceField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string vspace
        {
            get
            {
                return this.vspaceField;
            }
            set
            {
                this.vspaceField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgImageType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// With DefaultValue set to base64, XmlSerializer leaves the encoding attribute out
        /// whenever it equals base64, which is the value the constructor gives every new instance.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(tgImageEncoding.base64)]
        public tgImageEncoding Encoding
        {
            get
            {
                return this.encodingField;
            }
            set
            {
                this.encodingField = value;
            }
        }

        /// <summary>
        /// Bound to the element's text content, which here is the encoded image data.
        /// MarkupElements treats a null or whitespace value as "no image".
        /// </summary>
        [XmlText()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
