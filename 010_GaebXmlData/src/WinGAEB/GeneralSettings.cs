/*
 * VAT source and VAT level enums. VATSource starts at 1, so its default value 0 matches no member,
 * while VatLevel's default is None.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

using WinGAEB;
using WinGAEB.Settings;
using WinGAEB.Tools;
using Microsoft.Win32;
using WinGAEB.CopyProtection;

namespace WinGAEB {
    [XmlType(Namespace = "http://www.wingaeb.de/toBeReleased")]
    internal enum VATSource {
        ApplicationDefault = 1,
        CurrentAward = 2,
        UserInput = 3
    }

    public enum VatLevel {
        None = 0,
        Zero = 1,
        Low = 2,
        Standard = 3
    }
}
