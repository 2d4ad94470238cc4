/*
*     Lexikalische Analyse einer D84-Datei
*/
using System;
using FenveLin;
using System.IO;


namespace FenveLin.Import
{
/// <summary>
/// Splits D84 input into 80-character records and returns one token per record, chosen from its
/// first two characters, with the record text passed in yylval.ZA. Baum and LineCounter must be set
/// before the first yylex call, because yylex writes counts and the mask to Baum and increments
/// LineCounter.
/// </summary>
public class Gaeb90Lexer : QUT.Gppg.AbstractScanner<ValueType, QUT.Gppg.LexLocation>
{
	/// <summary>
	/// LENGTH is the required record length. Lines shorter than MINLENGTH are skipped, and
	/// MASK_LENGTH is the width of the OZ mask field read from the 00 record.
	/// </summary>
	private const int LENGTH = 80;		// Länge einer Satzzeile
	private const int MINLENGTH = 5;
	private const int MASK_LENGTH = 9;	// Länge der OZ-Maske

	private System.IO.TextReader _quelle;	// Eingabefeld
	private string _zeile;		// Eingabezeile

    /// <summary>
    /// Holds a line read ahead by ReadLine while trying to join a short line. If the join fails,
    /// the next ReadLine call returns this line first.
    /// </summary>
    private string _nextLine; // falsch umgebrochene Zeile

	private GAEB90RootNode _baum;
    private LineCounter _lineCounter;
    
    public GAEB90RootNode Baum
    {
        get { return _baum; }
        set { _baum = value; }
    }

    public LineCounter LineCounter
    {
        get { return _lineCounter; }
        set { _lineCounter = value; }
    }

	public Gaeb90Lexer(System.IO.TextReader quelle)
	{
		_quelle = quelle; 
	}

