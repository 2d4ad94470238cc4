/*
 * Extends the GAEB XML data model with hand-written types and helpers. It covers quantity
 * determinations, a cost-component label with a GAEB 90 type mapping, and agreement info. Quantity
 * lines are built by copying each catalog assignment's ID and code into the X31 assignment type
 * and pairing them with the quantity in a tgQDetermItem. BIM links are gathered by
 * tgQtyDeterm.GetAllBimLinks, which asks each item's BimLinksAsString for its codes. That method
 * keeps codes whose catalog ID is among the parent's BIM catalog IDs and, if a link file was
 * loaded globally, whose code appears in it. Codes from all items are joined with tabs.
 */
using System;
using System.Xml.Serialization;

namespace GaebXmlData
{
    [System.SerializableAttribute()]
    public class tgQDeterm
    {
        private decimal qtyField;
        /// <summary>
        /// XmlSerializer reads the QtySpecified property by naming convention: when it is false,
        /// Qty is left out of the output.
        /// </summary>
        private bool qtyFieldSpecified;
        private GaebXmlX31Data.tgQDetermItem[] qDetermItemField;

        public decimal Qty
        {
            get { return this.qtyField; }
            set { this.qtyField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified
        {
            get { return this.qtyFieldSpecified; }
            set { this.qtyFieldSpecified = value; }
        }

        /// <summary>
        /// With no element name given, each array entry is written as a repeated QDetermItem
        /// element with no wrapping element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute()]
        public GaebXmlX31Data.tgQDetermItem[] QDetermItem
        {
            get { return this.qDetermItemField; }
            set { this.qDetermItemField = value; }
        }

        public tgQDeterm()
        {
            this.qtyField = default(decimal);
            this.qtyFieldSpecified = false;
            this.qDetermItemField = null;
        }

        /// <summary>
        /// Creates n items whose constructor flag alternates, starting with true. For n = 3 the
        /// flags are true, false, true. A value of n zero or below leaves an empty array, and Qty
        /// stays unspecified.
        /// </summary>
        public tgQDeterm(int n)
        {
            this.qtyField = default(decimal);
            this.qtyFieldSpecified = false;
            var items = new System.Collections.Generic.List<GaebXmlX31Data.tgQDetermItem>();
            for (int i = 0; i < n; i++)
            {
                items.Add(new GaebXmlX31Data.tgQDetermItem(i % 2 == 0));
            }
            this.qDetermItemField = items.ToArray();
        }

        /// <summary>
        /// Returns a new instance whose Qty is marked specified and which holds exactly one item
        /// carrying the same quantity.
        /// </summary>
        public static tgQDeterm BuildQtyLine(decimal qty, tgCtlgAssign[] ctlgItems)
        {
            var qDeterm = new tgQDeterm();
            qDeterm.Qty = qty;
            qDeterm.QtySpecified = true;

            GaebXmlX31Data.tgCtlgAssign1[] assigns1 = null;
            // A null or empty ctlgItems leaves assigns1 null, so the item is built without
            // assignments.
            if (ctlgItems != null && ctlgItems.Length > 0)
            {
                assigns1 = new GaebXmlX31Data.tgCtlgAssign1[ctlgItems.Length];
                var i = 0;
                foreach (var assign in ctlgItems)
                {
                    assigns1[i++] = new GaebXmlX31Data.tgCtlgAssign1(assign.CtlgID, assign.CtlgCode);
                }
            }
            qDeterm.QDetermItem = new GaebXmlX31Data.tgQDetermItem[]
            {
                new GaebXmlX31Data.tgQDetermItem(qty, assigns1)
            };
            return qDeterm;
        }

        /// <summary>
        /// Unlike BuildQtyLine, this keeps existing items and appends a new one, while Qty is
        /// overwritten with the latest value. For example, calls with 5 and then 3 leave Qty at 3
        /// and two items.
        /// </summary>
        public void AddQtyLine(decimal qty, tgCtlgAssign[] ctlgItems)
        {
            this.Qty = qty;
            this.QtySpecified = true;

            GaebXmlX31Data.tgCtlgAssign1[] assigns1 = null;
            if (ctlgItems != null && ctlgItems.Length > 0)
            {
                assigns1 = new GaebXmlX31Data.tgCtlgAssign1[ctlgItems.Length];
                var i = 0;
                foreach (var assign in ctlgItems)
                {
                    assigns1[i++] = new GaebXmlX31Data.tgCtlgAssign1(assign.CtlgID, assign.CtlgCode);
                }
            }
            // Arrays cannot grow, so existing items are copied into a list, the new item is added,
            // and the array is rebuilt.
            var items = new System.Collections.Generic.List<GaebXmlX31Data.tgQDetermItem>();
            if (this.QDetermItem != null)
            {
                foreach (var item in this.QDetermItem)
                {
                    items.Add(item);
                }
            }
            items.Add(new GaebXmlX31Data.tgQDetermItem(qty, assigns1));
            this.QDetermItem = items.ToArray();
        }

        /// <summary>
        /// A specified, nonzero Qty is enough to count as non-empty. A Qty of zero, or an
        /// unspecified one, falls through to the item check. There, null items are skipped and the
        /// first item that is not empty ends the loop.
        /// </summary>
        public bool Empty()
        {
            bool empty = true;
            if (this.QtySpecified && this.Qty != decimal.Zero)
            {
                empty = false;
            }
            else if (this.QDetermItem != null && this.QDetermItem.Length > 0)
            {
                foreach (var item in this.QDetermItem)
                {
                    if (item != null && !item.IsEmpty())
                    {
                        empty = false;
                        break;
                    }
                }
            }
            return empty;
        }
    }

    /// <summary>
    /// Wraps a single string and converts to and from string implicitly, so a string can be
    /// assigned where a myBreak is expected.
    /// </summary>
    public class myBreak
    {
        private string _member;

        public myBreak() { this._member = null; }
        /// <summary>
        /// Copies the wrapped string from another instance.
        /// </summary>
        public myBreak(myBreak init) { this._member = init._member; }

        public static implicit operator myBreak(string value) { return new myBreak { _member = value }; }
        public static implicit operator string(myBreak value) { return value._member; }
    }

    public class tgLblUpComp
    {
        private tgUpCompType typeField;
        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgUpCompType Type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        /// <summary>
        /// The value is written as the element's text content, while Type goes into an attribute.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute(DataType = "normalizedString")]
        public string Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }

        /// <summary>
        /// Matching is exact and case-sensitive after trimming. For example, " Lohn " maps to
        /// Wages, but "lohn" maps to Unknown. Null, whitespace-only, or unmatched input gives
        /// Unknown.
        /// </summary>
        public static tgUpCompType TypeFromGaeb90(string gaeb90type)
        {
            tgUpCompType type = tgUpCompType.Unknown;
            if (!String.IsNullOrWhiteSpace(gaeb90type))
            {
                gaeb90type = gaeb90type.Trim();
                switch (gaeb90type)
                {
                    case "Löhne":
                    case "Lohn":
                        type = tgUpCompType.Wages;
                        break;
                    case "Stoffe":
                    case "Material":
                        type = tgUpCompType.Materials;
                        break;
                    case "Gerät":
                    case "Geräte":
                        type = tgUpCompType.Plant;
                        break;
                    case "Sonstiges":
                        type = tgUpCompType.Miscellaneous;
                        break;
                    default:
                        type = tgUpCompType.Unknown;
                        break;
                }
            }
            return type;
        }
    }

