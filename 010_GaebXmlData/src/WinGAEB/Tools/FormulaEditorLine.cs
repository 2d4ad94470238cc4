/*
 * One calculating formula row, linking an editable formula markup with a line-sum markup. If a sum
 * markup exists, edits of the formula markup are routed to Calculate. Calculate converts and
 * evaluates the term through FormulaCompiler and stores it as XML source. It writes the result or
 * "n.a." into the sum markup and passes it to SetSum, which FormulaEditor points at its
 * CalculateSum. Compiler warnings appear as a tooltip, and the original tooltip is kept for
 * restoring.
 */
using System;
using System.Windows.Forms;

namespace WinGAEB.Tools
{
    public class FormulaEditorLine: IFormulaEditorLine
    {
        EditableMarkupElement _formulaMarkup;
        BidirectionalMarkupElement _sumMarkup;
        /// <summary>
        /// Bound to the markups' setters by the two-argument constructor; Calculate does nothing
        /// while SetFormulaMarkupXmlSrc is null.
        /// </summary>
        MarkupElement.FunctionToCallOnEditType SetFormulaMarkupXmlSrc;
        MarkupElement.FunctionToCallOnEditType SetLineSumMarkupContent;
        public MarkupElement.FunctionToCallOnEditType SetSum;
        FormulaEditor _myEditor;

        public EditableMarkupElement FormulaMarkup 
        {
            get { return _formulaMarkup; } 
            set
            { 
                if(_formulaMarkup != value)
                {
                    _formulaMarkup = value;
                    if(_formulaMarkup != null) _formulaMarkup.Hook = this;
                }
            }
        }

        public BidirectionalMarkupElement SumMarkup { get { return _sumMarkup; } set { _sumMarkup = value; } }
        public FormulaEditor MyEditor { get { return _myEditor;  } set { _myEditor = value;  } }

        /// <summary>
        /// Original tooltip of the formula markup while a warning replaces it; null otherwise.
        /// </summary>
        String _tooltipSaver;

        public FormulaEditorLine()
        {
            _formulaMarkup = null;
            _sumMarkup = null;
            SetFormulaMarkupXmlSrc = null;
            SetLineSumMarkupContent = null;
            SetSum = null;
            _myEditor = null;
            _tooltipSaver = null;
        }

        /// <summary>
        /// Copies the markups and delegates; MyEditor and the saved tooltip are not copied.
        /// </summary>
        public FormulaEditorLine(FormulaEditorLine src) : this()
        {
            FormulaMarkup = src.FormulaMarkup;
            SumMarkup = src.SumMarkup;
            SetFormulaMarkupXmlSrc = src.SetFormulaMarkupXmlSrc;
            SetLineSumMarkupContent = src.SetLineSumMarkupContent;
            SetSum = src.SetSum;
        }

        /// <summary>
        /// formulaMarkup must not be null, since its SetXmlSrc is read at once. Without a sum
        /// markup no edit callback is installed, so edits do not recalculate.
        /// </summary>
        public FormulaEditorLine(EditableMarkupElement formulaMarkup, BidirectionalMarkupElement sumMarkup) : this()
        {
            FormulaMarkup = formulaMarkup;
            SumMarkup = sumMarkup;
            SetFormulaMarkupXmlSrc = _formulaMarkup.SetXmlSrc;
            if (sumMarkup != null)
            {
                SetLineSumMarkupContent = _sumMarkup.SetContent;
                _formulaMarkup.FunctionToCallOnEdit = null;
                // Replaces any earlier edit callback, so each edit of the formula reaches
                // Calculate.
                _formulaMarkup.FunctionToCallOnEdit = HookFunctionCalledFromOutside;
            }
        }

        public void HookFunctionCalledFromOutside(String value)
        {
            Calculate(value);
        }

        public void Calculate(String newContent)
        {
            try
            {
                if (SetFormulaMarkupXmlSrc != null)
                {
                    String sourceToBeCalculated = newContent;
                    String sumResult = "n.a.";
                    String tip = null;

                    // Example: "3,5*2" becomes "3.5*2" and evaluates to 7. The typed "3,5*2" is
                    // stored as XML source, and 7 goes to the line sum and to SetSum.
                    if (newContent != null && newContent.Trim() != "")
                    {
                        sourceToBeCalculated = FormulaCompiler.ReplaceUiStrings(newContent);
                        tip = FormulaCompiler.CheckForWarnings(sourceToBeCalculated);
                        try
                        {
                            String errorString;
                            sumResult = FormulaCompiler.GetResultOfEquation(sourceToBeCalculated, out errorString);
                            if (errorString == null)
                            {
                                SetFormulaMarkupXmlSrc(newContent);
                                SetLineSumMarkupContent(sumResult);
                                if (SetSum != null)
                                {
                                    SetSum(sumResult);
                                }
                            }
                            else
                            {
                                // On a filter or compile error, the converted term rather than the
                                // typed one is stored. The sum becomes "n.a.", and the warning is
                                // dropped so the tooltip is reset.
                                sumResult = "n.a.";
                                MessageBox.Show(errorString, "Berechnungsfehler");
                                SetFormulaMarkupXmlSrc(sourceToBeCalculated);
                                SetLineSumMarkupContent(sumResult);
                                if (SetSum != null)
                                {
                                    SetSum(sumResult);
                                }
                                tip = null;
                            }
                        }
                        catch (Exception err)
                        {
                            // An exception during evaluation leaves the markups unchanged; a
                            // warning computed before still sets the tooltip.
                            MessageBox.Show(GaebXmlData.StringHelper.Message(err, GaebXmlData.StringHelper.DetailLevel_Implementation.ShowDetailed), "Berechnungsfehler");
                            WinGAEBGlobals.FileLog.LogException(LogLevel.Error, "FormulaEditorLine::Calculate()", err);
                        }
                    } else
                    {
                        // A blank term is stored as typed, and the row counts as "n.a.", which
                        // CalculateSum skips.
                        sumResult = "n.a.";
                        SetFormulaMarkupXmlSrc(sourceToBeCalculated);
                        SetLineSumMarkupContent(sumResult);
                        if (SetSum != null)
                        {
                            SetSum(sumResult);
                        }
                    }

                    if (tip == null)
                    {
                        ResetTooltip();
                    } else
                    {
                        SetTooltip(tip);
                    }
                }
            } catch(Exception err)
            {
                GaebXmlData.StringHelper.ShowError(err, GaebXmlData.ErrorLevel.Error, GaebXmlData.ErrorAudience.Internal);
                WinGAEBGlobals.FileLog.LogException(LogLevel.Error, "FormulaEditorLine::Calculate()", err);
            }
        }

        /// <summary>
        /// Saves the markup's own tooltip only on the first override, so repeated warnings do not
        /// replace the saved original; null changes nothing.
        /// </summary>
        public void SetTooltip(String newTip)
        {
            if(newTip != null)
            {
                if(_tooltipSaver == null)
                {
                    _tooltipSaver = _formulaMarkup.ToolTipText;
                }
                _formulaMarkup.ToolTipText = newTip;
            }
        }

        /// <summary>
        /// Restores the saved tooltip and clears the saver; does nothing when no warning was shown.
        /// </summary>
        public void ResetTooltip()
        {
            if(_tooltipSaver != null)
            {
                _formulaMarkup.ToolTipText = _tooltipSaver;
                _tooltipSaver = null;
            }
        }
    }

}
