/*
 * Turns GAEB 90 input, a sequence of 80-column records, into tokens for a parser built on the Gppg
 * scanner base. ReadLine normalizes physical lines: longer lines are cut to 80, and a short line
 * may be joined with the following one when together they make 80 columns. yylex then classifies
 * each 80-column record by its first two characters and passes the text to the parser in
 * yylval.ZA. It also skips certain record kinds and short lines, and records the OZ mask and some
 * record counts on the shared tree.
 */
using System;
using System.IO;

namespace WinGAEB.Import
{
    public class Gaeb90Lexer : QUT.Gppg.AbstractScanner<ValueType, QUT.Gppg.LexLocation>
    {
        /// <summary>
        /// The reader is consumed strictly forward. _nextLine holds a line that ReadLine read ahead
        /// but did not join, and that line is returned on the next call before the reader is used
        /// again.
        /// </summary>
        TextReader _quelle;
        string _zeile;
        string _nextLine;
        GAEB90RootNode _baum;
        LineCounter _lineCounter;

        #region properties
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
        #endregion properties

        /// <summary>
        /// Baum and LineCounter are not set here. LineCounter must be assigned before the first
        /// yylex call, and Baum before any 00, 11 or 21 record is scanned, since yylex uses both
        /// without null checks.
        /// </summary>
        public Gaeb90Lexer(TextReader quelle) : base()
        {
            _quelle = quelle;
        }

