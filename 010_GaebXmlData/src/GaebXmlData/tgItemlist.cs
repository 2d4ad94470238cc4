/*
 * Holds the mixed child list of a bill-of-quantities group: items, markup items, performance
 * descriptions, remarks and MastAgrItems. Each operation dispatches to every child by its runtime
 * type. All members share one List<object> field, which Items exposes as an array copy for
 * XmlSerializer and ItemsList exposes as the live list. The merge methods walk an incoming list
 * and pair each incoming child with the first matching local child, by normalized OZ, raw OZ,
 * PerfNo, remark ID or bidder complement IDs, and record a LoadStatistics warning when no partner
 * exists. The builders (Separate, GetReducedXML, GetX86Bill, GetX31 and the GAEB90Node
 * constructor) create new lists from the children, and many per-child calls are wrapped so a
 * failing child is logged and the loop goes on.
 */
#pragma warning disable 1591

namespace GaebXmlData {
    using System.ComponentModel;
    using System.Xml.Serialization;
    using FenveLin;
    using FenveLin.LoadStatistics;
    using System.Collections.Generic;
    using System.Linq;
    using FenveLin.Import;


    /// <summary>
    /// Serializable group node; through IXml2Tree the importer calls UpdateTree to copy the
    /// children into the data tree.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlType]
    public class tgItemlist : IXml2Tree {
        /// <summary>
        /// Backing list shared by every member. The default constructor sets it to an empty list,
        /// but the GAEB90Node constructor sets it to null when it builds no child, which is why
        /// most methods test for null (directly or through Items) before looping.
        /// </summary>
        private List<object> itemsField;

