/*
 * Enumerations describing markup and data elements: which markup parts an element has, which are
 * editable and whether they are filled, what a container holds, the data element kind, editor
 * input kinds, number formats and element tags. The four [Flags] types let one value hold several
 * facts combined with OR; the rest are plain sequences from zero. Enums tagged with XmlType are
 * serialized by member name, so renaming a member changes stored XML.
 */
using System;
using System.Xml.Serialization;

using WinGAEB.Tools;

namespace WinGAEB {
    /// <summary>
    /// None is zero, so HasFlag(None) is true for every value; test for it with equality instead.
    /// </summary>
    [Flags]
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum MarkupElementType {
        None = 0x0,
        CompleteText = 0x1,
        OutlineText = 0x2,
        UPCompX = 0x4,
        ItemType = 0x8,
        QtySplit = 0x10,
        CtlgNo = 0x20,
        OutlineTextMulti = 0x40,
        VatControl = 0x80,
        TotalsSum = 0x100,
        CompleteTextUnswitched = 0x200,
    }

    /// <summary>
    /// Each Empty flag sits in the low byte and its Filled counterpart is the same bit shifted left
    /// by 8, e.g. EmptyPrice 0x4 becomes FilledPrice 0x400.
    /// </summary>
    [Flags]
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum EditableMarkupElementType {
        NotEditable = 0x0,
        EmptyBidderComment = 0x1,
        FilledBidderComment = 0x100,
        EmptyDiscount = 0x2,
        FilledDiscount = 0x200,
        EmptyPrice = 0x4,
        FilledPrice = 0x400,
        EmptyBidderComplement = 0x8,
        FilledBidderComplement = 0x800
    }
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    [Flags]
    public enum ContainsEditableMarkupElementType {
        Unknown = 0x0,
        ContainsEmptyBidderComment = 0x1,
        ContainsFilledBidderComment = 0x2,
        ContainsEmptyPrice = 0x10,
        ContainsFilledPrice = 0x20,
        ContainsEmptyBidderComplement = 0x40,
        ContainsFilledBidderComplement = 0x80,
        ContainsNoEditableMarkup = 0x100,
        ContainsNoEditableMarkupIsHeader = 0x200,

        /// <summary>
        /// The groups evaluate to OpenEntries 0x250, FilledEntries 0x2A0 and BidderDataIndex 0x2C2;
        /// the header bit 0x200 is part of all three.
        /// </summary>
        OpenEntries = ContainsEmptyPrice | ContainsEmptyBidderComplement | ContainsNoEditableMarkupIsHeader,
        FilledEntries = ContainsFilledPrice | ContainsFilledBidderComplement | ContainsNoEditableMarkupIsHeader,
        BidderDataIndex = ContainsFilledBidderComment | ContainsEmptyBidderComplement | ContainsFilledBidderComplement | ContainsNoEditableMarkupIsHeader
    }

    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    [Flags]
    public enum DataElementType {
        None = 0x0,
        Position = 0x1,
        Structure = 0x2,
        TopStructure = 0x4,
        HeaderInfo = 0x8,
        Preface = 0x10,
        Trailer = 0x20,
        SignatureLine = 0x40,
        StructureRemark = 0x80,
        LotGrp = 0x100
    }

    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum EditableElementType {
        eNumber,
        eText,
        eMultiline,
        eFormula,
        eFormulaComment,
        eDate
    }

    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum NumberFormatType {
        eNAN,
        eAmount,
        eCurrency,
        ePercentage,
        eSignedPercentage,
        eUInteger,
        eDate
    }

    // for easier Listing
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum ElementType {
        Root, Image, div, ol, p, span, table, ul, br, pbr, li, tr, td, th, twr, twd, btn, lnk, cbb
    }
}
