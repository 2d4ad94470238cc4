namespace FenveLin
{
    public class GAEB90ExportLosNode :
        GAEB90ExportLVGruppeNode
    {
        #region Felder
        private GAEB90ExportLine10 _line10 = null;
        private GAEB90ExportLine33 _line33 = null;
        #endregion

        #region Accessoren
        public override string OZ
        {	
            set 
            {
                // The Los OZ is always two characters. A 1-character value is left-padded ("5"
                // becomes " 5"), longer values keep their first two ("123" becomes "12"), and null
                // or empty gives two blanks.
                if(value != null && value.Length > 0) 
                {
                    if(value.Length == 2)
                    {
                        _line10.OZ = value;
                        _line33.OZ = value;
                    }
                    else if(value.Length == 1)
                    {
                        _line10.OZ = " " + value;
                        _line33.OZ = " " + value;
                    }
                    else 
                    {
                        _line10.OZ = value.Substring(0, 2);
                        _line33.OZ = value.Substring(0, 2);
                    }
                }
                else
                {
                    _line10.OZ = "  ";
                    _line33.OZ = "  ";
                }
            }
        }
        public string Text
        {	
            set { if(value != null && value.Length > 0)
                {
                    if(value.Length == 40)
                    {
                        _line10.Text = value;
                    }
                    else if(value.Length > 40)
                    {
                        _line10.Text = value.Substring(0, 40);
                    }
                    else 
                    {
                        _line10.Text = value + "                                        ".Substring(0, 40 - value.Length);
                    }
                }
            }
        }
        public override string SumPrice
        {
            set 
            {
                if(value != null 
                    && ((value.Length == 12) || (value.Length == 13)))
                {   
                    if(value.Length == 12)
                    {
                        _line33.Summe = value;
                        _line33.Summin = " ";
                    }
                    else
                    {
                        _line33.Summe = value.Substring(1);
                        _line33.Summin = "-";
                    }
                }
                else
                {
                    _line33.Summe = "            ";
                    _line33.Summin = " ";
                }
            }
        }

        /// <summary>
        /// Only an exact 12-character value is kept; anything else leaves the field blank.
        /// </summary>
        public string SumPriceGross
        {
            set 
            {
                if(value != null && value.Length == 12)
                {   
                    _line33.SumPriceGross = value;
                }
                else
                {
                    _line33.SumPriceGross = "            ";
                }
            }
        }

        public override string DiscountPercent
        {	
            set 
            {
                if(value != null && value.Length == 7) 
                {
                    _line33.Aufabfak = value;
                }
                else
                {
                    _line33.Aufabfak = "       ";
                }
            }
        }
        public override string DiscountAmount
        {	
            set 
            {
                if(value != null 
                    && ((value.Length == 12) || (value.Length == 13)))
                {   
                    if(value.Length == 12)
                    {
                        _line33.Aufabdm = value;
                        if(value.Trim().Length > 0)
                        {
                            _line33.Aufabdmm = "-";
                        }
                    }
                    else
                    {
                        _line33.Aufabdm = value.Substring(1);
                        _line33.Aufabdmm = " ";
                    }
                }
                else
                {
                    string msg = string.Format("Der Rabatt von {0} ist zu {1}.",
                        value, (value != null && value.Length > 13) ? "groß" : "klein");
                    throw new System.ArgumentOutOfRangeException("Aufabdm", msg);

                }
            }
        }
        #endregion

        public GAEB90ExportLosNode():
            base(TNode.Los)
        {
            _line10 = new GAEB90ExportLine10();
            _line33 = new GAEB90ExportLine33();
        }

        public override void AddChild(FenveLin.GAEB90ExportNode child)
        {
            base.AddChild(child);
        }

        public override bool SaveToGAEB90File(System.IO.StreamWriter streamWriter, FenveLin.ExportHelper exportHelper, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            bool result = true;

            this.OZ = this._gaebXmlOz;
            string oz          = _line10.OZ;
            string text        = _line10.Text ?? "                                        ";
            string lineNumber = exportHelper.GetAndIncreaseLineNumber();
          // Record layout: "10", the 2-character OZ, the 40-character text, 30 blanks, then the
          // line number.
          string line10 = string.Format(@"10{0}{1}                              {2}",
            oz, text, lineNumber);
            streamWriter.WriteLine(line10);

            foreach(FenveLin.GAEB90ExportNode child in _children)
            {
                if(child.Type != TNode.Zeile)
                {
                    child.SaveToGAEB90File(streamWriter, exportHelper, loadStatistics);
                }
            }

            oz          = _line33.OZ;
            string summe       = _line33.Summe;
            // The ?? fallbacks give blank fields of the same widths the setters produce, which
            // keeps the columns fixed when a value was never set. Summe and SumPriceGross have no
            // fallback and rely on their setters.
            string vat  = _line33.Vat ?? "    ";
            string sumPriceGross = _line33.SumPriceGross;
            lineNumber  = exportHelper.GetAndIncreaseLineNumber();
            string aufabfak      = _line33.Aufabfak ?? "       ";
            string aufabdm       = _line33.Aufabdm ?? "            "; 
            string aufabdmm      = _line33.Aufabdmm ?? " ";
            string cashDiscPerc  = _line33.CashDiscountPercent ?? "    ";
            string cashDiscDays  = _line33.CashDiscountDays ?? "  ";
          // Layout: "33", OZ, sum, discount factor, VAT, gross sum, discount sign, discount
          // amount, 13 blanks, cash-discount percent and days, 3 blanks, line number.
          string line33 = string.Format(
            "33{0}{1}{2}{3}{4}{5}{6}             {7}{8}   {9}",
            oz, summe, aufabfak, vat, sumPriceGross, aufabdmm, aufabdm, cashDiscPerc, cashDiscDays, lineNumber);
            streamWriter.WriteLine(line33);

            return result;
        }


        public override bool SaveToD84File(System.IO.StreamWriter streamWriter, FenveLin.ExportHelper exportHelper)
        {
            bool result = true;

            string oz          = _line10.OZ;
            string text        = _line10.Text ?? "                                        ";
            string lineNumber  = exportHelper.GetAndIncreaseLineNumber();
          string line10      = string.Format(@"10{0}{1}                              {2}",
            oz, text, lineNumber);
            streamWriter.WriteLine(line10);

            foreach(FenveLin.GAEB90ExportNode child in _children)
            {
                if(child.Type != TNode.Zeile)
                {
                    child.SaveToD84File(streamWriter, exportHelper);
                }
            }

            oz          = _line33.OZ;
            string summe       = _line33.Summe;
            string vat  = _line33.Vat ?? "    ";
            string sumPriceGross = _line33.SumPriceGross;
            lineNumber = exportHelper.GetAndIncreaseLineNumber();
            
            string aufabfak      = _line33.Aufabfak ?? "       ";
            string aufabdm       = _line33.Aufabdm ?? "            "; 
            string aufabdmm      = _line33.Aufabdmm ?? " ";
            string cashDiscPerc  = _line33.CashDiscountPercent ?? "    ";
            string cashDiscDays  = _line33.CashDiscountDays ?? "  ";
          string line33 = string.Format(
            "33{0}{1}{2}{3}{4}{5}{6}             {7}{8}   {9}",
            oz, summe, aufabfak, vat, sumPriceGross, aufabdmm, aufabdm, cashDiscPerc, cashDiscDays, lineNumber);
            streamWriter.WriteLine(line33);

            return result;
        }
    }
}
