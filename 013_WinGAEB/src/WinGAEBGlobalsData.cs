/*
 * Holds application-wide data, which other code reaches through WinGAEBGlobals.Instance. The
 * constructor builds the program and version strings, creates the settings manager and works out
 * the temp, executable, personal-data and log paths. It also connects main-window static methods
 * to the parser's dialog delegates. Init must be called afterwards: it creates the working
 * directories, copies an old settings file and the sample files when needed, chooses the
 * fixed-width font, and only then creates the file logger. The static helpers read the build date,
 * search the visual tree and pick a font.
 */
using System;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using WinGAEB.Settings;
using WinGAEB.Tools;
using FenveLin;
using FenveLin.Tools;

using Forms = System.Windows.Forms;

namespace WinGAEB {
public class WinGAEBGlobalsData : ParserGlobalsData {
  public string TempPath { get; private set; }
  public string WingaebTempPath { get; private set; }
  public string InternetTempPath { get; private set; }
  public string ExePath { get; private set; }
  public string WingaebPersonalDataPath { get; private set; }
  public string WingaebLogPath { get; private set; }
  public WinGAEB.Settings.SettingsManager SettingsManager { get; private set; }
  public static readonly int MaxRecentDocOunt = 10;

  public WinGAEBGlobalsData() {
    ProgName = "wingaeb xml Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
    VersionString = InitVersionString();
    VersionStringLong = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version.ToString();
    VersionStringLongLong = " Version " + VersionStringLong;
    SettingsManager = new WinGAEB.Settings.SettingsManager();
    // The temp path is upper-cased, and WingaebTempPath is built from it.
    TempPath = System.IO.Path.GetTempPath().ToUpperInvariant();
    WingaebTempPath = System.IO.Path.Combine(TempPath, "WINGAEB XML");
    InternetTempPath = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache).ToUpperInvariant();
    // A directory separator is appended so file names can be added straight onto ExePath.
    ExePath = System.IO.Path.GetDirectoryName(Forms.Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar;
    WingaebPersonalDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\wingaeb\\";
    // This depends on SettingsManager, which is created a few lines above, so that creation has to
    // come first.
    WingaebLogPath = SettingsManager.WingaebDataRootPath + "Log\\";

    // These delegates let parser-side code open main-window dialogs without referencing the window
    // type.
    ShowInvoiceDialogDelagate = WinGAEBMainWindow.StaticShowInvoiceDialog;
    ShowErrorsAndWarningsDelegate = WinGAEBMainWindow.ShowErrorsAndWarnings;
    ShowNeedsLicenseDelegate = WinGAEBMainWindow.StaticShowNeedsLicenseWindow;
    ShowMessageDelegate = WinGAEBMainWindow.StaticShowMessageWindow;
  }

  /// <summary>
  /// Reads the linker timestamp from the PE file. Offset 0x3C holds the position of the PE header.
  /// The header must start with "PE\0\0". The TimeDateStamp is at header plus 8 (after the 4-byte
  /// signature, the 2-byte machine field and the 2-byte section count) and counts seconds since
  /// 1970-01-01. If the file is missing or the signature does not match, 1970-01-01 is returned.
  /// </summary>
  public static DateTime GetAssemblyBuildDate() {
    char[] PEHeaderSignature = { 'P', 'E', '\0', '\0' };
    int lPeHeaderPosition = 0;
    int lLinkerTimestampPosition = 0;
    DateTime assemblyBuildDate = new DateTime(1970, 01, 01);

    Assembly assembly = Assembly.GetExecutingAssembly();
    if (System.IO.File.Exists(assembly.Location)) {
      BinaryReader binaryReaderAssemblyFile = new BinaryReader(System.IO.File.Open(assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read));

      binaryReaderAssemblyFile.BaseStream.Seek((int)0x3C, SeekOrigin.Begin);
      lPeHeaderPosition = binaryReaderAssemblyFile.ReadInt32();

      binaryReaderAssemblyFile.BaseStream.Seek(lPeHeaderPosition, SeekOrigin.Begin);
      if (new string(binaryReaderAssemblyFile.ReadChars(PEHeaderSignature.Length)) != new string(PEHeaderSignature)) { binaryReaderAssemblyFile.Close(); return assemblyBuildDate; }

      binaryReaderAssemblyFile.BaseStream.Seek((int)lPeHeaderPosition + 8, SeekOrigin.Begin);
      lLinkerTimestampPosition = binaryReaderAssemblyFile.ReadInt32();
      binaryReaderAssemblyFile.Close();
    }

    // For example, a timestamp of 86400 gives 1970-01-02.
    return assemblyBuildDate.AddSeconds(lLinkerTimestampPosition);
  }

