/*
 * Opens a zipped model container and reads the link data inside it. It stores the archive path,
 * derives a sibling extraction folder, unpacks the archive there and lists the unpacked files. It
 * then reads MultiModel.xml for the link, bill-of-quantities and building-model entries, and reads
 * the link file for the first entry of each kind. OpenBimFile drives the private steps in that
 * order, and each step writes handler properties that the next one reads, such as BimFilePath for
 * extraction and FilesFromMmcXml for choosing files. The outcome is a bool plus an ErrorMessage
 * out value, and the parsed link data is left in HandlerForLinkFile.
 */
using LinkModel;
using MMContainer;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BimBase
{
    public class BimFileHandler
    {
        #region Props

        /// <summary>
        /// Set by OpenBimFile as soon as the given file exists, before any unpacking, so it stays
        /// set even when a later step fails.
        /// </summary>
        public string BimFilePath { get; set; }
        public string BimFileName { get; set; }
        public string BimFileNameWoExtension { get; set; }
        public string BimFileDirectory { get; set; }
        /// <summary>
        /// Folder named after the archive without its extension, inside the archive's own folder;
        /// for C:\data\house.zip it is C:\data\house.
        /// </summary>
        public string BimExtractionDirectory { get; set; }

        /// <summary>
        /// Starts as "Links.xml" on each open and is replaced by the first link entry of
        /// MultiModel.xml when that file yields link entries.
        /// </summary>
        public string LinkFileName { get; set; }
        public string MultiModelFileName { get; set; }

        /// <summary>
        /// Full paths of the top-level files in the extraction folder; the IFC and GAEB lists hold
        /// the subsets found by file pattern.
        /// </summary>
        public List<string> ZipContainedFiles { get; set; }
        public List<string> ZipContainedIfcFiles { get; set; }
        public List<string> ZipContainedGAEBFiles { get; set; }
        /// <summary>
        /// Created by ReadLinkFile for the chosen pair of ids; keeps its previous value when an
        /// open ends before the link file is read.
        /// </summary>
        public LinkFileHandler HandlerForLinkFile { get; set; }

        /// <summary>
        /// Set only when MultiModel.xml yields at least one link entry.
        /// </summary>
        public MultiModelFileContainedFileDescriptions FilesFromMmcXml { get; set; }


        #endregion
        //Select properties
        public MultiModelFileDescription SelectedIfcFile { get; set; }

        /// <summary>
        /// Together with SelectedIfcFile, holds the first entry of its kind from MultiModel.xml;
        /// the Id values of both are the tags that pick which sides of each link are read.
        /// </summary>
        public MultiModelFileDescription SelectedGaebFile { get; set; }

        public BimFileHandler()
        {
            ZipContainedFiles = new List<string>();
            ZipContainedIfcFiles = new List<string>();
            ZipContainedGAEBFiles = new List<string>();
        }

        /// <summary>
        /// True whenever a path has been stored, which happens for any existing file even if
        /// unpacking or reading failed afterwards.
        /// </summary>
        public Boolean BimFileIsOpen
        {
            get
            {
                return !String.IsNullOrWhiteSpace(this.BimFilePath);
            }
        }

        /// <summary>
        /// Returns true only when both ids are set and the link file lies inside the extraction
        /// folder and was handed to the link reader. Each step overwrites errorMessage, so the
        /// caller receives the message of the last step that wrote one, or null.
        /// </summary>
        public bool OpenBimFile(string filePath, out ErrorMessage errorMessage)
        {
            var result = false;
            errorMessage = null;
            // Reset first so that a name from an earlier open is not reused when MultiModel.xml
            // yields no link entry.
            LinkFileName = "Links.xml";

            if (File.Exists(filePath))
            {

                // BimFilePath und die davon abgeleiteten Dateinamen vorberechnen
                BimFilePath = filePath;
                BimFileName = Path.GetFileName(filePath);
                BimFileNameWoExtension = Path.GetFileNameWithoutExtension(filePath);
                BimFileDirectory = Path.GetDirectoryName(filePath);
                // All derived names are set before the try block, so they stay set even if
                // extraction throws.
                BimExtractionDirectory = Path.Combine(BimFileDirectory, this.BimFileNameWoExtension);
                

                try
                {
                    // Zero means the folder still holds no top-level files after extraction, which
                    // is reported below as an empty extraction folder.
                    int extractedItems = ExtractAllFiles(BimExtractionDirectory);
                    if (extractedItems > 0)
                    {
                        // The file count gates link reading further down; the error message from
                        // this step is replaced by the next call's.
                        var numFilesInExtractPath = FillFileNames(BimExtractionDirectory, out errorMessage) ;
                        // A positive count means at least one link entry was found, so
                        // FilesFromMmcXml and its lists exist; the lists keep the order of
                        // MultiModel.xml, so the earliest listed entry of each kind is chosen.
                        if (ReadMultiModelFile(BimExtractionDirectory, out errorMessage) > 0)
                        {
                            // Linkdatei nehmen wenn vorhanden
                            //erste Ifc nehmen  (enumerable - first)
                            //erste gaeb nehmen (enumerable - first)
                            LinkFileName = FilesFromMmcXml?.LinkFiles.First();
                            SelectedGaebFile = FilesFromMmcXml?.BoQFiles?.First();
                            SelectedIfcFile = FilesFromMmcXml?.BuildingModelFiles?.First();
                        }

                        // When MultiModel.xml gave no link entry, LinkFileName is still
                        // "Links.xml" from above, but the two selections are not updated in that
                        // case.
                        if (numFilesInExtractPath > 0 && !string.IsNullOrWhiteSpace(LinkFileName))
                        {
                            var gaebLinkTag = SelectedGaebFile?.Id;
                            var ifcLinkTag = SelectedIfcFile?.Id;

                            // Both ids are needed because the link reader pairs entries by these
                            // two tags; if either is missing, the method returns false without
                            // adding an error message of its own.
                            if (!string.IsNullOrEmpty(gaebLinkTag) && !string.IsNullOrEmpty(ifcLinkTag))
                            {
                                var linkFilePath = System.IO.Path.Combine(BimExtractionDirectory, LinkFileName);
                                // The link name comes from MultiModel.xml, so a value such as
                                // ..\other.xml would resolve outside the folder; only a path
                                // inside the extraction folder is read.
                                if (IsInsideDirectory(BimExtractionDirectory, linkFilePath))
                                {
                                    ReadLinkFile(linkFilePath, gaebLinkTag, ifcLinkTag, out errorMessage);
                                    // result becomes true whatever count ReadLinkFile returns;
                                    // problems inside the link file show only through
                                    // errorMessage.
                                    result = true;
                                }
                                else
                                {
                                    var msg = string.Format(CultureInfo.CurrentCulture, "Die Link Datei '{0}' liegt nicht im Extraktionsverzeichnis '{1}'.", LinkFileName, BimExtractionDirectory);
                                    errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
                                }
                            }
                        }
                    }
                    else
                    {
                        var msg = string.Format(CultureInfo.CurrentCulture, "Keine Dateien im Extraktionsverzeichnis '{0}' gefunden.", BimExtractionDirectory);
                        errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                var msg = string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath);
                errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
            }
            return result;
        }

        /// <summary>
        /// Both paths are made absolute and compared as a prefix that includes a trailing
        /// separator. For base C:\x\ex, C:\x\ex\Links.xml passes, while C:\x\ex2\Links.xml fails,
        /// which a bare prefix test would accept. Letter case is ignored.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            var fullBase = Path.GetFullPath(baseDirectory);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unpacks only when the target folder is missing or has no top-level files; a folder from
        /// an earlier open that has files is reused as it is, without comparing it to the archive.
        /// Returns the number of top-level files afterwards; subfolders are not counted.
        /// </summary>
        private int ExtractAllFiles(string targetPath)
        {
            if (!Directory.Exists(targetPath) || Directory.GetFiles(targetPath).Length == 0)
            {
                Directory.CreateDirectory(targetPath);
                ZipFile.ExtractToDirectory(this.BimFilePath, targetPath);
            }
            return Directory.GetFiles(targetPath).Length;
        }

        /// <summary>
        /// Records the top-level files and their IFC and GAEB subsets and returns the total count;
        /// on zero it sets an error message and leaves the lists unchanged.
        /// </summary>
        private int FillFileNames(string targetPath, out ErrorMessage errorMessage)
        {
            var files = Directory.GetFiles(targetPath);
            var numOfFiles = files.Length;

            errorMessage = null;
            if (numOfFiles > 0)
            {
                this.ZipContainedFiles = files.ToList<string>();

                var ifcFiles = Directory.GetFiles(targetPath, "*.ifc");
                // A list is replaced only when matches exist, so with no matches it keeps what it
                // held before, which is an empty list on a new handler.
                if (ifcFiles.Length != 0) this.ZipContainedIfcFiles = ifcFiles.ToList<string>();

                // The pattern matches any extension that begins with x8, such as .x83 or .x86.
                var gaebFiles = Directory.GetFiles(targetPath, "*.x8*");
                if (gaebFiles.Length != 0) this.ZipContainedGAEBFiles = gaebFiles.ToList<string>();
            }
            else
            {
                var msg = string.Format(CultureInfo.CurrentCulture, "Keine Dateien im Extraktionsverzeichnis '{0}' gefunden.", targetPath);
                errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
            }
            return numOfFiles;
        }

        //Set MultimodelFileName
        private int ReadMultiModelFile(string targetPath, out ErrorMessage errorMessage)
        {
            // The returned count is the number of link entries that FillFileDescriptions found,
            // not the number of application models. A MultiModel.xml with models but no link entry
            // therefore returns 0 and is reported as having no processable content.
            var numOfApplications = 0;
            errorMessage = null;

            MultiModelFileName = "MultiModel.xml";
            var multiFileName = Path.Combine(targetPath, MultiModelFileName);

            if (File.Exists(multiFileName))
            {
                // LoadFromFile can return true with a null model when the root element is not
                // MultiModel; the ?. and ?? 0 below turn that into a count of 0.
                if (MultiModel_Type.LoadFromFile(multiFileName, out MultiModel_Type mmModel, out Exception e))
                {
                    if (e == null)
                    {
                        numOfApplications = mmModel?.FillFileDescriptions() ?? 0;
                        if (numOfApplications > 0)
                        {

                            FilesFromMmcXml = mmModel?.FileDescriptions;
                        }
                        else
                        {
                            var msg = string.Format(CultureInfo.CurrentCulture, "Die Link Datei \"MultiModel.xml\"im Extraktionsverzeichnis '{0}' enthält keine verarbeitbaren Inhalte.", targetPath);
                            errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
                        }
                    }
                    else
                    {
                        var msg = string.Format(CultureInfo.CurrentCulture, "Exception '{0}' beim Verarbeiten von Datei {1}.", e.ToString(), targetPath);
                        errorMessage = new ErrorMessage(msg, "Fehler beim Lesen der Datei");
                    }
                }
                else
                {
                    var msg = string.Format(CultureInfo.CurrentCulture, "Die Link Datei \"MultiModel.xml\"im Extraktionsverzeichnis '{0}' konnte nicht gelesen werden.", targetPath);
                    errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
                }
            }
            else
            {
                var msg = string.Format(CultureInfo.CurrentCulture, "Keine Link Datei \"MultiModel.xml\"im Extraktionsverzeichnis '{0}' gefunden.", targetPath);
                errorMessage = new ErrorMessage(msg, "Fehler beim Öffnen der Datei");
            }

            return numOfApplications;
        }

        /// <summary>
        /// Builds a new LinkFileHandler for the two tags and the full link path, stores it in
        /// HandlerForLinkFile and returns whatever its ReadLinkFile reports.
        /// </summary>
        private int ReadLinkFile(string linkFilePath, string gaebLinkTag, string ifcLinkTag, out ErrorMessage errorMessage)
        {
            this.HandlerForLinkFile = new LinkFileHandler {
                GaebLinkTag = gaebLinkTag,
                IfcLinkTag = ifcLinkTag,
                LinkFileName = linkFilePath
            };

            return this.HandlerForLinkFile.ReadLinkFile(out errorMessage);
        }
    }
}
