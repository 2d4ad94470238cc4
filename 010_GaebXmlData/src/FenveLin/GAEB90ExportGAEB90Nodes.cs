using System;
using System.Collections.Generic;
using System.IO;

using FenveLin.LoadStatistics;

namespace FenveLin
{
    public class GAEB90ExportVertragRegelNode : GAEB90ExportNode
    {
        private GAEB90ExportLineT9 _lineT9;

        public GAEB90ExportVertragRegelNode()
            :base(TNode.VertraglRegel)
        {
            this._lineT9 = new GAEB90ExportLineT9();
        }

        /// <summary>
        /// Writes the page children first and the T9 line after them, so T9 closes the block and
        /// gets the highest number in it. With no children nothing is written and true is returned.
        /// The &amp;= still evaluates every child, so a failing page does not stop the later ones
        /// but does make the result false.
        /// </summary>
        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool retVal = true;
            // The LineT0 and LineT1 objects are children of the T9 line, because of Level drops (1. T1 line has indentation!)
            if (this._children != null && this._children.Count > 0)
            {
                foreach (GAEB90ExportNode one in _children)
                {
                    retVal &= one.SaveToGAEB90File(streamWriter, exportHelper, loadStatistics);
                }

                string lineNumber = exportHelper.GetAndIncreaseLineNumber();
                string line = this._lineT9.ToString(lineNumber);
                streamWriter.WriteLine(line);
            }
            return retVal;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            // Vertrags-Regeltext stands not in a D84 X83 file
            return false;
        }
    }

    public class GAEB90ExportVertragRegelPageNode : GAEB90ExportNode
    {
        private GAEB90ExportLineT0 _lineT0;
        /// <summary>
        /// Filled only by AddTextLine, so each entry is already padded or cut to 72 characters.
        /// </summary>
        private List<GAEB90ExportLineT1> _linesT1;

        public GAEB90ExportVertragRegelPageNode()
            : base(TNode.VertraglRegelPage)
        {
            this._lineT0 = new GAEB90ExportLineT0();
            this._linesT1 = new List<GAEB90ExportLineT1>();
        }

        /// <summary>
        /// Makes the text exactly 72 characters long: longer text is cut, and shorter text is
        /// padded from a 72-space literal, so "Abc" gets 69 spaces appended. Null or empty text
        /// adds no line, so a blank line cannot be stored this way.
        /// </summary>
        public void AddTextLine(string text)
        {
            // We make the text linewise
            GAEB90ExportLineT1 line = new GAEB90ExportLineT1();
            if (line != null && text != null && text.Length > 0)
            {
                if (text.Length == 72)
                {
                    line.Text = text;
                }
                else if (text.Length > 72)
                {
                    line.Text = text.Substring(0, 72);
                }
                else
                {
                    line.Text = text + "                                                                        ".Substring(0, 72 - text.Length);
                }
                this._linesT1.Add(line);
            }
        }

        /// <summary>
        /// Writes the T0 page header, then each T1 line in insertion order, each taking the next
        /// number from the helper. A page without text still produces its T0 line, and the result
        /// is always true.
        /// </summary>
        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool retval = true;

            string lineNumber = exportHelper.GetAndIncreaseLineNumber();
            string line = this._lineT0.ToString(lineNumber);
            streamWriter.WriteLine(line);

            if (this._linesT1 != null && this._linesT1.Count > 0)
            {
                foreach (GAEB90ExportLineT1 one in _linesT1)
                {
                    lineNumber = exportHelper.GetAndIncreaseLineNumber();
                    line = one.ToString(lineNumber);
                    streamWriter.WriteLine(line);
                }
            }


            return retval;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            // Vertrags-Regeltext stands not in a D84 X83 file
            return false;
        }
    }

    public class GAEB90ExportBeginnLVNode : GAEB90ExportNode
    {
        GAEB90ExportLine00 _line00;
        GAEB90ExportLine01 _line01;
        GAEB90ExportLine02 _line02;
        GAEB90ExportLine03 _line03;
        GAEB90ExportLine04 _line04;
        GAEB90ExportLine06 _line06;
        GAEB90ExportLine07 _line07;
        GAEB90ExportLine08 _line08;

        /// <summary>
        /// Pads with spaces or cuts to 40 characters; a null value concatenates as empty and so
        /// stores 40 spaces.
        /// </summary>
        public string LvBez
        {
            set
            {
                _line01.Lvbez = (value + "                                        ").Substring(0, 40);
            }
        }
        /// <summary>
        /// A null value keeps the previous value. Any length other than 8 is padded with spaces or
        /// cut to 8, so a 6-character value gets two trailing spaces.
        /// </summary>
        public string Datang
        {
            set
            {
                if (value != null)
                {
                    string s = value;
                    if (s.Length != 8)
                    {
                        s = s + "        ";
                        s = s.Substring(0, 8);
                    }
                    _line01.Datang = s;
                }
            }
        }
        /// <summary>
        /// Same rule as Datang with a width of 5: null is ignored, and other lengths are padded or
        /// cut to 5 characters.
        /// </summary>
        public string Datuhr
        {
            set
            {
                if (value != null)
                {
                    string s = value;
                    if (s.Length != 5)
                    {
                        s = s + "     ";
                        s = s.Substring(0, 5);
                    }
                    _line01.Datuhr = s;
                }
            }
        }
        /// <summary>
        /// Same rule as Datang: null is ignored, and other lengths are padded or cut to 8
        /// characters.
        /// </summary>
        public string Datzus
        {
            set
            {
                if (value != null)
                {
                    string s = value;
                    if (s.Length != 8)
                    {
                        s = s + "        ";
                        s = s.Substring(0, 8);
                    }
                    _line01.Datzus = s;
                }
            }
        }
        public string ProBez
        {
            get
            {
                return _line02.ProBez;
            }
            set
            {
                _line02.ProBez = value;
            }

        }
        public string AGBez
        {
            get
            {
                return _line03.AgBez;
            }
            set
            {
                _line03.AgBez = value;
            }

        }
        public string ANBez
        {
            get
            {
                return _line04.AnBez;
            }
            set
            {
                _line04.AnBez = value;
            }

        }
        public string Currency
        {
            get
            {
                return _line08.Waeku;
            }
            set
            {
                _line08.Waeku = value;
            }

        }
        public string CurrencyLong
        {
            get
            {
                return _line08.Waebez;
            }
            set
            {
                _line08.Waebez = value;
            }

        }

        public void SetBezEpAn(int count, string name1, string name2, string name3, string name4)
        {
            _line06.Anzep = count;
            _line06.Bezepan1 = name1;
            _line06.Bezepan2 = name2;
            _line06.Bezepan3 = name3;
            _line06.Bezepan4 = name4;
        }

        public GAEB90ExportBeginnLVNode() : base(TNode.BeginnLV)
        {
            this._line00 = new GAEB90ExportLine00();
            this._line01 = new GAEB90ExportLine01();
            this._line02 = new GAEB90ExportLine02();
            this._line03 = new GAEB90ExportLine03();
            this._line04 = new GAEB90ExportLine04();
            this._line06 = new GAEB90ExportLine06();
            this._line07 = new GAEB90ExportLine07();
            this._line08 = new GAEB90ExportLine08();
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool retval = true;

            string lineNo = null;
            string LineData = null;

            this._line00.OZ = exportHelper.OzMask.AsGaeb90OzMask;
            this._line00.LosKZ = exportHelper.HaveLots ? "X" : " ";
            this._line00.DP = exportHelper.DP;
            this._line00.Kurzlang = "L";

            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = this._line00.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            _line01.Lvdatum = System.DateTime.Now.ToString("dd.MM.yy");
            _line01.Kzpreis = exportHelper.BidUpDown ? "X" : " ";
            LineData = _line01.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = _line02.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = _line03.ToString(lineNo);
            streamWriter.WriteLine(LineData);

            if (exportHelper.DP == "85" || exportHelper.DP == "86")
            {
                lineNo = exportHelper.GetAndIncreaseLineNumber();
                LineData = _line04.ToString(lineNo);
                streamWriter.WriteLine(LineData);
            }

            if (_line06.Anzep > 1
                && exportHelper.DP != "81"
                && exportHelper.DP != "82"
                )
            {
                lineNo = exportHelper.GetAndIncreaseLineNumber();
                LineData = _line06.ToString(lineNo);
                streamWriter.WriteLine(LineData);
            }

            // Currency line 08
            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = string.Format("08{0}{1}                {2}", this.Currency, this.CurrencyLong, lineNo);
            streamWriter.WriteLine(LineData);

            return retval;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            bool retval = true;

            string lineNo = null;
            string LineData = null;

            this._line00.OZ = exportHelper.OzMask.AsGaeb90OzMask;
            this._line00.LosKZ = exportHelper.HaveLots ? "X" : " ";
            this._line00.DP = "84";

            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = this._line00.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            _line01.Lvdatum = System.DateTime.Now.ToString("dd.MM.yy");
            LineData = _line01.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = _line02.ToString(lineNo);
            streamWriter.WriteLine(LineData);


            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = _line03.ToString(lineNo);
            streamWriter.WriteLine(LineData);

            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = _line04.ToString(lineNo);
            streamWriter.WriteLine(LineData);

            if (_line06.Anzep > 1)
            {
                lineNo = exportHelper.GetAndIncreaseLineNumber();
                LineData = _line06.ToString(lineNo);
                streamWriter.WriteLine(LineData);
            }

            // Currency line 08
            lineNo = exportHelper.GetAndIncreaseLineNumber();
            LineData = string.Format("08{0}{1}                {2}", this.Currency, this.CurrencyLong, lineNo);
            streamWriter.WriteLine(LineData);

            return retval;
        }
    }

    /// <summary>
    /// Holds the totals and discount fields of the closing 99 line; each setter checks or pads its
    /// value to the column width before storing it.
    /// </summary>
    public class GAEB90ExportEndeLVNode : GAEB90ExportNode
    {
        GAEB90ExportLine99 _line99;

        public GAEB90ExportEndeLVNode() : base(TNode.EndeLV)
        {
            this._line99 = new GAEB90ExportLine99();
        }

        /// <summary>
        /// Accepts only 12 or 13 characters. Twelve are stored as the amount with a blank sign.
        /// Thirteen lose their first character, unchecked, and get the sign "-", so "-000000012345"
        /// stores "000000012345". Any other length throws ArgumentOutOfRangeException, with "groß"
        /// in the message above 13 and "klein" below 12.
        /// </summary>
        public string SumPrice
        {
            set
            {
                if (value != null)
                {
                    if (value.Length == 12 || value.Length == 13)
                    {
                        if (value.Length == 12)
                        {
                            _line99.Summe = value;
                            _line99.Summin = " ";
                        }
                        else
                        {
                            _line99.Summe = value.Substring(1);
                            _line99.Summin = "-";
                        }
                        return;
                    }
                }
                string s = string.Format("Der Gesamtpreis von {0} ist zu {1}.", value, value.Length > 13 ? "groß" : "klein");
                throw new System.ArgumentOutOfRangeException("SumPriceGross", s);
            }
        }
        /// <summary>
        /// Same 12/13 rule as SumPrice, writing the gross total and its separate sign field.
        /// </summary>
        public string SumPriceGross
        {
            set
            {
                if (value != null)
                {
                    if (value.Length == 12 || value.Length == 13)
                    {
                        if (value.Length == 12)
                        {
                            _line99.SumPriceGross = value;
                            _line99.SumPriceGrossSign = " ";
                        }
                        else
                        {
                            _line99.SumPriceGross = value.Substring(1);
                            _line99.SumPriceGrossSign = "-";
                        }
                        return;
                    }
                }
                string s = string.Format("Der Gesamtpreis von {0} ist zu {1}.", value, value.Length > 13 ? "groß" : "klein");
                throw new System.ArgumentOutOfRangeException("SumPriceGross", s);
            }
        }
        /// <summary>
        /// Exactly two characters are kept; anything else, null included, becomes two spaces so the
        /// column width stays fixed.
        /// </summary>
        public string CashDiscountDays
        {
            set
            {
                if (value != null && value.Length == 2)
                {
                    _line99.CashDiscountDays = value;
                    return;
                }
                _line99.CashDiscountDays = "  ";
            }
        }
        /// <summary>
        /// Exactly four characters are kept; anything else, null included, becomes four spaces.
        /// </summary>
        public string CashDiscountPercent
        {
            set
            {
                if (value != null && value.Length == 4)
                {
                    _line99.CashDiscountPercent = value;
                    return;
                }
                _line99.CashDiscountPercent = "    ";
            }
        }
        /// <summary>
        /// Exactly seven characters are kept in Aufabfak; anything else, null included, becomes
        /// seven spaces.
        /// </summary>
        public string DiscountPercent
        {
            set
            {
                if (value != null && value.Length == 7)
                {
                    _line99.Aufabfak = value;
                    return;
                }
                _line99.Aufabfak = "       ";
            }
        }

        /// <summary>
        /// Accepts 12 or 13 characters, dropping the first of 13, and throws
        /// ArgumentOutOfRangeException for any other length.
        /// </summary>
        public string DiscountAmount
        {
            set
            {
                if (value != null)
                {
                    if (value.Length == 12 || value.Length == 13)
                    {
                        if (value.Length == 12)
                        {
                            _line99.Aufabdm = value;
                            if (value.Trim().Length > 0)
                            { 
                                _line99.Aufabdmm = "-";
                            }
                        }
                        else
                        {
                            _line99.Aufabdm = value.Substring(1);
                            _line99.Aufabdmm = " ";
                        }
                        return;
                    }
                }
                string s = string.Format("Der Rabatt von {0} ist zu {1}.", value, value.Length > 13 ? "groß" : "klein");
                throw new System.ArgumentOutOfRangeException("Aufabdm", s);
            }
        }

        /// <summary>
        /// Exactly four characters are kept; anything else, null included, becomes four spaces.
        /// </summary>
        public string Vat
        {
            set
            {
                if (value != null && value.Length == 4)
                {
                    _line99.Vat = value;
                    return;
                }
                _line99.Vat = "    ";
            }
        }

        /// <summary>
        /// Builds the 99 line from one format string whose argument order differs from its
        /// placeholder order. After "99" come Summe, Aufabfak, Vat, the gross total, the discount
        /// sign and amount, 13 spaces, the cash discount percent and days, the item count and the
        /// line number. Null fields fall back to blanks of their width and Vat falls back to a
        /// fixed default, but Summe and the gross total have no fallback, so SumPrice and
        /// SumPriceGross must be set first. The item count is read here, so every item must be
        /// counted before this node is saved.
        /// </summary>
        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            bool retval = true;

            string sumPrice = this._line99.Summe;
            string sumPriceGross = this._line99.SumPriceGross;
            string ust = this._line99.Vat ?? "1900";
            string itemCount = exportHelper.ItemCount;

            string lineNo = exportHelper.GetAndIncreaseLineNumber();

            string cashDiscountPercent = this._line99.CashDiscountPercent ?? "    ";
            string cashDiscountDays = this._line99.CashDiscountDays ?? "  ";
            string discountPercent = this._line99.Aufabfak ?? "       ";
            string discountAmount = this._line99.Aufabdm ?? "            ";
            string discountSign = this._line99.Aufabdmm ?? " ";
            string postposition = string.Format("99{0}{7}{1}{2}{8}{9}             {3}{4}{5}{6}",
                sumPrice,
                ust,
                sumPriceGross,
                cashDiscountPercent,
                cashDiscountDays,
                itemCount,
                lineNo,
                discountPercent,
                discountSign,
                discountAmount);

            streamWriter.WriteLine(postposition);

            return retval;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            bool retval = true;

            string sumPrice = this._line99.Summe;
            string sumPriceGross = this._line99.SumPriceGross;
            string ust = this._line99.Vat ?? "1900";
            string itemCount = exportHelper.ItemCount;

            string lineNo = exportHelper.GetAndIncreaseLineNumber();

            // Unlike the GAEB 90 path, the cash discount fields have no blank fallback here.
            string cashDiscountPercent = this._line99.CashDiscountPercent;
            string cashDiscountDays = this._line99.CashDiscountDays;
            string discountPercent = this._line99.Aufabfak ?? "       ";
            string discountAmount = this._line99.Aufabdm ?? "            ";
            string discountSign = this._line99.Aufabdmm ?? " ";
            string postposition = string.Format("99{0}{7}{1}{2}{8}{9}             {3}{4}{5}{6}",
                sumPrice,
                ust,
                sumPriceGross,
                cashDiscountPercent,
                cashDiscountDays,
                itemCount,
                lineNo,
                discountPercent,
                discountSign,
                discountAmount);

            streamWriter.WriteLine(postposition);

            return retval;
        }
    }
}
