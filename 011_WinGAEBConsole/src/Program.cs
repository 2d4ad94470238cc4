/*
 * Reads one or two GAEB exchange files and, depending on command-line options, writes a reduced
 * GAEB XML file, prints to PDF, exports xlsx, and writes load-statistics or validation protocols.
 * Main builds a Program, Application_Startup turns the arguments into flag bits and file-name
 * fields, and Main then runs exactly one main operation, choosing by a fixed flag order, before
 * writing any requested protocols from the statistics left in the shared MyDataHandler. Every step
 * reports an integer CreationReturnCodes value that Main folds into the exit code.
 * ResolveInputFileName records a static directory that ResolveOutputFileName relies on, so inputs
 * must be resolved before outputs.
 */
using BimBase;
using PrintDll;
using System;
using System.IO;
using System.Text;
using System.Xml;
using FenveLin;
using FenveLin.CopyProtection;
using FenveLin.Tools;

namespace WinGAEBConsole
{
    public class Program
    {
        /// <summary>
        /// Main input path: the first argument, or null when that argument starts with '-' or '/'.
        /// The raw, unresolved value is also written into the statistics by SaveLoadStatistics.
        /// </summary>
        private string _fileToOpen;
        /// <summary>
        /// Output path for whichever reduce option was given. All four reduce options write here,
        /// so when several are given, the last name given wins.
        /// </summary>
        private string _resultFileToCreate;
        /// <summary>
        /// Protocol path from -v/--validate. Main resolves it with ResolveInputFileName, so a bare
        /// name is taken relative to the current directory, not the input's folder.
        /// </summary>
        private string _statisticsFileToCreate;
        /// <summary>
        /// Protocol path from -l/--loadstat, written by SaveOldLoadStatistics.
        /// </summary>
        private string _oldStatisticsFileToCreate;
        /// <summary>
        /// Target of the xlsx export from -s/--gaeb2xlsx. It is resolved as an output name, so a
        /// bare name lands next to the last resolved input.
        /// </summary>
        private string _xlsxFileToCreate;

        /// <summary>
        /// Set only by LoadLicenseString, and only when a key passes the validity, time and version
        /// checks. The reduce methods read it after LoadLicense returned true, so at that point it
        /// holds the key that was just accepted.
        /// </summary>
        FenveLin.CopyProtection.LicenseKey _activeLicenseKey;

        /// <summary>
        /// Raw key text from -k. LoadLicense trims trailing CR/LF from it in place and uses it only
        /// when the input file's vendor block gives no valid license.
        /// </summary>
        public string CommandLineLicense { get; set; }
        /// <summary>
        /// Created once in Main before any operation and shared by every read, reduce, export and
        /// statistics method. Protocols written after an operation therefore describe whatever that
        /// operation loaded.
        /// </summary>
        public FenveLin.GAEB_XML_Handler MyDataHandler { get; set; }


        /// <summary>
        /// Option bits gathered with |= during argument parsing. Main tests them with HasFlag to
        /// pick the operation and the protocols to write.
        /// </summary>
        private ApplicationArguments _appArgs;
        /// <summary>
        /// PDF output name from -p. Without -p it stays null and ResolveOutputFileName passes null
        /// on to the printer call.
        /// </summary>
        private string _pdfSavePath;
        private PrintDll.LVPrinter _lvPrinter = new LVPrinter();
        private VisibilityCache _visibilityCaches = new VisibilityCache();
        /// <summary>
        /// -p sets a fixed default printer name and -2 overrides it. Order matters: "-2 X -p
        /// out.pdf" ends with the default printer, because -p is parsed after -2.
        /// </summary>
        private string _pdfPrinterName;

        /// <summary>
        /// Registers an LVItemBuilder with LVItemBuilderManager under the key "PrintItemBuilder"
        /// before any printing can happen. Main builds a single Program, so the registration runs
        /// once per run.
        /// </summary>
        public Program()
        {
            _fileToOpen = null;
            _appArgs = ApplicationArguments.NoArguments;


            LVItemBuilder itemBuilder = new LVItemBuilder();
            LVItemBuilderManager.CreateItemBuilder
                ("PrintItemBuilder", itemBuilder);
        }

        /// <summary>
        /// Entry point. It parses the arguments, then either shows usage or runs one operation, and
        /// returns the combined result as the process exit code. With no arguments, or with -?,
        /// only Usage runs and the parser's code is returned, which stays ok unless a value
        /// argument was missing. The Usage flag is tested first, so -? combined with any other
        /// option runs nothing else.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            Program app = new Program();
            int returnCode = app.Application_Startup(args);

