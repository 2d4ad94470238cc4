using System.Collections.Generic;
using System.IO;

namespace FenveLin
{
    /// <summary>
    /// Short text (25) and long text (26) records of one description, written in the order they
    /// were added. Every text is padded with blanks or cut to its field width.
    /// </summary>
    internal class GAEB90ExportTextLines
    {
        private List<GAEB90ExportLine25> _lines25 = new List<GAEB90ExportLine25>();
        private List<GAEB90ExportLine26> _lines26 = new List<GAEB90ExportLine26>();

        public bool HasShortText
        {
            get { return _lines25.Count > 0; }
        }

        /// <summary>
        /// Pads with blanks or cuts to exactly length characters; null gives blanks.
        /// </summary>
        public static string Fit(string value, int length)
        {
            string text = (value ?? "") + new string(' ', length);
            return text.Substring(0, length);
        }

        /// <summary>
        /// Null or empty text adds no line.
        /// </summary>
        public void AddShortTextLine(string text)
        {
            if (text != null && text.Length > 0)
            {
                GAEB90ExportLine25 line = new GAEB90ExportLine25();
                line.Text = Fit(text, GAEB90ExportLine25.MaxShortTextLength);
                _lines25.Add(line);
            }
        }

        /// <summary>
        /// A "&lt;br&gt;" marker becomes an empty line; null adds nothing.
        /// </summary>
        public void AddFullTextLine(string text)
        {
            if (text != null)
            {
                AddLine26("  ", " ", text == "<br>" ? "" : text);
            }
        }

        /// <param name="type"> "A" owner complement, "B" bidder complement, "M" bidder comment</param>
        public void AddLine26(string no, string type, string text)
        {
            GAEB90ExportLine26 line = new GAEB90ExportLine26();
            line.KNR = (no ?? "").Length >= 2 ? no.Substring(0, 2) : (no ?? "").PadLeft(2);
            line.TEKZ = Fit(type, 1);
            line.Text = Fit(text, GAEB90ExportLine26.MaxFullTextLength);
            _lines26.Add(line);
        }

        public void Write(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            foreach (GAEB90ExportLine25 line in _lines25)
            {
                streamWriter.WriteLine(line.ToString(exportHelper.GetAndIncreaseLineNumber()));
            }
            foreach (GAEB90ExportLine26 line in _lines26)
            {
                streamWriter.WriteLine(line.ToString(exportHelper.GetAndIncreaseLineNumber()));
            }
        }
    }

    /// <summary>
    /// A node whose own records are followed by its text lines (25 and 26).
    /// </summary>
    public abstract class GAEB90ExportTextNode : GAEB90ExportNode
    {
        private protected GAEB90ExportTextLines _text = new GAEB90ExportTextLines();

        protected GAEB90ExportTextNode(TNode nodeType)
            : base(nodeType)
        {
        }

        public override void AddFullTextLine(string text)
        {
            _text.AddFullTextLine(text);
        }

        public override void AddTextComplementLine(string no, string text, string type)
        {
            _text.AddLine26(no, type, text);
        }

        public void AddBidderComplementLine(string no, string text)
        {
            _text.AddLine26(no, "B", text);
        }
    }

    /// <summary>
    /// Notice text: a type 20 record followed by its long text lines (26).
    /// </summary>
    public class GAEB90ExportHinweistextNode : GAEB90ExportTextNode
    {
        private GAEB90ExportLine20 _line20;

        public bool TA { set { _line20.TA = value ? "X" : " "; } }
        public bool TB { set { _line20.TB = value ? "X" : " "; } }
        public bool StLB { set { if (value) _line20.Textsys = "1"; } }
        public bool STLK { set { if (value) _line20.Textsys = "2"; } }
        public string Stlnr { set { _line20.Stlnr = GAEB90ExportTextLines.Fit(value, 17); } }

        public GAEB90ExportHinweistextNode()
            : base(TNode.Hinweistext)
        {
            _line20 = new GAEB90ExportLine20();
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            streamWriter.WriteLine(_line20.ToString(exportHelper.GetAndIncreaseLineNumber()));
            _text.Write(streamWriter, exportHelper);
            return true;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            return SaveToGAEB90File(streamWriter, exportHelper, null);
        }
    }

    /// <summary>
    /// One part of an execution description: a type 42 record, then its short (25) and long (26)
    /// text lines.
    /// </summary>
    public class AusfuehrungsbeschreibungsTeil
    {
        private GAEB90ExportTextLines _text = new GAEB90ExportTextLines();

        public void AddShortTextLine(string text)
        {
            _text.AddShortTextLine(text);
        }

        public void AddFullTextLine(string text)
        {
            _text.AddFullTextLine(text);
        }

        public void AddTextComplementLine(string no, string text, string type)
        {
            _text.AddLine26(no, type, text);
        }

        public void SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            // Same layout as record 20: TA, TB, text system, catalogue number, all blank here.
            string line42 = string.Format("42{0}{1}{2}",
                new string(' ', 20), new string(' ', 52), exportHelper.GetAndIncreaseLineNumber());
            streamWriter.WriteLine(line42);
            _text.Write(streamWriter, exportHelper);
        }
    }

    /// <summary>
    /// Execution description: a type 41 record with number and label, then its parts.
    /// </summary>
    public class GAEB90ExportAusfuehrungsbeschreibungNode : GAEB90ExportNode
    {
        private string _ausnr = "    ";
        private string _ausbez = new string(' ', 55);
        private List<AusfuehrungsbeschreibungsTeil> _teile = new List<AusfuehrungsbeschreibungsTeil>();

        public GAEB90ExportAusfuehrungsbeschreibungNode()
            : base(TNode.Ausfuehrungsbeschreibung)
        {
        }

        /// <summary>
        /// The number is right-aligned in its 4 columns, so "7" becomes "   7".
        /// </summary>
        public void Ausnr(string ausnr)
        {
            _ausnr = (ausnr ?? "").Trim().PadLeft(4);
            _ausnr = _ausnr.Substring(_ausnr.Length - 4);
        }

        public void Ausbez(string ausbez)
        {
            _ausbez = GAEB90ExportTextLines.Fit(ausbez, 55);
        }

        public void AddAusfuehrungsbeschreibungsTeil(AusfuehrungsbeschreibungsTeil teil)
        {
            if (teil != null)
            {
                _teile.Add(teil);
            }
        }

        public override bool SaveToGAEB90File(StreamWriter streamWriter, ExportHelper exportHelper, LoadStatistics.LoadStatistics loadStatistics)
        {
            string line41 = string.Format("41{0}{1}{2}{3}",
                _ausnr, _ausbez, new string(' ', 13), exportHelper.GetAndIncreaseLineNumber());
            streamWriter.WriteLine(line41);
            foreach (AusfuehrungsbeschreibungsTeil teil in _teile)
            {
                teil.SaveToGAEB90File(streamWriter, exportHelper);
            }
            return true;
        }

        public override bool SaveToD84File(StreamWriter streamWriter, ExportHelper exportHelper)
        {
            return SaveToGAEB90File(streamWriter, exportHelper, null);
        }
    }
}
