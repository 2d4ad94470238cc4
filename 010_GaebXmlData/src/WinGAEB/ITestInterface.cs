/*
 * Declares a COM-visible dual interface with two methods. Its GUID and method order fix the COM
 * identity and layout that clients bind to, so changing either breaks them.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WinGAEB
{
    [ComVisibleAttribute(true),
    System.Runtime.InteropServices.GuidAttribute("881B00F6-EC28-439a-9D2E-DA1C1E7BB314"),
    System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface ITestInterface
    { 
        [ComVisibleAttribute(true)]
        string SayHello();
        [ComVisibleAttribute(true)]
        int SayNumber();
    }
}