            if (app._appArgs.HasFlag(ApplicationArguments.Usage))
            {
                Usage();
            }
            else
            {
                int help;


                // The handler is created only after argument parsing, so it exists before every
                // method that reads through it, such as LoadLicense, the readers, the exporter and
                // the statistics writers.
                app.MyDataHandler = new GAEB_XML_Handler(null);

                // The reduce flags are tested in a fixed order (8x, 8384, 8631, 8686), and only
                // the first one set runs. A non-ok result replaces the parser's code.
                if (app._appArgs.HasFlag(ApplicationArguments.reduce8x))
                {
                    help = app.GaebXmlToReducedXml(ResolveInputFileName(app._fileToOpen),
                               ResolveInputFileName(app._resultFileToCreate));

                    if (help != (int)CreationReturnCodes.ok)
                        returnCode = help;

                }
                else if (app._appArgs.HasFlag(ApplicationArguments.reduce8384))
                {
                    // The second input comes from ParserGlobals, where -a put it. Without -a it
                    // resolves to null, File.Exists(null) is false, and the method reports
                    // fileNotExisting2.
                    help = app.GaebXml83And84ToReducedX84(ResolveInputFileName(app._fileToOpen),
                               ResolveInputFileName(ParserGlobals.Instance.AdditionalFileToOpen),
                               ResolveInputFileName(app._resultFileToCreate));

                    if (help != (int)CreationReturnCodes.ok)
                        returnCode = help;
                }
                else if (app._appArgs.HasFlag(ApplicationArguments.reduce8631))
                {
                    help = app.GaebXml86And31ToReducedX31(ResolveInputFileName(app._fileToOpen),
                                ResolveInputFileName(ParserGlobals.Instance.AdditionalFileToOpen),
                                ResolveInputFileName(app._resultFileToCreate));

                    if (help != (int)CreationReturnCodes.ok)
                        returnCode = help;
                }
                else if (app._appArgs.HasFlag(ApplicationArguments.reduce8686))
                {
                    help = app.GaebXml86And86ToReducedX86(ResolveInputFileName(app._fileToOpen),
                                            ResolveInputFileName(ParserGlobals.Instance.AdditionalFileToOpen),
                                            ResolveInputFileName(app._resultFileToCreate));

                    if (help != (int)CreationReturnCodes.ok)
                        returnCode = help;

                }
                else if (!string.IsNullOrEmpty(app._fileToOpen))
                {
                    if (string.IsNullOrWhiteSpace(ParserGlobals.Instance.AdditionalFileToOpen))
                    {
                        // Resolving here also sets the static input directory, so a bare PDF or
                        // xlsx name given later is written next to this file.
                        var myFile = ResolveInputFileName(app._fileToOpen);

                        help = app.ReadOneFile(myFile);


                        if (help == (int)CreationReturnCodes.ok)
                        {

                            // PDF printing and xlsx export exclude each other; when both are
                            // requested, only the PDF is printed.
                            if (app._appArgs.HasFlag(ApplicationArguments.PdfPrint))
                            {
                                // The printer is built on the already loaded handler and is handed
                                // a fresh read-only stream of the same file. The null second
                                // stream means there is no additional file.
                                var myPrinter = new PrintDll.DllPrinter(app.MyDataHandler, false);


                                using (FileStream gaebStream = new FileStream(myFile, FileMode.Open, FileAccess.Read))
                                {
                                    var printerResult = myPrinter.ReadFiles(gaebStream, null);

                                    if (printerResult.ReturnCode == PrintDll.ReturnCodes.NoError)
                                    {
                                        // Printing runs only when the printer read the file
                                        // without error. A read error becomes exceptionOccurred.
                                        myPrinter.QuickPrintCommandHandler(ResolveOutputFileName(app._pdfSavePath),
                                            app._pdfPrinterName);
                                    }
                                    else
                                        help = (int)CreationReturnCodes.exceptionOccurred;
                                }
                                
                            }
                            else
                            if (app._appArgs.HasFlag(ApplicationArguments.saveXlsx))
                            {
                                // Exports everything. The statistics returned through the out
                                // parameter are not used here.
                                var exportType = ExportType.everything;
                                var xlsxStream = app.MyDataHandler.XlsxExcelExportString(exportType,
                                    out FenveLin.LoadStatistics.LoadStatistics statistics);

                                // A null stream counts as an export failure, and a failed write
                                // gives the same destination code. SaveStreamToFile closes the
                                // export stream when it finishes.
                                if (xlsxStream != null)
                                {
                                    if (!app.SaveStreamToFile(xlsxStream,
                                        ResolveOutputFileName(app._xlsxFileToCreate), out Exception ex2))
                                        help = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                                }
                                else
                                    help = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                            }
                        }
                    }
                    else
                    {
                        // The second file is resolved after the first, so the static input
                        // directory ends up as the second file's folder. Example: C:\a\x.x86 with
                        // -a D:\b\y.x84 sends a bare output name to D:\b.
                        var myFile = ResolveInputFileName(app._fileToOpen);
                        var myFile2 = ResolveInputFileName(ParserGlobals.Instance.AdditionalFileToOpen);

                        help = app.ReadTwoFiles(myFile, myFile2);


                        if (help == (int)CreationReturnCodes.ok)
                        {
                            if (app._appArgs.HasFlag(ApplicationArguments.PdfPrint))
                            {
                                var myPrinter = new PrintDll.DllPrinter(app.MyDataHandler, false);


                                // Both streams stay open while ReadFiles runs and are closed by
                                // the nested using blocks afterwards.
                                using (FileStream gaebStream = new FileStream(myFile, FileMode.Open, FileAccess.Read))
                                {
                                    using (FileStream gaebStream2 = new FileStream(myFile2, FileMode.Open, FileAccess.Read))
                                    {
                                        var printerResult = myPrinter.ReadFiles(gaebStream, gaebStream2);

                                        if (printerResult.ReturnCode == PrintDll.ReturnCodes.NoError)
                                        {
                                            myPrinter.QuickPrintCommandHandler(ResolveOutputFileName(app._pdfSavePath),
                                                app._pdfPrinterName);
                                        }
                                        else
                                            help = (int)CreationReturnCodes.exceptionOccurred;
                                    }
                                }

                               
                            }
                            else if (app._appArgs.HasFlag(ApplicationArguments.saveXlsx))
                            {
                                var exportType = ExportType.everything;
                                var xlsxStream = app.MyDataHandler.XlsxExcelExportString(exportType,
                                    out FenveLin.LoadStatistics.LoadStatistics statistics);

                                if (xlsxStream != null)
                                {
                                    if (!app.SaveStreamToFile(xlsxStream,
                                        ResolveOutputFileName(app._xlsxFileToCreate), out Exception ex2))
                                        help = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                                }
                                else
                                    help = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                            }
                        }
                    }

                    // Any failure in load, print or export replaces the parser's return code.
                    if (help != (int)CreationReturnCodes.ok)
                        returnCode = help;

                }
                else
                {
                    // No main file and no reduce flag: usage is shown and Main returns at once. No
                    // protocol is written in this case.
                    Usage();
                    return (int)CreationReturnCodes.mainWrongParameters;
                }


                // Runs after the main operation even when it failed, so the protocol holds
                // whatever statistics the handler has at that point.
                if (app._appArgs.HasFlag(ApplicationArguments.VerifyFile))
                {
                    string fileName = ResolveInputFileName(app._statisticsFileToCreate);

                    // The HTML protocol is built only after the XML protocol was saved
                    // successfully, because SaveHtmlProtocol derives its output from the XML file.
                    int statisticsResult = app.SaveLoadStatistics(fileName);

                    if (statisticsResult != (int)CreationReturnCodes.ok)
                    {
                        if (returnCode == (int)CreationReturnCodes.ok)
                            returnCode = statisticsResult;
                    }
                    else if (app._appArgs.HasFlag(ApplicationArguments.WriteHtmlProtocol))
                    {
                        statisticsResult = app.SaveHtmlProtocol(fileName);
                    }


                    // This catches an HTML failure. After an XML failure it repeats the earlier
                    // test, and because returnCode was already set it changes nothing more. In
                    // both cases a protocol error is recorded only if nothing failed before.
                    if (statisticsResult != (int)CreationReturnCodes.ok)
                    {
                        if (returnCode == (int)CreationReturnCodes.ok)
                            returnCode = statisticsResult;
                    }
                }




                // Independent of -v, so both protocols can be written in one run. Like -v, it is
                // recorded only when nothing else has failed yet.
                if (app._appArgs.HasFlag(ApplicationArguments.OldVerifyFile))
                {
                    int statisticsResult = app.SaveOldLoadStatistics
                        (ResolveInputFileName(app._oldStatisticsFileToCreate));

                    if (statisticsResult != (int)CreationReturnCodes.ok)
                    {
                        if (returnCode == (int)CreationReturnCodes.ok)
                            returnCode = statisticsResult;
                    }
                }
            }

            return returnCode;
        }


