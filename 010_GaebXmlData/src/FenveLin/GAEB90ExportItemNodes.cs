/*
 * Writes a bill-of-quantities item and a sub-description into a GAEB 90 or D84 export as
 * fixed-width numbered records. Setters either write straight into record objects or set flags
 * that Write resolves into record 21 columns only when saving. Both save methods count the item,
 * settle the OZ and call Write, which emits record 21, then the optional price, price-part and
 * reference records, then the text lines. Every record takes its line number from the ExportHelper
 * as it is written, so numbering follows output order. The sub-description node shares
 * FormatQuantity for its own type 24 record.
 */
using System;
using System.IO;

namespace FenveLin
{
    /// <summary>
    /// Item (position) section: a type 21 record, the price record (22 for phase 82, else 23), the
    /// price parts (30), a reference record (28), then short (25) and long (26) text lines.
    /// </summary>
    public class GAEB90ExportNormalbeschreibungNode : GAEB90ExportTextNode
    {
        #region Felder
        /// <summary>
        /// These record objects hold column values from the setters until Write adds the OZ, flags
        /// and quantities and renders them.
        /// </summary>
        private GAEB90ExportLine21 _line21 = new GAEB90ExportLine21();
        private GAEB90ExportLine23 _line23 = new GAEB90ExportLine23();
        private GAEB90ExportLine30 _line30 = new GAEB90ExportLine30();

        /// <summary>
        /// An explicit OZ wins; GaebXmlOz is converted through the OZ mask only when this stays
        /// null.
        /// </summary>
        private string _oz = null;
        private string _gaebXmlOz = null;
        /// <summary>
        /// reservedQtyForBlanks is a sentinel: the quantity, defined quantity and unit price fields
        /// stay blank while it is held.
        /// </summary>
        private decimal _quantity = reservedQtyForBlanks;
        private decimal _definedQuantity = reservedQtyForBlanks;
        private decimal _unitPrice = reservedQtyForBlanks;
        private bool _grundposition = false;
        private bool _alternativposition = false;
        private bool _bedarfspositionMitGB = false;
        private bool _bedarfspositionOhneGB = false;
        private bool _bezugsbeschreibung = false;
        private bool _wiederholungsbeschreibung = false;
        private string _wiederholungsbeschreibungZu = null;
        private bool _bezugAufAusfuehrungsbeschreibung = false;
        private string _bezugAufAusfuehrungsbeschreibungNr = null;
        #endregion

        #region Accessoren
        /// <summary>
        /// The raw GAEB 90 OZ of 9 characters; when it is not set, GaebXmlOz is converted on save.
        /// </summary>
        public string OZ { get { return _oz; } set { _oz = value; } }
        public string GaebXmlOz { get { return _gaebXmlOz; } set { _gaebXmlOz = value; } }

        public bool QuantityTBD { set { _line21.Kzfreiemeng = value ? "X" : " "; } }
        /// <summary>
        /// reservedQtyForBlanks leaves the quantity field blank.
        /// </summary>
        public decimal Quantity { set { _quantity = value; } }
        /// <summary>
        /// The quantity of the price record; reservedQtyForBlanks leaves it blank.
        /// </summary>
        public decimal DefinedQuantity { set { _definedQuantity = value; } }
        /// <summary>
        /// Units are cut or padded to 4 columns, so "m" becomes "m" plus three blanks.
        /// </summary>
        public string QuantityUnit { set { _line21.Einheit = GAEB90ExportTextLines.Fit(value, 4); } }

        public bool BedarfspositionMitGB { set { _bedarfspositionMitGB = value; } }
        /// <summary>
        /// When both demand flags are set, the one without total price wins in Write ("E" before
        /// "M").
        /// </summary>
        public bool BedarfspositionOhneGB { set { _bedarfspositionOhneGB = value; } }
        public bool PositionEntfaellt { set { _line21.Posstat = value ? "R" : " "; } }
        public bool Leitbeschreibung { set { _line21.Postyp = value ? "L" : "N"; } }
        /// <summary>
        /// When both are set, a base item wins over an alternative in Write ("G" before "A").
        /// </summary>
        public bool Grundposition { set { _grundposition = value; } }
        public bool Alternativposition { set { _alternativposition = value; } }
        public string ZZ { set { _line21.ZZ = GAEB90ExportTextLines.Fit(value, 4); } }
        public bool Epaufgl { set { _line21.Epaufgl = value ? "X" : " "; } }

