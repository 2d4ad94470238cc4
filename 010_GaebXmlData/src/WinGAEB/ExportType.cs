/*
 * Bit flags selecting which parts go into an export. Some names are aliases sharing one bit: Typ
 * and Beschreibung are both 0x2, Kurztext and Text 0x4, Vorbemerkungen and VertraglicheRegelungen
 * 0x4000, so setting one sets the other.
 */
using System;

using WinGAEB.Tools;

namespace WinGAEB {
    /// <summary>
    /// Elements defining export content.
    /// </summary>
    [Flags]
    public enum ExportType {
        None = 0x0,
        OZ = 0x1,
        Typ = 0x2,
        Beschreibung = 0x2,
        Kurztext = 0x4,
        Text = 0x4,
        Menge = 0x8,
        Einheit = 0x10,
        Einheitspreis = 0x20,
        EinheitspreisAnteil = 0x40,
        Zeitansatz = 0x80,
        Gesamtpreis = 0x100,
        Nachlass = 0x200,
        Abrechnungsmenge = 0x400,
        LVTeil = 0x800,
        Position = 0x1000,
        Langtext = 0x2000,
        Vorbemerkungen = 0x4000,
        VertraglicheRegelungen = 0x4000,
        Nachspann = 0x8000,
        Bieterangabe = 0x10000,
        Bieterkommentar = 0x20000,
        KopfdatenAusschreibung = 0x40000,
        KopfdatenAngebot = 0x80000,
        AllValid = OZ | Typ | Kurztext | Menge | Einheit | Einheitspreis | EinheitspreisAnteil | Gesamtpreis | Abrechnungsmenge | LVTeil | Position | Langtext | Vorbemerkungen,
        /// <summary>
        /// Works out to 0x1|0x2|0x4|0x8|0x10|0x20|0x100 = 0x13F.
        /// </summary>
        MyDefault = OZ | Typ | Kurztext | Menge | Einheit | Einheitspreis | Gesamtpreis
    }
}
