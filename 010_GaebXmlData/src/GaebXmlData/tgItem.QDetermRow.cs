/*
 * Builds the editable quantity-determination markup for an item and keeps it in sync with the
 * item's takeoff data. QDetermRow walks every takeoff line and gives each one a text span, plus a
 * quantity span for non-comment lines. It packs these into one table row whose middle cell is
 * _formulaEditCell. The first line creates the shared _formulaEditor, which is also hooked to the
 * parent's zero-quantity callback; later lines are appended to it. AddFormulaRow adds a takeoff to
 * the first tgQDeterm and appends the matching line to _formulaEditor and _formulaEditCell, so
 * QDetermRow must have run first.
 */
using GaebXmlX31Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.Tools;

namespace GaebXmlData
{
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow
    {
        #region IXml2Tree Members

        /// <summary>
        /// QDetermItem is made non-empty before the main block, so the result is always a list with
        /// exactly one row, even when no takeoff line qualifies.
        /// </summary>
        public List<MarkupElement> QDetermRow(DataClass treeItem, InfoClass parentInfo)
        {
            List<MarkupElement> qdTable = null;
            if (QDetermItem == null || QDetermItem.Count() == 0)
            {
                QDetermItem = new tgQDeterm[] { new tgQDeterm(1) };
            }
            if (QDetermItem != null)
            {
                // A new validity group is created on every call, so elements registered by earlier
                // calls or by AddFormulaRow are not part of it.
                _formulaValidityGroup = new ValidityGroupTrue();
                // Only the first qualifying takeoff line constructs the editor; every later line
                // is appended to it.
                bool CreateFormulaEditor = true;
                qdTable = new List<MarkupElement>();
                var quanityForumlaCells = new List<MarkupElement>();
                foreach (var item1 in QDetermItem)
                {
                    if (item1 != null && item1.QDetermItem != null)
                    {
                        foreach (var item in item1.QDetermItem)
                        {
                            if (item != null && item.QTakeoff != null)
                            {
                                EditableMarkupElement mv = null;
                                BidirectionalMarkupElement qty = null;
                                // The comment flag is computed on demand only when it is still
                                // unset.
                                if (!item.QTakeoff.IsCommentLine.HasValue)
                                {
                                    item.QTakeoff.FillIsCommentLine();
                                }
                                // Comment lines get only a text span limited to 55 characters, and
                                // qty stays null. Formula lines are limited to 38 characters and
                                // get a quantity span that starts at zero and uses the format
                                // "#,##0.00#", so 1234.5 shows as "1,234.50" with en-US
                                // separators.
                                if (item.QTakeoff.IsCommentLine.GetValueOrDefault())
                                {
                                    mv = EditableMarkupElement.FormulaCommentTextSpan(item.QTakeoff.PrettyRow, item.QTakeoff.SetValue, GaebInputFieldType.Formula);
                                    mv.Style = "MaxLength:55;";
                                }
                                else
                                {
                                    mv = EditableMarkupElement.FormulaTextSpan(item.QTakeoff.PrettyRow, item.QTakeoff.SetValue, GaebInputFieldType.Formula);
                                    mv.Style = "MaxLength:38;";
                                    qty = EditableMarkupElement.NumberSpan("{0:#,##0.00#}", new DecimalEx(decimal.Zero), NumberFormatType.eAmount, SetQty, null, GaebInputFieldType.Quantity);
                                }
                                if (CreateFormulaEditor)
                                {
                                    CreateFormulaEditor = false;
                                    // The `as` cast yields null when _qtySpan is not a
                                    // BidirectionalMarkupElement.
                                    _formulaEditor = new FormulaEditor(_qtySpan as BidirectionalMarkupElement, this, mv, qty);
                                    parentInfo.VatRateCenter.CallOnZeroQuantities += _formulaEditor.SetContent;
                                }
                                else
                                {
                                    _formulaEditor.AddFormulaLineFromData(mv, qty);
                                }
                                _formulaValidityGroup.Add(mv);
                                if (qty != null)
                                {
                                    _formulaValidityGroup.Add(qty);
                                }
                                MarkupElement qtd = new MarkupElement(ElementType.div);
                                // Last() is the line just created by the constructor or by
                                // AddFormulaLineFromData, so each div pairs that line's markup
                                // with its own quantity span.
                                qtd.Children.Add(_formulaEditor.FormulaLines.Last().FormulaMarkup);
                                qtd.Children.Add(qty);
                                quanityForumlaCells.Add(qtd);

                                // These settings are applied to the same mv instance already
                                // handed to the editor, so they take effect there too.
                                mv.ToolTipText = "Hier können Sie einen Kommentar zur Abrechnungsmenge erfassen";
                                mv.ButtonText = "Berechnen";
                                mv.ButtonCommand = "WinGAEBCustomCommands.CalculateFormula";

                            }
                        }
                    }
                }
                // The row is laid out as heading cell, right-aligned editor cell, empty cell.
                var commentHeadingCell = TableElementBuilder.Cell("Messtext");
                _formulaEditCell = new MarkupElement(ElementType.td);
                _formulaEditCell.Children.AddRange(quanityForumlaCells);
                _formulaEditCell.Style = "HorizontalAlignment:Right;";
                qdTable.Add(TableElementBuilder.Row(commentHeadingCell, _formulaEditCell, TableElementBuilder.Cell("")));

                foreach (var item in qdTable)
                {
                    item.EditableMarkupType = EditableMarkupElementType.EmptyBidderComment;
                }
            }
            return qdTable;
        }

        /// <summary>
        /// Appends a new formula line with the given text, both to the data and to the markup built
        /// by QDetermRow.
        /// </summary>
        public FormulaEditorLine AddFormulaRow(string content)
        {
            FormulaEditorLine newFormula = null;
            if (QDetermItem == null)
            {
                QDetermItem = new tgQDeterm[] { new tgQDeterm() };
            }
            if (QDetermItem != null)
            {


                if (_formulaValidityGroup == null)
                {
                    _formulaValidityGroup = new ValidityGroupTrue();
                }
                var item1 = QDetermItem[0];
                if (item1 != null && item1.QDetermItem != null)
                {
                    // Rebuilds the array without null entries or entries lacking QTakeoff, then
                    // appends the new one; for example, [A, null, B] becomes [A, B, new].
                    List<tgQDetermItem> quanities = new List<tgQDetermItem>();
                    foreach (var item in item1.QDetermItem)
                    {
                        if (item != null && item.QTakeoff != null)
                        {
                            quanities.Add(item);
                        }
                    }
                    tgQDetermItem newQty = new tgQDetermItem(false);
                    // The text is set before the spans are built, so PrettyRow already reflects
                    // it.
                    newQty.QTakeoff.RowFromEdit = content;
                    quanities.Add(newQty);
                    item1.QDetermItem = quanities.ToArray();
                    // New rows are always formula lines with a quantity span, and no MaxLength
                    // style is set here.
                    var commentElement = EditableMarkupElement.FormulaTextSpan(newQty.QTakeoff.PrettyRow, newQty.QTakeoff.SetValue, GaebInputFieldType.Formula);
                    var qty = EditableMarkupElement.NumberSpan("{0:#,##0.00#}", new DecimalEx(decimal.Zero), NumberFormatType.eAmount, SetQty, null, GaebInputFieldType.Quantity);
                    newFormula = new FormulaEditorLine(commentElement, qty);
                    _formulaEditor.AddFormulaLineFromData(newFormula);
                    _formulaValidityGroup.Add(commentElement);
                    _formulaValidityGroup.Add(qty);
                    MarkupElement quantityLine = new MarkupElement(ElementType.div);
                    quantityLine.Children.Add(_formulaEditor.FormulaLines.Last().FormulaMarkup);
                    quantityLine.Children.Add(qty);
                    _formulaEditCell.Children.Add(quantityLine);
                }
            }
            // Returns null when the first tgQDeterm or its item array is null.
            return newFormula;
        }



        #endregion


    }
}
