/*
 * Holds a wage change read by XmlSerializer: a reference label, an optional reduced price
 * component, a mixed list of references to bills, items, lot groups or lots, and a list of change
 * rates. UpdateTree renders it as a tree node with a three-column table: a heading row with the
 * label, then one row per reference. The copy constructor and Merge both rebuild the items through
 * each reference type's copy constructor. Any object of another type is reported to the load
 * statistics as a fatal error. Merge overwrites only what the other object actually carries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using FenveLin;
using FenveLin.Tools;
using FenveLin.LoadStatistics;
using FenveLin.DataObjects;


namespace GaebXmlData
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgWgChange : IXml2Tree
    {

        private string lblRefWageField;

        private decimal redPriceCompField;

        /// <summary>
        /// Follows the XmlSerializer "Specified" convention: RedPriceComp is written only while
        /// RedPriceCompSpecified is true, and is set to true when the element was present on
        /// reading.
        /// </summary>
        private bool redPriceCompFieldSpecified;

        /// <summary>
        /// May hold instances of tgRefBoQ, tgRefItem, tgRefLotGrp and tgRefBoQCtgy in document
        /// order; the Items attributes decide which type each XML element becomes.
        /// </summary>
        private object[] itemsField;

        private decimal[] wgChangeRateField;

        public tgWgChange()
        {
            this.lblRefWageField = null;
            this.redPriceCompField = default(decimal);
            this.redPriceCompFieldSpecified = false;
            this.itemsField = null;
            this.wgChangeRateField = null;
        }

        /// <summary>
        /// Produces a copy with new arrays, so later changes to either object's arrays do not reach
        /// the other. A label of null stays null.
        /// </summary>
        public tgWgChange(tgWgChange src, LoadStatistics loadStatistics)
        {
            // String ReferenceToGroupOfHourlyRates

            if (src.lblRefWageField != null)
                this.lblRefWageField = src.lblRefWageField;

            // Decimal
            this.redPriceCompField = src.redPriceCompField;
            this.redPriceCompFieldSpecified = src.redPriceCompFieldSpecified;

            // Items
            if (src.itemsField != null)
            {
                // The new array keeps the source length and order. Each reference is copied by its
                // own copy constructor.
                this.itemsField = new Object[src.itemsField.Length];
                int i = 0;
                foreach (object o in src.itemsField)
                {
                    if (o is tgRefBoQ)
                    {
                        this.itemsField[i++] = new tgRefBoQ((tgRefBoQ)o);
                    }
                    else if (o is tgRefItem)
                    {
                        this.itemsField[i++] = new tgRefItem((tgRefItem)o);
                    }
                    else if (o is tgRefLotGrp)
                    {
                        this.itemsField[i++] = new tgRefLotGrp((tgRefLotGrp)o);
                    }
                    else if (o is tgRefBoQCtgy)
                    {
                        this.itemsField[i++] = new tgRefBoQCtgy((tgRefBoQCtgy)o);
                    }
                    else
                    {
                        // E1158 marks an unknown object type found while copying. The element is
                        // not copied, and the fatal error goes to both the error text list and the
                        // message list.
                        string sMsg = "Falscher Objekttyp in tgWgChange";
                        tMessage m = new tMessage("E1158", "GAEB_DA_XML.Convert", "GaebXmlData.tgWgChange", "tgWgChange", "Error", "Falscher Objekttyp", sMsg, null);
                        loadStatistics.AddFatalError(sMsg);
                        loadStatistics.MessagesAward.AddError(m);
                    }
                }
            }
            // Decimal[]
            if (src.wgChangeRateField != null)
            {
                // Decimals are value types, so copying them element by element gives a fully
                // separate array.
                this.wgChangeRateField = new Decimal[src.wgChangeRateField.Length];
                int i = 0;
                foreach (decimal d in src.wgChangeRateField)
                    this.wgChangeRateField[i++] = d;
            }
        }

        /// <summary>
        /// Unlike tgLotGrp, this node sets no ElementType. Its heading row shows the wage label, or
        /// an empty cell when there is none.
        /// </summary>
        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            DataClass myNode = new DataClass(parentInfo.VatRateCenter);
            myNode.Name = "Lohnänderung";
            MarkupElement radixMe = new MarkupElement(ElementType.Root);
            myNode.Markup = radixMe;

            MarkupElement tableME = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(new int[] {120,0 ,100}));
            radixMe.Children.Add(tableME);
            //--- Erste Zeile
            MarkupElement rowME = TableElementBuilder.Row(
                TableElementBuilder.Cell(myNode.Name, null, "font-weight:bold;"),
                TableElementBuilder.Cell(this.LblRefWage ?? ""),
                TableElementBuilder.Cell(""));
            tableME.Children.Add(rowME);

            // Items is null when the XML had no reference elements; then only the heading row is
            // built.
            if (this.Items != null)
            {
                foreach (object o in this.Items)
                {
                    if (o is tgRefBoQ)
                    {
                        tgRefBoQ refBoq = (tgRefBoQ)o;
                        MarkupElement cell = new MarkupElement(ElementType.td);
                        cell.Children.AddRange(refBoq.MarkupElements(parentInfo));
                        rowME = TableElementBuilder.Row(
                            TableElementBuilder.Cell(""),
                            cell,
                            TableElementBuilder.Cell(""));
                        tableME.Children.Add(rowME);
                    }
                    else if (o is tgRefItem)
                    {
                        tgRefItem refItem = (tgRefItem)o;
                        MarkupElement cell = new MarkupElement(ElementType.td);
                        cell.Children.AddRange(refItem.MarkupElements(parentInfo));

                        rowME = TableElementBuilder.Row(
                            TableElementBuilder.Cell(""),
                            cell,
                            TableElementBuilder.Cell(""));
                        tableME.Children.Add(rowME);
                    }
                    else if (o is tgRefLotGrp)
                    {
                        tgRefLotGrp refLotGrNo = (tgRefLotGrp)o;
                        MarkupElement cell = new MarkupElement(ElementType.td);
                        cell.Children.AddRange(refLotGrNo.MarkupElements(parentInfo));
                        rowME = TableElementBuilder.Row(
                            TableElementBuilder.Cell(""),
                            cell,
                            TableElementBuilder.Cell(""));
                        tableME.Children.Add(rowME);
                    }

                    else if (o is tgRefBoQCtgy)
                    {
                        tgRefBoQCtgy refLotNo = (tgRefBoQCtgy)o;
                        MarkupElement cell = new MarkupElement(ElementType.td);
                        cell.Children.AddRange(refLotNo.MarkupElements(parentInfo));
                        rowME = TableElementBuilder.Row(
                            TableElementBuilder.Cell(""),
                            cell,
                            TableElementBuilder.Cell(""));
                        tableME.Children.Add(rowME);
                    }
                    else
                    {
                        // E1159 carries the parent's OZ and ID as message source, so the error can
                        // be traced to the position that holds this wage change.
                        string sMsg = "Falsches Objekt in tgWgChange";
                        tMessageSource msgSource = new tMessageSource(parentInfo.OZ, parentInfo.ID);
                        tMessage m = new tMessage("E1159", "GAEB_DA_XML.Convert", "GaebXmlData.tgWgChange", "UpdateTree", "Error", "Falsches Objekt", sMsg, msgSource);
                        parentInfo.LoadStats.AddFatalError(sMsg);
                        parentInfo.LoadStats.MessagesAward.AddError(m);
                    }
                }
            }
            // The node is added even after an unknown object was reported, so the tree keeps the
            // rows that did render.
            treeNode.AddChild(myNode);
        }

        /// <summary>
        /// Each part is taken from x84 only when x84 has it. For example, if x84 has
        /// RedPriceCompSpecified false and an empty Items array, this object's reduced price and
        /// items stay as they were. LblRefWage is never changed here.
        /// </summary>
        public void Merge(tgWgChange x84, LoadStatistics loadStatistics)
        {
            //Decimal
            if (x84.redPriceCompFieldSpecified)
            {
                this.redPriceCompField = x84.redPriceCompField;
                this.redPriceCompFieldSpecified = x84.redPriceCompFieldSpecified;
            }
            // Items
            if (x84.itemsField != null && x84.itemsField.Length != 0)
            {
                // The other object's items replace this list entirely; they are not appended.
                this.itemsField = new Object[x84.itemsField.Length];
                int i = 0;
                foreach (object o in x84.itemsField)
                {
                    if (o is tgRefBoQ)
                    {
                        this.itemsField[i++] = new tgRefBoQ((tgRefBoQ)o);
                    }
                    else if (o is tgRefItem)
                    {
                        this.itemsField[i++] = new tgRefItem((tgRefItem)o);
                    }
                    else if (o is tgRefLotGrp)
                    {
                        this.itemsField[i++] = new tgRefLotGrp((tgRefLotGrp)o);
                    }
                    else if (o is tgRefBoQCtgy)
                    {
                        this.itemsField[i++] = new tgRefBoQCtgy((tgRefBoQCtgy)o);
                    }
                    else
                    {
                        string sMsg = "Falscher Objekttyp in tgWgChange";
                        // E1160 is the Merge counterpart of E1158, with the same handling of
                        // unknown element types.
                        tMessage m = new tMessage("E1160", "GAEB_DA_XML.Convert", "GaebXmlData.tgWgChange", "Merge", "Error", "Falscher Objekttyp", sMsg, null);
                        loadStatistics.AddFatalError(sMsg);
                        loadStatistics.MessagesAward.AddError(m);
                    }
                }
            }
            // Decimal[]
            if (x84.wgChangeRateField != null && x84.wgChangeRateField.Length != 0)
            {
                // As with Items, a non-empty rate list replaces the existing one instead of
                // extending it.
                this.wgChangeRateField = new Decimal[x84.wgChangeRateField.Length];
                int i = 0;
                foreach (decimal d in x84.wgChangeRateField)
                    this.wgChangeRateField[i++] = d;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string LblRefWage {
            get {
                return this.lblRefWageField;
            }
            set {
                this.lblRefWageField = value;
            }
        }

        public decimal RedPriceComp {
            get {
                return this.redPriceCompField;
            }
            set {
                this.redPriceCompField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RedPriceCompSpecified {
            get {
                return this.redPriceCompFieldSpecified;
            }
            set {
                this.redPriceCompFieldSpecified = value;
            }
        }

        /// <summary>
        /// The element name picks the type on reading, for example RefLotGrNo becomes tgRefLotGrp.
        /// On writing, each object's runtime type picks the element name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RefBoQ", typeof(tgRefBoQ))]
        [System.Xml.Serialization.XmlElementAttribute("RefItem", typeof(tgRefItem))]
        [System.Xml.Serialization.XmlElementAttribute("RefLotGrNo", typeof(tgRefLotGrp))]
        [System.Xml.Serialization.XmlElementAttribute("RefLotNo", typeof(tgRefBoQCtgy))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <summary>
        /// Each WgChangeRate element adds one decimal, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("WgChangeRate")]
        public decimal[] WgChangeRate {
            get {
                return this.wgChangeRateField;
            }
            set {
                this.wgChangeRateField = value;
            }
        }
    }
}