    public override int yylex()
    {
    	int i;

        string line = ReadLine(); // Zeile von der Queue lesen und konvertieren
        // The counter is raised for every ReadLine call, including the last one that returns null
        // at end of input.
        this.LineCounter.Increase();

        while (line != null)
        {
            int j = line.Length;

            if (j == LENGTH)	// Normale Zeile
            {	
                // Control characters 1 to 31 are replaced by spaces, so the record keeps its
                // 80-character width. Character 0 is copied unchanged.
                _zeile = "";
                for (i=0;i < LENGTH;i++)
                	if (line[i] < ' ' && line[i] > 0)	
                		_zeile+=" ";
                	else 
                        _zeile += line[i].ToString();
                // in den Spracheingabepuffer kopieren
                yylval.ZA = _zeile;

                // Achtung case-sensitiv
                if (_zeile[0] == 'T')	// Satzart T
                {
                 	switch((char)(_zeile[1]))
                	{
                		case '0':
                			return (int)Gaeb90Token.ZAT0;
                		case '1':
                			return (int)Gaeb90Token.ZAT1;
                		case '9':
                			// Kurzversion "Quelle beendet"
                			return (int)Gaeb90Token.ZAT9;
                		default:
                			break;
                	}
                }
                else if (_zeile[0] == '0')	// Satzart 00
                {
                	switch((char)(_zeile[1]))
                	{
                		case '0':		// Version Da
                            // The OZ mask is the 9 characters starting at column 62. An all-zero
                            // mask is replaced by a fixed default, both in the tree and in the
                            // record text, so the parser sees the same mask that the tree holds.
                            _baum.OzMask = _zeile.Substring(62, MASK_LENGTH);
                            if (_baum.OzMask.Equals("000000000"))
                            {
                                _baum.OzMask = "112234PPI";
                                _zeile = _zeile.Substring(0, 62) + "112234PPI" + _zeile.Substring(62 + MASK_LENGTH);
                                yylval.ZA = _zeile;
                            }
                			return (int)Gaeb90Token.ZA00;
                		case '1':		// LV-Teil
                			return (int)Gaeb90Token.ZA01;
                		case '2':		// Bedingung
                			return (int)Gaeb90Token.ZA02;
                		case '3':		// Mengen Leistungsbezeichnung Satzart 21,22
                			return (int)Gaeb90Token.ZA03;
						case '4':	// Beschreibung Zusatzangebot 42
							return (int)Gaeb90Token.ZA04;
						case '5':	// Positionsnummer 20x (Tabellenangaben)
							return (int)Gaeb90Token.ZA05;
						case '6':	// Satzart Dateneinheitspreise (Tabellenangaben)
							return (int)Gaeb90Token.ZA06;
						case '7':	// Satzart Eignungskriterien oder Positionsangabenergänzung
							return (int)Gaeb90Token.ZA07;
						case '8':	// Satzart Leistungsgruppe / Referenzdaten
							return (int)Gaeb90Token.ZA08;
						default:
                            return (int)Gaeb90Token.ILL;
                    }
                }
                else if (_zeile[0] == '1')	// Satzart '1'
                {
                	switch((char)(_zeile[1]))
                	{
                		case '0':		// Infos zum LB-Teil   
                			return (int)Gaeb90Token.ZA10;
						case '1':		// Langtext (folgt immer auf Kurztext oder 10)
                            // hier aufschlagen der dritten Selektionsmöglichkeit auf das Satzart Pärchen 11/21
                            _baum.NZA11file++;    
                			return (int)Gaeb90Token.ZA11;
						case '2':	// Summen pro Gruppe
                			return (int)Gaeb90Token.ZA12;
						default:
                            return (int)Gaeb90Token.ILL;

					}
				}
				else if (_zeile[0] == '2')	// '2'-Zeilen
				{
                	switch((char)(_zeile[1]))
                	{
						case '0':		// Infos zur Position
                			return (int)Gaeb90Token.ZA20;
						case '1':		// Mengen und Leistungsbezeichnung
                            // Counts the 21 records in the file on the tree, in the same way as
                            // the 11 records.
                            _baum.NZA21file++;    
                			return (int)Gaeb90Token.ZA21;
						case '2':		// Langtext
                			return (int)Gaeb90Token.ZA22;
						case '3':		// Langtext
                			return (int)Gaeb90Token.ZA23;
						case '4':		// Langtext
                			return (int)Gaeb90Token.ZA24;
                        case '5':		// optionales Feld: Kurztext
                            return (int)Gaeb90Token.ZA25;
                        case '6':		// optionales Feld: Langtext
                            return (int)Gaeb90Token.ZA26;
                        case '7':
                            return (int)Gaeb90Token.ZA27;
                        case '8':
                            return (int)Gaeb90Token.ZA28;
						default:
                            return (int)Gaeb90Token.ILL;
					}
				}
				else if (_zeile[0] == '3')	// '3'-Zeilen
				{

                	switch((char)(_zeile[1]))
                	{
						case '0':
                			return (int)Gaeb90Token.ZA30;
						case '1':
                			return (int)Gaeb90Token.ZA31;
						case '2':
                			return (int)Gaeb90Token.ZA32;
						case '3':
                			return (int)Gaeb90Token.ZA33;
                        case '4':
                            return (int)Gaeb90Token.ZA34;
                        case '5':
                            return (int)Gaeb90Token.ZA35;
						default:
							return (int)Gaeb90Token.ILL;
                    }
				}
				else if (_zeile[0] == '4')	// 4-Segment
				{

                	switch((char)(_zeile[1]))
                	{
						case '1':		// 0-Segment
                			return (int)Gaeb90Token.ZA41;
						case '2':		// 0-Segment Zusatzangebot
                			return (int)Gaeb90Token.ZA42;
                        case '5':       // 0-Segment Einheitspreisangebot(DA98)
                            return (int)Gaeb90Token.ZA45;
                        case '6':       // 0-Segment Einheitspreisangebot(DA98)
                            return (int)Gaeb90Token.ZA46;
                        case '7':       // 0-Segment Einheitspreisangebot(DA98)
                            return (int)Gaeb90Token.ZA47;
                		default:
							return (int)Gaeb90Token.ILL;
						
					}
				}
				else if (_zeile[0] == '7')
				{
					// Only 79 produces a token. Any other 7x record is skipped by reading the next
					// line and running the loop again.
					if (_zeile[1] == '9')
						return (int)Gaeb90Token.ZA79;
                    else
                    {
                        line = ReadLine();
                        this.LineCounter.Increase();
                    }
                }
				else if (_zeile[0] == '8')
				{
					// ZA 8 wird überlesen
                    line = ReadLine();
                    this.LineCounter.Increase();
				}
				else if (_zeile[0] == '9')
				{
					// Only 99 is valid among the 9x records. Every other second character gives
					// ILL.
					if (_zeile[1] == '9')
						return (int)Gaeb90Token.ZA99;
					else
      					return (int)Gaeb90Token.ILL;
				}
				else if (_zeile[0] == (char)26) // DOS-EOF-Mark
				{
                	return (int)Gaeb90Token.EOF;
				}
				else
					return (int)Gaeb90Token.ILL;
                
            }
            else if (j > MINLENGTH)
                return (int)Gaeb90Token.ILL;
            else
            {
                line = ReadLine();
                this.LineCounter.Increase();

                continue;
            }
        }
    
        // Reached once ReadLine returns null, so end of input always ends in EOF.
        return (int)Gaeb90Token.EOF;
    }

    // Einlesen einer Zeile
    private string ReadLine()
    {
        // A line held back by an earlier repair attempt is taken before anything new is read, and
        // is cut or joined like a new one.
        string line = _nextLine;
        _nextLine = null;
        // An empty held line counts as no line, so a fresh line is read in its place.
        if (string.IsNullOrEmpty(line))
          line = _quelle.ReadLine();
        if (line == null)
          return line;

        int len = line.Length;
        if (len != LENGTH)
        {
          // Lines over 80 characters are cut to 80. Lines of 6 to 74 characters are taken as
          // wrongly wrapped and joined with the next line when the lengths fit. Lines of 75 to 79
          // characters, or of 5 or fewer, are returned unchanged.
          if (len > LENGTH)
            line = line.Substring(0, LENGTH);
          else if (len > MINLENGTH && len < LENGTH - MINLENGTH)
          {
            _nextLine = _quelle.ReadLine();
            if (_nextLine != null)
            {
              int nextLen = _nextLine.Length;
              // A 40-character line followed by a 39-character line gives 40 + 39 + 1 = 80, so the
              // two are joined with a space. If the next line has 40 characters, 40 + 40 = 80 and
              // they are joined directly. Any other length leaves the next line in _nextLine for
              // the following call.
              if (len + nextLen + 1 == LENGTH)
              {
                line = line + " " + _nextLine;
                _nextLine = null;
              }
              else if (len + nextLen == LENGTH)
              {
                line += _nextLine;
                _nextLine = null;
              }
            }
          }
        }

        return line;
    }
} // end of Lexer
}
