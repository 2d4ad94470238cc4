/*
 * Which invoice dialog mode to open: new, another, or editing an invoice.
 */
using System.Windows;
using System.Windows.Controls;
using WinGAEB.Controls;

namespace WinGAEB.Invoice
{
    public enum DialogTypeEnum
    {
        NewInvoice,
        AnotherInvoice,
        EditInvoice
    }
}
