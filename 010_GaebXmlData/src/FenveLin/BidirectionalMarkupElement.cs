using System;
using System.Globalization;
using System.Xml.Serialization;

namespace FenveLin
{
    /// <summary>
    /// A span whose content runs both ways: the model pushes values in through SetContent, and an
    /// edit of Content (e.g. by a bound text box) writes back into the GAEB element (setSrc) and
    /// calls FunctionToCallOnEdit, so prices and sums follow.
    /// </summary>
    [XmlType(Namespace = "http://www.markup.example/toBeReleased")]
    public class BidirectionalMarkupElement : MarkupElement
    {
        public delegate bool GetStateType();

        /// <summary>
        /// Set by a ValidityGroupOr / ValidityGroupTrue: the group decides the validity.
        /// </summary>
        [XmlIgnore]
        public GetStateType GetValid = null;

        /// <summary>
        /// Set by a FilledGroupAnd: the group decides whether the field counts as filled.
        /// </summary>
        [XmlIgnore]
        public GetStateType GetFilled = null;

        private FunctionToCallOnEditType _setSrc;
        private string _numberFormatString;
        private NumberFormatType _numberFormat = NumberFormatType.eNAN;
        private GaebInputFieldType _inputFieldType = GaebInputFieldType.None;
        private string _currencyShortest = "";
        private string _toolTipText;
        private bool _accent;
        private bool _editableIfX86Locked;

        public BidirectionalMarkupElement()
            : this((string)null, (FunctionToCallOnEditType)null)
        {
        }

        protected BidirectionalMarkupElement(string init, FunctionToCallOnEditType setSrc)
            : base(ElementType.span, init)
        {
            _setSrc = setSrc;
            _ownContentIsValid = !string.IsNullOrEmpty(init);
        }

        /// <summary>
        /// Null and empty DecimalEx values show as an empty field; ValidEmptyStrike shows a dash and
        /// counts as valid.
        /// </summary>
        protected BidirectionalMarkupElement(string formatString, DecimalEx init, NumberFormatType numberFormat,
            FunctionToCallOnEditType setSrc, FunctionToCallOnEditType funcToCallOnEdit)
            : base(ElementType.span)
        {
            _setSrc = setSrc;
            FunctionToCallOnEdit = funcToCallOnEdit;
            _numberFormatString = formatString;
            _numberFormat = numberFormat;
            _content = FormatDecimalEx(init);
            _ownContentIsValid = init != null && (init._specialType == DecimalEx.SpecialType.None
                || init._specialType == DecimalEx.SpecialType.ValidEmptyStrike
                || init._specialType == DecimalEx.SpecialType.ValidEmptyBlank);
        }

        public static BidirectionalMarkupElement NumberSpan(string formatString, DecimalEx init, NumberFormatType numberFormat,
            FunctionToCallOnEditType setSrc, FunctionToCallOnEditType funcToCallOnEdit, GaebInputFieldType inputFieldType)
        {
            return new BidirectionalMarkupElement(formatString, init, numberFormat, setSrc, funcToCallOnEdit) { InputFieldType = inputFieldType };
        }

        public static BidirectionalMarkupElement TextSpan(string init, FunctionToCallOnEditType setSrc, GaebInputFieldType inputFieldType)
        {
            return new BidirectionalMarkupElement(init, setSrc) { InputFieldType = inputFieldType };
        }

        private string FormatDecimalEx(DecimalEx value)
        {
            string result = "";
            if (value != null)
            {
                switch (value._specialType)
                {
                    case DecimalEx.SpecialType.None:
                        result = PrettyPrint(value._decimal);
                        break;
                    case DecimalEx.SpecialType.ValidEmptyStrike:
                        result = "-";
                        break;
                    default:
                        result = "";
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Formats a value with NumberFormatString; without one, the plain value is returned.
        /// </summary>
        public string PrettyPrint(decimal value)
        {
            return string.IsNullOrEmpty(_numberFormatString)
                ? value.ToString(CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, _numberFormatString, value);
        }

        /// <summary>
        /// A string that parses as a number is formatted; anything else comes back unchanged.
        /// </summary>
        public string PrettyPrint(string value)
        {
            decimal d;
            if (value != null && decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out d))
            {
                return PrettyPrint(d);
            }
            return value;
        }

        [XmlIgnore]
        public string NumberFormatString
        {
            get { return _numberFormatString; }
            set { _numberFormatString = value; }
        }

        public NumberFormatType NumberFormat
        {
            get { return _numberFormat; }
            set { _numberFormat = value; }
        }

        public GaebInputFieldType InputFieldType
        {
            get { return _inputFieldType; }
            set { _inputFieldType = value; }
        }

        /// <summary>
        /// Currency symbol shown after a currency field.
        /// </summary>
        [XmlIgnore]
        public string CurrencyShortest
        {
            get { return _currencyShortest; }
            set
            {
                if (_currencyShortest != value)
                {
                    _currencyShortest = value;
                    NotifyPropertyChanged("CurrencyShortest");
                }
            }
        }

        public void SetCurrencyShort(string value)
        {
            CurrencyShortest = value;
        }

        [XmlIgnore]
        public string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                if (_toolTipText != value)
                {
                    _toolTipText = value;
                    NotifyPropertyChanged("ToolTipText");
                }
            }
        }

