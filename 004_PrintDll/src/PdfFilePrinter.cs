using System;
using System.ComponentModel;
using System.Printing;
using System.Runtime.InteropServices;

namespace PrintDll
{
    /// <summary>
    /// Prints an XPS document to a print queue whose driver writes a file, by default
    /// "Microsoft Print to PDF".
    /// </summary>
    public static class PdfFilePrinter
    {
        public const string DefaultPrinterName = "Microsoft Print to PDF";

        /// <summary>
        /// Sends the XPS bytes unchanged to the queue as one job with outputFile as its target, so
        /// the PDF printer writes that file without asking for a name. Throws if the queue is
        /// missing or the job fails.
        /// </summary>
        public static void PrintXpsToPdf(byte[] xps, string outputFile, string documentName, string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
            {
                printerName = DefaultPrinterName;
            }

            string queueName;
            using (LocalPrintServer printServer = new LocalPrintServer())
            using (PrintQueue printQueue = printServer.GetPrintQueue(printerName))
            {
                queueName = printQueue.FullName;
            }

            IntPtr printer;
            if (!OpenPrinter(queueName, out printer, IntPtr.Zero))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                // XPS_PASS hands the package to the XPS driver as it is.
                DocInfo docInfo = new DocInfo() { DocName = documentName, OutputFile = outputFile, Datatype = "XPS_PASS" };
                if (StartDocPrinter(printer, 1, docInfo) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                try
                {
                    int written;
                    if (!WritePrinter(printer, xps, xps.Length, out written))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                finally
                {
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                ClosePrinter(printer);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo
        {
            public string DocName;
            public string OutputFile;
            public string Datatype;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);
    }
}
