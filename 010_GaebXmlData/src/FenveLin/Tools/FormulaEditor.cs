/*
 * Keeps the ordered lines of one position's formula editor, formula lines that produce a value and
 * comment lines that do not, and writes the total of the formula lines into the quantity markup.
 * Each formula line receives CalculateSum as its SetSum callback plus a back reference to this
 * editor, so any line that recalculates triggers a full resum. The list is never empty after
 * construction. A new row is requested from the anchor when Enter is pressed on the last filled
 * line.
 */
using GaebXmlData;
using System;
using System.Collections.Generic;
using System.Linq;
namespace FenveLin.Tools
{
   /// <summary>
   /// Verwaltet die Formel- und Kommentarzeilen einer Position
   /// und summiert die Zeilenergebnisse in die Menge.
   /// </summary>
   public class FormulaEditor
   {
      private List<IFormulaEditorLine> _formulaLines;
      public List<IFormulaEditorLine> FormulaLines
      {
         get { return _formulaLines; }
         private set { _formulaLines = value; }
      }

      private BidirectionalMarkupElement _quantityMarkup;
      public BidirectionalMarkupElement QuantityMarkup
      {
         get { return _quantityMarkup; }
         private set { _quantityMarkup = value; }
      }

      private IAddFormulaRow _anchor;

      /// <summary>
      /// The kind of the first line is chosen by lineSumMarkup: null yields a comment line,
      /// otherwise a formula line wired to CalculateSum.
      /// </summary>
      public FormulaEditor(BidirectionalMarkupElement quantityMarkup, IAddFormulaRow anchor, EditableMarkupElement formulaMarkup, BidirectionalMarkupElement lineSumMarkup)
      {
         _formulaLines = new List<IFormulaEditorLine>();
         if (lineSumMarkup == null)
         {
            IFormulaEditorLine commentLine = new FormulaCommentLine(formulaMarkup);
            _formulaLines.Add(commentLine);
         }
         else
         {
            FormulaEditorLine formulaLine = new FormulaEditorLine(formulaMarkup, lineSumMarkup);
            formulaLine.SetSum = CalculateSum;
            _formulaLines.Add(formulaLine);
            formulaLine.MyEditor = this;
         }
         _quantityMarkup = quantityMarkup;
         _anchor = anchor;
      }

      /// <summary>
      /// Same rule as the constructor: a line with no sum markup is a comment line and gets no
      /// SetSum callback.
      /// </summary>
      public void AddFormulaLineFromData(EditableMarkupElement formulaMarkup, BidirectionalMarkupElement lineSumMarkup)
      {
         if (lineSumMarkup != null)
         {
            FormulaEditorLine formulaLine = new FormulaEditorLine(formulaMarkup, lineSumMarkup);
            AddFormulaLineFromData(formulaLine);
            return;
         }
         FormulaCommentLine commentLine = new FormulaCommentLine(formulaMarkup);
         AddFormulaLineFromData(commentLine);
      }

      public void AddFormulaLineFromData(FormulaEditorLine formulaLine)
      {
         formulaLine.SetSum = CalculateSum;
         _formulaLines.Add(formulaLine);
         formulaLine.MyEditor = this;
      }

      public void AddFormulaLineFromData(FormulaCommentLine formulaLine)
      {
         _formulaLines.Add(formulaLine);
         formulaLine.MyEditor = this;
      }

      /// <summary>
      /// Summiert die Ergebnisse aller Formelzeilen und setzt sie als Menge.
      /// </summary>
      /// <param name="unusedInput"></param>
      public void CalculateSum(string unusedInput)
      {
         string prettySum = null;
         decimal sum = 0;
         BidirectionalMarkupElement lastSumMarkup = null;
         foreach (IFormulaEditorLine line in _formulaLines)
         {
            if (line is FormulaEditorLine)
            {
               FormulaEditorLine formulaLine = line as FormulaEditorLine;
               string lineSum = formulaLine.SumMarkup.Content;
               lastSumMarkup = formulaLine.SumMarkup;
               decimal lineValue = 0;
               // Blank, single-space and "n.a." results are skipped, so failed or cleared lines
               // add nothing; lines "2.5", "n.a." and "4" give 6.5. Convert.ToDecimal parses with
               // the current culture, the same culture used when the results were written.
               if (lineSum != "" && lineSum != " " && lineSum != "n.a.")
               {
                  lineValue = Convert.ToDecimal(lineSum);
                  sum += lineValue;
               }
            }
         }
         // Formatting uses the sum markup of the last formula line, so at least one
         // FormulaEditorLine must be in the list. The parameter is ignored.
         prettySum = lastSumMarkup.PrettyPrint(sum.ToString());
         QuantityMarkup.SetContent(prettySum);
      }

      public void Calculate()
      {
         foreach (IFormulaEditorLine line in _formulaLines)
         {
            // Lines with blank formulas are not recalculated. The Calculate of each formula line
            // can call back into CalculateSum.
            if (line.FormulaMarkup.Content.Trim() != "")
            {
               line.Calculate(line.FormulaMarkup.Content);
            }
         }
      }

      public void AddWarning(LoadStatistics.LoadStatistics loadStatistics, string oz)
      {
         bool hasFormula = false;
         foreach (IFormulaEditorLine line in _formulaLines)
         {
            // At most one warning is added per editor, however many lines hold a formula, and
            // comment lines never count.
            if (line.FormulaMarkup.Content.Trim() != "" && line is FormulaEditorLine)
            {
               hasFormula = true;
            }
         }
         if (hasFormula)
         {
            LoadStatistics.tMessageSource source = new LoadStatistics.tMessageSource(oz, (string)null);
            string text = string.Format("Position {0}: Formeln in x31 Dateien werden derzeit von wingaeb nicht unterstützt", oz);
            LoadStatistics.tMessage message = new LoadStatistics.tMessage("W2208", "FormulaEditor", "WinGAEB.FormulaEditor", "AddWarning()", "Warning", "Elemente mit Formelzeile", text, source);
            loadStatistics.MessagesQuote.AddWarning(message);
         }
      }

      public void SetContent(string value)
      {
         foreach (IFormulaEditorLine line in _formulaLines)
         {
            // Clears the text and result of every line, then writes the value straight into the
            // quantity without resumming.
            line.FormulaMarkup.Content = "";
            if (line is FormulaEditorLine)
            {
               (line as FormulaEditorLine).SumMarkup.Content = "";
            }
         }
         if (QuantityMarkup != null)
         {
            QuantityMarkup.SetContent(value);
         }
      }

      public bool AddFormulaLineFromEnter(FormulaEditorLine callingLine)
      {
         bool added = false;
         // A row is added only when the caller is the last line and its formula is not empty, so
         // pressing Enter in an earlier or empty line adds nothing.
         if (_formulaLines.Last() == callingLine && !string.IsNullOrEmpty(_formulaLines.Last().FormulaMarkup.Content))
         {
            _anchor.AddFormulaRow("");
            added = true;
         }
         return added;
      }
   }
}