    public class tgIndivAgrInfo
    {
        private string infoPersonField;
        private string attestPersonField;
        private tgMLText cnstSiteLocField;

        public string InfoPerson { get { return this.infoPersonField; } set { this.infoPersonField = value; } }
        public string AttestPerson { get { return this.attestPersonField; } set { this.attestPersonField = value; } }
        public tgMLText CnstSiteLoc { get { return this.cnstSiteLocField; } set { this.cnstSiteLocField = value; } }
    }

    public class tgQtyDeterm
    {
        private decimal qtyField;
        private bool qtyFieldSpecified;
        private System.Collections.Generic.List<GaebXmlX31Data.tgQDetermItem> qDetermItemField;

        public tgQtyDeterm()
        {
            // Starting with an empty list lets callers use Count and Add without a null check.
            this.qDetermItemField = new System.Collections.Generic.List<GaebXmlX31Data.tgQDetermItem>();
        }

        public decimal Qty { get { return this.qtyField; } set { this.qtyField = value; } }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified { get { return this.qtyFieldSpecified; } set { this.qtyFieldSpecified = value; } }

        /// <summary>
        /// Each list entry is serialized as a separate QDetermItem element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("QDetermItem")]
        public System.Collections.Generic.List<GaebXmlX31Data.tgQDetermItem> QDetermItem
        {
            get { return this.qDetermItemField; }
            set { this.qDetermItemField = value; }
        }