        /// <summary>
        /// Copies each child into the data tree in list order. Items, markup items and performance
        /// descriptions receive treeNode and parentInfo unchanged, while remarks receive their own
        /// derived InfoClass. Any exception is written to the file log and the loop goes on with
        /// the next child. Any other type, MastAgrItems included, only produces an error log entry.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo) {
            // Items returns null only when the backing list is null; an empty list just gives an
            // empty loop.
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            ((tgItem)item).UpdateTree(treeNode, parentInfo);
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::UpdateTree()", ex);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            ((tgMarkupItem)item).UpdateTree(treeNode, parentInfo);
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::UpdateTree()", ex);
                        }
                    }
                    else if (item is tgPerfDescr) {
                        try {
                            ((tgPerfDescr)item).UpdateTree(treeNode, parentInfo);
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::UpdateTree()", ex);
                        }
                    }
                    else if (item is tgRemark) {
                        try {
                            // A separate InfoClass built from parentInfo, so that setting
                            // ElementType to StructureRemark applies to this remark only and not
                            // to the parentInfo object the sibling children receive.
                            InfoClass info = new InfoClass(parentInfo, null);
                            info.ElementType = DataElementType.StructureRemark;
                            ((tgRemark)item).UpdateTree(treeNode, info);
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::UpdateTree()", ex);
                        }
                    }
                    else {
                        // The log text means "wrong object in tgItemList"; it is written for every
                        // child type not listed above.
                        ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Error, "tgItemList::UpdateTree()", "Falsches Objekt in tgItemList");
                    }
                }
            }
        }

        /// <summary>
        /// Merges an incoming list into this one without ever adding children. Each incoming child
        /// is paired with the first local child of the same kind: items by normalized OZ, markup
        /// items by raw OZ, performance descriptions by PerfNo, and remarks by ID and then by
        /// bidder complements. The pair is merged into the local child. An incoming child with no
        /// partner yields warnings in loadStatistics, and incoming MastAgrItems are passed over.
        /// </summary>
        public void Merge(tgItemlist x84, FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            // If either list is null or empty, nothing is merged and no warning is raised, not
            // even for incoming children that therefore stay unassigned.
            if (this.itemsField != null && x84.itemsField != null && itemsField.Count > 0 && x84.itemsField.Count > 0) {
                foreach (object x84Item in x84.itemsField) {
                    if (x84Item is tgItem) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgItem) {
                                // The incoming item's normalized OZ is offered to each local
                                // item's HasOz. The break means that if two local items accept the
                                // same OZ, only the earlier one in list order receives the merge.
                                if (((tgItem)item).HasOz(((tgItem)x84Item).GetNormalizedOz())) {
                                    found = true;
                                    ((tgItem)item).Merge((tgItem)x84Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                        // Each unmatched child is reported three times: a category counter
                        // ("Positionszuordnung"), a readable text naming the OZ, and a structured
                        // W2039 message with an OZ source in MessagesQuote.
                        if (!found) {
                            loadStatistics.AddWarning("Positionszuordnung");
                            string oz = ((tgItem)x84Item).GetOz();
                            string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(oz, null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2039", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Position nicht zugeordnet", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (x84Item is tgMarkupItem) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgMarkupItem)
                            {
                                // Markup items are compared by GetOz, not by the normalized OZ
                                // used for plain items above, so both sides must spell the OZ the
                                // same way.
                                if (((tgMarkupItem)item).HasOz(((tgMarkupItem)x84Item).GetOz()))
                                {
                                    found = true;
                                    ((tgMarkupItem)item).Merge((tgMarkupItem)x84Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            loadStatistics.AddWarning("Positionszuordnung");
                            string oz = ((tgMarkupItem)x84Item).GetOz();
                            string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(oz, null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2040", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Position nicht zugeordnet", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }

                    }
                    else if (x84Item is tgPerfDescr) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgPerfDescr) {
                                // String equality on PerfNo: case-sensitive and ordinal, and two
                                // null PerfNo values count as equal.
                                if (((tgPerfDescr)item).PerfNo == ((tgPerfDescr)x84Item).PerfNo) {
                                    found = true;
                                    ((tgPerfDescr)item).Merge((tgPerfDescr)x84Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            loadStatistics.AddWarning("Positionszuordnung");
                            // The W2041 message for an unmatched performance description carries
                            // no tMessageSource, unlike the position warnings.
                            string text = string.Format("Die zu importierende Ausführungsbeschreibung {0} konnte nicht zugeordnet werden.", ((tgPerfDescr)x84Item).PerfNo);
                            loadStatistics.AddWarning(text);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2041", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Ausführungsbeschreibung nicht zugeordnet", text);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (x84Item is tgRemark) {
                        // Remarks are matched in up to three stages: equal ID first, then a unique
                        // local remark sharing the incoming bidder complements, then the remark at
                        // the same ordinal position among remarks with complements.
                        bool found = false;
                        string remarkID = ((tgRemark)x84Item).ID;
                        // A null or empty ID skips the ID search, so a remark without an ID can
                        // only be matched through its bidder complements. This search iterates a
                        // fresh array copy from Items.
                        if (!string.IsNullOrEmpty(remarkID)) {
                            foreach (object item in this.Items)
                            {
                                if (item is tgRemark) {
                                    if (((tgRemark)item).ID == remarkID) {
                                        found = true;
                                        ((tgRemark)item).Merge((tgRemark)x84Item, loadStatistics);
                                        break;
                                    }
                                }
                            }
                        }
                        // If the incoming remark has no bidder complement,
                        // IdOfFirstBidderComplement returns null and the remark stays unmatched
                        // with no warning at all, because the warning below sits inside the BTENr
                        // check.
                        if (!found) {
                            string BTENr = ((tgRemark)x84Item).IdOfFirstBidderComplement();
                            if (BTENr != null) {
                                // Counts local remarks that contain the incoming remark's first
                                // complement ID and for which HasBidderComplements accepts the
                                // incoming remark's full ID list.
                                int count = 0; // Wenn es in der Datei keine weitere BTE gibt

                                foreach (object item in this.Items)
                                {
                                    if (item is tgRemark) {
                                        if (((tgRemark)item).HasBidderComplement(BTENr)) {
                                            if (((tgRemark)item).HasBidderComplements(((tgRemark)x84Item).IdsOfBidderComplements())) {
                                                count++;
                                            }
                                        }
                                    }
                                }
                                // Exactly one candidate: that remark gets the merge. For example,
                                // an incoming remark with complements {A, B} against local remarks
                                // R1 {A, B} and R2 {C} gives count 1, and R1 is merged.
                                if (count == 1) {  // dann einsetzen
                                    foreach (object item in this.Items)
                                    {
                                        if (item is tgRemark) {
                                            if (((tgRemark)item).HasBidderComplement(BTENr)) {
                                                if (((tgRemark)item).HasBidderComplements(((tgRemark)x84Item).IdsOfBidderComplements())) {
                                                    found = true;
                                                    ((tgRemark)item).Merge((tgRemark)x84Item, loadStatistics);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else { // wenn es mehrere gibt
                                    // Zero or several candidates. If the incoming remark has no
                                    // index yet (negative), the remarks with any bidder complement
                                    // are numbered 1, 2, 3 in document order, separately in each
                                    // list. Once indexes are set, later calls for other incoming
                                    // remarks reuse them instead of renumbering.
                                    if (((tgRemark)x84Item).IndexDuringMerge < 0) {
                                        int index = 1;
                                        foreach (object item in this.Items)
                                        {
                                            if (item is tgRemark) {
                                                if (((tgRemark)item).HasBidderComplement()) {
                                                    ((tgRemark)item).IndexDuringMerge = index;
                                                    index++;
                                                }
                                            }
                                        }
                                        // The counter restarts so the incoming list is numbered
                                        // from 1 on its own. The third local remark with
                                        // complements is thereby paired with the third incoming
                                        // one.
                                        index = 1;
                                        foreach (object item in x84.Items)
                                        {
                                            if (item is tgRemark) {
                                                if (((tgRemark)item).HasBidderComplement()) {
                                                    ((tgRemark)item).IndexDuringMerge = index;
                                                    index++;
                                                }
                                            }
                                        }
                                    }
                                    // A local remark is accepted only if it passes both complement
                                    // checks and also has the same ordinal index. With zero
                                    // candidates nothing can pass, so the warning below is raised.
                                    foreach (object item in this.itemsField)
                                    {
                                        if (item is tgRemark) {
                                            if (((tgRemark)item).HasBidderComplement(BTENr)) {
                                                if (((tgRemark)item).HasBidderComplements(((tgRemark)x84Item).IdsOfBidderComplements())) {
                                                    if (((tgRemark)item).IndexDuringMerge == ((tgRemark)x84Item).IndexDuringMerge) {
                                                        found = true;
                                                        ((tgRemark)item).Merge((tgRemark)x84Item, loadStatistics);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The W2042 warning names the first bidder complement ID and
                                // passes it as the second argument of tMessageSource, where
                                // position warnings pass the OZ as the first.
                                if (!found) {
                                    loadStatistics.AddWarning("Positionszuordnung");
                                    string text = string.Format("Der zu importierende Hinweistext mit der BTE Nr. {0} konnte nicht zugeordnet werden.", BTENr);
                                    loadStatistics.AddWarning(text);
                                    tMessageSource source = new tMessageSource(null, BTENr);
                                    FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2042", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Hinweistext nicht zugeordnet", text, source);
                                    loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges quantities only: incoming plain items are matched to local items by normalized
        /// OZ, as in Merge, and handed to tgItem.MergeQuantities. Markup items and performance
        /// descriptions are skipped on purpose, and remarks and other types fall through all
        /// branches. The same empty-list guard applies, and unmatched items produce W2043.
        /// </summary>
        public void MergeQuantities(tgItemlist x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            if (this.itemsField != null && x86.itemsField != null && itemsField.Count > 0 && x86.itemsField.Count > 0) {
                foreach (object x84Item in x86.itemsField)
                {
                    if (x84Item is tgItem) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgItem) {
                                if (((tgItem)item).HasOz(((tgItem)x84Item).GetNormalizedOz())) {
                                    found = true;
                                    ((tgItem)item).MergeQuantities((tgItem)x84Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            loadStatistics.AddWarning("Positionszuordnung");
                            string oz = ((tgItem)x84Item).GetOz();
                            string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(oz, null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2043", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "MergeQuantities(tgItemlist x86)", "Warning", "Position nicht zugeordnet", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }

                    }
                    else if (x84Item is tgMarkupItem) {

                    }
                    else if (x84Item is tgPerfDescr) {

                    }
                }
            }
        }

        /// <summary>
        /// Merges an order list into this one and, unlike Merge, lets unmatched children insert
        /// themselves through their own AddToX86 with this list as the target. Remarks are paired
        /// by position, not by key, and performance descriptions are ignored.
        /// </summary>
        public void MergeOrders(tgItemlist x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            if (this.itemsField != null && x86.itemsField != null && itemsField.Count > 0 && x86.itemsField.Count > 0) {
                foreach (object x86Item in x86.itemsField)
                {
                    if (x86Item is tgItem) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgItem) {
                                if (((tgItem)item).HasOz(((tgItem)x86Item).GetNormalizedOz())) {
                                    found = true;
                                    ((tgItem)item).MergeOrders((tgItem)x86Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            (x86Item as tgItem).AddToX86(loadStatistics, this);
                        }
                    }
                    else if (x86Item is tgMarkupItem) {
                        // An incoming markup item may match either a local markup item or a local
                        // plain item with the same raw OZ. Whichever comes first in the local list
                        // wins, and the plain-item case uses tgItem.MergeOrders overloaded for a
                        // markup item.
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgMarkupItem) {
                                if ((item as tgMarkupItem).HasOz((x86Item as tgMarkupItem).GetOz())) {
                                    found = true;
                                    (item as tgMarkupItem).MergeOrders(x86Item as tgMarkupItem, loadStatistics);
                                    break;
                                }
                            }
                            else if (item is tgItem) {
                                if ((item as tgItem).HasOz((x86Item as tgMarkupItem).GetOz())) {
                                    found = true;
                                    (item as tgItem).MergeOrders(x86Item as tgMarkupItem, loadStatistics);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            (x86Item as tgMarkupItem).AddToX86(loadStatistics, this);
                        }
                    }
                    else if (x86Item is tgPerfDescr) {
                    }
                    else if (x86Item is tgRemark) {
                        // Each incoming remark goes to the first local remark whose HasBeenTouched
                        // is false, with no ID or content compared. An incoming remark with no
                        // free local remark is dropped silently.
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgRemark) {
                                if ((item as tgRemark).HasBeenTouched == false) {
                                    found = true;
                                    (item as tgRemark).MergeOrders((tgRemark)x86Item, loadStatistics);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a list of copies of priced children: items with a specified non-zero Qty and
        /// markup items with a specified non-zero IT. Performance descriptions and remarks are left
        /// out. For example, items with Qty 5, Qty 0 and an unspecified Qty give a list holding
        /// only a copy of the first.
        /// </summary>
        public tgItemlist GetX86Bill() {
            tgItemlist tgItemlist = null;
            if (this.itemsField != null) {
                List<object> x84Items = new List<object>();
                foreach (object item in this.itemsField)
                {
                    if (item is tgItem) {
                        tgItem tgItem = item as tgItem;
                        // Both conditions are needed: QtySpecified false means Qty carries no
                        // value from the file, even if its field is non-zero.
                        if (tgItem.QtySpecified && tgItem.Qty != 0) {
                            x84Items.Add(new tgItem(tgItem));
                        }
                    }
                    else if (item is tgMarkupItem) {
                        tgMarkupItem tgMarkupItem = item as tgMarkupItem;
                        if (tgMarkupItem.ITSpecified && tgMarkupItem.IT != 0) {
                            x84Items.Add(new tgMarkupItem(tgMarkupItem));
                        }
                    }
                    else if (item is tgPerfDescr) {
                        // Position wird nicht in die x86 aufgenommen
                    }
                    else if (item is tgRemark) {
                        // Position wird nicht in die x86 aufgenommen
                    }
                    else {
                        // Reached for MastAgrItems as well as truly unknown types; this reports
                        // through StringHelper.ShowError, not through loadStatistics.
                        StringHelper.ShowError("Falsches Objekt in tgItemList", ErrorLevel.Error, ErrorAudience.Internal);
                    }
                }
                // Returns null rather than an empty list when nothing qualifies or the backing
                // list is null. Callers must check for null, unlike with Separate.
                if (x84Items.Count > 0) {
                    tgItemlist = new tgItemlist();
                    tgItemlist.itemsField = x84Items;
                }
            }
            return tgItemlist;
        }


        /// <summary>
        /// Builds a new list from each child's own Separate result, passing the reduced flag
        /// through. It always returns a non-null list, which is empty when the backing list is
        /// null.
        /// </summary>
        public tgItemlist Separate(bool reduced, FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            tgItemlist tgItemlist = new tgItemlist();
            if (this.itemsField != null) {
                List<object> x84Items = new List<object>();
                foreach (object item in this.itemsField)
                {
                    if (item is tgItem) {
                        // Item and markup item results are added without a null check, while
                        // performance description and remark results below are filtered for null.
                        x84Items.Add(((tgItem)item).Separate(reduced));
                    }
                    else if (item is tgMarkupItem) {
                        x84Items.Add(((tgMarkupItem)item).Separate(reduced));
                    }
                    else if (item is tgPerfDescr) {
                        // In reduced mode a performance description is produced by GetReducedX84,
                        // which also receives loadStatistics; otherwise its plain Separate is
                        // used.
                        if (reduced) {
                            object x84Item = ((tgPerfDescr)item).GetReducedX84(loadStatistics);
                            if (x84Item != null) {
                                x84Items.Add(x84Item);
                            }
                        }
                        else {
                            object x84Item = ((tgPerfDescr)item).Separate();
                            if (x84Item != null) {
                                x84Items.Add(x84Item);
                            }
                        }
                    }
                    else if (item is tgRemark) {
                        object x84Item = ((tgRemark)item).Separate(reduced);
                        if (x84Item != null) {
                            x84Items.Add(x84Item);
                        }
                    }
                    else if (item is tgMastAgrItems) {
                        // Hourly-wage item groups hold no tree or price state of their own and
                        // are taken over as they are.
                        x84Items.Add(item);
                    }
                    else {
                        // Unknown child types produce the W2044 warning in MessagesAward and are
                        // left out of the new list.
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2044", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Separate()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
                // Replaces the empty list the constructor created with the separated children,
                // which keep the original order.
                tgItemlist.itemsField = x84Items;
            }
            return tgItemlist;
        }

        /// <summary>
        /// The identifier of the first child that has one. The first plain item's normalized OZ is
        /// preferred; otherwise a second pass takes the first markup item's normalized OZ or the
        /// first performance description with a non-empty PerfNo, whichever comes first. It is null
        /// when Items is null.
        /// </summary>
        [XmlIgnore]
        public string IdOfFirstItem {
            get {
                string result = null;

                if (this.Items != null) {
                    foreach (object item in this.Items)
                    {
                        if (item is tgItem) {
                            result = ((tgItem)item).GetNormalizedOz();
                            break;
                        }
                    }
                    // The second pass also runs when the first item's normalized OZ is null, not
                    // only when the list holds no item.
                    if (result == null) {
                        foreach (object item in this.Items)
                        {
                            if (item is tgMarkupItem) {
                                result = ((tgMarkupItem)item).GetNormalizedOz();
                                break;
                            }
                            // An empty PerfNo is stored but does not stop the scan. In [PerfDescr
                            // "", MarkupItem] the markup item's OZ wins; with no later match the
                            // result stays "" rather than null.
                            if (item is tgPerfDescr) {
                                result = ((tgPerfDescr)item).PerfNo;
                                if (result != null && result.Length > 0) {
                                    break;
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// True if any item or markup item accepts sOZ through HasOz, or any performance
        /// description accepts it through HasPerfNo. A null sOZ asks the opposite question: it is
        /// true when the list has no identifiable child at all, as judged by IdOfFirstItem.
        /// </summary>
        public bool HasItemWithOz(string sOZ) {
            bool found = false;

            if (sOZ != null) {
                // A null inner list gives no match.
                foreach (object item in this.Items ?? new object[0])
                {
                    if (item is tgItem) {
                        if (((tgItem)item).HasOz(sOZ)) {
                            found = true;
                            break;
                        }
                    }
                    else if (item is tgMarkupItem) {
                        if (((tgMarkupItem)item).HasOz(sOZ)) {
                            found = true;
                            break;
                        }
                    }
                    else if (item is tgPerfDescr) {
                        if (((tgPerfDescr)item).HasPerfNo(sOZ)) {
                            found = true;
                            break;
                        }
                    }
                }
            } else {
                // This includes a null backing list, because IdOfFirstItem then returns null.
                if (this.IdOfFirstItem == null) {
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Reports every item and markup item as unassigned and returns how many were reported. For
        /// example, two items, one markup item and one remark give 3. Both kinds use the W2039 code
        /// and the "Merge(tgItemlist x84)" label from Merge.
        /// </summary>
        public int AddNotFoundWarnings(FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            int retVal = 0;

            // A null inner list gives no warnings.
            foreach (object item in this.Items ?? new object[0])
            {
                if (item is tgItem) {
                    retVal++;
                    string oz = ((tgItem)item).GetOz();
                    loadStatistics.AddWarning("Positionszuordnung");
                    string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                    loadStatistics.AddWarning(text);
                    tMessageSource source = new tMessageSource(oz, null);
                    FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2039", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Position nicht zugeordnet", text, source);
                    loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                }
                else if (item is tgMarkupItem) {
                    retVal++;
                    string oz = ((tgMarkupItem)item).GetOz();
                    loadStatistics.AddWarning("Positionszuordnung");
                    string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                    loadStatistics.AddWarning(text);
                    tMessageSource source = new tMessageSource(oz, null);
                    FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2039", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Position nicht zugeordnet", text, source);
                    loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                }
                else if (item is tgPerfDescr) {
                }
            }
            return retVal;
        }

        /// <summary>
        /// Passes the export order, statistics and target to each child's GetExcelExport. A child's
        /// exception becomes a warning whose text holds StringHelper.Message(ex, 3) and whose
        /// source is the child's OZ or ID. All messages go to MessagesAward.
        /// </summary>
        public void GetExcelExport(ExportOrder toExport, FenveLin.LoadStatistics.LoadStatistics loadStatistics, ExcelExportData export) {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).GetExcelExport(toExport, loadStatistics, export);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.GetExcelExport: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource((item as tgItem).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2045", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetExcelExport()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).GetExcelExport(toExport, loadStatistics, export);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgMarkupItem.GetExcelExport: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource((item as tgMarkupItem).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2046", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetExcelExport()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgPerfDescr) {
                        try {
                            (item as tgPerfDescr).GetExcelExport(toExport, loadStatistics, export);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgPerfDescr.GetExcelExport: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgPerfDescr)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2047", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetExcelExport()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgRemark) {
                        try {
                            (item as tgRemark).GetExcelExport(toExport, loadStatistics, export);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgRemark.GetExcelExport: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgRemark)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2048", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetExcelExport()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2049", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetExcelExport()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first item or markup item whose HasOz accepts oz, in list order. Performance
        /// descriptions and remarks are never returned, and the result is null for an empty list or
        /// no match.
        /// </summary>
        public ILineImporter GetObjectByOZ(string oz) {
            ILineImporter retVal = null;

            if (this.itemsField != null && this.itemsField.Count > 0) {
                foreach (object splitItem in this.Items)
                {
                    if (splitItem is tgItem) {
                        if (((tgItem)splitItem).HasOz(oz)) {
                            retVal = splitItem as tgItem;
                            break;
                        }
                    }
                    else if (splitItem is tgMarkupItem) {
                        if (((tgMarkupItem)splitItem).HasOz(oz)) {
                            retVal = splitItem as tgMarkupItem;
                            break;
                        }
                    }
                    else if (splitItem is tgPerfDescr) {
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Collects the remarks in list order into a new list, which may be empty but is never
        /// null. Every other child type is skipped.
        /// </summary>
        public List<ILineImporter> GetRemarks() {
            List<ILineImporter> remarks = new List<ILineImporter>();

            if (this.Items != null && this.Items.Count() > 0) {
                foreach (object parentItem in this.Items)
                {
                    if (parentItem is tgItem) {
                    }
                    else if (parentItem is tgMarkupItem) {
                    }
                    else if (parentItem is tgPerfDescr) {
                    }
                    else if (parentItem is tgRemark) {
                        remarks.Add(parentItem as tgRemark);
                    }
                }
            }
            return remarks;
        }

        /// <summary>
        /// Finds a remark by line.OzSubstituteID, but only after the leading position. While
        /// line.LeadingOz is set, remarks are not tested; the first item or markup item whose OZ
        /// matches clears LeadingOz, and later remarks are then searched. For [Remark R1, Item 01,
        /// Remark R2] with LeadingOz "01", R1 is skipped and R2 can be returned.
        /// </summary>
        public ILineImporter GetObjectByBidderComplementID(DA90ImportLine line) {
            ILineImporter retVal = null;

            if (this.itemsField != null && this.itemsField.Count > 0) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        if (line.LeadingOz != null) {
                            if ((item as tgItem).HasOz(line.LeadingOz)) {
                                // This changes the caller's line object, and LeadingOz stays null
                                // after the method returns, even if no remark matched afterwards.
                                line.LeadingOz = null;
                            }
                        }
                    }
                    else if (item is tgMarkupItem) {
                        if (line.LeadingOz != null) {
                            if ((item as tgMarkupItem).HasOz(line.LeadingOz)) {
                                line.LeadingOz = null;
                            }
                        }
                    }
                    else if (item is tgPerfDescr) {
                    }
                    else if (item is tgRemark) {
                        if (line.LeadingOz == null) {
                            if ((item as tgRemark).HasBidderComplement(line.OzSubstituteID)) {
                                retVal = item as tgRemark;
                                break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first performance description whose HasPerfNo accepts line.OzSubstituteID.
        /// The line is only read here, and the result is null when nothing matches.
        /// </summary>
        public ILineImporter GetObjectByPerfDescID(DA90ImportLine line) {
            ILineImporter retVal = null;

            if (this.itemsField != null && this.itemsField.Count > 0) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                    }
                    else if (item is tgMarkupItem) {
                    }
                    else if (item is tgPerfDescr) {
                        if ((item as tgPerfDescr).HasPerfNo(line.OzSubstituteID)) {
                            retVal = item as tgPerfDescr;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gives each item and markup item the list's OZ prefix pair and sums the integers their
        /// BuildOZ calls return. Performance descriptions and remarks contribute nothing. A child
        /// that throws adds 0 and is reported as W2050 or W2051, and any other type as W2052.
        /// </summary>
        public int BuildOZ(FenveLin.LoadStatistics.LoadStatistics loadStatistics, string ozPart, string normalizedOzPart) {
            int retVal = 0;

            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    // Every child starts from the same prefix pair of this list; nothing a sibling
                    // does carries over to the next child.
                    string itemOzPart = ozPart;
                    string normalizedItemOzPart = normalizedOzPart;
                    if (item is tgItem) {
                        try {
                            retVal += ((tgItem)item).BuildOZ(itemOzPart, normalizedItemOzPart);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.BuildOZ: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2050", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "BuildOZ()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            retVal += ((tgMarkupItem)item).BuildOZ(itemOzPart, normalizedItemOzPart);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgMarkupItem.BuildOZ: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgMarkupItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2051", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "BuildOZ()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgPerfDescr) {
                    }
                    else if (item is tgRemark) {
                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2052", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "BuildOZ()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes each child into the given export group node in list order. Exceptions turn into
        /// warnings, mostly in MessagesQuote, and unknown types go to MessagesAward. The
        /// markup-item warning is the only one here without a tMessageSource.
        /// </summary>
        public void GetD84Export(GAEB90ExportLVGruppeNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).GetD84Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.GetD84Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2053", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).GetD84Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgMarkupItem.GetD84Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2054", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Exception", text);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgPerfDescr) {
                        try {
                            (item as tgPerfDescr).GetD84Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgPerfDescr.GetD84Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgPerfDescr)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2055", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgRemark) {
                        try {
                            (item as tgRemark).GetD84Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgRemark.GetD84Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgRemark)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2056", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2057", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
            else {
                // Reached when the backing list is null, for instance after the GAEB90Node
                // constructor found no usable child. The W2058 warning records that the group had
                // nothing to export.
                loadStatistics.AddWarning("Kein Objekt");
                string text = "Kein Objekt in tgItemList";
                loadStatistics.AddWarning(text);
                FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2058", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetD84Export()", "Warning", "Kein Objekt", text);
                loadStatistics.MessagesQuote.AddWarning(loadStatisticsMessage);
            }
        }

        /// <summary>
        /// Converts plain items through tgItem.GetX31, passing the caller's warning string by
        /// reference so each item can change it. Null results and items that throw (logged to the
        /// file log) are skipped. The result is null when nothing was converted, otherwise a
        /// tgItemlistQD whose Item array keeps list order.
        /// </summary>
        public GaebXmlX31Data.tgItemlistQD GetX31(ref string warning) {
            GaebXmlX31Data.tgItemlistQD ret = null;
            if (this.Items != null) {
                List<GaebXmlX31Data.tgItemQD> retItems = new List<GaebXmlX31Data.tgItemQD>();
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            GaebXmlX31Data.tgItemQD retItem = ((tgItem)item).GetX31(ref warning);
                            if (retItem != null) {
                                retItems.Add(retItem);
                            }
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::GetX31()", ex);
                        }
                    }
                    else if (item is tgMarkupItem) {
                    }
                    else if (item is tgPerfDescr) {
                    }
                }

                if (retItems.Count > 0) {
                    ret = new GaebXmlX31Data.tgItemlistQD();

                    ret.Item = retItems.ToArray();
                }
            }
            return ret;
        }
        /// <summary>
        /// Merges an incoming tgItemlistQD: each incoming tgItemQD goes to the first local tgItem
        /// that accepts its normalized OZ. An unmatched item produces the W2059 warning in
        /// parentInfo.LoadStats. Incoming markup items and performance descriptions are ignored, as
        /// is everything when either side is null or empty.
        /// </summary>
        public void Merge(GaebXmlX31Data.tgItemlistQD x31, InfoClass parentInfo) {
            // this.Items builds a new array copy on each access, so this guard copies the list
            // twice before the loop starts.
            if (this.Items != null && x31.Item != null && this.Items.Length > 0 && x31.Item.Length > 0) {
                foreach (object x31Item in x31.Item)
                {
                    if (x31Item is GaebXmlX31Data.tgItemQD) {
                        bool found = false;
                        foreach (object item in this.itemsField)
                        {
                            if (item is tgItem) {
                                if (((tgItem)item).HasOz(((GaebXmlX31Data.tgItemQD)x31Item).GetNormalizedOz())) {
                                    found = true;
                                    ((tgItem)item).Merge((GaebXmlX31Data.tgItemQD)x31Item, parentInfo);
                                    break;
                                }
                            }
                        }
                        if (!found) {
                            string oz = ((GaebXmlX31Data.tgItemQD)x31Item).GetOz();
                            string text = string.Format("Die zu importierende Position {0} konnte nicht zugeordnet werden.", oz);
                            parentInfo.LoadStats.AddWarning("Positionszuordnung");
                            parentInfo.LoadStats.AddWarning(text);

                            tMessageSource source = new tMessageSource(oz, null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2059", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(GAEBXmlX31Data.tgItemlistQD x31)", "Warning", "Positionszuordnung", text, source);
                            parentInfo.LoadStats.MessagesQuote.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (x31Item is GaebXmlX31Data.tgMarkupItemQD) {

                    }
                    else if (x31Item is GaebXmlX31Data.tgPerfDescrQD) {
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as one plain item reports quantities. Other child types are not asked, and
        /// an item that throws is logged and counted as having none.
        /// </summary>
        public bool ContainsQuantities() {
            bool ret = false;
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            if (((tgItem)item).ContainsQuantities()) {
                                ret = true;
                                break;
                            }
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::ContainsQuantities()", ex);
                        }
                    }
                    else if (item is tgMarkupItem) {
                    }
                    else if (item is tgPerfDescr) {
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sums the counts returned by each plain item's ZeroQty. Markup items, performance
        /// descriptions and remarks add nothing, an exception becomes W2060, and unknown types
        /// become W2061.
        /// </summary>
        public int ZeroQty(FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            int ret = 0;
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            ret += ((tgItem)item).ZeroQty();
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.ZeroQty: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2060", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "ZeroQty()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {

                    }
                    else if (item is tgPerfDescr) {

                    }
                    else if (item is tgRemark) {

                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2061", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "ZeroQty()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sums the counts returned by ZeroPrices on all four known kinds. Only the plain-item call
        /// is wrapped: an exception from a markup item, performance description or remark leaves
        /// this method and skips the remaining children.
        /// </summary>
        public int ZeroPrices(FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            int ret = 0;
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            ret += (item as tgItem).ZeroPrices(loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.ZeroPrices: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource((item as tgItem).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2060", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "ZeroPrices()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        ret += (item as tgMarkupItem).ZeroPrices(loadStatistics);
                    }
                    else if (item is tgPerfDescr) {
                        ret += (item as tgPerfDescr).ZeroPrices(loadStatistics);
                    }
                    else if (item is tgRemark) {
                        ret += (item as tgRemark).ZeroPrices(loadStatistics);
                    }

                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2061", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "evtl eine BTE()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sums the counts returned by each plain item's BackupQty. An exception is only written to
        /// the file log, and unknown types are reported through StringHelper.ShowError.
        /// </summary>
        public int BackupQty() {
            int ret = 0;
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            ret += ((tgItem)item).BackupQty();
                        }
                        catch (System.Exception ex) {
                            ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgItemList::BackupQty()", ex);
                        }
                    }
                    else if (item is tgMarkupItem) {
                    }
                    else if (item is tgPerfDescr) {
                    }
                    else if (item is tgRemark) {
                    }
                    else {
                        StringHelper.ShowError("Falsches Objekt in tgItemList", ErrorLevel.Error, ErrorAudience.Internal);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a new list from each child's GetReducedXML result, keeping order and adding null
        /// results as they are. MastAgrItems are dropped, each one raising the W2244 warning. The
        /// result is never null; it is empty when Items is null.
        /// </summary>
        public tgItemlist GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics, InfoClass parentInfo) {
            tgItemlist tgItemlist = new GaebXmlData.tgItemlist();
            if (this.Items != null) {

                List<object> tgItems = new List<object>();
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        tgItems.Add((item as tgItem).GetReducedXML(loadStatistics, parentInfo));
                    }
                    else if (item is tgMarkupItem) {
                        tgItems.Add((item as tgMarkupItem).GetReducedXML(loadStatistics, parentInfo));
                    }
                    else if (item is tgPerfDescr) {
                        tgItems.Add((item as tgPerfDescr).GetReducedXML(loadStatistics, parentInfo));
                    }
                    else if (item is tgRemark) {
                        tgItems.Add((item as tgRemark).GetReducedXML(loadStatistics, parentInfo));
                    }
                    else if (item is tgMastAgrItems) {
                        // in reduzierter Form werden die Stundenlohnpositionen nicht übernommen.

                        string text2 = string.Format("Für die Weiterverabeitung in SAP wurde eine Stundenlohnposition in {0} in eine Normalposition gewandelt", parentInfo.OZ);
                        // The plain warning goes to parentInfo.LoadStats while the structured
                        // message below goes to the loadStatistics argument. Both OZ and ID for
                        // the source are taken from parentInfo, because the dropped child has no
                        // identifier of its own here.
                        parentInfo.LoadStats.AddWarning(text2);
                        tMessageSource source = new tMessageSource(parentInfo.OZ, parentInfo.ID);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2244", "GaebXmlData", "GaebXmlData.tgItemList", "GetReducedXml()", "Warning", "Stundenlohnposition umgewandelt", text2, source);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        // Unknown types are reported with the parent group's OZ and ID as the
                        // W2062 source and are not added to the reduced list.
                        tMessageSource source = new tMessageSource(parentInfo.OZ, parentInfo.ID);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2062", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetReducedXML()", "Warning", "Falsches Objekt", text, source);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
                tgItemlist.itemsField = tgItems;
            }
            return tgItemlist;
        }

        /// <summary>
        /// Writes each child into a GAEB 90 group node. Items and markup items get GetGAEB90Export
        /// with the ExportHelper, while performance descriptions and remarks go through
        /// GetD83Export, which takes no helper. Exceptions and unknown types become warnings in
        /// MessagesAward.
        /// </summary>
        public void GetGAEB90Export(GAEB90ExportLVGruppeNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics, ExportHelper ExportHelper) {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).GetGAEB90Export(parent, loadStatistics, ExportHelper);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgItem.GetGAEB90Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2063", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).GetGAEB90Export(parent, loadStatistics, ExportHelper);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgMarkupItem.GetGAEB90Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(((tgMarkupItem)item).GetOz(), null);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2064", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgPerfDescr) {
                        try {
                            (item as tgPerfDescr).GetD83Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgPerfDescr.GetGAEB90Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgPerfDescr)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2065", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else if (item is tgRemark) {
                        try {
                            (item as tgRemark).GetD83Export(parent, loadStatistics);
                        }
                        catch (System.Exception ex) {
                            loadStatistics.AddWarning("Exception");
                            string text = string.Format("Exception in tgRemark.GetGAEB90Export: {0}", StringHelper.Message(ex, 3));
                            loadStatistics.AddWarning(text);
                            tMessageSource source = new tMessageSource(null, ((tgRemark)item).ID);
                            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2066", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Exception", text, source);
                            loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                        }
                    }
                    else {
                        loadStatistics.AddWarning("Falsches Objekt");
                        string text = "Falsches Objekt in tgItemList";
                        loadStatistics.AddWarning(text);
                        FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2067", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Falsches Objekt", text);
                        loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
                    }
                }
            }
            else {
                // Null backing list: W2068 is logged under the heading "Kein Objekt", with the
                // same text as the unknown-type case.
                loadStatistics.AddWarning("Kein Objekt");
                string text = "Falsches Objekt in tgItemList";
                loadStatistics.AddWarning(text);
                FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("W2068", "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "GetGAEB90Export()", "Warning", "Kein Objekt", text);
                loadStatistics.MessagesAward.AddWarning(loadStatisticsMessage);
            }
        }

        /// <summary>
        /// Asks every item, markup item, performance description and remark for a new ID. Nothing
        /// is caught here, so an exception stops the loop and later children keep their old IDs;
        /// MastAgrItems are not touched.
        /// </summary>
        public void SetNewIds() {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        (item as tgItem).SetNewId();
                    }
                    else if (item is tgMarkupItem) {
                        (item as tgMarkupItem).SetNewId();
                    }
                    else if (item is tgPerfDescr) {
                        (item as tgPerfDescr).SetNewId();
                    }
                    else if (item is tgRemark) {
                        (item as tgRemark).SetNewId();
                    }
                }
            }
        }

        /// <summary>
        /// Passes MarkItemsAsUntouched to items, markup items and remarks. Any exception is
        /// swallowed without a log entry, and performance descriptions are skipped.
        /// </summary>
        public void MarkItemsAsUntouched() {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).MarkItemsAsUntouched();
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).MarkItemsAsUntouched();
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgPerfDescr) {
                    }
                    else if (item is tgRemark) {
                        try {
                            (item as tgRemark).MarkItemsAsUntouched();
                        }
                        catch (System.Exception) {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marks each item and markup item as not applicable through MarkItemAsNotAppl. Failures
        /// are swallowed silently, and the other child types stay unchanged.
        /// </summary>
        public void MarkItemsAsNotAppl() {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).MarkItemAsNotAppl();
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).MarkItemAsNotAppl();
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgPerfDescr) {
                    }
                }
            }
        }
        /// <summary>
        /// Appends this whole list object (the same instance, not a copy) to the body's ItemsList,
        /// then marks its items and markup items as not applicable. It also records info I3028 in
        /// MessagesQuote, whose text says a part of the bill of quantities was missing from the
        /// change order and was marked as deleted.
        /// </summary>
        public void AddToX86(FenveLin.LoadStatistics.LoadStatistics loadStatistics, tgBoQBody body) {
            body.ItemsList.Add(this);
            MarkItemsAsNotAppl();
            string text = "Ein LV Teil ist im Änderungsauftrag nicht enthalten und wurde als gelöscht markiert.";
            loadStatistics.AddInfo("Auftrag aktualisieren", text);
            FenveLin.LoadStatistics.tMessage loadStatisticsMessage = new FenveLin.LoadStatistics.tMessage("I3028", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "MergeOrders()", "Info", "Auftrag aktualisieren", text);
            loadStatistics.MessagesQuote.AddInfo(loadStatisticsMessage);
        }

        /// <summary>
        /// Passes the warning request to items and markup items so they can report themselves;
        /// exceptions are swallowed without logging.
        /// </summary>
        public void UntouchedItemsWarning(FenveLin.LoadStatistics.LoadStatistics loadStatistics) {
            if (this.Items != null) {
                foreach (object item in this.Items)
                {
                    if (item is tgItem) {
                        try {
                            (item as tgItem).UntouchedItemsWarning(loadStatistics);
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgMarkupItem) {
                        try {
                            (item as tgMarkupItem).UntouchedItemsWarning(loadStatistics);
                        }
                        catch (System.Exception) {

                        }
                    }
                    else if (item is tgPerfDescr) {
                    }
                }
            }
        }

        /// <summary>
        /// XmlSerializer maps the element names Item, MarkupItem, PerfDescr, Remark and
        /// MastAgrItems to their types and keeps document order in the single array. Writing into
        /// the returned array has no effect on the list, because the getter copies it each time.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Item", typeof(tgItem))]
        [System.Xml.Serialization.XmlElementAttribute("MarkupItem", typeof(tgMarkupItem))]
        [System.Xml.Serialization.XmlElementAttribute("PerfDescr", typeof(tgPerfDescr))]
        [System.Xml.Serialization.XmlElementAttribute("Remark", typeof(tgRemark))]
        [System.Xml.Serialization.XmlElementAttribute("MastAgrItems", typeof(tgMastAgrItems))]
        public object[] Items {
            get {
                if (this.itemsField != null) {
                    // A new array on every read. Loops over Items iterate a snapshot, while loops
                    // over itemsField see the live list.
                    return this.itemsField.ToArray();
                }
                return null;
            }
            set {
                if (value != null) {
                    // Appends instead of replacing: assigning twice keeps both batches.
                    // Deserialization assigns the collected array through this setter, which adds
                    // it to the empty list from the default constructor.
                    this.itemsField.AddRange(value);
                }
            }
        }

        /// <summary>
        /// The live backing list, or null. Unlike Items, changes made through it change this list
        /// directly.
        /// </summary>
        [XmlIgnore]
        public List<object> ItemsList {
            get {
                return this.itemsField;
            }
        }

        /// <summary>
        /// The empty list lets the Items setter and the merge guards work on a fresh instance.
        /// XmlSerializer also needs this parameterless constructor.
        /// </summary>
        public tgItemlist() {
            this.itemsField = new List<object>();
        }

        /// <summary>
        /// Builds the list from the direct children of a GAEB 90 node by node type. Remarks and
        /// performance descriptions are built only if their node is not already Consumed. Normal
        /// descriptions become markup items or plain items, and leading and sub descriptions become
        /// plain items when they have children. Structural nodes (BeginnLV, EndeLV, Lohnaenderung,
        /// Los, Losgruppe, LVGruppe, Zeile) and any unlisted type are skipped.
        /// </summary>
        public tgItemlist(GAEBBuildInfo buildInfo, GAEB90Node node, FenveLin.LoadStatistics.LoadStatistics loadStatistics) : this() {
            List<object> items = new List<object>();
            foreach (GAEB90Node child in node.Children)
            {
                switch (child.Type) {
                    case TNode.BeginnLV:
                        break;
                    case TNode.EndeLV:
                        break;
                    case TNode.Hinweistext:
                        if (!child.Consumed) {
                            tgRemark remark = new tgRemark(child, loadStatistics);
                            if (remark != null) {
                                items.Add(remark);
                            }
                        }
                        break;
                    // A plain normal description becomes a tgItem even when it has no children,
                    // unlike the repeated variant further down, which requires children.
                    case TNode.Normalbeschreibung:
                    {
                        bool markup = false;
                        object obj = null;
                        if (child.Children != null && child.Children.Count > 0) {
                            GAEB90Node markupnode = child.Children[0];
                            // The node is a markup item only when its first child has LineType
                            // "21" and that child's MarkupMark() returns "Z"; every other case
                            // builds a plain tgItem.
                            if (markupnode.LineType == "21") {
                                markup = markupnode.MarkupMark() == "Z";
                            }
                        }
                        if (markup) {
                            obj = new tgMarkupItem(buildInfo, child, loadStatistics);
                        } else {
                            obj = new tgItem(buildInfo, child, loadStatistics);
                        }
                        if (obj != null) {
                            items.Add(obj);
                        }
                    }
                        break;
                    case TNode.Lohnaenderung:
                        break;
                    case TNode.LeitUndUnterbeschreibung:
                    case TNode.LeitUndUnterbeschreibungAusfuehr:
                    case TNode.LeitUndUnterbeschreibungWiederh:
                    {
                        object item = null;
                        // The leading and sub description variants, including the execution and
                        // repeat forms, are built only when the node has children; a childless
                        // node adds nothing.
                        if (child.Children != null && child.Children.Count > 0) {
                            item = new tgItem(buildInfo, child, loadStatistics);
                        }
                        if (item != null) {
                            items.Add(item);
                        }
                    }
                        break;
                    case TNode.Los:
                        break;
                    case TNode.Losgruppe:
                        break;                    
                    case TNode.NormalbeschreibungWiederh:
                    {
                        object item = null;
                        // Without children the repeated description is skipped entirely; with
                        // children the same first-child markup test as above decides between
                        // tgMarkupItem and tgItem.
                        if (child.Children != null && child.Children.Count > 0) {
                            bool markup = false;
                            GAEB90Node markupnode = child.Children[0];
                            if (markupnode.LineType == "21") {
                                markup = markupnode.MarkupMark() == "Z";
                            }
                            if (markup) {
                                item = new tgMarkupItem(buildInfo, child, loadStatistics);
                            } else {
                                item = new tgItem(buildInfo, child, loadStatistics);
                            }
                        }
                        if (item != null) {
                            items.Add(item);
                        }
                    }
                        break;
                    case TNode.LVGruppe:
                        break;
                    case TNode.Zeile:
                        break;
                    case TNode.Ausfuehrungsbeschreibung:
                        if (!child.Consumed) {
                            tgPerfDescr perfDescr = new tgPerfDescr(child, loadStatistics);
                            if (perfDescr != null) {
                                items.Add(perfDescr);
                            }
                        }
                        break;
                }
            }
            // If no child was built, the list is set to null rather than left empty, so Items
            // returns null and the export methods raise their "Kein Objekt" warnings.
            if (items != null && items.Count > 0) {
                this.itemsField = items;
            } else {
                this.itemsField = null;
            }
        }
    }
}

#pragma warning restore 1591
