/*
 * Defines the two kinds of formula-editor line and a fixed-width record builder for exporting
 * formula lines. FormulaEditorLine installs itself as its formula markup's edit handler, so
 * editing a formula runs Calculate. Calculate rewrites the text through FormulaCompiler, evaluates
 * it, and pushes the stored text, the line result and the editor's SetSum out through delegates;
 * an integer-division warning is shown as a tooltip. FormulaCommentLine only holds markup and
 * never computes. DA11ExportNode pads or cuts formula, comment and long-comment text to fixed
 * widths and joins them into one line string in SaveToString.
 */
using GaebXmlData;
using System;
namespace FenveLin.Tools
{
   /// <summary>
   /// Eine Formelzeile aus dem Formeleditor.
   /// Es wird soll ein Element sein, das Eingabe und Anzeige kapselt.
   /// 
   /// </summary>
   /// 
   public class FormulaEditorLine : IFormulaEditorLine
   {
      private EditableMarkupElement _formulaMarkup;
      public EditableMarkupElement FormulaMarkup
      {
         get { return _formulaMarkup; }
         // The hook is set only when the reference changes; assigning null leaves the old markup's
         // Hook pointing at this line.
         set
         {
            if(_formulaMarkup != value)
            {
               _formulaMarkup = value;
               if (_formulaMarkup != null)
                  _formulaMarkup.Hook = this;
            }
         }
      }

      private BidirectionalMarkupElement _sumMarkup;
      public BidirectionalMarkupElement SumMarkup
      {
         get { return _sumMarkup; }
         set { _sumMarkup = value; }
      }
      /// <summary>
      /// These two delegates are taken from the markups in the constructor, while SetSum is
      /// assigned by FormulaEditor. A null SetFormulaMarkupXmlSrc makes Calculate do nothing.
      /// </summary>
      private MarkupElement.FunctionToCallOnEditType SetFormulaMarkupXmlSrc;
      private MarkupElement.FunctionToCallOnEditType SetLineSumMarkupContent;
      public MarkupElement.FunctionToCallOnEditType SetSum;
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
      /// Copies references, so the copy shares the same markups and delegates and becomes the
      /// markup's hook through the FormulaMarkup setter. MyEditor and the saved tooltip are not
      /// copied.
      /// </summary>
      public FormulaEditorLine(FormulaEditorLine src)
         : this()
      {
         FormulaMarkup = src.FormulaMarkup;
         SumMarkup = src.SumMarkup;
         SetFormulaMarkupXmlSrc = src.SetFormulaMarkupXmlSrc;
         SetLineSumMarkupContent = src.SetLineSumMarkupContent;
         SetSum = src.SetSum;
      }

