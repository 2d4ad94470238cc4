/*
 * Wraps one bill of quantities that is read from or written to GAEB XML. It holds an info part, a
 * body, optional lot groups, an ID and a GUID, and passes most work to the body or info part while
 * adding the checks and messages that concern the whole bill. It builds a display tree node with a
 * footer of totals, merges quote, order, quantity and measurement data from a second instance into
 * this one, and produces separated, reduced or bill copies as new instances. Exports write Excel
 * lines and GAEB 90 end-of-bill records, in which totals become fixed-width digit strings. A
 * missing body or info part is reported through LoadStatistics as a fatal error, error or warning
 * with a message code rather than raised as an exception.
 */
namespace GaebXmlData
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    using FenveLin;
    using System.Collections.Generic;
    using FenveLin.LoadStatistics;
    using FenveLin.Import;
    using GaebXmlX31Data;

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class tgBoQ {
        /// <summary>
        /// Tree node for this bill. UpdateTree and UpdateTreeAbout create it lazily from the
        /// parent's VAT rate centre and then reuse it. TotalsMarkupElements always replaces it with
        /// a fresh node, so a later UpdateTree works on that new node.
        /// </summary>
        private DataClass _treeItem;

        private tgBoQInfo boQInfoField;

        private tgBoQBody boQBodyField;

        /// <summary>
        /// Lot groups, serialized as repeated LotGrp elements. Merge pairs them with another bill's
        /// groups by position, so their order matters.
        /// </summary>
        private tgLotGrp[] lotGrpField;

        private string idField;

        /// <summary>
        /// Only makes sure the shared tree node exists and lets the info part add its data under
        /// treeNode. Unlike UpdateTree, it adds no node of its own.
        /// </summary>
        public void UpdateTreeAbout(DataClass treeNode, InfoClass parentInfo) {
            if (_treeItem == null)
                _treeItem = new DataClass(parentInfo.VatRateCenter);

            if (this.BoQInfo != null)
                this.BoQInfo.UpdateTree(treeNode, parentInfo);
        }


        /// <summary>
        /// Adds the top structure node, named and given a first OZ level of 1, under treeNode. The
        /// body is built below it first, then each lot group, and last the footer markup of totals.
        /// Each child gets its own InfoClass derived from parentInfo, so settings made inside one
        /// branch do not leak into the others.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo, tgGAEB gaeb)
        {

            DataClass treeItem = null;
            // The node is created once and kept, so a repeated call configures and adds the same
            // DataClass instance again instead of a new one.
            if (_treeItem == null)
            {
                _treeItem = new DataClass(parentInfo.VatRateCenter);
            }

            treeItem = _treeItem;
            treeItem.Name = "Leistungsverzeichnis";
            treeItem.ElementType = DataElementType.TopStructure;
            treeItem.GenericOz = new GenericOz();
            treeItem.GenericOz.Level0 = 1;

            treeNode.AddChild(treeItem);

            // The body is called with two true flags; what they select is decided inside
            // tgBoQBody.
            if (this.BoQBody != null)
            {
                InfoClass bodyInfo = new InfoClass(parentInfo, null);
                BoQBody.UpdateTree(treeItem, bodyInfo, true, true);
            }
            if (this.LotGrp != null)
            {
                foreach (tgLotGrp lotGrp in LotGrp)
                {
                    InfoClass lotGrpInfo = new InfoClass(parentInfo, null);
                    // Every lot group is expected to carry a group number. The assertion only
                    // fires in debug builds, and release builds go on without the check.
                    Debug.Assert(!string.IsNullOrEmpty(lotGrp.LotGrNo));

                    lotGrp.UpdateTree(treeItem, lotGrpInfo);

                }
            }


            {
                // The footer uses its own InfoClass, whose OzPart is set to the label for the
                // whole bill, so the totals rows are labelled for the entire bill rather than for
                // a lot.
                InfoClass boqInfoClass = new InfoClass(parentInfo, null);
                boqInfoClass.OzPart = "Gesamtes LV";

                // The root markup element is attached to the node before it is filled, so the node
                // always has a footer even when the info part returns no elements.
                MarkupElement root = new MarkupElement(ElementType.Root);
                treeItem.FooterMarkup = root;

                // An empty info part is created when none exists so the footer can still be built.
                // This changes the object: BoQInfo is no longer null afterwards.
                if (BoQInfo == null)
                {
                    BoQInfo = new tgBoQInfo();
                }

                root.Children.AddRange(BoQInfo.MarkupElements(treeItem, boqInfoClass, gaeb, false));

            }


        }

        /// <summary>
        /// Returns the totals markup of the whole bill with a page break element appended as the
        /// last entry. The true flag passed to MarkupElements is the only difference from the
        /// footer built in UpdateTree. Like UpdateTree, it creates an empty info part if there is
        /// none.
        /// </summary>
        public List<MarkupElement> TotalsMarkupElements(InfoClass parentInfo, tgGAEB gaeb) {
            _treeItem = new DataClass(parentInfo.VatRateCenter);

            if (this.BoQInfo == null) {
                this.BoQInfo = new tgBoQInfo();
            }

            List<MarkupElement> elements = BoQInfo.MarkupElements(_treeItem, parentInfo, gaeb, true);
            MarkupElement pgbreak = new MarkupElement(ElementType.pbr);
            elements.Add(pgbreak);
            return elements;
            
        }

        public void UpdateTreeTrailer(DataClass treeNode, InfoClass parentInfo)
        {
            if (this.BoQBody != null)
            {
                BoQBody.UpdateTreeTrailer(treeNode, parentInfo);
            }
        }

        public bool HasTrailer()
        {
            bool r = false;
            if (this.BoQBody != null)
            {
                r=BoQBody.HasTrailer();
            }
            return r;
        }


        /// <summary>
        /// Merges a second bill (x84) into this one in four steps. The info part is merged and the
        /// data exchange phase in the quote statistics is set to "84". The bodies are merged. Lot
        /// groups are merged by position. The GUIDs are compared. A missing body on either side is
        /// recorded as a fatal error with its own code (E1138 for this side, E1139 for the incoming
        /// side), but the remaining steps still run.
        /// </summary>
        public void Merge(tgBoQ x84, LoadStatistics loadStatistics) {

            // The info part is only merged when the incoming bill has one. If this bill has none,
            // an empty one is created to receive the data.
            if (x84.BoQInfo != null) {
                if (this.BoQInfo == null) {
                    this.BoQInfo = new tgBoQInfo();
                }
                this.BoQInfo.Merge(x84.BoQInfo, loadStatistics);
                loadStatistics.GaebData.FileInformationQuote.DataExchangePhase = "84";
            }

            if (x84.boQBodyField != null) {
                if (this.boQBodyField != null) {
                    this.boQBodyField.Merge(x84.boQBodyField, loadStatistics);
                }
                else {
                    loadStatistics.AddFatalError("Ladefehler");
                    const string errString = "Die Ausschreibung (reducedThis) enthält kein Leistungsverzeichnis![nl]Es können keine Preise importiert werden.";
                    loadStatistics.AddFatalError(errString);
                    tMessage message = new tMessage("E1138", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "Merge()", "Error", "Ladefehler", errString);
                    loadStatistics.MessagesQuote.AddError(message);
                }
            }
            else {
                loadStatistics.AddFatalError("Ladefehler");
                const string errString = "Die Ausschreibung (reducedThis) enthält kein Leistungsverzeichnis![nl]Es können keine Preise importiert werden.";
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1139", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "Merge()", "Error", "Ladefehler", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }

            // Lot groups are merged only when both arrays exist, this bill has at least one group,
            // and both lengths are equal. For example, 3 groups here and 2 incoming means no lot
            // group data is merged and no message is written.
            if (this.lotGrpField != null && this.lotGrpField.Length > 0 && x84.lotGrpField != null && this.lotGrpField.Length == x84.lotGrpField.Length) {

                int i = 0;
                foreach (tgLotGrp ob in this.lotGrpField) {
                    ob.Merge(x84.lotGrpField[i], loadStatistics);
                    i++;
                }

            }

            // The GUID check has three outcomes. Two non-empty, different GUIDs give error E1212.
            // An incoming GUID with none here gives E1213. When only this bill has a GUID, or both
            // are equal, nothing is reported.
            if (!string.IsNullOrEmpty(this.GUID) && !string.IsNullOrEmpty(x84.GUID) && this.GUID != x84.GUID) {

                // GUID of the quote does not match the GUID of the request
                const string errString = "Die eindeutige GUID des LVS in <BoQ> entpricht nicht der GUID der Anfrage. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.";
                loadStatistics.AddError("GUID");
                loadStatistics.AddError(errString);
                tMessage message = new tMessage("E1212", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "Merge", "Error", "Abweichende GUID des Angebots", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }
            else if (string.IsNullOrEmpty(this.GUID) && !string.IsNullOrEmpty(x84.GUID)) {
                const string errString = "Das Angebot enthält eine eindeutige GUID in <BoQ>, die Anfrage aber nicht. Bitte prüfen Sie, ob das Angebot wirklich zur Anfrage passt.";
                loadStatistics.AddError("GUID");
                loadStatistics.AddError(errString);
                tMessage message = new tMessage("E1213", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "Merge", "Error", "Abweichende GUID des Angebots", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }


        /// <summary>
        /// Merges quantities from x86 into this body. If either side has no body, fatal errors are
        /// logged under code E1140 or E1141 and no merge takes place.
        /// </summary>
        public void MergeQuantities(tgBoQ x86, LoadStatistics loadStatistics) {
            if (x86.BoQBody != null) {
                if (this.BoQBody != null) {
                    this.BoQBody.MergeQuantities(x86.boQBodyField, loadStatistics);
                }
                else {
                    loadStatistics.AddFatalError("Ladefehler");
                    const string errString = "Der Auftrag (x86) enthält kein Leistungsverzeichnis![nl]Es können keine Preise importiert werden.";
                    loadStatistics.AddFatalError(errString);
                    tMessage message = new tMessage("E1140", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "MergeQuantities()", "Error", "Ladefehler", errString);
                    loadStatistics.MessagesQuote.AddError(message);
                }
            }
            else {
                loadStatistics.AddFatalError("Ladefehler");
                const string errString = "Die Abrechnung (x86) enthält kein Leistungsverzeichnis![nl]Es können keine Preise importiert werden.";
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1141", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "MergeQuantities()", "Error", "Ladefehler", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }


        /// <summary>
        /// Same pattern as MergeQuantities, but it calls the body's order merge and uses its own
        /// message texts for a missing body on each side.
        /// </summary>
        public void MergeOrders(tgBoQ x86, LoadStatistics loadStatistics) {
            if (x86.BoQBody != null) {
                if (this.BoQBody != null) {
                    this.BoQBody.MergeOrders(x86.BoQBody, loadStatistics);
                }
                else {
                    loadStatistics.AddFatalError("Ladefehler");
                    const string errString = "Der Änderungsauftrag (x86) enthält kein Leistungsverzeichnis![nl]Es können keine Informationen importiert werden.";
                    loadStatistics.AddFatalError(errString);
                    tMessage message = new tMessage("E1140", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "MergeOrders()", "Error", "Ladefehler", errString);
                    loadStatistics.MessagesQuote.AddError(message);
                }
            }
            else {
                loadStatistics.AddFatalError("Ladefehler");
                const string errString = "Der Originalauftrag (x86) enthält kein Leistungsverzeichnis![nl]Es können keine Preise importiert werden.";
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1141", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "MergeOrders()", "Error", "Ladefehler", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }

        /// <summary>
        /// Builds a new bill from separated copies of the info part and body, passing reduced
        /// through to both. ID and GUID are copied only when they are non-empty.
        /// </summary>
        public tgBoQ Separate(bool reduced, LoadStatistics loadStatistics) {

            tgBoQ x84 = new tgBoQ();

            if (this.boQInfoField != null)
                x84.boQInfoField = this.boQInfoField.Separate(reduced, loadStatistics);
            if (this.boQBodyField != null)
                x84.boQBodyField = this.boQBodyField.Separate(reduced, loadStatistics);
            // Lot groups are copied only when reduced is false. A reduced copy always has LotGrp
            // null.
            if (this.lotGrpField != null && reduced == false) {

                x84.lotGrpField = new tgLotGrp[this.lotGrpField.Length];
                int index = 0;
                foreach (tgLotGrp ob in this.lotGrpField)
                    x84.lotGrpField[index++] = ob.Separate();
            }
            if (!string.IsNullOrEmpty(this.ID))
                x84.ID = this.ID;
            if (!string.IsNullOrEmpty(this.GUID))
                x84.GUID = this.GUID;

            return x84;
        }


        /// <summary>
        /// Builds a reduced copy holding only the info part and body. No lot groups and no GUID are
        /// carried over.
        /// </summary>
        public tgBoQ GetReducedXML(
                        LoadStatistics loadStatistics,
                        InfoClass parentInfo
                        ) {
            tgBoQ x84 = new tgBoQ();

            if (this.boQInfoField != null) {
                x84.boQInfoField = this.boQInfoField.GetReducedXML(loadStatistics);
            }

            if (this.boQBodyField != null) {
                x84.boQBodyField = this.boQBodyField.GetReducedXML(
                                loadStatistics,
                                parentInfo
                                );
            }
            
            // With ConserveIDs set the ID is copied unchanged, even when it is null. Otherwise a
            // new ID is generated from an empty seed, so the copy no longer matches the source by
            // ID.
            if (parentInfo.ConserveIDs) {
                x84.ID = this.ID;
            }
            else {
                x84.ID = tgGAEB.BuildAwardUniqueID("");
            }

            return x84;
        }


        /// <summary>
        /// Builds a bill copy. The info part is separated without reduction, the body goes through
        /// its own GetX86Bill, all lot groups are separated, and the ID is copied. The GUID is not
        /// copied.
        /// </summary>
        public tgBoQ GetX86Bill() {
            tgBoQ x84 = new tgBoQ();

            if (this.boQInfoField != null) {
                // No LoadStatistics object is passed here, so any reporting during this Separate
                // call depends on how tgBoQInfo handles a null argument.
                x84.boQInfoField = this.boQInfoField.Separate(false, null);
            }

            if (this.boQBodyField != null) {
                x84.boQBodyField = boQBodyField.GetX86Bill();
            }

            if (this.lotGrpField != null) {
                x84.lotGrpField = new tgLotGrp[this.lotGrpField.Length];
                int index = 0;
                foreach (tgLotGrp ob in this.lotGrpField) {
                    x84.lotGrpField[index++] = ob.Separate();
                }
            }

            if (this.idField != null) {
                x84.idField = this.idField;
            }
            return x84;
        }


        /// <summary>
        /// Writes a header line with OZ "LV" and the phase name as its description, then the body's
        /// lines. The header line is added even when the body is missing, and in that case a fatal
        /// error E1142 is logged to the award messages.
        /// </summary>
        public void GetExcelExport(ExportOrder toExport, LoadStatistics loadStatistics, ExcelExportData export, string phaseName) {

            ExcelExportLine line = new ExcelExportLine();

            line.OZ = "LV";
            line.Descr = phaseName;
            line.GroupNo = null;
            if (this.BoQInfo != null && this.BoQInfo.Totals != null) {

                // The pattern "###0.00#" gives at least two and at most three decimals, with the
                // current culture's separator and no group separators. For example, 1234.5 becomes
                // "1234.50" and 7.1234 becomes "7.123". A null Total formats as an empty string.
                line.SumPrice = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:###0.00#}", this.BoQInfo.Totals.Total);
                line.SumPriceDiscounted = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:###0.00#}", this.BoQInfo.Totals.TotAfterDisc);
                if (this.BoQInfo.Totals.DiscountPcntSpecified) {
                    // Discounts are written as negative numbers. For example, a 3 percent discount
                    // becomes "-3.00" and an amount of 150.255 becomes "-150.255".
                    line.DiscountRelative = (this.BoQInfo.Totals.DiscountPcnt * -1).ToString("###0.00#", System.Globalization.CultureInfo.CurrentCulture);
                }
                if (this.BoQInfo.Totals.DiscountAmtSpecified) {
                    line.DiscountAbsolute = (this.BoQInfo.Totals.DiscountAmt * -1).ToString("###0.00#", System.Globalization.CultureInfo.CurrentCulture);
                }

            }

            export.Add(line);

            if (this.BoQBody != null) {
                this.BoQBody.GetExcelExport(toExport, loadStatistics, export);

            }
            else {
                const string errString = "Die Ausschreibung hat keinen LV Hauptteil";
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1142", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "GetExcelExport()", "Error", "Die Ausschreibung hat keinen LV Hauptteil", errString);
                loadStatistics.MessagesAward.AddError(message);
            }

        }


        public void GetExcelExportHeaderData(FenveLin.ImExport.ExcelExportHeaderData export) {
            if (this.BoQInfo != null)
                this.BoQInfo.GetExcelExportHeaderData(export);
        }


        /// <summary>
        /// Exports the body to GAEB 90 and then appends one end-of-bill node whose totals are
        /// fixed-width digit strings. A field that is missing or too large is filled with spaces of
        /// the same width. Any exception in the body export or in the conversion is caught and
        /// logged as fatal error E1144 in the quote messages.
        /// </summary>
        public void GetD84Export(GAEB90ExportRootNode parent, LoadStatistics loadStatistics) {
            try {
                if (this.BoQBody != null) {
                    this.BoQBody.GetD84Export(parent, loadStatistics);
                }
                else {
                    const string errString = "Die Ausschreibung hat keinen LV Hauptteil";
                    loadStatistics.AddFatalError(errString);
                    tMessage message = new tMessage("E1143", "GAEB_DA_XML.Convert", "GaebXmlData.tgBo", "GetD84Export()", "Error", "Die Ausschreibung hat keinen LV Hauptteil", errString);
                    loadStatistics.MessagesQuote.AddError(message);
                }
                GAEB90ExportEndeLVNode endLv = new GAEB90ExportEndeLVNode();

                bool hasSumPrice = false;
                long sumPrice = 0;
                if (this.BoQInfo != null && this.BoQInfo.Totals != null) {
                    // The limit 9999999999.99 is the largest amount whose value in cents,
                    // 999999999999, still fits in 12 digits. A larger total produces warning W2134
                    // and a blank field.
                    if (this.BoQInfo.Totals.Total.GetValueOrDefault() > 9999999999.99m) {
                        loadStatistics.AddWarning("Gesamtpreis zu groß");
                        string msg = string.Format("Der Gesamtpreis des Leistungsverzeichnisses von {0} ist zu groß für das GAEB 90 Dateiformat.", this.BoQInfo.Totals.Total);
                        tMessage message = new tMessage("W2134", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetD84Export", "Warning", "Gesamtpreis zu groß", msg, null);
                        loadStatistics.AddWarning(msg);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                    else {
                        // The amount is turned into whole cents, and the long cast drops any
                        // fraction. For example, 1234.567 becomes 123456 and is written as
                        // "000000123456". A null Total counts as 0, so Totals without a Total give
                        // "000000000000" rather than spaces.
                        sumPrice = (long)(this.BoQInfo.Totals.Total.GetValueOrDefault() * 100);
                        hasSumPrice = true;
                    }
                }


                endLv.SumPrice = hasSumPrice ? string.Format("{0:D12}", sumPrice) : "            ";

                bool hasSumPriceG = false;
                long sumPriceG = 0;
                // Unlike the net total, the gross total is only written when its Specified flag is
                // set, so an unset gross total gives 12 spaces.
                if (this.boQInfoField != null && this.boQInfoField.Totals != null && this.boQInfoField.Totals.TotalGrossSpecified) {
                    if (this.boQInfoField.Totals.TotalGross > 9999999999.99m) {
                        loadStatistics.AddWarning("Gesamtpreis zu groß");
                        string msg = string.Format("Der Gesamtpreis des Leistungsverzeichnisses von {0} ist zu groß für das GAEB 90 Dateiformat.", this.boQInfoField.Totals.TotalGross);
                        tMessage message = new tMessage("W2135", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetD84Export", "Warning", "Gesamtpreis zu groß", msg, null);
                        loadStatistics.AddWarning(msg);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                    else {
                        sumPriceG = (long)(this.boQInfoField.Totals.TotalGross * 100);
                        hasSumPriceG = true;
                    }
                }

                endLv.SumPriceGross = hasSumPriceG ? string.Format("{0:D12}", sumPriceG) : "            ";

                bool hasDiscPCNT = false;
                long discPCNT = 0;
                if (this.boQInfoField != null && this.boQInfoField.Totals != null && this.boQInfoField.Totals.DiscountPcntSpecified) {
                    // Discounts above 99.9999999 percent produce warning W2136 and a blank field.
                    if (this.boQInfoField.Totals.DiscountPcnt > 99.9999999m) {
                        loadStatistics.AddWarning("Rabatt zu groß");
                        string msg = string.Format("Der Rabatt des Leistungsverzeichnisses von {0} ist zu groß für das GAEB 90 Dateiformat.", this.boQInfoField.Totals.DiscountPcnt);
                        tMessage message = new tMessage("W2136", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetD84Export", "Warning", "Rabatt zu groß", msg, null);
                        loadStatistics.AddWarning(msg);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                    else {
                        // The field holds the remaining share after the discount in millionths,
                        // not the discount itself. For example, 12.5 percent gives (100 − 12.5) /
                        // 100 × 1000000 = 875000, written as "0875000". A 0 percent discount gives
                        // "1000000".
                        discPCNT = (long)((100 - this.boQInfoField.Totals.DiscountPcnt) / 100 * 1000000);
                        hasDiscPCNT = true;
                    }
                }

                endLv.DiscountPercent = hasDiscPCNT ? string.Format("{0:D7}", discPCNT) : "       ";

                bool hasDiscAmt = false;
                long discAmt = 0;
                if (this.boQInfoField != null && this.boQInfoField.Totals != null && this.boQInfoField.Totals.DiscountAmtSpecified) {
                    // The discount amount uses the same 12-digit cent limit and conversion as the
                    // totals. For example, 250.75 becomes "000000025075".
                    if (this.boQInfoField.Totals.DiscountAmt > 9999999999.99m) {
                        loadStatistics.AddWarning("Rabatt zu groß");
                        string msg = string.Format("Der Rabatt des Leistungsverzeichnisses von {0} ist zu groß für das GAEB 90 Dateiformat.", this.boQInfoField.Totals.DiscountAmt);
                        tMessage message = new tMessage("W2137", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetD84Export", "Warning", "Rabatt zu groß", msg, null);
                        loadStatistics.AddWarning(msg);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                    else {
                        discAmt = (long)(this.boQInfoField.Totals.DiscountAmt * 100);
                        hasDiscAmt = true;
                    }
                }

                endLv.DiscountAmount = hasDiscAmt ? string.Format("{0:D12}", discAmt) : "            ";

                // The end node is added even when the body was missing, so the output always ends
                // with a bill-end record unless an exception occurred first.
                parent.AddChild(endLv);

            }
            catch (System.Exception exc) {
                // StringHelper.Message adds text from the exception to the message. The argument 3
                // is passed through unchanged.
                string errString = "Fehler beim Speichern des Leistungsverzeichnisses.";
                errString += StringHelper.Message(exc, 3);
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1144", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetD84Export()", "Error", "Exception", errString);
                loadStatistics.MessagesQuote.AddError(message);
            }
        }


        /// <summary>
        /// Looks up an item by OZ within the given lot through the body. Returns null when oz is
        /// null or empty or when there is no body.
        /// </summary>
        public ILineImporter GetObjectByOZ(string oz, string los) {
            ILineImporter vctItem = null;

            if (!string.IsNullOrEmpty(oz) && this.BoQBody != null)
            {
                vctItem = BoQBody.GetObjectByOZ(oz, los);
            }

            return vctItem;
        }


        /// <summary>
        /// Returns null, not an empty list, when there is no body.
        /// </summary>
        public List<ILineImporter> GetRemarks() {
            List<ILineImporter> remarks = null;
            if (this.BoQBody != null) {
                remarks = this.BoQBody.GetRemarks();
            }
            return remarks;
        }


        /// <summary>
        /// This overload uses its only argument as the lookup key. It returns null for a null or
        /// empty key or when there is no body.
        /// </summary>
        public ILineImporter GetObjectByOZ(string los) {
            ILineImporter vctItem = null;

            if (los != null && los.Length > 0 && this.boQBodyField != null) {
                vctItem = this.boQBodyField.GetObjectByOZ(los);
            }

            return vctItem;
        }


        /// <summary>
        /// The line's substitute ID only decides whether to search. The body receives the whole
        /// import line and does the matching.
        /// </summary>
        public ILineImporter GetObjectByBidderComplementID(DA90ImportLine line) {
            ILineImporter vctItem = null;
            string id = line.OzSubstituteID;

            if (id != null && id.Length > 0 && this.boQBodyField != null) {
                vctItem = this.BoQBody.GetObjectByBidderComplementID(line);
            }

            return vctItem;
        }


        /// <summary>
        /// Same guard as GetObjectByBidderComplementID: an empty substitute ID or a missing body
        /// returns null without searching.
        /// </summary>
        public ILineImporter GetObjectByPerfDescID(DA90ImportLine line) {
            ILineImporter vctItem = null;

            if (!string.IsNullOrEmpty(line.OzSubstituteID) && this.BoQBody != null)
                vctItem = this.BoQBody.GetObjectByPerfDescID(line);

            return vctItem;
        }


        /// <summary>
        /// Returns the counter computed by the body, or 0 when there is no body.
        /// </summary>
        public int BuildOZ(LoadStatistics loadStatistics, string ozPart, string normalizedOzPart) {
            int lineNumberCounter = 0;
            if (this.BoQBody != null) {
                lineNumberCounter = this.BoQBody.BuildOZ(loadStatistics, ozPart, normalizedOzPart);
            }
            return lineNumberCounter;
        }


        /// <summary>
        /// Compares only the info parts. The result stays unknown when either bill or either info
        /// part is missing.
        /// </summary>
        public tgGAEB.SameStructureReturn SameStructure(tgBoQ cmp) {
            tgGAEB.SameStructureReturn ret = tgGAEB.SameStructureReturn.unknown;
            if (this != null && cmp != null && this.BoQInfo != null && cmp.BoQInfo != null) {
                ret = this.BoQInfo.SameStructure(cmp.BoQInfo);
            }
            return ret;
        }

        /// <summary>
        /// Compares this bill's breakdown with that of the other object in the tolerant way. As a
        /// side effect it also stores the GAEB 90 style OZ masks of both breakdowns on this info
        /// part. Those masks are only set when both breakdowns exist.
        /// </summary>
        public tgGAEB.SameStructureReturn SameStructure(tgBoQQD cmp) {
            tgGAEB.SameStructureReturn ret = tgGAEB.SameStructureReturn.unknown;
            if (this != null && cmp != null && this.BoQInfo != null && this.BoQInfo.BoQBkdn !=null && cmp.BoQBkdn != null) {
                ret = tgBoQInfo.SameStructureTolerant(this.BoQInfo.BoQBkdn, cmp.BoQBkdn);

                this.BoQInfo.OwnGaeb90StyleOz = tgBoQInfo.GAEB90StyleOzMask(this.BoQInfo.BoQBkdn);
                this.BoQInfo.CmpGaeb90StyleOz = tgBoQInfo.GAEB90StyleOzMask(cmp.BoQBkdn);
            }
            return ret;
        }


        /// <summary>
        /// Fills sink from this bill: the ID, a copy of the breakdown array, and the converted
        /// body. warning is passed by reference to the body conversion, which may set it.
        /// </summary>
        public void GetX31(tgBoQQD sink, ref string warning) {
            sink.ID = this.ID;

            // The breakdown is cleared first, so a sink reused from earlier keeps no stale
            // breakdown when this bill has none or an empty one.
            sink.BoQBkdn = null;
            if (this.BoQInfo?.BoQBkdn != null && this.BoQInfo.BoQBkdn.Length > 0) {
                List<tgBoQBkdn> bkdn = new List<tgBoQBkdn>();

                // The new array holds the same breakdown objects, so changing an element through
                // sink also changes it here.
                foreach(tgBoQBkdn item in this.BoQInfo.BoQBkdn) {
                    bkdn.Add(item);
                }
                sink.BoQBkdn = bkdn.ToArray();
            }


            try {
                if (BoQBody != null) {
                    sink.BoQBody = BoQBody.GetX31(ref warning, true);
                }
                else {
                    // With no body, warning is set to null, which discards any text the caller
                    // passed in.
                    warning = null;
                }
            }
            catch (System.Exception exc) {
                // An exception from the body conversion is only written to the file log and is not
                // rethrown. The sink's body then keeps whatever value it had before.
                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, nameof(tgBoQ) + "::GetX31()", exc);
            }
        }

        /// <summary>
        /// Merges measurement data from x31 into this body. Problems go to parentInfo.LoadStats:
        /// E1145 when this bill has no body, E1146 when x31 has none. In both cases nothing is
        /// merged.
        /// </summary>
        public void Merge(tgBoQQD x31, InfoClass parentInfo) {
            if (x31.BoQBody != null) {
                if (this.BoQBody != null) {
                    this.BoQBody.Merge(x31.BoQBody, parentInfo);
                }
                else {
                    const string errString = "Der Auftrag (x86) enthält kein Leistungsverzeichnis![nl]Es können keine Mengen importiert werden.";
                    parentInfo.LoadStats.AddFatalError("Ladefehler");
                    parentInfo.LoadStats.AddFatalError(errString);
                    tMessage message = new tMessage("E1145", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "Merge()", "Error", "Ladefehler", errString);
                    parentInfo.LoadStats.MessagesQuote.AddError(message);
                }
            }
            else {
                const string errString = "Das Aufmaß (x31) enthält kein Leistungsverzeichnis![nl]Es können keine Mengen importiert werden.";
                parentInfo.LoadStats.AddFatalError("Ladefehler");
                parentInfo.LoadStats.AddFatalError(errString);
                tMessage message = new tMessage("E1146", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "Merge()", "Error", "Ladefehler", errString);
                parentInfo.LoadStats.MessagesQuote.AddError(message);
            }

        }


        /// <summary>
        /// Reports false when there is no body.
        /// </summary>
        public bool ContainsQuantities() {
            bool containsQuantities = false;
            if (this.BoQBody != null) {
                containsQuantities = this.BoQBody.ContainsQuantities();
            }
            return containsQuantities;
        }


        /// <summary>
        /// Like ZeroPrices and BackupQty, it returns the number of affected items counted by the
        /// body, or 0 when there is no body.
        /// </summary>
        public int ZeroQty(LoadStatistics loadStatistics) {
            int affected = 0;
            if (this.BoQBody != null) {
                affected = this.BoQBody.ZeroQty(loadStatistics);
            }
            return affected;
        }


        public int ZeroPrices(LoadStatistics loadStatistics) {
            int affected = 0;
            if (this.BoQBody != null) {
                affected = this.BoQBody.ZeroPrices(loadStatistics);
            }
            return affected;
        }


        public int BackupQty() {
            int affected = 0;
            if (this.BoQBody != null) {
                affected = this.BoQBody.BackupQty();
            }
            return affected;
        }


        /// <summary>
        /// Exports the body and appends one end-of-bill node. Only for data exchange phase "83" are
        /// the totals fields explicitly filled with spaces. For any other phase they keep what
        /// GAEB90ExportEndeLVNode sets when created. Errors go to the award messages, not the quote
        /// messages.
        /// </summary>
        public void GetGAEB90Export(GAEB90ExportRootNode parent, LoadStatistics loadStatistics, ExportHelper ExportHelper) {
            try {
                if (this.BoQBody != null) {
                    this.BoQBody.GetGAEB90Export(parent, loadStatistics, ExportHelper);
                }
                else {
                    const string errString = "Die Ausschreibung hat keinen LV Hauptteil.";
                    loadStatistics.AddFatalError(errString);
                    tMessage message = new tMessage("E1147", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetGAEB90Export()", "Error", "Die Ausschreibung hat keinen LV Hauptteil", errString);
                    loadStatistics.MessagesAward.AddError(message);
                }

                GAEB90ExportEndeLVNode endLv = new GAEB90ExportEndeLVNode();

                if (ExportHelper.DP == "83")
                {
                    endLv.SumPrice = "            ";

                    endLv.SumPriceGross = "            ";

                    endLv.DiscountPercent = "       ";

                    endLv.DiscountAmount = "            ";
                }
                parent.AddChild(endLv);

            }
            catch (System.Exception exc) {
                string errString = "Fehler beim Speichern des Leistungsverzeichnisses";
                errString += StringHelper.Message(exc, 3);
                loadStatistics.AddFatalError(errString);
                tMessage message = new tMessage("E1148", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQ", "GetGAEB90Export()", "Error", "Exception", errString);
                loadStatistics.MessagesAward.AddError(message);
            }
        }


        /// <summary>
        /// Saves totals in the order info part, body, then each lot group. ReSaveLotNoTotals walks
        /// the same parts in exactly the reverse order.
        /// </summary>
        public void SaveLotNoTotals() {
            if (this.BoQInfo != null) {
                this.BoQInfo.SaveTotals();
            }
            if (this.BoQBody != null) {
                this.BoQBody.SaveLotNoTotals();
            }
            if (this.LotGrp != null) {
                foreach (tgLotGrp lotGrp in this.LotGrp) {
                    lotGrp.SaveTotals();
                }
            }
        }

        public void ReSaveLotNoTotals() {
            if (this.LotGrp != null) {
                foreach (tgLotGrp lotGrp in this.LotGrp) {
                    lotGrp.ReSaveTotals();
                }
            }
            if (this.BoQBody != null) {
                this.BoQBody.ReSaveLotNoTotals();
            }
            if (this.BoQInfo != null) {
                this.BoQInfo.ReSaveTotals();
            }
        }

        /// <summary>
        /// Wraps the existing body in a new tgBoQBody for lotNo, so the old content sits one level
        /// lower. Without a body nothing changes. The returned value is null on every path.
        /// </summary>
        public LoadStatistics AddLotLevel(string lotNo) {
            LoadStatistics loadStatistics=null;
            if (this.BoQBody != null) {
                tgBoQBody oldBody = this.BoQBody;
                this.BoQBody = new tgBoQBody(lotNo, oldBody);
            }
            return loadStatistics;
        }

        /// <summary>
        /// Returns null when there is no body.
        /// </summary>
        public string GetOzOfFirstLot() {
            if (BoQBody!=null) {
                return BoQBody.GetOzOfFirstLot();
            }
            return null;
        }


        /// <summary>
        /// Like MarkItemsAsNotAppl and UntouchedItemsWarning, it does nothing when there is no
        /// body.
        /// </summary>
        public void MarkItemsAsUntouched() {
            if (this.BoQBody != null) {
                this.BoQBody.MarkItemsAsUntouched();
            }
        }

        public void MarkItemsAsNotAppl() {
            if (this.BoQBody != null) {
                this.BoQBody.MarkItemsAsNotAppl();
            }
        }


        public void UntouchedItemsWarning(LoadStatistics loadStatistics) {
            if (this.BoQBody != null) {
                this.BoQBody.UntouchedItemsWarning(loadStatistics);
            }
        }


        /// <remarks/>
        public tgBoQ() {
            // Leaves every part unset. Code that uses the parts checks them for null before each
            // use.
            this.boQInfoField = null;
            this.boQBodyField = null;
            this.lotGrpField = null;
            this.idField = null;
            this.GUID = null;
        }

        /// <overloads>
        ///		Erzeugt ein BoQ Objekt aus den Importdaten im Format GAEB 90.
        /// </overloads>
        public tgBoQ(GAEBBuildInfo buildInfo, GAEB90RootNode importData,
                     LoadStatistics loadStatistics
                     ) : this() {
            // Builds the info part and body from the same GAEB 90 import data and statistics, and
            // always assigns a newly generated ID.
            this.boQInfoField = new tgBoQInfo(buildInfo, importData, loadStatistics);
            this.boQBodyField = new tgBoQBody(buildInfo, importData, loadStatistics);
            this.idField = tgGAEB.BuildAwardUniqueID("");
        }


        /// <summary>
        /// Erzeugt ein BoQ Objekt aus den Excel-Importdaten.
        /// </summary>
        public tgBoQ(
                 List<DataPos> importData,
                 HeaderData importHeader,
                 LoadStatistics loadStatistics) : this() {
            // The Excel import builds only the body. BoQInfo stays null until a method that needs
            // it, such as UpdateTree, creates an empty one.
            this.boQBodyField = new tgBoQBody(importData, importHeader, loadStatistics, true);
            this.idField = tgGAEB.BuildAwardUniqueID("");
        }


        /// <remarks/>
        public tgBoQInfo BoQInfo {
            get {
                return this.boQInfoField;
            }
            set {
                this.boQInfoField = value;
            }
        }

        /// <remarks/>
        public tgBoQBody BoQBody {
            get {
                return this.boQBodyField;
            }
            set {
                this.boQBodyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("LotGrp")]
        public tgLotGrp[] LotGrp {
            get {
                return this.lotGrpField;
            }
            set {
                this.lotGrpField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        /// <summary>
        /// Serialized as an XML attribute. Merge compares it with the GUID of the other bill and
        /// reports a mismatch.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string GUID {
            set ; get;
        }
    }
}