        /// <summary>
        /// Write picks the first set flag in the order reference, repetition, execution-description
        /// reference ("B", "W", "A").
        /// </summary>
        public bool Bezugsbeschreibung { set { _bezugsbeschreibung = value; } }
        public bool Wiederholungsbeschreibung { set { _wiederholungsbeschreibung = value; } }
        public string WiederholungsbeschreibungZu { set { _wiederholungsbeschreibungZu = value; } }
        public bool BezugAufAusfuehrungsbeschreibung { set { _bezugAufAusfuehrungsbeschreibung = value; } }
        public string BezugAufAusfuehrungsbeschreibungNr { set { _bezugAufAusfuehrungsbeschreibungNr = value; } }

        /// <summary>
        /// The item is to receive the markup of a markup item ("E" in record 21).
        /// </summary>
        public bool ZuBezuschlagen { get; set; }
        /// <summary>
        /// The item is a markup item ("Z" in record 21).
        /// </summary>
        public bool Zuschlagsposition { get; set; }

        /// <summary>
        /// reservedQtyForBlanks leaves the unit price blank. The third decimal goes into the
        /// per-mill column.
        /// </summary>
        public decimal UnitPrice { set { _unitPrice = value; } }

        /// <summary>
        /// 12 characters, or 13 with a leading sign; anything else leaves the field blank.
        /// </summary>
        public string SumPrice
        {
            set
            {
                // Null and other lengths change nothing, so the record keeps whatever it held
                // before.
                if (value != null && value.Length == 12)
                {
                    _line23.GB = value;
                    _line23.GBMIN = " ";
                }
                else if (value != null && value.Length == 13)
                {
                    // A 13-character value is read as one sign character plus 12 digits; the first
                    // character is dropped and the minus column set.
                    _line23.GB = value.Substring(1);
                    _line23.GBMIN = "-";
                }
            }
        }

        /// <summary>
        /// Markup percentage of a markup item, 5 characters.
        /// </summary>
        public string Addition { set { if (value != null && value.Length == 5) _line23.Zuschpr = value; } }
        /// <summary>
        /// Base amount of a markup item, 12 characters.
        /// </summary>
        public string AdditionBase { set { if (value != null && value.Length == 12) _line23.Zuschsu = value; } }

        /// <summary>
        /// A part is stored only at exactly 10 characters; other values are ignored.
        /// </summary>
        public string PricePart1 { set { if (value != null && value.Length == 10) _line30.PricePart1 = value; } }
        public string PricePart2 { set { if (value != null && value.Length == 10) _line30.PricePart2 = value; } }
        public string PricePart3 { set { if (value != null && value.Length == 10) _line30.PricePart3 = value; } }
        public string PricePart4 { set { if (value != null && value.Length == 10) _line30.PricePart4 = value; } }

        public bool TA { set { _line21.TA = value ? "X" : " "; } }
        public bool TB { set { _line21.TB = value ? "X" : " "; } }
        /// <summary>
        /// Only true sets the text system; false leaves it, and if both are set the later call
        /// wins.
        /// </summary>
        public bool StLB { set { if (value) _line21.Textsyst = "1"; } }
        public bool STLK { set { if (value) _line21.Textsyst = "2"; } }
        public string Stlnr { set { _line21.Stlnr = GAEB90ExportTextLines.Fit(value, 17); } }
        #endregion

        public GAEB90ExportNormalbeschreibungNode()
            : base(TNode.Normalbeschreibung)
        {
        }

        public void AddShortTextLine(string text)
        {
            _text.AddShortTextLine(text);
        }

        public void AddBidderCommentLine(string text)
        {
            // A bidder comment is a record 26 with a blank number and type "M".
            _text.AddLine26("  ", "M", text);
        }

