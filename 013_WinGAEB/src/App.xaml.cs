using System;
using System.Windows;
using FenveLin;

namespace WinGAEB
{
    /// <summary>
    /// Start of the application. The first argument is the file to open. The instance that builds
    /// a validation protocol starts another one with "main" -h -v "main.xml" [-a "add"] [-k "lic"]
    /// and waits for the HTML file; the BIM container tool passes "file" -l "links" -g id -j id [-d].
    /// </summary>
    public partial class App : Application
    {
        private string _statisticsFileToCreate;

        public string FileToOpen { get; private set; }
        public string CommandLineLicense { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WinGAEBGlobals.InitInstance();

            string[] args = e.Args;
            if (args.Length > 0 && !args[0].StartsWith("-") && !args[0].StartsWith("/"))
            {
                FileToOpen = args[0];
            }

            // Options with a value read the next argument; a value missing at the end stops the
            // reading.
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-h":
                            WinGAEBGlobals.Instance.AppArgs |= ApplicationArguments.WriteHtmlProtocol;
                            break;
                        case "-v":
                            WinGAEBGlobals.Instance.AppArgs |= ApplicationArguments.VerifyFile;
                            _statisticsFileToCreate = args[++i];
                            break;
                        case "-a":
                            WinGAEBGlobals.Instance.AdditionalFileToOpen = args[++i];
                            break;
                        case "-k":
                            WinGAEBGlobals.Instance.AppArgs |= ApplicationArguments.License;
                            CommandLineLicense = args[++i];
                            break;
                        case "-l":
                            WinGAEBGlobals.Instance.AppArgs |= ApplicationArguments.BimLinks;
                            WinGAEBGlobals.Instance.BimLinkFile.FileName = args[++i];
                            break;
                        case "-g":
                            WinGAEBGlobals.Instance.BimLinkFile.OwnTag = args[++i];
                            break;
                        case "-j":
                            WinGAEBGlobals.Instance.BimLinkFile.OtherTag = args[++i];
                            break;
                        case "-d":
                            WinGAEBGlobals.Instance.AppArgs |= ApplicationArguments.DockWindow;
                            break;
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
            }

            WinGAEBMainWindow mainWindow = new WinGAEBMainWindow();

            if (WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.VerifyFile))
            {
                // Validation protocol: the files are loaded without dialogs, the window is never
                // shown, and the XML protocol (with -h also the HTML next to it) is written.
                FenveLin.LoadStatistics.LoadStatistics statistics = mainWindow.OpenFile(FileToOpen, WinGAEBGlobals.Instance.AdditionalFileToOpen, false, true);
                Exception exception = null;
                bool written = statistics != null && statistics.SaveToFile(_statisticsFileToCreate,
                    WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.WriteHtmlProtocol), out exception);

                // This instance saves nothing, so closing asks nothing.
                if (mainWindow.XMLHandler.DataContext != null)
                {
                    mainWindow.XMLHandler.DataContext.Edited = false;
                }
                Shutdown(written ? 0 : 1);
            }
            else
            {
                // -d: side by side with the IFC viewer, which takes the right half.
                if (WinGAEBGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.DockWindow))
                {
                    mainWindow.LeftWindowDock();
                }
                mainWindow.Show();
            }
        }
    }
}
