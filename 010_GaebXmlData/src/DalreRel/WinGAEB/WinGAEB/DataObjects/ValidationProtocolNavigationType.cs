namespace DalreRel.WinGAEB.WinGAEB.DataObjects
{
    /// <summary>
    /// The numeric values are fixed at 0 and 1, so stored values stay stable.
    /// </summary>
    public enum ValidationProtocolNavigationType
    {
        /// <summary>
        /// navigates to website, not an inhouse gaeb item
        /// </summary>
        NavigateToWebsite = 0,

        /// <summary>
        /// represents a valid navigation item and nav allowed
        /// </summary>
        NavigateToItem = 1
    }
}
