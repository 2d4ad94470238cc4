/*
 * A formula row without a line sum: it only holds the formula markup and registers itself as that
 * markup's Hook. Calculate does nothing, so FormulaEditor can treat it like a calculating row and
 * no result is produced.
 */
using System;
using System.Windows;

namespace WinGAEB.Tools
{
    public class FormulaCommentLine:IFormulaEditorLine
    {
        EditableMarkupElement _commentMarkup;
        MarkupElement.FunctionToCallOnEditType SetFormulaMarkupXmlSrc;
        FormulaEditor _myEditor;

        public EditableMarkupElement FormulaMarkup
        {
            get { return _commentMarkup; }
            // Hook is set only when the markup actually changes and is not null.
            set
            {
                if (_commentMarkup != value)
                {
                    _commentMarkup = value;
                    if (_commentMarkup != null) _commentMarkup.Hook = this;
                }
            }
        }

        public FormulaEditor MyEditor { get { return _myEditor; } set { _myEditor = value; } }

        public FormulaCommentLine()
        {
            _commentMarkup = null;
            SetFormulaMarkupXmlSrc = null;
            _myEditor = null;
        }

        /// <summary>
        /// Copies the markup and the delegate but not MyEditor.
        /// </summary>
        public FormulaCommentLine(FormulaCommentLine src) : this()
        {
            FormulaMarkup = src.FormulaMarkup;
            SetFormulaMarkupXmlSrc = src.SetFormulaMarkupXmlSrc;
        }

        public FormulaCommentLine(EditableMarkupElement formulaMarkup) : this()
        {
            FormulaMarkup = formulaMarkup;
        }

        public void Calculate(String newContent)
        {
        }
    }

}
