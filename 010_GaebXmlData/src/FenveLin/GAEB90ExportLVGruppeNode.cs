namespace FenveLin
{
    public class GAEB90ExportLVGruppeNode: GAEB90ExportNode
    {
        #region Felder

        private bool _dontWriteTrailingLine = false;

        private GAEB90ExportLine11 _line11 = null;
        /// <summary>
        /// Short-text records in insertion order; each one holds exactly 40 characters once
        /// AddShortTextLine has filled it.
        /// </summary>
        private System.Collections.Generic.List<FenveLin.GAEB90ExportLine12> _lines12 = 
            new System.Collections.Generic.List<FenveLin.GAEB90ExportLine12>();
        private GAEB90ExportLine31 _line31 = null;
        private GAEB90ExportLine32 _line32 = null;
        #endregion

        protected string _gaebXmlOz = null;
        public bool DontWriteTrailingLine
        {   get { return _dontWriteTrailingLine; }
            set { _dontWriteTrailingLine = value; }
        }

        public string GaebXmlOz
        {   get { return _gaebXmlOz; }
            set { _gaebXmlOz = value; }
        }

        public virtual string OZ
        {	
            set 
            {
                _line32.OZ = value;
            }
        }

        /// <summary>
        /// Accepts 12 or 13 characters; a 13-character value has a leading sign character that is
        /// dropped, and the line is marked "-". Any other length blanks both fields.
        /// </summary>
        public virtual string SumPrice
        {
            set 
            {
                if(value != null 
                    && ((value.Length == 12) || (value.Length == 13)))
                {   
                    if(value.Length == 12)
                    {
                        _line32.Summe = value;
                        _line32.Summin = " ";
                    }
                    else
                    {
                        _line32.Summe = value.Substring(1);
                        _line32.Summin = "-";
                    }
                }
                else
                {
                    _line32.Summe = "            ";
                    _line32.Summin = " ";
                }
            }
        }

        public virtual string DiscountPercent
        {	
            set 
            {
                // Only an exact 7-character value is kept; null or any other length leaves the
                // field as seven blanks.
                if(value != null && value.Length == 7) 
                {
                    _line32.Aufabfak = value;
                }
                else
                {
                    _line32.Aufabfak = "       ";
                }
            }
        }

        public virtual string DiscountAmount
        {	
            set 
            {
                // Unlike SumPrice, a bad length throws instead of blanking. A 12-character value
                // is stored as is and, when not all blanks, gets "-" in the sign field; a
                // 13-character value loses its first character and gets a blank sign.
                if(value != null 
                    && ((value.Length == 12) || (value.Length == 13)))
                {   
                    if(value.Length == 12)
                    {
                        _line32.Aufabdm = value;
                        if(value.Trim().Length > 0)
                        {
                            _line32.Aufabdmm = "-";
                        }
                    }
                    else
                    {
                        _line32.Aufabdm = value.Substring(1);
                        _line32.Aufabdmm = " ";
                    }
                }
                else
                {
                    // The message says "groß" only for values longer than 13 characters; null and
                    // shorter values say "klein".
                    string msg = string.Format("Der Rabatt von {0} ist zu {1}.",
                        value, (value != null && value.Length > 13) ? "groß" : "klein");
                    throw new System.ArgumentOutOfRangeException("Aufabdm", msg);

                }
            }
        }

        public void AddShortTextLine(string text)
        {
            FenveLin.GAEB90ExportLine12 line = new FenveLin.GAEB90ExportLine12();
            // Null or empty text adds no record. Otherwise the text is cut or right-padded to 40
            // characters, so an 11-character text gets 29 trailing blanks.
            if(line != null && text != null && text.Length > 0)
            {
                if(text.Length == 40)
                {
                    line.Text = text;
                }
                else if(text.Length > 40)
                {
                    line.Text = text.Substring(0, 40);
                }
                else
                {
                    line.Text = text + "                                        ".Substring(0, 40 - text.Length);
                }
                _lines12.Add(line);
            }
        }

        /// <summary>
        /// Both constructors create the line objects that the setters write into, so the setters
        /// can be used right after construction.
        /// </summary>
        public GAEB90ExportLVGruppeNode():
            base(TNode.LVGruppe)
        {
            _line11 = new FenveLin.GAEB90ExportLine11();
            _line31 = new FenveLin.GAEB90ExportLine31();
            _line32 = new FenveLin.GAEB90ExportLine32();
        }

        protected GAEB90ExportLVGruppeNode(TNode myType) :
            base(myType)
        {
            _line11 = new FenveLin.GAEB90ExportLine11();
            _line31 = new FenveLin.GAEB90ExportLine31();
            _line32 = new FenveLin.GAEB90ExportLine32();
        }

        public override void AddChild(FenveLin.GAEB90ExportNode child)
        {
            base.AddChild(child);
        }

        public override bool SaveToGAEB90File(System.IO.StreamWriter streamWriter, FenveLin.ExportHelper exportHelper, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            bool result = true;

            if(!DontWriteTrailingLine)
            {
                string lineNumber = exportHelper.GetAndIncreaseLineNumber();

                _line11.OZ = exportHelper.OzMask.UglyPrint(_gaebXmlOz, loadStatistics);
                string line = _line11.ToString(lineNumber);
                streamWriter.WriteLine(line);

                foreach(FenveLin.GAEB90ExportLine12 l12 in _lines12)
                {
                    lineNumber = exportHelper.GetAndIncreaseLineNumber();
                    line = l12.ToString(lineNumber);
                    streamWriter.WriteLine(line);
                }
            }

            if(_children != null)
            {
                foreach(FenveLin.GAEB90ExportNode child in _children)
                {
                    // Children of type Zeile are never written by this node.
                    if(child.Type != TNode.Zeile)
                    {
                        child.SaveToGAEB90File(streamWriter, exportHelper, loadStatistics);
                    }
                }
            }
            if(_dontWriteTrailingLine == false)
            {
                _line31.OZ = exportHelper.OzMask.UglyPrint(_gaebXmlOz, loadStatistics);
                string lineNumber = exportHelper.GetAndIncreaseLineNumber();
                string line = _line31.ToString(lineNumber);
                streamWriter.WriteLine(line);

                // Gültig sind immer D83 und (D85 oder D86)
                // Die Angebots-Angaben (D84) enthalten keine Summen (Note 3.6 auf Seite 39)
                // https://www.gaeb.de/wp-content/uploads/dokumente_zum_vergabehandbuch/dokumente_zur_vob/19_GAEB-2000-_Leistungsbeschreibungen_mit-Leistungsverzeichnis_2011-11-28.pdf
                if( (exportHelper.DP == "83" && exportHelper.BidUpDown) // "83" != "84"
                    || exportHelper.DP == "85" || exportHelper.DP == "86") 
                {
                    _line32.OZ = exportHelper.OzMask.UglyPrint(_gaebXmlOz, loadStatistics);
                    lineNumber = exportHelper.GetAndIncreaseLineNumber();
                    line = _line32.ToString(lineNumber);
                    streamWriter.WriteLine(line);
                }
            }

            return result;
        }

        public override bool SaveToD84File(System.IO.StreamWriter streamWriter, FenveLin.ExportHelper exportHelper)
        {
            bool result = true;

            if(_children != null)
            {
                foreach(FenveLin.GAEB90ExportNode child in _children)
                {
                    if(child.Type != TNode.Zeile)
                    {
                        child.SaveToD84File(streamWriter, exportHelper);
                    }
                }

                if(_dontWriteTrailingLine == false)
                {
                    string lineNumber = exportHelper.GetAndIncreaseLineNumber();
                    string line = _line32.ToString(lineNumber);
                    streamWriter.WriteLine(line);
                }
            }

            return result;
        }


        /// <summary>
        /// Flags each direct child that is a Normalbeschreibung node and not a Zuschlagsposition,
        /// then returns how many were flagged; grandchildren and other node types are left alone.
        /// Three positions, one of them a Zuschlagsposition, give 2.
        /// </summary>
        public int MarkItemsAsMarkup()
        {
            int result = 0;
            foreach(GAEB90ExportNode child in this.Children)
            {
                GAEB90ExportNormalbeschreibungNode position
                    = child as GAEB90ExportNormalbeschreibungNode;
                if(position != null && position.Zuschlagsposition != true)
                {
                    position.ZuBezuschlagen = true;
                    result++;
                }
            }
            return result;
        }
    }
}
