/*
 * Outcomes a license selector window can report, including no result at all.
 */
using System.Windows;
using System.Windows.Controls;
using WinGAEB.CopyProtection;

namespace WinGAEB.CopyProtection
{
    public enum LicenseSelctorWindowResults
    {

        NoResult,
        Viewer,
        EnterLicense,
        Quit
    }
}