        /// <summary>
        /// In an editable DA86 only fields with this flag accept input.
        /// </summary>
        [XmlIgnore]
        public bool EditableIfX86 { get; set; }

        [XmlIgnore]
        public bool EditableIfX86Locked
        {
            get { return _editableIfX86Locked; }
            set
            {
                if (_editableIfX86Locked != value)
                {
                    _editableIfX86Locked = value;
                    NotifyPropertyChanged("EditableIfX86Locked");
                }
            }
        }

        /// <summary>
        /// The field is also printed in the blank form (Blankett).
        /// </summary>
        [XmlIgnore]
        public bool PrintInBlanquette { get; set; }

        /// <summary>
        /// Set by a RadioGroupAccent: only one member of the group carries the accent.
        /// </summary>
        [XmlIgnore]
        public bool WantsAccent { get; set; }

        [XmlIgnore]
        public bool Accent
        {
            get { return _accent; }
            set
            {
                if (_accent != value)
                {
                    _accent = value;
                    NotifyPropertyChanged("Accent");
                }
            }
        }

        [XmlIgnore]
        public override bool OwnContentIsValid
        {
            get { return _ownContentIsValid; }
            set
            {
                if (_ownContentIsValid != value)
                {
                    _ownContentIsValid = value;
                    NotifyPropertyChanged("OwnContentIsValid");
                }
            }
        }

        [XmlIgnore]
        public override bool OwnContentIsValidEx
        {
            get { return GetValid != null ? GetValid() : _ownContentIsValid; }
        }

        [XmlIgnore]
        public override bool OwnContentIsFilledEx
        {
            get { return GetFilled != null ? GetFilled() : _ownContentIsValid; }
        }

        /// <summary>
        /// An edit: the new text is checked, written back into the GAEB element and handed on to
        /// FunctionToCallOnEdit; the owning tree node is told through OnEdited.
        /// </summary>
        public override string Content
        {
            get { return base.Content; }
            set
            {
                if (value != _content)
                {
                    _content = value;
                    _ownContentIsValid = CheckContent(value);
                    NotifyPropertyChanged("Content");
                    NotifyPropertyChanged("OwnContentIsValid");
                    SetXmlSrc(value);
                    if (FunctionToCallOnEdit != null)
                    {
                        FunctionToCallOnEdit(value);
                    }
                    if (Parent != null || DataParent != null)
                    {
                        OnEdited(value);
                    }
                }
            }
        }

        /// <summary>
        /// Number fields need a number (or the strike "-"), text fields anything but blanks.
        /// </summary>
        protected bool CheckContent(string value)
        {
            bool valid;
            if (string.IsNullOrWhiteSpace(value))
            {
                valid = false;
            }
            else if (_numberFormat == NumberFormatType.eNAN || _numberFormat == NumberFormatType.eDate)
            {
                valid = true;
            }
            else
            {
                decimal d;
                string trimmed = value.Trim().Trim('(', ')', '%').Trim();
                valid = trimmed == "-" || decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.CurrentCulture, out d);
            }
            return valid;
        }

        /// <summary>
        /// Writes a value into the GAEB element behind this field.
        /// </summary>
        public void SetXmlSrc(string value)
        {
            if (_setSrc != null)
            {
                _setSrc(value);
            }
        }

        /// <summary>
        /// The model shows a new value: display it and write it into the GAEB element, but do not
        /// call FunctionToCallOnEdit, which would hand it back to the model. Null shows the current
        /// content again and writes it anew (e.g. after the meaning of the field changed).
        /// </summary>
        public void SetContent(string value)
        {
            if (value == null)
            {
                value = Content;
            }
            _content = value;
            _ownContentIsValid = CheckContent(value);
            NotifyPropertyChanged("Content");
            NotifyPropertyChanged("OwnContentIsValid");
            SetXmlSrc(value);
        }

        public void SetContent(decimal value)
        {
            SetContent(PrettyPrint(value));
        }

        /// <summary>
        /// A sum changed (AccumulatedPrices.CallOnChangeResult): the field shows the new net sum.
        /// </summary>
        public void SetContent(DoubleDecimal oldVal, DoubleDecimal newVal)
        {
            SetContent(newVal != null ? newVal.NetSum : 0.0M);
        }

        /// <summary>
        /// Shows the value with the opposite sign and writes nothing back: for discounts, which the
        /// model keeps positive and the form shows negative.
        /// </summary>
        public void SetContentQuietInv(decimal value)
        {
            _content = PrettyPrint(value * decimal.MinusOne);
            _ownContentIsValid = true;
            NotifyPropertyChanged("Content");
            NotifyPropertyChanged("OwnContentIsValid");
        }
    }
}
