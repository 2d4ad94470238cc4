/*
 * Carries options for a save; the constructor turns on compound DA84 saving and save-as-needed,
 * and leaves the invoice type and sequential number null.
 */
namespace FenveLin
{
    public class SaveInfo
    {
        public bool SaveDA84FileAsCompound { get; set; }
        public bool SaveAsNeeded { get; set; }
        public tgInvoiceHeaderInvoiceType? InvoiceType { get; set; }
        public string SequentialNo { get; set; }

        public SaveInfo()
        {
            this.SaveDA84FileAsCompound = true;
            this.SaveAsNeeded = true;
            this.InvoiceType = null;
            this.SequentialNo = null;
        }
    }
}
