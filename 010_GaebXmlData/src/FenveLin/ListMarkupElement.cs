using System.Xml.Serialization;

namespace FenveLin
{
    /// <summary>
    /// An ol or ul list; StartValue is the GAEB start attribute, the number of the first item.
    /// </summary>
    [XmlType(Namespace = "http://www.markup.example/toBeReleased")]
    public class ListMarkupElement : MarkupElement
    {
        public ListMarkupElement()
            : this(ElementType.ol)
        {
        }

        public ListMarkupElement(ElementType type)
            : base(type)
        {
        }

        [XmlAttribute]
        public string StartValue { get; set; }
    }
}
