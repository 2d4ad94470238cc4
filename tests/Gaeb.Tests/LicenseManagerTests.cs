using FenveLin.CopyProtection;
using WinGAEB.CopyProtection;
using Xunit;

namespace Gaeb.Tests
{
    /// <summary>
    /// The desktop application's licence choice, behind the check: a key that fails it is not taken.
    /// (LoadLicenses and ReadLicenseFromVendorBlock need WPF types, which Mono lacks.)
    /// </summary>
    public class LicenseManagerTests
    {
        [Fact]
        public void KeyThatFailsTheCheckIsNotTaken()
        {
            var manager = new LicenseManager();

            // as the licence dialog sets the chosen key: empty, malformed, wrong checksum (also as a -k key)
            manager.ActiveLicenseKey = new LicenseKey("");
            Assert.Null(manager.ActiveLicenseKey);
            manager.ActiveLicenseKey = new LicenseKey("kein Schlüssel");
            Assert.Null(manager.ActiveLicenseKey);
            manager.ActiveLicenseKey = new LicenseKey("0000d000-01-0000Muster") { CommandLineKey = true };
            Assert.Null(manager.ActiveLicenseKey);
            Assert.Contains("ungültig", LicenseManager.CheckKey(new LicenseKey("0000d000-01-0000Muster")));
        }
    }
}
