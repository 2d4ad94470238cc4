/*
 * Formats ExportType flags as space-separated names, the form ExcelExportOptions persists.
 */
using System;
using FenveLin;

namespace WinGAEB.Settings
{
    public static class EnumConverter
    {
        public static String AsXmlString(this ExportType input)
        {
            return input.ToString("F").Replace(", ", " ");
        }
    }
}
