/*
 * Manages the formula rows of one quantity. Each row is either a calculating FormulaEditorLine
 * with its own line-sum markup or a FormulaCommentLine without one. Calculating rows get
 * CalculateSum as their SetSum callback, so after any row recomputes, the editor totals all row
 * sums into QuantityMarkup. Rows come from the constructor and the AddFormulaLineFromData
 * overloads. A new empty row is requested from the IAddFormulaRow anchor on Enter in the last
 * filled row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaebXmlData;
using WinGAEB.LoadStatistics;

namespace WinGAEB.Tools
{
    public class FormulaEditor
    {
        List<IFormulaEditorLine> _formulaLines;
        BidirectionalMarkupElement _quantityMarkup;
        IAddFormulaRow _anchor;
        

        public List<IFormulaEditorLine> FormulaLines { get { return _formulaLines; } private set { _formulaLines = value; } }
        public BidirectionalMarkupElement QuantityMarkup { get { return _quantityMarkup; } private set { _quantityMarkup = value; } }

        /// <summary>
        /// The first row is chosen by lineSumMarkup: null gives a comment row with no editor link;
        /// otherwise the row is calculating and wired to CalculateSum.
        /// </summary>
        public FormulaEditor(BidirectionalMarkupElement quantityMarkup, IAddFormulaRow anchor, EditableMarkupElement formulaMarkup, BidirectionalMarkupElement lineSumMarkup)
        {
            _formulaLines = new List<IFormulaEditorLine>();
            if(lineSumMarkup == null)
            {
                IFormulaEditorLine line = new FormulaCommentLine(formulaMarkup);
                _formulaLines.Add(line);
            }
            else
            {
                FormulaEditorLine line = new FormulaEditorLine(formulaMarkup, lineSumMarkup);
                line.SetSum = CalculateSum;
                _formulaLines.Add(line);
                line.MyEditor = this;
            }
            _quantityMarkup = quantityMarkup;
            _anchor = anchor;
        }

        /// <summary>
        /// Same rule as the constructor: a line-sum markup makes the row calculating.
        /// </summary>
        public void AddFormulaLineFromData(EditableMarkupElement formulaMarkup, BidirectionalMarkupElement lineSumMarkup)
        {
            if(lineSumMarkup != null)
            {
                FormulaEditorLine line = new FormulaEditorLine(formulaMarkup, lineSumMarkup);
                AddFormulaLineFromData(line);
            } else
            {
                FormulaCommentLine line = new FormulaCommentLine(formulaMarkup);
                AddFormulaLineFromData(line);
            }
        }

        public void AddFormulaLineFromData(FormulaEditorLine formulaLine)
        {
            formulaLine.SetSum = CalculateSum;
            _formulaLines.Add(formulaLine);
            formulaLine.MyEditor = this;
        }
        
        /// <summary>
        /// Comment rows get no SetSum, so they never trigger a total.
        /// </summary>
        public void AddFormulaLineFromData(FormulaCommentLine formulaLine)
        {
            _formulaLines.Add(formulaLine);
            formulaLine.MyEditor = this;
        }

        /// <summary>
        /// Adds the sums of all calculating rows, skipping "", " " and "n.a.". The total is
        /// formatted with PrettyPrint of the last such row's sum markup. Example: sums "2", "n.a."
        /// and "4" give 6. The editor hands CalculateSum only to calculating rows, which call it.
        /// </summary>
        public void CalculateSum(String unusedInput)
        {
            String summe = null;
            decimal numSumme = 0;
            BidirectionalMarkupElement SumMarkup = null;
            foreach (IFormulaEditorLine line in _formulaLines)
            {
                if(line is FormulaEditorLine)
                {
                    FormulaEditorLine oLine = line as FormulaEditorLine;
                    String content = oLine.SumMarkup.Content;
                    SumMarkup = oLine.SumMarkup;
                    decimal number = 0;
                    if (content != "" && content != " " && content != "n.a.")
                    {
                        // Convert.ToDecimal parses with the current culture and throws on other
                        // non-numeric text.
                        number = Convert.ToDecimal(content);
                        numSumme += number;
                    }
                }
            }
            summe = SumMarkup.PrettyPrint(numSumme.ToString());
            QuantityMarkup.SetContent(summe);
        }

        /// <summary>
        /// Re-evaluates every row whose formula is not blank; comment rows do nothing in Calculate.
        /// </summary>
        public void Calculate()
        {
            foreach (IFormulaEditorLine line in _formulaLines)
            {
                if (line.FormulaMarkup.Content.Trim() != "")
                {
                    line.Calculate(line.FormulaMarkup.Content);
                }
            }
        }

        /// <summary>
        /// Adds warning W2208 to the quote messages when at least one calculating row has a
        /// non-blank formula; comment rows alone give no warning.
        /// </summary>
        public void AddWarning(LoadStatistics.LoadStatistics loadStatistics, String oz)
        {
            Boolean lineSumMarkupNonNull = false;
            foreach (IFormulaEditorLine line in _formulaLines)
            {
                if (line.FormulaMarkup.Content.Trim() != "")
                {
                    if(line is FormulaEditorLine)
                    {
                        lineSumMarkupNonNull = true;
                    }
                }
            }
            if (lineSumMarkupNonNull == true)
            {
                tMessageSource MessageSource = new tMessageSource(oz, null);

                String msg = string.Format("Position {0}: Formeln in x31 Dateien werden derzeit von wingaeb nicht unterstützt", oz);
                tMessage msge = new tMessage("W2208", "FormulaEditor", "WinGAEB.FormulaEditor", "AddWarning()",
                    "Warning", "Elemente mit Formelzeile", msg, MessageSource);
                loadStatistics.MessagesQuote.AddWarning(msge);
            }
        }

        /// <summary>
        /// Clears the formula and sum text of every row, then writes the value directly as the
        /// quantity, so the quantity no longer derives from formulas.
        /// </summary>
        public void SetContent(String value)
        {
            foreach(IFormulaEditorLine line in _formulaLines){
                line.FormulaMarkup.Content = "";
                if(line is FormulaEditorLine)
                {
                    (line as FormulaEditorLine).SumMarkup.Content = "";
                }
            }
            if(QuantityMarkup != null)
            {
                QuantityMarkup.SetContent(value);
            }
        }

        /// <summary>
        /// Only Enter in the last row, with non-empty formula text, asks the anchor for a new empty
        /// row; the return value tells whether one was requested.
        /// </summary>
        public Boolean AddFormulaLineFromEnter(FormulaEditorLine callingLine)
        {
            Boolean ret = false;
            if(_formulaLines.Last() == callingLine && !String.IsNullOrEmpty(_formulaLines.Last().FormulaMarkup.Content))
            {
                _anchor.AddFormulaRow("");
                ret = true;
            }
            return ret;
        }
    }

}