        #region Arguments



        /// <summary>
        /// Parses the arguments in one pass into flags and fields and returns ok or
        /// mainWrongParameters. A value option reads args[i+1] and skips past it; a missing value
        /// throws IndexOutOfRangeException, which the catch turns into mainWrongParameters. The
        /// value is taken as given even if it looks like an option, so "-v -h" uses "-h" as the
        /// protocol name. Unknown arguments are ignored unless -v came earlier: "in.x86 -v p.xml
        /// junk" prints usage and returns mainWrongParameters.
        /// </summary>
        private int Application_Startup(string[] args)
        {
            int ret = (int)CreationReturnCodes.ok;


            // An empty command line only sets the Usage flag.
            if (args.Length > 0)
            {
                _fileToOpen = args[0];

                // An option in the first position means there is no main file. The loop below
                // still handles that first argument as an option.
                if (_fileToOpen.StartsWith("-") || (_fileToOpen.StartsWith("/")))
                    _fileToOpen = null;
            }
            else
            {

                _appArgs |= ApplicationArguments.Usage;
            }

            for (int i = 0; i < args.Length; i++)
            {
                string argument = args[i];

                // Every argument is logged, including option values, before it is matched.
                ParserGlobals.Instance.FileLog.Log(LogLevel.Prio0, "Arguments", argument);

                try
                {
                    if ((argument == "-?") || (argument == "/?"))
                    {
                        _appArgs |= ApplicationArguments.Usage;
                    }
                    else if ((argument == "-a") || (argument == "/a"))
                    {
                        // The second file is kept in the ParserGlobals singleton, not in a field,
                        // and is read back from there by Main and SaveLoadStatistics.
                        ParserGlobals.Instance.AdditionalFileToOpen = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-x") || (argument == "--reduce8x"))
                    {
                        _appArgs |= ApplicationArguments.reduce8x;
                        _resultFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-4") || (argument == "--reduce8384"))
                    {
                        _appArgs |= ApplicationArguments.reduce8384;
                        _resultFileToCreate = args[i + 1];
                        i++;
                    }

                    else if ((argument == "-1") || (argument == "--reduce8631"))
                    {
                        _appArgs |= ApplicationArguments.reduce8631;
                        _resultFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-6") || (argument == "--reduce8686"))
                    {
                        _appArgs |= ApplicationArguments.reduce8686;
                        _resultFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-v") || (argument == "/v") || (argument == "--validate"))
                    {
                        _appArgs |= ApplicationArguments.VerifyFile;
                        _statisticsFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-h") || (argument == "/h"))
                    {
                        _appArgs |= ApplicationArguments.WriteHtmlProtocol;
                    }
                    else if ((argument == "-k") || (argument == "/k"))
                    {
                        _appArgs |= ApplicationArguments.License;
                        CommandLineLicense = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-l") || (argument == "--loadstat"))
                    {
                        _appArgs |= ApplicationArguments.OldVerifyFile;
                        _oldStatisticsFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-s") || (argument == "--gaeb2xlsx"))
                    {
                        _appArgs |= ApplicationArguments.saveXlsx;
                        _xlsxFileToCreate = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-p") || (argument == "/p"))
                    {
                        _appArgs |= ApplicationArguments.PdfPrint;
                        _pdfSavePath = args[i + 1];
                        // -p always resets the printer to this default name; a -2 placed after it
                        // overrides the name again.
                        _pdfPrinterName = "Microsoft Print to PDF";
                        i++;
                    }
                    else if ((argument == "-2") || (argument == "/2"))
                    {
                        _appArgs |= ApplicationArguments.PdfPrint;
                        _pdfPrinterName = args[i + 1];
                        i++;
                    }
                    else if ((argument == "-hn") || (argument == "/hn"))
                    {
                        // -hn implies -h and also sets NoHyperlinks in this program's
                        // ApplicationArguments. It also sets NoHyperlinks and
                        // noExtendedFontSizeLimitation in the separate
                        // FenveLin.ApplicationArguments held by ParserGlobals.
                        _appArgs |= ApplicationArguments.WriteHtmlProtocol;
                        _appArgs |= ApplicationArguments.NoHyperlinks;
                        ParserGlobals.Instance.AppArgs |= FenveLin.ApplicationArguments.NoHyperlinks;
                        ParserGlobals.Instance.AppArgs |=
                            FenveLin.ApplicationArguments.noExtendedFontSizeLimitation;
                    }
                    else if (_appArgs.HasFlag(ApplicationArguments.VerifyFile))
                    {
                        Usage();
                        ret = (int)CreationReturnCodes.mainWrongParameters;
                    }
                }
                catch
                {
                    ret = (int)CreationReturnCodes.mainWrongParameters;
                }
            }

            return ret;
        }

        /// <summary>
        /// Reduces a single GAEB file to reduced GAEB XML. The input must exist, a license must
        /// carry the GaebXmlToReducedGaebXml feature, and the file type decides how the text is
        /// read. The handler reduces the text and the result is saved to outputFileName. Exceptions
        /// anywhere in the body become exceptionOccurred.
        /// </summary>
        public int GaebXmlToReducedXml(string inputFileName, string outputFileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;


            if (!File.Exists(inputFileName))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else
            {
                try
                {

                    var foundLicense = false;

                    // The license is taken first from the input file's vendor block, then from -k.
                    // Feature rights are checked only on a key that LoadLicense accepted.
                    if (LoadLicense(inputFileName))
                    {
                        if (_activeLicenseKey.IsFeatureLicensed(FeatureCode.GaebXmlToReducedGaebXml))
                            foundLicense = true;
                    }


                    if (foundLicense)
                    {
                        var extension = Path.GetExtension(inputFileName);

                        string fileContent = null;

                        // FileType returns a type tag as a string and reports failure through the
                        // out exception, not by throwing.
                        var fileType = GAEB_XML_Handler.FileType(inputFileName, out Exception exHelp);

                        string reducedFileContent = null;

                        if (exHelp != null)
                        {
                            returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        }
                        else if (fileType != "unknown")
                        {
                            // GAEB90 files are plain text and are read with code page 850. The XML
                            // types go through GetStringFromXmlFile, which detects the encoding.
                            if (fileType == "GAEB90")
                            {
                                using (StreamReader sr = new StreamReader(inputFileName,
                                           Encoding.GetEncoding("CP850")))
                                {
                                    fileContent = sr.ReadToEnd();
                                }
                            }
                            else if (fileType == "GAEB2000")
                            {
                                // The content stays null, and the non-ok code set here keeps the
                                // later null branch from replacing it.
                                returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                            }
                            else if (fileType == "OTHERXML")
                            {

                            }
                            else if (fileType == "GAEBCSV")
                            {

                            }
                            else if (fileType == "GAEBXMLX31")
                            {
                                fileContent = GetStringFromXmlFile(inputFileName, out exHelp);
                            }
                            else
                            {
                                // Every other tag is treated as GAEB XML and read with the
                                // encoding the XML declares.
                                fileContent = GetStringFromXmlFile(inputFileName, out exHelp);
                            }

                        }

                        if (fileContent != null)
                        {
                            // The extension is passed along with the text and is the only
                            // information the handler gets about the file name.
                            reducedFileContent =
                                MyDataHandler.C_GaebXmlToReducedXml(fileContent, extension);

                            if (exHelp != null)
                            {
                                returnCode = (int)CreationReturnCodes.exceptionOccurred;
                            }
                            else
                            {

                                // A save failure maps to exceptionOccurred here, whereas the
                                // two-file reducers map it to destinationFileExceptionOccurred.
                                SaveStringToFile(reducedFileContent, outputFileName, out exHelp);
                                if (exHelp != null)
                                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                            }
                        }
                        else if (returnCode == (int)CreationReturnCodes.ok)
                        {
                            returnCode = (int)CreationReturnCodes.fileNotExisting;
                        }
                    }
                    else
                    {
                        returnCode = (int)CreationReturnCodes.mainNoLicense;
                    }
                }
                catch
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                }
            }


            return returnCode;

        }

        /// <summary>
        /// Combines an inquiry file (first input) and an offer file (second input) into a reduced
        /// offer file. Existence is checked first file first, then the second. Only the first
        /// file's license is consulted. Each file is typed and read on its own, with the same rules
        /// as GaebXmlToReducedXml.
        /// </summary>
        public int GaebXml83And84ToReducedX84(string inputFileName1, string inputFileName2, string outputFileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;


            if (!File.Exists(inputFileName1))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else if (!File.Exists(inputFileName2))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting2;
            }
            else
            {
                try
                {
                    var foundLicense = false;

                    if (LoadLicense(inputFileName1))
                    {
                        if (_activeLicenseKey.IsFeatureLicensed(FeatureCode.GaebXmlToReducedGaebXml))
                            foundLicense = true;
                    }

                    if (foundLicense)
                    {

                        var extension1 = Path.GetExtension(inputFileName1);


                        string fileContent1 = null;

                        // Both files are typed before either is read, so the second file's type is
                        // known even when the first fails.
                        var fileType1 = GAEB_XML_Handler.FileType(inputFileName1, out Exception ex);

                        string fileContent2 = null;
                        var extension2 = Path.GetExtension(inputFileName2);

                        var fileType2 = GAEB_XML_Handler.FileType(inputFileName2, out Exception ex2);

                        string reducedFileContent = null;

                        if (ex != null)
                        {
                            returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        }
                        else if (fileType1 != "unknown")
                        {
                            if (fileType1 == "GAEB90")
                            {
                                using (StreamReader sr = new StreamReader(inputFileName1,
                                           Encoding.GetEncoding("CP850")))
                                {
                                    fileContent1 = sr.ReadToEnd();
                                }
                            }
                            else if (fileType1 == "GAEB2000")
                            {
                                returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                            }
                            else if (fileType1 == "OTHERXML")
                            {

                            }
                            else if (fileType1 == "GAEBCSV")
                            {

                            }
                            else if (fileType1 == "GAEBXMLX31")
                            {
                                fileContent1 = GetStringFromXmlFile(inputFileName1, out ex);
                            }
                            else
                            {
                                fileContent1 = GetStringFromXmlFile(inputFileName1, out ex);
                            }
                        }

                        // The second file is checked even after the first one failed, so its error
                        // code can overwrite the first one's. Example: first file GAEB2000, second
                        // file FileType fails, result exceptionOccurred.
                        if (ex2 != null)
                        {
                            returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        }
                        else if (fileType2 != "unknown")
                        {
                            if (fileType2 == "GAEB90")
                            {
                                using (StreamReader sr = new StreamReader(inputFileName2,
                                           Encoding.GetEncoding("CP850")))
                                {
                                    fileContent2 = sr.ReadToEnd();
                                }
                            }
                            else if (fileType2 == "GAEB2000")
                            {
                                returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                            }
                            else if (fileType2 == "OTHERXML")
                            {

                            }
                            else if (fileType2 == "GAEBCSV")
                            {

                            }
                            else if (fileType2 == "GAEBXMLX31")
                            {
                                fileContent2 = GetStringFromXmlFile(inputFileName2, out ex2);
                            }
                            else
                            {
                                fileContent2 = GetStringFromXmlFile(inputFileName2, out ex2);
                            }
                        }

                        // The combiner runs only when both texts were read. Which text is missing
                        // decides which file-not-found code is returned.
                        if (fileContent1 != null && fileContent2 != null)
                        {
                            reducedFileContent =
                                MyDataHandler.C_GaebXml83And84ToReducedX84(fileContent1, fileContent2);


                            SaveStringToFile(reducedFileContent, outputFileName, out ex);
                            if (ex != null)
                                returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                        }
                        else if (returnCode == (int)CreationReturnCodes.ok)
                        {
                            // Reached only when no earlier code was set. A missing first text
                            // takes priority over a missing second one.
                            returnCode = fileContent1 == null
                                ? (int)CreationReturnCodes.fileNotExisting
                                : (int)CreationReturnCodes.fileNotExisting2;
                        }
                    }
                    else
                    {
                        returnCode = (int)CreationReturnCodes.mainNoLicense;
                    }
                }
                catch
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                }
            }

            return returnCode;
        }

        /// <summary>
        /// Combines an order file and a billing file into a reduced billing file. The checks match
        /// the other two-file reducer, but both files are read as XML without type detection.
        /// </summary>
        public int GaebXml86And31ToReducedX31(string inputFileName1, string inputFileName2, string outputFileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;


            if (!File.Exists(inputFileName1))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else if (!File.Exists(inputFileName2))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting2;
            }
            else
            {
                try
                {
                    var foundLicense = false;

                    if (LoadLicense(inputFileName1))
                    {
                        if (_activeLicenseKey.IsFeatureLicensed(FeatureCode.GaebXmlToReducedGaebXml))
                            foundLicense = true;
                    }

                    if (foundLicense)
                    {
                        // Both reads write into the same ex, so the check below sees only what the
                        // second read left there.
                        var fileContent1 = GetStringFromXmlFile(inputFileName1, out Exception ex);
                        var fileContent2 = GetStringFromXmlFile(inputFileName2, out ex);
                        string reducedFileContent = null;

                        if (ex != null)
                        {
                            returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        }
                        else
                        {
                            reducedFileContent =
                                MyDataHandler.C_GaebXml86And31ToReducedX31(fileContent1, fileContent2);


                            SaveStringToFile(reducedFileContent, outputFileName, out ex);
                            if (ex != null)
                                returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                        }
                    }
                    else
                    {
                        returnCode = (int)CreationReturnCodes.mainNoLicense;
                    }
                }
                catch
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                }
            }
            return returnCode;
        }

        /// <summary>
        /// Combines two order files into one reduced order file. Apart from the handler method
        /// called, it works the same way as GaebXml86And31ToReducedX31, including the shared
        /// exception variable.
        /// </summary>
        public int GaebXml86And86ToReducedX86(string inputFileName1, string inputFileName2, string outputFileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;

            if (!File.Exists(inputFileName1))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else if (!File.Exists(inputFileName2))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting2;
            }
            else
            {
                try
                {
                    var foundLicense = false;

                    if (LoadLicense(inputFileName1))
                    {
                        if (_activeLicenseKey.IsFeatureLicensed(FeatureCode.GaebXmlToReducedGaebXml))
                            foundLicense = true;
                    }

                    if (foundLicense)
                    {
                        var fileContent1 = GetStringFromXmlFile(inputFileName1, out Exception ex);
                        var fileContent2 = GetStringFromXmlFile(inputFileName2, out ex);
                        string reducedFileContent = null;

                        if (ex != null)
                        {
                            returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        }
                        else
                        {
                            reducedFileContent =
                                MyDataHandler.C_GaebXml86And86ToReducedX86(fileContent1, fileContent2);


                            SaveStringToFile(reducedFileContent, outputFileName, out ex);
                            if (ex != null)
                                returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                        }
                    }
                    else
                    {
                        returnCode = (int)CreationReturnCodes.mainNoLicense;
                    }
                }
                catch
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                }
            }

            return returnCode;

        }

        /// <summary>
        /// Loads one GAEB file into MyDataHandler, so that printing, export and statistics can use
        /// it afterwards. It reads the text in the same type-dependent way as the single-file
        /// reducer. Errors are written to standard error as well as returned.
        /// </summary>
        public int ReadOneFile(string inputFileName)
        {

            var returnCode = 0;


            if (!File.Exists(inputFileName))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else
            {
                try
                {
                    // The result is ignored, because loading does not require a license. A key
                    // that is accepted is still installed in the global copy protection.
                    LoadLicense(inputFileName);

                    var extension = Path.GetExtension(inputFileName);

                    string fileContent = null;

                    var fileType = GAEB_XML_Handler.FileType(inputFileName, out Exception exHelp);

                    if (exHelp != null)
                    {
                        returnCode = (int)CreationReturnCodes.exceptionOccurred;
                    }
                    else if (fileType != "unknown")
                    {
                        if (fileType == "GAEB90")
                        {
                            using (StreamReader sr = new StreamReader(inputFileName,
                                Encoding.GetEncoding("CP850")))
                            {
                                fileContent = sr.ReadToEnd();
                            }
                        }
                        else if (fileType == "GAEB2000")
                        {
                            returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                        }
                        else if (fileType == "OTHERXML")
                        {

                        }
                        else if (fileType == "GAEBCSV")
                        {

                        }
                        else if (fileType == "GAEBXMLX31")
                        {
                            fileContent = GetStringFromXmlFile(inputFileName, out exHelp);
                        }
                        else
                        {
                            fileContent = GetStringFromXmlFile(inputFileName, out exHelp);
                        }
                    }

                    if (fileContent != null)
                    {
                        // none means the content was not recognised as any GAEB exchange
                        // phase. This is reported as code 2.
                        if (MyDataHandler.C_ReadGaebXmlString(fileContent,
                            inputFileName) ==
                            InfoClass.GAEBType.none)
                        {
                            returnCode = (int)CreationReturnCodes.fileNotExisting;
                            Console.Error.WriteLine("Ladefehler");
                        }
                    }
                    else
                    {
                        // Every type that yields no text lands here and returns fileNotExisting,
                        // so a GAEB2000 input ends with this code and not the unsupported-format
                        // code set above.
                        returnCode = (int)CreationReturnCodes.fileNotExisting;
                        Console.Error.WriteLine("fileContent is null");
                    }

                    // A recorded exception overrides every code above, and its text is written to
                    // standard error.
                    if (exHelp != null)
                    {
                        returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        Console.Error.WriteLine(exHelp.ToString());
                    }

                    // Returns from inside the try block; the return after the catch is reached
                    // only on a missing file or a caught exception.
                    return returnCode;
                }
                catch (Exception ex)
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                    Console.Error.WriteLine(ex.ToString());
                }



            }

            return returnCode;
        }

