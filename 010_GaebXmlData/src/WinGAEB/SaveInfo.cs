namespace WinGAEB
{
    /// <summary>
    /// Diese Klasse wird benutzt, um die Informationen, die im LV geändert wurden, in die Datei eintragen zu können.
    /// </summary>
    public class SaveInfo
    {
        public bool SaveDA84FileAsCompound { get; set; }
        public bool SaveAsNeeded { get; set; }

        /// <summary>
        /// Soll der Typ der Rechnung geändert werden?
        /// </summary>
        public tgInvoiceHeaderInvoiceType? InvoiceType { get; set; }

        /// <summary>
        /// Soll für die Datei eine neue Seriennummer gesetzt werden, auch wenn sich System-/Versionszeit nicht geändert haben.
        /// Dies ist eine (n-1)-Rechnung bezogen auf die DB, die gemerged wird.
        /// </summary>
        public string SequentialNo { get; set; }

        public SaveInfo()
        {
            // By default a DA84 file is written as a compound file and only saved when needed.
            this.SaveDA84FileAsCompound = true;
            this.SaveAsNeeded = true;
            // Null means the invoice type is left as it is.
            this.InvoiceType = null;
            // Null means no new serial number is forced.
            this.SequentialNo = null;
        }
    }
}
