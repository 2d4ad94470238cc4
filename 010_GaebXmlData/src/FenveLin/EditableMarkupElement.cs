/*
 * Builds markup elements that an editor can change, each tagged with an EditableElementType that
 * is fixed at construction. Both constructors are private, so callers go through the static
 * factories or the parameterless constructor. The factories pick the edit kind, pass the initial
 * content and setter callback to the base class, and set InputFieldType through an object
 * initializer. Text-like kinds mark their own content valid only when it holds more than
 * punctuation and whitespace, while number spans always start as not valid.
 */
using System;

namespace FenveLin
{
    /// <summary>
    /// ChangeableMarkupElement
    /// For changeable elements
    /// </summary>
    public class EditableMarkupElement : BidirectionalMarkupElement
    {
        /*** Members ***/
        object _hook;
        /// <summary>
        /// Nothing here changes this after the constructor, and EditType exposes it read-only.
        /// </summary>
        EditableElementType _editType;

        /*** Properties ***/
        public object Hook
        {
            get { return (_hook); }
            set { _hook = value; }
        }

        public EditableElementType EditType
        {
            get { return (_editType); }
        }

        /// <summary>
        /// Text and command name of an extra context menu entry of the input field.
        /// </summary>
        public string ButtonText { get; set; }
        public string ButtonCommand { get; set; }

        /// <summary>
        /// Is the default c'tor for use by e.g. dotNet producing setter/getter stub.
        /// It can not be named private because of that and because we have other
        /// c'tors that could clash.
        /// </summary>
        public EditableMarkupElement()
            : this(EditableElementType.eNumber, (String) null, (MarkupElement.FunctionToCallOnEditType) null)
        {
        }
        /// <summary>
        /// Used by the text, date, multiline and formula factories, and by the parameterless
        /// constructor with eNumber and null content.
        /// </summary>
        EditableMarkupElement(EditableElementType type, String init,
                              MarkupElement.FunctionToCallOnEditType setSrc) :
            base(init, setSrc)
        {
            _hook = null;
            _editType = type;

            if (init != null)
            {
                // Quotes, spaces, tabs and dots are stripped before the length test, so a content
                // of '..' trims to empty and stays invalid, while '12' leaves 12 and is valid.
                if (init.Trim(new char[] { '\'', ' ', '\t', '\"', '.' }).Length > 0)
                    _ownContentIsValid = true;
                else
                    _ownContentIsValid = false;
            }
            else
                _ownContentIsValid = false;
        }

        EditableMarkupElement(EditableElementType type, String formatString, DecimalEx init,
            NumberFormatType numberFormat, MarkupElement.FunctionToCallOnEditType setSrc,
            MarkupElement.FunctionToCallOnEditType funcToCallOnEdit) :
            base (formatString, init, numberFormat, setSrc, funcToCallOnEdit)
        {
            _hook = null;
            _editType = type;

            // Unlike the text constructor, the number path never inspects init, so a number span
            // starts with its own content not valid even when init holds a value.
            _ownContentIsValid = false;
        }

        /// <summary>
        /// The new modifier hides the inherited NumberSpan, so only calls made through
        /// EditableMarkupElement produce an editable eNumber element.
        /// </summary>
        public static new BidirectionalMarkupElement NumberSpan(String formatString, DecimalEx init, NumberFormatType numberFormat,
            MarkupElement.FunctionToCallOnEditType setSrc, MarkupElement.FunctionToCallOnEditType funcToCallOnEdit,
            GaebInputFieldType inputFieldType)
        {
            return (new EditableMarkupElement(EditableElementType.eNumber
                , formatString, init, numberFormat, setSrc, funcToCallOnEdit) { InputFieldType = inputFieldType });
        }

        public static BidirectionalMarkupElement TextSpan(String init, MarkupElement.FunctionToCallOnEditType setSrc,
            GaebInputFieldType inputFieldType)
        {
            return (new EditableMarkupElement(EditableElementType.eText, init, setSrc) { InputFieldType = inputFieldType });
        }

        public static BidirectionalMarkupElement DateSpan(String init, MarkupElement.FunctionToCallOnEditType setSrc,
            GaebInputFieldType inputFieldType)
        {
            // Date spans also set NumberFormat to eDate; the other text factories leave it as the
            // base class sets it.
            return (new EditableMarkupElement(EditableElementType.eDate, init, setSrc)
            { InputFieldType = inputFieldType, NumberFormat = NumberFormatType.eDate });
        }

        public static BidirectionalMarkupElement MultilineTextSpan(String init, MarkupElement.FunctionToCallOnEditType setSrc,
            GaebInputFieldType inputFieldType)
        {
            return (new EditableMarkupElement(EditableElementType.eMultiline, init, setSrc) { InputFieldType = inputFieldType });
        }

        public static EditableMarkupElement FormulaTextSpan(String init, MarkupElement.FunctionToCallOnEditType setSrc,
            GaebInputFieldType inputFieldType)
        {
            // Both formula factories set EditableIfX86 and return the concrete
            // EditableMarkupElement type rather than the base type.
            return (new EditableMarkupElement(EditableElementType.eFormula, init, setSrc)
            { InputFieldType = inputFieldType, EditableIfX86 = true });
        }
        public static EditableMarkupElement FormulaCommentTextSpan(String init, MarkupElement.FunctionToCallOnEditType setSrc,
            GaebInputFieldType inputFieldType)
        {
            return (new EditableMarkupElement(EditableElementType.eFormulaComment, init, setSrc)
            { InputFieldType = inputFieldType, EditableIfX86 = true });
        }
    }
}