        /// <summary>
        /// 11 digits with three implied decimals and a separate sign, e.g. 12.5 gives "00000012500".
        /// </summary>
        internal static void FormatQuantity(decimal quantity, out string sign, out string digits)
        {
            // The sentinel gives a blank sign and 11 blank digits.
            if (quantity == reservedQtyForBlanks)
            {
                sign = " ";
                digits = "           ";
            }
            else
            {
                sign = quantity < 0 ? "-" : " ";
                // Decimals beyond the third are cut by the long cast, e.g. -1.2345 gives sign "-"
                // and "00000001234"; quantities below 100,000,000 fit the 11 digits.
                digits = ((long)(Math.Abs(quantity) * 1000m)).ToString("D11");
            }
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            // The item is counted before anything is written.
            exportHelper.IncreaseItemCount();
            string oz = _oz ?? exportHelper.OzMask.UglyPrint(_gaebXmlOz, loadStatistics);
            // Phase 82 writes the price record as type 22; every other phase uses 23.
            Write(streamWriter, exportHelper, oz, exportHelper.DP == "82" ? "22" : "23", loadStatistics);
            return true;
        }

        /// <summary>
        /// The bid form writes the same records with the price record 23, which is where the bid
        /// import reads the prices.
        /// </summary>
        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            exportHelper.IncreaseItemCount();
            string oz = _oz ?? exportHelper.OzMask.UglyPrint(_gaebXmlOz, null);
            Write(streamWriter, exportHelper, oz, "23", null);
            return true;
        }

