/*
 * Models one breakdown level of a bill of quantities (BoQ) and the ways that level is compared,
 * displayed and copied. The class round-trips through XmlSerializer, carrying a level type, an
 * optional label, a digit count held as a string, a numbering flag and an optional alignment.
 * Instances are cloned whole, sliced as arrays or reduced to a stripped copy. Two comparison
 * methods set the type and trimmed length of one level against another. The markup methods build a
 * header row and matching data rows for a four-column table.
 */
namespace GaebXmlData {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using FenveLin;
    using FenveLin.LoadStatistics;
    using FenveLin.DataObjects;
    
    /// <summary>
    /// Hidden from IntelliSense but public so XmlSerializer can read and write it, which is also
    /// why it needs the parameterless constructor.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgBoQBkdn {
        
        private tgBoQBkdnType typeField;
        
        private string lblBoQBkdnField;
        
        private string lengthField;
        
        private tgYesNo numField;
        
        private tgLeftRight alignmentField;
        
        /// <summary>
        /// Paired with AlignmentSpecified; while false, Alignment stays at its default and is not
        /// meant to be written.
        /// </summary>
        private bool alignmentFieldSpecified;
        
        public tgBoQBkdnType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string LblBoQBkdn
        {
            get
            {
                return this.lblBoQBkdnField;
            }
            set
            {
                this.lblBoQBkdnField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string Length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }
        
        public tgYesNo Num
        {
            get
            {
                return this.numField;
            }
            set
            {
                this.numField = value;
            }
        }
        
        public tgLeftRight Alignment
        {
            get
            {
                return this.alignmentField;
            }
            set
            {
                this.alignmentField = value;
            }
        }
        
        /// <summary>
        /// XmlSerializer's Specified convention means Alignment is only emitted when this is true,
        /// and it is set to true when the element was present on read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlignmentSpecified
        {
            get
            {
                return this.alignmentFieldSpecified;
            }
            set
            {
                this.alignmentFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Defaults are Lot type, numbering Yes and left alignment marked unspecified, so a new
        /// level writes no Alignment element.
        /// </summary>
        public tgBoQBkdn() {
            this.typeField = tgBoQBkdnType.Lot;
            this.lblBoQBkdnField = null;
            this.lengthField = null;
            this.numField = tgYesNo.Yes;
            this.alignmentField = tgLeftRight.left;
            this.alignmentFieldSpecified = false;
        }
        
        /// <summary>
        /// Starts from the defaults and then copies every field; the strings are only copied when
        /// non-null, leaving them null otherwise.
        /// </summary>
        public tgBoQBkdn(tgBoQBkdn src) : this() {
            this.typeField = src.typeField;
            if (src.lblBoQBkdnField != null) this.lblBoQBkdnField = src.lblBoQBkdnField;
            if (src.lengthField != null) this.lengthField = src.lengthField;
            this.numField = src.numField;
            this.alignmentField = src.alignmentField;
            this.alignmentFieldSpecified = src.alignmentFieldSpecified;
        }
        /// <summary>
        /// Returns a new array that shares the element references with the source and can drop the
        /// first and/or last entry. Example: 5 items with both cuts gives len 3 and copies source
        /// indices 1 to 3.
        /// </summary>
        public static tgBoQBkdn[] CopyArray(tgBoQBkdn[] srcArray, bool cutFirst, bool cutLast)
        {
            tgBoQBkdn[] result = null;
            if(srcArray != null)
            {
                int idx_src=0, idx_dst = 0, len = srcArray.Length;
                if(cutFirst) { len--; idx_src++; }
                if(cutLast) { len--; }
                // A null source, or one too short for the cuts (e.g. 1 item with both cuts gives
                // len -1), returns null rather than an empty array.
                if(len > 0)
                {
                    result = new tgBoQBkdn[len];
                    while(idx_dst < len)
                    {
                        result[idx_dst++] = srcArray[idx_src++];
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Header row for the table whose data rows come from the instance overload; its column
        /// order must match that overload.
        /// </summary>
        public static List<MarkupElement> MarkupElements()
        {
            List<MarkupElement> result = new List<MarkupElement>();
            MarkupElement row = TableElementBuilder.Row(
                TableElementBuilder.CellWithMargin(""),
                TableElementBuilder.CellWithMargin("Ebene:"),
                TableElementBuilder.CellWithMargin("Typ:"),
                TableElementBuilder.CellWithMargin("Länge:"));
            result.Add(row);
            return result;
        }
        /// <summary>
        /// The first cell is blank and the second is supplied by the caller, followed by the label
        /// or type and the raw Length string.
        /// </summary>
        public List<MarkupElement> MarkupElements(MarkupElement secondCell)
        {
            List<MarkupElement> result = new List<MarkupElement>();
            MarkupElement row = TableElementBuilder.Row(
                TableElementBuilder.CellWithMargin(""),
                secondCell,
                TableElementBuilder.CellWithMargin(string.Format("{0}", this.LabelOrType())),
                TableElementBuilder.CellWithMargin(string.Format("{0}", this.Length)));
            result.Add(row);
            return result;
        }
        /// <summary>
        /// An explicit label wins unless it is null or whitespace, and then the type's fixed
        /// caption is used; an unmatched type gives an empty string.
        /// </summary>
        public string LabelOrType()
        {
            string retVal = this.LblBoQBkdn;
            if (string.IsNullOrWhiteSpace(retVal))
            {
                switch (this.typeField)
                {
                    case tgBoQBkdnType.BoQLevel: retVal = "Gliederungsebene"; break;
                    case tgBoQBkdnType.Index:    retVal = "Index"; break;
                    case tgBoQBkdnType.Item:     retVal = "Position"; break;
                    case tgBoQBkdnType.Lot:      retVal = "Los"; break;
                    default: retVal = ""; break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds a short pattern with one character per digit of Length. Example: Item with Length
        /// "02" gives "PP", and BoQLevel with Length "2" at level 3 gives "33".
        /// </summary>
        public string ToShortString(int level)
        {
            string retVal = "";
            int numLevels;
            // Leading zeros are stripped before parsing, so "00" becomes an empty string that
            // fails TryParse and yields "".
            if(int.TryParse(this.Length.TrimStart(new char[] { '0' }), out numLevels))
            {
                switch(this.Type)
                {
                    case tgBoQBkdnType.BoQLevel: for (int i = 0; i < numLevels; i++) retVal += level.ToString(); break;
                    case tgBoQBkdnType.Index:    for (int i = 0; i < numLevels; i++) retVal += "I";  break;
                    case tgBoQBkdnType.Item:     for (int i = 0; i < numLevels; i++) retVal += "P";  break;
                    case tgBoQBkdnType.Lot:      for (int i = 0; i < numLevels; i++) retVal += "L";  break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// The result has three states: true for a match, false for a mismatch, and null for a
        /// level whose length matches but whose type is Lot on one side and BoQLevel on the other.
        /// </summary>
        public Nullable<bool> SameTypeAndLength(tgBoQBkdn cmp)
        {
            Nullable<bool> ret = false;
            if (this == null)
            {
                if (cmp == null)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            else
            {
                if (cmp == null)
                {
                    ret = false;
                }
                else
                {
                    // Lengths are compared first as written and then with leading zeros stripped,
                    // so "003" and "3" count as equal. The Lot/BoQLevel pairing is checked in both
                    // directions.
                    if (this.Type == cmp.Type && this.Length == cmp.Length)
                    {
                        ret = true;
                    }
                    else if (this.Type == cmp.Type && this.Length.TrimStart(new char[] { '0' }) == cmp.Length.TrimStart(new char[] { '0' }))
                    {
                        ret = true;
                    }
                    else if (this.Type == tgBoQBkdnType.Lot && cmp.Type == tgBoQBkdnType.BoQLevel && this.Length.TrimStart(new char[] { '0' }) == cmp.Length.TrimStart(new char[] { '0' }))
                    {
                        ret = null;
                    }
                    else if (cmp.Type == tgBoQBkdnType.Lot && this.Type == tgBoQBkdnType.BoQLevel && this.Length.TrimStart(new char[] { '0' }) == cmp.Length.TrimStart(new char[] { '0' }))
                    {
                        ret = null;
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Same as the type part of SameTypeAndLength but with Length ignored. Lot against BoQLevel
        /// in either order gives sameExeptLot. Index against BoQLevel gives sameExeptIndexRhs when
        /// this side is Index and sameExeptIndexLhs when this side is BoQLevel.
        /// </summary>
        public GaebXmlData.tgGAEB.SameStructureReturn SameType(tgBoQBkdn cmp)
        {
            tgGAEB.SameStructureReturn ret = tgGAEB.SameStructureReturn.unknown;
            if (this == null)
            {
                if (cmp == null)
                {
                    ret = tgGAEB.SameStructureReturn.unknown;
                }
                else
                {
                    ret = tgGAEB.SameStructureReturn.different;
                }
            }
            else
            {
                if (cmp == null)
                {
                    ret = tgGAEB.SameStructureReturn.different;
                }
                else
                {
                    if (this.Type == cmp.Type)
                    {
                        ret = tgGAEB.SameStructureReturn.same;
                    }
                    else if(this.Type == GaebXmlData.tgBoQBkdnType.Lot && cmp.Type== GaebXmlData.tgBoQBkdnType.BoQLevel)
                    {
                        ret = tgGAEB.SameStructureReturn.sameExeptLot;
                    }
                    else if (this.Type == GaebXmlData.tgBoQBkdnType.BoQLevel && cmp.Type == GaebXmlData.tgBoQBkdnType.Lot)
                    {
                        ret = tgGAEB.SameStructureReturn.sameExeptLot;
                    }
                    else if (this.Type == GaebXmlData.tgBoQBkdnType.Index && cmp.Type == GaebXmlData.tgBoQBkdnType.BoQLevel)
                    {
                        ret = tgGAEB.SameStructureReturn.sameExeptIndexRhs;
                    }
                    else if (this.Type == GaebXmlData.tgBoQBkdnType.BoQLevel && cmp.Type == GaebXmlData.tgBoQBkdnType.Index)
                    {
                        ret = tgGAEB.SameStructureReturn.sameExeptIndexLhs;
                    }
                    else
                    {
                        ret = tgGAEB.SameStructureReturn.different;
                    }
                }
            }
            return ret;
        }

        public tgBoQBkdn GetReducedXML(LoadStatistics loadStatistics)
        {
            // The initializer runs after the parameterless constructor, so the label is dropped
            // and alignment stays left and unspecified. Only type, length and numbering carry
            // over.
            tgBoQBkdn result = new tgBoQBkdn
            {
                typeField = this.typeField,
                lblBoQBkdnField = null,
                lengthField = this.lengthField,
                numField = this.numField
            };
            return result;
        }
    }
}
