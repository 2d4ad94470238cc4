/*
 * Column and option flags for spreadsheet export, and column flags for import. ExportType keeps
 * columns in bits 0 to 19 and options in bits 20 to 29, while ImportType numbers its columns
 * differently, so a cast between the two changes their meaning.
 */
namespace FenveLin {
	using System;

	[Flags]
	public enum ExportType
	{
		None = 0,
		OZ = 1 << 0,
		/// <summary>
		/// Beschreibung and Typ share bit 1, as do Text and Kurztext, Zeitansatz and MLVNummer, and
		/// Vorbemerkungen and VertraglicheRegelungen; ToString may return either name of a pair.
		/// </summary>
		Beschreibung = 1 << 1,
		Typ = 1 << 1,
		Text = 1 << 2,
		Kurztext = 1 << 2,
		Menge = 1 << 3,
		Einheit = 1 << 4,
		Einheitspreis = 1 << 5,
		EinheitspreisAnteil = 1 << 6,
		Zeitansatz = 1 << 7,
		MLVNummer = 1 << 7,
		Gesamtpreis = 1 << 8,
		Nachlass = 1 << 9,
		Abrechnungsmenge = 1 << 10,
		LVTeil = 1 << 11,
		Position = 1 << 12,
		Langtext = 1 << 13,
		Vorbemerkungen = 1 << 14,
		VertraglicheRegelungen = 1 << 14,
		Nachspann = 1 << 15,
		Bieterangabe = 1 << 16,
		Bieterkommentar = 1 << 17,
		KopfdatenAusschreibung = 1 << 18,
		KopfdatenAngebot = 1 << 19,
		/// <summary>
		/// The names the applications store in their settings. Planned and bill quantity are the
		/// Menge and Abrechnungsmenge columns; the other options have bits of their own.
		/// </summary>
		NOOPTIONS = None,
		IncludePlanedQty = Menge,
		IncludeBillQty = Abrechnungsmenge,
		ErstMenge = Menge,
		ZweitMenge = Abrechnungsmenge,
		GesamtBetrag = Gesamtpreis,
		LANGTEXT = Langtext,
		X83_LB_Texte = Langtext,
		/// <summary>
		/// Option bits start here, and none of the masks below contains them.
		/// </summary>
		IncludeCurrentQty = 1 << 20,
		TEXTDATA = 1 << 21,
		NIETEXTCELLS = 1 << 22,
		X80CONTENT = 1 << 23,
		KOPFTEXT = 1 << 24,
		NONNUMBERSTOLEFT = 1 << 25,
		SUBTOTALINKOPFTEXT = 1 << 26,
		TABLEINFO = 1 << 27,
		X84_LV = 1 << 28,
		X93_Nebenangebot = 1 << 29,
		/// <summary>
		/// Equals 32127 (0x7D7F): bits 0 to 6, 8 and 10 to 14, leaving out bits 7 and 9.
		/// </summary>
		AllValid = OZ | Beschreibung | Text | Menge | Einheit | Einheitspreis | EinheitspreisAnteil | Gesamtpreis | Abrechnungsmenge | LVTeil | Position | Langtext | Vorbemerkungen,
		MyDefault = OZ | Beschreibung | Text | Menge | Einheit | Einheitspreis | Gesamtpreis,
		/// <summary>
		/// Every column, text and header block.
		/// </summary>
		everything = AllValid | Zeitansatz | Nachlass | Nachspann | Bieterangabe | Bieterkommentar | KopfdatenAusschreibung | KopfdatenAngebot,
		/// <summary>
		/// everything is 1048575 (0xFFFFF), exactly bits 0 to 19, so EXPORT_ALL holds no option
		/// bit.
		/// </summary>
		EXPORT_ALL = everything
	}

	[Flags]
	public enum ImportType
	{
		/// <summary>
		/// Matches ExportType only up to Einheitspreis (bit 5); Gesamtpreis is 8192 here against
		/// 256 there, and bit 16 is unused.
		/// </summary>
		None = 0,
		OZ = 1 << 0,
		Typ = 1 << 1,
		Beschreibung = 1 << 1,
		Kurztext = 1 << 2,
		Text = 1 << 2,
		Menge = 1 << 3,
		Einheit = 1 << 4,
		Einheitspreis = 1 << 5,
		EinheitspreisAnteil1 = 1 << 6,
		EinheitspreisAnteil2 = 1 << 7,
		EinheitspreisAnteil3 = 1 << 8,
		EinheitspreisAnteil4 = 1 << 9,
		EinheitspreisAnteil5 = 1 << 10,
		EinheitspreisAnteil6 = 1 << 11,
		MlvNr = 1 << 12,
		Gesamtpreis = 1 << 13,
		Abrechnungsmenge = 1 << 14,
		Zuordnungszahl = 1 << 15,
		Nachlass = 1 << 17
	}
}
