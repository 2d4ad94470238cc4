/*
 * Collects the results of a GAEB load in two forms. The first is plain lists of fatal errors,
 * errors, warnings and key/value info, which ToString writes as a small XML document built by
 * hand. The second is the structured report inherited from tGaebLoadStatistics. AddRange and
 * AddAllStats merge the results of another load into this object. EnrichLoadStatisticsWithData
 * copies file, currency, totals and lot data from the parsed tgGAEB and the handler into GaebData,
 * and sets the licensee and protocol variant. SaveToFile converts the object to its base type,
 * serializes it and can add an HTML copy through XSLT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace FenveLin.LoadStatistics
{
    /// <summary>
    /// The ProgId is the name COM clients use to create the class, and COM creation goes through
    /// the public parameterless constructor.
    /// </summary>
    [ProgId("WinGAEB.LoadStatistics")]
    public class LoadStatistics : tGaebLoadStatistics
    {
        /// <summary>
        /// One shared instance, created when the type is initialized and returned by GetDummy.
        /// Every caller gets the same object, so anything added to it is seen by all of them.
        /// Building it runs the base constructor, which reads ParserGlobals.Instance, so that must
        /// be usable the first time this type is touched.
        /// </summary>
        private static LoadStatistics _dummy = new LoadStatistics();

        public string Last_file_loaded { get; set; }

        public int Positions_loaded { get; set; }

        public DialogWantedEnum DialogWanted { get; set; }

        public enum DialogWantedEnum
        {
            None,
            /// <summary>
            /// Angebotsvergleich Anbieter
            /// </summary>
            Large,
            /// <summary>
            /// Angebotsvergleich Anbieter
            /// </summary>
            medium,
            /// <summary>
            /// Leistungsverzeichnis beantworten
            /// </summary>
            Small,
            /// <summary>
            /// aktuell nicht unterstützter Dialog
            /// </summary>
            Smaller
        }

        /// <summary>
        /// The base constructor runs first and creates the structured report parts. This body then
        /// starts the plain lists empty, so the Has and Add methods find a list on a fresh object.
        /// </summary>
        public LoadStatistics()
            : base()
        {
            Last_file_loaded = string.Empty;
            Positions_loaded = 0;
            this.DialogWanted = DialogWantedEnum.None;

            this.FatalErrors = new List<StringWithMetadata>();
            this.Errors = new List<string>();
            this.Warnings = new List<string>();
            this.Info = new List<KeyValuePair<string, string>>();
        }

        public static LoadStatistics GetDummy()
        {
            return _dummy;
        }

        /// <summary>
        /// FatalErrors and Errors have public setters, unlike Warnings and Info. The Has and Add
        /// methods assume that any list assigned here is not null.
        /// </summary>
        public List<StringWithMetadata> FatalErrors { get; set; }

        public List<string> Errors { get; set; }

        public List<string> Warnings { get; private set; }

        public List<KeyValuePair<String, String>> Info { get; private set; }


        /// <summary>
        /// Each Has method only checks the count of its list. The section writers use them to
        /// choose between a self-closing empty element and a filled one.
        /// </summary>
        public bool HasFatalErrors()
        {
            return this.FatalErrors.Count > 0;
        }

        public bool HasErrors()
        {
            return this.Errors.Count > 0;
        }

        public bool HasWarnings()
        {
            return this.Warnings.Count > 0;
        }

        public bool HasInfo()
        {
            return this.Info.Count > 0;
        }

        /// <summary>
        /// The optional link is kept as the entry's Metadata. AllErrorsToString writes only Value,
        /// so the link does not appear in that XML.
        /// </summary>
        public void AddFatalError(string error, string linkToVisit = null)
        {
            this.FatalErrors.Add(new StringWithMetadata(error, linkToVisit));
        }

        /// <summary>
        /// Inserting at index 0 puts this message ahead of all earlier fatal errors, so it is the
        /// first one written.
        /// </summary>
        public void AddFatalErrorOnTop(string error)
        {
            this.FatalErrors.Insert(0, new StringWithMetadata(error, null));
        }

        public void AddError(string error)
        {
            this.Errors.Add(error);
        }

        public void AddWarning(string warning)
        {
            this.Warnings.Add(warning);
        }

        /// <summary>
        /// Adds the warning only when no equal string is present yet, and returns true when it was
        /// added. Find returns null when nothing matches, which is the test used here. Example:
        /// adding "x" twice returns true, then false, and leaves one entry.
        /// </summary>
        public bool AddWarningOnce(string warning)
        {
            bool res = false;
            if (Warnings.Find((toFind) => (toFind == warning)) == null)
            {
                Warnings.Add(warning);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Puts the warning ahead of all existing warnings, despite the parameter name.
        /// </summary>
        public void AddWarningOnTop(string error)
        {
            this.Warnings.Insert(0, error);
        }

        public void AddInfo(string subject, string message)
        {
            this.Info.Add(new KeyValuePair<string, string>(subject, message));
        }

        /// <summary>
        /// Appends the other object's plain lists and its award message lists after the existing
        /// entries, keeping their order and not removing duplicates. Quote messages, GaebData,
        /// counters, file name and position count are not merged here.
        /// </summary>
        public void AddRange(LoadStatistics stats)
        {
            this.FatalErrors.AddRange(stats.FatalErrors);
            this.Errors.AddRange(stats.Errors);
            this.Warnings.AddRange(stats.Warnings);
            this.Info.AddRange(stats.Info);

            this.MessagesAward.Errors.AddRange(stats.MessagesAward.Errors);
            this.MessagesAward.Warnings.AddRange(stats.MessagesAward.Warnings);
            this.MessagesAward.Information.AddRange(stats.MessagesAward.Information);
        }

        /// <summary>
        /// kopiert alle Statustiken, Vaiablen und LeistungsverzeichnisDaten mit
        /// ExternalLoadStatistics müssen dann nur die gelesenen Positionen aufsummert werden, der Rest erfolgt über die Methode
        /// </summary>
        /// <param name="stats"></param>
        public void AddAllStats(LoadStatistics stats)
        {
            // Quote-side data is taken first. GaebData.AddQuoteStats replaces this object's quote
            // file information and both totals with references to the source's objects, so later
            // changes through either object show in both.
            AddQuoteStats(stats);
            AddRange(stats);

            // Both values are replaced by the source's values, so a source with an empty name or
            // zero positions overwrites what was here.
            this.Last_file_loaded = stats.Last_file_loaded;
            this.Positions_loaded = stats.Positions_loaded;
        }

        /// <summary>
        /// Builds a separate XML document by hand from the plain lists only, with the program name
        /// and version as root attributes. The serialized base report is not part of it.
        /// </summary>
        public override string ToString()
        {
            String program = GaebXmlData.tgGAEBInfo.OwnProgramName;
            String version = ParserGlobals.Instance.VersionStringLong;


            StringBuilder result = new StringBuilder();

            result.Append("<?xml version=\"1.0\"?>\r\n");
            result.Append("<LoadStatistics ");
            result.Append("Program=\"" + program + "\" ");
            result.Append("Version=\"" + version + "\"");
            result.Append(">\r\n");

            result.Append(AllErrorsToString());
            result.Append(this.WarningsToString());
            result.Append(this.InfoToString());

            result.Append("</LoadStatistics>");

            return result.ToString();
        }

        /// <summary>
        /// Fatal errors and plain errors share one Errors element, fatal ones first, and with
        /// neither present the section becomes a self-closing element. Example: fatal error "A"
        /// plus error "B" give two string elements, A then B.
        /// </summary>
        public string AllErrorsToString()
        {
            string result = null;
            if (!this.HasFatalErrors() && !this.HasErrors())
            {
                result = "\t<Errors />\r\n";
            }
            else
            {
                result = "\t<Errors>\r\n";
                if (this.HasFatalErrors())
                {
                    foreach (StringWithMetadata error in this.FatalErrors)
                    {
                        // HtmlEncode escapes &, <, > and quotes, so message text cannot break the
                        // element, for example "a<b" becomes "a&lt;b".
                        result += "\t\t<string>" + WebUtility.HtmlEncode(error.Value) + "</string>\r\n";
                    }
                }
                if (this.HasErrors())
                {
                    foreach (string error in this.Errors)
                    {
                        result += "\t\t<string>" + WebUtility.HtmlEncode(error) + "</string>\r\n";
                    }
                }
                result += "\t</Errors>\r\n";
            }
            return result;
        }

        /// <summary>
        /// Same shape as the error section: a self-closing Warnings element when the list is empty,
        /// otherwise one encoded string element per warning in list order.
        /// </summary>
        public string WarningsToString()
        {
            string result = null;
            if (!this.HasWarnings())
            {
                result = "\t<Warnings />\r\n";
            }
            else
            {
                result = "\t<Warnings>\r\n";
                foreach (string warning in this.Warnings)
                {
                    result += "\t\t<string>" + WebUtility.HtmlEncode(warning) + "</string>\r\n";
                }
                result += "\t</Warnings>\r\n";
            }
            return result;
        }

        /// <summary>
        /// Each pair becomes a KeyValuePairOfStringString element with encoded Key and Value
        /// children. Repeated subjects are written once per entry, in insertion order.
        /// </summary>
        public string InfoToString()
        {
            string Result = null;
            if (!this.HasInfo())
            {
                Result = "\t<Info />\r\n";
            }
            else
            {
                Result = "\t<Info>\r\n";
                foreach (KeyValuePair<string, string> entry in this.Info)
                {
                    Result += "\t\t<KeyValuePairOfStringString>\r\n";
                    Result += "\t\t\t<Key>" + WebUtility.HtmlEncode(entry.Key) + "</Key>\r\n";
                    Result += "\t\t\t<Value>" + WebUtility.HtmlEncode(entry.Value) + "</Value>\r\n";
                    Result += "\t\t</KeyValuePairOfStringString>\r\n";
                }
                Result += "\t</Info>\r\n";
            }
            return Result;
        }

        /// <summary>
        /// nur für die Lesbarkeit für COM in VB 6
        /// </summary>
        /// <param name="myThis"></param>
        /// <returns></returns>
        public static tGaebLoadStatistics AsGaebLoadStatistics(LoadStatistics myThis)
        {
            // Builds a new base-type object through the copy constructor. SaveToFile needs it
            // because an XmlSerializer made for tGaebLoadStatistics rejects an instance of a
            // derived class it was not told about. The copy holds only base members, so the plain
            // lists are not part of the serialized file.
            return new tGaebLoadStatistics(myThis);
        }

        /// <summary>
        /// wird ganz am Ende aufgerufen, nachdem alle Verarbeitungen inkl der FormatErrors und Watnings fertig sind
        /// </summary>
        /// <param name="myGAEB"></param>
        /// <param name="xmlHandler"></param>
        public void EnrichLoadStatisticsWithData(GaebXmlData.tgGAEB myGAEB, GAEB_XML_Handler xmlHandler)
        {
            // Set once the award BoQ info is found. If it stays false, the block after the main
            // branch records a fatal error and switches the optional report sections off.
            bool AlReadyHasMainData = false;

            // An exception anywhere below ends the method without passing the exception on. Fields
            // already set stay set, and later steps such as licensee and protocol variant are
            // skipped.
            try
            {
                // Any link of this chain may be null, and a null one skips all data taken from the
                // award.
                if (myGAEB?.Award?.BoQ?.BoQInfo != null)
                {
                    AlReadyHasMainData = true;

                    //der Werte müssen immer gesetzt werden,
                    //auch wenn es schon welche gibt, da diese für die Id des Updates benutzt werden
                    if (xmlHandler.CurrentMainFileInfo != null && string.IsNullOrEmpty(this.GaebData.FileInformationAward.FileName))
                    {
                        this.GaebData.FileInformationAward.FileName = xmlHandler.CurrentMainFileInfo.Name;
                    }

                    // The quote file name is also set only while it is still empty. The handler's
                    // FileInfo is used first; otherwise the fallback path string is cut to its
                    // last segment, extension included.
                    if (string.IsNullOrEmpty(this.GaebData.FileInformationQuote.FileName))
                    {
                        if (xmlHandler.CurrentAdditionalFileInfo != null)

                        {
                            this.GaebData.FileInformationQuote.FileName = xmlHandler.CurrentAdditionalFileInfo.Name;
                        }
                        else if (!string.IsNullOrEmpty(xmlHandler.CurrentAdditionalFileWithFallback))
                        {
                            var tempFile = new System.IO.FileInfo(xmlHandler.CurrentAdditionalFileWithFallback);
                            if (tempFile != null)
                            {
                                this.GaebData.FileInformationQuote.FileName = tempFile.Name;
                            }
                        }
                    }
                    this.GaebData.FileInformationAward.BoQName = myGAEB.Award.BoQ.BoQInfo.Name;

                    //DataExchangePhase
                    String DataExchangePhaseString = GaebXmlData.StringHelper.GetXMLString(typeof(GaebXmlData.tgAwardDP).GetMember(myGAEB.Award.DP.ToString()));
                    this.GaebData.FileInformationAward.DataExchangePhase = DataExchangePhaseString;
                    // Version and program fields come from the parsed GAEBInfo; without it they
                    // keep their earlier values.
                    if (myGAEB.GAEBInfo != null)
                    {
                        this.GaebData.FileInformationAward.GaebVersion = GaebXmlData.tgGAEBInfo.GetVersionString(myGAEB.GAEBInfo.Version);
                        this.GaebData.FileInformationAward.Program = myGAEB.GAEBInfo.ProgSystem;
                        this.GaebData.FileInformationAward.ProgramVersion = myGAEB.GAEBInfo.ProgName;

                        // Quote header data is filled only once a quote file name exists. Names
                        // ending in txt or csv get fixed texts, and all other names take the
                        // additional-file values from GAEBInfo.
                        if (!string.IsNullOrEmpty(this.GaebData.FileInformationQuote.FileName))
                        {
                            if (this.GaebData.FileInformationQuote.FileName.EndsWith("txt") ||
                                this.GaebData.FileInformationQuote.FileName.EndsWith("csv"))
                            {
                                this.GaebData.FileInformationQuote.GaebVersion = "keine(csv / txt)";
                                this.GaebData.FileInformationQuote.Program = "Microsoft Excel";
                                this.GaebData.FileInformationQuote.ProgramVersion = "unbekannt";
                            }
                            else
                            {
                                this.GaebData.FileInformationQuote.GaebVersion = GaebXmlData.tgGAEBInfo.GetVersionString(myGAEB.GAEBInfo.VersionAdditionalFile);
                                this.GaebData.FileInformationQuote.Program = myGAEB.GAEBInfo.ProgSystemAdditionalFile;
                                this.GaebData.FileInformationQuote.ProgramVersion = myGAEB.GAEBInfo.ProgNameAdditionalFile;
                            }
                        }
                    }
                    // Without an own OZ mask string, the award mask is derived from the BoQ
                    // breakdown. In both branches the quote mask is CmpGaeb90StyleOz.
                    if (string.IsNullOrEmpty(myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz))
                    {
                        this.GaebData.FileInformationAward.OzMask = GaebXmlData.tgBoQInfo.GAEB90StyleOzMask(myGAEB.Award.BoQ.BoQInfo.BoQBkdn);
                        this.GaebData.FileInformationQuote.OzMask = myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }
                    else
                    {
                        this.GaebData.FileInformationAward.OzMask = myGAEB.Award.BoQ.BoQInfo.OwnGaeb90StyleOz;
                        this.GaebData.FileInformationQuote.OzMask = myGAEB.Award.BoQ.BoQInfo.CmpGaeb90StyleOz;
                    }

                    //ggf den schöneren für die Verwaltungstabelle
                    var temp = myGAEB.AGNameFromFile;
                    // The names and the project name overwrite earlier values only when they are
                    // non-empty, so a blank value here keeps what was set before.
                    if (!string.IsNullOrEmpty(temp))
                    {
                        this.GaebData.FileInformationAward.OriginatorName = temp;
                    }
                    temp = myGAEB.ANName;
                    if (!string.IsNullOrEmpty(temp))
                    {
                        this.GaebData.FileInformationQuote.OriginatorName = temp;
                    }

                    //---- Projektname

                    temp = myGAEB.ProjectName;
                    if (!string.IsNullOrEmpty(temp))
                    {
                        this.GaebData.FileInformationAward.ProjectName = temp;
                        this.GaebData.FileInformationQuote.ProjectName = temp;
                    }

                    // The award currency is Cur unless CurFrom83 is non-empty, in which case
                    // CurFrom83 is used. The quote currency is CurFrom84 as it stands, even when
                    // it is empty or null.
                    if (myGAEB.Award.AwardInfo != null)
                    {
                        this.GaebData.FileInformationAward.Currency = myGAEB.Award.AwardInfo.Cur;
                        if (!string.IsNullOrEmpty(myGAEB.Award.AwardInfo.CurFrom83))
                        {
                            this.GaebData.FileInformationAward.Currency = myGAEB.Award.AwardInfo.CurFrom83;
                        }
                        this.GaebData.FileInformationQuote.Currency = myGAEB.Award.AwardInfo.CurFrom84;
                    }

                    // Calculated totals are taken only outside read-only mode. ReadNotCalculated
                    // false marks them as computed, and ShouldSerializeTotAfterDisc uses that to
                    // decide whether TotAfterDisc is written.
                    if (myGAEB.Award.BoQ.BoQInfo.Totals != null && !ParserGlobals.Instance.ReadOnlyModus)
                    {
                        this.GaebData.TotalsCalculated = (tGaebTotals)myGAEB.Award.BoQ.BoQInfo.Totals;
                        this.GaebData.TotalsCalculated.ReadNotCalculated = false;
                    }

                    // Totals from a loaded 8x file are taken whenever present and flagged as read,
                    // so ShouldSerializeTotAfterDisc returns true for them.
                    if (myGAEB.Award.BoQ.BoQInfo.TotalsFromLoaded8x != null)
                    {
                        this.GaebData.TotalsRead = (tGaebTotals)myGAEB.Award.BoQ.BoQInfo.TotalsFromLoaded8x;
                        this.GaebData.TotalsRead.ReadNotCalculated = true;
                    }

                    // Maps category ID to category, for resolving the lot-group references below.
                    // It is filled only when the BoQ has lots, so otherwise every group ends up
                    // with no lots. A repeated ID makes Dictionary.Add throw, which ends the
                    // method through the outer catch.
                    var LoadedCategries = new Dictionary<string, GaebXmlData.tgBoQCtgy>();
                    if (myGAEB.Award.BoQ.BoQBody != null)
                    {
                        // HasLotsSpecified is set in both branches, so HasLots is written as true
                        // or false. Without a BoQ body it stays unspecified and is left out.
                        if (myGAEB.Award.BoQ.BoQInfo.HasLots())
                        {
                            this.GaebData.FileInformationAward.HasLots = true;
                            this.GaebData.FileInformationAward.HasLotsSpecified = true;
                            this.GaebData.FileInformationQuote.HasLots = true;
                            this.GaebData.FileInformationQuote.HasLotsSpecified = true;

                            List<tGaebLot> Lots = myGAEB.Award.BoQ.BoQBody.GetLotDescriptors();
                            this.GaebData.Lots = Lots.ToArray();

                            if (myGAEB.Award.BoQ.BoQBody.Items != null)
                            {
                                foreach (var item in myGAEB.Award.BoQ.BoQBody.Items)
                                {
                                    if (item != null && item is GaebXmlData.tgBoQCtgy)
                                    {
                                        LoadedCategries.Add((item as GaebXmlData.tgBoQCtgy).ID, item as GaebXmlData.tgBoQCtgy);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.GaebData.FileInformationAward.HasLots = false;
                            this.GaebData.FileInformationAward.HasLotsSpecified = true;
                            this.GaebData.FileInformationQuote.HasLots = false;
                            this.GaebData.FileInformationQuote.HasLotsSpecified = true;
                        }
                        // BidUpDownReq becomes Yes only in this global state and sub-state;
                        // otherwise the field keeps its previous value.
                        if (ParserGlobals.Instance.CurrentState == State.UpDownBid && ParserGlobals.Instance.CurrentSubState == SubState.MastAgree)
                        {
                            this.GaebData.FileInformationAward.BidUpDownReq = "Yes";
                            this.GaebData.FileInformationQuote.BidUpDownReq = "Yes";
                        }
                    }
                    // Each non-null lot group becomes a tGaebLotGroup with its number and read
                    // totals. References whose IDRef is null or not among the loaded categories
                    // are skipped. Example: a group naming L1 and L3, where only L1 was loaded,
                    // gets one lot. A group is added even when none of its lots resolve.
                    if (myGAEB.Award.BoQ.LotGrp != null && myGAEB.Award.BoQ.LotGrp.Length > 0)
                    {
                        List<tGaebLotGroup> GroupList = new List<tGaebLotGroup>();
                        foreach (var item in myGAEB.Award.BoQ.LotGrp)
                        {
                            if (item != null)
                            {
                                tGaebLotGroup newGroup = new tGaebLotGroup();
                                newGroup.LotGroupNumber = item.LotGrNo;
                                if (item.Totals != null)
                                {
                                    newGroup.TotalsRead = (tGaebTotals)item.Totals;
                                }
                                // A group without references gets no lots added.
                                if (item.RefLotNo != null)
                                foreach (var refitem in item.RefLotNo)
                                {
                                    if (refitem != null && refitem.IDRef != null && LoadedCategries.ContainsKey(refitem.IDRef))
                                    {
                                        var LotDescriptor = LoadedCategries[refitem.IDRef];
                                        //ist nachher nicht genauso interessant
                                        newGroup.AddLot((tGaebLotDescriptor)LotDescriptor);
                                    }
                                }
                                GroupList.Add(newGroup);
                            }
                        }
                        this.GaebData.LotGroups = GroupList.ToArray();
                    }
                }

                // Without award BoQ info, a fatal error goes to the top of both the plain list and
                // the award messages. Plus statistics and 84 data are switched off, which leaves
                // Statistics out of the XML. Quote information, totals, lots and lot groups are
                // then written only if 86 data is on, or for read totals also 82 data.
                if (!AlReadyHasMainData)
                {
                    string ErrorString = "Fehler beim Befüllen der Statistiken. Nicht genügend Informationen vorhanden.";
                    this.AddFatalErrorOnTop(ErrorString);
                    tMessage Tempmessage = new tMessage("E1199", "GAEB_XML_Handler", "GAEB_XML_Handler", "EnrichLoadStatisticsWithData()", "Error", "Statistikfehler", ErrorString, null);
                    MessagesAward.AddErrorOnTop(Tempmessage);

                    this.WritePlusStatistics = false;
                    this.Write84Data = false;
                    // Each value from the failing file is copied only when non-null, so the parts
                    // that are known survive.
                    if (xmlHandler._badFileInformation != null)
                    {
                        if (xmlHandler._badFileInformation.FileName != null)
                        {
                            this.GaebData.FileInformationAward.FileName = xmlHandler._badFileInformation.FileName;
                        }
                        if (xmlHandler._badFileInformation.GaebVersion != null)
                        {
                            this.GaebData.FileInformationAward.GaebVersion = xmlHandler._badFileInformation.GaebVersion;
                        }
                    }
                }
                // The licensee is left empty when the current key's identifier equals this fixed
                // string. Any other identifier is shown as the licensee.
                if (ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier == "wingaeb Verifier")
                {
                    this.GaebLoadStatisticsInfo.Licensee = "";
                }
                else
                {
                    this.GaebLoadStatisticsInfo.Licensee = ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                }

                // The checks run in order. A Plus licence gives Plus even when AG or AN is fixed.
                // Otherwise a fixed AG or AN gives Standard, and anything else gives Portal.
                if (ParserGlobals.Instance.GlobalCopyProtection.IsPlusLicense)
                {
                    this.GaebLoadStatisticsInfo.ProtocolVariant = "Plus";
                }
                else if (ParserGlobals.Instance.GlobalCopyProtection.FixedAG || ParserGlobals.Instance.GlobalCopyProtection.FixedAN)
                {
                    this.GaebLoadStatisticsInfo.ProtocolVariant = "Standard";
                }
                else
                 {
                    this.GaebLoadStatisticsInfo.ProtocolVariant = "Portal";
                }

                // Counters recorded during reduction become warnings, each added both to the plain
                // list and to the award messages. Example: a counter of 3 gives a warning text
                // containing 3, and a counter of 0 adds nothing.
                var tempReduced = this.Statistics.GetCounterAward(CounterTypeEnum.ReducePositionsGraficRemoved);
                if (tempReduced > 0)
                {
                    string ErrorString = string.Format("Für die Weiterverabeitung in SAP wurden {0} Grafiken entfernt", tempReduced);
                    this.AddWarning(ErrorString);
                    tMessage Tempmessage = new tMessage("W2247", "LoadStatistics", "LoadStatistics.LoadStatistics", "EnrichLoadStatisticsWithData()", "Warning", "Grafiken entfernt", ErrorString, null);
                    MessagesAward.AddWarning(Tempmessage);
                }

                tempReduced = this.Statistics.GetCounterAward(CounterTypeEnum.ReducePositionsTableRemoved);
                if (tempReduced > 0)
                {
                    string ErrorString = string.Format("Für die Weiterverabeitung in SAP wurden {0} Tabellen in Text umgewandelt", tempReduced);
                    this.AddWarning(ErrorString);
                    tMessage Tempmessage = new tMessage("W2248", "LoadStatistics", "LoadStatistics.LoadStatistics", "EnrichLoadStatisticsWithData()", "Warning", "Tabellen entfernt", ErrorString, null);
                    MessagesAward.AddWarning(Tempmessage);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts the award and quote messages in place through tGaebMessages.Sort.
        /// </summary>
        public void SortMessages()
        {
            MessagesAward.Sort();
            MessagesQuote.Sort();
        }

        /// <summary>
        /// true oder false, je nach Erfolg
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="withHtml"></param>
        /// <param name="exception"></param>
        /// <returns>Erfolg oder nicht</returns>
        public virtual bool SaveToFile(string fileName, bool withHtml, out Exception exception)
        {
            // Reports failure by returning false together with the caught exception instead of
            // throwing; exception stays null on success.
            exception = null;
            try
            {
                var me = LoadStatistics.AsGaebLoadStatistics(this);
                String ToSerialize = me.Serialize();

                var LogFile = new FileInfo(fileName);

                // CreateText creates or overwrites the file. The writer is closed before the HTML
                // step because that step reads this file back as its XSLT input.
                StreamWriter OutputFile = LogFile.CreateText();
                OutputFile.WriteLine(ToSerialize);
                OutputFile.Close();

                if (withHtml)
                {
                    // The HTML file sits beside the XML file with the same base name, so stats.xml
                    // gives stats.html in the same folder. WriteHtmlFile's result is not checked,
                    // so true is returned even when no stylesheet was found.
                    string strFile = Path.Combine(LogFile.DirectoryName, Path.GetFileNameWithoutExtension(LogFile.Name) + tGaebLoadStatistics.HtmlExtension);

                    tGaebLoadStatistics.WriteHtmlFile(fileName, strFile);
                }

                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