  /// <summary>
  /// Searches depth-first and tests each child before going into it, so the first match in
  /// pre-order wins. Children that are not Visual are skipped, and null is returned when nothing
  /// matches.
  /// </summary>
  public static T FindVisualChild<T>(System.Windows.Media.Visual visual) where T : System.Windows.Media.Visual {
    for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(visual); i++) {
      var child = System.Windows.Media.VisualTreeHelper.GetChild(visual, i) as System.Windows.Media.Visual;

      if (child != null) {
        T correctlyTyped = child as T;

        if (correctlyTyped != null) {
          return correctlyTyped;
        }

        T descendent = FindVisualChild<T>(child);

        if (descendent != null) {
          return descendent;
        }
      }
    }

    return null;
  }

  static string InitVersionString() {
    string versionString = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version.ToString();
    string[] v = versionString.Split('.');

    if (v != null && v.Length > 2) {
      versionString = v[0] + "." + v[1];
    }

    return versionString;
  }

  /// <summary>
  /// Returns "Consolas" if it is installed and "Courier New" otherwise. It also returns "Courier
  /// New" after logging any exception raised while reading the installed fonts.
  /// </summary>
  public static String GetFixedLengthFont() {
    String preferedMonospaceFont = "Courier New";
    string preferedFixedLengthFont = "Consolas";

    try {
      using (var installedFontCollection = new InstalledFontCollection()) {
        var allMonoFonts = installedFontCollection.Families;

        if (allMonoFonts != null) {
          foreach (var fon in allMonoFonts) {
            if (fon.Name == preferedFixedLengthFont) {
              preferedMonospaceFont = preferedFixedLengthFont;
              break;
            }
          }
        }
      }
    } catch (Exception e) {
      WinGAEBGlobals.Instance.FileLog.LogException(LogLevel.Error, "MarkupElement::GetFixedLengthFont()", e);
    }

    return preferedMonospaceFont;
  }

  public void Init() {
    try {
      // Ensure basic WinGAEB directories exist.
      if (!System.IO.Directory.Exists(SettingsManager.WingaebDataRootPath)) {
        System.IO.Directory.CreateDirectory(SettingsManager.WingaebDataRootPath);

        if (System.IO.File.Exists(SettingsManager.OldSettingsPath)) {
          System.IO.File.Copy(SettingsManager.OldSettingsPath, SettingsManager.SettingsPath);
        }
      }

      // CreateDirectory does nothing if the folder already exists, so these calls can repeat.
      System.IO.Directory.CreateDirectory(WingaebLogPath);
      System.IO.Directory.CreateDirectory(WingaebTempPath);
      System.IO.Directory.CreateDirectory(SettingsManager.PersonalSamplesPath);

      // The first sample file serves as a marker. If it is missing from the personal folder, all
      // samples are copied from the precheck folder, or, failing that, from the default folder.
      // Samples missing from the source folder are skipped.
      if (!System.IO.File.Exists(System.IO.Path.Combine(SettingsManager.PersonalSamplesPath, SettingsManager.Samples[0]))) {
        if (System.IO.File.Exists(System.IO.Path.Combine(SettingsManager.PrecheckSamplesPath, SettingsManager.Samples[0]))) {
          foreach (string sample in SettingsManager.Samples) {
            string srcPath = System.IO.Path.Combine(SettingsManager.PrecheckSamplesPath, sample);
            string dstPath = System.IO.Path.Combine(SettingsManager.PersonalSamplesPath, sample);

            if (System.IO.File.Exists(srcPath)) {
              System.IO.File.Copy(srcPath, dstPath);
            }
          }
        } else if (System.IO.File.Exists(System.IO.Path.Combine(SettingsManager.DefaultSamplesPath, SettingsManager.Samples[0]))) {
          foreach (string sample in SettingsManager.Samples) {
            string srcPath = System.IO.Path.Combine(SettingsManager.DefaultSamplesPath, sample);
            string dstPath = System.IO.Path.Combine(SettingsManager.PersonalSamplesPath, sample);

            if (System.IO.File.Exists(srcPath)) {
              System.IO.File.Copy(srcPath, dstPath);
            }
          }
        }
      }

      // Any exception thrown earlier in the try block skips the remaining steps, this font choice
      // included.
      MarkupElement.FIXED_LENGTH_FONT = GetFixedLengthFont();
    } catch (Exception) {
    }

    // The logger is created outside the try block, so it still exists when directory or copy steps
    // fail.
    FileLog = new FileLogger(WingaebLogPath + "wingaeblog.txt", LogLevel.Info, LogFormat.WithDateTimeAndLogLevel, "", true, true);
    FileLog.Log(LogLevel.Info, "Init", "Globals initialized.");
  }
  public const string JumpAnchorExtension = "_jumpanchor";
  public const string PosPriceExtBoxExtension = "_extendedtextbox";
  public const string PosPriceExtension = "_posprice";
}
}
