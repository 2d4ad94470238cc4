/*
 * Lets a tgItem take edited or imported values as strings, take over data from a second tgItem for
 * the same position, build a reduced copy of itself, and write itself as Excel export lines. The
 * string setters parse a decimal into a field and set its Specified flag, and clear both on "", "
 * " or "n.a.". Merge, MergeQuantities and MergeOrders copy from another item into this one and
 * report counts and warnings on the passed LoadStatistics. Sub-descriptions are merged pairwise by
 * index only when both arrays have the same length. GetExcelExport writes one line for the item
 * and then optional text lines, and bidder comments are wrapped at 250 characters by
 * GetBidCommExcelExport.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using System.Globalization;

using FenveLin;
using FenveLin.Tools;
using FenveLin.ImExport;
using FenveLin.LoadStatistics;


namespace GaebXmlData
{
    /// <summary>
    /// Komponente "Item" (gemäß Schema):<br />
    /// Struktur für das Leistungsverzeichnis-Element<br />
    /// vgl. DA31 x31Item
    /// </summary>
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow
    {
        /// <summary>
        /// Gesetzt auf Wert
        /// </summary>
        public void SetQty(string value)
        {
            // Only the exact strings "", " " and "n.a." count as empty; anything else, such as two
            // spaces or "abc", goes to Convert.ToDecimal, whose exception is caught and logged, so
            // Qty and QtySpecified keep their previous values.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    Qty = 0;
                    QtySpecified = false;
                }
                else
                {
                    // Convert.ToDecimal reads with the current culture, so under de-DE "1,5" is
                    // stored as 1.5.
                    Qty = System.Convert.ToDecimal(value);
                    QtySpecified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetQty()", ex);
            }
        }


        /// <summary>
        /// UP setter
        /// </summary>
        public void SetUP(string value)
        {
            // Same empty rule and failure handling as SetQty, applied to UP and UPSpecified.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UP = 0;
                    UPSpecified = false;
                }
                else
                {
                    UP = System.Convert.ToDecimal(value);
                    UPSpecified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUP()", ex);
            }
        }


        /// <summary>
        /// UP setter
        /// </summary>
        public decimal SetUPWithReturn(string value)
        {
            // Unlike SetUP, a parse failure also resets UP to 0 and clears UPSpecified, so the
            // caller always gets a usable number back; "abc" returns 0.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UP = 0;
                    UPSpecified = false;
                }
                else
                {
                    UP = System.Convert.ToDecimal(value);
                    UPSpecified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                UP = 0;
                // Both the reset and the logged method name match SetUP, so log entries from the
                // two setters look alike.
                UPSpecified = false;
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUP()", ex);
            }

            // Returns the stored UP, so blank or "n.a." input returns 0 as well.
            return UP;
        }


        /// <summary>
        /// UP setter
        /// </summary>
        public void SetUPFromUPComp(string value)
        {
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UP = 0;
                    UPSpecified = false;
                }
                else
                {
                    UP = System.Convert.ToDecimal(value);
                    // The price is only marked as present when at least one price component is, so
                    // the SetUPComp setters must run before this call; "12,50" with no component
                    // set stores 12.50 but leaves UPSpecified false.
                    UPSpecified = (
                         UPComp1Specified
                      || UPComp2Specified
                      || UPComp3Specified
                      || UPComp4Specified
                      || UPComp5Specified
                      || UPComp6Specified
                        );
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPFromUPComp()", ex);
            }
        }


        /// <summary>
        /// IT setter
        /// </summary>
        public void SetIT(string value)
        {
            try
            {
                decimal newVal;
                // TryParse does not throw on bad input, so blank, "n.a." or "abc" all take the
                // else branch and reset IT to 0.
                if (Decimal.TryParse(value, out newVal))
                {
                    // Rounds to cents with midpoint away from zero: 10.125 becomes 10.13 and
                    // -10.125 becomes -10.13.
                    IT = Math.Round(newVal, 2, MidpointRounding.AwayFromZero);
                    // The total is only marked as present when a unit price is, so UP must be set
                    // before IT; otherwise IT holds the value but ITSpecified stays false.
                    ITSpecified = UPSpecified;
                }
                else
                {
                    IT = 0;
                    ITSpecified = false;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetIT()", ex);
            }
        }


        /// <summary>
        /// Discount setter
        /// </summary>
        public void SetDiscount(string value)
        {
            try
            {
                // A null value skips this test and fails at the Trim call below; that exception is
                // caught and logged and the discount is left unchanged.
                if (value == "" || value == " " || value == "n.a.")
                {
                    DiscountPcnt = 0;
                    DiscountPcntSpecified = false;
                }
                else
                {
                    decimal newVal;
                    // Spaces and percent signs are stripped at both ends, so "5 %" parses as 5;
                    // text that still fails to parse clears the discount.
                    if (Decimal.TryParse(value.Trim(new char[] { ' ', '%' }), out newVal))
                    {
                        // Stored with the opposite sign: "5 %" becomes -5. GetExcelExport negates
                        // it again for display.
                        DiscountPcnt = newVal * (-1);
                        DiscountPcntSpecified = true;
                    }
                    else
                    {
                        DiscountPcnt = 0;
                        DiscountPcntSpecified = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetDiscount()", ex);
            }
        }


        /// <summary>
        /// UpComp1 setter
        /// </summary>
        public void SetUPComp1(string value)
        {
            // Same empty rule and failure handling as SetQty; a set UPComp1Specified also lets
            // SetUPFromUPComp mark UP as present.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp1 = 0;
                    UPComp1Specified = false;
                }
                else
                {
                    UPComp1 = System.Convert.ToDecimal(value);
                    UPComp1Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp1()", ex);
            }
        }


        /// <summary>
        /// UpComp2 setter
        /// </summary>
        public void SetUPComp2(string value)
        {
            // Same pattern for the second price component; its flag is one of those checked by
            // SetUPFromUPComp.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp2 = 0;
                    UPComp2Specified = false;
                }
                else
                {
                    UPComp2 = System.Convert.ToDecimal(value);
                    UPComp2Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp2()", ex);
            }
        }


        /// <summary>
        /// UpComp3 setter
        /// </summary>
        public void SetUPComp3(string value)
        {
            // Same pattern for the third price component.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp3 = 0;
                    UPComp3Specified = false;
                }
                else
                {
                    UPComp3 = System.Convert.ToDecimal(value);
                    UPComp3Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp3()", ex);
            }
        }


        /// <summary>
        /// UpComp4 setter
        /// </summary>
        public void SetUPComp4(string value)
        {
            // Same pattern for the fourth price component.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp4 = 0;
                    UPComp4Specified = false;
                }
                else
                {
                    UPComp4 = System.Convert.ToDecimal(value);
                    UPComp4Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp4()", ex);
            }
        }


        /// <summary>
        /// UpComp5 setter
        /// </summary>
        public void SetUPComp5(string value)
        {
            // Same pattern for the fifth price component.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp5 = 0;
                    UPComp5Specified = false;
                }
                else
                {
                    UPComp5 = System.Convert.ToDecimal(value);
                    UPComp5Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp5()", ex);
            }
        }


        /// <summary>
        /// UpComp6 setter
        /// </summary>
        public void SetUPComp6(string value)
        {
            // Same pattern for the sixth price component, the last one read by SetUPFromUPComp and
            // exported by GetExcelExport.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    UPComp6 = 0;
                    UPComp6Specified = false;
                }
                else
                {
                    UPComp6 = System.Convert.ToDecimal(value);
                    UPComp6Specified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetUPComp6()", ex);
            }
        }


        /// <summary>
        /// timeQu setter
        /// </summary>
        public void SetTimeQu(string value)
        {
            // Same empty rule and failure handling as SetQty, applied to TimeQu and
            // TimeQuSpecified.
            try
            {
                if (value == "" || value == " " || value == "n.a.")
                {
                    TimeQu = 0;
                    TimeQuSpecified = false;
                }
                else
                {
                    TimeQu = System.Convert.ToDecimal(value);
                    TimeQuSpecified = true;
                }
            }
            catch (Exception ex)
            {
                // Error-Handling
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgItem::SetTimeQu()", ex);
            }
        }


        /// <summary>
        /// Vat
        /// </summary>
        public void SetVat(double? newVal)
        {
            // Null and 0 are both treated as no rate: only the flag is cleared and the old VAT
            // value stays in place.
            if (!newVal.HasValue || newVal == 0)
            {
                this.VATSpecified = false;
                return;
            }
            // The explicit double-to-decimal cast is not inside a try, so NaN, infinity or an
            // out-of-range value throws to the caller.
            VAT = (decimal)(newVal.Value);
            VATSpecified = true;
        }


        /// <summary>
        /// BidComm setter
        /// </summary>
        public void BidderCommentEdited(string value)
        {
            // Only the flag is updated here and the comment text is not stored; " \t%" trims to ""
            // and clears the flag. A null value throws here.
            string realVal = value.Trim(new char[] { ' ', '\t', '%' });

            // "n.a." counts as no comment, the same marker the numeric setters treat as empty.
            if (realVal.Length > 0 && realVal != "n.a.")
                bidCommFieldSpecified = true;
            else
                bidCommFieldSpecified = false;
        }


        /// <summary>
        /// Qty setter
        /// </summary>
        public void QDetermEdited(string value)
        {
            // Tabs and percent signs are trimmed in addition to spaces, so "\t12 " reaches SetQty
            // as "12", and an all-blank entry becomes "" and clears the quantity.
            string realVal = value.Trim(new char[] { ' ', '\t', '%' });
            SetQty(realVal);
        }

        /// <summary>
        /// Left out of XML serialization because the value is derived from two other flags.
        /// </summary>
        [XmlIgnore]
        public bool OnDemandPosition
        {
            get
            {
                // True when the item is on-demand either with or without price.
                return _bOnDemandPositionWithPrice || _bOnDemandPositionWithoutPrice;
            }
        }


        /// <summary>
        /// HTB auf "dem Element" ausgehend!<br />
        /// Prinzipiell könnte das hier afu tItem, tSubDescr und tMlText implementiert werden; faktisch musste ich damit aber in diese Komponente einsteigen.
        /// </summary>
        public void Merge(tgItem x84/*wegen eines find-and-replace bei vielen Methoden sonst x84_item*/, LoadStatistics loadStatistics /*für Meldungen ("analog DAxyFAlfa)*/ /*+ ggf. andere Daten zu Verwaltung und Einschätzung der Situation*/)
        {
            // Set when a quantity, price, price component, discount, total or time is taken over;
            // only then is the item counted in Positions_loaded. VAT, texts and comments do not
            // set it.
            bool bIsRelevant = false;

            // The incoming quantity is taken only when this item is flagged as quantity to be
            // determined; quantities for other items in x84 are ignored here. Zero and non-zero
            // quantities are counted separately.
            if (this.QtyTBDSpecified && this.QtyTBD == tgYes.Yes && x84.QtySpecified)
            {
                this.QtySpecified = true;
                this.Qty = x84.Qty;
                bIsRelevant = true;
                if (this.Qty != 0)
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNotNull);
                else
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNull);
            }

            // The incoming unit price overwrites this one whenever it is marked; non-zero and zero
            // prices go to separate counters.
            if (x84.upFieldSpecified)
            {
                this.upField = x84.upField;
                this.upFieldSpecified = true;
                bIsRelevant = true;

                if (this.upField != 0)
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNotNull);
                else
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionPricesNull);
            }
            // The first component is copied through its property and the others through their
            // fields; every component only overwrites when the incoming one is marked.
            if (x84.UPComp1Specified)
            {
                this.UPComp1 = x84.UPComp1;
                this.UPComp1Specified = true;
                bIsRelevant = true;
            }
            if (x84.uPComp2FieldSpecified)
            {
                this.uPComp2Field = x84.uPComp2Field;
                this.uPComp2FieldSpecified = true;
                bIsRelevant = true;
            }
            if (x84.uPComp3FieldSpecified)
            {
                this.uPComp3Field = x84.uPComp3Field;
                this.uPComp3FieldSpecified = true;
                bIsRelevant = true;
            }
            if (x84.uPComp4FieldSpecified)
            {
                this.uPComp4Field = x84.uPComp4Field;
                this.uPComp4FieldSpecified = true;
                bIsRelevant = true;
            }
            if (x84.uPComp5FieldSpecified)
            {
                this.uPComp5Field = x84.uPComp5Field;
                this.uPComp5FieldSpecified = true;
                bIsRelevant = true;
            }
            if (x84.uPComp6FieldSpecified)
            {
                this.uPComp6Field = x84.uPComp6Field;
                this.uPComp6FieldSpecified = true;
                bIsRelevant = true;
            }
            // The discount is copied with its sign as stored, which is negative after SetDiscount.
            if (x84.discountPcntFieldSpecified)
            {
                this.discountPcntField = x84.discountPcntField;
                this.discountPcntFieldSpecified = true;
                bIsRelevant = true;
            }
            if (x84.itFieldSpecified)
            {
                this.itField = x84.itField;
                this.itFieldSpecified = true;
                bIsRelevant = true;
            }
            // VAT is taken over but does not set bIsRelevant, so an item whose only incoming value
            // is VAT is not counted as loaded.
            if (x84.vATFieldSpecified)
            {
                this.vATField = x84.vATField;
                this.vATFieldSpecified = true;
            }
            if (x84.timeQuFieldSpecified)
            {
                this.timeQuField = x84.timeQuField;
                this.timeQuFieldSpecified = true;
                bIsRelevant = true;
            }

            // The description is merged only when both items have one, and the position number _oz
            // is passed along.
            if (Description != null && x84.Description != null)
                Description.Merge(x84.Description, loadStatistics, _oz);

            // Becomes true if any copied comment has valid content; the counter below is raised at
            // most once per item, however many comments there are.
            bool bC = false;
            if (x84.bidCommField != null && x84.bidCommField.Length > 0)
            {
                // Existing bidder comments are replaced as a whole by new tgMLText objects built
                // from the incoming ones.
                this.bidCommField = new tgMLText[x84.bidCommField.Length];
                int i = 0;
                foreach (tgMLText PosComm in x84.bidCommField)
                {
                    this.bidCommField[i] = new tgMLText(PosComm);
                    bC |= this.bidCommField[i].HasValidContent();
                    i++;
                }
                // The flag is taken from x84 as it is, whatever the content of the copied
                // comments.
                this.bidCommFieldSpecified = x84.bidCommFieldSpecified;
            }
            if (bC)
                loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsBidderCommentNotNull);

            // Sub-descriptions are merged only when both arrays exist and the incoming one has
            // entries.
            if (x84.subDescrField != null && x84.subDescrField.Length > 0 && subDescrField != null)
            {
                // Pairing is by position in the arrays; with 3 here and 2 incoming, nothing is
                // merged and warning W2069 is written both to the plain warning list and to
                // MessagesQuote.
                if (x84.subDescrField.Length == subDescrField.Length)
                {
                    int i = 0;
                    foreach (tgSubDescr SubDescr in subDescrField)
                        SubDescr.Merge(x84.subDescrField[i++], loadStatistics, _oz);
                }
                else
                {
                    loadStatistics.AddWarning("Positionszuordnung");
                    string msg = String.Format("Die Unterbeschreibungen von Position {0} konnten nicht zugeordnet werden.", GetOz());
                    loadStatistics.AddWarning(msg);
                    tMessageSource src = new tMessageSource(GetOz());
                    tMessage pfm = new tMessage("W2069", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "Merge(tgItem x84)", "Warning", "Positionszuordnung", msg, src);
                    loadStatistics.MessagesQuote.AddWarning(pfm);
                }
            }

            // Each call counts the item at most once.
            if (bIsRelevant)
                loadStatistics.Positions_loaded++;
        }


        /// <summary>
        /// HTA auf "dem Element" ausgehend!<br />
        /// Wie Merge, aber nur die Mengen!<br />
        /// Prinzipiell könnte das hier afu tItem, tSubDescr und tMlText implementiert werden; faktisch musste ich damit aber in diese Komponente einsteigen.
        /// </summary>
        public void MergeQuantities(tgItem x86/*wegen eines find-and-replace bei vielen Methoden sonst x84_item*/, LoadStatistics loadStatistics /*für Meldungen ("analog DAxyFAlfa)*/ /*+ ggf. andere Daten zu Verwaltung und Einschätzung der Situation*/)
        {
            bool bIsRelevant = false;
            // The quantity before the first call is saved once; QtyBackupDone keeps later calls
            // from overwriting it. Qty 10, then merges with 12 and 15: QtyBackup stays 10 and Qty
            // ends at 15.
            if (!this.QtyBackupDone)
            {
                // Ausschreibungsmenge nicht ändern wenn doch schon einmal ein X86 geladen wurde
                this.QtyBackup = this.Qty;
                this.QtyBackupDone = true;
            }
            // Unlike Merge, the incoming quantity is taken whether or not this item is flagged as
            // to be determined, but it uses the same counters.
            if (x86.QtySpecified)
            {
                this.QtySpecified = true;
                this.Qty = x86.Qty;
                bIsRelevant = true;
                if (this.Qty != 0)
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNotNull);
                else
                    loadStatistics.Statistics.IncreaseCounterQuote(CounterTypeEnum.PositionsQTBDNull);
            }

            // Same index pairing as in Merge, but only quantities of the sub-descriptions are
            // merged; a length mismatch raises warning W2070.
            if (x86.subDescrField != null && x86.subDescrField.Length > 0 && subDescrField != null)
            {
                if (x86.subDescrField.Length == subDescrField.Length)
                {
                    int i = 0;
                    foreach (tgSubDescr SubDescr in subDescrField)
                        SubDescr.MergeQuantities(x86.subDescrField[i++], loadStatistics, _oz);
                }
                else
                {
                    loadStatistics.AddWarning("Positionszuordnung");
                    string msg = String.Format("Die Unterbeschreibungen von Position {0} konnten nicht zugeordnet werden.", GetOz());
                    loadStatistics.AddWarning(msg);
                    tMessageSource src = new tMessageSource(GetOz());
                    tMessage pfm = new tMessage("W2070", "GAEB_DA_XML.Convert", "GaebXmlData.tgItem", "MergeQuantities(tgItem x86)", "Warning", "Positionszuordnung", msg, src);
                    loadStatistics.MessagesQuote.AddWarning(pfm);
                }
            }
            if (bIsRelevant)
                loadStatistics.Positions_loaded++;
        }


        /// <summary>
        /// Only the ID is taken over; the item is always counted as loaded and marked as touched,
        /// whatever the incoming data.
        /// </summary>
        public void MergeOrders(tgItem x86, LoadStatistics loadStatistics)
        {
            this.ID = x86.ID;
            loadStatistics.Positions_loaded++;
            HasBeenTouched = true;
        }


        /// <summary>
        /// Same effect for a markup item as source: count, mark as touched and take its ID.
        /// </summary>
        public void MergeOrders(tgMarkupItem x86/*wegen eines find-and-replace bei vielen Methoden sonst x84_item*/, LoadStatistics loadStatistics)
        {
            loadStatistics.Positions_loaded++;
            this.HasBeenTouched = true;
            this.ID = x86.ID;
        }


        /// <summary>
        /// Builds a new item carrying quantity, prices, discount, total, VAT, time, texts, product
        /// and identifiers; the flag for each other optional value is explicitly cleared. reduced
        /// is passed on to the description and sub-description copies.
        /// </summary>
        public tgItem Separate(bool reduced)
        {
            tgItem separated = new tgItem();

            separated.acceptedFieldSpecified = false;
            separated.provisFieldSpecified = false;
            separated.provisAccptFieldSpecified = false;
            separated.lumpSumItemFieldSpecified = false;
            separated.notApplFieldSpecified = false;
            separated.hourItFieldSpecified = false;
            separated.keyItFieldSpecified = false;
            separated.uPBkdnFieldSpecified = false;
            separated.markupItFieldSpecified = false;
            separated.cOStatusFieldSpecified = false;
            separated.refDescrFieldSpecified = false;

            // Uses the same condition as Merge: a quantity is only carried over for items whose
            // quantity is to be determined and set.
            if (this.QtyTBDSpecified && this.QtyTBD == tgYes.Yes && this.QtySpecified)
            {
                separated.Qty = this.Qty;
                separated.QtySpecified = true;
            }

            separated.predQtyFieldSpecified = false;
            separated.billQtyFieldSpecified = false;
            // The quantity unit is not carried over.
            separated.QU = null;

            // The unit price and all six components are copied together with their flags, so an
            // unset price stays unset in the copy.
            separated.UP = UP;
            separated.UPSpecified = UPSpecified;

            separated.uP110FieldSpecified = false;
            separated.UPComp1 = UPComp1;
            separated.UPComp1Specified = UPComp1Specified;
            separated.UPComp2 = UPComp2;
            separated.UPComp2Specified = UPComp2Specified;
            separated.UPComp3 = UPComp3;
            separated.UPComp3Specified = UPComp3Specified;
            separated.UPComp4 = UPComp4;
            separated.UPComp4Specified = UPComp4Specified;
            separated.UPComp5 = UPComp5;
            separated.UPComp5Specified = UPComp5Specified;
            separated.UPComp6 = UPComp6;
            separated.UPComp6Specified = UPComp6Specified;

            separated.discountPcntField = this.discountPcntField;
            separated.discountPcntFieldSpecified = this.discountPcntFieldSpecified;


            // Price range and weighted price values are not carried over.
            separated.uPFromFieldSpecified = false;
            separated.uPAvgFieldSpecified = false;
            separated.uPToFieldSpecified = false;
            separated.uPWgFromFieldSpecified = false;
            separated.uPWgAvgFieldSpecified = false;
            separated.uPWgToFieldSpecified = false;

            separated.itField = this.itField;
            separated.itFieldSpecified = this.itFieldSpecified;
            separated.vATField = this.vATField;
            separated.vATFieldSpecified = this.vATFieldSpecified;
            separated.priceInfoFieldSpecified = false;

            separated.timeQuField = timeQuField;
            separated.timeQuFieldSpecified = timeQuFieldSpecified;


            // The description is copied only if present, through its own Separate.
            if (Description != null)
                separated.Description = Description.Separate(reduced);

            // The flag is copied even when bidCommField is null, in which case the copy has the
            // flag but no comment array.
            separated.bidCommFieldSpecified = bidCommFieldSpecified;

            if (bidCommFieldSpecified && bidCommField != null)
            {
                separated.bidCommField = new tgMLText[bidCommField.Length];
                int i = 0;
                foreach (tgMLText BidComm in bidCommField)
                    separated.bidCommField[i++] = new tgMLText(BidComm);
            }
            separated.sumDescrFieldSpecified = false;

            // Each sub-description is copied through its own Separate, keeping the array length
            // and order, so a later Merge can pair them by index again.
            if (subDescrField != null)
            {
                separated.subDescrField = new tgSubDescr[subDescrField.Length];
                int i = 0;
                foreach (tgSubDescr SubDescr in this.subDescrField)
                    separated.subDescrField[i++] = SubDescr.Separate(reduced);
            }

            if (productField != null)
                separated.productField = new tgProduct(productField);

            separated.alterBidStatusFieldSpecified = false;

            // Identifiers are carried over only when they have a value; otherwise the copy keeps
            // its own defaults.
            if (idField != null)
                separated.idField = idField;

            if (!String.IsNullOrEmpty(RNoPart))
                separated.RNoPart = RNoPart;
            if (!String.IsNullOrEmpty(RNoIndex))
                separated.RNoIndex = RNoIndex;
            if (!String.IsNullOrEmpty(GUID))
                separated.GUID = GUID;

            return separated;
        }


        public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export)
        {
            // One line for the item itself, then optional text lines follow in this order: long
            // text, sub-descriptions, bidder complement, bidder comment.
            ExcelExportLine line = new ExcelExportLine();

            line.OZ = "OZ " + _oz;
            line.Descr = _positionType;
            line.GroupNo = _groupNo;
            // The subtype is appended after a space, e.g. a type and subtype give "type subtype"
            // in Descr.
            if (!String.IsNullOrEmpty(_positionSubType))
                line.Descr += " " + _positionSubType;
            line.OldDescr = "Normalbeschreibung";

            if (Description != null)
            {
                string text = Description.ShortTextFirstLinePart1(loadStatistics, new tMessageSource(_oz), true);
                line.Text = text;
            }

            // When an editable DA86 is being loaded, Quantity shows the quantity saved by
            // MergeQuantities and BillQty the current one; "###0.0##" gives at least one and at
            // most three decimals, e.g. 2 becomes "2.0" and 0.12345 becomes "0.123" with
            // current-culture separators.
            if (ParserGlobals.Instance.LoadingEditableDA86)
            {
                line.Quantity = String.Format(CultureInfo.CurrentCulture, "{0:###0.0##}", qtyBackupField);
                line.BillQty = String.Format(CultureInfo.CurrentCulture, "{0:###0.0##}", Qty);
            }
            else if (QtyTBDSpecified && QtyTBD == tgYes.Yes && !toExport.OfferRelevantData)
                line.Quantity = "freie Menge";
            else
                line.Quantity = String.Format(CultureInfo.CurrentCulture, "{0:###0.0##}", (QtySpecified ? Qty : 0));
            line.Unit = _sQtyUnit;

            // All price fields start as null, so component columns beyond _nPreisanteile stay
            // null, while an unset price within range becomes "".
            line.UnitPrice = null;
            line.PricePart1 = null;
            line.PricePart2 = null;
            line.PricePart3 = null;
            line.PricePart4 = null;
            line.PricePart5 = null;
            line.PricePart6 = null;
            // Both branches write UnitPrice the same way; with _nPreisanteile 3, PricePart1 to
            // PricePart3 are filled and 4 to 6 stay null. "###0.00#" gives two or three decimals,
            // e.g. 12.5 becomes "12.50".
            if (_nPreisanteile == 0)
            {
                line.UnitPrice = (UPSpecified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UP) : "");
            }
            else
            {
                line.UnitPrice = (UPSpecified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UP) : "");
                if (_nPreisanteile >= 1)
                {
                    line.PricePart1 = (UPComp1Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp1) : "");
                }
                if (_nPreisanteile >= 2)
                {
                    line.PricePart2 = (UPComp2Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp2) : "");
                }
                if (_nPreisanteile >= 3)
                {
                    line.PricePart3 = (UPComp3Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp3) : "");
                }
                if (_nPreisanteile >= 4)
                {
                    line.PricePart4 = (UPComp4Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp4) : "");
                }
                if (_nPreisanteile >= 5)
                {
                    line.PricePart5 = (UPComp5Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp5) : "");
                }
                if (_nPreisanteile >= 6)
                {
                    line.PricePart6 = (UPComp6Specified ? String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", UPComp6) : "");
                }
            }

            // The total is written even when ITSpecified is false.
            line.SumPrice = String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", IT);
            // Negating restores the entered sign: a stored -5 prints as "5.00".
            if (DiscountPcntSpecified)
                line.DiscountRelative = String.Format(CultureInfo.CurrentCulture, "{0:###0.00#}", (DiscountPcnt * -1));
            if (timeQuFieldSpecified)
            {
                // Time uses a fixed German culture rather than the current one, so 1.5 prints as
                // "1,5"; an unset time prints as "0".
                line.Time = timeQuField.ToString("###0.0##", CultureInfo.CreateSpecificCulture("de-DE"));
            }
            else
            {
                line.Time = "0";
            }

            if (Description != null)
                line.MlvNo = Description.WICNo;

            // Each item adds one to both the award and the offer totals in the header.
            export.Add(line);
            export.HeaderData.HeaderDataDetailsAward.PositionsTotal++;
            export.HeaderData.HeaderDataDetailsOffer.PositionsTotal++;

            if (Description != null)
            {
                // Long text lines are added only when the Langtext bit is set in DetailsToExport;
                // sub-descriptions below follow the same bit.
                if ((toExport.DetailsToExport & ExportType.Langtext) != 0)
                    export.AddRange(Description.GetExcelExport(loadStatistics, new tMessageSource(_oz)));
            }

            // Unterbeschreibungen nur exportieren wenn es mit Langtext geht
            if (SubDescr != null && SubDescr.Length > 0)
                if ((toExport.DetailsToExport & ExportType.Langtext) != 0)
                    foreach (tgSubDescr aSubDescr in subDescrField)
                        export.AddRange(aSubDescr.GetExcelExport(toExport, loadStatistics, new tMessageSource(_oz)));

            if (Description != null)
            {
                if ((toExport.DetailsToExport & ExportType.Bieterangabe) != 0)
                    export.AddRange(Description.GetExcelExportBidderComplement(loadStatistics, new tMessageSource(_oz)));
            }

            // Bidder comments are exported only when marked, present and requested by the
            // Bieterkommentar bit.
            if (BidCommSpecified && BidComm != null)
            {
                if ((toExport.DetailsToExport & ExportType.Bieterkommentar) != 0)
                    export.AddRange(GetBidCommExcelExport(toExport, loadStatistics));
            }
        }


        public List<ExcelExportLine> GetBidCommExcelExport(ExportOrder toExport, LoadStatistics loadStatistics)
        {
            // Works in two passes: the text of every comment is cut into pieces of at most 250
            // characters, then the pieces are joined with spaces into lines of at most 250
            // characters, with "<br>" pieces ending a line.
            List<ExcelExportLine> lines = new List<ExcelExportLine>();
            List<String> strings = new List<string>();
            List<String> splittedStrings = new List<string>();
            foreach (tgMLText txt in bidCommField)
            {
                // Struck-through text is left out of the collected strings.
                strings.AddRange(txt.Strings(loadStatistics, new tMessageSource(_oz), tgspan.SuppressStrikeThrough.Suppress));
            }

            foreach (String text in strings)
            {
                // A 600-character string becomes pieces of 250, 250 and 100; strings of 250 or
                // less pass unchanged.
                if (text.Length > 250)
                {
                    string str = text.Substring(0, 250);
                    splittedStrings.Add(str);
                    string txt = text.Substring(250);
                    while (txt.Length > 250)
                    {
                        str = txt.Substring(0, 250);
                        splittedStrings.Add(str);
                        txt = txt.Substring(250);
                    }
                    splittedStrings.Add(txt);
                }
                else
                    splittedStrings.Add(text);
            }

            ExcelExportLine line = null;
            foreach (String text in splittedStrings)
            {
                // A "<br>" ends the current line; several in a row add no empty lines because line
                // is already null.
                if (text != "<br>")
                {
                    if (line == null)
                    {
                        line = new ExcelExportLine();
                        line.Text = text;
                    }
                    else
                    {
                        // The 1 is the joining space; a 100-character line followed by a
                        // 200-character piece gives 301, so the line is closed and the piece
                        // starts a new one.
                        if (line.Text.Length + 1 + text.Length > 250)
                        {
                            line.OZ = "BK";
                            line.Descr = "Bieterkommentar";
                            lines.Add(line);
                            line = null;

                            line = new ExcelExportLine();
                            line.Text = text;
                        }
                        else
                            line.Text = line.Text + " " + text;
                    }
                }
                else
                {
                    if (line != null)
                    {
                        line.OZ = "BK";
                        line.Descr = "Bieterkommentar";
                        lines.Add(line);
                        line = null;
                    }
                }
            }
            // The last open line is added, since only a following piece or "<br>" closes a line
            // inside the loop; every added line is labelled "BK" and "Bieterkommentar".
            if (line != null)
            {
                line.OZ = "BK";
                line.Descr = "Bieterkommentar";
                lines.Add(line);
                line = null;
            }
            return lines;
        }
    }
}
