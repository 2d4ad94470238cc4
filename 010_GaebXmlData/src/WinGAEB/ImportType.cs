/*
 * Bit flags for the fields read during import. Typ and Beschreibung share 0x2, and Kurztext and
 * Text share 0x4. The six EinheitspreisAnteil flags each own a bit, 0x40 through 0x800.
 */
using System;

namespace WinGAEB {

    [Flags]
    public enum ImportType {
        None = 0x0,
        OZ = 0x1,
        Typ = 0x2,
        Beschreibung = 0x2,
        Kurztext = 0x4,
        Text = 0x4,
        Menge = 0x8,
        Einheit = 0x10,
        Einheitspreis = 0x20,
        EinheitspreisAnteil1 = 0x40,
        EinheitspreisAnteil2 = 0x80,
        EinheitspreisAnteil3 = 0x100,
        EinheitspreisAnteil4 = 0x200,
        EinheitspreisAnteil5 = 0x400,
        EinheitspreisAnteil6 = 0x800,
        MlvNr = 0x1000,
        Gesamtpreis = 0x2000,
        Abrechnungsmenge = 0x4000,
        Zuordnungszahl = 0x8000,
        Nachlass = 0x20000
    }
}
