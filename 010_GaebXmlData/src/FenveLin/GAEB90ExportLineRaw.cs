using System;
using System.Linq;
using FenveLin.Tools;

namespace FenveLin {
  /// <summary>
  /// Base of all fixed-width record types. Every field is kept as a preformatted string and
  /// concatenated as is, so each caller must supply values of the exact field width. Nothing here
  /// pads or cuts OZ or Text.
  /// </summary>
  public abstract class GAEB90ExportLineRaw {
    private string _lineType; // for comparability
    private string _oz;
    private string _text;
    private bool _filled;

    public string LineType { get { return _lineType; } set { _lineType = value; } }
    /// <summary>
    /// Filled is set only when the value actually changes. Assigning the same string again does not
    /// mark the line as filled. Setting OZ or Text in a constructor already marks a new line as
    /// filled.
    /// </summary>
    public string OZ { get { return _oz; } set { if (_oz != value) { _oz = value; _filled = true; } } }
    public string Text { get { return _text; } set { if (_text != value) { _text = value; _filled = true; } } }
    /// <summary>
    /// Filled can also be cleared directly, which the constructor of Line28 relies on.
    /// </summary>
    public bool Filled { get { return _filled; } set { _filled = value; } }

    protected GAEB90ExportLineRaw() {
      _lineType = null;
      _oz = null;
      _text = null;
      _filled = false;
    }
  }

  /// <summary>
  /// GAEB90 Line T0, the begining of a text line
  /// </summary>
  public class GAEB90ExportLineT0 : GAEB90ExportLineRaw {
    public GAEB90ExportLineT0()
      : base() { 
      LineType = "T0"; 
      Filled = true; 
    }