        /// <summary>
        /// Loads a main file and an additional offer file into MyDataHandler. The main file is
        /// parsed first; the offer's statistics are then merged into the handler's load statistics.
        /// Both files are typed and read like in ReadOneFile, and errors are written to standard
        /// error.
        /// </summary>
        public int ReadTwoFiles(string inputFileName1, string inputFileName2)
        {
            var returnCode = 0;

            if (!File.Exists(inputFileName1))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting;
            }
            else if (!File.Exists(inputFileName2))
            {
                returnCode = (int)CreationReturnCodes.fileNotExisting2;
            }
            else
            {
                try
                {
                    // Only the main file's vendor block is searched for a license, and the result
                    // is ignored, as in ReadOneFile.
                    LoadLicense(inputFileName1);


                    var extension1 = Path.GetExtension(inputFileName1);

                    string fileContent1 = null;

                    var fileType1 = GAEB_XML_Handler.FileType(inputFileName1, out Exception exHelp);

                    string fileContent2 = null;
                    var extension2 = Path.GetExtension(inputFileName2);

                    var fileType2 = GAEB_XML_Handler.FileType(inputFileName2, out Exception ex2Help);

                    if (exHelp != null)
                    {
                        returnCode = (int)CreationReturnCodes.exceptionOccurred;
                    }
                    else if (fileType1 != "unknown")
                    {
                        if (fileType1 == "GAEB90")
                        {
                            using (StreamReader sr = new StreamReader(inputFileName1,
                                       Encoding.GetEncoding("CP850")))
                            {
                                fileContent1 = sr.ReadToEnd();
                            }
                        }
                        else if (fileType1 == "GAEB2000")
                        {
                            returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                        }
                        else if (fileType1 == "OTHERXML")
                        {

                        }
                        else if (fileType1 == "GAEBCSV")
                        {

                        }
                        else if (fileType1 == "GAEBXMLX31")
                        {
                            fileContent1 = GetStringFromXmlFile(inputFileName1, out exHelp);
                        }
                        else
                        {
                            fileContent1 = GetStringFromXmlFile(inputFileName1, out exHelp);
                        }
                    }

                    // A failure in typing or reading the second file is recorded even when the
                    // first file already failed.
                    if (ex2Help != null)
                    {
                        returnCode = (int)CreationReturnCodes.exceptionOccurred;
                    }
                    else if (fileType2 != "unknown")
                    {
                        if (fileType2 == "GAEB90")
                        {
                            using (StreamReader sr = new StreamReader(inputFileName2,
                                       Encoding.GetEncoding("CP850")))
                            {
                                fileContent2 = sr.ReadToEnd();
                            }
                        }
                        else if (fileType2 == "GAEB2000")
                        {
                            returnCode = (int)CreationReturnCodes.unsupportedFileFormatGaeb2000;
                        }
                        else if (fileType2 == "OTHERXML")
                        {

                        }
                        else if (fileType2 == "GAEBCSV")
                        {

                        }
                        else if (fileType2 == "GAEBXMLX31")
                        {
                            fileContent2 = GetStringFromXmlFile(inputFileName2, out ex2Help);
                        }
                        else
                        {
                            fileContent2 = GetStringFromXmlFile(inputFileName2, out ex2Help);
                        }
                    }

                    if (fileContent1 != null)
                    {
                        if (fileContent2 != null)
                        {
                            // The offer is loaded only after the main file was recognised, since
                            // the combined statistics start from the main file's load.
                            if (MyDataHandler.C_ReadGaebXmlString(fileContent1,
                                    inputFileName1) ==
                                InfoClass.GAEBType.none)
                            {
                                returnCode = (int)CreationReturnCodes.fileNotExisting;
                                Console.Error.WriteLine("Ladefehler");
                            }
                            else
                            {
                                ((FenveLin.LoadStatistics.tGaebLoadStatistics)MyDataHandler.GetLoadStatistics()).ClearQuoteStats();
                                // The quote part of the statistics is cleared first, so that only
                                // the statistics returned by loading the additional offer are
                                // added to it.
                                MyDataHandler.GetLoadStatistics().AddAllStats

                                    (MyDataHandler.C_LoadAdditionalOffer(fileContent2, inputFileName2));


                            }
                        }
                        else
                        {
                            returnCode = (int)CreationReturnCodes.fileNotExisting2;
                            Console.Error.WriteLine("fileContent2 is null");
                        }
                    }
                    else
                    {
                        returnCode = (int)CreationReturnCodes.fileNotExisting;
                        Console.Error.WriteLine("fileContent1 is null");
                    }

                    // Only the second file's exception is printed and turned into
                    // exceptionOccurred here. A read failure on the first file shows up as a null
                    // fileContent1 above.
                    if (ex2Help != null)
                    {
                        returnCode = (int)CreationReturnCodes.exceptionOccurred;
                        Console.Error.WriteLine(ex2Help.ToString());
                    }
                }
                catch (Exception ex)
                {
                    returnCode = (int)CreationReturnCodes.exceptionOccurred;
                    Console.Error.WriteLine(ex.ToString());
                }

            }

