/*
 * Enumerations for input field kinds, GAEB version, editor state and sub-state. Each starts
 * numbering at zero with a neutral member (None, NoFileOpen, NoSubState), so an unset field or
 * default value lands on that member.
 */
using System.Xml.Serialization;

using System.Windows.Forms;
using System.Xml.Xsl;

using WinGAEB.Tools;

namespace WinGAEB
{
    /// <summary>
    /// Serialized by member name under its XML namespace, so renaming a member changes the XML.
    /// </summary>
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    public enum GaebInputFieldType
    {
        None,
        Quantity,
        UnitPrice,
        Pricesplit,
        BidderComplement,
        BidderComment,
        DiscountPercent,
        DiscountAmount,
        CashDiscount,
        Vat,
        SumPrice,
        SumPriceAfterDisc,
        SumPriceGross,
        Address,
        Formula
    }

    public enum GaebVersion
    {
        None,
        Version31,
        Version32
    }

    public enum State
    {
        NoFileOpen,
        ReadOnlyFileOpen,
        EditingPrices,
        EditingQuantities,
        UpDownBid
    }

    public enum SubState
    {
        NoSubState,
        MastAgree
    }

}