        /// <summary>
        /// Returns one token per record. The loop repeats only for lines it skips and ends with EOF
        /// once the reader is exhausted.
        /// </summary>
        public override int yylex()
        {
            int i;

            string value = this.ReadLine();
            // The counter goes up once per ReadLine result, so a record joined from two physical
            // lines counts as one.
            this.LineCounter.Increase();
            while (value != null)
            {
                int len = value.Length;
                if (len == 80)
                {
                    _zeile = "";
                    for (i = 0; i < 80; i++)
                    {
                        // Characters below space become spaces, except NUL, which is kept. The
                        // length stays 80 either way, so column positions do not shift.
                        if (value[i] < ' ' && value[i] > '\0')
                        {
                            _zeile += ' ';
                        }
                        else
                        {
                            _zeile += value[i];
                        }
                    }
                    yylval.ZA = _zeile;
                    // T0, T1 and T9 records get their own tokens; any other second character gives
                    // OTHER.
                    if (_zeile[0] == 'T')
                    {
                        switch (_zeile[1])
                        {
                            case '0': return (int)Tokens.T0;
                            case '1': return (int)Tokens.T1;
                            case '9': return (int)Tokens.T9;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '0')
                    {
                        switch (_zeile[1])
                        {
                            case '0':
                                // Columns 63 to 71 of the 00 record hold the OZ mask. If all nine
                                // are zeros, both the tree and the text passed to the parser get
                                // the fixed default mask, so the parser sees the same mask the
                                // tree records.
                                _baum.OzMask = _zeile.Substring(62, 9);
                                if (_baum.OzMask == "000000000")
                                {
                                    _baum.OzMask = "112234PPI";
                                    _zeile = _zeile.Substring(0, 62) + "112234PPI" + _zeile.Substring(71);
                                    yylval.ZA = _zeile;
                                }
                                return (int)Tokens.P00;
                            case '1': return (int)Tokens.P01;
                            case '2': return (int)Tokens.P02;
                            case '3': return (int)Tokens.P03;
                            case '4': return (int)Tokens.P04;
                            case '5': return (int)Tokens.P05;
                            case '6': return (int)Tokens.P06;
                            case '7': return (int)Tokens.P07;
                            case '8': return (int)Tokens.P08;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '1')
                    {
                        switch (_zeile[1])
                        {
                            case '0': return (int)Tokens.P10;
                            case '1':
                                // Besides being returned as tokens, 11 and 21 records are counted
                                // on the tree as they are scanned.
                                _baum.NZA11file += 1;
                                return (int)Tokens.P11;
                            case '2': return (int)Tokens.P12;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '2')
                    {
                        switch (_zeile[1])
                        {
                            case '0': return (int)Tokens.P20;
                            case '1':
                                _baum.NZA21file += 1;
                                return (int)Tokens.P21;
                            case '2': return (int)Tokens.P22;
                            case '3': return (int)Tokens.P23;
                            case '4': return (int)Tokens.P24;
                            case '5': return (int)Tokens.P25;
                            case '6': return (int)Tokens.P26;
                            case '7': return (int)Tokens.P27;
                            case '8': return (int)Tokens.P28;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '3')
                    {
                        switch (_zeile[1])
                        {
                            case '0': return (int)Tokens.P30;
                            case '1': return (int)Tokens.P31;
                            case '2': return (int)Tokens.P32;
                            case '3': return (int)Tokens.P33;
                            case '4': return (int)Tokens.P34;
                            case '5': return (int)Tokens.P35;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '4')
                    {
                        switch (_zeile[1])
                        {
                            case '1': return (int)Tokens.P41;
                            case '2': return (int)Tokens.P42;
                            case '5': return (int)Tokens.P45;
                            case '6': return (int)Tokens.P46;
                            case '7': return (int)Tokens.P47;
                            default: { return (int)Tokens.OTHER; }
                        }
                    }
                    else if (_zeile[0] == '7')
                    {
                        switch (_zeile[1])
                        {
                            // Among 7x records only 79 becomes a token. The others are read past,
                            // as are all 8x records, and the loop then classifies the next line.
                            case '9':
                                return (int)Tokens.P79;
                            default:
                                value = ReadLine();
                                this.LineCounter.Increase();
                                break;
                        }
                    }
                    else if (_zeile[0] == '8')
                    {
                        value = ReadLine();
                        this.LineCounter.Increase();
                    }
                    else if (_zeile[0] == '9')
                    {
                        switch (_zeile[1])
                        {
                            case '9':
                                return (int)Tokens.T99;
                            default:
                                {
                                    return (int)Tokens.OTHER;
                                }
                        }
                    }
                    else if (_zeile[0] == '\x001a')
                    {
                        // A record whose first character is \x1a yields EOF, even when more lines
                        // follow.
                        return (int)Tokens.EOF;
                    }
                    else
                    {
                        return (int)Tokens.OTHER;
                    }
                }
                else
                {
                    // For lines that are not 80 columns, up to 5 characters are skipped and the
                    // next line is read. Longer ones, such as a 77-character line that could not
                    // be joined, reach the parser as OTHER.
                    if (len <= 5)
                    {
                        value = ReadLine();
                        this.LineCounter.Increase();
                    }
                    else
                    {
                        return (int)Tokens.OTHER;
                    }
                }
            }
            return (int)Tokens.EOF;
        }

        /// <summary>
        /// Returns the next logical line, or null at end of input.
        /// </summary>
        private string ReadLine()
        {
            string value = this._nextLine;
            _nextLine = null;
            // A pending empty string counts as no pending line, so a fresh line is read instead.
            if (string.IsNullOrEmpty(value))
            {
                value = this._quelle.ReadLine();
            }
            if (value == null)
            {
                return value;
            }
            int len = value.Length;
            if (len != 80)
            {
                if (len > 80)
                {
                    value = value.Substring(0, 80);
                }
                else
                {
                    // Lines of 6 to 74 characters try a join with the next line: 40 and 39
                    // characters join with one space to make 80, and 40 and 40 join directly. Any
                    // other total leaves the next line pending for the following call. Lines of 75
                    // to 79 characters, or of 5 or fewer, are returned unchanged.
                    if ((len >= 6) && (len < 75))
                    {
                        _nextLine = _quelle.ReadLine();
                        int lenNext = _nextLine != null ? _nextLine.Length : 0;
                        if ((len + lenNext + 1) == 80)
                        {
                            value += ' ' + _nextLine;
                            _nextLine = null;
                        }
                        else
                            if ((len + lenNext) == 80)
                            {
                                value += _nextLine;
                                _nextLine = null;
                            }
                    }
                }
            }
            return value;
        }
    }
}
