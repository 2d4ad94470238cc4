/*
 * Choices for moving to a position: first, previous, next or last, some limited to open positions.
 */
namespace WinGAEB.Tools
{
    public enum PositionSearchOption
    {

        FirstPos,
        FirstOpenPos,
        PreviousPos,
        PreviousOpenPos,
        NextPos,
        NextOpenPos,
        LastPos
    }
}
