/*
 * Reads and resets the quantities and prices of a GAEB item, and builds a reduced copy of it for
 * the award data. Merge takes the quantity and takeoff lines from an x31 item into this one and
 * reports counters and warnings to parentInfo.LoadStats. Merge, ZeroQty and BackupQty share
 * QtyBackup and QtyBackupDone, so the quantity is saved only on the first of these calls and later
 * calls keep that first value. GetReducedXML fills a new tgItem with selected fields, rewriting
 * flag combinations that SAP processing does not accept and logging a message for each. It reads
 * and writes state in InfoClass that is shared across items (ALNSerNos, RefIDs and the inverse
 * reference map), so base positions and reference descriptions must be reduced before the items
 * that point to them.
 */
using GaebXmlX31Data;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenveLin;
using static FenveLin.LoadStatistics.LoadStatistics;
using LoadStatistics = FenveLin.LoadStatistics;

namespace GaebXmlData
{
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow
    {
        /// <summary>
        /// Copies the quantity and the quantity-takeoff lines of a loaded x31 item into this item.
        /// Afterwards this item holds only comment-type takeoff lines. The method counts the item
        /// as loaded when it receives a quantity or at least one kept line.
        /// </summary>
        public void Merge(GaebXmlX31Data.tgItemQD x31Item, InfoClass parentInfo)
        {
            // Set when a quantity or a kept takeoff line is taken over, and used at the end to
            // increase Positions_loaded by exactly one for this item.
            bool foundCosts = false;

            // The backup happens only once, so a later Merge or ZeroQty does not overwrite the
            // quantity the item had before it was first changed.
            if (!QtyBackupDone)
            {
                QtyBackup = Qty;
                QtyBackupDone = true;
            }

            if (x31Item.QtySpecified)
            {
                this.QtySpecified = true;
                this.Qty = x31Item.Qty;
                foundCosts = true;
                parentInfo.LoadStats.Statistics.IncreaseCounterQuote(LoadStatistics.CounterTypeEnum.PositionsQtyDetermTotal);
            }
            else if (x31Item.QDetermItem != null)
            {
                // Reached only when the x31 item has takeoff lines but no Qty; the lines below are
                // still processed.
                String msg = string.Format("Zu Position {0} enthält die Abrechnungsdatei keine Menge (<Qty>).", _oz);
                parentInfo.LoadStats.AddWarning(msg);
                LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                LoadStatistics.tMessage message = new LoadStatistics.tMessage("W2200", "GaebXmlData", "GaebXmlData.tgItem", "Merge()", "Warning", "Mengenangabe", msg, messageSource);
                parentInfo.LoadStats.MessagesQuote.AddWarning(message);
            }

            if (x31Item != null && x31Item.QDetermItem?.Length > 0)
            {
                // Collects the takeoff lines that are kept. If any are collected, they replace the
                // item's whole QDetermItem array.
                List<GaebXmlX31Data.tgQDetermItem> newLines = new List<GaebXmlX31Data.tgQDetermItem>();
                bool isCommentLineFound = false;
                bool wasItemFlag = false;

                foreach (GaebXmlX31Data.tgQDetermItem lineRow in x31Item.QDetermItem)
                {
                    if (lineRow?.QTakeoff != null)
                    {
                        // The comment-line state is worked out lazily, only for rows where it is
                        // still unknown.
                        if (!lineRow.QTakeoff.IsCommentLine.HasValue)
                        {
                            lineRow.QTakeoff.FillIsCommentLine();
                        }

                        if (lineRow.QTakeoff.IsCommentLine.GetValueOrDefault())
                        {
                            // Each kept line is rebuilt from its row text as a new tgQDetermItem,
                            // not reused.
                            newLines.Add(new GaebXmlX31Data.tgQDetermItem(lineRow.QTakeoff.Row));
                            isCommentLineFound = true;
                        }
                        else if (!parentInfo.OfferLoadedIsOwn.GetValueOrDefault())
                        {
                            // Reached when OfferLoadedIsOwn is false or null: the formula line is
                            // turned into a comment line so its text survives. For an own offer,
                            // non-comment lines are dropped and no warning is raised.
                            wasItemFlag = true;
                            lineRow.QTakeoff.MakeThisACommentLine();
                            newLines.Add(new GaebXmlX31Data.tgQDetermItem(lineRow.QTakeoff.Row));
                        }
                    }
                }

                // One warning per item, however many of its lines were converted.
                if (wasItemFlag)
                {
                    FenveLin.LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    String msg = String.Format("Position {0}: Formeln in x31 Dateien werden derzeit von wingaeb nicht unterstützt", _oz);
                    LoadStatistics.tMessage message = new LoadStatistics.tMessage("W2208", "FormulaEditor", "WinGAEB.FormulaEditor", "AddWarning()", "Warning", "Elemente mit Formelzeile", msg, messageSource);
                    parentInfo.LoadStats.MessagesQuote.AddWarning(message);
                }

                // The counter rises once per item, not once per comment line.
                if (isCommentLineFound)
                {
                    parentInfo.LoadStats.Statistics.IncreaseCounterQuote(LoadStatistics.CounterTypeEnum.PositionsQtyDetermComment);
                }

                // If no line survived, the item's previous QDetermItem stays as it was. Otherwise
                // all kept lines are wrapped into a single tgQDeterm group.
                if (newLines.Count > 0)
                {
                    tgQDeterm filteredQDeterm = new tgQDeterm();
                    filteredQDeterm.QDetermItem = newLines.ToArray();
                    QDetermItem = new tgQDeterm[] { filteredQDeterm };
                    foundCosts = true;
                }
            }

            if (foundCosts)
            {
                ++parentInfo.LoadStats.Positions_loaded;
            }
        }

        /// <summary>
        /// Reports whether the item carries a quantity: a specified non-zero Qty, or at least one
        /// non-empty takeoff line in any group.
        /// </summary>
        public bool ContainsQuantities()
        {
            bool isQuantity = QtySpecified && Qty != 0;
            // The line scan runs only when Qty gives no answer. For example, Qty 0 with one
            // non-empty takeoff line returns true.
            if (!isQuantity && QDetermItem?.Length > 0)
            {
                foreach (tgQDeterm aLine in QDetermItem)
                {
                    if (aLine != null && aLine.QDetermItem?.Length > 0)
                    {
                        foreach (GaebXmlX31Data.tgQDetermItem aSubLine in aLine.QDetermItem)
                        {
                            if (!aSubLine.IsEmpty())
                            {
                                isQuantity = true;
                                break;
                            }
                        }
                        // Leaves the outer loop as soon as the inner loop has found a non-empty
                        // line.
                        if (isQuantity) break;
                    }
                }
            }
            return isQuantity;
        }

        /// <summary>
        /// Clears the quantity and all takeoff lines. It returns 1 if the item had a specified
        /// quantity or any non-empty takeoff line, and 0 otherwise.
        /// </summary>
        public int ZeroQty()
        {
            int anyQty = 0;
            if (QtySpecified)
            {
                // The quantity is saved before it is cleared. After this, QtySpecified is false,
                // so the XML value is omitted.
                anyQty = 1;
                if (!QtyBackupDone)
                {
                    QtyBackup = Qty;
                    QtyBackupDone = true;
                }
                Qty = 0;
                QtySpecified = false;
            }
            else
            {
                if (!QtyBackupDone)
                {
                    // With no specified quantity, the saved value is 0, but only if nothing was
                    // saved earlier.
                    QtyBackup = 0;
                    QtyBackupDone = true;
                }
                Qty = 0;
            }
            // The lines are scanned only to set the return value; the whole array is then
            // discarded. A null or empty array is left unchanged.
            if (QDetermItem?.Length > 0)
            {
                foreach (tgQDeterm aLine in QDetermItem)
                {
                    if (aLine != null && aLine.QDetermItem?.Length > 0)
                    {
                        foreach (GaebXmlX31Data.tgQDetermItem aSubLine in aLine.QDetermItem)
                        {
                            if (!aSubLine.IsEmpty())
                            {
                                anyQty = 1;
                                break;
                            }
                        }
                        if (anyQty == 1) break;
                    }
                }

                QDetermItem = null;
            }

            return anyQty;
        }

        /// <summary>
        /// Clears the unit price, VAT, total, discount and the six unit-price parts, then the
        /// prices in the description. The return value is 1 only if a unit price was specified; the
        /// other fields do not affect it.
        /// </summary>
        public int ZeroPrices(LoadStatistics.LoadStatistics loadStatistics)
        {
            int anyPrice = 0;

            if (UPSpecified)
            {
                anyPrice = 1;
                UP = 0;
                UPSpecified = false;
            }
            else
            {
                // UP is cleared even when it was not specified, so a stale value cannot reappear
                // if the flag is set again later.
                UP = 0;
            }

            if (VATSpecified)
            {
                VAT = 0;
                VATSpecified = false;
            }

            // For a to-be-determined quantity item, the quantity is cleared as well.
            if (QtyTBDSpecified && QtyTBD == GaebXmlData.tgYes.Yes)
            {
                Qty = 0;
                QtySpecified = false;
            }

            IT = 0;
            ITSpecified = false;
            DiscountPcnt = 0;
            DiscountPcntSpecified = false;

            // All six price components are cleared and unflagged, whatever they held before.
            UPComp1 = 0;
            UPComp1Specified = false;
            UPComp2 = 0;
            UPComp2Specified = false;
            UPComp3 = 0;
            UPComp3Specified = false;
            UPComp4 = 0;
            UPComp4Specified = false;
            UPComp5 = 0;
            UPComp5Specified = false;
            UPComp6 = 0;
            UPComp6Specified = false;

            // The description's prices are cleared only when it exists and has valid content.
            if(Description != null && Description.HasValidContent())
                Description.ZeroPrices(loadStatistics);

            return anyPrice;
        }

        /// <summary>
        /// Saves the current quantity once, without changing it, and returns 1 if a quantity is
        /// specified. An unspecified quantity is saved as 0.
        /// </summary>
        public int BackupQty()
        {
            int anyQty = 0;
            if (this.QtySpecified)
            {
                anyQty = 1;
                if (!QtyBackupDone)
                {
                    QtyBackup = Qty;
                    QtyBackupDone = true;
                }
            }
            else if (!QtyBackupDone)
            {
                QtyBackup = 0;
                QtyBackupDone = true;
            }
            return anyQty;
        }

        /// <summary>
        /// Returns a new tgItem that holds only the fields kept for the award data, with
        /// unsupported flag combinations converted and reported. Fields not assigned here keep the
        /// defaults of a new tgItem.
        /// </summary>
        public tgItem GetReducedXML(LoadStatistics.LoadStatistics loadStatistics, FenveLin.InfoClass parentInfo)
        {
            tgItem reduced_tgItem = new tgItem();
            // Any exception ends the copying early, and the partly filled item is still returned.
            try
            {
                // Alternative Position: Optionen
                if (!string.IsNullOrEmpty(this.ALNGroupNo) && !string.IsNullOrEmpty(this.ALNSerNo))
                {
                    reduced_tgItem.ALNGroupNo = this.ALNGroupNo;
                    reduced_tgItem.ALNSerNo = this.ALNSerNo;

                    // A serial number "0" marks the base position and registers its group. For
                    // example, group "1" with serial "0" registers "1". A later item "1.2" keeps
                    // its alternative flags, but "3.1" with no earlier "3.0" loses them.
                    if (this.ALNSerNo == "0")
                    {
                        parentInfo.ALNSerNos.Add(this.ALNGroupNo);
                    }
                    else if (!parentInfo.ALNSerNos.Contains(this.ALNGroupNo))
                    {
                        // The reduced item becomes a normal position. The source item keeps its
                        // alternative values.
                        reduced_tgItem.ALNGroupNo = null;
                        reduced_tgItem.ALNSerNo = null;
                        string message = string.Format("Zu Alternativposition {0} mit Zuordnungszahl {1}.{2} wurde keine Grundposition gefunden. Das Merkmal \"Alternativposition\" wird zurückgesetzt.", this._oz, this.ALNGroupNo, this.ALNSerNo);
                        parentInfo.LoadStats.AddWarning(message);
                        LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                        LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("I3039", "tgItem", "GaebXmlData.tgItem", "GetReducedXML()", "Info", "Grundposition fehlt", message, messageSource);
                        parentInfo.LoadStats.MessagesAward.AddInfo(awardMessage);
                    }
                }
                else
                {
                    // Both values are cleared together when either one is missing, so the copy
                    // never has a half-set alternative.
                    reduced_tgItem.ALNGroupNo = null;
                    reduced_tgItem.ALNSerNo = null;
                }

                // Bedarf Position: Optionen
                if (this.QtyTBDSpecified && this.QtyTBD == GaebXmlData.tgYes.Yes)
                {
                    // A to-be-determined quantity cannot also be provisional: Provis is dropped in
                    // both branches, and a warning is raised only when the source actually had it.
                    if (this.ProvisSpecified)
                    {
                        reduced_tgItem.QtyTBD = this.QtyTBD;
                        reduced_tgItem.QtyTBDSpecified = this.QtyTBDSpecified;
                        reduced_tgItem.ProvisSpecified = false;

                        string message = string.Format("Die Kombination \"Bedarfsposition\" und \"Freie Menge\" wird bei der Weiterverabeitung in SAP nicht unterstützt. Position {0} wird in eine Normalposition mit freier Menge gewandelt.", this._oz);
                        parentInfo.LoadStats.AddWarning(message);
                        LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                        LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2002", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Bedarfsposition und Freie Menge", message, messageSource);
                        loadStatistics.MessagesAward.AddWarning(awardMessage);
                    }
                    else
                    {
                        reduced_tgItem.QtyTBD = this.QtyTBD;
                        reduced_tgItem.QtyTBDSpecified = this.QtyTBDSpecified;
                        reduced_tgItem.ProvisSpecified = false;
                    }

                    // For x86 and d86 requests, the free quantity is turned into a fixed one, and
                    // the QtyTBD flag copied above is cleared again.
                    if (parentInfo.RequestLoaded == InfoClass.FileLoadedType.x86 || parentInfo.RequestLoaded == InfoClass.FileLoadedType.d86)
                    {
                        if (QtySpecified)
                        {
                            reduced_tgItem.Qty = this.Qty;
                            reduced_tgItem.QtySpecified = true;
                        }
                        else
                        {
                            // An item with no quantity gets a fixed quantity of 1. For example,
                            // the message then shows "Menge = 1".
                            reduced_tgItem.Qty = 1;
                            reduced_tgItem.QtySpecified = true;
                        }
                        reduced_tgItem.QtyTBDSpecified = false;
                        string message = string.Format("Positionen mit \"freier Menge\" in Aufträgen/Bestellungen (DA86) können in SAP nicht verarbeitet werden. Die Position {0} wurde daher in eine Normalposition mit fester Menge = {1:#,##0.##} gewandelt", this._oz, reduced_tgItem.Qty);
                        parentInfo.LoadStats.AddWarning(message);
                        LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                        LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2249", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "X86 mit Freier Menge", message, messageSource);
                        loadStatistics.MessagesAward.AddWarning(awardMessage);
                    }
                    else
                    {
                        // For other request types, the quantity and its flag are copied unchanged.
                        reduced_tgItem.Qty = this.Qty;
                        reduced_tgItem.QtySpecified = this.QtySpecified;
                    }
                }
                else
                {
                    // Only this branch copies Provis, so ProvisSpecified can be true below only
                    // for items that are not to-be-determined.
                    reduced_tgItem.QtyTBDSpecified = false;
                    reduced_tgItem.Qty = this.Qty;
                    reduced_tgItem.QtySpecified = this.QtySpecified;
                    reduced_tgItem.ProvisSpecified = this.ProvisSpecified;
                    reduced_tgItem.Provis = this.Provis;
                }

                // A provisional item with a total is reduced to one without a total, keeping the
                // provisional flag.
                if (reduced_tgItem.ProvisSpecified && reduced_tgItem.Provis == GaebXmlData.tgProvis.WithTotal)
                {
                    reduced_tgItem.Provis = tgProvis.WithoutTotal;
                    string message = string.Format("Für die Weiterverabeitung in SAP wurde die Bedarfspositionen {0} mit Gesamtbetrag in eine Bedarfspositionen ohne Gesamtbetrag gewandelt.", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2242", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Bedarfsposition mit Gesamtbetrag", message, messageSource);
                    loadStatistics.MessagesAward.AddWarning(awardMessage);
                }

                // The check uses the reduced item's Provis, so a to-be-determined item whose
                // Provis was dropped above keeps its lump-sum value through the else branch.
                if (reduced_tgItem.ProvisSpecified && this.LumpSumItemSpecified && this.LumpSumItem == tgYesNo.Yes)
                {
                    reduced_tgItem.LumpSumItem = GaebXmlData.tgYesNo.No;
                    string message = string.Format("Die Kombination \"Bedarf- und Pauschalposition\" wird bei der Weiterverabeitung in SAP nicht unterstützt. Position {0} wird in eine Bedarfsposition gewandelt.", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2239", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Bedarfsposition und Pauschalposition", message, messageSource);
                    loadStatistics.MessagesAward.AddWarning(awardMessage);
                }
                else
                {
                    // The backing fields are copied directly, so the lump-sum value and its flag
                    // are taken over unchanged.
                    reduced_tgItem.lumpSumItemField = this.lumpSumItemField;
                    reduced_tgItem.lumpSumItemFieldSpecified = this.lumpSumItemFieldSpecified;
                }

                // This runs after the alternative check, so only alternatives whose base was found
                // are affected; a base position ("0") keeps Provis.
                if (reduced_tgItem.ProvisSpecified && !string.IsNullOrEmpty(reduced_tgItem.ALNGroupNo) && !string.IsNullOrEmpty(reduced_tgItem.ALNSerNo) && reduced_tgItem.ALNSerNo != "0")
                {
                    reduced_tgItem.ProvisSpecified = false;
                    string message = string.Format("Die Kombination \"Bedarfs- und Alternativposition\" wird bei der Weiterverabeitung in SAP nicht unterstützt. Position {0} wird in eine Alternativposition gewandelt.", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("I3040", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Info", "Bedarfsposition und Alternativposition", message, messageSource);
                    loadStatistics.MessagesAward.AddInfo(awardMessage);
                }

                // tgYesNo Ja/Nein
                if (this.HourItSpecified && this.HourIt == tgYesNo.Yes)
                {
                    // The hourly-wage flag is not carried over, and a warning is added.
                    reduced_tgItem.HourItSpecified = false;
                    string message = string.Format("Für die Weiterverabeitung in SAP wurde die Stundenlohnposition {0} in eine Normalposition gewandelt", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2244", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Info", "Stundenlohnposition", message, messageSource);
                    loadStatistics.MessagesAward.AddWarning(awardMessage);
                }
                if (this.KeyItSpecified && this.KeyIt == tgYesNo.Yes)
                {
                    // The key-item flag is not carried over either, with its own warning.
                    reduced_tgItem.KeyItSpecified = false;
                    string message = string.Format("Für die Weiterverabeitung in SAP wurde die Schwerpunktposition {0} in eine Normalposition gewandelt", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2245", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Schwerpunktposition", message, messageSource);
                    loadStatistics.MessagesAward.AddWarning(awardMessage);
                }
                reduced_tgItem.notApplField = this.notApplField;
                reduced_tgItem.notApplFieldSpecified = this.notApplFieldSpecified;

                // Superscript digits in the unit become plain digits; for example "m²" becomes
                // "m2" and "m³" becomes "m3".
                if (!string.IsNullOrEmpty(QU))
                    reduced_tgItem.QU = QU.Replace('²', '2').Replace('³', '3');
                // The unit price, discount and total are copied as they are. The six unit-price
                // parts are never copied.
                reduced_tgItem.upField = this.upField;
                reduced_tgItem.upFieldSpecified = this.upFieldSpecified;

                reduced_tgItem.discountPcntField = this.discountPcntField;
                reduced_tgItem.discountPcntFieldSpecified = this.discountPcntFieldSpecified;

                reduced_tgItem.itField = this.itField;
                reduced_tgItem.itFieldSpecified = this.itFieldSpecified;

                // Only a warning is raised here; the split parts are already left out by the
                // copying above.
                if (Preisanteile > 1)
                {
                    string message = string.Format("Für die Weiterverabeitung in SAP wurde das Splitting des Einheitspreises in Position {0} nicht übernommen", this._oz);
                    parentInfo.LoadStats.AddWarning(message);
                    LoadStatistics.tMessageSource messageSource = new LoadStatistics.tMessageSource(_oz);
                    LoadStatistics.tMessage awardMessage = new LoadStatistics.tMessage("W2246", "GaebXmlData", "GaebXmlData.tgItem", "GetReducedXml()", "Warning", "Splitting des Einheitspreises", message, messageSource);
                    loadStatistics.MessagesAward.AddWarning(awardMessage);
                }

                if (this.Description != null)
                {
                    // Sub-descriptions are merged into a copy of the main description, so the
                    // reduced item carries a single description.
                    if (SubDescr != null)
                    {
                        // join Description with SubDescr's
                        tgDescription joinedDescription = new tgDescription(this.Description);
                        // The loop runs over subDescrField, while the check above uses the
                        // SubDescr property.
                        foreach (tgSubDescr aTgSubDescr in this.subDescrField)
                        {
                            joinedDescription.Add(aTgSubDescr.Description);
                        }
                        // The source description is not changed; messages are tagged with this
                        // item's position number.
                        reduced_tgItem.descriptionField = joinedDescription.GetReducedXML(loadStatistics, new LoadStatistics.tMessageSource(this._oz));
                    }
                    else
                    {
                        reduced_tgItem.descriptionField = descriptionField.GetReducedXML(loadStatistics, new LoadStatistics.tMessageSource(this._oz));
                    }
                }

                // A reference description gets a leading marker line, and is registered by ID and
                // by position number so later items that refer to it can be resolved.
                if (refDescrFieldSpecified && refDescrField == tgItemRefDescr.Ref && reduced_tgItem.descriptionField != null)
                {
                    reduced_tgItem.descriptionField.AddAsFirstLongTextLine("Bezugsbeschreibung");
                    parentInfo.RefIDs.Add(this.ID, this._oz);
                    // The inverse entry is added only for the first item with a given position
                    // number, so an earlier entry is not overwritten.
                    if (!parentInfo.InverseRefIDsContainsKey(this._oz))
                    {
                        parentInfo.InverseRefIDsAdd(this._oz, this.ID);
                    }
                }

                // A reference is resolved first by the position number through the inverse map,
                // otherwise by the ID. An unresolved reference is still written, with a
                // placeholder text. If the reduced description is null, the text is not added.
                if (Item != null)
                {
                    string refItemDescription = null;
                    // RefRNo produces a "repetition" prefix. Any other choice type produces an
                    // "execution description" prefix.
                    if (itemElementNameField == ItemChoiceType.RefRNo)
                    {
                        string refRNo = Item.IDRef;
                        string refOZnew = "";
                        if (Item.IDIsOZ)
                        {
                            // The text uses RefOZ whether or not the lookup succeeds. A successful
                            // lookup rewrites IDRef on this item's Item; the reduced item is not
                            // changed by it.
                            refOZnew = Item.RefOZ;
                            if (parentInfo.InverseRefIDsTryGetValue(refOZnew, out refRNo))
                                Item.IDRef = refRNo;
                        }
                        else if (!parentInfo.RefIDs.TryGetValue(refRNo, out refOZnew))
                        {
                            // The prefix is still written with this placeholder, and no warning is
                            // added in this branch.
                            refOZnew = "<Bezugsposition nicht gefunden>";
                        }
                        refItemDescription = "Wiederholungsbeschreibung zu " + refOZnew + ", jedoch";
                    }
                    else
                    {
                        string refRNo = Item.IDRef;
                        string refOZnew = "";
                        if (Item.IDIsOZ)
                        {
                            refOZnew = Item.RefOZ;
                            if (parentInfo.InverseRefIDsTryGetValue(refOZnew, out refRNo))
                                Item.IDRef = refRNo;
                        }
                        else if (!parentInfo.RefIDs.TryGetValue(refRNo, out refOZnew))
                        {
                            refOZnew = "<Ausführungsbeschreibung nicht gefunden>";
                            // Unlike the RefRNo branch, a missing execution description also adds
                            // a warning.
                            parentInfo.LoadStats.AddWarning(String.Format("Die Ausführungsbeschreibung zu Position {0} wurde nicht gefunden.", this._oz));
                        }
                        refItemDescription = "Ausführung gemäß Ausführungsbeschreibung " + refOZnew;
                    }
                    // For example, a reference to 01.02 puts "Wiederholungsbeschreibung zu 01.02,
                    // jedoch" as the first long-text line.
                    if (!string.IsNullOrEmpty(refItemDescription) && reduced_tgItem.descriptionField != null)
                    {
                        reduced_tgItem.descriptionField.AddAsFirstLongTextLine(refItemDescription);
                    }
                }
                // Unless IDs are conserved, a new ID is built from the position number, so IDs in
                // the reduced data can differ from the source.
                if (!parentInfo.ConserveIDs)
                {
                    reduced_tgItem.idField = tgGAEB.BuildAwardUniqueID(_oz);
                }
                else
                {
                    reduced_tgItem.idField = this.idField;
                }
                // The position number parts are copied unchanged.
                reduced_tgItem.rNoPartField = this.rNoPartField;
                reduced_tgItem.rNoIndexField = this.rNoIndexField;

                // VAT is copied only when specified, otherwise it stays at the default of a new
                // item.
                if (vATFieldSpecified)
                {
                    reduced_tgItem.vATFieldSpecified = vATFieldSpecified;
                    reduced_tgItem.vATField = vATField;
                }
                reduced_tgItem.CONo = this.CONo;
                // COStatus is copied only when specified. CONo is copied in every case.
                if (COStatusSpecified)
                {
                    reduced_tgItem.COStatus = this.COStatus;
                    reduced_tgItem.COStatusSpecified = true;
                }
            }
            catch (System.Exception _ex)
            {
                // The error is recorded as fatal in the statistics and in the file log; it is not
                // rethrown.
                loadStatistics.AddFatalError(StringHelper.Message(_ex, 3));
                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItem::GetReducedXML()", _ex);
            }
            // Returned in every case, including after an exception.
            return reduced_tgItem;
        }

    }
}
