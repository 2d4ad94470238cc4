/*
 * Licence types and feature bit codes. FeatureCode is a flags enum on uint, so one value can
 * combine many features.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;


using WinGAEB.Tools;

namespace WinGAEB.CopyProtection {
    /// <summary>
    /// Not marked [Flags], but its values 1, 2, 4 and 8 are distinct single bits and can still be
    /// combined with bitwise OR.
    /// </summary>
    public enum LicenseType {
        TYPE_LIZENZ = 0x1,
        TYPE_SAP = 0x2,
        TYPE_GAEB = 0x4,
        TYPE_INFO = 0x8
    }

    /// <summary>
    /// Backed by uint because F_DEMO sets the top bit 0x80000000, which does not fit in a signed
    /// int; demo plus GAEB XML, for example, is 0x80008000.
    /// </summary>
    [FlagsAttribute]
    public enum FeatureCode : uint {

        F_D11 = 0x00000001,
        F_X31 = 0x00000002,
        F_D81 = 0x00000004,
        F_D82 = 0x00000008,
        F_D83 = 0x00000010,
        F_D84 = 0x00000020,
        F_D85 = 0x00000040,
        F_D86 = 0x00000080,

        F_SAP_ANFRAGE = 0x00000100,
        F_SAP_ANGEBOT = 0x00000200,
        F_SAP_BESTELLUNG = 0x00000400,
        F_SAP_KONTRAKT = 0x00000800,
        F_SAP_LEB = 0x00001000,

        F_PLUS = 0x00002000,
        F_EXCEL = 0x00004000,
        F_GAEB_XML = 0x00008000,
        F_KONVERT = 0x00010000,
        F_AG_FEST = 0x00020000,
        F_AN_FEST = 0x00040000,
        F_MENGENERFASSUNG = 0x00080000,
        F_AUFMASS = 0x00100000,
        F_FREMD_DA84 = 0x00200000,

        F_VENDORBLOCK = 0x00400000,
        F_VALIDIERUNG = 0x00800000,
        F_RELEASE_1 = 0x01000000,
        F_RELEASE_2 = 0x02000000,
        F_RELEASE_3 = 0x04000000,

        F_SAP = 0x10000000,

        F_EXCEL_PS = 0x20000000,
        F_ZEITBEGRENZT = 0x40000000,

        F_DEMO = 0x80000000
    }


}
