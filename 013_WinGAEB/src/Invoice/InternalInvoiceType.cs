/*
 * Internal invoice kinds, one enum value per kind, all with lower-case names.
 */
using WinGAEB.Controls;
using WinGAEBGlobals = WinGAEB.WinGAEBGlobals;

namespace WinGAEB.Invoice
{
    public enum InternalInvoiceType
    {
        deduction,
        finalaccount,
        partfinalaccount,
        singleinvoice
    }

}
