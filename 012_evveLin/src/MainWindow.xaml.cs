/*
 * Main viewer window. On initialization it binds the open, close and reset commands and their
 * keys. On load it takes the model file, link file and link tags from the App object, reads the
 * license from the current user's registry and opens what was given. Opening a model checks the
 * path and ending, sets the title, optionally docks the window and defers loading to idle
 * dispatcher time. There the import runs on a pool task, and ApplyLicense adds overlays
 * afterwards. A link file with read entries hands the viewer, window and links to Highlighter and
 * starts its pipe server. CallServer sends a version query when a registry date stamp, guarded by
 * a named mutex, is not today's.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using BimBase;
using Cyritor.Viewer.Wpf;

namespace evveLin
{
    /// <summary>
    /// Interaktionslogik für BimWindow.xaml
    /// </summary>
    public partial class BimWindow : System.Windows.Window
    {
        /// <summary>
        /// The named mutex lets separate viewer processes take turns reading and updating the daily
        /// check stamp in CallServer; it is created without initial ownership.
        /// </summary>
        public const string RegistryMutexName = "ifcRegistryOpenMutex";
        public static Mutex RegistryMutex;


        static BimWindow()
        {
            RegistryMutex = new Mutex(false, RegistryMutexName);
        }


        public string IfcFile { get; set; }


        public bool HaveLicense { get; set; }


        /// <summary>
        /// Holds the link data read by OpenLinkFile; its Links are what Highlighter maps incoming
        /// IDs through.
        /// </summary>
        private LinkFileHandler MyLinkFileHandler { get; set; }


        public BimWindow()
        {
            InitializeComponent();

            IfcFile = string.Empty;
            HaveLicense = false;

            MyLinkFileHandler = new LinkFileHandler();

            StartViewerTask = null;
        }


        #region Window (Load and Fill)


        /// <summary>
        /// Runs once the window is loaded, so the viewer control exists when Highlighter receives
        /// it. Each startup value is optional, and a blank value skips its step. The license is
        /// read before any file is opened because ApplyLicense, which runs after the import, reads
        /// HaveLicense. CallServer is not awaited, so the version query never delays opening the
        /// file.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string fileToOpen = ((App)Application.Current).FileToOpen;
            string linkFile = ((App)Application.Current).LinkFileToOpen;
            string linkGaebId = ((App)Application.Current).LinkGaebId;
            string linkIfcId = ((App)Application.Current).LinkIfcId;
            ReadLicense();
            if (!String.IsNullOrWhiteSpace(fileToOpen))
            {
                CallServer(fileToOpen);
                OpenFile(fileToOpen);
            }
            if (!String.IsNullOrWhiteSpace(linkFile))
            {
                // The pipe server starts only when the link file yielded at least one entry;
                // otherwise no pipe is created.
                if (OpenLinkFile(linkFile, linkGaebId, linkIfcId))
                {
                    Highlighter.SetViewer(this.m_VisoViewer);
                    Highlighter.SetMainWindow(this);
                    Highlighter.SetLinkedEntities(MyLinkFileHandler.Links);
                    Highlighter.StartServer();
                }
            }
        }


        private void AddCommandBindings()
        {
            var openBinding = new CommandBinding(ApplicationCommands.Open, OpenCommandHandler, OpenCanExecuteHandler);
            CommandBindings.Add(openBinding);

            var closeBinding = new CommandBinding(ApplicationCommands.Close, CloseCommandHandler, CloseCanExecuteHandler);
            CommandBindings.Add(closeBinding);

            var resetBinding = new CommandBinding(CustomCommands.ResetViewCommand, ResetCommandHandler, ResetCanExecuteHandler);
            CommandBindings.Add(resetBinding);
        }


        private void AddKeyBindings()
        {
            // Ctrl+C is bound to Close, whose handler only clears the scene; the window itself
            // stays open.
            var quitKeyGesture = new KeyBinding(ApplicationCommands.Close, Key.C, ModifierKeys.Control);
            InputBindings.Add(quitKeyGesture);

            // The Ctrl+Z binding follows ResetCanExecuteHandler, so the key does nothing without a
            // license.
            var resetViewKeyGesture = new KeyBinding(CustomCommands.ResetViewCommand, CustomCommands.ResetViewCommandKeyGesture);
            InputBindings.Add(resetViewKeyGesture);
        }


        private void Window_Initialized(object sender, EventArgs e)
        {
            AddCommandBindings();
            AddKeyBindings();
        }


        /// <summary>
        /// Exceptions from the dialog and the synchronous part of opening are shown with full text;
        /// the import queued by OpenIfcFile runs later and is not covered by this catch.
        /// </summary>
        private void OpenCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Filter = "IFC-Modell (*.ifc)|*.ifc";
                if (dlg.ShowDialog(this) == true)
                {
                    CallServer(dlg.FileName);
                    OpenFile(dlg.FileName);

                }
            }
            catch (Exception ex)
            {
                string message = ex.ToString();
                string caption = "Fehler beim Öffnen der Datei";
                MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void OpenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        /// <summary>
        /// Only the scene is cleared, on a pool task; ShutdownApp calls this first and then closes
        /// the window.
        /// </summary>
        private void CloseCommandHandler(object sender, RoutedEventArgs e)
        {
            // Fire and forget the task, don't want the UI to wait.
            _ = Task.Run(async () =>
            {
                await m_VisoViewer.ClearSceneAsync();
            });
        }


        private void CloseCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        /// <summary>
        /// Deselection happens on the calling thread, while the camera reset runs on a pool task.
        /// </summary>
        public void ResetCommandHandler(object sender, RoutedEventArgs e)
        {
            m_VisoViewer?.DeselectAllShapes();

            // Fire and forget the task, don't want the UI to wait.
            _ = Task.Run(async () =>
            {
                await m_VisoViewer?.ResetViewAsync();
            });
        }


        /// <summary>
        /// Without a license the reset command is disabled, so the locked view set up by
        /// ApplyLicense cannot be reset by menu or key.
        /// </summary>
        private void ResetCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HaveLicense;
        }


        public void ShutdownApp(object sender, RoutedEventArgs e)
        {
            CloseCommandHandler(sender, e);
            this.Close();
        }


        private void ShowAboutDialog(object sender, RoutedEventArgs e)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var aboutDlg = new About()
            {
                Owner = this,
                Version = version.ToString()
            };
            
            aboutDlg.ShowDialog();
        }

        private void ShowHowtoDialog(object sender, RoutedEventArgs e)
        {
            var howtoDlg = new Howto() {Owner = this};
            
            howtoDlg.ShowDialog();
        }


        /// <summary>
        /// Blank paths are ignored silently. A missing file, or a name not ending in IFC after
        /// upper-casing, is reported in a message box; "model.Ifc" passes because the comparison
        /// uses the upper-cased path.
        /// </summary>
        public void OpenFile(string filePath)
        {
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                if (!File.Exists(filePath))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath);
                    var caption = "Fehler beim Öffnen der Datei";
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (filePath.ToUpper().EndsWith("IFC"))
                {
                    OpenIfcFile(filePath);
                    return;
                }
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht erkannt werden.", filePath);
                    var caption = "Fehler beim Öffnen der Datei";
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }


        /// <summary>
        /// Returns true only when the file exists, ends in XML in any letter case, and ReadLinkFile
        /// returns a count above zero. The file name and both tags are set on the handler before
        /// ReadLinkFile is called. An error message from the handler is shown even when entries
        /// were read, and true is still returned in that case.
        /// </summary>
        public bool OpenLinkFile(string filePath, string gaebTag, string ifcTag)
        {
            int codCnt = 0;
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                if (!File.Exists(filePath))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath);
                    var caption = "Fehler beim Öffnen der Datei";
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (filePath.ToUpper().EndsWith("XML"))
                {
                    MyLinkFileHandler.LinkFileName = filePath;
                    MyLinkFileHandler.IfcLinkTag = ifcTag;
                    MyLinkFileHandler.GaebLinkTag = gaebTag;
                    codCnt = MyLinkFileHandler.ReadLinkFile(out ErrorMessage msg);
                    if (!string.IsNullOrWhiteSpace(msg?.Message))
                    {
                        MessageBox.Show(msg.Message, msg.Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    if (codCnt > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht erkannt werden.", filePath);
                    var caption = "Fehler beim Öffnen der Datei";
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return false;
        }


        /// <summary>
        /// Title and docking change at once. The model load is queued at SystemIdle priority, so it
        /// starts only after pending window work is processed, and exceptions inside that deferred
        /// load are swallowed.
        /// </summary>
        public void OpenIfcFile(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    var message = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath);
                    var caption = "Fehler beim Öffnen der Datei";
                    MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var name = Path.GetFileName(filePath);
                Title = "melrelin IFC-Viewer - " + name;

                if (((App)Application.Current).DockWindow)
                {
                    RightWindowDock();
                }

                Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(
                        () =>
                        {
                            try
                            {
                                ShowIfcFile(filePath);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    )
                );
            }
            catch (Exception ex)
            {
                var msg = string.Format(CultureInfo.CurrentCulture, "Exception beim Verarbeiten der Datei {0}. {1}", filePath, App.ExceptionMessage(ex, 1));
                MessageBox.Show(msg, "Fehler beim Öffnen der Datei", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Stores the path in IfcFile, which the parameterless overload reads inside its import
        /// task.
        /// </summary>
        public void ShowIfcFile(string filePath)
        {
            IfcFile = filePath;
            ShowIfcFile();
            this.Focus();
        }


        /// <summary>
        /// The import runs on a pool task kept in StartViewerTask. ApplyLicense follows only after
        /// the import completes, so the overlays are added to the loaded scene.
        /// </summary>
        public void ShowIfcFile()
        {
            m_VisoViewer.Visibility = System.Windows.Visibility.Visible;

            StartViewerTask = Task.Run(async () =>
            {
                await m_VisoViewer.ImportIfcFileIntoSceneAsync(IfcFile);
                ApplyLicense();
            });

            ResizeCallback += VisoViewer_Loaded;
            // A period of Timeout.Infinite makes the timer fire once, 2000 ms after creation.
            ResizeTimer = new Timer(ResizeCallback, null, 2000, Timeout.Infinite);
        }


        private Timer ResizeTimer { get; set; }


        private TimerCallback ResizeCallback { get; set; }


        /// <summary>
        /// Called on a timer thread, so the width change is posted to the dispatcher; WPF window
        /// properties may only be changed on the UI thread. Growing the width by one makes WPF lay
        /// out the window again.
        /// </summary>
        private void VisoViewer_Loaded(object state)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Width += 1;
            }));
        }


        private Task StartViewerTask { get; set; }


        public VisoViewer VisoViewer
        {
            get
            {
                return this.m_VisoViewer;
            }
        }


        /// <summary>
        /// Puts the window in the right half of the work area. For example, a work area 1920 wide
        /// and 1040 high gives Width 960, Height 1040, Top 0 and Left 960. A maximized or minimized
        /// window is set back to Normal first.
        /// </summary>
        public void RightWindowDock()
        {
            if (WindowState != WindowState.Normal)
            {
                WindowState = WindowState.Normal;
            }

            Height = SystemParameters.WorkArea.Height;
            Width = SystemParameters.WorkArea.Width / 2;
            Top = 0;
            Left = SystemParameters.WorkArea.Width - Width;
        }


        /// <summary>
        /// HaveLicense starts false and stays false on other platforms, when the settings key or
        /// the ActiveLicenseKey value is missing, or when that value is not a string.
        /// </summary>
        public void ReadLicense()
        {
            HaveLicense = false;
            if (RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                using (var settingsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\melrelin\melrelin xml\Settings", true))
                {
                    var ActiveLicenseKey = settingsKey?.GetValue("ActiveLicenseKey") as string;
                    if (ActiveLicenseKey != null)
                    {
                        HaveLicense = CheckLicense(ActiveLicenseKey);   //Wenn wir einen gültigen Lizenzschlüssel haben
                    }
                }
            }
        }


        /// <summary>
        /// Runs only on Windows and for a non-empty file name. It waits up to 5000 ms for the named
        /// mutex and skips everything if it cannot get it. Every exception is swallowed, and the
        /// mutex is released in finally once acquired.
        /// </summary>
        public static async Task CallServer(string fileToOpen)
        {
            if (RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                if (IsCustomFile(fileToOpen) != null)
                {
                    bool PerformCheck = false;
                    if (RegistryMutex.WaitOne(5000))
                    {
                        try
                        {
                            using (var settingsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\melrelin\melrelin xml\Settings", true))
                            {
                                //Wir sollten ab und zu mal aufrufen
                                string TodayDate = DateTime.Now.ToString("yyyy-MM-dd");
                                // The check is skipped when the stamp equals today's date in
                                // yyyy-MM-dd form, and also when the value exists but is not a
                                // string; a missing value triggers it.
                                if (settingsKey?.GetValueNames()?.Contains("BimSoftwareCheck") ?? false)
                                {
                                    var BimSwCheck = settingsKey.GetValue("BimSoftwareCheck") as string;
                                    if (BimSwCheck != null)
                                    {
                                        if(BimSwCheck==TodayDate)
                                        {
                                            PerformCheck = false;
                                        }
                                        else
                                        {
                                            PerformCheck = true;
                                        }
                                    }
                                }
                                else
                                {
                                    PerformCheck = true;
                                }

                                if (PerformCheck)
                                {
                                    // The date is stamped before the request is sent, so a failed
                                    // request is not repeated until the date changes.
                                    settingsKey.SetValue("BimSoftwareCheck", TodayDate, RegistryValueKind.String);

                                    string Version = "6.1.0.11";
                                    {
                                        // A Version value under the local machine's settings key
                                        // replaces the built-in default when present.
                                        using (var machineSettingsKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\melrelin\melrelin xml\Settings"))
                                        {
                                            var MachineVersion = machineSettingsKey?.GetValue("Version") as string;
                                            if (MachineVersion != null)
                                            {
                                                Version = MachineVersion;
                                            }

                                            // A file name starting with "Muster" (case-sensitive,
                                            // file name part only) is sent as the MUSTER type, and
                                            // any other name as EIGEN.
                                            string FileType = IsCustomFile(fileToOpen) ?? false ? "IFC-VIEWER-EIGEN" : "IFC-VIEWER-MUSTER";
                                            // The current thread's culture name, such as "de-DE",
                                            // becomes the third query parameter.
                                            string Language = Thread.CurrentThread.CurrentCulture.Name;

                                            string callUri = String.Format
                                                (
                                                CultureInfo.InvariantCulture,
                                                "http://www.vendor.example/currentVersion.php?P1={0}&P2={1}&P3={2}",
                                                Version,
                                                FileType,
                                                Language
                                                );
                                            try
                                            {
                                                using (var client = new HttpClient())
                                                {
                                                    // The response body is discarded, and any failure of
                                                    // the request is ignored.
                                                    await client.GetStringAsync(callUri);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            RegistryMutex.ReleaseMutex();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Three-valued result: null for a blank name, false when the file name part starts with
        /// "Muster", true otherwise. For example, "C:\x\Muster1.ifc" gives false and
        /// "C:\x\Plan.ifc" gives true.
        /// </summary>
        private static bool? IsCustomFile(string fileName)
        {
            bool? result = null;

            if (!String.IsNullOrWhiteSpace(fileName))
            {
                if (Path.GetFileName(fileName).StartsWith("Muster"))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// Determines whether the license key enables the premium feature.
        /// </summary>
        /// <returns>True if the license key enables the feature</returns>
        private static bool CheckLicense(string licenseString)
        {
            bool result = false;
            if (!String.IsNullOrWhiteSpace(licenseString))
            {
                try         // Wrap this Code, just in Case
                {
                    // The key is split at '-'. If character index 6 is '-', the offset is 0: the
                    // key needs at least seven blocks, block 4 must be "X" and block 1 is parsed
                    // as hex. Otherwise the offset is 1: six blocks are enough, block 3 must be
                    // "X" and block 0 is parsed. The result is true only when bit 0x0100 of the
                    // parsed value is set. Keys shorter than seven characters and blocks that are
                    // not hex throw, and the catch leaves the result false.
                    string[] code_blocks = licenseString.Split('-');
                    bool expanded_license = licenseString[6] == '-';
                    int expand_hack = 1;
                    bool valid = false;
                    if (expanded_license)
                    {
                        expand_hack = 0;
                    }
                    if (code_blocks.Length + expand_hack >= 7 && code_blocks[4 - expand_hack] == "X")
                    { valid = true; }

                    if (valid)
                    {
                        if (code_blocks.Length + expand_hack >= 7)
                        {
                            uint byte8 = uint.Parse(code_blocks[1 - expand_hack], System.Globalization.NumberStyles.HexNumber);
                            result = ((byte8 & 0x0100) != 0);
                        }
                    }
                }
                catch (Exception)
                {
                    //the result is then automatically false
                }
            }
            return result;
        }


        /// <summary>
        /// Runs on the import task after the model is loaded. Without a license, movement is
        /// disabled, the model spins and a 600×84 banner is added at the bottom center. A second
        /// 300×65 image is added at the top right in every case.
        /// </summary>
        public void ApplyLicense()
        {
            if (!HaveLicense)
            {
                m_VisoViewer?.DisableMovement();
                m_VisoViewer?.StartSpinning(0.5F, 1);
                string overlayImagePath = Path.Combine(GetImageLocation(), "demo_banner.png");
                m_VisoViewer.AddOverlay(overlayImagePath, 600, 84, Cyritor.Viewer.Core.Vertical.Bottom, Cyritor.Viewer.Core.Horizontal.Center);
            }

            string logoOverlayImagePath = Path.Combine(GetImageLocation(), "powered_by_cyritor.png");
            m_VisoViewer.AddOverlay(logoOverlayImagePath, 300, 65, Cyritor.Viewer.Core.Vertical.Top, Cyritor.Viewer.Core.Horizontal.Right);
        }


        /// <summary>
        /// Images are looked up in an img folder beside the entry assembly's file, not in the
        /// working directory.
        /// </summary>
        private static string GetImageLocation()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "img");
        }
    }
    #endregion

}