      /// <summary>
      /// formulaMarkup must not be null, since its SetXmlSrc is read right away. Edits trigger
      /// Calculate only when sumMarkup is given.
      /// </summary>
      public FormulaEditorLine(EditableMarkupElement formulaMarkup, BidirectionalMarkupElement sumMarkup)
         : this()
      {
         FormulaMarkup = formulaMarkup;
         SumMarkup = sumMarkup;
         SetFormulaMarkupXmlSrc = _formulaMarkup.SetXmlSrc;
         if (sumMarkup != null)
         {
            SetLineSumMarkupContent = _sumMarkup.SetContent;
            _formulaMarkup.FunctionToCallOnEdit = null;
            // Any earlier edit handler is replaced, so the markup calls only this line.
            _formulaMarkup.FunctionToCallOnEdit = HookFunctionCalledFromOutside;
         }
      }
      public void HookFunctionCalledFromOutside(string value)
      {
         Calculate(value);
      }
      /// <summary>
      /// Hier wird das innere Element, wenn die Formel geändert wird, Berechnet und das Ergebnis angezeigt.
      /// </summary>
      /// <param name="newContent"></param>
      public void Calculate(string newContent)
      {
         try
         {
            if (SetFormulaMarkupXmlSrc != null)
            {
               string convertedForCompiler = newContent;
               // "n.a." is the result shown for cleared or failed formulas, and CalculateSum skips
               // it.
               string result = "n.a.";
               string warning = null;
               if (newContent != null && newContent.Trim() != "")
               {
                  convertedForCompiler = FormulaCompiler.ReplaceUiStrings(newContent);
                  // check for warnings
                  warning = FormulaCompiler.CheckForWarnings(convertedForCompiler);

                  try
                  {
                     string error = null;
                     result = FormulaCompiler.GetResultOfEquation(convertedForCompiler, out error);

                     if (error == null)
                     {
                        // On success the user's own text is stored, not the converted C#. The line
                        // result is set before SetSum, so the editor resums with the new value.
                        SetFormulaMarkupXmlSrc(newContent);
                        SetLineSumMarkupContent(result);
                        if (SetSum != null)
                        {
                           SetSum(result);
                        }
                     }
                     else
                     {
                        result = "n.a.";
                        // On a compile error the converted text is stored instead, and the warning
                        // is dropped so the tooltip is reset below.
                        SetFormulaMarkupXmlSrc(convertedForCompiler);
                        SetLineSumMarkupContent(result);
                        if (SetSum != null)
                        {
                           SetSum(result);
                        }
                        warning = null;
                     }
                  }
                  catch (Exception ex)
                  {
                     // Errors during evaluation are only logged, and the tooltip update below
                     // still runs.
                     ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "FormulaEditorLine::Calculate()", ex);
                  }
               }
               else  // Eine Zeile wurde gelöscht.
               {
                  // An empty or blank formula shows "n.a.", so the line drops out of the quantity
                  // total.
                  result = "n.a.";
                  SetFormulaMarkupXmlSrc(convertedForCompiler);
                  SetLineSumMarkupContent(result);
                  if (SetSum != null)
                  {
                     SetSum(result);
                  }
               }
               if (warning == null)
               {
                  ResetTooltip();
               }
               else
               {
                  SetTooltip(warning);
               }
            }
         }
         catch (Exception e)
         {
            GaebXmlData.StringHelper.ShowError(e, ErrorLevel.Error, ErrorAudience.Internal);
            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "FormulaEditorLine::Calculate()", e);
         }
      }

      private string _tooltipSaver;
      /// <summary>
      /// The markup's own tooltip is saved only on the first warning, so a run of warnings still
      /// restores the original. A null tip changes nothing.
      /// </summary>
      public void SetTooltip(string newTip)
      {
         if(newTip != null)
         {
            if (_tooltipSaver == null)
            {
               _tooltipSaver = _formulaMarkup.ToolTipText;
            }
            _formulaMarkup.ToolTipText = newTip;
         }
      }
      /// <summary>
      /// Restores the saved tooltip and clears the slot, so the next warning saves afresh; with
      /// nothing saved, nothing happens.
      /// </summary>
      public void ResetTooltip()
      {
         if(_tooltipSaver != null)
         {
            _formulaMarkup.ToolTipText = _tooltipSaver;
            _tooltipSaver = null;
         }
      }
      private FormulaEditor _myEditor;
      public FormulaEditor MyEditor
      {
         get { return _myEditor; }
         set { _myEditor = value; }
      }
   }

   /// <summary>
   /// Eine Kommentarzeile aus dem Formeleditor.
   /// Es wird soll ein Element sein, das Eingabe und Anzeige kapselt.
   /// </summary>
   /// 
   public class FormulaCommentLine : IFormulaEditorLine
   {
      private EditableMarkupElement _commentMarkup;
      public  EditableMarkupElement FormulaMarkup
      {
         get { return _commentMarkup; }
         set
         {
            if(_commentMarkup != value)
            {
               _commentMarkup = value;
               if (_commentMarkup != null)
                  _commentMarkup.Hook = this;
            }
         }
      }
      private MarkupElement.FunctionToCallOnEditType SetFormulaMarkupXmlSrc;
      public FormulaCommentLine()
      {
         _commentMarkup = null;
         SetFormulaMarkupXmlSrc = null;
         _myEditor = null;
      }

      public FormulaCommentLine(FormulaCommentLine src)
         : this()
      {
         FormulaMarkup = src.FormulaMarkup;
         SetFormulaMarkupXmlSrc = src.SetFormulaMarkupXmlSrc;
      }
      /// <summary>
      /// Comment lines only hold markup. Their Calculate does nothing, and CalculateSum ignores
      /// them by type.
      /// </summary>
      public FormulaCommentLine(EditableMarkupElement formulaMarkup)
         : this()
      {
         FormulaMarkup = formulaMarkup;
      }

      /// <summary>
      /// Kommentarzeilen werden nicht berechnet.
      /// </summary>
      /// <param name="newContent"></param>
      public  void Calculate(string newContent)
      {
      }




      private FormulaEditor _myEditor;
      public FormulaEditor MyEditor
      {
         get { return _myEditor; }
         set { _myEditor = value; }
      }
   }

   /// <summary>
   /// Data representation of the formula lines in the FormulaEditor in the Mengen column
   /// on the right hand side of the functional window.
   /// </summary>
   public class DA11ExportNode
   {
      private System.Collections.Generic.List<GAEB90ExportLineDA11> _linesDA11;

      /// <summary>
      /// Fixed widths in characters of the formula text, short comment and long comment fields.
      /// </summary>
      public const int FORMULA_LENGTH = 38;
      public const int COMMENT_LENGTH = 9;
      public const int LONG_COMMENT_LENGTH = 55;

      /// <summary>
      /// Holds the fields that SaveToString assembles. Formula and LongComment both write its Text,
      /// so whichever is set last wins.
      /// </summary>
      public GAEB90ExportLineDA11 LineDA11 { get; set; }

      public DA11ExportNode()
      {
         LineDA11 = new GAEB90ExportLineDA11();
         _linesDA11 = new System.Collections.Generic.List<GAEB90ExportLineDA11>();
      }

      public string OZ
      {
#pragma warning disable CA1065 // Ausnahmen in unerwarteten Methoden nicht auslösen
         // Write-only; SaveToString prints the OZ only if it is exactly nine characters long.
         set { LineDA11.OZ = value; }
#pragma warning restore CA1065 // Ausnahmen in unerwarteten Methoden nicht auslösen
      }

      public string Formula
      {
         set
         {
            // A null or empty formula leaves Text unchanged; otherwise it is fitted to 38
            // characters. "3*4" gets 35 trailing spaces, and a 40-character formula loses its last
            // two.
            if (!string.IsNullOrEmpty(value))
            {
               if (value.Length == FORMULA_LENGTH)
               {
                  LineDA11.Text = value;
               }
               else if (value.Length > FORMULA_LENGTH)
               {
                  LineDA11.Text = value.Substring(0, FORMULA_LENGTH);
               }
               else
               {
                  string buffer = "                                                       ";
                  // The 55-space buffer is longer than any pad needed here, which is at most 37.
                  LineDA11.Text = value + buffer.Substring(0, FORMULA_LENGTH - value.Length);
               }
            }
         }
      }
      public string FormulaType
      {
         set
         {
            // Passed through without padding, so its width in the output is whatever the caller
            // supplies.
            LineDA11.FormulaType = value;
         }
      }
      public string Comment
      {
         set
         {
            // Fitted to nine characters like the formula, but a null or empty comment becomes nine
            // spaces instead of being left alone.
            if (value != null && value.Length > 0)
            {
               if (value.Length == COMMENT_LENGTH)
               {
                  LineDA11.Comment = value;
               }
               else if (value.Length > COMMENT_LENGTH)
               {
                  LineDA11.Comment = value.Substring(0, COMMENT_LENGTH);
               }
               else
               {
                  string buffer = "         ";
                  LineDA11.Comment = value + buffer.Substring(0, COMMENT_LENGTH - value.Length);
               }
            }
            else
            {
               LineDA11.Comment = "         ";
            }
         }
      }
      public string LongComment
      {
         set
         {
            // Setting a long comment always marks the line as a comment line, even for an empty
            // value, which becomes 55 spaces.
            LineDA11.LineIsComment = true;
            if (value != null && value.Length > 0)
            {
               if (value.Length == LONG_COMMENT_LENGTH)
               {
                  LineDA11.Text = value;
               }
               else if (value.Length > LONG_COMMENT_LENGTH)
               {
                  LineDA11.Text = value.Substring(0, LONG_COMMENT_LENGTH);
               }
               else
               {
                  string buffer = "                                                       ";
                  LineDA11.Text = value + buffer.Substring(0, LONG_COMMENT_LENGTH - value.Length);
               }
            }
            else
            {
               LineDA11.Text = "                                                       ";
            }
         }
      }
      /// <summary>
      /// Builds one fixed-width text line. With printLineTypeAndOz the line starts with "11" and
      /// the OZ; otherwise it starts with two and nine blanks.
      /// </summary>
      public string SaveToString(bool printLineTypeAndOz)
      {
         string line = "";
         string xChAt41 = "  ";
         if (printLineTypeAndOz)
         {
            xChAt41 = "11";
         }
         string OZ = "         ";
         // An OZ that is not exactly nine characters is replaced by blanks rather than padded.
         if (printLineTypeAndOz &&
            !string.IsNullOrEmpty(LineDA11.OZ) && LineDA11.OZ.Length == 9)
         {
            OZ = LineDA11.OZ;
         }
         if (LineDA11.LineIsComment)
         {
            // Zeile comes from the shared static counter on GAEB90ExportLineDA11, which is read
            // here but not changed.
            LineDA11.Zeile = GAEB90ExportLineDA11._zeileCounter.ToString();
            // Comment lines carry index "2", formula lines "1".
            LineDA11.Index = "2";
            string placeAtEdgeA = " ";
            string formularArt = "*";
            string text = LineDA11.Text;
            string placeAtEdgeB = " ";
            string blattnummerZeileIndex = LineDA11.Blattnummer + LineDA11.Zeile + LineDA11.Index;
            string placeAtEdgeC = "     ";
            // Layout: two-character prefix, nine-character OZ, blank, "*", 55-character text,
            // blank, Blattnummer+Zeile+Index, five blanks.
            line = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", xChAt41, OZ, placeAtEdgeA, formularArt, text, placeAtEdgeB, blattnummerZeileIndex, placeAtEdgeC);
         }
         else
         {
            LineDA11.Zeile = GAEB90ExportLineDA11._zeileCounter.ToString();
            LineDA11.Index = "1";
            string placeAtEdgeD = " ";
            string formularArt = "P";
            string comment = LineDA11.Comment;
            string placeAtEdgeE = " ";
            string placeAtEdgeI = "      ";
            string formelArt = LineDA11.FormulaType;
            string text = LineDA11.Text;
            string blattnummerZeileIndex = LineDA11.Blattnummer + LineDA11.Zeile + LineDA11.Index;
            string placeAtEdgeJ = "     ";
            // Layout: prefix, OZ, blank, "P", nine-character comment, seven blanks, formula type,
            // text (38 characters when set through Formula), Blattnummer+Zeile+Index, five blanks.
            line = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", xChAt41, OZ, placeAtEdgeD, formularArt, comment, placeAtEdgeE, placeAtEdgeI, formelArt, text, blattnummerZeileIndex, placeAtEdgeJ);
         }
         return line;
      }
   }
}
