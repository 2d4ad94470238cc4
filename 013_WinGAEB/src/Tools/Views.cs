/*
 * Names the views that can be shown, including a start view without a license.
 */
namespace WinGAEB.Tools
{
    // list of views
    public enum Views
    {
        StartView, 
        StartViewNoLicense, 
        LVView, 
        NoPositions
    }
}
