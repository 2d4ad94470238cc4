using System.Xml.Serialization;

namespace FenveLin
{
    /// <summary>
    /// A check box in the markup. Checking calls OnChecked, then OnCheckedString with null, which
    /// asks a bound field (BidirectionalMarkupElement.SetContent) to show and write its value anew;
    /// unchecking likewise.
    /// </summary>
    [XmlType(Namespace = "http://www.markup.example/toBeReleased")]
    public class CheckboxMarkupElement : MarkupElement
    {
        [XmlIgnore]
        public ButtonMarkupElement.OnPressedType OnChecked;
        [XmlIgnore]
        public ButtonMarkupElement.OnPressedType OnUnChecked;
        [XmlIgnore]
        public FunctionToCallOnEditType OnCheckedString;
        [XmlIgnore]
        public FunctionToCallOnEditType OnUnCheckedString;

        public CheckboxMarkupElement()
            : this(null, null, null)
        {
        }

        /// <summary>
        /// The box starts checked, as it is only offered while the state it switches is on.
        /// </summary>
        public CheckboxMarkupElement(string text, ButtonMarkupElement.OnPressedType onChecked, ButtonMarkupElement.OnPressedType onUnChecked)
            : base(ElementType.checkbox, text)
        {
            OnChecked = onChecked;
            OnUnChecked = onUnChecked;
            IsInitiallyChecked = true;
        }

        public bool IsInitiallyChecked { get; set; }

        public void CheckedEventHandler(object sender, object e)
        {
            if (OnChecked != null)
            {
                OnChecked();
            }
            if (OnCheckedString != null)
            {
                OnCheckedString(null);
            }
        }

        public void UncheckedEventHandler(object sender, object e)
        {
            if (OnUnChecked != null)
            {
                OnUnChecked();
            }
            if (OnUnCheckedString != null)
            {
                OnUnCheckedString(null);
            }
        }
    }
}
