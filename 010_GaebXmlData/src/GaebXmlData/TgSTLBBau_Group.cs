/*
 * Maps the STLB-Bau and StL-No parts of GAEB XML for XmlSerializer and derives short text
 * identifiers from them. tgSTLBBau.STLNumber starts from the catalogue's text and appends each
 * ID's number until the text passes 40 characters. tgSTLBBauCtlg.STLNumber rewrites the version
 * date as MM/yyyy and, when the date does not parse, records a W2234 warning in
 * parentInfo.LoadStats and keeps the raw text. tgStLNo prefixes its value with "StL-Nr ". The copy
 * constructors build new objects from a source; the one in tgSTLBBau also copies its catalogue and
 * every ID.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ComponentModel;
using FenveLin.LoadStatistics;

namespace GaebXmlData
{
    #region Group STLBBau
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgSTLBBau
    {
        private tgSTLBBauCtlg sTLBBauCtlgField;
        private tgSTLBBauID[] sTLBBauIDField;

        #region Methods
            /// <summary>
            /// The default "STLB-Bau " is kept only when no catalogue is present. A present
            /// catalogue replaces it even if the catalogue's text is empty.
            /// </summary>
            public string STLNumber(FenveLin.InfoClass parentInfo, tMessageSource oz)
            {
                string stl_nr = "STLB-Bau ";
                if (STLBBauCtlg != null)
                    stl_nr = STLBBauCtlg.STLNumber(parentInfo, oz);
                if (STLBBauID != null)
                {
                    foreach (tgSTLBBauID stl_bbau_id in STLBBauID)
                    {
                        stl_nr += stl_bbau_id.STLNumber();
                        // The length is checked after appending, so the result may exceed 40
                        // characters by the length of the last ID. Only the IDs after that one are
                        // dropped.
                        if (stl_nr.Length > 40) // sollten die IDs extrem lang sein, dann wir das ganze hirnlose Geschwätz nach 40 Zeichen am Stück kurz mal abgebrochen
                            break;
                    }
                }
                return stl_nr;
            }
        #endregion

        #region Properties
                /// <remarks/>
            public tgSTLBBauCtlg STLBBauCtlg
            {
                get {
                    return this.sTLBBauCtlgField;
                }
                set {
                    this.sTLBBauCtlgField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute("STLBBauID")]
            public tgSTLBBauID[] STLBBauID {
                get {
                    return this.sTLBBauIDField;
                }
                set {
                    this.sTLBBauIDField = value;
                }
            }
         #endregion

        #region Constructor
            public tgSTLBBau()
            {
                sTLBBauCtlgField = null;
                sTLBBauIDField = null;
            }
        #endregion

        #region Copy Constructor
            /// <summary>
            /// Makes a deep copy: the catalogue and each ID get new instances, so changing the copy
            /// leaves src unchanged. An empty source ID array leaves the copy's array null rather
            /// than empty.
            /// </summary>
            public tgSTLBBau(tgSTLBBau src) : this()
            {
                if(src != null)
                {
                    if(src.sTLBBauCtlgField != null)
                        sTLBBauCtlgField = new tgSTLBBauCtlg(src.sTLBBauCtlgField);
                    if(src.sTLBBauIDField != null && src.sTLBBauIDField.Length > 0)
                    {
                        sTLBBauIDField = new tgSTLBBauID[src.sTLBBauIDField.Length];
                        for (int i = 0; i < src.sTLBBauIDField.Length; i++)
                        {
                            sTLBBauIDField[i] = new tgSTLBBauID(src.sTLBBauIDField[i]); 
                        }
                    }
                }
            }
        #endregion
    }
    #endregion

    #region Type tgSTLBBauCtlg
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgSTLBBauCtlg {
        private string ctlgNameField;
        private string versDateField;
        private string wCtgField;
        private string groupField;
        private string costGrpField;

        #region Methods
            /// <summary>
            /// Builds "CtlgName versDate WCtg" joined with single spaces. For example, a VersDate
            /// that parses to April 2020 gives "&lt;name&gt; 04/2020 &lt;wctg&gt;".
            /// </summary>
            public string STLNumber(FenveLin.InfoClass parentInfo, tMessageSource oz)
            {
                // Concatenating null strings yields "", so this is never null. It is empty only
                // when all three parts are null or empty, and in that case "" is returned
                // unchanged.
                string stl_nr = CtlgName + VersDate + WCtg;
                if (stl_nr != null && stl_nr.Length > 0)
                {
                    // Stays null when VersDate is empty, which leaves two adjacent spaces between
                    // name and WCtg in the result.
                    string versDate = null;
                    if (VersDate != null && VersDate.Length > 0)
                    {
                        DateTime date;
                        // TryParse reads the text with the current culture. InvariantCulture is
                        // used only for the output, which keeps the MM/yyyy form the same on every
                        // system.
                        if (DateTime.TryParse(VersDate, out date))
                        {
                            versDate = date.ToString("MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // An unparsable date is kept as written, so the identifier is still
                            // built. The warning goes both to the plain warning list and, as a
                            // W2234 message tied to oz, to MessagesAward.
                            versDate = VersDate;
                            string warning = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Ungültiger Wert \"{0}\" für Ausgabejahr/-monat des Katalogs \"{1}\" ", VersDate, CtlgName);
                            tMessage w2234 = new tMessage("W2234", "GAEB_DA_XML.Convert", "GaebXmlData.tgGAEBInfo", "tgGAEB", "Error", "ungültitger Wert in VersDate", warning, oz);
                            parentInfo.LoadStats.AddWarning(warning);
                            parentInfo.LoadStats.MessagesAward.AddWarning(w2234);
                        }
                    }
                    stl_nr = CtlgName + " " + versDate + " " + WCtg;
                }
                return stl_nr;
            }
         #endregion
        #region Properties
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
            public string CtlgName {
                get {
                    return this.ctlgNameField;
                }
                set {
                    this.ctlgNameField = value;
                }
            }
            
        /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="gYearMonth")]
            public string VersDate {
                get {
                    return this.versDateField;
                }
                set {
                    this.versDateField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
            public string WCtg {
                get {
                    return this.wCtgField;
                }
                set {
                    this.wCtgField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
            public string Group {
                get {
                    return this.groupField;
                }
                set {
                    this.groupField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
            public string CostGrp {
                get {
                    return this.costGrpField;
                }
                set {
                    this.costGrpField = value;
                }
            }
         #endregion
        
        #region Constructor
            public tgSTLBBauCtlg()
            {
                ctlgNameField = null;
                versDateField = null;
                wCtgField = null;
                groupField = null;
                costGrpField = null;
            }
        #endregion
        #region Constructor
            /// <summary>
            /// Takes the five values as given, with no parsing or checks. A null argument leaves
            /// that field null.
            /// </summary>
            public tgSTLBBauCtlg(string ctlgName, string versDate, string wCtg, string group, string costGrp) : this () 
        {
            ctlgNameField = ctlgName;
            versDateField = versDate; 
            wCtgField = wCtg;
            groupField = group;
            costGrpField = costGrp;
        }
        #endregion
        #region Copy Constructor
            /// <summary>
            /// Strings are immutable, so copying the references is enough for an independent copy.
            /// A null src yields an all-null catalogue.
            /// </summary>
            public tgSTLBBauCtlg(tgSTLBBauCtlg src) : this()
            {
                if(src != null)
                {
                    ctlgNameField = src.ctlgNameField;
                    versDateField = src.versDateField;
                    wCtgField = src.wCtgField;
                    groupField = src.groupField;
                    costGrpField = src.costGrpField;
                }
            }
        #endregion
    }
    #endregion

    #region Type tgSTLBBauID
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgSTLBBauID {
        private string artChrIdentField;
        private string artChIdxField;
        private string chVIdentField;
        private tgYes outlTextPartField;
        private bool outlTextPartFieldSpecified;

        #region Methods
            public string STLNumber()
            {
                return null;
            }

            #endregion
        #region Properties
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
            public string ArtChrIdent {
                get {
                    return this.artChrIdentField;
                }
                set {
                    this.artChrIdentField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
            public string ArtChIdx {
                get {
                    return this.artChIdxField;
                }
                set {
                    this.artChIdxField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
            public string ChVIdent {
                get {
                    return this.chVIdentField;
                }
                set {
                    this.chVIdentField = value;
                }
            }
            
            /// <remarks/>
            public tgYes OutlTextPart {
                get {
                    return this.outlTextPartField;
                }
                set {
                    this.outlTextPartField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool OutlTextPartSpecified {
                get {
                    return this.outlTextPartFieldSpecified;
                }
                set {
                    this.outlTextPartFieldSpecified = value;
                }
            }
         #endregion

        #region Constructor
            /// <summary>
            /// OutlTextPart defaults to Yes but is marked unspecified, so a new ID serializes
            /// without that element.
            /// </summary>
            public tgSTLBBauID()
            {
                artChrIdentField = null;
                artChIdxField = null;
                chVIdentField = null;
                outlTextPartField = tgYes.Yes;
                outlTextPartFieldSpecified = false;
            }
        #endregion
        #region Copy Constructor
            public tgSTLBBauID(tgSTLBBauID src) : this()
            {
                if(src != null)
                {
                    artChrIdentField = src.artChrIdentField;
                    artChIdxField = src.artChIdxField;
                    chVIdentField = src.chVIdentField;
                    outlTextPartField = src.outlTextPartField;
                    outlTextPartFieldSpecified = src.outlTextPartFieldSpecified;
                }
            }
        #endregion
    }
    #endregion

    #region Type tgStLNo
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute()]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class tgStLNo {
        private tgStLNoType typeField;
        private bool typeFieldSpecified;
        private string valueField;

        #region Methods
            /// <summary>
            /// Returns null, not an empty string, when Value is null or empty. Otherwise "12" gives
            /// "StL-Nr 12".
            /// </summary>
            public string STLNumber()
            {
                string stl_nr = null;
                if (Value != null && Value.Length > 0)
                {
                    stl_nr = "StL-Nr " + Value;
                }
                return stl_nr;
            }
         #endregion
        #region Properties
            /// <remarks/>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public tgStLNoType Type {
                get {
                    return this.typeField;
                }
                set {
                    this.typeField = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool TypeSpecified {
                get {
                    return this.typeFieldSpecified;
                }
                set {
                    this.typeFieldSpecified = value;
                }
            }
            
            /// <remarks/>
            [System.Xml.Serialization.XmlTextAttribute(DataType="normalizedString")]
            public string Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
         #endregion

        #region Constructor
            /// <summary>
            /// The default type STLBBauZ is left unspecified, so it is not written unless
            /// TypeSpecified is set.
            /// </summary>
            public tgStLNo()
            {
                typeField = tgStLNoType.STLBBauZ;
                typeFieldSpecified = false;
                valueField = null;
            }
        #endregion
        #region Copy Constructor
            /// <summary>
            /// Copies the enum, flag and string reference. A null src throws because it is
            /// dereferenced.
            /// </summary>
            public tgStLNo(tgStLNo src)
            {
                typeField = src.typeField;
                typeFieldSpecified = src.typeFieldSpecified;
                valueField = src.valueField;
            }
        #endregion
        /// <summary>
        /// Only the codes "1" (StLB) and "2" (StLK) are accepted; they mark the type as specified
        /// and store value. Any other code leaves the default object, with a null Value, so
        /// STLNumber returns null. For example, ("2", "123") gives StLK and "StL-Nr 123".
        /// </summary>
        public tgStLNo(string type, string value) : this()
        {
            if (type == "1" || type == "2")
            {
                switch (type)
                {
                    case "1":
                        typeField = tgStLNoType.StLB;
                        break;
                    case "2":
                        typeField = tgStLNoType.StLK;
                        break;
                    default:
                        typeField = tgStLNoType.STLBBauZ;
                        break;
                }
                typeFieldSpecified = true;
                valueField = value;
            }
        }
    }
    #endregion
}
