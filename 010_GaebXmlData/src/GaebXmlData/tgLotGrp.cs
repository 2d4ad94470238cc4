/*
 * Holds a lot group read by XmlSerializer (group number, lot references, totals and ID) and turns
 * it into one tree node whose markup is a three-column table. The first row names the group, and
 * each further row shows one referenced lot in the middle column. Merge takes over the other
 * group's Totals only when both group numbers match; otherwise it logs a warning and changes
 * nothing. Separate builds an independent copy. SaveTotals and ReSaveTotals work as a pair around
 * export: the first parks Totals in a private backup and clears it, the second puts it back.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using FenveLin;
using FenveLin.Tools;
using FenveLin.LoadStatistics;
using FenveLin.DataObjects;


namespace GaebXmlData
{
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgLotGrp : IXml2Tree
    {

        private string lotGrNoField;

        private tgRefBoQCtgy[] refLotNoField;

        private tgTotals totalsField;

        /// <summary>
        /// Holds Totals between SaveTotals and ReSaveTotals; being private, it is never read or
        /// written by XmlSerializer.
        /// </summary>
        private tgTotals totalsBackup;

        private string idField;

        public void UpdateTree(DataClass treeNode, InfoClass parentInfo)
        {
            // The new node shares the parent info's VAT rate center.
            DataClass myNode = new DataClass(parentInfo.VatRateCenter);
            myNode.Name = "Losgruppe " + this.LotGrNo;
            myNode.ElementType = DataElementType.LotGrp;
            MarkupElement radixMe = new MarkupElement(ElementType.Root);
            myNode.Markup = radixMe;

            // tgWgChange uses the same three widths, so both kinds of node render with one table
            // layout.
            MarkupElement tableME = TableElementBuilder.Table(TableElementBuilder.TableWidthRow(new int[] {120,0 ,100}));
            radixMe.Children.Add(tableME);
            //--- Erste Zeile
            MarkupElement rowME = TableElementBuilder.Row(
                TableElementBuilder.Cell(myNode.Name, null, "font-weight:bold;"),
                TableElementBuilder.Cell(""),
                TableElementBuilder.Cell(""));
            tableME.Children.Add(rowME);

            // RefLotNo is null when the XML had no RefLotNo elements; the table then holds only
            // the heading row.
            if (this.RefLotNo != null)
            {
                // Each reference gets its own row. tgRefBoQCtgy.MarkupElements supplies the text,
                // as "Los <OZ>: <short text>" when the ID is known, or else the bare ID.
                foreach (tgRefBoQCtgy refLotNo in this.RefLotNo)
                {
                    MarkupElement cell = new MarkupElement(ElementType.td);
                    cell.Children.AddRange(refLotNo.MarkupElements(parentInfo));
                    rowME = TableElementBuilder.Row(
                        TableElementBuilder.Cell(""),
                        cell,
                        TableElementBuilder.Cell(""));
                    tableME.Children.Add(rowME);
                }
            }

            // The node is attached only after its table is complete.
            treeNode.AddChild(myNode);
        }

        public void Merge(tgLotGrp x84, LoadStatistics loadStatistics)
        {
            // Strings are compared by value, so two groups without a number (both null) count as
            // matching.
            if (this.LotGrNo != x84.LotGrNo)
            {
                // Ooops, das darf eigentlich gar nicht sein!
                string sMsg = "Interner Fehler: Die Losgruppen Zuordnung funktioniert nicht!";
                loadStatistics.AddWarning(sMsg);
                return;     // Damit die Funktion hier nicht weiterarbeitet --- denn sonst entsteht ein inconsistent State
            }

            // Only Totals is taken from x84; number, references and ID of this group stay as they
            // were.
            this.Totals = new tgTotals(x84?.Totals);
        }

        /// <summary>
        /// The arrays and reference objects are new, so replacing elements in the copy's RefLotNo
        /// leaves the original untouched. The strings are shared, which is harmless because strings
        /// are immutable. Fields that are null stay null.
        /// </summary>
        public tgLotGrp Separate()
        {
            tgLotGrp newLotGrp = new tgLotGrp();
            if (this.lotGrNoField != null)
                newLotGrp.lotGrNoField = this.lotGrNoField;
            if (this.refLotNoField != null)
            {
                newLotGrp.refLotNoField = new tgRefBoQCtgy[this.refLotNoField.Length];
                int i = 0;
                foreach (tgRefBoQCtgy k in this.refLotNoField)
                {
                    newLotGrp.refLotNoField[i++] = new tgRefBoQCtgy(k);
                }
            }
            if (this.totalsField != null)
                newLotGrp.totalsField = new tgTotals(this.totalsField);
            if (this.idField != null)
                newLotGrp.idField = this.idField;

            return newLotGrp;
        }

        public void SaveTotals()
        {
            // Totals auslagern + wieder herstellen
            // Warum: Im ExportMode werden leider falsche Totals im LOT ausgegeben
            if (this.Totals != null)
            {
                // Only a non-null Totals is parked. A second SaveTotals call finds Totals null and
                // keeps the first backup instead of overwriting it with null.
                this.totalsBackup = this.Totals;
                this.Totals = null;
            }
        }

        public void ReSaveTotals()
        {
            // Totals auslagern + wieder herstellen
            // Warum: Im ExportMode werden leider falsche Totals im LOT ausgegeben
            if (this.totalsBackup != null)
            {
                // Without a prior SaveTotals the backup is null and nothing happens. Clearing the
                // backup stops a second call from overwriting a Totals value set in the meantime.
                this.Totals = this.totalsBackup;
                this.totalsBackup = null;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string LotGrNo {
            get {
                return this.lotGrNoField;
            }
            set {
                this.lotGrNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("RefLotNo")]
        public tgRefBoQCtgy[] RefLotNo {
            get {
                return this.refLotNoField;
            }
            set {
                this.refLotNoField = value;
            }
        }

        public tgTotals Totals {
            get {
                return this.totalsField;
            }
            set {
                this.totalsField = value;
            }
        }

        /// <summary>
        /// XML ID attribute, the target that IDREF attributes elsewhere in the document point to.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
}
