/*
 * Two enumerations of print view and UI filter states, each using zero as the unset value.
 */
namespace WinGAEB.DataObjects
{
    public enum PrintViewState
    {
        Unknown = 0,
        All = 1,
        Structure = 2,
        PositionList = 3,
        Compilation = 4
    }

    public enum UIViewStateFilter
    {
        NotSet = 0,
        OpenPositions = 1,
        BidderDataIndex = 2
    }
}
