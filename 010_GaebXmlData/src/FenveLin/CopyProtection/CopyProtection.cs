using System;
using System.Security.Cryptography;

namespace FenveLin.CopyProtection {
	public static class CopyProtectionConstants
	{
		/// <summary>
		/// Given as a double so that it can be compared directly with fractional day counts such as
		/// TimeSpan.TotalDays.
		/// </summary>
		public const double MaxPortalKeyRuntimeDays = 31;
	}

	/// <summary>
	/// The values are powers of two, so they can be combined as bits, although the enum has no
	/// Flags attribute.
	/// </summary>
	public enum LicenseType
	{
		TYPE_LIZENZ = 1,
		TYPE_SAP = 2,
		TYPE_GAEB = 4,
		TYPE_INFO = 8
	}

	/// <summary>
	/// A key carries its features in 32 bits, and every bit is used. F_DEMO is bit 31,
	/// 0x80000000, which would not fit in a signed int. Names above bit 31 are carried by no key.
	/// </summary>
	[FlagsAttribute]
	public enum FeatureCode : ulong {
		/** @brief Kein Feature */
		F_None					= 0,

		/** @brief Unbenutztes Feature */
		UNUSED1					= 0x00000001,

		/** @brief Gaeb XML */
		F_X31					= 0x00000002,

		/** @brief Lieferung D81 */
		F_D81					= 0x00000004,

		/** @brief Lieferung D82 */
		F_D82					= 0x00000008,

		/** @brief Lieferung D83 */
		F_D83					= 0x00000010,

		/** @brief Lieferung D84 */
		F_D84					= 0x00000020,

		/** @brief Lieferung D85 */
		F_D85					= 0x00000040,

		/** @brief Lieferung D86 */
		F_D86					= 0x00000080,

		/** @brief DBAufmass*/
		F_BIM					= 0x00000100,

		/** @brief Unbenutztes Feature*/
		UNUSED2					= 0x00000200,

		/** @brief Unbenutztes Feature */
		UNUSED3					= 0x00000400,

		/** @brief Abonnement */
		F_ABO					= 0x00000800,

		/** @brief Kommandozeile */
		F_KOMMANDOZEILE			= 0x00001000,

		/** @brief Version Plus */
		F_PLUS					= 0x00002000,

		/** @brief Import/Export von Excel */
		F_EXCEL					= 0x00004000,

		/** @brief Lesen/Schreiben von GAEB XML */
		F_GAEB_XML				= 0x00008000,

		/** @brief Konvertierung*/
		F_KONVERT				= 0x00010000,

		/** @brief AG-Fest*/
		F_AG_FEST				= 0x00020000,

		/** @brief AN-Fest*/
		F_AN_FEST				= 0x00040000,

		/** @brief Abrechnung*/
		F_ABRECHNUNG			= 0x00080000,

		/** @brief Druck*/
		F_DRUCK					= 0x00100000,

		/** @brief fremde DA84 Datei überschreiben*/
		F_FREMD_DA84			= 0x00200000,

		/** @brief Vendorblock*/
		F_VENDORBLOCK			= 0x00400000,

		/** @brief GAEB Validierung*/
		F_VALIDIERUNG			= 0x00800000,

		/** @brief Release 1*/
		F_RELEASE_1				= 0x01000000,

		/** @brief Release 2*/
		F_RELEASE_2				= 0x02000000,

		/** @brief Release 3*/
		F_RELEASE_3				= 0x04000000,

		/** @brief Release 4*/
		F_RELEASE_4				= 0x08000000,

		/** @brief SAP Release*/
		F_SAP					= 0x10000000,

        /** @brief EXCEL Leistungspositionsverzeichnis */
        F_EXCEL_PS              = 0x20000000,

		/** @brief Zeitbegrenzt */
		F_ZEITBEGRENZT			= 0x40000000,

		/** @brief Demo-Berechtigung*/
		F_DEMO					= 0x80000000,

		F_XML					= 0x100000000,
		F_XSLT					= 0x200000000,
		F_XPAGE					= 0x400000000,
		F_PDF					= 0x800000000,
		F_KANKORE				= 0x1000000000,
		F_SIGNATUR				= 0x2000000000,
		F_VERSCHLUESSELUNG		= 0x4000000000,
		F_PSS					= 0x8000000000,
		WorkWithoutLicense		= 0x10000000000,

		/** @brief Reduzierte GAEB XML (Konsole), mit der Kommandozeilen-Lizenz */
		GaebXmlToReducedGaebXml	= F_KOMMANDOZEILE
	}
}
