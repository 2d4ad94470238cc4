namespace GaebXmlData
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Linq;

    using FenveLin;
    using FenveLin.Tools;
    using FenveLin.LoadStatistics;

    // note: all properties need to be null as soon as the tags are empty
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgspan : IXml2Markup
    {
        private string styleField;

        private string valueField;

        public tgspan()
        {
            this.styleField = null;
            this.valueField = null;
        }

        /// <summary>
        /// Chains to the default constructor, then copies style and text. Null fields in src stay
        /// null.
        /// </summary>
        public tgspan(tgspan src) : this()
        {
            if (src.styleField != null)
            {
                this.styleField = src.styleField;
            }

            if (src.valueField != null)
            {
                this.valueField = src.valueField;
            }
        }

        /// <summary>
        /// Creates a span with the given text and no style. The overload below also sets the style.
        /// </summary>
        public static tgspan NewSpan(string init)
        {
            return new tgspan { Value = init };
        }

        public static tgspan NewSpan(string init, string style)
        {
            return new tgspan { Value = init, style = style };
        }
        const string fileScheme = "file://";
        const string pathSep = "\\";
        const string http = "http://";

        /// <summary>
        /// Every call returns at least one element: a null or empty value yields a single span
        /// holding one space. Each generated span gets the span's style, or an empty string when
        /// the style is null.
        /// </summary>
        public List<MarkupElement> MarkupElements(InfoClass parentInfo)
        {
            var list = new List<MarkupElement>();

            if (this.Value != null && this.Value.Length > 0)
            {
                if (this.Value.Contains(fileScheme))
                {
                    int idxFile = Value.IndexOf(fileScheme, 0);
                    int bisher = 0;
                    int done = 0;
                    while (idxFile != -1)
                    {
                        if (idxFile > bisher)
                        {
                            var sp = new MarkupElement(ElementType.span);
                            sp.Content = Value.Substring(bisher, idxFile - bisher);
                            done = sp.Content.Length;
                            bisher = bisher + done;
                            sp.Style = this.style ?? "";
                            list.Add(sp);
                        }
                        // A link ends at the next space or tab. Without one it runs to the end of
                        // the text, which is why the length is then extended by one to include the
                        // last character.
                        int idxFileEnd = Value.IndexOfAny(new char[] { ' ', '\t' }, idxFile);
                        bool noBlank = (idxFileEnd == -1);
                        if (noBlank)
                        {
                            idxFileEnd = Value.Length - 1;
                        }
                        string file = Value.Substring(idxFile + "file://".Length, idxFileEnd - (idxFile + "file://".Length) + (noBlank ? 1 : 0));
                        string blank = noBlank ? "" : Value.Substring(idxFileEnd, 1);
                        done = "file://".Length + file.Length + (noBlank ? 0 : 1);
                        bisher = bisher + done;

                        string path = file;
                        // A relative link is resolved against the directory of the loaded file. It
                        // is used as written when the file name is empty or starts with "string",
                        // or when the link's second character is a colon, as in a drive path such
                        // as "C:".
                        if (!string.IsNullOrEmpty((parentInfo as InfoClass).File) &&
                            !(parentInfo as InfoClass).File.StartsWith("string") &&
                            !(file.Length > 1 && file[1] == ':'))
                        {
                            var fi = new FileInfo((parentInfo as InfoClass).File);
                            path = fi.DirectoryName + pathSep + file;
                        }

                        // The missing-attachment warning is given only while no offer is loaded.
                        // It is added to the award messages and the load statistics and
                        // written to the file log.
                        if (File.Exists(path) == false && parentInfo.OfferLoaded == InfoClass.FileLoadedType.none)
                        {
                            string text = string.Format("Die Datei \"{0}\", auf die ein Link verweist, konnte nicht gefunden werden.", file);
                            tMessageSource messageSource = new tMessageSource(parentInfo.OZ, parentInfo.ID);
                            var msg = new tMessage("W2174", "GAEB DA_XML.Convert",
                                    "GaebXmlData.tgspan", "MarkupElements()", "warning",
                                    /* label */ "Anlage nicht gefunden", text, messageSource);
                            (parentInfo as InfoClass).LoadStats.MessagesAward.AddWarning(msg);
                            (parentInfo as InfoClass).LoadStats.AddWarning(text);
                            ParserGlobals.Instance.FileLog.Log(FenveLin.Tools.LogLevel.Warning,
                                "tgspan::MarkupElements()", text);
                        }

                        // The link shows the name as written and navigates to the resolved path.
                        // The separator span keeps the blank that ended the link, or is empty at
                        // the end of the text.
                        var link = new NavigationMarkupElement(file, path, NavigationMarkupElement.FileLink_RequestNavigate);
                        list.Add(link);
                        var sep = new MarkupElement(ElementType.span);
                        sep.Content = blank;
                        sep.Style = this.style ?? "";
                        list.Add(sep);

                        idxFile = Value.IndexOf(fileScheme, bisher);
                    }
                    if (bisher < Value.Length)
                    {
                        var sp = new MarkupElement(ElementType.span);
                        sp.Content = Value.Substring(bisher);
                        sp.Style = this.style ?? "";
                        list.Add(sp);
                    }
                }
                else if (this.Value.Contains(http))
                {
                    int idxHttp = Value.IndexOf(http, 0);
                    int bisher = 0;
                    int done = 0;
                    while (idxHttp != -1)
                    {
                        if (idxHttp > bisher)
                        {
                            var sp = new MarkupElement(ElementType.span);
                            sp.Content = Value.Substring(bisher, idxHttp - bisher);
                            done = sp.Content.Length;
                            bisher = bisher + done;
                            sp.Style = this.style ?? "";
                            list.Add(sp);
                        }
                        int idxHttpEnd = Value.IndexOfAny(new char[] { ' ', '\t' }, idxHttp);
                        bool noBlank = (idxHttpEnd == -1);
                        if (noBlank)
                        {
                            idxHttpEnd = Value.Length - 1;
                        }
                        string uri = Value.Substring(idxHttp + "http://".Length, idxHttpEnd - (idxHttp + "http://".Length) + (noBlank ? 1 : 0));
                        string blank = noBlank ? "" : Value.Substring(idxHttpEnd, 1);
                        done = "http://".Length + uri.Length + (noBlank ? 0 : 1);
                        bisher = bisher + done;
                        var link = new NavigationMarkupElement(uri, uri, NavigationMarkupElement.HyperLink_RequestNavigate);
                        list.Add(link);
                        var sep = new MarkupElement(ElementType.span);
                        sep.Content = blank;
                        sep.Style = this.style ?? "";
                        list.Add(sep);

                        idxHttp = Value.IndexOf(http, bisher);
                    }
                    if (bisher < Value.Length)
                    {
                        var sp = new MarkupElement(ElementType.span);
                        sp.Content = Value.Substring(bisher);
                        sp.Style = this.style ?? "";
                        list.Add(sp);
                    }
                }
                else
                {
                    var sp = new MarkupElement(ElementType.span);
                    sp.Content = this.Value;
                    sp.Style = this.style ?? "";
                    list.Add(sp);
                    // The span is added before the check, so text with characters not allowed in
                    // XML is still rendered, and only a warning is recorded.
                    try
                    {
                        System.Xml.XmlConvert.VerifyXmlChars(Value);
                    }
                    catch (System.Exception)
                    {
                        string text = string.Format("Der Text enthält Zeichen, die nicht XML konform sind.");
                        tMessageSource messageSource = new tMessageSource(parentInfo.OZ, parentInfo.ID);
                        var msg = new tMessage("W2201", "GAEB DA_XML.Convert",
                                "GaebXmlData.tgspan", "MarkupElements()", "warning",
                                /* label */ "Unerwartete Zeichen", text, messageSource);
                        (parentInfo as InfoClass).LoadStats.MessagesAward.AddWarning(msg);
                        (parentInfo as InfoClass).LoadStats.AddWarning(text);
                    }
                }
            }
            else
            {
                var sp = new MarkupElement(ElementType.span);
                sp.Content = " ";
                sp.Style = this.style ?? "";
                list.Add(sp);
            }
            return list;
        }

        /// <summary>
        /// Turns a null value into an empty string on the instance itself before returning it, so
        /// an edit always starts from non-null text.
        /// </summary>
        public string EditableElement()
        {
            if (Value == null)
            {
                Value = "";
            }
            return this.Value;
        }

        public MarkupElement.FunctionToCallOnEditType SetterFunction()
        {
            return new MarkupElement.FunctionToCallOnEditType(SetValue);
        }


        public void SetValue(string value)
        {
            this.Value = value;
        }
        /// <summary>
        /// Static and shared by all spans. Once a strike-through notice has been issued, no further
        /// notice is issued until this is reset to false.
        /// </summary>
        public static bool WarningFired { get; set; } = false;
        /// <summary>
        /// Ordered so that a comparison with &gt;= Suppress selects both Suppress and
        /// SuppressAndCount.
        /// </summary>
        public enum SuppressStrikeThrough
        {
            No                  = 0,
            Warn                = 1,
            Suppress            = 2,
            SuppressAndCount    = 3,
        };
        /// <summary>
        /// converts the string
        /// </summary>
        public string String(LoadStatistics loadStatistics, tMessageSource messageSource, SuppressStrikeThrough suppressStrikeThrough = SuppressStrikeThrough.Suppress)
        {
            // Only non-blank text whose style contains text-decoration:line-through is affected.
            // Warn records a notice and keeps the text. Suppress and SuppressAndCount record a
            // removal notice and return a single space, and No changes nothing. The notice reads
            // "des Hinweistextes" when the message source has a blank OZ, and "der Position"
            // otherwise.
            string s = Value;
            if (!string.IsNullOrWhiteSpace(style) && style.Contains("text-decoration:line-through") && !string.IsNullOrWhiteSpace(s))
            {
                // Notices are skipped when loadStatistics is null or a notice has already fired,
                // but the suppression further down still happens.
                if (loadStatistics != null && !WarningFired)
                {
                    var kapitel = "der Position";
                    if (messageSource != null && string.IsNullOrWhiteSpace(messageSource.OZ))
                    {
                        kapitel = "des Hinweistextes";
                    }
                    if (suppressStrikeThrough == SuppressStrikeThrough.Warn)
                    {
                        var additionalInfo = string.Format("Im Langtext {0} sind Texte als durchgestrichen formatiert. Bei einer Konvertierung nach GAEB 90, Excel oder GAEB XML reduziert würden diese entfernt.", kapitel);
                        loadStatistics.AddInfo("Elemente mit durchgestrichen formatierten Texten", additionalInfo);
                        var msg = new tMessage("I3041", "GAEB_DA_XML.Convert",
                                "GaebXmlData.tgspan", "String", "Info",
                                /* label */ "Elemente mit durchgestrichen formatierten Texten", additionalInfo, messageSource
                                );
                        loadStatistics.MessagesAward.AddInfo(msg);
                        WarningFired = true;
                    }
                    if (suppressStrikeThrough >= SuppressStrikeThrough.Suppress)
                    {
                        var additionalInfo = string.Format("Im Langtext {0} wurden als durchgestrichen formatierte Texte entfernt.", kapitel);
                        loadStatistics.AddInfo("Elemente mit durchgestrichen formatierten Texten", additionalInfo);
                        var msg = new tMessage("I3041", "GAEB_DA_XML.Convert",
                                "GaebXmlData.tgspan", "String", "Info",
                                /* label */ "Elemente mit durchgestrichen formatierten Texten", additionalInfo, messageSource
                                );
                        loadStatistics.MessagesAward.AddInfo(msg);
                        WarningFired = true;                    
                    }
                }
                if (suppressStrikeThrough >= SuppressStrikeThrough.Suppress)
                {
                    s = " ";  // WPF kann keine leeren texte
                }
            }

            // Each tab becomes four spaces. A null value is returned as null, and an empty value
            // as empty.
            if (!string.IsNullOrEmpty(s))
            {
                s = s.Replace("\t", "    ");
            }
            return s;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "normalizedString")]
        public string style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [XmlText(DataType = "normalizedString")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