        private void Write(StreamWriter streamWriter, ExportHelper exportHelper, string oz, string priceLineType, LoadStatistics.LoadStatistics loadStatistics)
        {
            // The OZ is cut or padded to the 9 columns of every record of this item.
            oz = GAEB90ExportTextLines.Fit(oz, 9);

            _line21.OZ = oz;
            // Flags go into record 21 only here, so their setters can be called in any order
            // before saving.
            _line21.Posart1 = _grundposition ? "G" : (_alternativposition ? "A" : "N");
            _line21.Posart2 = _bedarfspositionOhneGB ? "E" : (_bedarfspositionMitGB ? "M" : "N");
            _line21.Zuschlag = Zuschlagsposition ? "Z" : (ZuBezuschlagen ? "E" : " ");
            _line21.Wievor = _bezugsbeschreibung ? "B" : (_wiederholungsbeschreibung ? "W" : (_bezugAufAusfuehrungsbeschreibung ? "A" : " "));
            FormatQuantity(_quantity, out string sign, out string digits);
            _line21.Mengemin = sign;
            _line21.Menge = digits;
            // Record 21 is always written, even when no other record follows.
            streamWriter.WriteLine(_line21.ToString(exportHelper.GetAndIncreaseLineNumber()));

            // The price becomes thousandths: 12.345 gives 12345, so EP is "0000001234", the
            // per-mill column "5" and the sign blank.
            if (_unitPrice != reservedQtyForBlanks)
            {
                long value = (long)(Math.Abs(_unitPrice) * 1000m);
                _line23.EP = (value / 10).ToString("D10");
                _line23.EPZPF = (value % 10).ToString();
                _line23.EPMIN = _unitPrice < 0 ? "-" : " ";
            }
            // The sentinel leaves the free-quantity columns as they were.
            if (_definedQuantity != reservedQtyForBlanks)
            {
                FormatQuantity(_definedQuantity, out sign, out digits);
                _line23.Frememin = sign;
                _line23.Freiemen = digits;
            }
            // A price record is written, and a line number used, only when the record reports
            // Filled.
            if (_line23.Filled)
            {
                // Record 22 has the same columns as record 23.
                _line23.OZ = oz;
                string line = _line23.ToString(exportHelper.GetAndIncreaseLineNumber());
                // The rendered line starts with its own type; those first two characters are
                // replaced, so the line number inside stays the same.
                streamWriter.WriteLine(priceLineType + line.Substring(2));
            }

            if (_line30.Filled)
            {
                // Record 30 is built by hand: "30", the 9-column OZ, a blank, the four 10-column
                // parts, 22 blanks and the line number.
                string line30 = string.Format("30{0} {1}{2}{3}{4}{5}{6}",
                    oz, _line30.PricePart1, _line30.PricePart2, _line30.PricePart3, _line30.PricePart4,
                    new string(' ', 22), exportHelper.GetAndIncreaseLineNumber());
                streamWriter.WriteLine(line30);
            }

            // Record 28 names the repeated item or the execution description referred to.
            if (_wiederholungsbeschreibung || _bezugAufAusfuehrungsbeschreibung)
            {
                GAEB90ExportLine28 line28 = new GAEB90ExportLine28();
                // An empty target leaves the OZ column unset; otherwise the target is converted
                // through the OZ mask and fitted to 9 columns.
                if (_wiederholungsbeschreibung && !string.IsNullOrEmpty(_wiederholungsbeschreibungZu))
                {
                    line28.OZ = GAEB90ExportTextLines.Fit(exportHelper.OzMask.UglyPrint(_wiederholungsbeschreibungZu, loadStatistics), 9);
                }
                if (_bezugAufAusfuehrungsbeschreibung && _bezugAufAusfuehrungsbeschreibungNr != null)
                {
                    // The number is right-aligned in 4 columns and only the last four characters
                    // kept, so "7" becomes "   7" and "12345" becomes "2345".
                    string ausnr = _bezugAufAusfuehrungsbeschreibungNr.Trim().PadLeft(4);
                    line28.AUSNR = ausnr.Substring(ausnr.Length - 4);
                }
                streamWriter.WriteLine(line28.ToString(exportHelper.GetAndIncreaseLineNumber()));
            }

            // Text lines always follow all records of the item.
            _text.Write(streamWriter, exportHelper);
        }
    }

    /// <summary>
    /// Sub-description of a lead description: a type 24 record, then short (25) and long (26)
    /// text lines.
    /// </summary>
    public class GAEB90ExportUnterbeschreibungNode : GAEB90ExportTextNode
    {
        private GAEB90ExportLine24 _line24 = new GAEB90ExportLine24();
        private decimal _quantity = reservedQtyForBlanks;

        public GAEB90ExportUnterbeschreibungNode()
            : base(TNode.Unterknoten)
        {
        }

        /// <summary>
        /// The sub-description number is right-aligned in its 2 columns, so "3" becomes " 3".
        /// </summary>
        public string UB
        {
            set
            {
                // Null gives two blanks, "3" gives " 3" and "123" keeps its last two characters,
                // "23".
                string ub = (value ?? "").Trim().PadLeft(2);
                _line24.OZ = ub.Substring(ub.Length - 2);
            }
        }
        /// <summary>
        /// reservedQtyForBlanks leaves the quantity field blank.
        /// </summary>
        public decimal Quantity { set { _quantity = value; } }
        /// <summary>
        /// A quantity still to be determined is written without quantity.
        /// </summary>
        public bool QtyTbd { get; set; }
        public string QuantityUnit { set { _line24.Einheit = GAEB90ExportTextLines.Fit(value, 4); } }

        public bool TA { set { _line24.TA = value ? "X" : " "; } }
        public bool TB { set { _line24.TB = value ? "X" : " "; } }
        public bool StLB { set { if (value) _line24.Textsyst = "1"; } }
        public bool STLK { set { if (value) _line24.Textsyst = "2"; } }
        public string Stlnr { set { _line24.Stlnr = GAEB90ExportTextLines.Fit(value, 17); } }

        public void AddShortTextLine(string text)
        {
            _text.AddShortTextLine(text);
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            // Without a UB value the number columns are written blank.
            if (_line24.OZ == null)
            {
                _line24.OZ = "  ";
            }
            // A quantity still to be determined passes the sentinel, so the quantity columns stay
            // blank whatever Quantity holds.
            GAEB90ExportNormalbeschreibungNode.FormatQuantity(QtyTbd ? reservedQtyForBlanks : _quantity, out string sign, out string digits);
            _line24.QuantitySign = sign;
            _line24.Quantity = digits;
            streamWriter.WriteLine(_line24.ToString(exportHelper.GetAndIncreaseLineNumber()));
            _text.Write(streamWriter, exportHelper);
            return true;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            // The bid form uses the same records, with no load statistics.
            return SaveToGAEB90File(streamWriter, exportHelper, null);
        }
    }
}