            return returnCode;
        }

        /// <summary>
        /// Writes the validation protocol from the handler's current statistics. The raw
        /// command-line names of both inputs are stored in the statistics before the XML text is
        /// generated, so the protocol carries the names as the user typed them. A statistics object
        /// of another type fails the cast and is reported as exceptionOccurred.
        /// </summary>
        public int SaveLoadStatistics(string fileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;

            try
            {
                ((FenveLin.LoadStatistics.tGaebLoadStatistics)MyDataHandler.GetLoadStatistics()).GaebData.FileInformationAward.FileName = _fileToOpen;
                ((FenveLin.LoadStatistics.tGaebLoadStatistics)MyDataHandler.GetLoadStatistics()).GaebData.FileInformationQuote.FileName =
                    ParserGlobals.Instance.AdditionalFileToOpen;

                var fileContent = MyDataHandler.NewLoadStatisticsFromGaebXmlToReducedXml();


                // A failed write is reported as a destination error, unlike failures while
                // building the text, which give exceptionOccurred.
                SaveStringToFile(fileContent, fileName, out Exception ExHelp);
                if (ExHelp != null)
                    returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
            }
            catch
            {
                returnCode = (int)CreationReturnCodes.exceptionOccurred;
            }


            return returnCode;
        }

        /// <summary>
        /// Builds an HTML file from a saved XML protocol. The HTML file goes in the same folder,
        /// with the same base name and the HtmlExtension of tGaebLoadStatistics. Example:
        /// C:\p\prot.xml becomes C:\p\prot plus that extension. A false result or any exception is
        /// reported as a destination error.
        /// </summary>
        public int SaveHtmlProtocol(string xmlFileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;

            try
            {
                FileInfo info = new FileInfo(xmlFileName);
                var dateinameHtml = Path.Combine(info.DirectoryName,
                    Path.GetFileNameWithoutExtension(info.Name) + FenveLin.LoadStatistics.tGaebLoadStatistics.HtmlExtension);

                if (!FenveLin.LoadStatistics.tGaebLoadStatistics.WriteHtmlFile(xmlFileName,
                        dateinameHtml))
                {
                    returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
                }
            }
            catch
            {
                returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
            }

            return returnCode;
        }

        /// <summary>
        /// Writes the older load-statistics format from the handler's current state, with the same
        /// error mapping as SaveLoadStatistics.
        /// </summary>
        public int SaveOldLoadStatistics(string fileName)
        {
            var returnCode = (int)CreationReturnCodes.ok;

            try
            {
                var fileContent = MyDataHandler.LoadStatisticsFromGaebXmlToReducedXml();


                SaveStringToFile(fileContent, fileName, out Exception ExHelp);
                if (ExHelp != null)
                    returnCode = (int)CreationReturnCodes.destinationFileExceptionOccurred;
            }
            catch
            {
                returnCode = (int)CreationReturnCodes.exceptionOccurred;
            }

            return returnCode;
        }


        /// <summary>
        /// Turns a command-line file name into a full path and, as a side effect, records that
        /// path's directory for ResolveOutputFileName. UNC paths and drive paths are returned
        /// unchanged; everything else is joined to the current directory. Null or one-character
        /// names give null, and then the recorded directory becomes null too.
        /// </summary>
        public static string ResolveInputFileName(string fileName)
        {
            string file = null;

            if ((fileName != null) && (fileName.Length > 1))
            {
                if (fileName.StartsWith(@"\\"))
                {
                    file = fileName;
                }
                else if (fileName[1] == ':')
                {
                    file = fileName;
                }
                else if (fileName.StartsWith(@".\"))
                {
                    // TrimStart removes the leading dot and keeps the backslash. Example: with
                    // current directory C:\w, ".\a.x86" becomes C:\w\a.x86.
                    file = Directory.GetCurrentDirectory() + fileName.TrimStart('.');
                }
                else if (fileName.StartsWith(@"..\"))
                {
                    // The ..\ segment is kept and not normalised. Example: "..\in.x86" with
                    // current directory C:\w gives C:\w\..\in.x86.
                    file = Path.Combine(Directory.GetCurrentDirectory(), fileName);
                }
                else
                {
                    file = Path.Combine(Directory.GetCurrentDirectory(), fileName);
                }
            }

            _inputFileDirectory = Path.GetDirectoryName(file);

            return file;
        }

        /// <summary>
        /// Folder of the most recently resolved input. It is shared static state that each
        /// ResolveInputFileName call overwrites, including calls for protocol and result names.
        /// </summary>
        private static string _inputFileDirectory;

        /// <summary>
        /// Same rules as ResolveInputFileName, except that a bare or relative name is placed in the
        /// last recorded input directory. If no input has been resolved, or the last one was null,
        /// Path.Combine receives null and throws ArgumentNullException.
        /// </summary>
        public static string ResolveOutputFileName(string fileName)
        {
            string file = null;

            if ((fileName != null) && (fileName.Length > 1))
            {
                if (fileName.StartsWith(@"\\"))
                {
                    file = fileName;
                }
                else if (fileName[1] == ':')
                {
                    file = fileName;
                }
                else if (fileName.StartsWith(@".\"))
                {
                    file = Directory.GetCurrentDirectory() + fileName.TrimStart('.');
                }
                else if (fileName.StartsWith(@"..\"))
                {
                    file = Path.Combine(Directory.GetCurrentDirectory(), fileName);
                }
                else
                {
                    file = Path.Combine(_inputFileDirectory, fileName);
                }
            }

            return file;
        }



        /// <summary>
        /// Result of checking a single key string. LoadLicense treats every value except valid as
        /// "no license from this source".
        /// </summary>
        public enum LicenseStatus
        {
            unknown,
            valid,
            invalid,
            timeLimitFailed,
            versionCheckFailed
        }
        /// <summary>
        /// Prints the German help text. The version shown is taken from the assembly that defines
        /// GaebXmlData.tgGAEBInfo. The text also lists the numbered exit codes.
        /// </summary>
        public static void Usage()
        {
            var VersionInfo = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version.ToString();

            Console.WriteLine("\r\nwingaeb console " + VersionInfo);
            Console.WriteLine("");
            Console.WriteLine("Aufruf:");
            Console.WriteLine
                (@"wingaebConsole [LV-Datei] ([-a Datei2]) [-x/--reduce8x ReducedLV|-4/--reduce8384 Reduced.x84|-1/--reduce8631 Reduced.x31|-6/--reduce8686 Reduced.x86] [-v/--validate Protokoll.xml] [-h] [-l/--loadstat LoadStaistics.xml] [-k Lizenz] [Optionen]");
            Console.WriteLine("");
            Console.WriteLine("[LV-Datei] ist die zu verarbeitende GAEB-Datei. Je nach Funktion kann es sich um die Datenaustauschphase DA81,82,83,85 oder 86 handeln");
            Console.WriteLine("[Datei2] ist ggf. eine zweite GAEB-Datei, die in Zusammenhang mit [LV-Datei] verarbeitet werden soll. Je nach Funktion kann es sich um ein Angebot (DA84), eine Abrechnung (X31) oder einen zweiten Auftrag (x86) handeln.");
            Console.WriteLine("");
            Console.WriteLine("Funktionen:");
            Console.WriteLine(@"<wingaebConsole [LV-Datei] -v [Protokoll.xml] [-h] -k Lizenz");
            Console.WriteLine(@"lädt [LV-Datei] und erzeugt ein Validierungsprotokoll des LVs, mit -h optional auch als HTML");
            Console.WriteLine("");
            Console.WriteLine(@"<wingaebConsole [LV-Datei] -x/--reduce8x [Reduced.x8x]> ");
            Console.WriteLine(@"lädt [LV-Datei] (DA81,82,83,85 oder 86) und erzeugt daraus mit Hilfe der Funktion ""GaebXmlToReducedXml"" [Reduced.x8x] in ""reduziertem GAEB XML""");
            Console.WriteLine("");
            Console.WriteLine(@"<wingaebConsole [Anfrage] -a [Angebot] -4/--reduce8384 [Reduced.x84]> ");
            Console.WriteLine(@"lädt [Anfrage] (DA83) und [Angebot] (DA84) und erzeugt daraus mit Hilfe der Funktion ""GaebXml83And84ToReducedx84"" [Reduced.x84]");
            Console.WriteLine("");
            Console.WriteLine(@"<wingaebConsole [Auftrag.x86] -a [Abrechnung.x31] -1/--reduce8631 [Reduced.x31]> ");
            Console.WriteLine(@"lädt [Auftrag.x86] und [Abrechnung.x31] und erzeugt daraus mit Hilfe der Funktion ""GaebXml86And31ToReducedX31"" [Reduced.x31]");
            Console.WriteLine("");
            Console.WriteLine(@"<wingaebConsole [Auftrag.x86] -a [Auftrag2.x86] -6/--reduce8686 [Reduced.x86]> ");
            Console.WriteLine(@"lädt [Auftrag.x86] und [Auftrag2.x86] und erzeugt daraus mit Hilfe der Funktion ""GaebXml86And86ToReducedx86"" [Reduced.x86]");
            Console.WriteLine("");
            Console.WriteLine("mögliche Optionen:");
            Console.WriteLine(@"-v/--validate [Protokoll.xml] kann alleine oder in Kombination mit einer der ""reduce""-Funktionen verwendet werden und erzeugt ein Validierungsprotokoll");
            Console.WriteLine(@"-h (HTML): in Kombination mit -v/--validate wird [Protokoll.xml] zusätzlich in HTML aufbereitet und im gleichen Verzeichnis abgelegt.");
            Console.WriteLine(@"-l/--loadstat [LoadStatistics.xml] kann in Kombination mit allen ""reduce""-Funktionen verwendet werden und erzeugt ein GetLoadStatistics() Protokoll");
            Console.WriteLine(@"-k Lizenz: für die Ausführung wird <Lizenz> als Lizenzschlüssel verwendet");
            Console.WriteLine(@"-p [name] Druckt die Datei als PDF: Ausgabename der PDF-Datei");
            Console.WriteLine("-2 [name] Name des PDF Druckers (Microsoft Print to PDF)");
            Console.WriteLine(@"-? zeigt diesen Hilfetext");
            Console.WriteLine("");
            Console.WriteLine(@"Die folgenden Returncodes (%ERRORLEVEL%) sind möglich:");
            Console.WriteLine(@"0 = Ok");
            Console.WriteLine(@"1 = Exception (Programmabbruch)");
            Console.WriteLine(@"2 = [LV-Datei] existiert nicht oder kann nicht geöffnet werden");
            Console.WriteLine(@"3 = [Datei2] existiert nicht oder kann nicht geöffnet werden");
            Console.WriteLine(@"4 = Problem beim Schreiben der Protokolldatei / Zieldatei");
            Console.WriteLine(@"5 = Lizenzproblem (keine oder keine ausreichende Lizenz vorhanden)");
            Console.WriteLine(@"6 = Falscher Aufruf (ungültige Parameterkonstellation)");
            Console.WriteLine(@"7 = Nicht unterstütztes Dateiformat GAEB 2000");
            Console.WriteLine("");

        }
        #endregion Arguments


        #region Save to a File
        /// <summary>
        /// Creates or overwrites fileName and writes fileContent followed by a line break; a null
        /// content gives a file holding only the line break. Callers check the out exception, which
        /// is null only when the write succeeded, and the bool is true in exactly that case.
        /// </summary>
        public bool SaveStringToFile(string fileContent, string fileName, out Exception exception)
        {
            var returnCode = false;

            exception = null;
            try
            {
                FileInfo mySaveFile = new FileInfo(fileName);
                StreamWriter sw = mySaveFile.CreateText();
                sw.WriteLine(fileContent);
                sw.Close();

                returnCode = true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }


            return returnCode;
        }

        /// <summary>
        /// Copies inputStream into a new or overwritten file in 32 KB chunks until Read returns 0,
        /// then closes both streams. The caller must not use inputStream afterwards. A failure is
        /// reported through the out exception and a false result.
        /// </summary>
        public bool SaveStreamToFile(Stream inputStream, string fileName, out Exception exception)
        {
            var returnCode = false;

            exception = null;

            try
            {
                FileInfo mySaveFile = new FileInfo(fileName);
                FileStream fileStream = mySaveFile.Create();

                byte[] buffer = new byte[32768];
                int read;
                while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fileStream.Write(buffer, 0, read);
                }

                fileStream.Close();
                inputStream.Close();
                returnCode = true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return returnCode;
        }


        #endregion Save to a File

        #region Handling of Gaeb-Files

        /// <summary>
        /// Reads an XML file as text in two passes. The first pass opens the file with
        /// XmlTextReader and moves to the root element, which gives the reader the encoding
        /// declared in the XML. The second pass reopens the file and decodes all of it with that
        /// encoding. Any exception in either pass is returned through the out parameter together
        /// with a null result.
        /// </summary>
        public string GetStringFromXmlFile(string fileName, out Exception exception)
        {
            exception = null;


            string result = null;

            Encoding encoding = Encoding.UTF8;

            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    XmlTextReader myReader = new XmlTextReader(fileStream);
                    // With no resolver, references to external DTDs or entities are not fetched
                    // while the reader looks for the content.
                    myReader.XmlResolver = null;

                    myReader.MoveToContent();
                    encoding = myReader.Encoding;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                return result;
            }


            try
            {
                using (FileStream Filestream = new FileStream(fileName,
                            FileMode.Open, FileAccess.Read))
                {
                    StreamReader reader = new StreamReader(Filestream, encoding);

                    result = reader.ReadToEnd();
                    reader.Close();
                    // Trailing NUL characters are removed, so that padding at the end of the file
                    // does not reach the GAEB parser.
                    result = result.TrimEnd('\0');

                }

            }
            catch (Exception ex)
            {
                exception = ex;
                return result;
            }

            return result;
        }


        /// <summary>
        /// Tries the license stored in the file's vendor block first, then the -k key, and stops at
        /// the first one that is valid. Example: an expired key in the vendor block plus a valid -k
        /// key means the -k key is used. A rejected key leaves _activeLicenseKey as it was before
        /// the call.
        /// </summary>
        public bool LoadLicense(string fileName)
        {
            var result = false;

            var license1Content = MyDataHandler.GetLicenseFromVendorBlock(fileName);

            if (!string.IsNullOrEmpty(license1Content))
            {
                result = LoadLicenseString(license1Content)
                         == LicenseStatus.valid;

            }

            if (!result)
            {
                if (!string.IsNullOrEmpty(CommandLineLicense))
                {
                    CommandLineLicense = CommandLineLicense.TrimEnd('\r', '\n');

                    result = LoadLicenseString(CommandLineLicense)
                             == LicenseStatus.valid;
                }
            }

            if (result)
            {
                // The accepted key is also installed in the global copy protection, where code
                // outside this class can check it.
                ParserGlobals.Instance.GlobalCopyProtection.CurrentKey = _activeLicenseKey;
            }

            return result;
        }

        /// <summary>
        /// Checks a key string in order: structural validity, then time limit, then version. When
        /// both the time and the version checks fail, timeLimitFailed is reported because it is
        /// tested first. Only a valid result replaces _activeLicenseKey.
        /// </summary>
        public LicenseStatus LoadLicenseString(string license)
        {
            LicenseKey helpLicenseKey1 =
                new LicenseKey(license, true);

            LicenseStatus licenseStatus = LicenseStatus.unknown;

            if (helpLicenseKey1.ValidLicense)
            {
                if (helpLicenseKey1.TimeLimitCheck() && helpLicenseKey1.VersionCheck())
                {
                    _activeLicenseKey = helpLicenseKey1;
                    licenseStatus = LicenseStatus.valid;
                }
                else if (!helpLicenseKey1.TimeLimitCheck())
                {
                    licenseStatus = LicenseStatus.timeLimitFailed;
                }
                else if (!helpLicenseKey1.VersionCheck())
                {
                    licenseStatus = LicenseStatus.versionCheckFailed;
                }
            }
            else
            {
                licenseStatus = LicenseStatus.invalid;
            }

            return licenseStatus;
        }


        #endregion Handling of Gaeb-Files


        /// <summary>
        /// Shortens a path for display to the root, then "...\", then the tail of the path cut at a
        /// directory boundary. Example: "C:\aaa\bbb\ccc\file.txt" with maxChars 10 takes the last
        /// 10 characters "c\file.txt", drops everything up to its first backslash, and returns
        /// "C:\...\file.txt". The result can be longer than maxChars, and values of maxChars below
        /// 6 are rejected.
        /// </summary>
        public static string GetShortPathString(string path, int maxChars)
        {
            if (maxChars < 6)
                throw new ArgumentException("maxChars too low");

            if (path == null)
                throw new ArgumentException("path shall not be null");

            var result = "";
            if (path.Length <= maxChars)
            {
                result = path;
            }
            else
            {
                DirectoryInfo info = new DirectoryInfo(path);

                result += info.Root.Name + "...\\";

                var test = path.Substring(path.Length - maxChars);

                // When the tail holds no backslash, IndexOf returns -1 and index becomes 0, so the
                // whole tail is kept as it is.
                var index = test.IndexOf("\\") + 1;
                if (index == 0)
                    result += test;
                else
                {
                    result += test.Substring(index);
                }
            }
            return result;
        }
    }
}