    public string ToString(string lineNo) {
      // 72 blanks follow the type, so T0, T1 and T9 all have 74 characters before the line number.
      string result = String.Format("T0{0}{1}", "                                                                        ", lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line T1, a text line
  /// </summary>
  public class GAEB90ExportLineT1 : GAEB90ExportLineRaw {
    /// <summary>
    /// Text is written without padding, so it must be exactly this long to keep the line number in
    /// its column.
    /// </summary>
    public const int TextLength = 72;

    public GAEB90ExportLineT1()
      : base() {
        LineType = "T1";
    }

    public string ToString(string lineNo) {
      string result = String.Format("T1{0}{1}", Text, lineNo);
      return result; 
    }
  }

  /// <summary>
  /// GAEB90 Line T9, the end of a text line
  /// </summary>
  public class GAEB90ExportLineT9 : GAEB90ExportLineRaw {
    public GAEB90ExportLineT9()
      : base() { 
      LineType = "T9"; 
      Filled = true; 
    }

    public string ToString(string lineNo) {
      string result = String.Format("T9{0}{1}", "                                                                        ", lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 00, the beginning of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine00 : GAEB90ExportLineRaw {
    private string _losKZ;
    private string _dp;
    private string _kurzlang;

    public GAEB90ExportLine00()
      : base() {
      LineType = "00";
      LosKZ = " "; // not a Los
      DP = "  "; // no DP
      Kurzlang = " "; // no info available
    }

    public string LosKZ { get { return _losKZ; } set { _losKZ = value; } }
    public string DP { get { return _dp; } set { _dp = value; } }
    public string Kurzlang { get { return _kurzlang; } set { _kurzlang = value; } }

    /// <summary>
    /// To-String
    /// </summary>
    public string ToString(string lineNo) {
      // With a 9-character OZ, the fields add up to 74 characters before LosKZ and the line
      // number: 2 + 8 + 2 + 1 + 49 + 9 + 2 = 73, plus LosKZ = 74.
      string result = String.Format("{0}        {1}{2}                                                 {3}90{4}{5}", 
        LineType, // Line Type
        DP, // DP
        Kurzlang, // Kurztext/Langtext
        OZ, // position
        LosKZ, // LosKZ
        lineNo); // Zeilennummer
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 01, the second line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine01 : GAEB90ExportLineRaw {
    private string _lvbez;
    private string _lvdatum; // "LVDATUM"
    private string _datang; // Datum Angebotsabgabe
    private string _datuhr; // Uhrzeit Angebotsabgabe
    private string _datzus; // Datum Zuschalgsfrist
    private string _kzpreis;

    /// <summary>
    /// Only a value of exactly 40 characters is accepted. Anything else, including null, is
    /// silently ignored, and the previous value (blanks by default) stays in place.
    /// </summary>
    public string Lvbez { get { return _lvbez; } set { if (value != null && value.Length == 40) _lvbez = value; } }
    public string Lvdatum { get { return _lvdatum; } set { _lvdatum = value; } }
    public string Datang { get { return _datang; } set { _datang = value; } }
    public string Datuhr { get { return _datuhr; } set { _datuhr = value; } }
    public string Datzus { get { return _datzus; } set { _datzus = value; } }
    public string Kzpreis { get { return _kzpreis; } set { _kzpreis = value; } }

    public GAEB90ExportLine01()
      : base() {
      LineType = "01";
      _lvbez = "                                        ";
      _lvdatum = "        ";
      _datang = "        ";
      _datuhr = "     ";
      _datzus = "        ";
      _kzpreis = " ";
    }

    /// <summary>
    /// To-String
    /// </summary>
    public string ToString(string lineNo) {
      // 2 + 40 + 8 + 8 + 5 + 8 + 1 + 2 = 74 characters before the line number, so every date and
      // time field must keep its blank-filled width.
      string result = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", 
        LineType, // Line Type
        Lvbez, // LV-Bez
        Lvdatum, // "LVDATUM"
        Datang, // Datum Angebotsabgabe
        Datuhr, // Uhrzeit Angebotsabgabe
        Datzus, // Datum Zuschalgsfrist
        Kzpreis, // Preis: 1, Menge + Preis: 2
        "  ", // Skonto-1
        lineNo); // Zeilennummer
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 02, the first Text line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine02 : GAEB90ExportLineRaw {
    private const int ProBezLength = 60;
    private string _proBez;

    public string ProBez { get { return _proBez; } 
      set { 
        // Appending 60 blanks and cutting back to 60 pads short values and truncates long ones.
        // For example, "Bau" becomes "Bau" plus 57 blanks, and an 80-character name keeps its
        // first 60 characters. Null or empty resets the field to blanks.
        if (value != null && value.Length > 0) {
          _proBez = value + "                                                            "; // simulate string concat
          _proBez = _proBez.Substring(0, ProBezLength);
        }
        else _proBez = "                                                            ";
      }
    }

    public GAEB90ExportLine02()
      : base() {
      LineType = "02";
      _proBez = "                                                            ";
    }

    /// <summary>
    /// To-String
    /// </summary>
    public string ToString(string lineNo) {
      string result = String.Format("{0}{1}{2}{3}", 
        LineType, // Line Type
        _proBez, // ProBez
        "            ", // no additional info
        lineNo); // Zeilennummer
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 03, the "second line" of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine03 : GAEB90ExportLineRaw {
    private string _agBez;

    public string AgBez { get { return _agBez; } 
      set { 
        // Unlike ProBez, null or empty is ignored here and keeps the previous value. Other values
        // are padded with blanks or truncated to 60 characters.
        if (value != null && value.Length > 0 && value != _agBez) { 
          // create new
          char[] chr = new char[60];
          for (int i = 0; i < 60; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(60,value.Length);i++) chr[i] = value[i];
          _agBez = new string(chr);
        }
      }
    }

    public GAEB90ExportLine03()
      : base() {
      LineType = "03";
      _agBez = "                                                            ";
    }

    /// <summary>
    /// To-String
    /// </summary>
    public string ToString(string lineNo) {
      string result = String.Format("{0}{1}            {2}", 
        LineType, // Line Type
        AgBez, // single line text
        lineNo); // Zeilennummer
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 04, the second line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine04 : GAEB90ExportLineRaw {
    private string _anBez;

    public string AnBez { get { return _anBez; } 
      set { 
        // Same 60-character pad-or-truncate rule as AgBez. Null and empty leave the field
        // unchanged.
        if (value != null && value.Length > 0 && value != _anBez) { 
          // create new
          char[] chr = new char[60];
          for (int i = 0; i < 60; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(60,value.Length);i++) chr[i] = value[i];
          _anBez = new string(chr);
        }
      }
    }

    public GAEB90ExportLine04()
      : base() {
      LineType = "04";
      _anBez = "                                                            ";
    }

    /// <summary>
    /// To-String
    /// </summary>
    public string ToString(string lineNo) {
      string result = String.Format("{0}{1}            {2}", 
        LineType, // Line Type
        AnBez, // Constant text
        lineNo); // Zeilennummer
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 06, the a debit page line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine06 : GAEB90ExportLineRaw {
    private int _anzep;
    private string _bezepan1;
    private string _bezepan2;
    private string _bezepan3;
    private string _bezepan4;

    public int Anzep { get { return _anzep; } set { _anzep = value; } }
    public string Bezepan1 { get { return _bezepan1; }
      set { 
        // Each of the four fields is padded or truncated to 14 characters. Null or empty keeps the
        // previous text.
        if (value != null && value.Length > 0 && value != _bezepan1) { 
          // create new
          char[] chr = new char[14];
          for (int i = 0; i < 14; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(14,value.Length);i++) chr[i] = value[i];
          _bezepan1 = new string(chr);
        }
      }
    }
    public string Bezepan2 { get { return _bezepan2; } 
      set { 
        if (value != null && value.Length > 0 && value != _bezepan2) { 
          // create new
          char[] chr = new char[14];
          for (int i = 0; i < 14; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(14,value.Length);i++) chr[i] = value[i];
          _bezepan2 = new string(chr);
        }
      }
    }
    public string Bezepan3 { get { return _bezepan3; } 
      set { 
        if (value != null && value.Length > 0 && value != _bezepan3) { 
          // create new
          char[] chr = new char[14];
          for (int i = 0; i < 14; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(14,value.Length);i++) chr[i] = value[i];
          _bezepan3 = new string(chr);
        }
      }
    }
    public string Bezepan4 { get { return _bezepan4; }
      set { 
        if (value != null && value.Length > 0 && value != _bezepan4) { 
          // create new
          char[] chr = new char[14];
          for (int i = 0; i < 14; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(14,value.Length);i++) chr[i] = value[i];
          _bezepan4 = new string(chr);
        }
      }
    }

    public GAEB90ExportLine06()
      : base() { // Kopfzeile für den ERfassungsbogen
      LineType = "06";
      _anzep = 0;
      _bezepan1 = "              ";
      _bezepan2 = "              ";
      _bezepan3 = "              ";
      _bezepan4 = "              ";
    }

    public string ToString(string lineNo) {
      // {0:D} prints Anzep without a fixed width. Only a single digit keeps the 74-character
      // layout: 2 + 1 + 14 + 4 × 14 + 1. A value of 10 or more shifts the line number one column
      // to the right.
      string result = String.Format("06{0:D}              {1}{2}{3}{4} {5}", _anzep, _bezepan1, _bezepan2, _bezepan3, _bezepan4, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 07, the a debit page line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine07 : GAEB90ExportLineRaw {
    /// <summary>
    /// No ToString exists for this type, so it never produces text on its own.
    /// </summary>
    public GAEB90ExportLine07()
      : base() { // Kzahl
      LineType = "07";
    }
  }

  /// <summary>
  /// GAEB90 Line 08, the single line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine08 : GAEB90ExportLineRaw {
    /// <summary>
    /// Field widths used by the pad-or-truncate setters below. For example, "EUR" becomes "EUR"
    /// plus 3 blanks.
    /// </summary>
    private const int _waekuLength = 6;
    private const int _waebezLength = 50;
    private string _waeku; // Währungsabkürzung
    private string _waebez; // Währungsbezeichnung

    public string Waeku {
      get { return _waeku; } 
      set {
        if (value != null && value.Length > 0 && value != _waeku) { 
          // create new
          char[] chr = new char[_waekuLength];
          for (int i = 0; i < _waekuLength; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(_waekuLength,value.Length);i++) chr[i] = value[i];
          _waeku = new string(chr);
        }
      }
    }
    public string Waebez {
      get { return _waebez; } 
      set {
        if (value != null && value.Length > 0 && value != _waebez) { 
          // create new
          char[] chr = new char[_waebezLength];
          for (int i = 0; i < _waebezLength; i++) chr[i] = ' ';
          for (int i = 0; i < Math.Min(_waebezLength,value.Length);i++) chr[i] = value[i];
          _waebez = new string(chr);
        }
      }
    }

    public GAEB90ExportLine08()
      : base() {
      LineType = "08";
      _waeku = "      ";
      _waebez = "                                                  ";
    }
  }

  /// <summary>
  /// GAEB90 Line 10, the beginning of a "LeistungsBeschreibung" that is a group of positions
  /// </summary>
  public class GAEB90ExportLine10 : GAEB90ExportLineRaw {
    /// <summary>
    /// Because OZ and Text are assigned through their setters, a new Line10 already reports Filled
    /// = true.
    /// </summary>
    public GAEB90ExportLine10()
      : base() {
      LineType = "10";
      OZ = "  "; // initially no subgroup
      Text = "                                        "; // 40 chars of ' '
    }
  }

  /// <summary>
  /// GAEB90 Line 11, the second line of a "LeistungsBeschreibung" that is a Leistungsgruppe (Line 10)
  /// </summary>
  public class GAEB90ExportLine11 : GAEB90ExportLineRaw {
    private string _lvgrart;
    private string _zzv;
    private string _kennwort;

    public string Lvgrart { get { return _lvgrart; } set { _lvgrart = value; } }
    public string Zzv { get { return _zzv; } set { _zzv = value; } }
    public string Kennwort { get { return _kennwort; } set { _kennwort = value; } }

    public GAEB90ExportLine11()
      : base() {
      LineType = "11";
      _lvgrart = "N"; // unknown
      _zzv = "    "; // unknown
      _kennwort = "              ";
    }

    // to-string
    public string ToString(string lineNo) {
      // The result depends on OZ's width: 2 + OZ + 1 + 4 + 14 + 44. A 9-character OZ gives 74
      // characters. The 2-character default from Line10 is not enough for that here.
      string result = String.Format("11{0}{1}{2}{3}{4}{5}",
        OZ,
        Lvgrart,
        Zzv,
        _kennwort,
        "                                            ",
        lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 LineDA11, an extended Line 11 inside a position for DA GAEB
  /// </summary>
  public class GAEB90ExportLineDA11 : GAEB90ExportLineRaw {
    private string _formulaType;
    private string _comment;
    private string _marker;
    private bool _lineIsComment;
    private string _blattnummer;
    private string _zeile;
    private string _index;

    public GAEB90ExportLineDA11()
      : base() {
      // It shares the type "11" with the group line, so LineType alone does not tell the two
      // apart.
      LineType = "11";
      _formulaType = null;
      _comment = "         ";
      _marker = "     ";
      _lineIsComment = false;
      _blattnummer = "0000";
      _zeile = " ";
      _index = "0";
    }

    public string FormulaType { get { return _formulaType; } 
      set { 
        _formulaType = value; 
      } 
    }
    public string Comment { get { return _comment; } 
      set { 
        _comment = value; 
      } 
    }
    public string Marker { get { return _marker; } set { _marker = value; } }
    public bool LineIsComment { get { return _lineIsComment; } set { _lineIsComment = value; } }
    public string Blattnummer { get { return _blattnummer; } 
      set { 
        if (_blattnummer != value) { 
          _blattnummer = value; 
        } 
      } 
    }
    public string Zeile { get { return _zeile; } set { if (_zeile != value) { _zeile = value; } } }
    public string Index { get { return _index; } set { if (_index != value) { _index = value; } } }

    // static ressource that is used inside all lines of an LV and gets reset by the LV
    public static CentralResetCounter _blattnummerCounter = new CentralResetCounter(0);
    /// <summary>
    /// These are static, so all instances and all exports in the process share one counter state
    /// until it is reset.
    /// </summary>
    public static CentralResetString _zeileCounter = new CentralResetString('A');
  }

  /// <summary>
  /// GAEB90 Line 12, the a long text line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine12 : GAEB90ExportLineRaw {
    public const int MaxShortTextLength = 40;

    public GAEB90ExportLine12()
      : base() { // Kzahl
      LineType = "12";
      // Assigning Text through the setter marks a new Line12 as filled.
      Text = "                                        ";
    }

    public string ToString(string lineNo) {
      // 40 characters of text plus 32 blanks give the same 74-character width as the other
      // records. Text longer than MaxShortTextLength pushes the line number out of its column.
      string result = String.Format("12{0}{1}{2}", Text, "                                ", lineNo);
      return result;
    }
  }
  /// <summary>
  /// GAEB90 Line 20, the second Line of a position
  /// </summary>
  public class GAEB90ExportLine20 : GAEB90ExportLineRaw {
    public string TA { get; set; }
    public string TB { get; set; }
    public string Textsys { get; set; }
    public string Stlnr { get; set; }

    public GAEB90ExportLine20()
      : base() {
        LineType = "20";
        TA = " "; TB = " "; Textsys = " "; Stlnr = "                 ";
    }

    public string ToString(string lineNo) {
      // 2 + 1 + 1 + 1 + 17 + 52 = 74 characters before the line number, so Stlnr must stay exactly
      // 17 characters.
      string result = String.Format("20{0}{1}{2}{3}{4}{5}", TA, TB, Textsys, Stlnr, "                                                    ", lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 21, the second Line of a position
  /// </summary>
  public class GAEB90ExportLine21 : GAEB90ExportLineRaw {
    private string _posart1;
    private string _posart2;
    private string _postyp;
    private string _zz;
    private string _epaufgl;
    private string _zuschlag;
    private string _wievor;
    private string _kzfreiemeng;
    private string _mengemin;
    private string _menge;
    private string _einheit;
    private string _nachtrkz;
    private string _ta;
    private string _tb;
    private string _textsyst;
    private string _stlnr;
    private string _posstat;
    private string _kzbelo;

    public string Posart1 { get { return _posart1; } set { _posart1 = value; } }
    public string Posart2 { get { return _posart2; } set { _posart2 = value; } }
    public string Postyp { get { return _postyp; } set { _postyp = value; } }
    public string ZZ { get { return _zz; } set { _zz = value; } }
    public string Epaufgl { get { return _epaufgl; } set { _epaufgl = value; } }
    public string Zuschlag { get { return _zuschlag; } set { _zuschlag = value; } }
    public string Wievor { get { return _wievor; } set { _wievor = value; } }
    public string Kzfreiemeng { get { return _kzfreiemeng; } set { _kzfreiemeng = value; } }
    public string Mengemin { get { return _mengemin; } set { _mengemin = value; } }
    public string Menge { get { return _menge; } set { _menge = value; } }
    public string Einheit { get { return _einheit; } set { _einheit = value; } }
    public string Nachtrkz { get { return _nachtrkz; } set { _nachtrkz = value; } }
    public string TA { get { return _ta; } set { _ta = value; } }
    public string TB { get { return _tb; } set { _tb = value; } }
    public string Textsyst { get { return _textsyst; } set { _textsyst = value; } }
    public string Stlnr { get { return _stlnr; } set { _stlnr = value; } }
    public string Posstat { get { return _posstat; } set { _posstat = value; } }
    public string Kzbelo { get { return _kzbelo; } set { _kzbelo = value; } }

    public GAEB90ExportLine21()
      : base() {
      LineType = "21";
      _posart1 = "N"; _posart2 = "N"; _postyp = "N"; _zz = "    ";
      _epaufgl = " "; _zuschlag = " "; _wievor = " "; _kzfreiemeng = " ";
      _mengemin = " "; _menge = "           "; _einheit = "    "; _nachtrkz = "   ";
      _ta = " "; _tb = " "; _textsyst = " "; _stlnr = "                 ";
      _posstat = " "; _kzbelo = " ";
    }

    public string ToString(string lineNo) {
      // With a 9-character OZ, the defaults add up to 74 characters. Every property must keep the
      // width it is given in the constructor, for example 11 for Menge and 4 for Einheit.
      string result = String.Format("21{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}{16}{17}{18}{19}{20}",
              OZ,
              Posart1, Posart2, Postyp, ZZ, Epaufgl, Zuschlag, Wievor, Kzfreiemeng, Mengemin, Menge, Einheit, Nachtrkz,
              TA, TB, Textsyst, Stlnr, 
              Posstat, Kzbelo,
              "           ",
              lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 22, the krkw line of a position
  /// </summary>
  public class GAEB90ExportLine22 : GAEB90ExportLineRaw {
    private string _vep; // "EinheitsPreis"
    private string _vepmin;
    private string _vepzpf;
    private string _vgb;
    private string _vgbmin;
    private string _vfrememi;
    private string _vfreieme;
    private string _vzuschp; // "zusatz prozent"
    private string _vzuschpm; // "zusatz prozent"
    private string _vzuschsu; // "zusatz summe"
    private string _vzuschsm; // "zusatz summe"

    public GAEB90ExportLine22()
      : base() {
      LineType = "22";
      _vep = "          ";
      _vepmin = " ";
      _vepzpf = " ";
      _vgb = "            ";
      _vgbmin = " ";
      _vfrememi = " ";
      _vfreieme = "           ";
      _vzuschp = "     ";
      _vzuschpm = " ";
      _vzuschsu = "            ";
      _vzuschsm = " ";
    }

    public string VEP {
      get { return _vep; }
      set { 
        // Only VEP, VGB and Vfreieme mark the line as filled. Changing a sign or surcharge field
        // alone leaves Filled unchanged.
        if (_vep != value) {
          _vep = value;
          Filled = true;
        }
      }
    }
    public string VEPMIN {
      get { return _vepmin; }
      set { _vepmin = value; }
    }
    public string VEPZPF {
      get { return _vepzpf; }
      set { _vepzpf = value; }
    }
    public string VGB {
      get { return _vgb; }
      set { 
        if (_vgb != value) {
          _vgb = value;
          Filled = true;
        }
      }
    }
    public string VGBMIN {
      get { return _vgbmin; }
      set { _vgbmin = value; }
    }
    public string Vfreieme {
      get { return _vfreieme; }
      set { 
        if (_vfreieme != value) { 
          _vfreieme = value; 
          Filled = true; 
        }
      }
    }
    public string Vfrememi {
      get { return _vfrememi; }
      set { 
        _vfrememi = value; 
      }
    }
    public string Vzuschp {
      get { return _vzuschp; }
      set {
        _vzuschp = value;
      }
    }
    public string Vzuschpm {
      get { return _vzuschpm; }
      set {
        _vzuschpm = value;
      }
    }
    public string Vzuschsu {
      get { return _vzuschsu; }
      set {
        _vzuschsu = value;
      }
    }
    public string Vzuschsm {
      get { return _vzuschsm; }
      set {
        _vzuschsm = value;
      }
    }

    public string ToString(string lineNo) {
      // Each sign field is written before its value, for example VEPMIN before VEP. With a
      // 9-character OZ: 2 + 9 + 1 + 10 + 1 + 1 + 12 + 1 + 11 + 7 + 1 + 5 + 1 + 12 = 74.
      string result = String.Format("22{0}{1}{2}{3}{4}{5}{6}{7}       {8}{9}{10}{11}{12}", OZ,
        VEPMIN, VEP, VEPZPF, VGBMIN, VGB, Vfrememi, Vfreieme, 
        Vzuschpm, Vzuschp, Vzuschsm, Vzuschsu, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 23, the gpau line of a position
  /// </summary>
  public class GAEB90ExportLine23 : GAEB90ExportLineRaw {
    private string _ep; // "EinheitsPreis"
    private string _epmin;
    private string _epzpf;
    private string _gb;
    private string _gbmin;
    private string _freiemen;
    private string _frememin;
    private string _zuschpr; // "zusatz prozent"
    private string _zuschprm; // "zusatz prozent"
    private string _zuschsu; // "zusatz summe"
    private string _zuschsum; // "zusatz summe"

    public GAEB90ExportLine23()
      : base() {
      LineType = "23";
      _ep = "          ";
      _epmin = " ";
      _epzpf = " ";
      _gb = "            ";
      _gbmin = " ";
      _freiemen = "           ";
      _frememin = " ";
      _zuschpr = "     ";
      _zuschprm = " ";
      _zuschsu = "            ";
      _zuschsum = " ";
    }

    public string EP {
      get { return _ep; }
      set { 
        // As in Line22, only EP, GB and Freiemen set Filled.
        if (_ep != value) {
          _ep = value;
          Filled = true;
        }
      }
    }
    public string EPMIN {
      get { return _epmin; }
      set { _epmin = value; }
    }
    public string EPZPF {
      get { return _epzpf; }
      set { _epzpf = value; }
    }
    public string GB {
      get { return _gb; }
      set {
        if (_gb != value) {
          _gb = value;
          Filled = true;
        }
      }
    }
    public string GBMIN {
      get { return _gbmin; }
      set { _gbmin = value; }
    }
    public string Freiemen {
      get { return _freiemen; }
      set { 
        if (_freiemen != value) {
          _freiemen = value;
          Filled = true;
        }
      }
    }
    public string Frememin {
      get { return _frememin; }
      set { _frememin = value; }
    }
    public string Zuschpr {
      get { return _zuschpr; }
      set {
        _zuschpr = value;
      }
    }
    public string Zuschprm {
      get { return _zuschprm; }
      set {
        _zuschprm = value;
      }
    }
    public string Zuschsu {
      get { return _zuschsu; }
      set {
        _zuschsu = value;
      }
    }
    public string Zuschsum {
      get { return _zuschsum; }
      set {
        _zuschsum = value;
      }
    }

    public string ToString(string lineNo) {
      // Same column layout as Line22, with each sign field placed in front of its amount.
      string result = String.Format("23{0}{1}{2}{3}{4}{5}{6}{7}       {8}{9}{10}{11}{12}", OZ,
        EPMIN, EP, EPZPF, GBMIN, GB, Frememin, Freiemen, 
        Zuschprm, Zuschpr, Zuschsum, Zuschsu, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 24, the quantity Line of a position
  /// </summary>
  public class GAEB90ExportLine24 : GAEB90ExportLineRaw {
    private string _quantity;
    private string _quantitySign; // empty oder "-"
    private string _einheit;
    private string _ta;
    private string _tb;
    private string _textsyst;
    private string _stlnr;
    private string _kzfrmeng; // "Kennzeichen zur Abrechnung von Freier Menge" (Kz 54)

    public GAEB90ExportLine24()
      : base() {
      LineType = "24";
      _quantity = "           ";
      _quantitySign = " ";
      _einheit = "    ";
      _ta = " ";
      _tb = " ";
      _textsyst = " ";
      _stlnr = "                 ";
      // A blank value keeps the default settlement flag.
      _kzfrmeng = " "; // für ganz normale Abrechnung
    }

    public string Quantity {
      get { return _quantity; }
      set { 
        if (_quantity != value) {
          _quantity = value;
          Filled = true;
        }
      }
    }

    public string QuantitySign {
      get { return _quantitySign; }
      set { _quantitySign = value; }
    }

    public string Einheit {
      get { return _einheit; }
      set { _einheit = value; }
    }

    public string TA {
      get { return _ta; }
      set { _ta = value; }
    }

    public string TB {
      get { return _tb; }
      set { _tb = value; }
    }

    public string Textsyst {
      get { return _textsyst; }
      set { _textsyst = value; }
    }

    public string Stlnr {
      get { return _stlnr; }
      set { _stlnr = value; }
    }
    public string KZFRMENG {
      get { return _kzfrmeng; }
      set { _kzfrmeng = value; }
    }

    public string ToString(string lineNo) {
      // QuantitySign comes immediately before the 11-character Quantity, so it must be exactly one
      // character: a blank or "-".
      string result = String.Format("24{0}{1}{2}{3}{4}{5}{6}{7}                                  {8}", 
        OZ,
        QuantitySign,
        Quantity, Einheit, TA, TB, 
        Textsyst, Stlnr, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 25, the a median text line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine25 : GAEB90ExportLineRaw {
    public const int MaxShortTextLength = 70;

    private string _knr; // for subsequent chapters

    public GAEB90ExportLine25()
      : base() { // Kzahl
      LineType = "25";
      _knr = "  ";
    }

    public string ToString(string lineNo) {
      // 70 characters of text plus the 2-character KNR give 74 characters before the line number.
      // Text must therefore be exactly MaxShortTextLength long.
      string result = String.Format("25{0}{1}{2}", Text, _knr, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 26, the a medium-length text line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine26 : GAEB90ExportLineRaw {
    public const int MaxFullTextLength = 55;

    #region member variables
    private string _knr;
    public string KNR {
      get { return _knr; }
      set {
        // Unlike the base setters, this marks the line as filled even if the value is unchanged.
        // The constructor writes the field directly to avoid that.
        _knr = value;
        Filled = true;
      }
    }

    private string _tekz;
    public string TEKZ {
      get { return _tekz; }
      set { _tekz = value; }
    }
    #endregion

    public GAEB90ExportLine26()
      : base() { // Kzahl
      LineType = "26";
      _knr = "  "; _tekz = " ";
    }

    public string ToString(string lineNo) {
      // 2 + 2 + 1 + 55 + 14 = 74 characters. Text must be exactly MaxFullTextLength long.
      string result = String.Format("26{0}{1}{2}              {3}", KNR, TEKZ, Text, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 28, the a long text line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine28 : GAEB90ExportLineRaw {
    public const int MaxTextLength = 55;

    private string _ausnr; // Ausführungsnummer

    public string AUSNR {
      get { return _ausnr; }
      set {
        // Any assignment marks the line as filled, even when the value is unchanged.
        _ausnr = value;
        Filled = true;
      }
    }

    public GAEB90ExportLine28()
      : base() {
      LineType = "28";
      OZ = "         ";
      Text = "                                                       ";
      _ausnr = "    ";
      // OZ and Text were set through their setters above, which set Filled. It is cleared here, so
      // a fresh Line28 counts as empty until AUSNR or a changed OZ or Text is assigned.
      Filled = false;
    }

    public string ToString(string lineNo) {
      // OZ comes after the text here: 2 + 55 + 9 + 4 + 4 = 74 characters.
      string result = String.Format("28{0}{1}{2}    {3}", Text, OZ, AUSNR, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 30, the pricing line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine30 : GAEB90ExportLineRaw {
    /// <summary>
    /// Four 10-character price fields. There is no ToString, so the formatting of these values is
    /// done elsewhere.
    /// </summary>
    private string _pricePart1;
    private string _pricePart2;
    private string _pricePart3;
    private string _pricePart4;

    public GAEB90ExportLine30()
      : base() {
        LineType = "30";
        _pricePart1 = "          ";
        _pricePart2 = "          ";
        _pricePart3 = "          ";
        _pricePart4 = "          ";
    }

    public string PricePart1 {
      get {
        return _pricePart1;
      }
      set {
        if (_pricePart1 != value) {
          _pricePart1 = value;
          Filled = true;
        }
      }
    }

    public string PricePart2 {
      get {
        return _pricePart2;
      }
      set {
        if (_pricePart2 != value) {
          _pricePart2 = value;
          Filled = true;
        }
      }
    }

    public string PricePart3 {
      get {
        return _pricePart3;
      }
      set {
        if (_pricePart3 != value) {
          _pricePart3 = value;
          Filled = true;
        }
      }
    }

    public string PricePart4 {
      get {
        return _pricePart4;
      }
      set {
        if (_pricePart4 != value) {
          _pricePart4 = value;
          Filled = true;
        }
      }
    }
  }

  /// <summary>
  /// GAEB90 Line 31, the short summary line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine31 : GAEB90ExportLineRaw {
    public GAEB90ExportLine31()
      : base() { // Kzahl
      LineType = "31";
    }

    public string ToString(string lineNo) {
      // 63 blanks follow OZ, so OZ must be 9 characters for the usual 74-character width.
      string result = String.Format("31{0}{1}{2}", OZ, "                                                               ", lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 32, the summary line of a "LeistungsBeschreibung" that is either an LV, a Lot or a position
  /// </summary>
  public class GAEB90ExportLine32 : GAEB90ExportLineRaw {
    private string _summe; // "SUMMEGESAMT"
    private string _summin;
    private string _aufabfak;
    /// <summary>
    /// Filled is set only by Summe, Aufabfak and Aufabdm. Sign fields alone do not mark the line.
    /// </summary>
    private string _aufabdm; // surcharge/discount (must be the overall-sum of KZAufAbVP)
    private string _aufabdmm;

    public GAEB90ExportLine32()
      : base() {
      LineType = "32";
      _summe = "            ";
      _summin = " ";
      _aufabfak = "       ";
      _aufabdm = "            ";
      _aufabdmm = " ";
    }

    public string Summe {
      get { return _summe; }
      set { 
        if (_summe != value) {
          _summe = value;
          Filled = true;
        }
      }
    }
    public string Summin {
      get { return _summin; }
      set { _summin = value; }
    }
    public string Aufabfak {
      get { return _aufabfak; }
      set { 
        if (_aufabfak != value) {
          _aufabfak = value;
          Filled = true; 
        }
      }
    }
    public string Aufabdm {
      get { return _aufabdm; }
      set { 
        if (_aufabdm != value) {
          _aufabdm = value;
          Filled = true;
        }
      }
    }
    public string Aufabdmm {
      get { return _aufabdmm; }
      set { 
        _aufabdmm = value; 
      }
    }

    /// <summary>
    /// Virtual, so a derived record can change the layout. Here 2 + 9 + 1 + 12 + 7 + 1 + 12 + 30 =
    /// 74 with a 9-character OZ.
    /// </summary>
    public virtual string ToString(string lineNo) {
      string result = String.Format("32{0}{1}{2}{3}{4}{5}                              {6}", 
        OZ, Summin, Summe, Aufabfak, Aufabdmm, Aufabdm, lineNo);
      return result;
    }
  }

  /// <summary>
  /// GAEB90 Line 33, the summary line of a Lot. The lot node formats it itself from these fields.
  /// </summary>
  public class GAEB90ExportLine33 : GAEB90ExportLine32 {
    public GAEB90ExportLine33()
      : base() {
      LineType = "33";
      SumPriceGross = "            ";
    }

    public string SumPriceGross { get; set; }
    public string Vat { get; set; }
    public string CashDiscountPercent { get; set; }
    public string CashDiscountDays { get; set; }
  }

  /// <summary>
  /// GAEB90 Line 99, the end of the LV: the fields of line 33 and the sign of the gross sum. The end
  /// node formats it itself from these fields; VAT and cash discount stay null until set, so the
  /// node writes its defaults.
  /// </summary>
  public class GAEB90ExportLine99 : GAEB90ExportLine33 {
    public GAEB90ExportLine99()
      : base() {
      LineType = "99";
      SumPriceGrossSign = " ";
    }

    public string SumPriceGrossSign { get; set; }
  }
}
