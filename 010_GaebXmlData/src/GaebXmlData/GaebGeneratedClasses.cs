namespace GaebXmlData {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class tgGAEB_x83_backup
    {
        private tgGAEBInfo gAEBInfoField;

        private tgPrjInfo prjInfoField;

        private tgAward awardField;

        private tgAddText[] addTextField;

        private SignatureType[] signatureField;

        private string spaceField;

        public static implicit operator tgGAEB(tgGAEB_x83_backup gaeb)
        {
            return new tgGAEB {GAEBInfo = gaeb.GAEBInfo, 
            PrjInfo = gaeb.PrjInfo, 
            Award = gaeb.Award, 
            AddText = gaeb.AddText, 
            Signature = gaeb.Signature, 
            space = gaeb.space};

        }

        public void CleanBeforeSave()
        {
            if (Award != null)
            {
                Award.CleanBeforeSave();
            }
        }

        public tgGAEBInfo GAEBInfo
        {
            get
            {
                return this.gAEBInfoField;
            }
            set
            {
                this.gAEBInfoField = value;
            }
        }

        public tgPrjInfo PrjInfo
        {
            get
            {
                return this.prjInfoField;
            }
            set
            {
                this.prjInfoField = value;
            }
        }

        public tgAward Award
        {
            get
            {
                return this.awardField;
            }
            set
            {
                this.awardField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AddText")]
        public tgAddText[] AddText
        {
            get
            {
                return this.addTextField;
            }
            set
            {
                this.addTextField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Signature", Namespace="http://www.w3.org/2000/09/xmldsig#")]
        public SignatureType[] Signature
        {
            get
            {
                return this.signatureField;
            }
            set
            {
                this.signatureField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.w3.org/XML/1998/namespace", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string space
        {
            get
            {
                return this.spaceField;
            }
            set
            {
                this.spaceField = value;
            }
        }

        public virtual string Serialize()
        {
        try 
        {

            			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());

            			System.IO.MemoryStream XmlStream = new System.IO.MemoryStream();

            			serializer.Serialize(XmlStream, this);

            			XmlStream.Seek(0, System.IO.SeekOrigin.Begin);

            			System.IO.StreamReader sr = new System.IO.StreamReader(XmlStream);

            			string Xml = sr.ReadToEnd();

        		    return Xml;

            }
        catch (System.Exception ex)
        {

            			FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, "tgGAEB_x83_backup::Serialize()", ex);
            			throw;
        }

        }

        public static bool Deserialize(string xml, out tgGAEB_x83_backup obj, out System.Exception exception)
        {
            exception = null;
            obj = null;

            try
            {

            			System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(new System.IO.StringReader(xml));

            			xtr.XmlResolver = null;

            			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(tgGAEB_x83_backup));

            			obj = (tgGAEB_x83_backup)serializer.Deserialize(xtr);

                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            exception = null;

            try
            {

                string Xml = this.Serialize();

                System.IO.FileInfo xmlFile = new System.IO.FileInfo(fileName);

                System.IO.StreamWriter xmlStreamWriter = xmlFile.CreateText();

                xmlStreamWriter.WriteLine(Xml);

                xmlStreamWriter.Close();

                return true;
        }
        catch (System.Exception ex)
        {

                exception = ex;

                return false;

            }

        }

        public static bool LoadFromFile(string fileName, out tgGAEB_x83_backup obj, out System.Exception exception)
        {
            exception = null;
            obj = null;

            try
            {
                // read the file
                System.IO.FileStream xmlStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                System.IO.StreamReader sr = new System.IO.StreamReader(xmlStream);

                string Xml = sr.ReadToEnd();

                sr.Close();

                xmlStream.Close();

                return tgGAEB_x83_backup.Deserialize(Xml, out obj, out exception);
            }
            catch (System.Exception ex)
            {

                exception = ex;

                return false;

            }

        }

    }
    
    [System.Xml.Serialization.XmlTypeAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class tgGAEBInfo : IXml2Tree
    {

        private FenveLin.MarkupElement _createdTextSpan = null;

        private tgGAEBInfoVersion versionField;

        private string versDateField;

		[XmlIgnore]
		public System.DateTime dateField;

        private bool dateFieldSpecified;

        private System.DateTime timeField;

        private bool timeFieldSpecified;

        private string progSystemField;

        private string progNameField;

        private tgGAEBInfoCertific certificField;

        private bool certificFieldSpecified;

        public static readonly string OldOwnProgramName = "WinGAEB";

        public static readonly string OwnProgramName = "wingaeb xml";

        public static string OwnProgramNameFieldContent
        {
            get
            {
                return OwnProgramName + FenveLin.ParserGlobals.Instance.VersionStringLongLong;
            }
        }

        public tgGAEBInfo()
        {
            this.versionField = tgGAEBInfoVersion.Item31;
            this.versDateField = "2009-12";

			this.dateField = System.DateTime.MinValue;
            this.dateFieldSpecified = false;
            this.timeField = System.DateTime.MinValue;
            this.timeFieldSpecified = false;
            this.progSystemField = null;
            this.progNameField = null;
            this.certificField = tgGAEBInfoCertific.Available;
            this.certificFieldSpecified = false;

        }

        public tgGAEBInfo(tgGAEBInfo src) :
            this()
        {
            this.versionField = src.versionField;
            if (src.versDateField!=null)
            this.versDateField = src.versDateField;
			this.dateField = src.dateField;
            this.dateFieldSpecified = src.dateFieldSpecified;
            this.timeField = src.timeField;
            this.timeFieldSpecified = src.timeFieldSpecified;
            if (src.progSystemField != null)
                this.progSystemField = src.progSystemField;
            if (src.progNameField!=null)
            this.progNameField = src.progNameField;
            this.certificField = src.certificField;
            this.certificFieldSpecified = src.certificFieldSpecified;

        }

        public tgGAEBInfo GetX86()
        {
            tgGAEBInfo x = new tgGAEBInfo(this);

            x.dateField = System.DateTime.Today;
            x.dateFieldSpecified = true;
            x.timeField = System.DateTime.Now;
            x.timeFieldSpecified = true;
            x.progSystemField = OwnProgramName;
            x.progNameField = OwnProgramNameFieldContent;
            x.certificField = tgGAEBInfoCertific.Available;
            x.certificFieldSpecified = false;

            return x;
        }
        
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
            try
            {
                FenveLin.DataClass GAEBInfoNode = new FenveLin.DataClass(parentInfo.VatRateCenter);
                GAEBInfoNode.ContainedEditType = FenveLin.ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
                GAEBInfoNode.Name = "Dateiinformationen";
                GAEBInfoNode.Visible = false;
                GAEBInfoNode.ElementType = FenveLin.DataElementType.HeaderInfo;
                treeNode.AddChild(GAEBInfoNode);
                FenveLin.MarkupElement markupForHeaderInfoZona = new FenveLin.MarkupElement(FenveLin.ElementType.Root);
                GAEBInfoNode.Markup = markupForHeaderInfoZona;
                FenveLin.MarkupElement infoTable = FenveLin.DataObjects.TableElementBuilder.TwoColumnsTable();
                infoTable.Style = "margin-top:5;";
                markupForHeaderInfoZona.Children.Add(infoTable);
                FenveLin.MarkupElement LegendRow = FenveLin.DataObjects.TableElementBuilder.Row(new FenveLin.MarkupElement[]
                {
                    FenveLin.DataObjects.TableElementBuilder.Cell("Dateiinformationen:", null, "font-size:large;font-weight:bold;"),
                    FenveLin.DataObjects.TableElementBuilder.Cell("")
                });
                infoTable.Children.Add(LegendRow);
                FenveLin.MarkupElement firstInfoRow = new FenveLin.MarkupElement(FenveLin.ElementType.tr);
                infoTable.Children.Add(firstInfoRow);
                FenveLin.MarkupElement firstInfoRowKeyCell = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("GAEB Version");
                firstInfoRow.Children.Add(firstInfoRowKeyCell);
                string VersionString = null;
                if ((parentInfo.RequestLoaded == FenveLin.InfoClass.FileLoadedType.d81) ||
                    (parentInfo.RequestLoaded == FenveLin.InfoClass.FileLoadedType.d82) ||
                    (parentInfo.RequestLoaded == FenveLin.InfoClass.FileLoadedType.d83) ||
                    (parentInfo.RequestLoaded == FenveLin.InfoClass.FileLoadedType.d85) ||
                    (parentInfo.RequestLoaded == FenveLin.InfoClass.FileLoadedType.d86))
                {
                    FenveLin.MarkupElement firstInfoRowValueString = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("GAEB DA Version 1990");
                    firstInfoRow.Children.Add(firstInfoRowValueString);
                }
                else
                {
                    VersionString = StringHelper.GetXMLString(Version.GetType().GetMember(Version.ToString()));

                    FenveLin.MarkupElement firstInfoRowValueString = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("GAEB XML Version " + VersionString + " vom " + VersDate);
                    firstInfoRow.Children.Add(firstInfoRowValueString);
                }

                FenveLin.MarkupElement secondInfoRow = new FenveLin.MarkupElement(FenveLin.ElementType.tr);
                infoTable.Children.Add(secondInfoRow);
                FenveLin.MarkupElement secondInfoRowKeyCell = FenveLin.DataObjects.TableElementBuilder.CellWithMargin("");
                secondInfoRow.Children.Add(secondInfoRowKeyCell);
                FenveLin.MarkupElement secondInfoRowValueCell = new FenveLin.MarkupElement(FenveLin.ElementType.td);
                secondInfoRowValueCell.Style = "margin-top:2;";
                secondInfoRow.Children.Add(secondInfoRowValueCell);
                string CreatedString = this.CreatedString(parentInfo.OfferLoaded != FenveLin.InfoClass.FileLoadedType.none ? parentInfo.OfferLoaded : parentInfo.RequestLoaded);

                _createdTextSpan = FenveLin.MarkupElement.Span(CreatedString);

                secondInfoRowValueCell.Children.Add(_createdTextSpan);

                System.DateTime dt;
                if (System.DateTime.TryParse(VersDate, out dt) == false)
                {
                    string VersionInformation = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Ungültiger Wert \"{0}\" für Ausgabejahr/-monat der GAEB Version \"{1}\" ", VersDate, VersionString);
                    FenveLin.LoadStatistics.tMessageSource s = null;

                    FenveLin.LoadStatistics.tMessage m = new FenveLin.LoadStatistics.tMessage("W2234",
                                                                                                        "GAEB_DA_XML.Convert",
                                                                                                        "GaebXmlData.tgGAEBInfo",
                                                                                                        "tgGAEB",
                                                                                                        "Error",
                                                                                                        "ungültitger Wert in <VersDate>",
                                                                                                        VersionInformation,
                                                                                                        s);

                    parentInfo.LoadStats.AddWarning(VersionInformation);
                    parentInfo.LoadStats.MessagesAward.AddWarning(m);
                    
                }
            }
            catch (System.Exception e)
            {
                string ErrorMessage = "Exception: [nl] " + StringHelper.Message(e, 3);
                
                FenveLin.LoadStatistics.tMessageSource pos = new FenveLin.LoadStatistics.tMessageSource(parentInfo.OZ, parentInfo.ID);

                FenveLin.LoadStatistics.tMessage m = new FenveLin.LoadStatistics.tMessage("E1157",
                                                                                                    "GAEB_DA_XML.Convert",
                                                                                                    "GaebXmlData.tgGAEBInfo",
                                                                                                    "tgGAEB",
                                                                                                    "Error",
                                                                                                    "Exception",
                                                                                                    ErrorMessage,
                                                                                                    pos);

                parentInfo.LoadStats.AddFatalError(ErrorMessage, null);
                parentInfo.LoadStats.MessagesAward.AddError(m);
            }
        }


        public string CreatedString(FenveLin.InfoClass.FileLoadedType lastFileLoaded)
        {
            string CreatedString = "";
            string FileTypeName = "LV";
            if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x31)
            {
                FileTypeName = "X31 Aufmaß";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x80)
            {
                FileTypeName = "X80 LV Katalog";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x81)
            {
                FileTypeName = "X81 Leistungsbeschreibung";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d81)
            {
                FileTypeName = "D81 Leistungsbeschreibung";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x82)
            {
                FileTypeName = "X82 Kostenanschlag";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d82)
            {
                FileTypeName = "D82 Kostenanschlag";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x83)
            {
                FileTypeName = "X83 Angebotsaufforderung";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d83)
            {
                FileTypeName = "D83 Angebotsaufforderung";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x84)
            {
                FileTypeName = "X84 Angebotsabgabe";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d84)
            {
                FileTypeName = "D84 Angebotsabgabe";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x85)
            {
                FileTypeName = "X85 Nebenangebot";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d85)
            {
                FileTypeName = "D85 Nebenangebot";
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x86)
            {
                if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
                {
                    FileTypeName = "X86 Abrechnung";
                }
                else
                {
                    FileTypeName = "X86 Auftragserteilung";
                }
            }
            else if (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d86)
            {
                FileTypeName = "D86 Auftragserteilung";
            }
            if ((ContainsWinGaebTag(ProgSystemAdditionalFile)) || (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x84 || lastFileLoaded == FenveLin.InfoClass.FileLoadedType.d84) || (lastFileLoaded == FenveLin.InfoClass.FileLoadedType.x31))
            {
                if (dateFieldSpecified == true)
                {
                    if (timeFieldSpecified == true)
                    {
                        CreatedString = FileTypeName + " erstellt am " + dateField.ToString("dd.MM.yyyy") + " " + timeField.ToString("HH:mm");
                    }
                    else
                    {
                        CreatedString = FileTypeName + " erstellt am " + dateField.ToString("dd.MM.yyyy");
                    }
                    if (!string.IsNullOrEmpty(ProgNameAdditionalFile))
                    {
                        CreatedString = CreatedString + " mit " + ProgNameAdditionalFile;
                        if (ContainsWinGaebTag(ProgSystemAdditionalFile))
                        {
							CreatedString = CreatedString + "\rLizensiert für: " + ((FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey != null) ? FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier : "<keine Lizenz>");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(ProgName))
                {
                    CreatedString = FileTypeName + " erstellt mit " + ProgName;
                    if (ContainsWinGaebTag(ProgSystem))
                    {
							CreatedString = CreatedString+"\rLizensiert für: " + ((FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey != null) ? FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier : "<keine Lizenz>");
                    }
                }
            }
            else if (dateFieldSpecified == true)
            {

                if (timeFieldSpecified == true)
                {
                    CreatedString = FileTypeName + " erstellt am " + dateField.ToString("dd.MM.yyyy") + " " + timeField.ToString("HH:mm");
                }
                else
                {
                    CreatedString = FileTypeName + " erstellt am " + dateField.ToString("dd.MM.yyyy");
                }
                if (ProgName != null && ProgName.Length > 0)
                {
                    CreatedString = CreatedString + " mit " + ProgName;
                }
            }
            else if (ProgName != null && ProgName.Length > 0)
            {
                CreatedString = FileTypeName + " erstellt mit " + ProgName + " " + ProgSystem;
            }
            return CreatedString;
        }

        public void UpdateCreatedInfo(string newInfo)
        {
            if (_createdTextSpan != null)
            {
                _createdTextSpan.Content = newInfo;
            }
        }

        public tgGAEBInfo GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            tgGAEBInfo GAEBInfo = new tgGAEBInfo();
            GAEBInfo.versionField = tgGAEBInfoVersion.Item31;
            GAEBInfo.versDateField = "2009-12";
            GAEBInfo.dateField = System.DateTime.Today;
            GAEBInfo.dateFieldSpecified = true;
            GAEBInfo.timeField = System.DateTime.Now;
            GAEBInfo.timeFieldSpecified = true;
            GAEBInfo.progSystemField = OwnProgramName + " reduced";
            GAEBInfo.progNameField = OwnProgramNameFieldContent;
            GAEBInfo.certificField = tgGAEBInfoCertific.Available;
            GAEBInfo.certificFieldSpecified = false;

            return GAEBInfo;

        }


        public static tgGAEBInfo GetOwnInfo(tgGAEBInfoVersion? gaebInfoVersion)
        {
            tgGAEBInfo GAEBInfo = new tgGAEBInfo();
            switch (gaebInfoVersion)
            {
                case tgGAEBInfoVersion.Item33:
                    GAEBInfo.versionField = tgGAEBInfoVersion.Item33;
                    GAEBInfo.versDateField = "2021-05";
                    break;

                case tgGAEBInfoVersion.Item32:
                    GAEBInfo.versionField = tgGAEBInfoVersion.Item32;
                    GAEBInfo.versDateField = "2013-10";
                    break;

                case tgGAEBInfoVersion.Item31:
                default:
                    GAEBInfo.versionField = tgGAEBInfoVersion.Item31;
                    GAEBInfo.versDateField = "2009-12";
                    break;
            }
            GAEBInfo.dateField = System.DateTime.Today;
            GAEBInfo.dateFieldSpecified = true;
            GAEBInfo.timeField = System.DateTime.Now;
            GAEBInfo.timeFieldSpecified = true;
            GAEBInfo.progSystemField = OwnProgramName;
            GAEBInfo.progNameField = OwnProgramNameFieldContent;
            GAEBInfo.certificField = tgGAEBInfoCertific.Available;
            GAEBInfo.certificFieldSpecified = false;

            return GAEBInfo;
        }

        public tgGAEBInfo Separate(bool reduced, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            tgGAEBInfo GAEBInfo = new tgGAEBInfo();
            if (Version == tgGAEBInfoVersion.Item33)
            {
                GAEBInfo.versionField = tgGAEBInfoVersion.Item33;
                GAEBInfo.versDateField = "2021-05";
            }
            else if (Version == tgGAEBInfoVersion.Item32)
            {
                GAEBInfo.versionField = tgGAEBInfoVersion.Item32;
                GAEBInfo.versDateField = "2013-10";
            }
            else
            {
                GAEBInfo.versionField = tgGAEBInfoVersion.Item31;
                GAEBInfo.versDateField = "2009-12";
            }
            if (reduced)
            {
                if (dateFieldSpecified)
                {
                    GAEBInfo.dateField = dateField;
					GAEBInfo.dateFieldSpecified = dateFieldSpecified;
                }
                else
                {
                    GAEBInfo.dateField = System.DateTime.Today;
                    GAEBInfo.dateFieldSpecified = true;
                }
                if (timeFieldSpecified)
                {
                    GAEBInfo.timeField = timeField;
                    GAEBInfo.timeFieldSpecified = timeFieldSpecified;
                }
                else
                {
                    GAEBInfo.timeField = System.DateTime.Now;
                    GAEBInfo.timeFieldSpecified = true;
                }
            }
            else
            {
                GAEBInfo.dateField = System.DateTime.Today;
                GAEBInfo.dateFieldSpecified = true;
                GAEBInfo.timeField = System.DateTime.Now;
                GAEBInfo.timeFieldSpecified = true;
            }
            GAEBInfo.progSystemField = OwnProgramName + (reduced ? " reduced" : "");
            GAEBInfo.progNameField = OwnProgramNameFieldContent;
            GAEBInfo.certificField = tgGAEBInfoCertific.Available;
            GAEBInfo.certificFieldSpecified = false;

            return GAEBInfo;

        }

        public void Merge(tgGAEBInfo x84, FenveLin.InfoClass parentInfo)
        {
            try
            {
                this.VersionAdditionalFile = x84.versionField;
                if (x84.dateFieldSpecified && x84.dateField!=null)
                {
                    if (x84.timeFieldSpecified && x84.timeField!=null)
                    {
                        this.dateField = x84.dateField;
						this.dateFieldSpecified = x84.dateFieldSpecified;
                        this.timeField = x84.timeField;
                        this.timeFieldSpecified = x84.timeFieldSpecified;
                    }
                }
                if (x84.progSystemField != null)
                {
                    this.ProgSystemAdditionalFile = x84.progSystemField;
                }
                if (x84.progNameField != null)
                {
                    this.ProgNameAdditionalFile = x84.progNameField;
                    if (ContainsWinGaebTag(ProgSystemAdditionalFile))
                    {
                        parentInfo.OfferLoadedIsOwn = true;
                    }
                }
                if (x84.certificFieldSpecified)
                {
                    this.certificField = x84.certificField;
                }
            }
            catch (System.Exception ex)
            {
				FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Warning, "tgGAEBInfo::Merge", ex);
            }
        }

        public tgGAEBInfo GetX31()
        {
            tgGAEBInfo x86 = new tgGAEBInfo();
            x86.versionField = tgGAEBInfoVersion.Item32;
            x86.versDateField = "2013-10";
            System.Globalization.CultureInfo ciEnUs = new System.Globalization.CultureInfo("en-US");
            x86.DateAsDateTime = System.DateTime.Now;
            x86.DateSpecified = true;
            x86.Time = System.DateTime.Now.ToString("HH:mm:ss", ciEnUs);
            x86.TimeSpecified = true;
            x86.progSystemField = OwnProgramName;
            x86.progNameField = OwnProgramNameFieldContent;
            x86.certificField = tgGAEBInfoCertific.Available;
            x86.certificFieldSpecified = false;

            return x86;
        }

        public void MergeQuantities(tgGAEBInfo x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            try
            {
				this.dateField = System.DateTime.Today;
                this.dateFieldSpecified = true;
                this.timeField = System.DateTime.Now;
                this.timeFieldSpecified = true;
                if (x86.progSystemField != null)
                {
                    this.progSystemField = x86.progSystemField;
                }
                if (x86.progNameField != null)
                {
                    this.progNameField = x86.progNameField;
                }
            }
            catch (System.Exception ex)
            {
				FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Warning, "tgGAEBInfo::Merge", ex);
            }
        }

        public void MergeOrders(tgGAEBInfo x86, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            try
            {
				this.dateField = System.DateTime.Today;
                this.dateFieldSpecified = true;
                this.timeField = System.DateTime.Now;
                this.timeFieldSpecified = true;
            }
            catch (System.Exception ex)
            {
				FenveLin.ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Warning, "tgGAEBInfo::Merge", ex);
            }
        }


        public static bool ContainsWinGaebTag(string progSystemString)
        {
            bool TagIsOK = false;
            if (!string.IsNullOrEmpty(progSystemString))
            {
                if ((progSystemString == OwnProgramName) ||
                    progSystemString.StartsWith(OwnProgramName) ||
                    progSystemString == OldOwnProgramName)
                {
                    TagIsOK = true;
                }
            }
            return TagIsOK;
        }

        public static string GetVersionString(tgGAEBInfoVersion o)
        {
            string VersionString = null;
            switch (o)
            {
                case tgGAEBInfoVersion.Item20:
                    VersionString = "GAEB XML 2.0"; break;
                case tgGAEBInfoVersion.Item21:
                    VersionString = "GAEB XML 2.1"; break;
                case tgGAEBInfoVersion.Item30:
                    VersionString = "GAEB XML 3.0"; break;
                case tgGAEBInfoVersion.Item31:
                    VersionString = "GAEB XML 3.1"; break;
                case tgGAEBInfoVersion.Item32:
                    VersionString = "GAEB XML 3.2"; break;
                case tgGAEBInfoVersion.Item33:
                    VersionString = "GAEB XML 3.3"; break;
                case tgGAEBInfoVersion.Item34:
                    VersionString = "GAEB XML 3.4"; break;
                case tgGAEBInfoVersion.Item35:
                    VersionString = "GAEB XML 3.5"; break;
                case tgGAEBInfoVersion.Item36:
                    VersionString = "GAEB XML 3.6"; break;
                case tgGAEBInfoVersion.Item90:
                    VersionString = "GAEB 90"; break;
                default:
                    VersionString = null;
                    break;
            }
            return VersionString;
        }

        public void GetExcelExportHeaderData(FenveLin.ImExport.ExcelExportHeaderData export)
        {
			export.HeaderDataDetailsAward.GAEBInfoVersion = GetVersionString(Version);
			export.HeaderDataDetailsOffer.GAEBInfoVersion = GetVersionString(Version);

            if (Version != tgGAEBInfoVersion.Item90)
            {
                export.HeaderDataDetailsAward.GAEBInfoVersDate =    VersDate;
                export.HeaderDataDetailsAward.GAEBInfoDate =        Date;
                export.HeaderDataDetailsAward.GAEBInfoTime =        Time;
                export.HeaderDataDetailsAward.GAEBInfoProgSystem =  ProgSystem;
                export.HeaderDataDetailsAward.GAEBInfoProgName =    ProgName;
                export.HeaderDataDetailsOffer.GAEBInfoVersDate =    VersDate;
                export.HeaderDataDetailsOffer.GAEBInfoDate =        Date;
                export.HeaderDataDetailsOffer.GAEBInfoTime =        Time;
                export.HeaderDataDetailsOffer.GAEBInfoProgSystem =  ProgSystem;
                export.HeaderDataDetailsOffer.GAEBInfoProgName =    ProgName;
            }
        }

        public tgGAEBInfoVersion Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }


		[XmlIgnore()]
		public tgGAEBInfoVersion VersionAdditionalFile { get; set; }


		[System.Xml.Serialization.XmlElement(DataType = "gYearMonth")]
		public string VersDate
        {
            get
            {
                return this.versDateField;
            }
            set
            {
                this.versDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string Date
        {
            get
            {
                System.Globalization.CultureInfo ciEnUs = new System.Globalization.CultureInfo("en-US");
                return this.dateField.ToString("yyyy-MM-dd", ciEnUs);
            }
            set
            {
                System.DateTime dt;

                if (System.DateTime.TryParse(value, out dt))
                {
                    this.dateField = dt;
                    this.dateFieldSpecified = true;
                }
                else
                {
                    this.dateField = System.DateTime.MinValue;
					this.dateFieldSpecified = false;
                }
            }
        }

		public void SetDate(string value)
		{
			System.DateTime dt;

			if (System.DateTime.TryParse(value, out dt))
			{
				this.dateField = dt;
				this.dateFieldSpecified = true;
			}			
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public System.DateTime DateAsDateTime
        {
            get
            {
                return this.dateField;
            }
            set
            {
                this.dateField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateSpecified
        {
            get
            {
                return this.dateFieldSpecified;
            }
            set
            {
                this.dateFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string Time
        {
            get
            {
                System.Globalization.CultureInfo ciEnUs = new System.Globalization.CultureInfo("en-US");
                return this.timeField.ToString("HH:mm:ss", ciEnUs);
            }
            set
            {
                System.DateTime dt;

                if (System.DateTime.TryParse(value, out dt))
                {
                    this.timeField = dt;
                    this.timeFieldSpecified = true;
                }
                else
                {
                    this.timeField = System.DateTime.MinValue;
					this.timeFieldSpecified = false;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified
        {
            get
            {
                return this.timeFieldSpecified;
            }
            set
            {
                this.timeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string ProgSystem
        {
            get
            {
                return this.progSystemField;
            }
            set
            {
                this.progSystemField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string ProgName
        {
            get
            {
                return this.progNameField;
            }
            set
            {
                this.progNameField = value;
            }
        }

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string ProgSystemAdditionalFile { get; set; }

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string ProgNameAdditionalFile { get; set; }

		public tgGAEBInfoCertific Certific
        {
            get
            {
                return this.certificField;
            }
            set
            {
                this.certificField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CertificSpecified
        {
            get
            {
                return this.certificFieldSpecified;
            }
            set
            {
                this.certificFieldSpecified = value;
            }
        }

        public virtual string Serialize()
        {

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetType());

            System.IO.MemoryStream XmlStream = new System.IO.MemoryStream();

            serializer.Serialize(XmlStream, this);

            XmlStream.Seek(0, System.IO.SeekOrigin.Begin);

            System.IO.StreamReader sr = new System.IO.StreamReader(XmlStream);

            string Xml = sr.ReadToEnd();

            return Xml;

        }

        public static bool Deserialize(string xml, out tgGAEBInfo obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                System.Xml.XmlTextReader xtr = new System.Xml.XmlTextReader(new System.IO.StringReader(xml));
                xtr.XmlResolver = null;
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(tgGAEBInfo));
                obj = (tgGAEBInfo)serializer.Deserialize(xtr);
                return true;
            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public virtual bool SaveToFile(string fileName, out System.Exception exception)
        {
            exception = null;
            try
            {
                string Xml = this.Serialize();

                System.IO.FileInfo xmlFile = new System.IO.FileInfo(fileName);

                System.IO.StreamWriter xmlStreamWriter = xmlFile.CreateText();

                xmlStreamWriter.WriteLine(Xml);

                xmlStreamWriter.Close();

                return true;

            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static bool LoadFromFile(string fileName, out tgGAEBInfo obj, out System.Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                // read the file
                System.IO.FileStream xmlStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                System.IO.StreamReader sr = new System.IO.StreamReader(xmlStream);

                string Xml = sr.ReadToEnd();

                sr.Close();

                xmlStream.Close();

                return tgGAEBInfo.Deserialize(Xml, out obj, out exception);

            }
            catch (System.Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class ObjectType : IXml2Tree
    {

        private System.Xml.XmlNode[] anyField;

        private string idField;

        private string mimeTypeField;

        private string encodingField;

        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        {
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlNode[] Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MimeType
        {
            get
            {
                return this.mimeTypeField;
            }
            set
            {
                this.mimeTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Encoding
        {
            get
            {
                return this.encodingField;
            }
            set
            {
                this.encodingField = value;
            }
        }
    }
}
