/*
 * Holds a GAEB document rooted at the XML element "GAEB" and moves it between four forms: XML
 * text, a parsed GAEB 90 node tree, the application's display tree, and several export formats.
 * Data comes in through LoadFromFile and Deserialize, or through the constructor that takes a GAEB
 * 90 tree. It goes to the display through UpdateTree and can then take in bidder, quantity, order,
 * Excel or GAEB 90 data through the Merge and Apply methods. It leaves through SaveToFile or the
 * GAEB 90, X84, X31, X86 and Excel builders, and most of the item-level work is passed on to the
 * Award object. Static state is shared by every instance: one counter feeds both ID builders, and
 * a statistics reference exists only while Deserialize runs so the unknown-node handler has
 * somewhere to report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.DataObjects;
using FenveLin.Import;
using FenveLin.LoadStatistics;
using FenveLin.Tools;

namespace GaebXmlData
{
	/// <summary>
	/// XmlSerializer binds this class to the root element named GAEB; with IsNullable set to false
	/// the root is never written as a nil element.
	/// </summary>
	[XmlRootAttribute("GAEB", IsNullable=false)]
	public class tgGAEB : IXml2Tree
	{
		/// <summary>
		/// Format used by BuildAwardUniqueID: the counter in plain decimal, then an optional
		/// underscore and postfix. For example, counter 7 and raw postfix "1.2" give "ID7_1_2".
		/// </summary>
		private const string _idFormatString = "ID{0:D}{1}{2}";
		/// <summary>
		/// Format used by BuildAwardUniqueNewID: the counter padded to five digits, so counter 42
		/// gives "NEU00042" and counter 123456 gives "NEU123456", because D5 only sets a minimum
		/// width.
		/// </summary>
		private const string _idFormatStringNewId = "NEU{0:D5}";
		/// <summary>
		/// Backing field for the GAEBBackup element, which is serialized in its own namespace
		/// rather than the document's default one.
		/// </summary>
		private tgGAEB_x83_backup gAEBBackup;
		private tgVendorBlock vendorBlock;
		private tgGAEBInfo gAEBInfoField;
		private tgPrjInfo prjInfoField;
		private tgInvoiceHeader invoiceHeaderField;
		private tgAward awardField;
		private tgAddText[] addTextField;
		private SignatureType[] signatureField;
		private string spaceField;
		/// <summary>
		/// Source format of the loaded data. It is GAEBXML after the default constructor and GAEB90
		/// only when built from a GAEB 90 tree. GetDAType uses it to choose between the "X" and "D"
		/// prefixes, and UpdateTree only maps the DP value to an X file type when it is GAEBXML.
		/// </summary>
		private FenveLin.InfoClass.GAEBType _gaebFormatType;
		/// <summary>
		/// Kind of file loaded as the main document. The GAEB 90 constructor sets the d-variants
		/// and UpdateTree sets the x-variants, and UpdateTree copies the value into
		/// InfoClass.RequestLoaded.
		/// </summary>
		private FenveLin.InfoClass.FileLoadedType _mainFileType;
		/// <summary>
		/// Item-number mask for GAEB 90 output. It is taken from the build info on GAEB 90 import,
		/// rebuilt from the BoQ breakdown by GetGAEB90Export, and used as stored by GetD84Export.
		/// </summary>
		private FenveLin.Import.OzMask _ozMaskGaeb90;
		/// <summary>
		/// Cache for ContainsX86BillMarker: null means not yet computed. Merge, MergeQuantities and
		/// MergeOrders reset it to null because the merged data can change the answer.
		/// </summary>
		private bool? _x86BillMarker;
		/// <summary>
		/// Style strings for the single-line edit boxes that MarkupElementsInvoice builds. The 40
		/// variant caps input at 40 characters and the 3 variant at 3, and both turn off wrapping
		/// and the vertical scroll bar.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public const string _additionalTextBoxStyle40 = "MaxLines:1;MaxLength:40;TextWrapping:NoWrap;" +
			"VerticalScrollBarVisibility:Disabled;";
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public const string _additionalTextBoxStyle3 = "MaxLines:1;MaxLength:3;TextWrapping:NoWrap;" +
			"VerticalScrollBarVisibility:Disabled;";
		/// <summary>
		/// Klartext im Xml-Baum
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public const string GAEBInfoNodeName = "GAEB Info";

		#region statics
        /// <summary>
        /// Shared by BuildAwardUniqueID and BuildAwardUniqueNewID, so IDs from both builders come
        /// from one rising sequence. It starts at 1 and is never reset in the code shown here.
        /// </summary>
        public static int _counter = 1; //counter for adding ids
        /// <summary>
        /// Statistics used by serializer_UnknownNode, which as an event handler cannot be given
        /// them as a parameter. Deserialize sets this field before parsing and clears it
        /// afterwards, so the handler only has a target while a Deserialize call is running.
        /// </summary>
        private static FenveLin.LoadStatistics.LoadStatistics _loadStatistics = null;
        #endregion statics

		/// <summary>
		/// Holds counters that are kept outside the serialized data. The constructor starts
		/// PositionCount at 0 for every instance.
		/// </summary>
		public class InternalInfo
		{
			public int PositionCount
			{
				get;
				set;
			}

		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public InternalInfo MyInternalInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Namespace prefixes passed to XmlSerializer.Serialize. Serialize fills it on first use,
		/// so later calls reuse the same prefix mapping.
		/// </summary>
		private System.Xml.Serialization.XmlSerializerNamespaces _ns = new System.Xml.Serialization.XmlSerializerNamespaces();

		/// <summary>
		/// Parameterless constructor needed by XmlSerializer. It leaves every content part null, so
		/// an object built here and not filled in has no Award, and methods that use Award without
		/// checking it would fail.
		/// </summary>
		public tgGAEB()
		{
			MyInternalInfo = new InternalInfo() { PositionCount = 0 };

			this.gAEBInfoField = null;
			this.prjInfoField = null;
			this.awardField = null;
			this.addTextField = null;
			this.signatureField = null;
			this.spaceField = null;
			this._gaebFormatType = FenveLin.InfoClass.GAEBType.GAEBXML;
			this._ozMaskGaeb90 = null;
			this._mainFileType = FenveLin.InfoClass.FileLoadedType.none;
			this._x86BillMarker = null;
		}

		/// <summary>
		/// Builds the object from a parsed GAEB 90 tree. Header texts are collected first, the
		/// award and its items are built by tgAward, and then the remaining top-level nodes are
		/// scanned: trailing contract-rule pages become AddText, and unparsed line nodes become
		/// warnings. SetHeaderData runs last because it writes into Award.AwardInfo and PrjInfo,
		/// which must already exist.
		/// </summary>
		public tgGAEB(GAEBBuildInfo buildInfo, GAEB90RootNode importData, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
			: this()
		{
			// Header data is extracted before tgAward reads the same import tree, and it is only
			// applied at the end through SetHeaderData.
			HeaderData hd = FenveLin.Import.ClassConverter.ToHeaderData(importData);

            _ozMaskGaeb90 = buildInfo.OzMask;


            gAEBInfoField = new tgGAEBInfo();
            // Marks the version as 90 so SaveToFile knows to swap in a 3.3 info block temporarily
            // when writing XML.
            gAEBInfoField.Version = tgGAEBInfoVersion.Item90;

            prjInfoField = new tgPrjInfo();

            invoiceHeaderField = null;

            // Overrides the GAEBXML default set by this(), which sends GetDAType and UpdateTree
            // down their GAEB 90 paths.
            _gaebFormatType = FenveLin.InfoClass.GAEBType.GAEB90;

            awardField = new tgAward(buildInfo, importData, loadStatistics);

            // Maps the exchange phase read by tgAward to a d-file type, with each Z variant folded
            // into its base phase. For example, Item86ZE gives d86, and any phase not listed, such
            // as Item80, gives other.
            switch (awardField.DP)
            {
                case tgAwardDP.Item81: _mainFileType = FenveLin.InfoClass.FileLoadedType.d81; break;
                case tgAwardDP.Item82: _mainFileType = FenveLin.InfoClass.FileLoadedType.d82; break;
                case tgAwardDP.Item83:
                case tgAwardDP.Item83Z: _mainFileType = FenveLin.InfoClass.FileLoadedType.d83; break;
                case tgAwardDP.Item84:
                case tgAwardDP.Item84Z: _mainFileType = FenveLin.InfoClass.FileLoadedType.d84; break;
                case tgAwardDP.Item85: _mainFileType = FenveLin.InfoClass.FileLoadedType.d85; break;
                case tgAwardDP.Item86:
                case tgAwardDP.Item86Z:
                case tgAwardDP.Item86ZE:
                case tgAwardDP.Item86ZR: _mainFileType = FenveLin.InfoClass.FileLoadedType.d86; break;
                default: _mainFileType = FenveLin.InfoClass.FileLoadedType.other; break;
            }

            List<tgAddText> atlist = new List<tgAddText>();
            foreach (GAEB90Node gn in importData.Children)
            {
                switch (gn.Type)
                {
                    // A trailing contract-rule node is turned into AddText entries, one per child
                    // page. Setting Consumed marks the node as handled so it is not turned into
                    // text a second time.
                    case TNode.VertraglRegelNachspann:
                        if (!gn.Consumed)
                        {
                            List<GAEB90Node> children = gn.Children;
                            if ((children != null) && (children.Count > 0))
                            {
                                foreach (GAEB90Node subnode in children)
                                {
                                    tgAddText at = new tgAddText(subnode);
                                    atlist.Add(at);
                                    at = null;
                                }
                            }
                            gn.Consumed = true;
                        }
                        break;
                    // A Zeile node holds a raw line that the parser could not fit anywhere. Each
                    // one produces a warning in the general list and in the award messages, with a
                    // text chosen by the line's length.
                    case TNode.Zeile:
                        if (!string.IsNullOrEmpty(gn.Data))
                        {
                            int mylen = gn.Data.Length;
                            // For lines longer than 70 characters, the last six characters are
                            // quoted in the warning text. Shorter lines get the generic message
                            // W2140.
                            if (mylen > 70)
                            {
                                string numpart = gn.Data.Substring(mylen - 6, 6);
                                // The heading "Fehler bei LV-Verarbeitung" is added only once per
                                // statistics object, and the result tells whether this call was
                                // the first. Only that first problem line can get the extra note
                                // about line type 31, so the note appears at most once per load.
                                bool first = loadStatistics.AddWarningOnce("Fehler bei LV-Verarbeitung");
                                string werr = "Zeile " + numpart + " konnte nicht verarbeitet werden.";
                                if (first && gn.Data.StartsWith("31"))
                                {
                                    loadStatistics.AddWarning("Da die betroffene Zeile die Zeilenart 31 hat, ist es möglich, dass erhebliche Teile des Leistungsverzeichnisses falsch onder nicht angezeigt werden.");
                                    werr += "[nl]Da die betroffene Zeile die Zeilenart 31 hat, ist es möglich, dass erhebliche Teile des Leistungsverzeichnisses falsch onder nicht angezeigt werden.";
                                    FenveLin.LoadStatistics.tMessage bx1 = new FenveLin.LoadStatistics.tMessage(
                                     "W2138", "GAEB_DA_XML.Designer", "GaebXmlData.tgGAEB", "tgGAEB",
                                     "Warning", "Fehler bei LV-Verarbeitung", werr);
                                    loadStatistics.AddWarning(werr);
                                    loadStatistics.MessagesAward.AddWarning(bx1);
                                }
                                else
                                {
                                    FenveLin.LoadStatistics.tMessage bm1 = new FenveLin.LoadStatistics.tMessage(
                                     "W2139", "GAEB_DA_XML.Designer", "GaebXmlData.tgGAEB", "tgGAEB",
                                     "Warning", "Fehler bei LV-Verarbeitung", werr);
                                    loadStatistics.AddWarning(werr);
                                    loadStatistics.MessagesAward.AddWarning(bm1);
                                }
                            }
                            else
                            {
                                loadStatistics.AddWarning("Fehler bei LV-Verarbeitung");
                                string wer0 = "Eine Zeile konnte nicht verarbeitet werden.";
                                FenveLin.LoadStatistics.tMessage b10 = new FenveLin.LoadStatistics.tMessage(
                                 "W2140", "GAEB_DA_XML.Designer", "GaebXmlData.tgGAEB", "tgGAEB",
                                 "Warning", "Fehler bei LV-Verarbeitung", wer0);
                                loadStatistics.AddWarning(wer0);
                                loadStatistics.MessagesAward.AddWarning(b10);
                            }
                        }
                        else
                        {
                            // A Zeile node with null or empty data still counts as a line that
                            // could not be processed, and is reported with its own message W2141.
                            loadStatistics.AddWarning("Fehler bei LV-Verarbeitung");
                            string wer1 = "Eine leere Zeile konnte nicht verarbeitet werden.";
                            FenveLin.LoadStatistics.tMessage b20 = new FenveLin.LoadStatistics.tMessage(
                             "W2141", "GAEB_DA_XML.Designer", "GaebXmlData.tgGAEB", "tgGAEB",
                             "Warning", "Fehler bei LV-Verarbeitung", wer1);
                            loadStatistics.AddWarning(wer1); ;
                            loadStatistics.MessagesAward.AddWarning(b20);
                        }
                        break;
                    default:
                        break;
                }
            }

            // An empty list becomes an empty array, not null, so AddText is never null after GAEB
            // 90 import. UpdateTree and GetGAEB90Export then skip it because of their length
            // checks.
            this.addTextField = atlist.ToArray();
            SetHeaderData(hd);
        }

        // Alle Texte die im Kopf (Headerdata) sind noch übertragen
        public bool SetHeaderData(HeaderData headerData)
        {
            bool ret = false;
            // Does nothing and returns false unless Award, AwardInfo, PrjInfo and headerData are
            // all present. The return value is true only when a project label was copied, whatever
            // other fields were set.
            if ((this != null) && (this.Award != null) && (this.Award.AwardInfo != null) && (this.PrjInfo != null) && (headerData != null))
            {
                if ((headerData.LblPrj != null) && (headerData.LblPrj.Length > 0))
                {
                    this.PrjInfo.LblPrj = headerData.LblPrj;
                    ret = true;
                }
                if (headerData.Descrip != null && headerData.Descrip.Length > 0)
                {
                    this.PrjInfo.Descrip = new tgFText(headerData.Descrip, true);
                }
                if (this.Award != null)
                {
                    // The owner and contractor addresses are assigned without a null check here
                    // because the AGAddress and ANAddress setters ignore null. Address arrays are
                    // only replaced when the header actually holds entries, so an empty header
                    // array keeps any existing ones.
                    this.AGAddress = headerData.OwnAddress;
                    if ((headerData.RequesterAddresses != null) && (headerData.RequesterAddresses.Length > 0))
                    {
                        this.RequesterAddresses = headerData.RequesterAddresses;
                    }
                    this.ANAddress = headerData.CTRAddress;
                    if ((headerData.CnstSiteAddresses != null) && (headerData.CnstSiteAddresses.Length > 0))
                    {
                        this.CnstSiteAddresses = headerData.CnstSiteAddresses;
                    }
                    if ((headerData.NotifSiteAddresses != null) && (headerData.NotifSiteAddresses.Length > 0))
                    {
                        this.NotifSiteAddresses = headerData.NotifSiteAddresses;
                    }
                }

                if ((this.Award != null) && (this.Award.AwardInfo != null))
                {
                    if (headerData.CatSpecified)
                    {
                        // Each optional header field is copied only when its Specified flag or
                        // non-empty text says it is present, and the matching Specified flag on
                        // AwardInfo is raised so the serializer writes it.
                        this.Award.AwardInfo.Cat = FenveLin.EnumConverter.ConvertToAwardInfoCat(headerData.Cat);
                    }

                    if (headerData.SpecialCatSpecified)
                    {
                        this.Award.AwardInfo.SpecialType = FenveLin.EnumConverter.Convert(headerData.SpecialCat);
                        this.Award.AwardInfo.SpecialTypeSpecified = true;
                    }
                    if ((headerData.Currency != null) && (headerData.Currency.Length > 0))
                    {
                        this.Award.AwardInfo.Cur = headerData.Currency;
                    }
                    if ((headerData.CurrencyLong != null) && (headerData.CurrencyLong.Length > 0))
                    {
                        this.Award.AwardInfo.CurLbl = headerData.CurrencyLong;
                    }
                    // The bid date from the header goes into GAEBInfo's date, not into AwardInfo.
                    // It is skipped when GAEBInfo is null.
                    if (headerData.BidDateSpecified && (this.GAEBInfo != null))
                    {
                        this.GAEBInfo.DateAsDateTime = headerData.BidDate;
                        this.GAEBInfo.DateSpecified = true;
                    }
                    if (headerData.OpenDateSpecified)
                    {
                        this.Award.AwardInfo.OpenDateField = headerData.OpenDate;
                        this.Award.AwardInfo.OpenDateSpecified = true;

                        // The opening time is only taken together with an opening date. A time
                        // without a date is dropped.
                        if (headerData.OpenTimeSpecified)
                        {
                            this.Award.AwardInfo.OpenTimeField = headerData.OpenTime;
                            this.Award.AwardInfo.OpenTimeSpecified = true;
                        }
                    }
                    if (headerData.EvalEndSpecified)
                    {
                        this.Award.AwardInfo.EvalEndField = headerData.EvalEnd;
                        this.Award.AwardInfo.EvalEndSpecified = true;
                    }
                    if (headerData.SubmLoc != null && headerData.SubmLoc.Length > 0)
                    {
                        this.Award.AwardInfo.SubmLoc = headerData.SubmLoc;
                    }

                    if (headerData.CnstStartSpecified)
                    {
                        this.Award.AwardInfo.CnstStartField = headerData.CnstStart;
                        this.Award.AwardInfo.CnstStartSpecified = true;

                    }

                    if (headerData.CnstEndSpecified)
                    {
                        this.Award.AwardInfo.CnstEndField = headerData.CnstEnd;
                        this.Award.AwardInfo.CnstEndSpecified = true;
                    }
                    if (headerData.CnstEndSpecified)
                    {
                        this.Award.AwardInfo.CnstEndField = headerData.CnstEnd;
                        this.Award.AwardInfo.CnstEndSpecified = true;

                    }

                }

                // A null BidCommPerm leaves the project setting unchanged. True and false both set
                // the Specified flag, so an explicit "No" is still written out.
                if (headerData.BidCommPerm.HasValue)
                {
                    if (this.PrjInfo == null)
                    {
                        this.PrjInfo = new tgPrjInfo();
                    }
                    if (headerData.BidCommPerm.Value)
                    {
                        this.PrjInfo.BidCommPerm = tgYesNo.Yes;
                        this.PrjInfo.BidCommPermSpecified = true;

                    }
                    else
                    {
                        this.PrjInfo.BidCommPerm = tgYesNo.No;
                        this.PrjInfo.BidCommPermSpecified = true;

                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// The vendor block is serialized as an element in its own namespace. Serialize registers a
        /// prefix for that namespace.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.wingaeb.de/toBeReleased")]
        public tgVendorBlock VendorBlock
        {
            get
            {
                return this.vendorBlock;
            }
            set
            {
                this.vendorBlock = value;
            }
        }
        /// <summary>
        /// Backup copy of an earlier state, serialized in the same separate namespace as
        /// VendorBlock. The implicit conversion at the end of the class builds such a backup from a
        /// tgGAEB.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.wingaeb.de/toBeReleased")]
        public tgGAEB_x83_backup GAEBBackup
        {
            get
            {
                return this.gAEBBackup;
            }
            set
            {
                this.gAEBBackup = value;
            }
        }

        /// <summary>
        /// Builds a short label for the exchange phase, such as "X83 Angebotsaufforderung" or "D86
        /// Abrechnung". It returns an empty string when no check matches, including when Award is
        /// null, because every check then returns null and null == true is false.
        /// </summary>
        public String GetDAType()
        {
            string gaebform, dasub = "";

            if (GaebFormatType == FenveLin.InfoClass.GAEBType.GAEBXML)
            {
                gaebform = "X";
            }
            else
            {
                gaebform = "D";
            }



            // The checks run in a fixed order and the first match wins. HasDA84 is tested before
            // IsDA83, so a document that both IsDA83 and HasDA84 accept is labelled 84.
            if (IsDA80() == true)
            {
                dasub = gaebform + "80" + " LV Katalog";
            }
            else if (IsDA81() == true)
            {
                dasub = gaebform + "81" + " Leistungsbeschreibung";
            }
            else if (IsDA82() == true)
            {
                dasub = gaebform + "82" + " Kostenanschlag";
            }
            else if (HasDA84() == true)
            {
                dasub = gaebform + "84" + " Angebotsabgabe";
            }
            else if (IsDA83() == true)
            {
                dasub = gaebform + "83" + " Angebotsaufforderung";
            }
            else if (IsDA85() == true)
            {
                dasub = gaebform + "85" + " Nebenangebot";
            }
            else if (IsDA86() == true)
            {
                // For phase 86 the label depends on whether the data is billing data: a bill
                // marker in the project info, or the global editable-86 mode, gives "Abrechnung",
                // and otherwise it is "Auftragserteilung".
                if (ContainsX86BillMarker() || FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
                {
                    dasub = gaebform + "86" + " Abrechnung";
                }
                else
                {
                    dasub = gaebform + "86" + " Auftragserteilung";
                }
            }

            return dasub;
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

        #region SerializeObject
        /// PrjInfo 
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

        /// InvoiceHeader (zu wingaeb DA86/DA11)
        public tgInvoiceHeader InvoiceHeader
        {
            get
            {
                return this.invoiceHeaderField;
            }
            set
            {
                this.invoiceHeaderField = value;
            }
        }

        /// <summary>
        /// XmlSerializer calls a method named ShouldSerialize plus the property name before writing
        /// that property. Returning false means InvoiceHeader is never written by Serialize, even
        /// when it is set, although it can still be read on Deserialize.
        /// </summary>
        public bool ShouldSerializeInvoiceHeader()
        {
            return false; //wurde weggelassen weil sie anscheinend im Header drinnen ist. GAEB_DA-ALL.xsd suchefehlgeschlagen
        }

		// D83 and D84(X83, X84) -> unterschied zu D81 und D83
		/// AWARD.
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


		// X83/X84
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

		// X83/X84/X85/X87
		[System.Xml.Serialization.XmlElementAttribute("Signature", Namespace = "http://www.w3.org/2000/09/xmldsig#")]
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

		// wohl überall
		/// https://stackoverflow.com/questions/1819123/xml-deprecated-xml-space-attribute-disallowed-by-xml-schema
		[System.Xml.Serialization.XmlAttributeAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.w3.org/XML/1998/namespace")]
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
		#endregion SerializeObject

		#region Serialize
		/// <summary>
		/// Serializes the whole object with xmlNamespace as the default namespace, using tab
		/// indentation and CRLF line breaks, and returns the XML as a string. Any failure is logged
		/// to the global file log and rethrown to the caller.
		/// </summary>
		public virtual string Serialize(string xmlNamespace)
		{
			try
			{
				XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(tgGAEB), xmlNamespace);

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.NewLineChars = "\r\n";
				settings.Indent = true;
				settings.IndentChars = "\t";

				MemoryStream ms = new MemoryStream();
				System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms, settings);
				// The extra prefix is registered only while the namespace list is empty, so
				// repeated calls on one instance do not add the same prefix twice.
				if (this._ns.Count == 0)
				{
					this._ns.Add("wingaeb", "http://www.wingaeb.de/toBeReleased");
				}

				s.Serialize(writer, this, this._ns);

				// The XML is written into a memory stream, so it is rewound to the start before
				// being read back as text.
				ms.Seek(0, SeekOrigin.Begin);
				return (new StreamReader(ms)).ReadToEnd();
			}
			catch (System.Exception ex)
			{
				FenveLin.ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::Serialize()", ex);
				throw;
			}
		}
		#endregion Serialize

		#region deserialize
		/// <summary>
		/// Parses XML text into a new tgGAEB. It returns false and sets exception when parsing
		/// throws. If the root element is not GAEB, nothing is parsed, obj stays null and the
		/// method still returns true, so callers must check obj as well as the return value.
		/// </summary>
		public static bool Deserialize(string xml, out tgGAEB obj, out System.Exception exception, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			// Gives serializer_UnknownNode a target for its warnings during this call. The field
			// is cleared again at the end whether or not parsing succeeded.
			_loadStatistics = loadStatistics;
			exception = null;
			obj = null;
			bool ret = false;
			try
			{
				// Non-breaking spaces, written either as the HTML entity or as the U+00A0
				// character, become plain spaces before parsing.
				xml = xml.Replace("&nbsp;", " ");
				xml = xml.Replace("\u00a0", " ");

				// Removes the namespace prefix from BidUpDownReq so the element is read in the
				// document's default namespace and binds to the matching property.
				xml = xml.Replace("wingaeb:BidUpDownReq", "BidUpDownReq");


				System.IO.StringReader textReader = new System.IO.StringReader(xml);

                XmlReaderSettings xmlsettings = new XmlReaderSettings();
                xmlsettings.IgnoreComments = true;
                xmlsettings.IgnoreProcessingInstructions = true;
                xmlsettings.IgnoreWhitespace = true;
                // Turning off CheckCharacters lets text with characters outside the XML character
                // range load instead of failing the whole document.
                xmlsettings.CheckCharacters = false;
                using (System.Xml.XmlReader reader = XmlReader.Create(textReader, xmlsettings))
                {

                    if (reader.IsStartElement("GAEB"))
					{
						// The serializer is built with the root's own xmlns as its default
						// namespace, so documents of different schema versions bind to the same
						// classes.
						string xmlnamesapce = reader["xmlns"];

						XmlSerializer serializer = new XmlSerializer(typeof(tgGAEB), xmlnamesapce);

						serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);

						obj = (tgGAEB)serializer.Deserialize(reader);
					}
				}
				ret = true;
			}
			catch (Exception ex)
			{
				exception = ex;
				ret = false;
				FenveLin.ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::Deserialize()", ex);
			}
			_loadStatistics = null;
			return ret;
		}

		/// <summary>
		/// Called by XmlSerializer for every node it cannot map to a property. It reports each such
		/// element or other node as a warning with its line number and any text content, under code
		/// W2209.
		/// </summary>
		private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
		{
			// Attributes are skipped, and so are prefixed names, for which Name differs from
			// LocalName. Only unprefixed elements and other non-attribute nodes are reported.
			if (e.Name == e.LocalName && e.NodeType != XmlNodeType.Attribute) // case sensitive
			{
				string nodetype = e.NodeType == XmlNodeType.Element ? "Element" : "Objekt";
				string content = String.IsNullOrEmpty(e.Text) ? null : String.Format(" mit Inhalt: \"{0}\"", e.Text);
				string msg = String.Format("In Zeile {0} ist ein unbekanntes {1}: \"{2}\"{3}", e.LineNumber, nodetype, e.Name, content);

				_loadStatistics.AddWarning("Unbekanntes XML Objekt");
				_loadStatistics.AddWarning(msg);

				FenveLin.LoadStatistics.tMessage wm = new FenveLin.LoadStatistics.tMessage(
				 "W2209", "tgGAEB", "tgGAEB", "XmlSerializer",
				 "Warning", "Unbekanntes Element", msg);
				_loadStatistics.MessagesAward.AddWarning(wm);
			}
		}
		#endregion deserialize

		#region SaveToFile
		/// <summary>
		/// Writes the object to fileName as XML and returns true on success. On failure the
		/// exception is returned, not thrown, and the global version set during the call is not
		/// reset.
		/// </summary>
		public virtual bool SaveToFile(string fileName, bool saveAnX84, out System.Exception exception)
		{
			bool ret = false;
			exception = null;
			try
			{
				// Default namespace. It stays in use when GAEBInfo is missing, when the version is
				// neither 3.2 nor 3.3, or when the award phase is not one of the listed ones.
				string xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/200407";

                bool wasVersion90 = false;

                if (this.GAEBInfo != null)
                {
                    // Version 90 cannot be written as XML, so the info block is replaced with this
                    // program's own 3.3 info for the save. Only the Version value is put back
                    // afterwards; the replaced info object itself is not restored.
                    if(this.GAEBInfo.Version == tgGAEBInfoVersion.Item90)
                    {
                        wasVersion90 = true;
                        this.GAEBInfo = tgGAEBInfo.GetOwnInfo(tgGAEBInfoVersion.Item33);
                    }
                }

				if (this.GAEBInfo != null)
				{
					if (this.GAEBInfo.Version == tgGAEBInfoVersion.Item32)
					{
						// The global version is set before serializing so that other parts of the
						// code can read it while Serialize runs. It is reset to None once the file
						// has been written.
						ParserGlobals.Instance.CurrentGaebVersion = FenveLin.GaebVersion.Version32;

						// Saving as X84 forces the DA84 namespace whatever the award phase is.
						// Otherwise the namespace follows Award.DP, which requires Award to be
						// non-null on this path.
						if (saveAnX84)
							xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA84/3.2";
						else
						{
							switch (Award.DP)
							{
								case tgAwardDP.Item31: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA31/3.2"; break;
								case tgAwardDP.Item80: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA80/3.2"; break;
								case tgAwardDP.Item81: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA81/3.2"; break;
								case tgAwardDP.Item82: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA82/3.2"; break;
								case tgAwardDP.Item83: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA83/3.2"; break;
								case tgAwardDP.Item84: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA84/3.2"; break;
								case tgAwardDP.Item85: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA85/3.2"; break;
								case tgAwardDP.Item86: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA86/3.2"; break;
							}
						}
					}
					else if (this.GAEBInfo.Version == tgGAEBInfoVersion.Item33)
					{
						ParserGlobals.Instance.CurrentGaebVersion = FenveLin.GaebVersion.Version33;

						if (saveAnX84)
							xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA84/3.3";
						else
						{
							switch (Award.DP)
							{
								case tgAwardDP.Item31: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA31/3.3"; break;
								case tgAwardDP.Item80: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA80/3.3"; break;
								case tgAwardDP.Item81: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA81/3.3"; break;
								case tgAwardDP.Item82: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA82/3.3"; break;
								case tgAwardDP.Item83: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA83/3.3"; break;
								case tgAwardDP.Item84: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA84/3.3"; break;
								case tgAwardDP.Item85: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA85/3.3"; break;
								case tgAwardDP.Item86: xmlNamespace = "http://www.gaeb.de/GAEB_DA_XML/DA86/3.3"; break;
							}
						}
					}
				}
				else
				{
					ParserGlobals.Instance.CurrentGaebVersion = FenveLin.GaebVersion.Version31;
				}

				string serialized = this.Serialize(xmlNamespace);
				// FileMode.Create overwrites any existing file. The text is written as UTF-8 with
				// a trailing line break added by WriteLine.
				using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                {
					using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.UTF8))
                    {
                        sw.WriteLine(serialized);
						sw.Close();
                    }
				}
				ret = true;

				ParserGlobals.Instance.CurrentGaebVersion = FenveLin.GaebVersion.None;

                if (wasVersion90) this.GAEBInfo.Version = tgGAEBInfoVersion.Item90;

				ret = true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
			}

			return ret;
		}

		#endregion SaveToFile



		#region LoadFromFile
		/// <summary>
		/// Reads a file in two passes. The first pass only reads the encoding declared in the XML
		/// declaration; the second pass reads the whole text with that encoding and passes it to
		/// Deserialize, whose result and exception are returned. If the first pass fails, UTF-8 is
		/// never used as a fallback; the method returns false straight away.
		/// </summary>
		public static bool LoadFromFile(string fileName, out tgGAEB obj, out System.Exception exception, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			exception = null;
			obj = null;

			System.Text.Encoding usedEncoding = System.Text.Encoding.UTF8;

			try
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					using (System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(fs))
					{
						// With no XmlResolver the reader does not fetch external resources.
						// MoveToContent reads just far enough to learn the encoding.
						xr.XmlResolver = null;
						xr.MoveToContent();
						usedEncoding = xr.Encoding;
					}
				}
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
			try
			{
				using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					System.IO.StreamReader sr = new System.IO.StreamReader(fs, usedEncoding);
					string xmldata = sr.ReadToEnd();
					sr.Close();

					// Removes trailing NUL characters, for example from padded files, which would
					// otherwise make the XML parser fail after the root element.
					xmldata = xmldata.TrimEnd('\0');

					return Deserialize(xmldata, out obj, out exception, loadStatistics);
				}
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}

		#endregion LoadFromFile

		#region interface IXmlTemplate
		/// <summary>
		/// Read-only; only the constructors set it. See _gaebFormatType.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public InfoClass.GAEBType GaebFormatType
		{
			get
			{
				return this._gaebFormatType;
			}
		}

		/// <summary>
		/// Extension (with dot) of the file last loaded into this object; set by the handler that loads it.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string LastExtension { get; set; }

		/// <summary>
		/// Settable by callers, and also overwritten by UpdateTree whenever an XML award with a DP
		/// value is shown.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public InfoClass.FileLoadedType MainFileType
		{
			get
			{
				return this._mainFileType;
			}
			set
			{
				this._mainFileType = value;
			}
		}

		/// <summary>
		/// Display name of the project: the label if it has one, else the name, else an empty
		/// string. The result is never null.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string ProjectName
		{
			get
			{
				string ret = "";
				if (this.prjInfoField != null)
				{
					if (this.prjInfoField.LblPrj != null && this.prjInfoField.LblPrj.Length > 0)
					{
						ret = this.prjInfoField.LblPrj;
					}
					else if (this.prjInfoField.NamePrj != null && this.prjInfoField.NamePrj.Length > 0)
					{
						ret = this.prjInfoField.NamePrj;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Returns only the project label, or an empty string. GetGAEB90Export and GetD84Export use
		/// it for the project description field.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string ProjectLbl
		{
			get
			{
				string ret = "";
				if (this.PrjInfo != null)
				{
					if (this.prjInfoField.LblPrj != null && this.prjInfoField.LblPrj.Length > 0)
					{
						ret = this.prjInfoField.LblPrj;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Label of the bill of quantities, or an empty string when any link from Award down to the
		/// label is missing.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string LVLbl
		{
			get
			{
				string ret = "";
				if (this.Award != null && this.Award.BoQ != null && this.Award.BoQ.BoQInfo != null &&
					this.Award.BoQ.BoQInfo.LblBoQ != null && this.Award.BoQ.BoQInfo.LblBoQ.Length > 0)
				{
					ret = this.Award.BoQ.BoQInfo.LblBoQ;
				}
				return ret;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string LVName
		{
			get
			{
				string ret = "";
				if (this.awardField != null && this.awardField.BoQ != null && this.awardField.BoQ.BoQInfo != null &&
					this.awardField.BoQ.BoQInfo.Name != null && this.awardField.BoQ.BoQInfo.Name.Length > 0)
				{
					ret = this.awardField.BoQ.BoQInfo.Name;
				}
				return ret;
			}
		}

		/// <summary>
		/// First name line of the owner's address, or an empty string. The GAEB 90 exports use it
		/// unless copy protection fixes the owner identifier.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string AGName
		{
			get
			{
				string ret = "";
				if (this.Award != null && this.Award.OWN != null && this.Award.OWN.Address != null)
				{
					if (this.Award.OWN.Address.Name1 != null && this.Award.OWN.Address.Name1.Length > 0)
					{
						ret = this.Award.OWN.Address.Name1;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Same lookup as AGName, but on Name1FromFile, the name as it stood in the loaded file.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string AGNameFromFile
		{
			get
			{
				string ret = "";
				if (Award != null && Award.OWN != null && Award.OWN.Address != null)
				{
					if (!string.IsNullOrEmpty(Award.OWN.Address.Name1FromFile))
					{
						ret = Award.OWN.Address.Name1FromFile;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Contractor's first name line. Reading gives an empty string when there is no contractor
		/// address; writing does nothing in that case.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string ANName
		{
			get
			{
				string ret = "";
				if (Award?.CTR?.Address != null)
				{
					if (!string.IsNullOrEmpty(Award.CTR.Address.Name1))
					{
						ret = Award.CTR.Address.Name1;
					}
				}
				return ret;
			}
			// When the address has an edit span for the name, the new text goes into the span's
			// content so an open editor shows it. Otherwise SetName1 stores it on the address.
			set
			{
				if (Award?.CTR?.Address != null)
				{
					if (Award.CTR.Address.Name1EditSpan != null)
						Award.CTR.Address.Name1EditSpan.Content = value;
					else
						Award.CTR.Address.SetName1(value);
				}
			}
		}
		
		/// <summary>
		/// Same pattern as ANName, for the contractor's second name line.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string Name2
		{
			get
			{
				string ret = "";
				if (Award?.CTR?.Address != null)
				{
					if (!string.IsNullOrEmpty(Award.CTR.Address.Name2))
					{
						ret = Award.CTR.Address.Name2;
					}
				}
				return ret;
			}
			set
			{
				if (Award?.CTR?.Address != null)
				{
					if (Award.CTR.Address.Name2EditSpan != null)
						Award.CTR.Address.Name2EditSpan.Content = value;
					else
						Award.CTR.Address.SetName2(value);
				}
			}
		}

		/// <summary>
		/// Owner address. Reading gives null when any part is missing. Setting it creates the OWN
		/// element if needed, but only when an Award exists and the value is not null.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public FenveLin.Address AGAddress
		{
			get
			{
				FenveLin.Address ret = null;
				if (this.Award != null && this.Award.OWN != null && this.Award.OWN.Address != null)
				{
					ret = (FenveLin.Address)this.Award.OWN.Address;
				}
				return ret;
			}
			set
			{
				if (this.Award != null && value != null)
				{
					if (this.Award.OWN == null)
						this.Award.OWN = new tgOWN();

					this.Award.OWN.Address = (tgAddress)value;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public FenveLin.Address ANAddress
		{
			get
			{
				FenveLin.Address ret = null;
				if (this.awardField != null && this.awardField.CTR != null && this.awardField.CTR.Address != null)
				{
					ret = (FenveLin.Address)this.awardField.CTR.Address;
				}
				return ret;
			}
			set
			{
				if (this.awardField != null && value != null)
				{
					if (this.awardField.CTR == null)
						this.awardField.CTR = new tgCTR();

					this.awardField.CTR.Address = (tgAddress)value;
				}
			}
		}

		/// <summary>
		/// Both directions build fresh arrays. The getter wraps each requester's address as a
		/// FenveLin.Address, for example 3 requesters give a 3-element array. The setter replaces
		/// the whole Requester array with new requester objects, one per address, and a null or
		/// empty value leaves the existing array unchanged.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public FenveLin.Address[] RequesterAddresses
		{
			get
			{
				FenveLin.Address[] ret = null;
				if (this.awardField != null && this.awardField.Requester != null && this.awardField.Requester.Length > 0)
				{
					int i = 0;

					ret = new FenveLin.Address[this.awardField.Requester.Length];
					foreach (tgRequester cs in this.awardField.Requester)
					{
						ret[i++] = (FenveLin.Address)cs.Address;
					}

				}
				return ret;
			}
			set
			{
				if (this.awardField != null && value != null && value.Length > 0)
				{
					int i = 0;

					this.awardField.Requester = new tgRequester[value.Length];
					foreach (FenveLin.Address cs in value)
					{
						this.awardField.Requester[i] = new tgRequester();
						this.awardField.Requester[i++].Address = (tgAddress)cs;
					}
				}
			}
		}

		/// <summary>
		/// Same conversion as RequesterAddresses, for construction sites.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public FenveLin.Address[] CnstSiteAddresses
		{
			get
			{
				FenveLin.Address[] ret = null;
				if (this.awardField != null && this.awardField.CnstSite != null && this.awardField.CnstSite.Length > 0)
				{
					int i = 0;

					ret = new FenveLin.Address[this.awardField.CnstSite.Length];
					foreach (tgCnstSite cs in this.awardField.CnstSite)
					{
						ret[i++] = (FenveLin.Address)cs.Address;
					}

				}
				return ret;
			}
			set
			{
				if (this.awardField != null && value != null && value.Length > 0)
				{
					int i = 0;
					this.awardField.CnstSite = new tgCnstSite[value.Length];
					foreach (FenveLin.Address cs in value)
					{
						this.awardField.CnstSite[i] = new tgCnstSite();
						this.awardField.CnstSite[i++].Address = (tgAddress)cs;
					}
				}
			}
		}

		/// <summary>
		/// Same conversion as RequesterAddresses, for notification sites.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public FenveLin.Address[] NotifSiteAddresses
		{
			get
			{
				FenveLin.Address[] ret = null;
				if (this.awardField != null && this.awardField.NotifSite != null && this.awardField.NotifSite.Length > 0)
				{
					int i = 0;

					ret = new FenveLin.Address[this.awardField.NotifSite.Length];
					foreach (tgNotifSite cs in this.awardField.NotifSite)
					{
						ret[i++] = (FenveLin.Address)cs.Address;
					}

				}
				return ret;
			}
			set
			{
				if (this.awardField != null && value != null && value.Length > 0)
				{
					int i = 0;

					this.awardField.NotifSite = new tgNotifSite[value.Length];
					foreach (FenveLin.Address cs in value)
					{
						this.awardField.NotifSite[i] = new tgNotifSite();
						this.awardField.NotifSite[i++].Address = (tgAddress)cs;
					}
				}
			}
		}

		/// <summary>
		/// Owner's e-mail address, or an empty string when none is set.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public string MailToAddress
		{
			get
			{
				string ret = "";
				if (this.Award != null && this.Award.OWN != null && this.Award.OWN.Address != null && this.Award.OWN.Address.Email != null && this.Award.OWN.Address.Email.Length > 0)
				{
					ret = this.Award.OWN.Address.Email;
				}
				return ret;
			}
		}

		/// <summary>
		/// Names of the unit-price parts from the BoQ info, or null when there is no BoQ info. The
		/// GAEB 90 exports use these names to label the price parts.
		/// </summary>
		public FenveLin.PriceSplitNames GetPriceSplit()
		{
			FenveLin.PriceSplitNames ret = null;
			if (this.awardField != null && this.awardField.BoQ != null && this.awardField.BoQ.BoQInfo != null)
			{
				ret = this.awardField.BoQ.BoQInfo.GetPriceSplit();
			}
			return ret;
		}

		/// <summary>
		/// Tri-state: null when the permission is not specified, true for Yes, and false for any
		/// other specified value.
		/// </summary>
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool? ShowBidcomm
		{
			get
			{
				bool? ret = null;
				if (this.prjInfoField != null && this.prjInfoField.BidCommPermSpecified)
				{
					if (this.prjInfoField.BidCommPerm == tgYesNo.Yes)
					{
						ret = true;
					}
					else
					{
						ret = false;
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// Builds the display tree for the whole document under treeNode, in this order: a "GAEB
		/// Info" header node, then invoice data in editable-86 mode, then the award's header, body,
		/// cash-discount footer and trailer, then the closing texts and a hidden signature line. It
		/// also writes currency, phase, file type and the 86 billing flag into parentInfo, and
		/// later steps depend on those values.
		/// </summary>
		public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
		{
			// Restarts the shared numbering of AddText objects for each rebuild of the tree.
			tgAddText._counter = 0;
			//Klartext im Xml-Baum
			string GAEBInfoNodename = "GAEB Info";

			// The header node comes first and has level 0, so it sorts before the BoQ body that
			// UpdateTreeBody adds later.
			FenveLin.DataClass gaebinfo = new FenveLin.DataClass(parentInfo.VatRateCenter);
			gaebinfo.Name = GAEBInfoNodename;
			gaebinfo.GenericOz = new FenveLin.GenericOz();
			gaebinfo.GenericOz.Level0 = 0;
			gaebinfo.ElementType = FenveLin.DataElementType.TopStructure;
			treeNode.AddChild(gaebinfo);

			if (this.awardField != null)
			{
				if (this.awardField.AwardInfo != null)
				{
					// The award's currency is written into the shared VAT/currency settings before
					// any child builds its nodes, so prices further down are shown in that
					// currency.
					if (this.awardField.AwardInfo.Cur != null)
						parentInfo.VatRateCenter.CurrencyShort = this.awardField.AwardInfo.Cur;
					if (this.awardField.AwardInfo.CurLbl != null)
						parentInfo.VatRateCenter.CurrencyLong = this.awardField.AwardInfo.CurLbl;
				}
				if (this.awardField.DPSpecified)
				{
					parentInfo.Dp = this.awardField.DP;
					// Only XML input is mapped here; GAEB 90 input already got its d-type in the
					// constructor. For example, DP Item84Z gives x84.
					if (_gaebFormatType == FenveLin.InfoClass.GAEBType.GAEBXML)
					{

						switch (this.awardField.DP)
						{
							case tgAwardDP.Item31: _mainFileType = FenveLin.InfoClass.FileLoadedType.x31; break;
							case tgAwardDP.Item80: _mainFileType = FenveLin.InfoClass.FileLoadedType.x80; break;
							case tgAwardDP.Item81: _mainFileType = FenveLin.InfoClass.FileLoadedType.x81; break;
							case tgAwardDP.Item82: _mainFileType = FenveLin.InfoClass.FileLoadedType.x82; break;
							case tgAwardDP.Item83:
							case tgAwardDP.Item83Z: _mainFileType = FenveLin.InfoClass.FileLoadedType.x83; break;
							case tgAwardDP.Item84:
							case tgAwardDP.Item84Z: _mainFileType = FenveLin.InfoClass.FileLoadedType.x84; break;
							case tgAwardDP.Item85: _mainFileType = FenveLin.InfoClass.FileLoadedType.x85; break;
							case tgAwardDP.Item86:
							case tgAwardDP.Item86Z:
							case tgAwardDP.Item86ZE:
							case tgAwardDP.Item86ZR:
								_mainFileType = FenveLin.InfoClass.FileLoadedType.x86;
								// Phase 86 is treated as billing when the project info carries the
								// bill marker or the editable-86 mode is on. The flag goes to
								// parentInfo for the child nodes.
								if (this.ContainsX86BillMarker() || FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
								{
									parentInfo.Dp86Bill = true;
								}
								else
								{
									parentInfo.Dp86Bill = false;
								}
								break;
							default: _mainFileType = FenveLin.InfoClass.FileLoadedType.other; break;
						}
					}
				}
			}

			// Set before the child UpdateTree calls, which read RequestLoaded. UpdateTreeInvoice,
			// for example, decides from it whether to build anything at all.
			parentInfo.RequestLoaded = _mainFileType;

			if (this.gAEBInfoField != null)
			{
				this.gAEBInfoField.UpdateTree(gaebinfo, parentInfo);
			}

			if (this.prjInfoField != null)
			{
				this.prjInfoField.UpdateTree(gaebinfo, parentInfo);
			}

			// In editable-86 mode, empty invoice header, quantity determination info, contractor
			// and contractor text are created first, so the invoice form has objects to write the
			// edited values into.
			if (FenveLin.ParserGlobals.Instance.LoadingEditableDA86)
			{
				#region missing sections
				if (this.InvoiceHeader == null)
					this.InvoiceHeader = new tgInvoiceHeader();

					if (this.Award != null)
					{
					if (this.Award.QtyDetermInfo == null)
						this.Award.QtyDetermInfo = new GaebXmlX31Data.tgQtyDetermInfo();

					if (this.Award.CTR == null)
						this.Award.CTR = new tgCTR();

					// Makes sure there is at least one contractor AddText, because
					// MarkupElementsInvoice reads and edits its first entry.
					if (this.Award.CTR.AddText == null || this.Award.CTR.AddText.Count() == 0)
						this.Award.CTR.AddText = new tgAddText[1] { new tgAddText() };
				}
				#endregion missing sections

				this.UpdateTreeInvoice(gaebinfo, parentInfo);
			}
			if (this.awardField != null)
			{
				// The award's header part goes under the "GAEB Info" node, while its body and
				// trailer go directly under treeNode.
				awardField.UpdateTreeAbout(gaebinfo, parentInfo, this);
				awardField.UpdateTreeBody(treeNode, parentInfo, this);
				List<MarkupElement> me = awardField.CashDiscountMarkup(parentInfo);

				// Cash-discount markup is attached to the footer of the last top-level node added
				// so far. If that node has no footer yet, one is created and the node is marked as
				// a top structure.
				if (me != null)
				{
					MarkupElement footerME;
					if (treeNode.GetLastChild().FooterMarkup == null)
					{
						footerME = new MarkupElement(FenveLin.ElementType.Root);
						treeNode.GetLastChild().FooterMarkup = footerME;
						treeNode.GetLastChild().ElementType = FenveLin.DataElementType.TopStructure;
					}
					else
					{
						footerME = treeNode.GetLastChild().FooterMarkup;
					}

					footerME.Children.AddRange(me);
				}
				awardField.UpdateTreeTrailer(treeNode, parentInfo);
			}

            if (this.addTextField != null)
            {
                if (addTextField.Length > 0)
                {
                    FenveLin.DataClass Zusatztextpage = new FenveLin.DataClass(parentInfo.VatRateCenter);

                    //Klartext im Xml-Baum
                    if (addTextField.Length > 1)
                    {
                        // The node is named in the plural when there is more than one closing
                        // text.
                        Zusatztextpage.Name = "Zusatztexte";
                    }
                    else
                    {
                        Zusatztextpage.Name = "Zusatztext";
                    }

                    Zusatztextpage.GenericOz = new FenveLin.GenericOz();
                    // Level 2 places the closing-text node after the header (level 0).
                    Zusatztextpage.GenericOz.Level0 = 2;
                    gaebinfo.ElementType = FenveLin.DataElementType.Trailer;
                    treeNode.AddChild(Zusatztextpage);
                    // A child InfoClass marked as Trailer is used for the closing texts, so the
                    // Trailer type does not leak into parentInfo.
                    FenveLin.InfoClass ailInfo = new FenveLin.InfoClass(parentInfo, null);
                    ailInfo.ElementType = FenveLin.DataElementType.Trailer;
                    foreach (tgAddText addText in this.addTextField)
                    {
                        addText.UpdateTree(Zusatztextpage, ailInfo);
                    }
                }
            }

			// Added last, so the signature line follows every other top-level node.
			SignatureLine(treeNode, parentInfo);
		}

		/// <summary>
		/// Adds a "Abrechnungsdaten" node with the invoice form. It is only added for 86 files in
		/// editable-86 mode. Other file types either return at once or build the node without
		/// adding it to the tree.
		/// </summary>
		public void UpdateTreeInvoice(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
		{
			FenveLin.DataClass invoiceData = new FenveLin.DataClass(parentInfo.VatRateCenter);
			invoiceData.Name = "Abrechnungsdaten";

			bool editable = false;
			// Only x86 and d86 can turn on editing. The listed 80 to 82 types return before any
			// work, and every other type falls through with editable still false.
			switch (parentInfo.RequestLoaded)
			{
				case FenveLin.InfoClass.FileLoadedType.x86:
				case FenveLin.InfoClass.FileLoadedType.d86:
					editable = FenveLin.ParserGlobals.Instance.LoadingEditableDA86;
					break;
				case FenveLin.InfoClass.FileLoadedType.x80:
				case FenveLin.InfoClass.FileLoadedType.x81:
				case FenveLin.InfoClass.FileLoadedType.x82:
				case FenveLin.InfoClass.FileLoadedType.d81:
				case FenveLin.InfoClass.FileLoadedType.d82:
					return;
			}

			invoiceData.Type = FenveLin.NodeType.Text;
			invoiceData.ContainedEditType = FenveLin.ContainsEditableMarkupElementType.ContainsNoEditableMarkupIsHeader;
			invoiceData.OwnPrice = null;

			MarkupElement invoiceMarkup = new MarkupElement(FenveLin.ElementType.Root);
			invoiceData.ElementType = FenveLin.DataElementType.HeaderInfo;
			invoiceData.Markup = invoiceMarkup;

			// When editing is off, the node has been built but is never added to treeNode, so
			// nothing appears.
			if (!editable)
			{
				return;
			}

			// The form is built before the node is attached. MarkupElementsInvoice needs
			// InvoiceHeader to be set, which UpdateTree ensures in editable-86 mode.
			List<MarkupElement> invoiceElements = MarkupElementsInvoice(parentInfo, invoiceData.Name + ":");
			treeNode.AddChild(invoiceData);

			invoiceMarkup.Children.AddRange(invoiceElements);
			// Sets the node's own counters to zero so the form fields are not counted as positions
			// or open items.
			invoiceData.OwnFillableItems = 0;
			invoiceData.OwnPositions = 0;
			invoiceData.OwnOpenFillableItems = 0;
		}

		/// <summary>
		/// Builds a two-column table of label and value rows for the invoice header: number, date,
		/// entry date, place and period of service, document type with sequence number, settlement
		/// type, and the contractor's outline and detail text. It also writes defaults back into
		/// the data, so calling it changes the object: today as entry date, "deduction" as document
		/// type, "accumulated" as settlement type, and empty site and text objects where they are
		/// missing.
		/// </summary>
		public List<MarkupElement> MarkupElementsInvoice(FenveLin.InfoClass parentInfo, string sHeader)
		{
			// Value boxes are 240 wide and take one line of at most 40 characters.
			const string editStyle = "width:240;" + _additionalTextBoxStyle40;

			List<MarkupElement> ret = new List<MarkupElement>();
			MarkupElement table = TableElementBuilder.TwoColumnsTable();
			ret.Add(table);

			// Local helper: wraps content in a styled span, puts it in a cell with cellStyle, and
			// adds a row with labelCell to the shared table.
			void AddEditRow(MarkupElement labelCell, string content, string cellStyle)
			{
				MarkupElement valueSpan = MarkupElement.Span(content);
				valueSpan.Style = editStyle;
				MarkupElement valueCell = new MarkupElement(FenveLin.ElementType.td);
				valueCell.Style = cellStyle;
				valueCell.Children.Add(valueSpan);
				table.Children.Add(TableElementBuilder.Row(labelCell, valueCell));
			}

			// Kopfzeile mit Bearbeiten-Schaltfläche
			MarkupElement emptyCell = new MarkupElement(FenveLin.ElementType.td);
			MarkupElement headerCell = new MarkupElement(FenveLin.ElementType.td);
			headerCell.Style = "margin-top:5;";

			MarkupElement titleDiv = new MarkupElement(FenveLin.ElementType.div);
			titleDiv.Children.Add(MarkupElement.Span(sHeader, "font-size:large;font-weight:bold;"));

			MarkupElement buttonDiv = new MarkupElement(FenveLin.ElementType.div);
			buttonDiv.Style = "align:right;vertical-align:middle;";
			// The button opens the invoice dialog through the delegate kept in the global parser
			// settings.
			buttonDiv.Children.Add(new ButtonMarkupElement("Bearbeiten", ParserGlobals.Instance.ShowInvoiceDialogDelagate));

			MarkupElement headerDiv = new MarkupElement(FenveLin.ElementType.div);
			headerDiv.Children.Add(titleDiv);
			headerDiv.Children.Add(buttonDiv);
			headerCell.Children.Add(headerDiv);
			table.Children.Add(TableElementBuilder.Row(headerCell, emptyCell));

			AddEditRow(TableElementBuilder.Cell("Belegnummer / Rechnungsreferenz:"), InvoiceHeader.InvoiceNo, "margin-top:2;");

			string invoiceDate = InvoiceHeader.InvoiceDateSpecified ? InvoiceHeader.InvoiceDate.ToString("d") : "";
			AddEditRow(TableElementBuilder.Cell("Belegdatum:"), invoiceDate, "margin-top:2;");

			if (GAEBInfo != null)
			{
				// An entry date that is not specified is set to today and marked specified, so it
				// is written on the next save.
				if (!GAEBInfo.DateSpecified)
				{
					GAEBInfo.dateField = DateTime.Today;
					GAEBInfo.DateSpecified = true;
				}
				AddEditRow(TableElementBuilder.Cell("Datum der Erfassung:", "margin-top:5;", null), GAEBInfo.dateField.ToString("d"), "margin-top:5;");
			}

			if (Award != null && Award.QtyDetermInfo != null)
			{
				// An empty construction site is created when missing, so the place field has an
				// object to show and edit.
				if (Award.QtyDetermInfo.CnstSite == null)
				{
					Award.QtyDetermInfo.CnstSite = new tgCnstSite();
				}
				AddEditRow(TableElementBuilder.Cell("Leistungsort:"), Award.QtyDetermInfo.CnstSite.CnstSiteName, "margin-top:2;");

				string startDate = Award.QtyDetermInfo.ServiceProvisionStartDateSpecified ? Award.QtyDetermInfo.ServiceProvisionStartDateAsDate.ToString("d") : "";
				AddEditRow(TableElementBuilder.Cell("Beginn der Leistungserbringung:"), startDate, "margin-top:2;");

				string endDate = Award.QtyDetermInfo.ServiceProvisionEndDateSpecified ? Award.QtyDetermInfo.ServiceProvisionEndDateAsDate.ToString("d") : "";
				AddEditRow(TableElementBuilder.Cell("Ende der Leistungserbringung:"), endDate, "margin-top:2;");
			}

			// Belegart und laufende Nummer
			MarkupElement sequentialNoSpan = MarkupElement.Span(InvoiceHeader.SequentialNo);
			sequentialNoSpan.Style = _additionalTextBoxStyle3;
			MarkupElement gapSpan = MarkupElement.Span("  ");

			// Document type and sequence number share one cell. Without a specified type,
			// "deduction" is stored and marked specified before it is shown.
			if (!InvoiceHeader.InvoiceTypeSpecified)
			{
				InvoiceHeader.InvoiceType = tgInvoiceHeaderInvoiceType.deduction;
				InvoiceHeader.InvoiceTypeSpecified = true;
			}
			MarkupElement invoiceTypeSpan = MarkupElement.Span(tgInvoiceHeader.InvoiceTypeToString(InvoiceHeader.InvoiceType));
			invoiceTypeSpan.Style = _additionalTextBoxStyle3;

			MarkupElement invoiceTypeCell = new MarkupElement(FenveLin.ElementType.td);
			invoiceTypeCell.Style = "margin-top:5;";
			MarkupElement invoiceTypeDiv = new MarkupElement(FenveLin.ElementType.div);
			invoiceTypeDiv.Children.Add(invoiceTypeSpan);
			invoiceTypeDiv.Children.Add(gapSpan);
			invoiceTypeDiv.Children.Add(sequentialNoSpan);
			invoiceTypeCell.Children.Add(invoiceTypeDiv);
			table.Children.Add(TableElementBuilder.Row(TableElementBuilder.Cell("Belegart, lfd. Nr.:", "margin-top:5;", null), invoiceTypeCell));

			// Abrechnungsart
			if (!InvoiceHeader.SettlementTypeSpecified)
			{
				// Without a specified settlement type, "accumulated" is stored and marked
				// specified before it is shown.
				InvoiceHeader.SettlementType = tgInvoiceHeaderSettlementType.accumulated;
				InvoiceHeader.SettlementTypeSpecified = true;
			}
			MarkupElement settlementSpan = MarkupElement.Span(tgInvoiceHeader.SettlementTypeToString(InvoiceHeader.SettlementType));
			settlementSpan.Style = "width:180;" + _additionalTextBoxStyle3;
			MarkupElement settlementCell = new MarkupElement(FenveLin.ElementType.td);
			settlementCell.Style = "margin-top:2;";
			settlementCell.Children.Add(settlementSpan);
			table.Children.Add(TableElementBuilder.Row(TableElementBuilder.Cell("Abrechnungsart:"), settlementCell));

			if (Award != null && Award.CTR != null)
			{
				tgAddText ctrAddText = null;
				// Only the first contractor AddText is shown and edited. Its outline and detail
				// parts are created empty when missing, so the edit fields always have a target.
				if (Award.CTR.AddText != null && Award.CTR.AddText.Count() > 0)
				{
					ctrAddText = Award.CTR.AddText[0];
				}

				string outlineText = "";
				if (ctrAddText != null)
				{
					if (ctrAddText.OutlineAddText == null)
					{
						ctrAddText.OutlineAddText = new tgMLText();
					}
					// The text parts are joined into one string with strike-through text left out.
					// A dummy statistics object takes any messages, so reading the text for
					// display adds nothing to the real load warnings.
					outlineText = StringHelper.StringListFusion(ctrAddText.OutlineAddText.Strings(
						FenveLin.LoadStatistics.LoadStatistics.GetDummy(),
						new FenveLin.LoadStatistics.tMessageSource(null, "AddText"),
						tgspan.SuppressStrikeThrough.Suppress));
				}
				AddEditRow(TableElementBuilder.Cell("Kurztext der Erfassung / Blattnummer:"), outlineText, "margin-top:2;");

				MarkupElement remarkCell = new MarkupElement(FenveLin.ElementType.td);
				remarkCell.Style = "margin-top:2;";
				string detailText = "";
				if (ctrAddText != null)
				{
					if (ctrAddText.DetailAddText == null)
					{
						ctrAddText.DetailAddText = new tgFText();
					}
					detailText = StringHelper.StringListFusion(ctrAddText.DetailAddText.Strings(
						FenveLin.LoadStatistics.LoadStatistics.GetDummy(),
						new FenveLin.LoadStatistics.tMessageSource(null, "AddText"),
						tgspan.SuppressStrikeThrough.Suppress));
				}
				remarkCell.Children.Add(MarkupElement.Span(detailText));
				table.Children.Add(TableElementBuilder.Row(TableElementBuilder.Cell("Bemerkung zur Erfassung:"), remarkCell));
			}

			return ret;
		}

		#endregion interface IXmlTemplate

		#region x84Verarbeitung
		/// <summary>
		/// Merges a bidder file into this document, which holds the request. A null file is
		/// reported as a fatal load error (E1111) and nothing changes. Otherwise info and project
		/// data are merged where both sides have them, and the award is merged last.
		/// </summary>
		public void Merge(tgGAEB x84, FenveLin.InfoClass parentInfo)
		{
			// Cleared so the bill marker is computed again after the merge.
			_x86BillMarker = null;

			if (x84 == null)
			{
				parentInfo.LoadStats.AddFatalError("Ladefehler");
				string msg = "Importfehler: leere Datei? (keine Objekte gefunden)";
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
					"E1111", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "Merge(tgGAEB x84)",
					"Error", "Ladefehler", msg);
				parentInfo.LoadStats.AddFatalError(msg);
				parentInfo.LoadStats.MessagesQuote.AddError(errormsg);
				return;
			}

			if (this.GAEBInfo != null && x84.GAEBInfo != null)
			{
				this.GAEBInfo.Merge(x84.GAEBInfo, parentInfo);
			}

			if (this.PrjInfo != null && x84.PrjInfo != null)
			{
				this.PrjInfo.Merge(x84.PrjInfo, parentInfo.LoadStats);
			}

			// The quote counters are reset before Award.Merge, which counts merged positions into
			// them, so they reflect only this merge. Award must be non-null here.
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQTBDNotNull);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQTBDNull);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsBidderComplementNotNull);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsBidderComplementEmpty);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionPricesNull);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionPricesNotNull);

			this.Award.Merge(x84.awardField, parentInfo.LoadStats);

		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="x86">X86 bzw. X11, Rechnung/Abrechnung</param>
		public FenveLin.LoadStatistics.LoadStatistics MergeQuantities(tgGAEB x86)
		{
			// Merges quantities from a billing file. Unlike Merge, results go into a new
			// statistics object that is returned, including the fatal error (E1112) when x86 is
			// null.
			_x86BillMarker = null;

			FenveLin.LoadStatistics.LoadStatistics ret = new FenveLin.LoadStatistics.LoadStatistics();

			if (x86 == null)
			{
				ret.AddFatalError("Ladefehler");
				string msg = "Importfehler: leere Datei? (keine Objekte gefunden)";
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
					"E1112", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "MergeQuantities(tgGAEB x86)",
					"Error", "Ladefehler", msg);
				ret.AddFatalError(msg);
				ret.MessagesQuote.AddError(errormsg);
				return ret;
			}

			if (this.GAEBInfo != null && x86.GAEBInfo != null)
			{
				this.GAEBInfo.MergeQuantities(x86.GAEBInfo, ret);
			}

			// Award must be non-null; it does the position-level merge.
			this.Award.MergeQuantities(x86.awardField, ret);
			return ret;
		}

		/// <summary>
		/// Hier wird nur die Verarbeitung von X83-X86 oder X85-X87 durchgeführt
		/// </summary>
		public FenveLin.LoadStatistics.LoadStatistics MergeOrders(tgGAEB x86)
		{
			// Same flow as MergeQuantities, but passes the order data to the GAEBInfo and Award
			// order merges.
			_x86BillMarker = null;

			FenveLin.LoadStatistics.LoadStatistics ret = new FenveLin.LoadStatistics.LoadStatistics();

			if (x86 == null)
			{
				ret.AddFatalError("Ladefehler");
				string msg = "Importfehler: leere Datei? (keine Objekte gefunden)";
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
					"E1112", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "MergeQuantities(tgGAEB x86)",
					"Error", "Ladefehler", msg);
				ret.AddFatalError(msg);
				ret.MessagesQuote.AddError(errormsg);
				return ret;

			}
			if (this.GAEBInfo != null && x86.GAEBInfo != null)
			{
				this.GAEBInfo.MergeOrders(x86.GAEBInfo, ret);
			}

			this.Award.MergeOrders(x86.awardField, ret);
			return ret;
		}
		#endregion x84Verarbeitung

		#region x31Verarbeitung
		/// <summary>
		/// Merges a quantity-determination file. A null file is a fatal error (E1113). The file's
		/// invoice header replaces this one only when present, and the award merge runs only when
		/// the file has quantity data.
		/// </summary>
		public void Merge(GaebXmlX31Data.tgGAEBQD x31, FenveLin.InfoClass parentInfo)
		{
			_x86BillMarker = null;

			if (x31 == null)
			{
				parentInfo.LoadStats.AddFatalError("Ladefehler");
				string msg = "Importfehler: leere Datei? (keine Objekte gefunden)";
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
					"E1113", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "Merge(GaebXmlX31Data.tgGAEBQD x31)",
					"Error", "Ladefehler", msg);
				parentInfo.LoadStats.AddFatalError(msg);
				parentInfo.LoadStats.MessagesQuote.AddError(errormsg);
				return;
			}

			if (this.GAEBInfo != null && x31.GAEBInfo != null)
			{
				this.GAEBInfo.Merge(x31.GAEBInfo, parentInfo);
			}

			// These counters are reset before the award merge so they count only what this merge
			// brings in.
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQtyDetermComment);
			parentInfo.LoadStats.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQtyDetermTotal);

			if (x31.InvoiceHeader != null)
			{
				this.InvoiceHeader = x31.InvoiceHeader;
			}

			if (x31.QtyDeterm != null)
			{
				this.Award.Merge(x31.QtyDeterm, parentInfo);
			}
		}
		#endregion x31Verarbeitung

		#region OzBildnerEditor-Hilfsmethoden

		/// <summary>
		/// Asks the award to build item numbers, starting from empty lot and part prefixes, and
		/// returns the maximum the award reports. The result is 0 when there is no award.
		/// </summary>
		public int BuildOZ(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			int max = 0;
			string tlot = "";
			string platot = "";

			if (this.Award != null)
			{
				max = this.Award.BuildOZ(loadStatistics, tlot, platot);
			}
			return max;
		}

		/// <summary>
		/// Passes the call to the award when there is one; otherwise does nothing. The methods up
		/// to BackupQty follow the same pattern, and the counting ones return 0 and the lookup ones
		/// null when there is no award.
		/// </summary>
		public void MarkItemsAsUntouched()
		{
			if (this.Award != null)
			{
				this.Award.MarkItemsAsUntouched();
			}
		}

		public void MarkItemsAsNotAppl()
		{
			if (this.Award != null)
			{
				this.Award.MarkItemsAsNotAppl();
			}
		}

		public void UntouchedItemsWarning(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			if (this.Award != null)
			{
				this.Award.UntouchedItemsWarning(loadStatistics);
			}
		}

		public string GetOzOfFirstLot()
		{
			if (Award != null)
			{
				return Award.GetOzOfFirstLot();
			}
			return null;
		}

		public FenveLin.LoadStatistics.LoadStatistics AddLotLevel(string lotNo)
		{
			if (Award != null)
			{
				return Award.AddLotLevel(lotNo);
			}
			return null;
		}

		public int ZeroQty(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			int count = 0;
			if (Award != null)
			{
				count += Award.ZeroQty(loadStatistics);
			}
			return count;
		}

		public int ZeroPrices(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			int count = 0;
			if (Award != null)
			{
				count += Award.ZeroPrices(loadStatistics);
			}
			return count;
		}

		public int BackupQty()
		{
			int count = 0;
			if (Award != null)
			{
				count += Award.BackupQty();
			}
			return count;
		}
		#endregion OzBildnerEditor-Hilfsmethoden

		#region X84EXPORT
		/// <summary>
		/// 
		/// </summary>
		/// <param name="loadStatistics">Totals können übernommen werden</param>
		private tgGAEB Separate(bool reduced, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			// Builds a new document from the info, project and award parts made by their Separate
			// methods, plus the xml:space value. AddText and Signature are not carried over.
			tgGAEB tgGAEB = new tgGAEB();
			if (this.gAEBInfoField != null)
			{
				tgGAEB.gAEBInfoField = this.gAEBInfoField.Separate(reduced, loadStatistics);
			}
			if (this.prjInfoField != null)
			{
				tgGAEB.prjInfoField = this.prjInfoField.Separate(reduced, loadStatistics);
			}
			if (this.awardField != null)
			{
				tgGAEB.awardField = this.awardField.SeparateX84(reduced, loadStatistics);
			}
			if (this.spaceField != null)
			{
				tgGAEB.spaceField = this.spaceField;
			}
			return tgGAEB;
		}

		/// <summary>
		/// Builds a reduced copy from the reduced forms of each part, including every AddText. The
		/// copy's creation info is then updated from the offer type loaded in parentInfo.
		/// </summary>
		public tgGAEB GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics, FenveLin.InfoClass parentInfo)
		{
			tgGAEB ret = new tgGAEB();

			if (this.gAEBInfoField != null)
			{
				ret.gAEBInfoField = this.gAEBInfoField.GetReducedXML(loadStatistics);
			}
			if (this.prjInfoField != null)
			{
				ret.prjInfoField = this.prjInfoField.GetReducedXML(loadStatistics);
			}
			if (this.awardField != null)
			{
				ret.awardField = this.awardField.GetReducedXML(loadStatistics, parentInfo);
			}
			if (this.addTextField != null && this.addTextField.Length > 0)
			{

				List<tgAddText> atlist = new List<tgAddText>();
				for (int walker = 0; walker < this.addTextField.Length; walker++)
				{
					atlist.Add(this.addTextField[walker].GetReducedXML(loadStatistics));
				}
				ret.addTextField = atlist.ToArray();
			}

			// The creation info is only updated when both this object and the copy have GAEBInfo,
			// so a missing info block is not created here.
			if (this.GAEBInfo != null && ret.GAEBInfo != null)
			{
				string ldi = ret.GAEBInfo.CreatedString(parentInfo.OfferLoaded);
				ret.GAEBInfo.UpdateCreatedInfo(ldi);
			}

			return ret;
		}

		/// <summary>
		/// Builds an X84 from Separate. The creation info is built from the copy's GAEBInfo but
		/// written into this object's own GAEBInfo.
		/// </summary>
		public tgGAEB GetX84(bool reduced, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			tgGAEB ret = this.Separate(reduced, loadStatistics);

			if (this.gAEBInfoField != null && ret.gAEBInfoField != null)
			{
				string ldi = ret.gAEBInfoField.CreatedString(InfoClass.FileLoadedType.x84);
				this.gAEBInfoField.UpdateCreatedInfo(ldi);
			}
			return ret;

		}

		/// <summary>
		/// Builds an X31 quantity file. Before exporting, it restarts the sheet and line counters
		/// of the GAEB 90 export lines and sets the sheet letter from the invoice header.
		/// </summary>
		public GaebXmlX31Data.tgGAEBQD GetX31(bool reduced, ref string warning)
		{
			GaebXmlX31Data.tgGAEBQD ret = new GaebXmlX31Data.tgGAEBQD();

			//Restart counting at X31 and X32
			GAEB90ExportLineDA11._blattnummerCounter.Reset();

			//format new blatt-number
			char blatt = 'A';
			if (!string.IsNullOrWhiteSpace(InvoiceHeader?.SequentialNo))
			{
				// A numeric sequence number picks a letter from A onward, cycling every 25. For
				// example, "3" gives 2 and 'C', and "27" gives 26 mod 25 = 1 and 'B'. A sequence
				// number that is not numeric keeps 'A'.
				if (int.TryParse(InvoiceHeader.SequentialNo, out int seqNo))
				{
					seqNo--;
					seqNo = seqNo % 25;
					blatt = (char)('A' + seqNo);
				}
			}
			else if (InvoiceHeader?.InvoiceType == tgInvoiceHeaderInvoiceType.partfinalaccount)
			{
				// Without a sequence number, a part-final account uses 'Y', and anything else,
				// including a missing invoice header, uses 'Z'.
				blatt = 'Y';
			}
			else
			{
				blatt = 'Z';
			}
			GAEB90ExportLineDA11._zeileCounter.Reset(blatt);

			if (this.GAEBInfo != null)
			{
				ret.GAEBInfo = this.GAEBInfo.GetX31();
			}

			if (this.InvoiceHeader != null)
			{
				ret.InvoiceHeader = this.InvoiceHeader;
			}

			if (this.Award != null)
			{
				// The warning text can be changed by the award export through the ref parameter.
				ret.QtyDeterm = this.Award.GetX31(reduced, ref warning);
			}

			// As in GetX84, the creation info is built from the copy but written into this
			// object's GAEBInfo.
			if (this.GAEBInfo != null && ret.GAEBInfo != null)
			{
				string ldi = ret.GAEBInfo.CreatedString(InfoClass.FileLoadedType.x31);

				this.GAEBInfo.UpdateCreatedInfo(ldi);
			}

			return ret;
		}

		/// <summary>
		/// Checks whether the BoQ breakdown can be expressed as a GAEB 90 item-number mask. Returns
		/// NotReadable when any link down to the breakdown is missing.
		/// </summary>
		public FenveLin.Import.OzMask.CompatibilityError CheckGaebXMLBoQBkdn()
		{
			FenveLin.Import.OzMask.CompatibilityError ret = FenveLin.Import.OzMask.CompatibilityError.None;
			if (Award != null &&
				Award.BoQ != null &&
				Award.BoQ.BoQInfo != null &&
				Award.BoQ.BoQInfo.BoQBkdn != null)
			{
				ret = FenveLin.Import.OzMask.CheckGaebXMLBoQBkdn(Award.BoQ.BoQInfo.BoQBkdn);
			}
			else
			{
				ret = FenveLin.Import.OzMask.CompatibilityError.NotReadable;
			}
			return ret;
		}

		/// <summary>
		/// Builds the GAEB 90 export tree: a leading contract-rule node, the BoQ start node with
		/// labels, currency and price-part names, the award body, and, when closing texts exist, a
		/// trailing contract-rule node. Any exception is caught and logged in the returned
		/// statistics as a fatal error (E1114), and the part of the tree built so far is still
		/// returned.
		/// </summary>
		public FenveLin.GAEB90ExportRootNode GetGAEB90Export(FenveLin.VatRateCenter vatRateCenter, bool topLevelAreLots, out FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			loadStatistics = new FenveLin.LoadStatistics.LoadStatistics();


			// Defaults to "83" and is only changed when the BoQ breakdown exists. Phases 84 and
			// 84Z are also exported as "83".
			string da_typ = "83";

			if (this.Award != null && this.Award.BoQ != null && this.Award.BoQ.BoQInfo != null && this.Award.BoQ.BoQInfo.BoQBkdn != null)
			{
				// The mask is rebuilt from the current breakdown, so a changed breakdown shows up
				// in the export. Without a breakdown the stored mask is used as it is.
				this._ozMaskGaeb90 = FenveLin.Import.OzMask.FromGaebXMLBoQBkdn(this.Award.BoQ.BoQInfo.BoQBkdn);

                switch (awardField.DP)
                {
                    case tgAwardDP.Item81:  da_typ = "81"; break;
                    case tgAwardDP.Item82 : da_typ = "82"; break;
                    case tgAwardDP.Item83:
                    case tgAwardDP.Item83Z: da_typ = "83"; break;
                    case tgAwardDP.Item84:
                    case tgAwardDP.Item84Z: da_typ = "83"; break;
                    case tgAwardDP.Item85:  da_typ = "85"; break;
                    case tgAwardDP.Item86:
                    case tgAwardDP.Item86Z:
                    case tgAwardDP.Item86ZE:
                    case tgAwardDP.Item86ZR: da_typ = "86"; break;
                    default:da_typ = "83"; break;
            }



            }
			GAEB90ExportRootNode ret = new GAEB90ExportRootNode(_ozMaskGaeb90, vatRateCenter, topLevelAreLots, da_typ);

			try
			{
				#region Nachspann und Vorspann
				// The leading node is always added, even when the award has no AddText and it
				// stays empty.
				GAEB90ExportVertragRegelNode v1node = new GAEB90ExportVertragRegelNode();

				if (awardField != null && awardField.AddText != null && awardField.AddText.Length > 0)
				{
					foreach (tgAddText at in awardField.AddText)
					{
						// Each text is wrapped to lines of at most 72 characters. Texts that give
						// no lines produce no page.
						List<string> lines = at.GetGAEB90ExportTextLines(72, loadStatistics);
						if (lines != null && lines.Count > 0)
						{
							FenveLin.GAEB90ExportVertragRegelPageNode v1pnode = new FenveLin.GAEB90ExportVertragRegelPageNode();
							foreach (string line in lines)
							{
								v1pnode.AddTextLine(line);
							}
							v1node.AddChild(v1pnode);
						}
					}
				}
				ret.AddChild(v1node);

				// BeginnLV-node
				FenveLin.GAEB90ExportBeginnLVNode lv1node = new FenveLin.GAEB90ExportBeginnLVNode();
				lv1node.LvBez = LVLbl;
				lv1node.ProBez = this.ProjectLbl;

				// With a fixed owner in the copy protection, the key's identifier replaces the
				// owner name from the file.
				if (FenveLin.ParserGlobals.Instance.GlobalCopyProtection.FixedAG)
				{
					lv1node.AGBez = FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
				}
				else
				{
					lv1node.AGBez = this.AGName;
				}
				lv1node.ANBez = this.ANName;

				if (awardField != null)
				{
					if (awardField.AwardInfo != null)
					{
						if (awardField.AwardInfo.Cur != null)
							lv1node.Currency = awardField.AwardInfo.Cur;
						if (awardField.AwardInfo.CurLbl != null)
							lv1node.CurrencyLong = awardField.AwardInfo.CurLbl;

						// BidUpDown is only turned on when the award's master-agreement info
						// explicitly says Yes.
						if (awardField.AwardInfo.MastAgrInfo != null &&
							awardField.AwardInfo.MastAgrInfo.BidUpDownSpecified &&
							awardField.AwardInfo.MastAgrInfo.BidUpDown == tgYesNo.Yes)
						{
							ret.ExportHelper.BidUpDown = true;
						}
					}
				}

				//Die BezEPx am BeginnLV setzen, wenn sie aus den priceSplits übernommen werden sollen
				PriceSplitNames ps10 = this.GetPriceSplit();
				// Price-part names are only set when there are 2 to 4 parts. A single part needs
				// no names, and more than 4 gives warning W2031 and only the unit price is
				// exported. For example, 3 parts set names 1 to 3 and pass null for the fourth.
				if (ps10 != null)
				{
					if (ps10.PricePartCount > 1)
					{
						if (ps10.PricePartCount > 4)
						{
							loadStatistics.AddWarning("Einheitspreisanteile");
							string warnstr = "Die GAEB XML-Datei enthält zu viele Einheitspreisanteile.[nl]Es wird lediglich der EP in die GAEB 90 Datei übernommen.";
							FenveLin.LoadStatistics.tMessage warning = new FenveLin.LoadStatistics.tMessage(
							 "W2031", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "GetGAEB90Export",
							 "Warning", "Einheitspreisanteile", warnstr);
							loadStatistics.AddWarning(warnstr);
							loadStatistics.MessagesAward.AddWarning(warning);
						}
						else
						{
							string tmp1 = ps10.Names[0];
							string tmp2 = ps10.Names[1];
							string tmp3 = ps10.PricePartCount > 2 ? ps10.Names[2] : null;
							string tmp4 = ps10.PricePartCount > 3 ? ps10.Names[3] : null;

							lv1node.SetBezEpAn(ps10.PricePartCount, tmp1, tmp2, tmp3, tmp4);
						}
					}
				}

				ret.AddChild(lv1node);
				// awardField is used without a null check here. A missing award throws, and the
				// catch block turns that into a conversion error.
				awardField.GetGAEB90Export(ret, loadStatistics);

				GAEB90ExportVertragRegelNode v2node = new GAEB90ExportVertragRegelNode();
				// Unlike the leading node, the closing node is only added when the document has
				// AddText.
				if (this.AddText != null && this.AddText.Length > 0)
				{
					foreach (tgAddText at in this.AddText)
					{
						List<string> lines = at.GetGAEB90ExportTextLines(72, loadStatistics);
						if (lines != null && lines.Count > 0)
						{
							FenveLin.GAEB90ExportVertragRegelPageNode v2pnode = new FenveLin.GAEB90ExportVertragRegelPageNode();
							foreach (string line in lines)
							{
								v2pnode.AddTextLine(line);
							}
							v2node.AddChild(v2pnode);
						}
					}

					ret.AddChild(v2node);

				}
				#endregion Nachspann und Vorspann

			}
			catch (Exception ex)
			{
				// An error here does not stop the call: the caller receives the partial tree
				// together with the fatal error in loadStatistics.
				loadStatistics.AddFatalError("Konvertierung");
				string msg = "Fehler beim Konvertieren des Leistungsverzeichnisses.[nl]" + StringHelper.Message(ex, 3);
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
				 "E1114", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "GetGAEB90Export",
				 "Error", "Konvertierung", msg);
				loadStatistics.AddFatalError(msg);
				loadStatistics.MessagesAward.AddError(errormsg);
			}
			return ret;
		}

		/// <summary>
		/// Builds a GAEB 90 phase-84 export with the same start node as GetGAEB90Export, but
		/// without the contract-rule nodes. Messages go to the quote list and any exception becomes
		/// fatal error E1115.
		/// </summary>
		public FenveLin.GAEB90ExportRootNode GetD84Export(FenveLin.VatRateCenter vatRateCenter, bool topLevelAreLots, out FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			// Uses _ozMaskGaeb90 as it is stored; unlike GetGAEB90Export, nothing here rebuilds it
			// from the breakdown.
			FenveLin.GAEB90ExportRootNode ret = new GAEB90ExportRootNode(_ozMaskGaeb90, vatRateCenter, topLevelAreLots, "84");

			loadStatistics = new FenveLin.LoadStatistics.LoadStatistics();

			try
			{
				// BeginnLV-node
				FenveLin.GAEB90ExportBeginnLVNode lv1node = new FenveLin.GAEB90ExportBeginnLVNode();
				lv1node.LvBez = LVLbl;
				lv1node.ProBez = this.ProjectLbl;
                if (FenveLin.ParserGlobals.Instance.GlobalCopyProtection.FixedAG)
                {
                    lv1node.AGBez = FenveLin.ParserGlobals.Instance.GlobalCopyProtection.CurrentKey.AGANIdentifier;
                }
                else
                {
                    lv1node.AGBez = this.AGName;
                }                
				lv1node.ANBez = this.ANName;
				if (awardField != null && awardField.AwardInfo != null)
				{
					if (awardField.AwardInfo.Cur != null)
						lv1node.Currency = awardField.AwardInfo.Cur;
					if (awardField.AwardInfo.CurLbl != null)
						lv1node.CurrencyLong = awardField.AwardInfo.CurLbl;
				}
				PriceSplitNames ps10 = this.GetPriceSplit();
				if (ps10 != null)
				{
					if (ps10.PricePartCount > 1)
					{
						if (ps10.PricePartCount > 4)
						{
							loadStatistics.AddWarning("Einheitspreisanteile");
							string warnstr = "Die GAEB XML-Datei enthält zu viele Einheitspreisanteile.[nl]Es wird lediglich der EP in die GAEB 90 Datei übernommen.";
							FenveLin.LoadStatistics.tMessage warning = new FenveLin.LoadStatistics.tMessage(
							 "W2032", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "GetD84Export",
							 "Warning", "Einheitspreisanteile", warnstr);
							loadStatistics.AddWarning(warnstr);
							loadStatistics.MessagesQuote.AddWarning(warning);
						}
						else
						{
							string tmp1 = ps10.Names[0];
							string tmp2 = ps10.Names[1];
							string tmp3 = ps10.PricePartCount > 2 ? ps10.Names[2] : null;
							string tmp4 = ps10.PricePartCount > 3 ? ps10.Names[3] : null;

							lv1node.SetBezEpAn(ps10.PricePartCount, tmp1, tmp2, tmp3, tmp4);
						}
					}
				}

				ret.AddChild(lv1node);
				awardField.GetD84Export(ret, loadStatistics);

			}
			catch (Exception ex)
			{
				loadStatistics.AddFatalError("Exception");
				string msg = "Fehler beim Speichern des Leistungsverzeichnisses" + "[nl]" + StringHelper.Message(ex, 3);
				loadStatistics.AddFatalError(msg);
				FenveLin.LoadStatistics.tMessage errormsg = new FenveLin.LoadStatistics.tMessage(
				 "E1115", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "GetD84Export()",
				 "Error", "Exception", msg);
				loadStatistics.MessagesQuote.AddError(errormsg);
			}

			return ret;
		}

		/// <summary>
		/// Builds the Excel export in this order: header data, preliminary texts from the project
		/// info, the award's items, then the closing texts. Award must be non-null, since its
		/// header data is read first.
		/// </summary>
		public FenveLin.ExcelExportData GetExcelExport(FenveLin.ExportOrder toExport, out FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			FenveLin.ExcelExportData ret = new FenveLin.ExcelExportData();

			loadStatistics = new FenveLin.LoadStatistics.LoadStatistics();

			ret.HeaderData = Award.GetExcelExportHeaderData();
			if (this.GAEBInfo != null)
			{
				this.GAEBInfo.GetExcelExportHeaderData(ret.HeaderData);
			}
			if (this.PrjInfo != null)
			{
				this.PrjInfo.GetExcelExportHeaderData(ret.HeaderData);
				// Preliminary texts are only exported when Vorbemerkungen is set in
				// DetailsToExport.
				if (this.PrjInfo.AddText != null && this.PrjInfo.AddText.Length > 0 && (toExport.DetailsToExport & FenveLin.ExportType.Vorbemerkungen) == FenveLin.ExportType.Vorbemerkungen)
				{
					foreach (tgAddText at in this.PrjInfo.AddText)
					{
						at.GetExcelExport(toExport, loadStatistics, ret);
					}
				}
			}

			Award.GetExcelExport(toExport, loadStatistics, ret);

			// Closing texts are only exported when Nachspann is set in DetailsToExport.
			if (this.AddText != null && this.AddText.Length > 0 && (toExport.DetailsToExport & FenveLin.ExportType.Nachspann) == FenveLin.ExportType.Nachspann)
			{
				foreach (tgAddText at in this.AddText)
				{
					at.GetExcelExport(toExport, loadStatistics, ret);
				}
			}
			return ret;
		}
		#endregion X84EXPORT

		#region Excelimport
		/// <summary>
		/// 
		/// </summary>
		/// <returns>Anzahl importierter Zeilen</returns>
		public int ApplyExcelImport(FenveLin.ExcelImportData importData, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			// Applies an imported Excel sheet. Each line's OZ prefix decides how it is used: "OZ"
			// for a position, "HT" for a remark attached to the last position seen, "LV" for the
			// totals line. Quantities, prices, header fields, remarks and discount go into the
			// document, and the counts go into the statistics. Returns the number of positions
			// that received a price or a zero price.
			int retRows = 0;
			int retQTBD = 0;
			int ep_filled = 0;
			int ep_nulled = 0;
			int ep_empty = 0;
			int nonTakeCount = 0;

			List<string> foldexcelpos = null;
			int missmatch = 0;
			string warnstr = "";

			List<FenveLin.ExcelImportLine> remarksLines = new List<FenveLin.ExcelImportLine>();
			FenveLin.ExcelImportLine totalsLine = null;
			string lastPosition = null;

			foreach (FenveLin.ExcelImportLine il in importData.ImportLines)
			{
				// Every OZ line counts as a row, whether or not it matches a position. The cleaned
				// OZ is kept so following remark lines can refer to it.
				if (il.OZ.StartsWith("OZ"))
				{
					retRows += 1;
					lastPosition = il.CleanedOZ;

					ILineImporter lineimporter = this.GetObjectByOZ(il.CleanedOZ, null);
					if (lineimporter != null)
					{
						// In editable-86 mode only quantities are imported, and a line counts as a
						// mismatch when no quantity was taken.
						if (ParserGlobals.Instance.LoadingEditableDA86 == true)
						{
							if ((lineimporter.ImportExcelLine(il, true) & ImportedDetail.Quantity) != 0)
							{
								retQTBD += 1;

							}
							else
							{
								missmatch++;
							}
						}

						else
						{
							// Body objects get the BoQ totals before the line is imported. This
							// line reads Award.BoQ.BoQInfo without null checks.
							if (lineimporter is tgBoQBody)
							{
								(lineimporter as tgBoQBody).TmpTotals = this.Award.BoQ.BoQInfo.Totals;
							}
							ImportedDetail retval = lineimporter.ImportExcelLine(il, false);
							if (retval != ImportedDetail.None)
							{
								// Each matched line is counted under one price category, in this
								// order: filled price or price part, zero price, empty price, and
								// empty for any other result. For example, a result with both
								// PriceNull and PricePart counts as filled.
								if ((retval & ImportedDetail.PriceNotNull) != 0 ||
									(retval & ImportedDetail.PricePart) != 0 )
								{
									ep_filled++;
								}
								else if ((retval & ImportedDetail.PriceNull) != 0)
								{
									ep_nulled++;
								}
								else if ((retval & ImportedDetail.PriceEmpty) != 0)
								{
									ep_empty++;
								}
								else
								{
									ep_empty++;
								}

								if ((retval & ImportedDetail.Quantity) != 0)
								{
									retQTBD += 1;
								}
							}
							else
							{
								// A line that imported nothing is counted both as a mismatch and
								// as an empty price.
								missmatch++;
								ep_empty++;
							}
						}

						
					}
					else
					{
						// OZ lines that match no position are collected for the warning listing
						// the lines that were not assigned.
						nonTakeCount++;
						if (foldexcelpos == null)
						{
							foldexcelpos = new List<string>();
						}
						foldexcelpos.Add(il.OZ);
					}
				}
				else if (il.OZ.StartsWith("HT"))
				{
					// A remark line takes the OZ of the position before it, or null if no position
					// has come yet.
					il.OZ = lastPosition;
					remarksLines.Add(il);
				}
				else if (il.OZ.StartsWith("LV"))
				{
					// Only the last LV line in the sheet is kept.
					totalsLine = il;
				}
			}

			// Without a specified bid date, the award is told not to write one. A BidDate header
			// line with content below turns this off again.
			if (this.Award.AwardInfo != null && this.Award.AwardInfo.BidDateSpecified == false)
			{
				this.Award.AwardInfo.DontSpecifyBidDate = true;
			}

			//Header einfügen
			if (importData.HeaderLines.Count > 0)
			{
				foreach (FenveLin.Kopfdaten line in importData.HeaderLines)
				{
					string tmp = line.Path;

					// Header lines are dispatched by XML path. Only the bid date and the
					// contractor's name, street, postcode and city are applied; other paths and
					// details are ignored.
					switch (tmp)
					{
						case "/GAEB/Award/AwardInfo":
							{
								if (line.Detail == "BidDate")
								{
									if (!string.IsNullOrWhiteSpace(line.Content) && Award.AwardInfo != null)
									{
										Award.AwardInfo.DontSpecifyBidDate = false;
										Award.AwardInfo.BidDate = line.Content;
										Award.AwardInfo.BidDateSpecified = true;
									}
								}
								break;
							}
						case "/GAEB/Award/CTR/Address":
							if (Award.CTR == null)
								Award.CTR = new tgCTR();
							if (Award.CTR.Address == null)
								Award.CTR.Address = new tgAddress();
							switch (line.Detail)
							{
								case "Name1":
									Award.CTR.Address.Name1 = line.Content;
									break;
								case "Street":
									Award.CTR.Address.Street = line.Content;
									break;
								case "PCode":
								// Both spellings of the postcode field are accepted.
								case "Pcode":
									Award.CTR.Address.PCode = line.Content;
									break;
								case "City":
									Award.CTR.Address.City = line.Content;
									break;
							}
							break;
						case "/GAEB/Award":
							break;
					}
				}
			}

			if (remarksLines.Count > 0)
			{
				List<ILineImporter> remarks = GetRemarks();

				// Remark lines are handed to the document's remark objects by position in the
				// list: the first line goes to the first remark, and so on. Extra lines are
				// dropped and extra remarks stay unchanged.
				IEnumerator<ExcelImportLine> walkerRemarksLines = remarksLines.GetEnumerator();

				foreach (ILineImporter remark in remarks)
				{
					if (walkerRemarksLines.MoveNext())
					{
						remark.ImportExcelLine(walkerRemarksLines.Current, false);
					}
				}
			}

			if (totalsLine != null)
			{
				// An absolute discount takes precedence; the percentage is only read when no
				// absolute value is present.
				if (!string.IsNullOrWhiteSpace(totalsLine.DiscountAbsolute))
				{
					// Surrounding quotes and spaces are trimmed, so "\" 5,00 \"" becomes "5,00". A
					// value of exactly "0" is treated as no discount.
					string t36 = totalsLine.DiscountAbsolute.Trim(new char[] { '\"', ' ' });
					if (t36.Length > 0)
					{
						if (t36 != "0")
						{
							if (this.Award?.BoQ?.BoQInfo?.Totals != null)
							{
								this.Award.BoQ.BoQInfo.Totals.SetAbsoluteDiscount(t36);
							}
						}
					}
				}
				else if (!string.IsNullOrWhiteSpace(totalsLine.DiscountPercent))
				{
					string t37 = totalsLine.DiscountPercent.Trim(new char[] { '\"', ' ' });
					if (t37.Length > 0)
					{
						if (t37 != "0")
						{
							if (this.Award?.BoQ?.BoQInfo?.Totals != null)
							{
								this.Award.BoQ.BoQInfo.Totals.SetRelativeDiscount(t37);
							}
						}
					}
				}

			}

			// Warnings list each OZ that was not assigned. When there are several, the heading
			// includes the count.
			if (nonTakeCount > 0)
			{
				if (nonTakeCount == 1)
				{
					loadStatistics.AddWarning("Positionszuordnung");
					warnstr = "Die folgende Position wurde nicht zugeordnet:";
					loadStatistics.AddWarning("Die folgende Position wurde nicht zugeordnet:");
				}
				else
				{
					loadStatistics.AddWarning(string.Format("Die folgenden {0} Positionen wurden nicht zugeordnet:", nonTakeCount));
					warnstr = "Die folgenden {0} Positionen wurden nicht zugeordnet:" + nonTakeCount.ToString() + "[nl]";
				}
				foreach (string wtl in foldexcelpos)
				{
					loadStatistics.AddWarning(wtl);

					warnstr = warnstr + wtl + ", ";
					FenveLin.LoadStatistics.tMessageSource ms = new FenveLin.LoadStatistics.tMessageSource(wtl, null);
					new FenveLin.LoadStatistics.tMessage(
					 "W2033", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyExcelImport()",
					 "Warning", "Position nicht zugeordnet", warnstr, ms);
				}
            }

			//Rückmeldung machen
			if (ParserGlobals.Instance.LoadingEditableDA86 == true)
			{
				// In editable-86 mode the result message is about quantities only, and no imported
				// quantity is a warning.
				if (retQTBD > 1)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("In {0} Positionen wurden Mengen importiert.", retQTBD));
				}
				else if (retQTBD > 0)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("In einer Position wurde die Menge importiert."));
				}
				else
				{
					loadStatistics.AddWarning("Es wurden keine Mengen importiert!");
				}
			}
			else
			{
				if (retQTBD > 1)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("In {0} Positionen wurden Mengen importiert.", retQTBD));
				}
				else if (retQTBD > 0)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("In einer Position wurden die Menge importiert."));
				}
				// Outside that mode, a missing quantity import is silent, but no imported price is
				// a warning.
				if (ep_filled + ep_nulled > 1)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("Es wurden in {0} Positionen Preise importiert.", ep_filled + ep_nulled));
				}
				else if (ep_filled + ep_nulled > 0)
				{
					loadStatistics.AddInfo("Zugeordnete Zeilen", "Es wurden nur ein Preis importiert.");
				}
				else
				{
					loadStatistics.AddWarning("Positionszuordnung");

					warnstr = "Es wurden keine Preise importiert!";
					loadStatistics.AddWarning("Es wurden keine Preise importiert!");
					new FenveLin.LoadStatistics.tMessage(
					 "W2034", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyExcelImport()",
					 "Warning", "Nichts importiert", warnstr);
				}
			}

			// Statistics are overwritten with this import's counts. PositionsTotal counts every OZ
			// line, matched or not.
			loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionsTotal, retRows);
			loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionPricesNotNull, ep_filled);
			loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionPricesNull, ep_nulled);
			loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionPricesEmpty, ep_empty);
			loadStatistics.Statistics.SetCounterQuote(CounterTypeEnum.PositionsQTBDNotNull, retQTBD);
			return ep_filled + ep_nulled;
		}
		#endregion Excelimport

		#region DA90 Import
		/// <summary>
		/// Applies data from a GAEB 90 bid or billing file: bidder address, date, item lines,
		/// totals and discounts, currency and cash discount. Unmatched items are reported as
		/// warnings. The return value counts only matched lines of line type 23, while the number
		/// of successfully imported lines only decides which summary message is shown.
		/// </summary>
		public int ApplyDA90Import(FenveLin.Import.DA90ImportData importData, FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			int rows = 0;
			int retval = 0;
			int warningCount = 0;
			int nonTakeCount = 0;
			List<string> foldexcelpos = null;
			string warnstr = "";

			//Bieteranschrift
			if ((importData.BidderAddress != null) && (importData.BidderAddress.Length > 0) && (this.Award != null))
			{
				// A new contractor built from the bidder address replaces any existing one in both
				// branches, and the additional file is marked as phase 84.
				if (this.Award.CTR == null)
					this.Award.CTR = new tgCTR(importData.BidderAddress);
				else
					this.Award.CTR = new tgCTR(importData.BidderAddress);

				this.Award.DPAdditionalFile = tgAwardDP.Item84;
			}

			// GAEBInfo=>Datum der Erfassung
			if (importData.LvDate != null && importData.LvDate.Length > 0 && this.GAEBInfo != null)
			{
                string sd = importData.LvDate.Trim();
				// The date is parsed with the current culture. On success it becomes both the
				// entry date and the bid date string. On failure the entry date is cleared and
				// marked unspecified.
				if (DateTime.TryParse(sd, out DateTime vdc))
				{
					this.GAEBInfo.DateAsDateTime = vdc;
					this.GAEBInfo.DateSpecified = true;

					//Angebotsabgabe-Frist einfügen
					if (Award?.AwardInfo != null)
					{
						Award.AwardInfo.BidDate = sd;
						Award.AwardInfo.BidDateSpecified = true;
					}
				}
				else
				{
					this.GAEBInfo.DateAsDateTime = DateTime.MinValue;
					this.GAEBInfo.DateSpecified = false;
				}
			}

			if (GAEBInfo != null)
			{
				// Records that the additional file was GAEB 90, whatever the main document's
				// version is.
				GAEBInfo.VersionAdditionalFile = tgGAEBInfoVersion.Item90;
			}
			if (this.Award != null && this.Award.BoQ != null && this.Award.BoQ.BoQInfo != null &&
				importData.OzMask != null)
			{
				// Stores the GAEB 90 item-number mask as a dotted string so later comparisons can
				// use the GAEB 90 style.
				Award.BoQ.BoQInfo.CmpGaeb90StyleOz = importData.OzMask.AsStringWithDots;
			}

			// These counters are reset before the item loop so the line importers count only this
			// import.
			loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQTBDNotNull);
            loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionsQTBDNull);
			loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionsBidderComplementNotNull);
			loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionsBidderComplementEmpty);
            loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionPricesNull);
			loadStatistics.Statistics.InitCounterQuote(CounterTypeEnum.PositionPricesNotNull);


			foreach (FenveLin.Import.DA90ImportLine inline in importData)
			{
				if (inline != null)
				{
					if (inline.OZ != null && inline.OZ.Length > 0)
					{
						ILineImporter lineimporter = null;
						// For XML documents with a lot number, leading zeros are removed from the
						// lot and it is put in front of the OZ. For example, lot "02" and OZ
						// "01.0010" give "2.01.0010", and lot "000" gives "0.01.0010".
						if (this._gaebFormatType == FenveLin.InfoClass.GAEBType.GAEBXML
							&& !String.IsNullOrEmpty(inline.LotNo))
						{
							string lotNoMinLengthCompatGAEB90 = inline.LotNo.TrimStart(new char[] { '0' });
							if (String.IsNullOrEmpty(lotNoMinLengthCompatGAEB90))
							{
								lotNoMinLengthCompatGAEB90 = "0";
							}
							string tmpOz = lotNoMinLengthCompatGAEB90 + "." + inline.CleanedOZ;
							lineimporter = this.GetObjectByOZ(tmpOz, null);
						}
						else
						{
							lineimporter = this.GetObjectByOZ(inline.CleanedOZ, inline.LotNo);
						}

						if (lineimporter == null)
						{
							// When the OZ lookup fails, lines with a substitute OZ are looked up
							// by bidder-complement or performance-description ID instead.
							if (inline.OZ.StartsWith("ErsatzOZ:MarkLblNo"))
							{
								if (inline.OzSubstituteID != null)
								{
									lineimporter = this.GetObjectByBidderComplementID(inline);
								}
							}
							else if (inline.OZ.StartsWith("ErsatzOZ:PerfNo"))
							{
								if (inline.OzSubstituteID != null)
								{
									lineimporter = this.GetObjectByPerfDescID(inline);
								}
							}
						}
						if (lineimporter != null)
						{
							if (lineimporter.ImportDA90Line(inline, loadStatistics))
							{
								retval++;
							}
							else
							{
								warningCount++;
							}
							// The returned row count only includes matched lines of line type 23.
							if (inline.IsLineType23)
							{
								rows++;
							}
						}
						else
						{
							nonTakeCount++;
							if (foldexcelpos == null)
							{
								foldexcelpos = new List<string>();
							}
							foldexcelpos.Add(inline.OZ);
						}
					}
					else if (inline.LotNo != null)
					{
						// A line with a lot number but no OZ is applied to the lot itself. A line
						// without either counts as a warning.
						ILineImporter lineimporter = this.GetObjectByOZ(inline.LotNo);
						if (lineimporter != null)
						{
							if (lineimporter.ImportDA90Line(inline, loadStatistics))
							{
								retval++;
							}
							else
							{
								warningCount++;
							}
						}
					}
					else
					{
						warningCount++;
					}
				}
				else
				{
					warningCount++;
				}
			}

            if (this.Award != null && this.Award.BoQ != null && this.Award.BoQ.BoQInfo != null &&
                this.Award.BoQ.BoQInfo.Totals != null)
            {
                if (importData.Vat != null)
                {

                    try
                    {
                        // VAT is parsed as a currency-formatted number in the current culture. If
                        // parsing fails, VAT is set to 0 and marked unspecified.
                        this.Award.BoQ.BoQInfo.Totals.VAT = decimal.Parse(importData.Vat,
                             System.Globalization.NumberStyles.Currency,
                             System.Globalization.CultureInfo.CurrentCulture);
                        Award.BoQ.BoQInfo.Totals.VATSpecified = true;
                    }
                    catch (Exception)
                    {
                        this.Award.BoQ.BoQInfo.Totals.VAT = 0;
                        Award.BoQ.BoQInfo.Totals.VATSpecified = false;
                    }
                }
                // Becomes true once any total or discount has been loaded. VAT alone does not set
                // it.
                bool loadedTotalsValue = false;
                if (importData.TotalNet != null && importData.TotalNet.Trim().Length > 0)
                {
                    decimal? netBackup = Award.BoQ.BoQInfo.Totals.Total;
                    try
                    {
                        // Each total is normalised to two decimal places by the fixed-point mask
                        // before parsing. If parsing fails, the previous value is restored and the
                        // error is only logged.
                        this.Award.BoQ.BoQInfo.Totals.Total = decimal.Parse(new FenveLin.Import.FixedPointMask(2).PrettyPrint(importData.TotalNet));
                        loadedTotalsValue = true;
                    }
                    catch (Exception ex)
                    {
                        this.Award.BoQ.BoQInfo.Totals.Total = netBackup;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::ApplyDA90Import()", ex);
                    }
                }

                if (importData.TotalGross != null && importData.TotalGross.Trim().Length > 0)
                {
                    decimal grossBackup = Award.BoQ.BoQInfo.Totals.TotalGross;
                    bool grossSpecBackup = Award.BoQ.BoQInfo.Totals.TotalGrossSpecified;
                    try
                    {
                        Award.BoQ.BoQInfo.Totals.TotalGross = decimal.Parse(new FenveLin.Import.FixedPointMask(2).PrettyPrint(importData.TotalGross));
                        Award.BoQ.BoQInfo.Totals.TotalGrossSpecified = true;

                        loadedTotalsValue = true;
                    }
                    catch (Exception ex)
                    {
                        this.Award.BoQ.BoQInfo.Totals.TotalGross = grossBackup;
                        Award.BoQ.BoQInfo.Totals.TotalGrossSpecified = grossSpecBackup;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::ApplyDA90Import()", ex);
                    }
                }
                // Only one kind of discount is applied, in this order: an absolute discount, else
                // a lump sum, else a relative discount. Each kind clears the fields of the other
                // kinds so they cannot conflict.
                if (!string.IsNullOrWhiteSpace(importData.DiscAbs))
                {
                    decimal discountAmtBackup = Award.BoQ.BoQInfo.Totals.DiscountAmt;
                    bool discountAmtSpBackup = Award.BoQ.BoQInfo.Totals.DiscountAmtSpecified;
                    try
                    {
						string dab = new FenveLin.Import.FixedPointMask(2).PrettyPrint(importData.DiscAbs);
                        Award.BoQ.BoQInfo.Totals.DiscountAmt = decimal.Parse(dab);
                        Award.BoQ.BoQInfo.Totals.DiscountAmtSpecified = true;
                        Award.BoQ.BoQInfo.Totals.DiscountPcnt = 0.0M;
                        Award.BoQ.BoQInfo.Totals.DiscountPcntSpecified = false;

                        loadedTotalsValue = true;
                    }
                    catch (Exception ex)
                    {
                        this.Award.BoQ.BoQInfo.Totals.DiscountAmt = discountAmtBackup;
                        Award.BoQ.BoQInfo.Totals.DiscountAmtSpecified = discountAmtSpBackup;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::ApplyDA90Import()", ex);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(importData.LumpSum))
                {
                    // A lump sum clears both the percentage and the absolute discount.
                    decimal lSumBackup = Award.BoQ.BoQInfo.Totals.TotalLSUM;
                    bool lSumSBackup = Award.BoQ.BoQInfo.Totals.TotalLSUMSpecified;
                    try
                    {
                        Award.BoQ.BoQInfo.Totals.TotalLSUM = decimal.Parse(new FenveLin.Import.FixedPointMask(2).PrettyPrint(importData.LumpSum));
                        Award.BoQ.BoQInfo.Totals.TotalLSUMSpecified = true;
                        Award.BoQ.BoQInfo.Totals.DiscountPcnt = 0.0M;
                        Award.BoQ.BoQInfo.Totals.DiscountPcntSpecified = false;
                        Award.BoQ.BoQInfo.Totals.DiscountAmt = 0.0M;
                        Award.BoQ.BoQInfo.Totals.DiscountAmtSpecified = false;

                        loadedTotalsValue = true;
                    }
                    catch (Exception ex)
                    {
                        this.Award.BoQ.BoQInfo.Totals.TotalLSUM = lSumBackup;
                        Award.BoQ.BoQInfo.Totals.TotalLSUMSpecified = lSumSBackup;
                        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::ApplyDA90Import()", ex);
                    }
                }

                else
                {
                    if (importData.DiscRel != null && importData.DiscRel.Trim().Length > 0)
                    {
                        decimal discountPcntBackup = Award.BoQ.BoQInfo.Totals.DiscountPcnt;
                        bool discountPcntSpBackup = Award.BoQ.BoQInfo.Totals.DiscountPcntSpecified;
                        try
                        {
							string dpb1 = new FenveLin.Import.FixedPointMask(6).PrettyPrint(importData.DiscRel);
							decimal dpb = decimal.Parse(dpb1);
                            // The relative value is a price factor, so the percentage is computed
                            // as (1 - factor) times 100. For example, 0.97 becomes a 3 % discount.
                            Award.BoQ.BoQInfo.Totals.DiscountPcnt = (1.0M - dpb) * 100;
                            Award.BoQ.BoQInfo.Totals.DiscountPcntSpecified = true;
                            Award.BoQ.BoQInfo.Totals.DiscountAmt = 0.0M;
                            Award.BoQ.BoQInfo.Totals.DiscountAmtSpecified = false;

                            loadedTotalsValue = true;
                        }
                        catch (Exception ex)
                        {
                            this.Award.BoQ.BoQInfo.Totals.DiscountPcnt = discountPcntBackup;
                            Award.BoQ.BoQInfo.Totals.DiscountPcntSpecified = discountPcntSpBackup;
                            ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, "tgGAEB::ApplyDA90Import()", ex);
                        }
                    }
                }

                // Keeps a separate copy of the totals as loaded, so they can later be told apart
                // from recalculated ones.
                if (loadedTotalsValue)
                {
                    Award.BoQ.BoQInfo.TotalsFromLoaded8x = new tgTotals(Award.BoQ.BoQInfo.Totals);
                }
            }

            if (this.Award != null && this.Award.AwardInfo != null && importData.Waeku != null && importData.Waeku.Length > 0)
            {
                try
                {
                    // The currency before the import is kept as the 83 currency and the imported
                    // one as the 84 currency. The active currency and its label are replaced.
                    Award.AwardInfo.CurFrom83 = this.Award.AwardInfo.Cur;
                    Award.AwardInfo.Cur = importData.Waeku;
                    Award.AwardInfo.CurFrom84 = importData.Waeku;
                    Award.AwardInfo.CurLbl = importData.Waebez;
                }

                catch (Exception)
                {
                    loadStatistics.AddWarning("Fehler Währung");
                    warnstr = "Fehler beim Übertragen der Währung. Bitte kontrollieren Sie die Angaben!";
                    loadStatistics.AddWarning(warnstr);
                    FenveLin.LoadStatistics.tMessage werr = new FenveLin.LoadStatistics.tMessage(
                    "W2035", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyDA90Import",
                    "Warning", "Fehler Währung", warnstr);
                    loadStatistics.MessagesQuote.AddWarning(werr);
                }
            }
            // Only the first cash-discount entry is updated, and only when the award already has
            // one and both the days and the percentage were read. The percentage is parsed with
            // the current culture, and a parse error gives warning W2036.
            if (this.Award != null && this.Award.AwardInfo != null && Award.AwardInfo.CashDiscount != null && Award.AwardInfo.CashDiscount.Length > 0 && importData.CashDiscDays != null && importData.CashDiscPercent != null)
            {
                try
                {
                    tgCashDiscount rab = Award.AwardInfo.CashDiscount[0];
                    rab.DiscountPcnt = Decimal.Parse(importData.CashDiscPercent);
                    rab.DiscountPcntSpecified = true;
                    rab.CashDiscDays.Days = importData.CashDiscDays;
                    rab.CashDiscDays.TypeOfDays = tgCashDiscDaysTypeOfDays.calendardays;
                    // The type of days is set to calendar days but left unspecified, so it is not
                    // written out.
                    rab.CashDiscDays.TypeOfDaysSpecified = false;
                }
                catch (Exception)
                {
                    loadStatistics.AddWarning("Fehler Zahlungsziel");
                    warnstr = "Fehler beim Übertragen des Zahlungszieles bitte kontrollieren Sie die Angaben!";
                    loadStatistics.AddWarning(warnstr);
                    FenveLin.LoadStatistics.tMessage werr = new FenveLin.LoadStatistics.tMessage(
                    "W2036", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyDA90Import",
                    "Warning", "Fehler Zahlungsziel", warnstr);
                    loadStatistics.MessagesQuote.AddWarning(werr);
                }
            }

            // Each OZ that was not assigned gets a warning in the general list and a W2037 message
            // in the quote list.
            if (nonTakeCount > 0)
			{
				if (nonTakeCount == 1)
				{
					loadStatistics.AddWarning("Positionszuordnung");
					loadStatistics.AddWarning("Die folgende Position wurde nicht zugeordnet:");
				}
				else
				{
					loadStatistics.AddWarning(string.Format("Die folgenden {0} Positionen wurden nicht zugeordnet:", nonTakeCount));
				}
				foreach (string wtl in foldexcelpos)
				{
					loadStatistics.AddWarning(wtl);
					warnstr = string.Format("Die Angebotsposition {0} aus der D84 konnte nicht zugeordnet werden.", wtl);

					FenveLin.LoadStatistics.tMessageSource ms = new FenveLin.LoadStatistics.tMessageSource(wtl, null);
					FenveLin.LoadStatistics.tMessage werr = new FenveLin.LoadStatistics.tMessage(
					 "W2037", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyDA90Import()",
					 "Warning", "Position nicht zugeordnet", warnstr, ms);
					loadStatistics.MessagesQuote.AddWarning(werr);
				}
			}
			// Summary message based on how many lines were imported successfully. When none were,
			// the message is added to the quote list through AddError.
			if (retval > 1)
			{
				loadStatistics.AddInfo("Zugeordnete Zeilen", string.Format("Es wurden in {0} Positionen Daten importiert.", retval));
			}
			else if (retval > 0)
			{
				loadStatistics.AddInfo("Zugeordnete Zeilen", "Es wurden nur ein Datensatz importiert.");
			}
			else
			{
				loadStatistics.AddWarning("Positionszuordnung");
				warnstr = "Es wurden keine Daten importiert!";
				loadStatistics.AddWarning("Es wurden keine Daten importiert!");
				FenveLin.LoadStatistics.tMessage werr = new FenveLin.LoadStatistics.tMessage(
				 "W2038", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "ApplyDa90Import()",
				 "Warning", "Positionszuordnung", warnstr);
				loadStatistics.MessagesQuote.AddError(werr);
			}

			return rows;
		}
		#endregion DA90 Import

		#region HilfsmetodenInterface IO-INterface<->Baumstruktur
		/// <summary>
		/// Returns null when importData is null. Otherwise it builds the build info from importData
		/// and creates the document from it; the build info is returned through the out parameter.
		/// </summary>
		public static tgGAEB BuildObjectTree(GAEB90RootNode importData, FenveLin.LoadStatistics.LoadStatistics loadStatistics, out GAEBBuildInfo treeBuildInfo)
		{
			tgGAEB obj = null;
			treeBuildInfo = null;
			if (importData != null)
			{
				treeBuildInfo = (GAEBBuildInfo)importData;
				if (treeBuildInfo != null)
				{
					obj = new tgGAEB(treeBuildInfo, importData, loadStatistics);
				}
			}
			return obj;
		}

		/// <summary>
		/// Looks up a position by OZ and lot through the award. An empty OZ gives null without
		/// asking the award, and a non-empty OZ needs a non-null Award.
		/// </summary>
		public ILineImporter GetObjectByOZ(string oz, string los)
		{
			ILineImporter ret = null;
			if (!string.IsNullOrEmpty(oz))
			{
				ret = Award.GetObjectByOZ(oz, los);
			}
			return ret;
		}

		/// <summary>
		/// Remark objects in document order. ApplyExcelImport relies on this order when it pairs
		/// remark lines with remarks.
		/// </summary>
		public List<ILineImporter> GetRemarks()
		{
			return Award.GetRemarks();
		}

		/// <summary>
		/// Single-argument lookup used for lot-level lines. It calls awardField directly, so Award
		/// must be non-null when los is not empty.
		/// </summary>
		public ILineImporter GetObjectByOZ(string los)
		{
			ILineImporter ret = null;
			if (los != null && los.Length > 0)
			{
				ret = awardField.GetObjectByOZ(los);
			}
			return ret;
		}

		/// <summary>
		/// Lookup by the line's substitute ID. An empty ID gives null without asking the award.
		/// </summary>
		public ILineImporter GetObjectByBidderComplementID(FenveLin.Import.DA90ImportLine line)
		{
			ILineImporter ret = null;
			string id = line.OzSubstituteID;
			if (id != null && id.Length > 0)
			{
				ret = Award.GetObjectByBidderComplementID(line);
			}
			return ret;
		}

		public ILineImporter GetObjectByPerfDescID(FenveLin.Import.DA90ImportLine line)
		{
			ILineImporter ret = null;
			string id = line.OzSubstituteID;
			if (id != null && id.Length > 0)
			{
				ret = Award.GetObjectByPerfDescID(line);
			}
			return ret;
		}
		#endregion HilfsmetodenInterface IO-INterface <-> Baumstruktur

		/// <summary>
		/// Builds a backup object from the document's info, project, award, texts, signature and
		/// xml:space value. The backup's project info has its currency and currency label set to
		/// null.
		/// </summary>
		public static implicit operator tgGAEB_x83_backup(tgGAEB gaeb)
		{
			tgGAEB_x83_backup ret = new tgGAEB_x83_backup();
			ret.GAEBInfo = gaeb.GAEBInfo;
			ret.PrjInfo = gaeb.PrjInfo;
			if (ret.PrjInfo != null)
			{
				ret.PrjInfo.Cur = null;
				ret.PrjInfo.CurLbl = null;
			}
			ret.Award = gaeb.Award;
			ret.AddText = gaeb.AddText;
			ret.Signature = gaeb.Signature;
			ret.space = gaeb.space;
			return ret;
		}

		/// <summary>
		/// Builds the billing export: this program's own info block at version 3.1, a new project
		/// info made from the current one, and the award's billing version. Signature is left out.
		/// </summary>
		public tgGAEB GetX86Bill(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{

			return new tgGAEB()
			{
				GAEBInfo = tgGAEBInfo.GetOwnInfo(tgGAEBInfoVersion.Item31),
				PrjInfo = new tgPrjInfo(this.PrjInfo),
				Award = this.Award.GetX86Bill(loadStatistics),
				AddText = this.AddText,
				Signature = null,
				space = this.space
			};
		}

		/// <summary>
		/// Builds the X86 export from the info block's X86 form and a new project info. Award and
		/// GAEBInfo must be non-null.
		/// </summary>
		public tgGAEB GetX86(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
		{
			tgGAEB ret = new tgGAEB();

			ret.GAEBInfo = this.GAEBInfo.GetX86();

			ret.PrjInfo = new tgPrjInfo(this.PrjInfo);
			// The bid-communication permission is marked unspecified so it is not written to the
			// X86.
			ret.PrjInfo.BidCommPermSpecified = false;

			ret.Award = this.Award.GetX86(loadStatistics);

			ret.AddText = this.AddText;
			ret.Signature = null;
			ret.space = this.space;

			return ret;
		}

		/// <summary>
		/// Passes the call to the award when there is one. MakeDA83 and the two
		/// lot/contractor/totals methods below follow the same pattern.
		/// </summary>
		public void CleanX84BeforeSave()
		{
			if (this.Award != null)
			{
				this.Award.CleanBeforeSave();
			}
		}

		public void MakeDA83()
		{
			if (this.Award != null)
			{
				this.Award.MakeDA83();
			}
		}

		public void SaveLotNoCTRTotalsPredQty()
		{
			if (Award != null)
				Award.SaveLotNoCTRTotalsPredQty();
		}

		public void ReSaveLotNoCTRTotalsPredQty()
		{
			if (Award != null)
				Award.ReSaveLotNoCTRTotalsPredQty();
		}

		#region DA Typ-Methoden

		/// <summary>
		/// Computes the result once from the project info and caches it in _x86BillMarker. Later
		/// calls return the cached value until a merge resets it.
		/// </summary>
		public bool ContainsX86BillMarker()
		{
			bool ret = false;
			if (_x86BillMarker != null)
			{
				ret = _x86BillMarker.Value;
			}
			else if (this.PrjInfo != null && this.PrjInfo.ContainsX86BillMarker())
			{
				ret = true;
				_x86BillMarker = true;
			}
			else
			{
				ret = false;
				_x86BillMarker = false;
			}
			return ret;
		}

		/// <summary>
		/// True when the info block's program-system entry is recognised by
		/// tgGAEBInfo.ContainsWinGaebTag.
		/// </summary>
		public bool ContainsWinGaebTag()
		{
			bool ret = false;
			if (this.GAEBInfo != null && tgGAEBInfo.ContainsWinGaebTag(this.GAEBInfo.ProgSystem))
			{
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Adds the marker to the project info, creating the project info if needed, only when
		/// ContainsX86BillMarker reports that there is none.
		/// </summary>
		public void AddX86BillMarker()
		{
			if (!this.ContainsX86BillMarker())
			{
				if (this.PrjInfo == null)
					this.PrjInfo = new tgPrjInfo();

				PrjInfo.AddX86BillMarker();
			}
		}

		/// <summary>
		/// These phase checks all pass the call to the award and return null when there is no
		/// award. Callers that compare with true treat null as false.
		/// </summary>
		public bool? IsDA80()
		{
			return Award?.IsDA80();
		}

		public bool? IsDA81()
		{
			return Award?.IsDA81();
		}

		public bool? IsDA82()
		{
			return Award?.IsDA82();
		}

		public bool? IsDA83()
		{
			return Award?.IsDA83();
		}

		public bool? IsDA83Z()
		{
			return Award?.IsDA83Z();
		}

		public bool? IsDA84()
		{
			return Award?.IsDA84();
		}
        public bool? HasDA84()
        {
            return Award?.HasDA84();
        }
		public bool? IsDA84Z()
		{
			return Award?.IsDA84Z();
		}

		public bool? IsDA85()
		{
			return Award?.IsDA85();
		}
		public bool? IsDA86()
		{
			return Award?.IsDA86();
		}

		public bool? IsDA86Z()
		{
			return Award?.IsDA86Z();
		}

		public bool? IsDA86Zx()
		{
			return Award?.IsDA86Zx();
		}

		public bool? IsDA86ZE()
		{
			return Award?.IsDA86ZE();
		}

		public bool? IsDA86ZR()
		{
			return Award?.IsDA86ZR();
		}

		public bool? IsDA8_01256_()
		{
			return Award?.IsDA8_01256_();
		}

		#endregion DA Typ-Methoden

		/// <summary>
		/// Results of SameStructure. The middle values name partial matches where only an index
		/// side, the lot, or the lot level differs.
		/// </summary>
		public enum SameStructureReturn
		{
			same = 0,
			unknown = 1,
			sameExeptIndexLhs = 2,
			sameExeptIndexRhs = 3,
			sameExeptLot = 4,
			sameExeptLotLevel = 5,
			different = 6
		}

		/// <summary>
		/// Vergleichsfunktion.
		/// 
		/// Es werden keine Inhalte verglichen lediglich die Sturkturen
		/// </summary>
		public SameStructureReturn SameStructure(tgGAEB cmp)
		{
			// Compares only structure, through the awards. Returns unknown when either side has no
			// award.
			SameStructureReturn ret = SameStructureReturn.unknown;
			if (this != null && cmp != null)
			{
				if (Award != null && cmp.Award != null)
				{
					ret = Award.SameStructure(cmp.Award);
				}
			}
			return ret;
		}

		/// <summary>
		/// Adds a hidden signature node at the end of the tree. It holds a five-column table of
		/// four rows: two empty rows, a row whose three middle cells are underlined to be signed
		/// on, and a caption row. Any exception is reported as fatal error E1156 with the OZ and ID
		/// of parentInfo.
		/// </summary>
		public void SignatureLine(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
		{
			try
			{
				FenveLin.DataClass signatureline = new FenveLin.DataClass(parentInfo.VatRateCenter);

				signatureline.Name = "Unterschriftenzeile";
				// Hidden by default, so the signature block is only shown when something else
				// makes it visible.
				signatureline.Visible = false;
				signatureline.ElementType = FenveLin.DataElementType.SignatureLine;

				treeNode.AddChild(signatureline);

				FenveLin.MarkupElement signaturelinemarkup = new FenveLin.MarkupElement(ElementType.Root);
				signatureline.Markup = signaturelinemarkup;


				FenveLin.MarkupElement table = TableElementBuilder.FiveColumnsTable();

				table.Style = "margin-top:5;";
				signaturelinemarkup.Children.Add(table);

				FenveLin.MarkupElement row1 = TableElementBuilder.Row(
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null)
				);
				table.Children.Add(row1);

				FenveLin.MarkupElement row2 = TableElementBuilder.Row(
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null)
				);
				table.Children.Add(row2);


				// The bottom border on the three middle cells draws the lines above the captions
				// in row 4.
				FenveLin.MarkupElement row3 = TableElementBuilder.Row(
					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("", "align:right;border-bottom:0,5;margin-top:5;", null),
					TableElementBuilder.Cell("", "align:right;border-bottom:0,5;margin-top:5;", null),
					TableElementBuilder.Cell("", "align:right;border-bottom:0,5;margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null)
				);
				table.Children.Add(row3);

				FenveLin.MarkupElement row4 = TableElementBuilder.Row(

					TableElementBuilder.Cell("", "margin-top:5;", null),
					TableElementBuilder.Cell("Bieterstempel", "margin-top:5;", null),
					TableElementBuilder.Cell("Datum", "margin-top:5;", null),
					TableElementBuilder.Cell("rechtsverbindliche Unterschrift", "margin-top:5;", null),
					TableElementBuilder.Cell("", "margin-top:5;", null)
				);
				table.Children.Add(row4);
            }

            catch (Exception ex)
            {
                string msg = "Fehler bei Verarbeitung der Unterschriftenzeile [nl] " + StringHelper.Message(ex, 3);
                FenveLin.LoadStatistics.tMessageSource ms = new FenveLin.LoadStatistics.tMessageSource(parentInfo.OZ, parentInfo.ID);
                FenveLin.LoadStatistics.tMessage bm = new FenveLin.LoadStatistics.tMessage(
                    "E1156", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEB", "tgGAEB",
                    "Error", "Fehler bei Verarbeitung der Unterschriftenzeile", msg, ms);
                parentInfo.LoadStats.AddFatalError(msg);
                parentInfo.LoadStats.MessagesAward.AddError(bm);
            }
		}

		/// <summary>
		/// Synchronized locks on the type, so concurrent calls to this method and
		/// BuildAwardUniqueNewID each get a different counter value.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static string BuildAwardUniqueID(string postfixRaw)
		{
			string postfix = "";
			string postfixEscaped = "";
			// Dots in the postfix become underscores, and an underscore is put before it. A null
			// or empty postfix adds nothing, so counter 3 gives just "ID3".
			if (!string.IsNullOrEmpty(postfixRaw))
			{
				postfix = "_";
				postfixEscaped = postfixRaw.Replace('.', '_');
			}
			return string.Format(_idFormatString, _counter++, postfix, postfixEscaped);
		}

		/// <summary>
		/// Uses the same counter as BuildAwardUniqueID, so the two kinds of IDs never share a
		/// number within one run.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static string BuildAwardUniqueNewID()
		{
			return string.Format(_idFormatStringNewId, _counter++);
		}



		/// <summary>
		/// Vergleichsfunktion.
		/// 
		/// Es werden keine Inhalte verglichen lediglich die Sturkturen
		/// </summary>
		public SameStructureReturn SameStructure(GaebXmlX31Data.tgGAEBQD cmp)
		{
			// Compares the award's structure with the quantity-determination part of an X31 file.
			// Returns unknown when either side is missing.
			SameStructureReturn ret = SameStructureReturn.unknown;
			if (this != null && cmp != null)
			{
				if (Award != null && cmp.QtyDeterm != null)
				{
					ret = Award.SameStructure(cmp.QtyDeterm);
				}
			}
			return ret;
		}

		/// <summary>
		/// False when there is no award; otherwise the award's answer.
		/// </summary>
		public bool ContainsQuantities()
		{
			bool ret = false;
			if (this.Award != null)
			{
				ret = this.Award.ContainsQuantities();
			}
			return ret;
		}
	}
}
