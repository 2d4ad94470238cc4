/*
 * Defines XmlSerializer-mapped data classes for a master agreement, maintenance details and
 * change-order details, plus one method that turns the master-agreement data into display rows.
 * Value-type properties are paired with a Specified flag, because a DateTime, decimal or enum
 * cannot be null and so cannot record that its element was absent. Date and time values are held
 * as DateTime and exchanged through string properties: these parse with DateTime.TryParse when
 * read and format with a fixed pattern when written. tgMastAgrInfo.MarkupElements reads those
 * flags to decide which rows to build, and tgCOInfo.GetReducedXML copies a subset of its fields
 * into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GaebXmlData {
    /// <summary>
    /// Master agreement data read from and written to XML. MarkupElements turns part of it into
    /// label/value table rows.
    /// </summary>
    [System.Xml.Serialization.XmlType()]
    public class tgMastAgrInfo : IXml2Markup {
        /// <summary>
        /// Not serialized itself. The element named MastAgrBeg is carried by MastAgrBegString,
        /// which parses into this property and formats from it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.DateTime MastAgrBeg { get; set; }

        /// <summary>
        /// Tells MarkupElements and MastAgrBegString whether MastAgrBeg holds a real value. The
        /// string setter keeps it in step with parsing, but it can also be set directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool MastAgrBegSpecified { get; set; }

        [System.Xml.Serialization.XmlElement("MastAgrBeg")]
        public string MastAgrBegString {
            // Returning null when no date is set makes XmlSerializer leave the MastAgrBeg element
            // out of the output. A set date is written as year-month-day with no time part.
            get {
                if (MastAgrBegSpecified) {
                    return MastAgrBeg.ToString("yyyy-MM-dd");
                }
                return null;
            }
            set {
                // DateTime.TryParse uses the current culture and returns false for null or empty
                // text. On failure MastAgrBeg keeps whatever it held before and only the flag is
                // cleared, so readers must check the flag rather than the date.
                if (DateTime.TryParse(value, out var tmpDate)) {
                    MastAgrBeg = tmpDate;
                    MastAgrBegSpecified = true;

                } else {
                    MastAgrBegSpecified = false;

                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public System.DateTime MastAgrEnd { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool MastAgrEndSpecified { get; set; }

        [System.Xml.Serialization.XmlElement("MastAgrEnd")]
        public string MastAgrEndString {
            // Works like MastAgrBegString. MarkupElements shows this end date only when no
            // duration is specified.
            get {
                if (MastAgrEndSpecified) {
                    return MastAgrEnd.ToString("yyyy-MM-dd");
                }
                return null;
            }
            set {
                if (DateTime.TryParse(value, out var tmpDate)) {
                    MastAgrEnd = tmpDate;
                    MastAgrEndSpecified = true;

                } else {
                    MastAgrEndSpecified = false;
                }
            }
        }

        /// <summary>
        /// Serialized as an int element. By XmlSerializer's naming convention, MastAgrDurSpecified
        /// controls whether the element is written and is set to true when the element is read.
        /// </summary>
        public int MastAgrDur { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool MastAgrDurSpecified { get; set; }

        public tgAddress AwardAgencyAdr { get; set; }

        public tgMLText CostResponsible { get; set; }


        /// <summary>
        /// Backing fields for the explicit properties below. Each bool ...Specified field records
        /// presence for the value-type field just before it.
        /// </summary>
        private tgYesNo bidUpDownField;

        private bool bidUpDownFieldSpecified;

        private tgMLText mastAgrLblField;

        private string mastAgrNoField;

        private tgFText descripField;

        private System.DateTime mastAgrDateField;

        private bool mastAgrDateFieldSpecified;

        private string mastAgrVersField;

        private decimal totContrValField;

        private bool totContrValFieldSpecified;

        private decimal minContrValField;

        private bool minContrValFieldSpecified;

        private decimal minContrAwdField;

        private bool minContrAwdFieldSpecified;

        private decimal maxContrValField;

        private bool maxContrValFieldSpecified;

        private tgContrValCode contrValCodeField;

        /// <summary>
        /// Builds the rows in a fixed order: bid procedure, label, begin, then either duration or
        /// end date, followed by up to four amount rows. At least three rows are always present and
        /// at most eight. parentInfo is dereferenced only for the label text and the currency sign,
        /// so it can be null only when MastAgrLbl is null and none of the three currency amounts is
        /// specified. Rendering reads none of MastAgrNo, Descrip, MastAgrDate, MastAgrVers,
        /// AwardAgencyAdr, CostResponsible or ContrValCode.
        /// </summary>
        public System.Collections.Generic.List<FenveLin.MarkupElement> MarkupElements(FenveLin.InfoClass parentInfo) {

            var markups = new List<FenveLin.MarkupElement>();

            // The row shows "Ja" only when BidUpDown was given and equals Yes. An absent value is
            // shown as "Nein", the same as an explicit No.
            string bid = null;
            // The yes/no row follows the BidUpDown value read from the file.
            if (this.BidUpDownSpecified && this.BidUpDown == tgYesNo.Yes) {
                bid = "Ja";
            } else {
                bid = "Nein";
            }

            // Each row is two margin cells: a fixed German caption on the left and the formatted
            // value on the right.
            FenveLin.MarkupElement bidMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Auf-/Abgebotsverfahren:"),
                FenveLin.DataObjects.TableElementBuilder.CellWithMargin(bid));
            markups.Add(bidMarkup);

            if (this.MastAgrLbl != null) {
                // The label can hold several strings, with struck-through text suppressed. These
                // are joined into a single cell text using the file's LoadStats.
                string name = StringHelper.StringListFusion(this.MastAgrLbl.Strings(parentInfo.LoadStats, null, tgspan.SuppressStrikeThrough.Suppress));
                FenveLin.MarkupElement maLblMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Bezeichnung des Rahmenvertrags:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(name));
                markups.Add(maLblMarkup);
            }

            // The begin row is always emitted. "n.a." stands in when no date is set, and a set
            // date uses the current culture's short date pattern.
            string begin = "n.a.";
            if (this.MastAgrBegSpecified) {
                begin = this.MastAgrBeg.ToString("d");
            }
            FenveLin.MarkupElement maBegMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Rahmenvertragsbeginn:"),
                FenveLin.DataObjects.TableElementBuilder.CellWithMargin(begin));
            markups.Add(maBegMarkup);

            // The duration takes precedence. When it is specified, the end-date row is not emitted
            // even if an end date exists, so exactly one of the two rows appears.
            if (this.MastAgrDurSpecified) {
                string duration = this.MastAgrDur.ToString();
                FenveLin.MarkupElement maDurMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Vertragslaufzeit:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(duration));
                markups.Add(maDurMarkup);

            } else {
                string end = "n.a.";
                if (this.MastAgrEndSpecified) {
                    end = this.MastAgrEnd.ToString("d");
                }
                FenveLin.MarkupElement maEndMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Datum Vertragsende:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(end));
                markups.Add(maEndMarkup);
            }

            if (this.TotContrValSpecified) {
                // The amount uses grouping and two decimals in the current culture, followed by
                // the sign looked up from the currency short code. For example, 1234567.5 becomes
                // "1,234,567.50" in a culture that groups with commas.
                string COTot = $"{this.TotContrVal:#,##0.00} {StringHelper.CurrencySign(parentInfo.VatRateCenter.CurrencyShort)}";
                FenveLin.MarkupElement coTotMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Auftragsgesamtwert:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(COTot));
                markups.Add(coTotMarkup);
            }

            if (this.MinContrValSpecified) {
                string CO_Min = $"{this.MinContrVal:#,##0.00} {StringHelper.CurrencySign(parentInfo.VatRateCenter.CurrencyShort)}";
                FenveLin.MarkupElement coMinMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Wertgrenze für Kleinstaufträge:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(CO_Min));
                markups.Add(coMinMarkup);
            }

            if (this.MinContrAwdSpecified) {
                // The "%" is literal text outside the format placeholder, so the stored number is
                // not scaled. For example, 2.5 gives "2.5 %" with one decimal.
                string CO_MinAwd = $"{this.MinContrAwd:#,##0.0} %";
                FenveLin.MarkupElement coMinAwdMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Zuschlag für Kleinstaufträge:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(CO_MinAwd));
                markups.Add(coMinAwdMarkup);
            }

            if (this.MaxContrValSpecified) {
                // Formatted the same way as the total contract value, with two decimals and the
                // currency sign.
                string CO_Max = $"{this.MaxContrVal:#,##0.00} {StringHelper.CurrencySign(parentInfo.VatRateCenter.CurrencyShort)}";
                FenveLin.MarkupElement coMaxMarkup = FenveLin.DataObjects.TableElementBuilder.Row(
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin("Maximalwert je Auftrag:"),
                    FenveLin.DataObjects.TableElementBuilder.CellWithMargin(CO_Max));
                markups.Add(coMaxMarkup);
            }

            // The caller receives a new list each time, and it is never null.
            return markups;
        }

        public tgYesNo BidUpDown {
            get {
                return this.bidUpDownField;
            }
            set {
                this.bidUpDownField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool BidUpDownSpecified {
            get {
                return this.bidUpDownFieldSpecified;
            }
            set {
                this.bidUpDownFieldSpecified = value;
            }
        }

        public tgMLText MastAgrLbl {
            get {
                return this.mastAgrLblField;
            }
            set {
                // A label that arrives with no Items but with non-empty AsString text is rebuilt
                // through the tgMLText string constructor. Any other value, including null, is
                // stored as given.
                if ((value != null) && (value.Items == null) && (!String.IsNullOrEmpty(value.AsString))) {
                    this.mastAgrLblField = new tgMLText(value.AsString);
                } else {
                    this.mastAgrLblField = value;
                }
            }
        }

        public string MastAgrNo {
            get {
                return this.mastAgrNoField;
            }
            set {
                this.mastAgrNoField = value;
            }
        }

        public tgFText Descrip {
            get {
                return this.descripField;
            }
            set {
                this.descripField = value;
            }
        }

        /// <summary>
        /// The getter formats the stored date even when MastAgrDateSpecified is false. After a
        /// failed parse, that stored value is DateTime.MinValue. The en-US culture keeps the digits
        /// and calendar independent of the machine's settings.
        /// </summary>
        [System.Xml.Serialization.XmlElement(DataType = "normalizedString")]
        public string MastAgrDate {
            get {
                System.Globalization.CultureInfo inv = new System.Globalization.CultureInfo("en-US");
                return this.mastAgrDateField.ToString("yyyy-MM-dd", inv);
            }
            set {
                // TryParse writes straight into the backing field. On failure the field is reset
                // to MinValue explicitly, so no partial value remains.
                if (DateTime.TryParse(value, out mastAgrDateField)) {
                    this.mastAgrDateFieldSpecified = true;
                } else {
                    this.mastAgrDateField = System.DateTime.MinValue;
                    this.mastAgrDateFieldSpecified = false;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MastAgrDateSpecified {
            get {
                return this.mastAgrDateFieldSpecified;
            }
            set {
                this.mastAgrDateFieldSpecified = value;
            }
        }

        /// <summary>
        /// Passed through unchanged. The normalizedString data type affects only the XML schema
        /// type of the element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(DataType = "normalizedString")]
        public string MastAgrVers {
            get {
                return this.mastAgrVersField;
            }
            set {
                this.mastAgrVersField = value;
            }
        }

        /// <summary>
        /// Amount fields carry no validation. Their ...Specified flags alone decide whether
        /// MarkupElements shows them.
        /// </summary>
        public decimal TotContrVal {
            get {
                return this.totContrValField;
            }
            set {
                this.totContrValField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool TotContrValSpecified {
            get {
                return this.totContrValFieldSpecified;
            }
            set {
                this.totContrValFieldSpecified = value;
            }
        }

        public decimal MinContrVal {
            get {
                return this.minContrValField;
            }
            set {
                this.minContrValField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MinContrValSpecified {
            get {
                return this.minContrValFieldSpecified;
            }
            set {
                this.minContrValFieldSpecified = value;
            }
        }

        public decimal MinContrAwd {
            get {
                return this.minContrAwdField;
            }
            set {
                this.minContrAwdField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MinContrAwdSpecified {
            get {
                return this.minContrAwdFieldSpecified;
            }
            set {
                this.minContrAwdFieldSpecified = value;
            }
        }

        public decimal MaxContrVal {
            get {
                return this.maxContrValField;
            }
            set {
                this.maxContrValField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MaxContrValSpecified {
            get {
                return this.maxContrValFieldSpecified;
            }
            set {
                this.maxContrValFieldSpecified = value;
            }
        }

        /// <summary>
        /// Stored and serialized only. It is not read anywhere in this class.
        /// </summary>
        public tgContrValCode ContrValCode {
            get {
                return this.contrValCodeField;
            }
            set {
                this.contrValCodeField = value;
            }
        }
    }
}
namespace GaebXmlData {
    using System;

#pragma warning disable 1591

    /// <summary>
    /// Maintenance details, hidden from editor completion by EditorBrowsableState.Never. Its
    /// UpdateTree adds nothing to the tree node.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgMaintInfo : IXml2Tree
    {
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        { }

        private tgMaintInfoMaintType maintTypeField;

        private tgMaintInfoProcessType processTypeField;

        private System.DateTime contrTransDateField;

        private bool contrTransDateFieldSpecified;

        private System.DateTime contrTransTimeField;

        private bool contrTransTimeFieldSpecified;

        private tgMaintInfoContrLaw contrLawField;

        private bool contrLawFieldSpecified;

        private tgMaintInfoDeadline deadlineField;

        private bool deadlineFieldSpecified;
        
        /// <summary>
        /// Starts with Maint and StandCon as the maintenance and process types. The date, time, law
        /// and deadline fields get placeholder values with their flags cleared, so unless values
        /// are set, the three flagged enum properties (ContrLaw, Deadline, ContrTransTime) are left
        /// out of the XML.
        /// </summary>
        public tgMaintInfo()
        {
            this.maintTypeField = tgMaintInfoMaintType.Maint;
            this.processTypeField = tgMaintInfoProcessType.StandCon;
            this.contrTransDateField = System.DateTime.MinValue;
            this.contrTransDateFieldSpecified = false;
            this.contrTransTimeField = System.DateTime.MinValue;
            this.contrTransTimeFieldSpecified = false;
            this.contrLawField = tgMaintInfoContrLaw.OwnForOwn;
            this.contrLawFieldSpecified = false;
            this.deadlineField = tgMaintInfoDeadline.Imm;
            this.deadlineFieldSpecified = false;
        }

        /// <summary>
        /// Copies each of the ten backing fields from src, flags included. src must not be null.
        /// </summary>
        public tgMaintInfo(tgMaintInfo src)
        {
            this.maintTypeField = src.maintTypeField;
            this.processTypeField = src.processTypeField;
            this.contrTransDateField = src.contrTransDateField;
            this.contrTransDateFieldSpecified = src.contrTransDateFieldSpecified;
            this.contrTransTimeField = src.contrTransTimeField;
            this.contrTransTimeFieldSpecified = src.contrTransTimeFieldSpecified;
            this.contrLawField = src.contrLawField;
            this.contrLawFieldSpecified = src.contrLawFieldSpecified;
            this.deadlineField = src.deadlineField;
            this.deadlineFieldSpecified = src.deadlineFieldSpecified;
        }

        public tgMaintInfoMaintType MaintType
        {
            get
            {
                return this.maintTypeField;
            }
            set
            {
                this.maintTypeField = value;
            }
        }

        public tgMaintInfoProcessType ProcessType
        {
            get
            {
                return this.processTypeField;
            }
            set
            {
                this.processTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string ContrTransDate
        {
            // Always formats the stored date as year-month-day in en-US, even when
            // ContrTransDateSpecified is false.
            get
            {
                System.Globalization.CultureInfo inv = new System.Globalization.CultureInfo("en-US");
                return this.contrTransDateField.ToString("yyyy-MM-dd", inv);
            }
            set
            {
                // Text that does not parse resets the field to MinValue and clears the flag. Null
                // or empty input takes this path.
                if (System.DateTime.TryParse(value, out this.contrTransDateField))
                {
                    this.contrTransDateFieldSpecified = true;
                }
                else
                {
                    this.contrTransDateField = System.DateTime.MinValue;
                    this.contrTransDateFieldSpecified = false;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrTransDateSpecified
        {
            get
            {
                return this.contrTransDateFieldSpecified;
            }
            set
            {
                this.contrTransDateFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string ContrTransTime
        {
            get
            {
                // Only the 24-hour time of day is written. The date part of the stored DateTime is
                // dropped, so "14:30:00" read in is written back as "14:30:00".
                System.Globalization.CultureInfo inv = new System.Globalization.CultureInfo("en-US");
                return this.contrTransTimeField.ToString("HH:mm:ss", inv);
            }
            set
            {
                // DateTime.TryParse accepts time-only text and fills in the current date. That
                // date is never written out, because the getter formats only hours, minutes and
                // seconds.
                if (System.DateTime.TryParse(value, out this.contrTransTimeField))
                {
                    this.contrTransTimeFieldSpecified = true;
                }
                else
                {
                    this.contrTransTimeField = System.DateTime.MinValue;
                    this.contrTransTimeFieldSpecified = false;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrTransTimeSpecified
        {
            get
            {
                return this.contrTransTimeFieldSpecified;
            }
            set
            {
                this.contrTransTimeFieldSpecified = value;
            }
        }

        public tgMaintInfoContrLaw ContrLaw
        {
            get
            {
                return this.contrLawField;
            }
            set
            {
                this.contrLawField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ContrLawSpecified
        {
            get
            {
                return this.contrLawFieldSpecified;
            }
            set
            {
                this.contrLawFieldSpecified = value;
            }
        }

        public tgMaintInfoDeadline Deadline
        {
            get
            {
                return this.deadlineField;
            }
            set
            {
                this.deadlineField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeadlineSpecified
        {
            get
            {
                return this.deadlineFieldSpecified;
            }
            set
            {
                this.deadlineFieldSpecified = value;
            }
        }
    }
}
namespace GaebXmlData {
    using System;

#pragma warning disable 1591

    /// <summary>
    /// Change-order details. GetReducedXML produces a copy limited to number, status and date. Its
    /// UpdateTree adds nothing to the tree node.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgCOInfo : IXml2Tree
    {
        public void UpdateTree(FenveLin.DataClass treeNode, FenveLin.InfoClass parentInfo)
        { }

        private string cONoField;

        private tgCOPhase cOPhaseField;

        private bool cOPhaseFieldSpecified;

        private tgCOStatus cOStatusField;

        private bool cOStatusFieldSpecified;

        private tgCOInfoCOInit cOInitField;

        private bool cOInitFieldSpecified;

        private tgFText cOReasField;

        private string refBoQCOInfoField;

        private System.DateTime cODateField;

        private bool cODateFieldSpecified;

        /// <summary>
        /// Kept as a string. The nonNegativeInteger data type affects the schema mapping only, and
        /// this class does not check the text.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "nonNegativeInteger")]
        public string CONo
        {
            get
            {
                return this.cONoField;
            }
            set
            {
                this.cONoField = value;
            }
        }

        public tgCOPhase COPhase
        {
            get
            {
                return this.cOPhaseField;
            }
            set
            {
                this.cOPhaseField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool COPhaseSpecified
        {
            get
            {
                return this.cOPhaseFieldSpecified;
            }
            set
            {
                this.cOPhaseFieldSpecified = value;
            }
        }

        public string COStatus
        {
            get
            {
                // The XML text comes from FenveLin.EnumConverter applied to the stored enum, not
                // from the enum's .NET name.
                return FenveLin.EnumConverter.AsXmlString(cOStatusField);
            }
            set
            {
                // The initial Recog is overwritten by Enum.TryParse either way. When parsing
                // fails, cOStatusField keeps its previous value and only COStatusSpecified is
                // cleared.
                tgCOStatus tmpStatus = tgCOStatus.Recog;
                // Enum.TryParse matches member names case-sensitively and also accepts numeric
                // text. XML text that differs from the member name therefore clears the flag.
                if (Enum.TryParse(value, out tmpStatus)) {
                    cOStatusField = tmpStatus;
                    COStatusSpecified = true;

                } else {
                    COStatusSpecified = false;

                }
            }
        }

        /// <summary>
        /// Typed access to the same field that COStatus exposes as text. It is excluded from XML so
        /// the element appears only once.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public tgCOStatus COStatusEnum {
            get
            {
                return this.cOStatusField;
            }
            set
            {
                this.cOStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool COStatusSpecified
        {
            get
            {
                return this.cOStatusFieldSpecified;
            }
            set
            {
                this.cOStatusFieldSpecified = value;
            }
        }

        public tgCOInfoCOInit COInit
        {
            get
            {
                return this.cOInitField;
            }
            set
            {
                this.cOInitField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool COInitSpecified
        {
            get
            {
                return this.cOInitFieldSpecified;
            }
            set
            {
                this.cOInitFieldSpecified = value;
            }
        }

        public tgFText COReas
        {
            get
            {
                return this.cOReasField;
            }
            set
            {
                this.cOReasField = value;
            }
        }

        /// <summary>
        /// Passed through unchanged as a normalizedString element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string RefBoQCOInfo
        {
            get
            {
                return this.refBoQCOInfoField;
            }
            set
            {
                this.refBoQCOInfoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "normalizedString")]
        public string CODate
        {
            get
            {
                System.Globalization.CultureInfo inv = new System.Globalization.CultureInfo("en-US");
                // Year-month-day in en-US, written even when CODateSpecified is false. The time of
                // day is dropped.
                return this.cODateField.ToString("yyyy-MM-dd", inv);
            }
            set
            {
                // On failure the field becomes MinValue and the flag is cleared. Null or empty
                // text fails.
                if (System.DateTime.TryParse(value, out this.cODateField))
                {
                    this.cODateFieldSpecified = true;
                }
                else
                {
                    this.cODateField = System.DateTime.MinValue;
                    this.cODateFieldSpecified = false;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CODateSpecified
        {
            get
            {
                return this.cODateFieldSpecified;
            }
            set
            {
                this.cODateFieldSpecified = value;
            }
        }

        /// <summary>
        /// Returns a new tgCOInfo carrying only CONo, status and date. Phase, initiator, reason and
        /// reference keep the defaults of a new instance. The loadStatistics argument is not read.
        /// </summary>
        public tgCOInfo GetReducedXML(FenveLin.LoadStatistics.LoadStatistics loadStatistics)
        {
            var reducedXML = new tgCOInfo();

            // Copied as the same string reference, whether or not it is null.
            reducedXML.CONo = this.CONo;

            if (COStatusSpecified) {
                // The flag is set first, but the COStatus setter on the next line recomputes it
                // from whether the text parses. The copy keeps the status only if that text
                // matches a tgCOStatus name.
                reducedXML.COStatusSpecified = true;
                reducedXML.COStatus = COStatus;
            }
            if (CODateSpecified) {
                // Setting CODate reparses the year-month-day text. The copy therefore holds the
                // date at midnight, and its flag stays true when parsing succeeds.
                reducedXML.CODateSpecified = true;
                reducedXML.CODate = CODate;
            }

            return reducedXML;
        }
    }
}
