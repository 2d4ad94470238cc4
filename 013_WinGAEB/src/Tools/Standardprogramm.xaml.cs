/*
 * Provides a yes/no dialog whose answer is read from bYes after it closes, with the "ask again"
 * box checked by default. Elevator checks and changes file associations for a fixed set of
 * extensions. ReadRegistryStrings compares each extension's default value under HKEY_CLASSES_ROOT
 * with its expected ProgId and returns the short codes of those that differ. WriteRegistryStrings
 * hands such codes, separated by spaces, to a separate executable started next to the entry
 * assembly. IsElevated reports whether the current Windows identity is in the Administrators role.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace WinGAEB.Tools
{
    /// <summary>
    /// Interaction logic for Standardprogramm.xaml
    /// </summary>
    public partial class Standardprogramm : Window
    {
        public Standardprogramm()
        {
            // Stays false unless the Yes button is pressed, so closing the window any other way
            // reads as a no.
            bYes = false;
            InitializeComponent();
            CheckBoxAskAgain.IsChecked = true;
        }

        public bool bYes { get; set; }

        private void BtnJa_Click(object sender, RoutedEventArgs e)
        {
            bYes = true;
            Close();
        }

        private void BtnNein_Click(object sender, RoutedEventArgs e)
        {
            bYes = false;
        }
    }

    class Elevator
    {
        /// <summary>
        /// Ext, ProgId and shortExt are parallel arrays: index i in each refers to the same
        /// extension, so all three must keep the same length and order.
        /// </summary>
        private static readonly string[] Ext = new string[]
        {
            ".x80", ".x81", ".x82", ".x83", ".x84", ".x85", ".x86", ".d81", ".d82", ".d83", ".d84", ".d85", ".d86"
        };

        private static readonly string[] ProgId = new string[]
        {
            "WinGAEB.LV_Katalog", "WinGAEB.Leistungsbeschreibung", "WinGAEB.Kostenansatz", "WinGAEB.Anfrage",
            "WinGAEB.Angebot", "WinGAEB.Nebenangebot", "WinGAEB.Auftragserteilung", "WinGAEB.GAEB90_Leistungsbeschreibung",
            "WinGAEB.GAEB90_Kostenansatz", "WinGAEB.GAEB90_Anfrage", "WinGAEB.GAEB90_Angebot", "WinGAEB.GAEB90_Nebenangebot",
            "WinGAEB.GAEB90_Auftragserteilung"
        };
        private static readonly string[] shortExt = new string[] { "x0", "x1", "x2", "x3", "x4", "x5", "x6", "d1", "d2", "d3", "d4", "d5", "d6" };
        
        /// <summary>
        /// Returns null, not an empty list, when every extension already maps to its expected
        /// ProgId. Otherwise it holds the short code of each extension that is either missing as a
        /// key or has a different default value.
        /// </summary>
        public static List<string> ReadRegistryStrings()
        {
            var retList = (List<string>)null;
            var key = Microsoft.Win32.Registry.ClassesRoot;
            for (var i = 0; i < Ext.Length; i++)
            {
                var subKey = key.OpenSubKey(Ext[i]);
                if (subKey == null)
                {
                    if (retList == null)
                        retList = new List<string>();
                    retList.Add(shortExt[i]);
                }
                else
                {
                    // Reads the key's default value without expanding environment variables; a
                    // missing or non-matching value marks the extension for rewriting.
                    if ((string)subKey.GetValue(null, null, Microsoft.Win32.RegistryValueOptions.DoNotExpandEnvironmentNames) != ProgId[i])
                    {
                        if (retList == null)
                            retList = new List<string>();
                        retList.Add(shortExt[i]);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// The argument string ends with a trailing space, for example "x0 d1 " for two codes.
        /// </summary>
        public static void WriteRegistryStrings(List<string> shortcuts)
        {
            try
            {
                var s = "";

                foreach (var shortcut in shortcuts)
                {
                    s += shortcut;
                    s += " ";
                }

                // Builds the helper's path by upper-casing the entry assembly's path and replacing
                // the executable name in it, so the helper must sit in the same folder.
                var psi = new System.Diagnostics.ProcessStartInfo(System.Reflection.Assembly.GetEntryAssembly().Location.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace("WINGAEBX.EXE", "REGWRITER.EXE"), s);
                // On Windows versions with major number above 5 the "runas" verb asks for
                // elevation, which can show a consent prompt.
                if (Environment.OSVersion.Version.Major > 5) psi.Verb = "runas";
                
                using (var process = new System.Diagnostics.Process { EnableRaisingEvents = true, StartInfo = psi })
                {
                    process.Start();
                    // Blocks the caller until the helper exits.
                    process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                // Any failure, including a refused elevation prompt, is only logged and not
                // rethrown.
                WinGAEBGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "WriteRegistryStrings", e);
            }
        }

        public static bool IsElevated
        {
            get
            {
                var wi = System.Security.Principal.WindowsIdentity.GetCurrent();
                var wp = new System.Security.Principal.WindowsPrincipal(wi);
                return wp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
        }
    }
}
