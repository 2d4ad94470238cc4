using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GaebXmlData
{
    /// <summary>
    /// Most methods iterate Items, and every read of Items hands out a fresh array copy of
    /// itemsField; MergeOrders and the ItemsList property work on the live list instead.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgBoQBody : IXml2TreeEx, ILineImporter
    {
        
        /// <summary>
        /// Backing list for Items, in document order. The default constructor creates it empty. The
        /// GAEB 90 constructors set it to null when they found no content, and every method then
        /// treats the body as having nothing to process.
        /// </summary>
        private System.Collections.Generic.List<object> itemsField;
        
        /// <summary>
        /// Runs parallel to itemsField: entry k names the XML element used for item k. Every
        /// builder in this class appends to both lists in the same step so that they keep the same
        /// length, which the XmlChoiceIdentifier on Items depends on.
        /// </summary>
        private System.Collections.Generic.List<ItemsChoiceType5> itemsElementNameField;

        /// <summary>
        /// Adds this body's children under treeNode in list order, in three passes. The first pass
        /// classifies each item as remark or other, the second marks the runs of remarks at either
        /// end, and the third emits the nodes. With bTrailerExtra the trailing run is held back for
        /// UpdateTreeTrailer. With bMarkHeader the leading run becomes Preface nodes, and all other
        /// remarks become StructureRemark. Example: [Remark, Remark, Ctgy, Remark] with both flags
        /// gives Preface, Preface, then the category's subtree, and the last remark is skipped.
        /// </summary>
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo, bool bTrailerExtra, bool bMarkHeader)
        {
            if (this.Items != null)
            {
                // Items is read several times here and each read copies the list, so these arrays
                // are sized from the list as it stands when the method starts.
                mytype[] types = new mytype[this.Items.Length];

                bool[] arrExtra = new bool[this.Items.Length];
                bool[] arrMarkHeader = new bool[this.Items.Length];

                int i = 0;
                // One flag is set on finding a category and the other on finding an item list. If
                // both end up set, the mixed-content warning below is written.
                bool bChildOfLV = false, bChildOfPos = false;
                foreach (object tmp in this.Items)
                {
                    arrExtra[i] = false;
                    arrMarkHeader[i] = false;
                    if (tmp is tgBoQCtgy) { types[i] = mytype.other; bChildOfLV = true; }
                    else if (tmp is tgItemlist) { types[i] = mytype.other; bChildOfPos = true; }
                    else if (tmp is tgPerfDescr) { types[i] = mytype.other; }
                    else if (tmp is tgRemark) { types[i] = mytype.remark; }
                    else
                    {
                        types[i] = mytype.other;
                        // An unknown object is classified as other, so it ends a header or trailer
                        // run just as a category would. It is also skipped when the nodes are
                        // emitted.
                        parentInfo.LoadStats.AddWarning("Falsches Objekt in BoQBody");
                    }
                    i++;
                }
                // A body that holds categories and item lists side by side is still processed in
                // full. The warning text goes to the general list, and a coded message goes to
                // MessagesAward.
                if (bChildOfLV && bChildOfPos)
                {
                    string warning_str = "Ein LV-Teil (<BoQBody>) darf entweder Gliederungen oder Positionen enthalten, aber nicht beides. Bei der Weiterverarbeitung z.B. in Kalkulationsprogrammen kann dies zu Problemen führen";
                    FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage(
                    "W2233", "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "UpdateTree", "Warning", "Falsche Objektkombination in BoQBody", warning_str);
                    parentInfo.LoadStats.AddWarning(warning_str);
                    parentInfo.LoadStats.MessagesAward.AddWarning(message);
                }
                if (bTrailerExtra)
                {
                    // Walks back from the last item and marks remarks until the first non-remark,
                    // so only a contiguous tail is marked. If the last item is not a remark,
                    // nothing is marked. If every item is a remark, all are marked and this call
                    // emits nothing.
                    for (int j = arrExtra.Length - 1; j > -1; j--)
                    {
                        if (types[j] != mytype.remark)
                            break;
                        arrExtra[j] = true;
                    }
                }
                if (bMarkHeader)
                {
                    // Does the same scan from the front and marks the leading run of remarks. When
                    // all items are remarks they are in both runs, and the trailer mark takes
                    // precedence because emission stops at the first item it reaches.
                    for (int j = 0; j < arrMarkHeader.Length; j++)
                    {
                        if (types[j] != mytype.remark)
                            break;
                        arrMarkHeader[j] = true;
                    }
                }

                i = 0;
                foreach (Object tmp in this.Items)
                {
                    // The trailer marks form a suffix, so stopping at the first marked entry skips
                    // exactly the trailing remarks that were held back.
                    if (arrExtra[i])
                        break;
                    if (tmp is tgBoQCtgy)
                    {
                        // At level 1 the category is called with its first flag true and then with
                        // UpdateTreeTrailer, so its trailing content follows right after it. At
                        // other levels both flags are false and no separate trailer call is made.
                        if (treeNode.Level == 1)
                        {
                            ((tgBoQCtgy)tmp).UpdateTree(treeNode, parentInfo, true, false);
                            ((tgBoQCtgy)tmp).UpdateTreeTrailer(treeNode, parentInfo);
                        }
                        else
                            ((tgBoQCtgy)tmp).UpdateTree(treeNode, parentInfo, false, false);
                    }
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).UpdateTree(treeNode, parentInfo);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).UpdateTree(treeNode, parentInfo);
                    else if (tmp is tgRemark)
                    {
                        // Each remark gets its own InfoClass built from parentInfo, so the element
                        // type chosen here is set on that object and not on parentInfo itself.
                        FenveLin.InfoClass ic = new FenveLin.InfoClass(parentInfo);
                        if (arrMarkHeader[i])
                            ic.ElementType = FenveLin.DataElementType.Preface;
                        else
                            ic.ElementType = FenveLin.DataElementType.StructureRemark;
                        ((tgRemark)tmp).UpdateTree(treeNode, ic);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Returns one lot descriptor per direct child category, in list order, by casting each
        /// tgBoQCtgy to tGaebLot. Nested categories are not visited. An empty or null body yields
        /// an empty list, never null.
        /// </summary>
        public List<FenveLin.LoadStatistics.tGaebLot> GetLotDescriptors()
        {
            List<FenveLin.LoadStatistics.tGaebLot> res = new List<FenveLin.LoadStatistics.tGaebLot>();
            if (this.Items != null)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp != null && tmp is tgBoQCtgy)
                    {
                        res.Add((FenveLin.LoadStatistics.tGaebLot)(tgBoQCtgy)tmp);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Completes the split that UpdateTree makes when bTrailerExtra is set. It repeats the
        /// classification, marks the trailing run of remarks the same way, and adds only those
        /// remarks, each as a Trailer element. Example: [Ctgy, Remark, Remark] adds both remarks,
        /// while [Remark, Ctgy] adds nothing.
        /// </summary>
        public void UpdateTreeTrailer(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
            if (this.Items != null)
            {
                mytype[] types = new mytype[this.Items.Length];

                bool[] arrExtra = new bool[this.Items.Length];

                //Find out where trailers start
                int i = 0;
                foreach (object tmp in this.Items)
                {
                    arrExtra[i] = false;
                    if (tmp is tgBoQCtgy) { types[i] = mytype.other; }
                    else if (tmp is tgItemlist) { types[i] = mytype.other; }
                    else if (tmp is tgPerfDescr) { types[i] = mytype.other; }
                    else if (tmp is tgRemark) { types[i] = mytype.remark; }
                    else
                    {
                        types[i] = mytype.other;
                        // As in UpdateTree, an unknown object counts as other and so ends the
                        // trailer run.
                        parentInfo.LoadStats.AddWarning("Falsches Objekt in BoQBody");
                    }
                    i++;
                }
                for (int j = arrExtra.Length - 1; j > -1; j--)
                {
                    if (types[j] != mytype.remark)
                        break;
                    arrExtra[j] = true;
                }

                i = 0;
                foreach (Object tmp in this.Items)
                {
                    // The index is advanced inside the test itself, so it moves on for every item
                    // whether or not that item is emitted.
                    if (arrExtra[i++])
                    {
                        if (tmp is tgBoQCtgy)
                            ((tgBoQCtgy)tmp).UpdateTree(treeNode, parentInfo, false, false);
                        else if (tmp is tgItemlist)
                            ((tgItemlist)tmp).UpdateTree(treeNode, parentInfo);
                        else if (tmp is tgPerfDescr)
                            ((tgPerfDescr)tmp).UpdateTree(treeNode, parentInfo);
                        else if (tmp is tgRemark)
                        {
                            var ic = new FenveLin.InfoClass(parentInfo);
                            ic.ElementType = FenveLin.DataElementType.Trailer;
                            ((tgRemark)tmp).UpdateTree(treeNode, ic);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty and its last entry is a tgRemark. That is
        /// exactly the case in which UpdateTreeTrailer has at least one remark to add.
        /// </summary>
        public bool HasTrailer()
        {
            var hasTrailer = false;
            if (this.Items != null)
            {
                mytype[] types = new mytype[this.Items.Length];
                //Find out where trailers start
                var count = 0;
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy) { types[count] = mytype.other; }
                    else if (tmp is tgItemlist) { types[count] = mytype.other; }
                    else if (tmp is tgPerfDescr) { types[count] = mytype.other; }
                    else if (tmp is tgRemark) { types[count] = mytype.remark; }
                    else
                    {
                        types[count] = mytype.other;
                    }
                    count++;
                }
                if (types.Length > 0 && types[types.Length - 1] == mytype.remark)
                {
                    hasTrailer = true;
                }
            }
            return hasTrailer;
        }

        /// <summary>
        /// Merges the children of body x84 into this body. Nothing is added to this list: matched
        /// children are merged in place, and unmatched ones produce warnings, except remarks. If
        /// either body has no items, the call does nothing. Categories match the first existing
        /// category whose ContainsOz accepts the incoming OZ and LotNo. Item lists match the list
        /// that holds the incoming first item's OZ, performance descriptions match on equal PerfNo,
        /// and remarks match by ID or bidder complements. In every case the first match wins.
        /// </summary>
        public void Merge(tgBoQBody x84, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (x84.Items != null && this.Items != null)
            {
                foreach (Object tmp in x84.Items)
                {
                    tgBoQCtgy tmpCtgy = tmp as tgBoQCtgy;
                    if (tmpCtgy != null)
                    {
                        //Find existent Lot for tmpCtgy
                        bool found = false;
                        foreach (Object existent in this.Items)
                        {
                            tgBoQCtgy existentCtgy = existent as tgBoQCtgy;
                            // The search follows list order, so when several existing categories
                            // accept the OZ, the earliest one receives the merge.
                            if (existentCtgy != null && existentCtgy.ContainsOz(tmpCtgy.GetOz(), tmpCtgy.LotNo))
                            {
                                found = true;
                                existentCtgy.Merge(tmpCtgy, loadStatistics);
                                break;
                            }
                        }
                        if (!found)
                        {
                            // For an unmatched category, a general assignment note and the
                            // detailed text are logged, and a message with the category's OZ as
                            // its source goes to MessagesQuote.
                            loadStatistics.AddWarning("Positionszuordnung");
                            string ozDetail = tmpCtgy.GetOz();
                            string warning_str = string.Format("Die zu importierende Gliederung {0} konnte nicht zugeordnet werden.", ozDetail);
                            loadStatistics.AddWarning(warning_str);
                            var source = new FenveLin.LoadStatistics.tMessageSource(ozDetail);
                            FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2039", 
                                "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "Merge(tgBoQBody x84)", "Warning", "Gliederung nicht zugeordnet", warning_str, source);
                            loadStatistics.MessagesQuote.AddWarning(message);
                        }
                    }
                    else
                    {
                        tgItemlist tmpItemlist = tmp as tgItemlist;
                        if (tmpItemlist != null)
                        {
                            //Find existent ItemList/Lot for tmpItemlist
                            bool found = false;
                            // An incoming item list is located only by the OZ of its first item.
                            // When that id is null, the warning below is never written, whatever
                            // the search found.
                            string ozDetail = tmpItemlist.IdOfFirstItem;
                            foreach (Object existent in this.Items)
                            {
                                tgItemlist existentItemlist = existent as tgItemlist;
                                if (existentItemlist != null && existentItemlist.HasItemWithOz(ozDetail))
                                {
                                    found = true;
                                    existentItemlist.Merge(tmpItemlist, loadStatistics);
                                    break;
                                }
                            }
                            // The general warning appears only when the list was not placed, its
                            // first-item id is not null, and AddNotFoundWarnings returned zero.
                            // Because of short-circuiting, AddNotFoundWarnings runs only for an
                            // unplaced list with an id. A non-zero return from it suppresses this
                            // general line.
                            if (!found && ozDetail != null && tmpItemlist.AddNotFoundWarnings(loadStatistics)==0)
                            {
                                loadStatistics.AddWarning("Positionszuordnung");
                                string warning_str = "Eine zu importierende itemList konnte nicht zugeordnet werden.";
                                loadStatistics.AddWarning(warning_str);
                                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W0000", 
                                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "Merge(tgBoQBody x84)", "Warning", "ItemList nicht zugeordnet", warning_str);
                                loadStatistics.MessagesQuote.AddWarning(message);
                            }
                        }
                        else
                        {
                            tgPerfDescr tmpPerfDesc = tmp as tgPerfDescr;
                            if (tmpPerfDesc != null)
                            {
                                //Find existent Lot/Position for tmpPerfDesc
                                bool found = false;
                                foreach (Object existent in this.Items)
                                {
                                    tgPerfDescr existentPerfDesc = existent as tgPerfDescr;
                                    // The first existing description whose PerfNo equals the
                                    // incoming PerfNo under == receives the merge. Other kinds of
                                    // item are never compared here.
                                    if (existentPerfDesc != null && existentPerfDesc.PerfNo == tmpPerfDesc.PerfNo)
                                    {
                                        found = true;
                                        existentPerfDesc.Merge(tmpPerfDesc, loadStatistics);
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    loadStatistics.AddWarning("Positionszuordnung");
                                    string ozDetail = tmpPerfDesc.PerfNo;
                                    string warning_str = string.Format("Die zu importierende Ausführungsbeschreibung {0} konnte nicht zugeordnet werden.", ozDetail);
                                    loadStatistics.AddWarning(warning_str);
                                    var source = new FenveLin.LoadStatistics.tMessageSource(ozDetail);
                                    FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2039", 
                                        "GAEB_DA_XML.Convert", "GaebXmlData.tgItemlist", "Merge(tgItemlist x84)", "Warning", "Position nicht zugeordnet", warning_str, source);
                                    loadStatistics.MessagesQuote.AddWarning(message);
                                }
                            }
                            else
                            {
                                tgRemark tmpRemark = tmp as tgRemark;
                                if (tmpRemark != null)
                                {
                                    var merged = false;
                                    // Pairing a remark can take up to three stages: an equal
                                    // non-empty ID, then a single bidder-complement candidate,
                                    // then pairing by position among remarks that have bidder
                                    // complements. A remark that matches at no stage is dropped
                                    // without any warning.
                                    var tmpID = tmpRemark.ID;
                                    /// try to merge at first by ID
                                    if (!string.IsNullOrEmpty(tmpID))
                                    {
                                        foreach (Object existent in this.Items)
                                        {
                                            var existing = existent as tgRemark;
                                            if (existing != null && existing.ID == tmpID)
                                            {
                                                merged = true;
                                                existing.Merge(tmpRemark, loadStatistics);
                                                break;
                                            }
                                        }
                                    }
                                    if (!merged)
                                    {
                                        /// if it not works try to merge by bidder complement
                                        var tmpBcId = tmpRemark.IdOfFirstBidderComplement();
                                        // A remark whose first bidder complement id is null stops
                                        // here and is not merged.
                                        if (tmpBcId != null)
                                        {
                                            // Counts the existing remarks that contain the
                                            // incoming first bidder complement and also pass
                                            // HasBidderComplements for the incoming remark's full
                                            // set of ids. When exactly one remark qualifies, the
                                            // incoming remark merges into it directly.
                                            var hits = 0;
                                            /// if only one bidder complement with this id, merge it
                                            foreach (Object existent in this.Items)
                                            {
                                                var existing = existent as tgRemark;
                                                if (existing != null && existing.HasBidderComplement(tmpBcId) && existing.HasBidderComplements(tmpRemark.IdsOfBidderComplements()))
                                                    hits++;
                                            }
                                            if (hits == 1)
                                            {
                                                foreach (Object existent in this.Items)
                                                {
                                                    var existing = existent as tgRemark;
                                                    if (existing != null && existing.HasBidderComplement(tmpBcId) && existing.HasBidderComplements(tmpRemark.IdsOfBidderComplements()))
                                                    {
                                                        merged = true;
                                                        existing.Merge(tmpRemark, loadStatistics);
                                                        break;
                                                    }
                                                }
                                            }
                                            /// if there are many bidder complement with the same id, merge them by index from left to right
                                            /// but only once
                                            else
                                            {
                                                // With zero or several candidates, remarks are
                                                // paired by position. The first time this point is
                                                // reached, every remark with a bidder complement in
                                                // this body and in x84 is numbered from 1 in list
                                                // order. Remarks numbered in that pass no longer
                                                // have a negative IndexDuringMerge, so later
                                                // incoming remarks reuse the numbering. Example:
                                                // existing A and B and incoming A2 and B2, all with
                                                // the same complement id, are numbered 1, 2 and 1,
                                                // 2, so A2 merges into A and B2 into B.
                                                if (tmpRemark.IndexDuringMerge < 0)
                                                {
                                                    var i = 1;
                                                    foreach (Object existent in this.Items)
                                                        if (existent is tgRemark && ((tgRemark)existent).HasBidderComplement())
                                                            ((tgRemark)existent).IndexDuringMerge = i++;
                                                    i = 1;
                                                    // x84.Items is numbered with its own counter
                                                    // starting at 1, so incoming and existing remarks
                                                    // share the same scale.
                                                    foreach (Object tmp_ in x84.Items)
                                                        if (tmp_ is tgRemark && ((tgRemark)tmp_).HasBidderComplement())
                                                            ((tgRemark)tmp_).IndexDuringMerge = i++;
                                                }
                                                // The positional match still requires the same
                                                // complement conditions as above, so with zero
                                                // candidates nothing is merged here, even after
                                                // numbering.
                                                foreach (Object existent in this.Items)
                                                    if (existent is tgRemark && ((tgRemark)existent).HasBidderComplement(tmpBcId) && ((tgRemark)existent).HasBidderComplements(tmpRemark.IdsOfBidderComplements()) && ((tgRemark)existent).IndexDuringMerge == tmpRemark.IndexDuringMerge)
                                                    {
                                                        merged = true;
                                                        ((tgRemark)existent).Merge(tmpRemark, loadStatistics);
                                                        break;
                                                    }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges quantities only. Categories and item lists are paired by the same rules as in
        /// Merge and merged through their MergeQuantities. Performance descriptions and remarks are
        /// ignored, and unmatched children are skipped without any warning.
        /// </summary>
        public void MergeQuantities(tgBoQBody x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (x86.Items != null && this.Items != null)
            {
                foreach (Object tmp in x86.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        //Find existent Lot for tmpCtgy
                        foreach (Object existent in this.Items)
                        {
                            if (existent is tgBoQCtgy && ((tgBoQCtgy)existent).ContainsOz(((tgBoQCtgy)tmp).GetOz(), ((tgBoQCtgy)tmp).LotNo))
                            {
                                ((tgBoQCtgy)existent).MergeQuantities((tgBoQCtgy)tmp, loadStatistics);
                                break;
                            }
                        }
                    }
                    else if (tmp is tgItemlist)
                    {
                        //Find existent Lot/ItemList for tmpCtgy
                        string ozDetail = ((tgItemlist)tmp).IdOfFirstItem;
                        foreach (Object existent in this.Items)
                        {
                            if (existent is tgItemlist && ((tgItemlist)existent).HasItemWithOz(ozDetail))
                            {
                                ((tgItemlist)existent).MergeQuantities((tgItemlist)tmp, loadStatistics);
                                break;
                            }
                        }
                    }
                    else if (tmp is tgPerfDescr)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Merges orders. It works on the live itemsField lists of both bodies rather than on
        /// copies. Categories and item lists are paired as in Merge, and an unmatched one is handed
        /// to its own AddToX86 together with this body instead of raising a warning. Remarks are
        /// paired by state, not by id: each incoming remark goes to the first existing remark whose
        /// HasBeenTouched is false. Performance descriptions are ignored.
        /// </summary>
        public void MergeOrders(tgBoQBody x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            // Either itemsField can be null after a GAEB 90 constructor found nothing, so it is
            // tested before enumeration.
            if (x86.itemsField != null && this.itemsField != null)
            {
                foreach (Object tmp in x86.itemsField)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        //Find existent Lot for tmpCtgy
                        bool found = false;
                        foreach (Object existent in this.itemsField)
                        {
                            if (existent is tgBoQCtgy && ((tgBoQCtgy)existent).ContainsOz(((tgBoQCtgy)tmp).GetOz(), ((tgBoQCtgy)tmp).LotNo))
                            {
                                found = true;
                                ((tgBoQCtgy)existent).MergeOrders((tgBoQCtgy)tmp, loadStatistics);
                                break;
                            }
                        }
                        if (!found)
                        {
                            ((tgBoQCtgy)tmp).AddToX86(loadStatistics, this);
                        }
                    }
                    else if (tmp is tgItemlist)
                    {
                        //Find existent Lot/ItemList for tmpCtgy
                        bool found = false;
                        string ozDetail = ((tgItemlist)tmp).IdOfFirstItem;
                        foreach (Object existent in this.itemsField)
                        {
                            if (existent is tgItemlist && ((tgItemlist)existent).HasItemWithOz(ozDetail))
                            {
                                found = true;
                                ((tgItemlist)existent).MergeOrders((tgItemlist)tmp, loadStatistics);
                                break;                                
                            }
                        }
                        if (!found) 
                        {
                            ((tgItemlist)tmp).AddToX86(loadStatistics, this);
                        }
                    }
                    else if (tmp is tgPerfDescr)
                    {
                    }
                    else if (tmp is tgRemark)
                    {
                        //Find existent Text for tmpCtgy
                        bool found = false;
                        // When no untouched existing remark is left, the incoming remark is not
                        // merged and nothing is logged.
                        foreach (Object existent in this.itemsField)
                        {
                            if (existent is tgRemark && !((tgRemark)existent).HasBeenTouched)
                            {
                                found = true;
                                ((tgRemark)existent).MergeOrders((tgRemark)tmp, loadStatistics);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new body from the separated forms of the children and keeps Items and
        /// ItemsElementName in step. Categories and item lists are always added with whatever their
        /// Separate returns. Remarks and performance descriptions are added only when the result is
        /// not null. A null Items yields an empty body, not null.
        /// </summary>
        public tgBoQBody Separate(bool reduced, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            tgBoQBody res = new tgBoQBody();
            if (this.Items != null)
            {
                List<Object> myItemsList = new List<object>();
                List<ItemsChoiceType5> myChoiceList = new List<ItemsChoiceType5>();
                foreach (Object tmp in this.Items)
                {
                    if ((tmp is tgBoQCtgy))
                    {
                        myItemsList.Add(((tgBoQCtgy)tmp).Separate(reduced, loadStatistics));
                        // Each addition to myItemsList is matched by one to myChoiceList that
                        // names the element for the object just added.
                        myChoiceList.Add(ItemsChoiceType5.BoQCtgy);
                    }
                    else if ((tmp is tgItemlist))
                    {
                        myItemsList.Add(((tgItemlist)tmp).Separate(reduced, loadStatistics));
                        myChoiceList.Add(ItemsChoiceType5.Itemlist);
                    }
                    else if (tmp is tgPerfDescr)
                    {
                        if (reduced)
                        {
                            // In reduced mode a performance description becomes the remark
                            // returned by GetReducedX84, so the element name recorded is Remark
                            // and not PerfDescr.
                            tgRemark redx84 = ((tgPerfDescr)tmp).GetReducedX84(loadStatistics);
                            if (redx84 != null)
                            {
                                myItemsList.Add(redx84);
                                myChoiceList.Add(ItemsChoiceType5.Remark);
                            }
                        }
                        else
                        {
                            Object tmpPerfDescr = ((tgPerfDescr)tmp).Separate();
                            if (tmpPerfDescr != null)
                            {
                                myItemsList.Add(tmpPerfDescr);
                                myChoiceList.Add(ItemsChoiceType5.PerfDescr);
                            }
                        }
                    }
                    else if (tmp is tgRemark)
                    {
                        Object tmpRemark = ((tgRemark)tmp).Separate(reduced);
                        if (tmpRemark != null)
                        {
                            myItemsList.Add(tmpRemark);
                            myChoiceList.Add(ItemsChoiceType5.Remark);
                        }
                    }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
                // The setters append to the empty lists created by the default constructor, so the
                // result holds exactly these entries.
                res.Items = myItemsList.ToArray();
                res.ItemsElementName = myChoiceList.ToArray();
            }
            return res;
        }
        
        /// <summary>
        /// Extracts the bill part: only categories and item lists are asked for their GetX86Bill
        /// result, and performance descriptions and remarks are dropped. An item list is kept only
        /// if its result has at least one item; a category is kept whenever its result is not null.
        /// The method returns null rather than an empty body when nothing is kept.
        /// </summary>
        public tgBoQBody GetX86Bill()
        {
            tgBoQBody res = null;
            if (this.Items != null)
            {
                List<Object> myItemsList = new List<object>();
                List<ItemsChoiceType5> myChoiceList = new List<ItemsChoiceType5>();
                foreach (Object tmp in this.Items)
                {
                    if ((tmp is tgBoQCtgy))
                    {
                        tgBoQCtgy tmpBoQCtgy = ((tgBoQCtgy)tmp).GetX86Bill();
                        if (tmpBoQCtgy != null)
                        {
                            myItemsList.Add(tmpBoQCtgy);
                            myChoiceList.Add(ItemsChoiceType5.BoQCtgy);
                        }
                    }
                    else if ((tmp is tgItemlist))
                    {
                        tgItemlist tmpItemList = ((tgItemlist)tmp).GetX86Bill();
                        if (tmpItemList != null && tmpItemList.Items != null && tmpItemList.Items.Length > 0)
                        {
                            myItemsList.Add(tmpItemList);
                            myChoiceList.Add(ItemsChoiceType5.Itemlist);
                        }
                    }
                    else if ((tmp is tgPerfDescr))
                        ;
                    else if (tmp is tgRemark)
                        ;
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
                // Both lists grow together, so checking one count is enough.
                if (myItemsList.Count > 0)
                {
                    res = new tgBoQBody();
                    res.Items = myItemsList.ToArray();
                    res.ItemsElementName = myChoiceList.ToArray();
                }
            }
            return res;
        }

        /// <summary>
        /// Forwards the Excel export to every child in order. An unknown object, or an empty or
        /// null list, adds a warning to the general list and a coded message to MessagesAward, and
        /// this body then contributes nothing to the export.
        /// </summary>
        public void GetExcelExport(FenveLin.ExportOrder toExport, FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.ExcelExportData export)
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach(Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).GetExcelExport(toExport, loadStatistics, export);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).GetExcelExport(toExport, loadStatistics, export);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).GetExcelExport(toExport, loadStatistics, export);
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).GetExcelExport(toExport, loadStatistics, export);
                    else
                    {
                        string warning_str = "Falsches Objekt in BoQBody";
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2123", 
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetExcelExport", "Warning", "Falsches Objekt in BoQBody", warning_str);
                        loadStatistics.AddWarning(warning_str);
                        loadStatistics.MessagesAward.AddWarning(message);
                    }
                }
            }
            else
            {
                string warning_str = "Keine Objekte in BoQBody";
                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2124", 
                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetExcelExport", "Warning", "Keine Objekte in BoQBody", warning_str);
                loadStatistics.AddWarning(warning_str);
                loadStatistics.MessagesAward.AddWarning(message);
            }
        }
        
        /// <summary>
        /// Only direct categories are visited; item lists, performance descriptions and remarks are
        /// skipped. ReSaveTotals below follows the same pattern.
        /// </summary>
        public void SaveTotals()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).SaveTotals();
                }
            }
        }

        public void ReSaveTotals()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).ReSaveTotals();
                }
            }
        }

        /// <summary>
        /// Finds the importer for an OZ within lot los. The literal OZ "OZ" returns the body
        /// itself, which pairs with ImportExcelLine below, the only method here that acts on such a
        /// line. Categories are searched only when their ContainsOz accepts oz and los, and item
        /// lists are searched by oz alone. The first non-null result wins. A category that accepts
        /// the OZ but returns null does not stop the search. Null means no match.
        /// </summary>
        public ILineImporter GetObjectByOZ(string oz, string los)
        {
            ILineImporter res = null;
            if (oz == "OZ")
                return this;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        if (((tgBoQCtgy)tmp).ContainsOz(oz, los))
                        {
                            res = ((tgBoQCtgy)tmp).GetObjectByOZ(oz, los);
                            if (res != null)
                                break;
                        }
                    }
                    else if (tmp is tgItemlist)
                    {
                        res = ((tgItemlist)tmp).GetObjectByOZ(oz);
                        if (res != null)
                            break;
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }

        /// <summary>
        /// Collects remarks depth-first in list order: the remarks of each child category and item
        /// list, and each direct tgRemark where it occurs. Performance descriptions contribute
        /// nothing. The method always returns a list, which is empty when there are no remarks.
        /// </summary>
        public List<ILineImporter> GetRemarks()
        {
            List<ILineImporter> res = new List<ILineImporter>();
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        List<ILineImporter> sublist = ((tgBoQCtgy)tmp).GetRemarks();
                        if (sublist != null && sublist.Count > 0)
                        {
                            res.AddRange(sublist);
                        }
                    }
                    else if (tmp is tgItemlist)
                    {
                        List<ILineImporter> sublist = ((tgItemlist)tmp).GetRemarks();
                        if (sublist != null && sublist.Count > 0)
                        {
                            res.AddRange(sublist);
                        }
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { res.Add(tmp as tgRemark); }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }
        
        /// <summary>
        /// Searches by lot only. It passes null as the OZ to ContainsOz and GetObjectByOZ of each
        /// direct category and returns the first non-null result. Item lists, performance
        /// descriptions and remarks are not searched.
        /// </summary>
        public ILineImporter GetObjectByOZ(string los)
        {
            ILineImporter res = null;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        if (((tgBoQCtgy)tmp).ContainsOz(null, los))
                        {
                            res = ((tgBoQCtgy)tmp).GetObjectByOZ(null, los);
                            if (res != null)
                                break;
                        }
                    }
                    else if (tmp is tgItemlist) { }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }
        
        /// <summary>
        /// Finds the owner of a bidder complement id depth-first. Child categories and item lists
        /// are asked in list order. A direct remark matches only when the line has no LeadingOz and
        /// the remark has the line's OzSubstituteID as a bidder complement, so a line that names a
        /// leading OZ is never answered by a remark at this level.
        /// </summary>
        public ILineImporter GetObjectByBidderComplementID(FenveLin.Import.DA90ImportLine line)
        {
            ILineImporter res = null;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        res = ((tgBoQCtgy)tmp).GetObjectByBidderComplementID(line);
                        if (res != null)
                            break;
                    }
                    else if (tmp is tgItemlist)
                    {
                        res = ((tgItemlist)tmp).GetObjectByBidderComplementID(line);
                        if (res != null)
                            break;
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark)
                    {
                        if (line.LeadingOz == null && ((tgRemark)tmp).HasBidderComplement(line.OzSubstituteID))
                        {
                            res = tmp as tgRemark;
                            break;
                        }
                    }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }
        
        /// <summary>
        /// Runs the same search as GetObjectByBidderComplementID, but for performance descriptions.
        /// A direct tgPerfDescr matches when the line has no LeadingOz and HasPerfNo accepts the
        /// line's OzSubstituteID.
        /// </summary>
        public ILineImporter GetObjectByPerfDescID(FenveLin.Import.DA90ImportLine line)
        {
            ILineImporter res = null;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        res = ((tgBoQCtgy)tmp).GetObjectByPerfDescID(line);
                        if (res != null)
                            break;
                    }
                    else if (tmp is tgItemlist)
                    {
                        res = ((tgItemlist)tmp).GetObjectByPerfDescID(line);
                        if (res != null)
                            break;
                    }
                    else if (tmp is tgPerfDescr)
                    {
                        if (line.LeadingOz == null && ((tgPerfDescr)tmp).HasPerfNo(line.OzSubstituteID))
                        {
                            res = tmp as tgPerfDescr;
                            break;
                        }
                    }
                    else if (tmp is tgRemark) { }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }

        /// <summary>
        /// Passes ozPart and normalizedOzPart unchanged to every child category and item list and
        /// returns the sum of their results. Performance descriptions and remarks add 0. An unknown
        /// object adds a warning and 0, and an empty body returns 0.
        /// </summary>
        public int BuildOZ(FenveLin.LoadStatistics.LoadStatistics loadStatistics, string ozPart, string normalizedOzPart)
        {
            int res = 0;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        // newPart copies only the string reference. Strings are immutable, so no
                        // child can change ozPart for the siblings that follow it.
                        string newPart = ozPart;
                        res += ((tgBoQCtgy)tmp).BuildOZ(loadStatistics, newPart, normalizedOzPart);
                    }
                    else if (tmp is tgItemlist)
                    {
                        string newPart = ozPart;
                        res += ((tgItemlist)tmp).BuildOZ(loadStatistics, newPart, normalizedOzPart);
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { }
                    else
                        loadStatistics.AddWarning("Falsches Objekt in BoQBody");
                }
            }
            return res;
        }

        /// <summary>
        /// Handles the top-level D84 export. It creates one LVGruppe node with
        /// DontWriteTrailingLine set, attaches it to parent, and then lets every child write into
        /// that node. Even an empty body leaves an empty group node behind, together with a
        /// warning. Messages from this export go to MessagesQuote, whereas the Excel and GAEB 90
        /// exports use MessagesAward.
        /// </summary>
        public void GetD84Export(FenveLin.GAEB90ExportRootNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            FenveLin.GAEB90ExportLVGruppeNode myLVGruppeNode = new FenveLin.GAEB90ExportLVGruppeNode();
            myLVGruppeNode.DontWriteTrailingLine = true;
            parent.AddChild(myLVGruppeNode);
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).GetD84Export(myLVGruppeNode, loadStatistics);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).GetD84Export(myLVGruppeNode, loadStatistics);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).GetD84Export(myLVGruppeNode, loadStatistics);
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).GetD84Export(myLVGruppeNode, loadStatistics);
                    else
                    {
                        string warning_str = "Falsches Objekt in BoQBody";
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2125", 
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetD84Export", "Warning", "Falsches Objekt in BoQBody", warning_str);
                        loadStatistics.AddWarning(warning_str);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                }
            }
            else
            {
                string warning_str = "Keine Objekte in BoQBody";
                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2126", 
                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetD84Export", "Warning", "Keine Objekte in BoQBody", warning_str);
                loadStatistics.AddWarning(warning_str);
                loadStatistics.MessagesQuote.AddWarning(message);
            }
        }
        
        /// <summary>
        /// Handles the nested D84 export: children write straight into the given group node, so no
        /// extra group level is created. On an empty body the warning asks the user to check the
        /// quote for completeness, instead of reporting that there are no objects.
        /// </summary>
        public void GetD84Export(FenveLin.GAEB90ExportLVGruppeNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).GetD84Export(parent, loadStatistics);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).GetD84Export(parent, loadStatistics);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).GetD84Export(parent, loadStatistics);
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).GetD84Export(parent, loadStatistics);
                    else
                    {
                        string warning_str = "Falsches Objekt in BoQBody";
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2127", 
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetD84Export", "Warning", "Falsches Objekt in BoQBody", warning_str);
                        loadStatistics.AddWarning(warning_str);
                        loadStatistics.MessagesQuote.AddWarning(message);
                    }
                }
            } 
            else
            {
                string warning_str = "Leerer LV Teil.[nl]Bitte kontrollieren Sie Ihr Angebot auf Vollständigkeit.";
                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2128", 
                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetD84Export", "Warning", "Leerer LV Teil", warning_str);
                loadStatistics.AddWarning(warning_str);
                loadStatistics.MessagesQuote.AddWarning(message);
            }
        }

        /// <summary>
        /// Converts the body to its X31 counterpart, which holds only categories and item lists.
        /// Performance descriptions are skipped by continue, and remarks fall through with a null
        /// item. The result is null when nothing converts, unless topLevel is set; then an empty
        /// tgBoQBodyQD without Items is returned. A null or empty Items returns null even when
        /// topLevel is set. Every child receives warning by ref.
        /// </summary>
        public GaebXmlX31Data.tgBoQBodyQD GetX31(ref string warning, bool topLevel = false )
        {
            GaebXmlX31Data.tgBoQBodyQD res = null;
            if (Items != null && Items.Length > 0)
            {
                List<Object> itemsList = new List<object>();
                foreach (Object tmp in Items)
                {
                    Object item = null;
                    if (tmp is tgBoQCtgy)
                        item = ((tgBoQCtgy)tmp).GetX31(ref warning);
                    else if (tmp is tgItemlist)
                        item = ((tgItemlist)tmp).GetX31(ref warning);
                    else if (tmp is tgPerfDescr)
                        continue;
                    if (item != null)
                        itemsList.Add(item);
                }
                // The single | evaluates both sides and gives the same result as || here, because
                // both operands are plain bool values.
                if (itemsList.Count>0 | topLevel)
                    res = new GaebXmlX31Data.tgBoQBodyQD();
                // res cannot be null here, because a non-empty list already satisfied the
                // condition above.
                if (itemsList.Count>0)
                    res.Items=itemsList.ToArray();
            }
            return res;
        }
        /// <summary>
        /// Applies X31 data to this body. Each incoming category goes to the first existing
        /// category whose ContainsOz accepts its OZ with no lot, and each incoming item list goes
        /// to the first existing item list that holds its first item's OZ. Anything else, and
        /// anything unmatched, is ignored without a warning.
        /// </summary>
        public void Merge(GaebXmlX31Data.tgBoQBodyQD x31, FenveLin.InfoClass parentInfo)
        {
            if (x31.Items != null && Items != null)
            {
                foreach (Object tmp in x31.Items)
                {
                    GaebXmlX31Data.tgBoQCtgyQD tmpCtgyQD = tmp as GaebXmlX31Data.tgBoQCtgyQD;
                    if (tmpCtgyQD != null)
                    {
                        // Items is a copy.
                        foreach (Object existent in Items)
                        {
                            tgBoQCtgy tmpBoQCtgy = existent as tgBoQCtgy;
                            if (tmpBoQCtgy != null && tmpBoQCtgy.ContainsOz(tmpCtgyQD.GetOz(), null))
                            {
                                tmpBoQCtgy.Merge(tmpCtgyQD, parentInfo);
                                break;
                            }
                        }
                    }
                    else
                    {
                        GaebXmlX31Data.tgItemlistQD tmpItemlistQD = tmp as GaebXmlX31Data.tgItemlistQD;
                        if (tmpItemlistQD != null)
                        {
                            string ozDetail = tmpItemlistQD.IdOfFirstItem;
                            foreach (Object existent in Items)
                            {
                                tgItemlist tmpitemlist = existent as tgItemlist;
                                if (tmpitemlist != null && tmpitemlist.HasItemWithOz(ozDetail))
                                {
                                    tmpitemlist.Merge(tmpItemlistQD, parentInfo);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one child category or item list reports quantities, and the loop
        /// stops there. Performance descriptions, remarks and unknown objects are never asked, so a
        /// body made only of those returns false.
        /// </summary>
        public bool ContainsQuantities()
        {
            bool res = false;
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        res = ((tgBoQCtgy)tmp).ContainsQuantities();
                        if (res)
                            break;
                    }
                    else if (tmp is tgItemlist)
                    {
                        res = ((tgItemlist)tmp).ContainsQuantities();
                        if (res)
                            break;
                    }
                    else if (tmp is tgPerfDescr) { }
               }
            }
            return res;
        }

        /// <summary>
        /// Returns the sum of what child categories and item lists report from ZeroQty. Performance
        /// descriptions and remarks add nothing, and an unknown object raises an error through
        /// StringHelper and adds 0.
        /// </summary>
        public int ZeroQty(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            int count = 0;
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        count += ((tgBoQCtgy)tmp).ZeroQty(loadStatistics);
                    }
                    else if (tmp is tgItemlist)
                    {
                        count += ((tgItemlist)tmp).ZeroQty(loadStatistics);
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return count;
        }

        /// <summary>
        /// Works like ZeroQty, except that all four kinds of child take part, so performance
        /// descriptions and remarks also add their counts.
        /// </summary>
        public int ZeroPrices(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            int count = 0;
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        count += ((tgBoQCtgy)tmp).ZeroPrices(loadStatistics);
                    }
                    else if (tmp is tgItemlist)
                    {
                        count += ((tgItemlist)tmp).ZeroPrices(loadStatistics);
                    }
                    else if (tmp is tgPerfDescr)
                    {
                        count += ((tgPerfDescr)tmp).ZeroPrices(loadStatistics);
                    }
                    else if (tmp is tgRemark)
                    {
                        count += ((tgRemark)tmp).ZeroPrices(loadStatistics);
                    }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return count;
        }
        
        /// <summary>
        /// Sums BackupQty over child categories and item lists only.
        /// </summary>
        public int BackupQty()
        {
            int count = 0;
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        count += ((tgBoQCtgy)tmp).BackupQty();
                    }
                    else if (tmp is tgItemlist)
                    {
                        count += ((tgItemlist)tmp).BackupQty();
                    }
                    else if (tmp is tgPerfDescr) { }
                    else if (tmp is tgRemark) { }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
            }
            return count;
        }
        
        /// <summary>
        /// Builds a reduced copy using the same mapping as Separate with reduced set. Categories
        /// and item lists are always kept. Performance descriptions are replaced by the remark from
        /// their GetReducedXML, and remarks are kept only when their GetReducedXML returns
        /// non-null. Items and ItemsElementName grow together.
        /// </summary>
        public tgBoQBody GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.InfoClass parentInfo)
        {
            tgBoQBody res = new tgBoQBody();
            if (this.Items != null)
            {
                List<Object> myItemsList = new List<object>();
                List<ItemsChoiceType5> myChoiceList = new List<ItemsChoiceType5>();
                foreach (Object tmp in this.Items)
                {
                    if ((tmp is tgBoQCtgy))
                    {
                        myItemsList.Add(((tgBoQCtgy)tmp).GetReducedXML(loadStatistics, parentInfo));
                        myChoiceList.Add(ItemsChoiceType5.BoQCtgy);
                    }
                    else if ((tmp is tgItemlist))
                    {
                        myItemsList.Add(((tgItemlist)tmp).GetReducedXML(loadStatistics, parentInfo));
                        myChoiceList.Add(ItemsChoiceType5.Itemlist);
                    }
                    else if (tmp is tgPerfDescr)
                    {
                        // A performance description returns a tgRemark here, so it is recorded
                        // under the Remark element name.
                        tgRemark redx84 = ((tgPerfDescr)tmp).GetReducedXML(loadStatistics, parentInfo);
                        if (redx84 != null)
                        {
                            myItemsList.Add(redx84);
                            myChoiceList.Add(ItemsChoiceType5.Remark);
                        }
                    }
                    else if (tmp is tgRemark)
                    {
                        tgRemark redx84 = ((tgRemark)tmp).GetReducedXML(loadStatistics, parentInfo);
                        if (redx84 != null)
                        {
                            myItemsList.Add(redx84);
                            myChoiceList.Add(ItemsChoiceType5.Remark);
                        }
                    }
                    else
                        StringHelper.ShowError("Falsches Objekt in BoQBody");
                }
                res.Items = myItemsList.ToArray();
                res.ItemsElementName = myChoiceList.ToArray();
            }
            return res;
        }

        /// <summary>
        /// Handles the top-level GAEB 90 export with the same group node setup as the top-level
        /// GetD84Export. Categories and item lists use GetGAEB90Export with ExportHelper, while
        /// performance descriptions and remarks write through their GetD83Export. Warnings go to
        /// MessagesAward.
        /// </summary>
        public void GetGAEB90Export(FenveLin.GAEB90ExportRootNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.ExportHelper ExportHelper)
        {
            FenveLin.GAEB90ExportLVGruppeNode myLVGruppeNode = new FenveLin.GAEB90ExportLVGruppeNode();
            myLVGruppeNode.DontWriteTrailingLine = true;
            parent.AddChild(myLVGruppeNode);
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).GetGAEB90Export(myLVGruppeNode, loadStatistics, ExportHelper);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).GetGAEB90Export(myLVGruppeNode, loadStatistics, ExportHelper);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).GetD83Export(myLVGruppeNode, loadStatistics);
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).GetD83Export(myLVGruppeNode, loadStatistics);
                    else
                    {
                        string warning_str = "Falsches Objekt in BoQBody";
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2129", 
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetGAEB90Export", "Warning", "Falsches Objekt in BoQBody", warning_str);
                        loadStatistics.AddWarning(warning_str);
                        loadStatistics.MessagesAward.AddWarning(message);
                    }
                }
            }
            else
            {
                string warning_str = "Keine Objekte in BoQBody";
                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2130", 
                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetGAEB90Export", "Warning", "Keine Objekte in BoQBody", warning_str);
                loadStatistics.AddWarning(warning_str);
                loadStatistics.MessagesAward.AddWarning(message);
            }
        }

        /// <summary>
        /// Handles the nested GAEB 90 export into an existing group node. It uses the same child
        /// mapping, and on an empty body it writes the completeness warning.
        /// </summary>
        public void GetGAEB90Export(FenveLin.GAEB90ExportLVGruppeNode parent, FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.ExportHelper ExportHelper)
        {
            if (Items != null && Items.Length > 0)
            {
                foreach (Object tmp in Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).GetGAEB90Export(parent, loadStatistics, ExportHelper);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).GetGAEB90Export(parent, loadStatistics, ExportHelper);
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).GetD83Export(parent, loadStatistics);
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).GetD83Export(parent, loadStatistics);
                    else
                    {
                        string warning_str = "Falsches Objekt in BoQBody";
                        FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2131", 
                            "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetGAEB90Export", "Warning", "Falsches Objekt in BoQBody", warning_str);
                        loadStatistics.AddWarning(warning_str);
                        loadStatistics.MessagesAward.AddWarning(message);
                    }
                }
            }
            else
            {
                string warning_str = "Leerer LV Teil.[nl]Bitte kontrollieren Sie Ihr Angebot auf Vollständigkeit.";
                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2132", 
                    "GAEB_DA_XML.Convert", "GaebXmlData.tgBoQBody", "GetGAEB90Export", "Warning", "Leerer LV Teil", warning_str);
                loadStatistics.AddWarning(warning_str);
                loadStatistics.MessagesAward.AddWarning(message);
            }
        }

        /// <summary>
        /// For each direct category, calls SaveLotNo and then SaveTotals. ReSaveLotNoTotals below
        /// calls the matching re-save methods in the same order.
        /// </summary>
        public void SaveLotNoTotals()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    tgBoQCtgy tmpCtgy = tmp as tgBoQCtgy;
                    if (tmpCtgy != null)
                    {
                        tmpCtgy.SaveLotNo();
                        tmpCtgy.SaveTotals();
                    }
                }
            }
        }

        public void ReSaveLotNoTotals()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    tgBoQCtgy tmpCtgy = tmp as tgBoQCtgy;
                    if (tmpCtgy != null)
                    {
                        tmpCtgy.ReSaveLotNo();
                        tmpCtgy.ReSaveTotals();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the RNoPart of the first category, or null when there is no category.
        /// </summary>
        public string GetOzOfFirstLot()
        {
            string res = null;
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                    {
                        // Only direct children are checked, and item lists placed before the first
                        // category are passed over.
                        res = ((tgBoQCtgy)tmp).RNoPart;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Only a body of exactly one category can be unnecessary, and in that case the category
        /// decides. A null list, several items, or a single non-category item return false.
        /// </summary>
        public bool IsUnnecessary()
        {
            bool res = false;
            if (this.Items != null && this.Items.Length == 1 && this.Items[0] is tgBoQCtgy)
            {
                res = ((tgBoQCtgy)this.Items[0]).IsUnnecessary();
            }
            return res;
        }

        /// <summary>
        /// Applies the same shape test as IsUnnecessary and returns the single category's BoQBody,
        /// or null for any other shape. Together the two methods let a caller look through a body
        /// that only wraps one category.
        /// </summary>
        public tgBoQBody GetGrandchild()
        {
            tgBoQBody res = null;
            if (this.Items != null && this.Items.Length == 1 && this.Items[0] is tgBoQCtgy)
                res = ((tgBoQCtgy)this.Items[0]).BoQBody;
            return res;
        }

        /// <summary>
        /// Asks every child for new ids. Unknown objects are ignored silently here.
        /// </summary>
        public void SetNewIds()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).SetNewIds();
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).SetNewIds();
                    else if (tmp is tgPerfDescr)
                        ((tgPerfDescr)tmp).SetNewId();
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).SetNewId();
                }
            }
       }

        /// <summary>
        /// Forwards the call to categories, item lists and remarks; performance descriptions are
        /// not visited.
        /// </summary>
        public void MarkItemsAsUntouched()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).MarkItemsAsUntouched();
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).MarkItemsAsUntouched();
                    else if (tmp is tgPerfDescr)
                        ;
                    else if (tmp is tgRemark)
                        ((tgRemark)tmp).MarkItemsAsUntouched();
                }
            }
        }
        /// <summary>
        /// Forwards the call to categories and item lists only.
        /// </summary>
        public void MarkItemsAsNotAppl()
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).MarkItemsAsNotAppl();
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).MarkItemsAsNotAppl();
                    else if (tmp is tgPerfDescr)
                        ;
                    else if (tmp is tgRemark)
                        ;
                }
            }
        }
        /// <summary>
        /// Lets child categories and item lists report their own warnings. Remarks and performance
        /// descriptions are not checked.
        /// </summary>
        public void UntouchedItemsWarning(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            if (this.Items != null && this.Items.Length > 0)
            {
                foreach (Object tmp in this.Items)
                {
                    if (tmp is tgBoQCtgy)
                        ((tgBoQCtgy)tmp).UntouchedItemsWarning(loadStatistics);
                    else if (tmp is tgItemlist)
                        ((tgItemlist)tmp).UntouchedItemsWarning(loadStatistics);
                    else if (tmp is tgPerfDescr)
                        ;
                }
            }
        }
        /// <summary>
        /// DA 90 lines are taken by the categories, items and remarks of the body, not by the body itself.
        /// </summary>
        public bool ImportDA90Line(FenveLin.Import.DA90ImportLine line, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            return false;
        }
        /// <summary>
        /// Acts only on a line whose cleaned OZ is literally "OZ", and only when DA86OpenForEditing
        /// is false and TmpTotals has been set. Each discount column is trimmed of double quotes
        /// and spaces. An empty result or exactly "0" is ignored, and anything else is passed as
        /// text to TmpTotals. Example: a DiscountPercent of 3 wrapped in quotes and spaces becomes
        /// "3", sets a relative discount and returns Discount. If both columns are filled, both
        /// discounts are set and the returned flag is still just Discount.
        /// </summary>
        public ImportedDetail ImportExcelLine(FenveLin.ExcelImportLine line, bool DA86OpenForEditing)
        {
            ImportedDetail res = ImportedDetail.None;
            if (line.CleanedOZ == "OZ" && !DA86OpenForEditing && TmpTotals != null)
            {
                if (!String.IsNullOrEmpty(line.DiscountPercent))
                {
                    string strDiscount = line.DiscountPercent.Trim(new char[] { '"', ' ' });
                    if (strDiscount.Length > 0 && strDiscount != "0")
                    {
                        TmpTotals.SetRelativeDiscount(strDiscount);
                        res |= ImportedDetail.Discount;
                    }
                }
                if (!String.IsNullOrEmpty(line.DiscountAbsolute))
                {
                    string strDiscount = line.DiscountAbsolute.Trim(new char[] { '"', ' ' });
                    if (strDiscount.Length > 0 && strDiscount != "0")
                    {
                        TmpTotals.SetAbsoluteDiscount(strDiscount);
                        res |= ImportedDetail.Discount;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Serialized view of the children. Each XmlElement maps an element name to a child type;
        /// Itemlist and ItemList both read into tgItemlist. XmlChoiceIdentifier records in
        /// ItemsElementName which name each entry used. The setter appends to the existing list and
        /// ignores null, so assigning to it adds content rather than replacing it.
        /// </summary>
        [XmlElement("BoQCtgy", typeof(tgBoQCtgy))]
        [XmlElement("Itemlist", typeof(tgItemlist))]
        [XmlElement("ItemList", typeof(tgItemlist))]
        [XmlElement("PerfDescr", typeof(tgPerfDescr))]
        [XmlElement("Remark", typeof(tgRemark))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items
        {
            get
            {
                if (this.itemsField != null)
                {
                    // ToArray makes a copy, so changes to the returned array do not reach the
                    // body; ItemsList gives the live list.
                    return this.itemsField.ToArray();
                }
                return null;
            }
            set
            {
                if (value != null)
                    this.itemsField.AddRange(value);
            }
        }

        /// <summary>
        /// Exposes the live itemsField list, not a copy. Changes made through it affect the body
        /// directly, and the caller must keep it in step with ItemsElementNameList.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<Object> ItemsList
        {
            get { return this.itemsField; }
        }

        /// <remarks/>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType5[] ItemsElementName
        {
            // Returns a copy of the element names. XmlIgnore keeps this array from being written
            // as elements of its own; the serializer reads and fills it through the
            // XmlChoiceIdentifier on Items.
            get
            {
                if (this.itemsElementNameField != null)
                {
                    return this.itemsElementNameField.ToArray();
                }
                return null;
            }
            set
            {
                // Appends in the same way as the Items setter, so assigning both properties on a
                // freshly constructed body leaves their lengths equal.
                if (value != null)
                    this.itemsElementNameField.AddRange(value);
            }
        }

        /// <summary>
        /// Live element-name list, paired entry by entry with ItemsList.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.List<ItemsChoiceType5> ItemsElementNameList
        {
            get { return this.itemsElementNameField; }
        }

        /// <summary>
        /// Totals object for discounts imported from Excel. It is not serialized and is null after
        /// the default constructor, and ImportExcelLine does nothing until it is set.
        /// </summary>
        [XmlIgnore]
        public tgTotals TmpTotals { get; set; }

        /// <summary>
        /// Starts with empty lists so that the Items and ItemsElementName setters, which append,
        /// have a list to append to.
        /// </summary>
        public tgBoQBody()
        {
            this.itemsField = new System.Collections.Generic.List<object>();
            this.itemsElementNameField = new System.Collections.Generic.List<ItemsChoiceType5>();
            TmpTotals = null;
        }
        
        /// <summary>
        /// Wraps tmpBody in a new category whose RNoPart is lotNo. The result is a body of exactly
        /// one category, which is the shape IsUnnecessary and GetGrandchild test for.
        /// </summary>
        public tgBoQBody(string lotNo, tgBoQBody tmpBody)
        {
            System.Collections.Generic.List<Object> myItems = new System.Collections.Generic.List<Object>();
            System.Collections.Generic.List<ItemsChoiceType5> myChoice = new System.Collections.Generic.List<ItemsChoiceType5>();
            tgBoQCtgy myCtgy = new tgBoQCtgy();
            myCtgy.RNoPart = lotNo;
            myCtgy.BoQBody = tmpBody;
            myItems.Add(myCtgy);
            myChoice.Add(ItemsChoiceType5.BoQCtgy);
            this.itemsField = myItems;
            this.itemsElementNameField = myChoice;
        }
        
        /// <summary>
        /// Builds a body from the children of a GAEB 90 root node, adding entries in child order.
        /// VertraglRegel nodes not yet Consumed each yield one remark per child. LVGruppe and Los
        /// nodes become categories. Hinweistext, Normalbeschreibung and Ausfuehrungsbeschreibung
        /// nodes can instead start a single item list built from the whole importData, after which
        /// loopOverride blocks further entries of those three kinds. Zeile nodes only produce
        /// warnings, and the other listed kinds are skipped.
        /// </summary>
        public tgBoQBody(GAEBBuildInfo buildInfo, GAEB90RootNode importData, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            System.Collections.Generic.List<Object> myItems = new System.Collections.Generic.List<Object>();
            System.Collections.Generic.List<ItemsChoiceType5> myChoice = new System.Collections.Generic.List<ItemsChoiceType5>();
            bool loopOverride = false;
            foreach (GAEB90Node tmp in importData.Children)
            {
                switch (tmp.Type)
                {
                    case TNode.VertraglRegel:
                        {
                            if (!tmp.Consumed)
                            {
                                System.Collections.Generic.List<GAEB90Node> childs = tmp.Children;
                                if (childs != null && childs.Count > 0)
                                {
                                    foreach (GAEB90Node tmpChild in childs)
                                    {
                                        // Each child of the VertraglRegel node becomes its own
                                        // remark, in child order.
                                        tgRemark tmpRemark = new tgRemark(tmpChild, loadStatistics);
                                        myItems.Add(tmpRemark);
                                        myChoice.Add(ItemsChoiceType5.Remark);
                                        tmpRemark = null;
                                    }
                                }
                                // The flag makes the Consumed checks in this constructor and in
                                // the node-based one skip this node from then on.
                                tmp.Consumed = true;
                            }
                        }
                        break;
                  case TNode.Hinweistext:
                        if (!loopOverride)
                        {
                            // BegruendetEineItemListe is asked of the whole root, not of this
                            // child. Once the item list is built, loopOverride turns every later
                            // Hinweistext, Normalbeschreibung and Ausfuehrungsbeschreibung child
                            // into a no-op.
                            if (importData.BegruendetEineItemListe())
                            {
                                tgItemlist tmpItemlist = new tgItemlist(buildInfo, importData, loadStatistics);
                                myItems.Add(tmpItemlist);
                                myChoice.Add(ItemsChoiceType5.Itemlist);
                                loopOverride = true;
                            }
                            else if (tmp.Children != null && tmp.Children.Count>0)
                            {
                                tgRemark tmpRemark = new tgRemark(tmp, loadStatistics);
                                myItems.Add(tmpRemark);
                                myChoice.Add(ItemsChoiceType5.Remark);
                                tmpRemark = null;
                            }
                        }
                        break;

                    case TNode.LVGruppe:
                        {
                            tgBoQCtgy tmpBoQCtgy = new tgBoQCtgy(buildInfo, tmp, loadStatistics);
                            if (tmpBoQCtgy != null)
                            {
                                myItems.Add(tmpBoQCtgy);
                                myChoice.Add(ItemsChoiceType5.BoQCtgy);
                            }
                        }
                        break;
                    case TNode.Los:
                        {
                            tgBoQCtgy tmpBoQCtgy = new tgBoQCtgy(buildInfo, tmp, loadStatistics);
                            if (tmpBoQCtgy != null)
                            {
                                myItems.Add(tmpBoQCtgy);
                                myChoice.Add(ItemsChoiceType5.BoQCtgy);
                            }
                        }
                        break;
                    // A Normalbeschreibung starts the item list without asking
                    // BegruendetEineItemListe.
                    case TNode.Normalbeschreibung:
                        if (!loopOverride)
                        {
                            tgItemlist tmpItemlist = new tgItemlist(buildInfo, importData, loadStatistics);
                            myItems.Add(tmpItemlist);
                            myChoice.Add(ItemsChoiceType5.Itemlist);
                            loopOverride = true;
                        }
                        break;
                    case TNode.Ausfuehrungsbeschreibung:
                        if (!loopOverride && !tmp.Consumed)
                        {
                            if (importData.BegruendetEineItemListe())
                            {
                                tgItemlist tmpItemlist = new tgItemlist(buildInfo, importData, loadStatistics);
                                myItems.Add(tmpItemlist);
                                myChoice.Add(ItemsChoiceType5.Itemlist);
                                loopOverride = true;
                            }
                            else
                            {
                                tgPerfDescr tmpPerfDescr = null;
                                // A performance description is created only from a node with more
                                // than one child; a node with one child or none adds nothing.
                                if (tmp != null && tmp.Children != null && tmp.Children.Count>1)
                                {
                                    tmpPerfDescr = new tgPerfDescr(tmp, loadStatistics);
                                }
                                if (tmpPerfDescr != null)
                                {
                                    myItems.Add(tmpPerfDescr);
                                    myChoice.Add(ItemsChoiceType5.PerfDescr);
                                }
                            }
                        }
                        break;
                    case TNode.Zeile:
                        if (!string.IsNullOrEmpty(tmp.Data))
                        {
                            int length = tmp.Data.Length;
                            // For a Zeile longer than 70 characters, the last six characters go
                            // into the warning text. For example, an 80-character Data gives
                            // Substring(74, 6). Shorter lines get a general text instead.
                            if (length > 70)
                            {
                                string kzAufstellungsplan = tmp.Data.Substring(length - 6, 6);
                                // The extra note about Zeilenart 31 is appended only when
                                // AddWarningOnce returned true and Data starts with "31". Both
                                // branches then log a message with the same code to MessagesAward.
                                bool warnedBefore = loadStatistics.AddWarningOnce("Fehler bei LV-Verarbeitung");
                                string warning_str = "Zeile " + kzAufstellungsplan + " konnte nicht verarbeitet werden.";
                                if (warnedBefore && tmp.Data.StartsWith("31"))
                                {
                                    loadStatistics.AddWarning("Da die betroffene Zeile die Zeilenart 31 hat, ist es möglich, dass erhebliche Teile des Leistungsverzeichnisses falsch onder nicht angezeigt werden.");
                                    warning_str += "[nl]Da die betroffene Zeile die Zeilenart 31 hat, ist es möglich, dass erhebliche Teile des Leistungsverzeichnisses falsch onder nicht angezeigt werden.";
                                    FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2143", 
                                        "GAEB_DA_XML.Designer", "GaebXmlData.tgBoQBody", "tgBoQBody", "Warning", "Fehler bei LV-Verarbeitung", warning_str);
                                    loadStatistics.AddWarning(warning_str);
                                    loadStatistics.MessagesAward.AddWarning(message);
                                }
                                else
                                {
                                    FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2143", 
                                        "GAEB_DA_XML.Designer", "GaebXmlData.tgBoQBody", "tgBoQBody", "Warning", "Fehler bei LV-Verarbeitung", warning_str);
                                    loadStatistics.AddWarning(warning_str);
                                    loadStatistics.MessagesAward.AddWarning(message);
                                    
                                }
                            }
                            else
                            {
                                loadStatistics.AddWarning("Fehler bei LV-Verarbeitung.");
                                string warning_str = "Eine Zeile konnte nicht verarbeitet werden.";
                                FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2144", 
                                    "GAEB_DA_XML.Designer", "GaebXmlData.tgBoQBody", "tgBoQBody", "Warning", "Fehler bei LV-Verarbeitung", warning_str);
                                loadStatistics.AddWarning(warning_str);
                                loadStatistics.MessagesAward.AddWarning(message);
                            }
                        }
                        else
                        {
                            // An empty Zeile logs the short heading, the detailed text, a coded
                            // message and a longer sentence describing the same problem.
                            loadStatistics.AddWarning("Fehler bei LV-Verarbeitung.");
                            string warning_str = "Eine leere Zeile konnte nicht verarbeitet werden.";
                            FenveLin.LoadStatistics.tMessage message = new FenveLin.LoadStatistics.tMessage("W2145", 
                                "GAEB_DA_XML.Designer", "GaebXmlData.tgBoQBody", "tgBoQBody", "Warning", "Fehler bei LV-Verarbeitung", warning_str);
                            loadStatistics.AddWarning(warning_str);
                            loadStatistics.MessagesAward.AddWarning(message);
                            loadStatistics.AddWarning("Beim Verarbeiten eines LV Teiles ist ein Problem aufgetreten: Eine leere Zeile kann nicht verarbeitet werden.");
                        }
                        break;
                    // These kinds are skipped. Kinds not listed at all are skipped as well,
                    // because the switch has no default.
                    case TNode.BeginnLV:
                    case TNode.EndeLV:
                    case TNode.LeitUndUnterbeschreibung:
                    case TNode.LeitUndUnterbeschreibungAusfuehr:
                    case TNode.LeitUndUnterbeschreibungWiederh:
                    case TNode.Lohnaenderung:
                    case TNode.Losgruppe:
                    case TNode.VertraglRegelPage:
                    case TNode.VertraglRegelNachspann:
                    case TNode.VertraglRegelNachspannPage:
                        break;
                }
            }
            // An empty result leaves both backing fields null, so Items reads as null and the
            // other methods treat the body as empty.
            if (myItems != null && myItems.Count > 0)
            {
                this.itemsField = myItems;
                this.itemsElementNameField = myChoice;
            }
            else
            {
                this.itemsField = null;
                this.itemsElementNameField = null;
            }
        }

        /// <summary>
        /// Builds a body from the children of a non-root GAEB 90 node, using the same one-item-list
        /// rule as the root constructor. LVGruppe becomes a category. Hinweistext,
        /// Normalbeschreibung, NormalbeschreibungWiederh, the three LeitUndUnterbeschreibung kinds
        /// and Ausfuehrungsbeschreibung can start the single item list built from the whole src.
        /// Unlike in the root constructor, Los and Zeile nodes are ignored here, and no node is
        /// marked Consumed.
        /// </summary>
        public tgBoQBody(GAEBBuildInfo buildInfo, GAEB90Node src, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            System.Collections.Generic.List<Object> myItems = new System.Collections.Generic.List<Object>();
            System.Collections.Generic.List<ItemsChoiceType5> myChoice = new System.Collections.Generic.List<ItemsChoiceType5>();
            bool loopOverride = false;
            foreach (GAEB90Node tmp in src.Children)
            {
                switch (tmp.Type)
                {
                  case TNode.LVGruppe:
                        {
                            tgBoQCtgy tmpBoQCtgy = new tgBoQCtgy(buildInfo, tmp, loadStatistics);
                            if (tmpBoQCtgy != null)
                            {
                                myItems.Add(tmpBoQCtgy);
                                myChoice.Add(ItemsChoiceType5.BoQCtgy);
                            }
                        }
                        break;
                  case TNode.Hinweistext:
                        if (!loopOverride)
                        {
                            if (src.BegruendetEineItemListe())
                            {
                                tgItemlist tmpItemlist = new tgItemlist(buildInfo, src, loadStatistics);
                                myItems.Add(tmpItemlist);
                                myChoice.Add(ItemsChoiceType5.Itemlist);
                                loopOverride = true;
                            }
                            else if (!tmp.Consumed)
                            {
                                tgRemark tmpRemark = new tgRemark(tmp, loadStatistics);
                                if (tmpRemark != null)
                                {
                                    myItems.Add(tmpRemark);
                                    myChoice.Add(ItemsChoiceType5.Remark);
                                }
                            }
                        }
                        break;
                  case TNode.Normalbeschreibung:
                        if (!loopOverride)
                        {
                            tgItemlist tmpItemlist = new tgItemlist(buildInfo, src, loadStatistics);
                            myItems.Add(tmpItemlist);
                            myChoice.Add(ItemsChoiceType5.Itemlist);
                            loopOverride = true;
                        }
                        break;
                  case TNode.LeitUndUnterbeschreibung:
                  case TNode.LeitUndUnterbeschreibungAusfuehr:
                  case TNode.LeitUndUnterbeschreibungWiederh:
                        // Any of the three LeitUndUnterbeschreibung kinds starts the item list
                        // here, whereas the root constructor skips them.
                        if (!loopOverride)
                        {
                            tgItemlist tmpItemlist = new tgItemlist(buildInfo, src, loadStatistics);
                            myItems.Add(tmpItemlist);
                            myChoice.Add(ItemsChoiceType5.Itemlist);
                            loopOverride = true;
                        }
                        break;
                  case TNode.NormalbeschreibungWiederh:
                        if (!loopOverride)
                        {
                            tgItemlist tmpItemlist = new tgItemlist(buildInfo, src, loadStatistics);
                            myItems.Add(tmpItemlist);
                            myChoice.Add(ItemsChoiceType5.Itemlist);
                            loopOverride = true;
                        }
                        break;
                  case TNode.Ausfuehrungsbeschreibung:
                        if (!loopOverride)
                        {
                            if (src.BegruendetEineItemListe())
                            {
                                tgItemlist tmpItemlist = new tgItemlist(buildInfo, src, loadStatistics);
                                myItems.Add(tmpItemlist);
                                myChoice.Add(ItemsChoiceType5.Itemlist);
                                loopOverride = true;
                            }
                            else if (!tmp.Consumed)
                            {
                                tgPerfDescr tmpPerfDescr = null;
                                if (tmp != null && tmp.Children != null && tmp.Children.Count>1)
                                {
                                    tmpPerfDescr = new tgPerfDescr(tmp, loadStatistics);
                                }
                                if (tmpPerfDescr != null)
                                {
                                    myItems.Add(tmpPerfDescr);
                                    myChoice.Add(ItemsChoiceType5.PerfDescr);
                                }
                            }
                        }
                        break;
                  case TNode.BeginnLV:
                  case TNode.EndeLV:
                  case TNode.Lohnaenderung:
                  case TNode.Los:
                  case TNode.Losgruppe:
                  case TNode.Zeile:
                        break;
                }
            }
            if (myItems != null && myItems.Count > 0)
            {
                this.itemsField = myItems;
                this.itemsElementNameField = myChoice;
            }
            else
            {
                this.itemsField = null;
                this.itemsElementNameField = null;
            }
        }

        /// <summary>
        /// Two-way classification used by UpdateTree, UpdateTreeTrailer and HasTrailer: tgRemark
        /// entries are remark, and everything else, including unknown objects, is other.
        /// </summary>
        private enum mytype { remark, other } ;

        public tgBoQBody(System.Collections.Generic.List<FenveLin.DataPos> importData, FenveLin.HeaderData importHeader,
            FenveLin.LoadStatistics.LoadStatistics loadStatistics, bool bTopLevel)
        {

        }
    }

}
