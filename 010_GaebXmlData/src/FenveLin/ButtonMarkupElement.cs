/*
 * Keeps an optional callback that ButtonEventHandler runs. The sender and event arguments are
 * ignored.
 */
using System.Xml.Serialization;

namespace FenveLin
{
    /// <summary>
    /// A push button in the markup; the view calls ButtonEventHandler on a click.
    /// </summary>
    [XmlType(Namespace = "http://www.markup.example/toBeReleased")]
    public class ButtonMarkupElement : MarkupElement
    {
        public delegate void OnPressedType();

        /// <summary>
        /// XmlIgnore leaves the delegate out of XML, so a deserialized button has none until one is
        /// assigned.
        /// </summary>
        [XmlIgnore]
        public OnPressedType OnPressed;

        /// <summary>
        /// XmlSerializer needs this constructor; it gives no text and no callback.
        /// </summary>
        public ButtonMarkupElement()
            : this(null, null)
        {
        }

        public ButtonMarkupElement(string text, OnPressedType delegateToCall)
            : base(ElementType.button, text)
        {
            OnPressed = delegateToCall;
        }

        public void ButtonEventHandler(object sender, object e)
        {
            if (OnPressed != null)
            {
                OnPressed();
            }
        }
    }
}
