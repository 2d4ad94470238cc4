/*
 * Editable markup flags: empty states in bits 0 to 4, filled ones in bits 8 to 11, others in bits
 * 5 to 7 and 12 to 17.
 */
namespace FenveLin {
    using System;

    [Flags]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum EditableMarkupElementType
    {
        /// <summary>
        /// HasFlag(NotEditable) is true for every value, because its mask is 0.
        /// </summary>
        NotEditable = 0,
        EmptyBidderComment = 1 << 0,
        EmptyDiscount = 1 << 1,
        EmptyPrice = 1 << 2,
        EmptyBidderComplement = 1 << 3,
        EmptyStrikeDisc = 1 << 4,
        BD = 1 << 5,
        NP = 1 << 6,
        RT = 1 << 7,
        /// <summary>
        /// Each Filled member is its Empty partner shifted left by 8: EmptyPrice 4 becomes
        /// FilledPrice 1024.
        /// </summary>
        FilledBidderComment = 1 << 8,
        FilledDiscount = 1 << 9,
        FilledPrice = 1 << 10,
        FilledBidderComplement = 1 << 11,
        Bill = 1 << 12,
        ShortTextMulti = 1 << 13,
        LongTextMulti = 1 << 14,
        EditableMarkupElementType_LT = 1 << 15,
        EditableMarkupElementType_BW = 1 << 16,
        EditableMarkupElementType_AO = 1 << 17,
    }
}