        /// <summary>
        /// Joins the non-blank link strings of all items with tabs and returns null when none are
        /// found. For items yielding "A", "" and "B\tC", the result is "A\tB\tC".
        /// </summary>
        public string GetAllBimLinks(FenveLin.InfoClass parentInfo)
        {
            string ret = null;
            if (this.QDetermItem?.Count > 0)
            {
                // Marks that no string has been taken yet, so the first one is used without a
                // leading tab.
                bool heSet = true;
                foreach (GaebXmlX31Data.tgQDetermItem det in this.QDetermItem)
                {
                    // A null item yields null here, which the blank check then skips.
                    string tempStr = det?.GetAllBimLinks(parentInfo);
                    if (!String.IsNullOrWhiteSpace(tempStr))
                    {
                        if (heSet)
                        {
                            heSet = false;
                            ret = tempStr;
                        }
                        else
                        {
                            ret = ret + "\t" + tempStr;
                        }
                    }
                }
            }
            return ret;
        }
    }

}

namespace GaebXmlX31Data
{
    public partial class tgQDetermItem
    {
        /// <summary>
        /// Delegates to BimLinksAsString, so this returns "" rather than null when nothing matches.
        /// </summary>
        public string GetAllBimLinks(FenveLin.InfoClass parentInfo)
        {
            return this.BimLinksAsString(parentInfo);
        }

        public string BimLinksAsString(FenveLin.InfoClass parentInfo)
        {
            String ret = "";
            bool heSet = true;
            if (this.CtlgAssign != null)
            {
                foreach (tgCtlgAssign1 actAssign in this.CtlgAssign)
                {
                    // Assignments with an empty ID are skipped. parentInfo is dereferenced here,
                    // at the first assignment with a non-empty ID.
                    if (!String.IsNullOrEmpty(actAssign.CtlgID) && parentInfo.BimCatalogIds.Contains(actAssign.CtlgID))
                    {
                        bool includeLink = true;
                        // An empty link-file set means no extra filter is applied, so every
                        // assignment from a BIM catalog is kept.
                        if (FenveLin.ParserGlobals.Instance.BimLinksFromLinkFile.Count > 0)
                        {
                            includeLink = FenveLin.ParserGlobals.Instance.BimLinksFromLinkFile.Contains(actAssign.CtlgCode);
                        }
                        if (includeLink)
                        {
                            // The first kept code starts the string, and later codes are appended
                            // after a tab.
                            if (heSet)
                            {
                                ret = actAssign.CtlgCode;
                                heSet = false;
                            }
                            else
                            {
                                ret = ret + "\t" + actAssign.CtlgCode;
                            }
                        }
                    }
                }
            }
            return ret;
        }
    }
}
