/*
 * Maps one GAEB XML item onto an object that System.Xml.Serialization.XmlSerializer reads and
 * writes through its public properties, with private fields holding the data. Most optional values
 * come in pairs: a value and a matching XxxSpecified flag. The serializer writes the element only
 * while the flag is true, and sets the flag when it reads the element, so callers that set a value
 * must also set its flag. COStatus is written to XML as text and parsed back into an enum, and
 * Item takes its element name from ItemElementName. Private fields outside the schema hold
 * in-memory state that never reaches the XML; the copy constructor carries part of that state over
 * and sets the validity groups to null.
 */
namespace GaebXmlData {
    [System.Xml.Serialization.XmlTypeAttribute()]
    public partial class tgItem : IXml2Tree, ILineImporter, IAddFormulaRow {
        /// <summary>
        /// Public label constant. No member shown here reads it, so its use lies with other code
        /// that builds text for the item.
        /// </summary>
        public const string DISCOUNT = "Nachlass / Aufschlag: ";
        /// <summary>
        /// Inline CSS declaration that pushes content 100 pixels from the left. It is public so
        /// other code can add it to a style attribute.
        /// </summary>
        public const string MARGIN   = "margin-left:100px;";

        /// <summary>
        /// Schema-backed fields. Each value-typed optional field is paired with a bool "Specified"
        /// field, and a value only reaches the XML while its flag is true.
        /// </summary>
        private string aLNGroupNoField;
        private string aLNSerNoField;
        private tgAccepted acceptedField;
        private bool acceptedFieldSpecified;
        private tgProvis provisField;
        private bool provisFieldSpecified;
        private tgYesNo provisAccptField;
        private bool provisAccptFieldSpecified;
        private tgYesNo lumpSumItemField;
        private bool lumpSumItemFieldSpecified;
        private tgYesNo notApplField;
        private bool notApplFieldSpecified;
        private tgYesNo hourItField;
        private bool hourItFieldSpecified;
        private tgYesNo keyItField;
        private bool keyItFieldSpecified;
        private tgYesNo uPBkdnField;
        private bool uPBkdnFieldSpecified;
        private tgYesNo markupItField;
        private bool markupItFieldSpecified;
        private string cONoField;
        private tgCOStatus cOStatusField;
        private bool cOStatusFieldSpecified;
        private tgItemRefDescr refDescrField;
        private bool refDescrFieldSpecified;
        private tgRefItem itemField;
        /// <summary>
        /// Records which of the two element names Item was read from or will be written as. The
        /// default is RefPerfNo.
        /// </summary>
        private ItemChoiceType itemElementNameField;
        private tgYes qtyTBDField;
        private bool qtyTBDFieldSpecified;
        /// <summary>
        /// Without its flag this zero is the same as an absent quantity. With QtySpecified false no
        /// Qty element is written, and with it true the output is &lt;Qty&gt;0&lt;/Qty&gt;.
        /// </summary>
        private decimal qtyField;
        private bool qtyFieldSpecified;
        private tgQtySplit[] qtySplitField;
        private decimal predQtyField;
        private bool predQtyFieldSpecified;
        private decimal billQtyField;
        private bool billQtyFieldSpecified;
        private string quField;
        private tgCtlgAssign[] ctlgAssignField;
        private decimal upField;
        private bool upFieldSpecified;
        private decimal uP110Field;
        private bool uP110FieldSpecified;
        private decimal uPComp1Field;
        private bool uPComp1FieldSpecified;
        private decimal uPComp2Field;
        private bool uPComp2FieldSpecified;
        private decimal uPComp3Field;
        private bool uPComp3FieldSpecified;
        private decimal uPComp4Field;
        private bool uPComp4FieldSpecified;
        private decimal uPComp5Field;
        private bool uPComp5FieldSpecified;
        private decimal uPComp6Field;
        private bool uPComp6FieldSpecified;
        private decimal discountPcntField;
        private bool discountPcntFieldSpecified;
        private decimal uPFromField;
        private bool uPFromFieldSpecified;
        private decimal uPAvgField;
        private bool uPAvgFieldSpecified;
        private decimal uPToField;
        private bool uPToFieldSpecified;
        private decimal uPWgFromField;
        private bool uPWgFromFieldSpecified;
        private decimal uPWgAvgField;
        private bool uPWgAvgFieldSpecified;
        private decimal uPWgToField;
        private bool uPWgToFieldSpecified;
        private decimal itField;
        private bool itFieldSpecified;
        private decimal vATField;
        private bool vATFieldSpecified;      
        private tgItemPriceInfo priceInfoField;
        private bool priceInfoFieldSpecified;
        private decimal timeQuField;
        private bool timeQuFieldSpecified;
        private tgDescription descriptionField;
        private tgMLText[] bidCommField;
        private bool bidCommFieldSpecified;
        private tgYes sumDescrField;
        private bool sumDescrFieldSpecified;
        private tgSubDescr[] subDescrField;
        private tgProduct productField;
        private tgAlterBidStatus alterBidStatusField;
        private bool alterBidStatusFieldSpecified;        
        private tgQDeterm[] qDetermItemField;
        private tgQtyDeterm qtyDetermField;
        private string idField;
        private string rNoPartField;
        private string rNoIndexField;
        private string _sQtyUnit;
        
        /// <summary>
        /// Private fields, which XmlSerializer ignores because it only handles public members. They
        /// hold in-memory state for the rest of the partial class and never round-trip through XML.
        /// </summary>
        private FenveLin.BidirectionalMarkupElement _priceSpan;
        private FenveLin.MarkupElement _qtySpan;
        private string _oz;
        private string _normalizedOz;
        private string _gaeb90RawOz;
        private string _positionType;
        private string _positionSubType;
        private string _groupNo;
        
        /// <summary>
        /// These counters and position flags start at 0 or false in the default constructor, and
        /// the copy constructor copies them from its source.
        /// </summary>
        private int     _nPreisanteile;
        private bool    _bBasePosition;
        private bool    _bAlternPosition;
        private bool    _bOnDemandPositionWithPrice;
        private bool    _bOnDemandPositionWithoutPrice;

        private bool _notApplSpecifiedAndYes;
        /// <summary>
        /// Both constructors set the validity groups and the bidder-complement group to null, so a
        /// copied item never shares these objects with its source.
        /// </summary>
        private FenveLin.ValidityGroupOr   _priceSplitValidityGroup;
        private FenveLin.ValidityGroupTrue _bidCommValidityGroup;
        private FenveLin.ValidityGroupTrue _formulaValidityGroup;
        private FenveLin.Tools.FormulaEditor _formulaEditor;
        private FenveLin.MarkupElement _formulaEditCell;
        private FenveLin.ContainsEditableMarkupElementGroup _myBidderComplementTypeGroup;

        /// <summary>
        /// Static, so it is shared by every tgItem in the process. Changing it switches PredQty
        /// output on or off for all items at once. The default false keeps PredQty out of the XML.
        /// </summary>
        public static bool serializePredQty = false;

        /// <summary>
        /// Sets every schema field to null or a default value and clears every Specified flag. A
        /// fresh item therefore serializes only its reference-typed members that callers fill in
        /// later.
        /// </summary>
        public tgItem() {
            this.aLNGroupNoField = null;
            this.aLNSerNoField = null;
            // These enum defaults only matter once a caller sets the matching Specified flag.
            // Until then they are never written.
            this.acceptedField = tgAccepted.AltAccept;
            this.acceptedFieldSpecified = false;
            this.provisField = tgProvis.WithoutTotal;
            this.provisFieldSpecified = false;
            this.provisAccptField = tgYesNo.Yes;
            this.provisAccptFieldSpecified = false;
            this.lumpSumItemField = tgYesNo.Yes;
            this.lumpSumItemFieldSpecified = false;
            this.notApplField = tgYesNo.Yes;
            this.notApplFieldSpecified = false;
            this.hourItField = tgYesNo.Yes;
            this.hourItFieldSpecified = false;
            this.keyItField = tgYesNo.Yes;
            this.keyItFieldSpecified = false;
            this.uPBkdnField = tgYesNo.Yes;
            this.uPBkdnFieldSpecified = false;
            this.markupItField = tgYesNo.Yes;
            this.markupItFieldSpecified = false;
            this.cONoField = null;
            this.cOStatusField = tgCOStatus.Recog;
            this.cOStatusFieldSpecified = false;
            this.refDescrField = tgItemRefDescr.Ref;
            this.refDescrFieldSpecified = false;
            this.itemField = null;
            this.itemElementNameField = ItemChoiceType.RefPerfNo;
            this.qtyTBDField = tgYes.Yes;
            this.qtyTBDFieldSpecified = false;
            this.qtyField = default(decimal);
            this.qtyFieldSpecified = false;
            this.qtySplitField = null;
            this.predQtyField = default(decimal);
            this.predQtyFieldSpecified = false;
            this.billQtyField = default(decimal);
            this.billQtyFieldSpecified = false;
            this.quField = null;
            this.ctlgAssignField = null;
            this.upField = default(decimal);
            this.upFieldSpecified = false;
                // Composite format for displaying UP: a group separator and always two decimals.
                // In a culture with comma grouping and a dot decimal, 1234.5 becomes "1,234.50"
                // and 0 becomes "0.00".
                UPNumberFormatString    = "{0:#,##0.00}";
            this.uP110Field = default(decimal);
            this.uP110FieldSpecified = false;
            this.uPComp1Field = default(decimal);
            this.uPComp1FieldSpecified = false;
            this.uPComp2Field = default(decimal);
            this.uPComp2FieldSpecified = false;
            this.uPComp3Field = default(decimal);
            this.uPComp3FieldSpecified = false;
            this.uPComp4Field = default(decimal);
            this.uPComp4FieldSpecified = false;
            this.uPComp5Field = default(decimal);
            this.uPComp5FieldSpecified = false;
            this.uPComp6Field = default(decimal);
            this.uPComp6FieldSpecified = false;
            this.discountPcntField = default(decimal);
            this.discountPcntFieldSpecified = false;
            this.uPFromField = default(decimal);
            this.uPFromFieldSpecified = false;
            this.uPAvgField = default(decimal);
            this.uPAvgFieldSpecified = false;
            this.uPToField = default(decimal);
            this.uPToFieldSpecified = false;
            this.uPWgFromField = default(decimal);
            this.uPWgFromFieldSpecified = false;
            this.uPWgAvgField = default(decimal);
            this.uPWgAvgFieldSpecified = false;
            this.uPWgToField = default(decimal);
            this.uPWgToFieldSpecified = false;
            this.itField = default(decimal);
            this.itFieldSpecified = false;
            this.vATField = default(decimal);
            this.vATFieldSpecified = false;
            this.priceInfoField = tgItemPriceInfo.scope;
            this.priceInfoFieldSpecified = false;
            this.timeQuField = default(decimal);
            this.timeQuFieldSpecified = false;
            this.descriptionField = null;
            this.bidCommField = null;
            this.sumDescrField = tgYes.Yes;
            this.sumDescrFieldSpecified = false;
            this.subDescrField = null;
            this.productField = null;
            this.alterBidStatusField = tgAlterBidStatus.Identical;
            this.alterBidStatusFieldSpecified = false;
            this.idField = null;
            this.rNoPartField = null;
            this.rNoIndexField = null;
            _sQtyUnit = null;
            _priceSpan = null;
            _oz = null;
            _nPreisanteile = 0;
            _bBasePosition = false;
            _bAlternPosition = false;
            _bOnDemandPositionWithPrice = false;
            _bOnDemandPositionWithoutPrice = false;
            _priceSplitValidityGroup = null;
            _bidCommValidityGroup = null;
            _myBidderComplementTypeGroup = null;
            _formulaEditCell = null;
            // New items start as touched. The copy constructor replaces this with the source's
            // flag.
            HasBeenTouched = true;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public tgItem(tgItem src) : this() {
            // After this() has reset everything, the source's schema fields are copied one by one.
            // Members not assigned here keep their values from this() or their type default, among
            // them QtyDeterm, QDetermItem, GUID, the BidUpDown values, QtyBackup and
            // QtyBackupDone.
            this.aLNGroupNoField = src.aLNGroupNoField;
            this.aLNSerNoField = src.aLNSerNoField;
            this.acceptedField = src.acceptedField;
            this.acceptedFieldSpecified = src.acceptedFieldSpecified;
            this.provisField = src.provisField;
            this.provisFieldSpecified = src.provisFieldSpecified;
            this.provisAccptField = src.provisAccptField;
            this.provisAccptFieldSpecified = src.provisAccptFieldSpecified;
            this.lumpSumItemField = src.lumpSumItemField;
            this.lumpSumItemFieldSpecified = src.lumpSumItemFieldSpecified;
            this.notApplField = src.notApplField;
            this.notApplFieldSpecified = src.notApplFieldSpecified;
            this.hourItField = src.hourItField;
            this.hourItFieldSpecified = src.hourItFieldSpecified;
            this.keyItField = src.keyItField;
            this.keyItFieldSpecified = src.keyItFieldSpecified;
            this.uPBkdnField = src.uPBkdnField;
            this.uPBkdnFieldSpecified = src.uPBkdnFieldSpecified;
            this.markupItField = src.markupItField;
            this.markupItFieldSpecified = src.markupItFieldSpecified;
            this.cONoField = src.cONoField;
            this.cOStatusField = src.cOStatusField;
            this.cOStatusFieldSpecified = src.cOStatusFieldSpecified;
            this.refDescrField = src.refDescrField;
            this.refDescrFieldSpecified = src.refDescrFieldSpecified;
            this.itemElementNameField = src.itemElementNameField;
            // A null reference stays null. Otherwise a new tgRefItem is built from the source's,
            // so the two items do not hold the same Item instance.
            if (src.itemField == null) {
                this.itemField = null;
            } else if (src.itemField != null) {
                    this.itemField = new tgRefItem(src.itemField);
            }
            this.qtyTBDField = src.qtyTBDField;
            this.qtyTBDFieldSpecified = src.qtyTBDFieldSpecified;
            this.qtyField = src.qtyField;
            this.qtyFieldSpecified = src.qtyFieldSpecified;
            // Arrays are assigned by reference, so the copy and the source share the same QtySplit
            // and CtlgAssign arrays. Replacing an element in one is visible in the other.
            this.qtySplitField = src.qtySplitField;
            this.predQtyField = src.predQtyField;
            this.predQtyFieldSpecified = src.predQtyFieldSpecified;
            this.billQtyField = src.billQtyField;
            this.billQtyFieldSpecified = src.billQtyFieldSpecified;
            this.quField = src.quField;
            this.ctlgAssignField = src.ctlgAssignField;
            this.upField = src.upField;
            this.upFieldSpecified = src.upFieldSpecified;
            this.uP110Field = src.uP110Field;
            this.uP110FieldSpecified = src.uP110FieldSpecified;
            this.uPComp1Field = src.uPComp1Field;
            this.uPComp1FieldSpecified = src.uPComp1FieldSpecified;
            this.uPComp2Field = src.uPComp2Field;
            this.uPComp2FieldSpecified = src.uPComp2FieldSpecified;
            this.uPComp3Field = src.uPComp3Field;
            this.uPComp3FieldSpecified = src.uPComp3FieldSpecified;
            this.uPComp4Field = src.uPComp4Field;
            this.uPComp4FieldSpecified = src.uPComp4FieldSpecified;
            this.uPComp5Field = src.uPComp5Field;
            this.uPComp5FieldSpecified = src.uPComp5FieldSpecified;
            this.uPComp6Field = src.uPComp6Field;
            this.uPComp6FieldSpecified = src.uPComp6FieldSpecified;
            this.discountPcntField = src.discountPcntField;
            this.discountPcntFieldSpecified = src.discountPcntFieldSpecified;
            this.uPFromField = src.uPFromField;
            this.uPFromFieldSpecified = src.uPFromFieldSpecified;
            this.uPAvgField = src.uPAvgField;
            this.uPAvgFieldSpecified = src.uPAvgFieldSpecified;
            this.uPToField = src.uPToField;
            this.uPToFieldSpecified = src.uPToFieldSpecified;
            this.uPWgFromField = src.uPWgFromField;
            this.uPWgFromFieldSpecified = src.uPWgFromFieldSpecified;
            this.uPWgAvgField = src.uPWgAvgField;
            this.uPWgAvgFieldSpecified = src.uPWgAvgFieldSpecified;
            this.uPWgToField = src.uPWgToField;
            this.uPWgToFieldSpecified = src.uPWgToFieldSpecified;
            this.itField = src.itField;
            this.itFieldSpecified = src.itFieldSpecified;
            this.vATField = src.vATField;
            this.vATFieldSpecified = src.vATFieldSpecified;
            this.priceInfoField = src.priceInfoField;
            this.priceInfoFieldSpecified = src.priceInfoFieldSpecified;
            this.timeQuField = src.timeQuField;
            this.timeQuFieldSpecified = src.timeQuFieldSpecified;
            // Description, BidComm, SubDescr and Product are also shared references, not new
            // objects.
            this.descriptionField = src.descriptionField;
            this.bidCommField = src.bidCommField;
            this.bidCommFieldSpecified = src.bidCommFieldSpecified;
            this.sumDescrField = src.sumDescrField;
            this.sumDescrFieldSpecified = src.sumDescrFieldSpecified;
            this.subDescrField = src.subDescrField;
            this.productField = src.productField;
            this.alterBidStatusField = src.alterBidStatusField;
            this.alterBidStatusFieldSpecified = src.alterBidStatusFieldSpecified;
            this.idField = src.idField;
            this.rNoPartField = src.rNoPartField;
            this.rNoIndexField = src.rNoIndexField;
            _sQtyUnit = src._sQtyUnit;
            // The price markup element is shared with the source. The quantity markup element is
            // not copied and stays null.
            _priceSpan = src._priceSpan;
            _oz = src._oz;
            _nPreisanteile = src._nPreisanteile;
            _bBasePosition = src._bBasePosition;
            _bAlternPosition = src._bAlternPosition;
            _bOnDemandPositionWithPrice = src._bOnDemandPositionWithPrice;
            _bOnDemandPositionWithoutPrice = src._bOnDemandPositionWithoutPrice;
            // Resetting to null lets the copy build its own groups later instead of reusing the
            // source's.
            _priceSplitValidityGroup = null;
            _bidCommValidityGroup = null;
            _myBidderComplementTypeGroup = null;
            // Overrides the true set by this(), so a copy keeps the source's touched state.
            HasBeenTouched = src.HasBeenTouched;
        }

        /// <summary>
        /// Kept as a string although the schema type is nonNegativeInteger. This class does no
        /// numeric parsing or range check on it, and the same holds for ALNSerNo and CONo.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ALNGroupNo {
            get {
                return this.aLNGroupNoField;
            }
            set {
                this.aLNGroupNoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string ALNSerNo {
            get {
                return this.aLNSerNoField;
            }
            set {
                this.aLNSerNoField = value;
            }
        }

        /// <summary>
        /// Serialized as an element named Accepted. The serializer's flag pattern decides whether
        /// it appears.
        /// </summary>
        public tgAccepted Accepted {
            get {
                return this.acceptedField;
            }
            set {
                this.acceptedField = value;
            }
        }

        /// <summary>
        /// XmlSerializer binds any bool property named after another property plus "Specified" to
        /// that property. False suppresses the element on write, and the serializer sets it true on
        /// read when the element is present. XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AcceptedSpecified {
            get {
                return this.acceptedFieldSpecified;
            }
            set {
                this.acceptedFieldSpecified = value;
            }
        }

        public tgProvis Provis {
            get {
                return this.provisField;
            }
            set {
                this.provisField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProvisSpecified {
            get {
                return this.provisFieldSpecified;
            }
            set {
                this.provisFieldSpecified = value;
            }
        }

        public tgYesNo ProvisAccpt {
            get {
                return this.provisAccptField;
            }
            set {
                this.provisAccptField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProvisAccptSpecified {
            get {
                return this.provisAccptFieldSpecified;
            }
            set {
                this.provisAccptFieldSpecified = value;
            }
        }

        public tgYesNo LumpSumItem {
            get {
                return this.lumpSumItemField;
            }
            set {
                this.lumpSumItemField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LumpSumItemSpecified {
            get {
                return this.lumpSumItemFieldSpecified;
            }
            set {
                this.lumpSumItemFieldSpecified = value;
            }
        }

        /// <summary>
        /// Like the other tgYesNo members, the value defaults to Yes. Only NotApplSpecified decides
        /// whether it is written.
        /// </summary>
        public tgYesNo NotAppl {
            get {
                return this.notApplField;
            }
            set {
                this.notApplField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NotApplSpecified {
            get {
                return this.notApplFieldSpecified;
            }
            set {
                this.notApplFieldSpecified = value;
            }
        }

        public tgYesNo HourIt {
            get {
                return this.hourItField;
            }
            set {
                this.hourItField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HourItSpecified {
            get {
                return this.hourItFieldSpecified;
            }
            set {
                this.hourItFieldSpecified = value;
            }
        }

        public tgYesNo KeyIt {
            get {
                return this.keyItField;
            }
            set {
                this.keyItField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyItSpecified {
            get {
                return this.keyItFieldSpecified;
            }
            set {
                this.keyItFieldSpecified = value;
            }
        }

        public tgYesNo UPBkdn {
            get {
                return this.uPBkdnField;
            }
            set {
                this.uPBkdnField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPBkdnSpecified {
            get {
                return this.uPBkdnFieldSpecified;
            }
            set {
                this.uPBkdnFieldSpecified = value;
            }
        }

        public tgYesNo MarkupIt {
            get {
                return this.markupItField;
            }
            set {
                this.markupItField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MarkupItSpecified {
            get {
                return this.markupItFieldSpecified;
            }
            set {
                this.markupItFieldSpecified = value;
            }
        }

        /// <summary>
        /// Stored as plain text.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string CONo {
            get {
                return this.cONoField;
            }
            set {
                this.cONoField = value;
            }
        }

        /// <summary>
        /// The XML sees this string form rather than the enum. The getter returns the converted
        /// text even while COStatusSpecified is false, and in that case the serializer does not
        /// write it.
        /// </summary>
        public string COStatus {
            get {
                return FenveLin.EnumConverter.AsXmlString(cOStatusField);
                   }
            // Parsing goes through Enum.TryParse, which matches the text against the enum's member
            // names case-sensitively. The XML form must therefore be accepted by that parse to
            // round-trip.
            set {
                tgCOStatus status = tgCOStatus.Recog;
                // On success both the value and the flag change, so a parsed status is always
                // written back out.
                if (System.Enum.TryParse(value, out status)) {
                    cOStatusField = status;
                    COStatusSpecified = true;
                } else {
                    COStatusSpecified = false;
                }
            }
        }

        /// <summary>
        /// Typed access to the same field. Setting it does not touch COStatusSpecified, so a caller
        /// must set that flag too for the value to be written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public tgCOStatus COStatusEnum {
            get {
                return this.cOStatusField;
            }
            set {
                this.cOStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool COStatusSpecified {
            get {
                return this.cOStatusFieldSpecified;
            }
            set {
                this.cOStatusFieldSpecified = value;
            }
        }

        public tgItemRefDescr RefDescr {
            get {
                return this.refDescrField;
            }
            set {
                this.refDescrField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RefDescrSpecified {
            get {
                return this.refDescrFieldSpecified;
            }
            set {
                this.refDescrFieldSpecified = value;
            }
        }

        /// <summary>
        /// One property, two possible element names. The serializer writes Item as RefPerfNo or
        /// RefRNo according to ItemElementName, and on read it stores the name it found there. A
        /// null Item writes no element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RefPerfNo", typeof(tgRefItem))]
        [System.Xml.Serialization.XmlElementAttribute("RefRNo", typeof(tgRefItem))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public tgRefItem Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        /// <summary>
        /// Must be set together with Item. Otherwise the reference is written under the default
        /// RefPerfNo name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }

        /// <summary>
        /// Whether this element appears depends only on QtyTBDSpecified. The value itself defaults
        /// to tgYes.Yes.
        /// </summary>
        public tgYes QtyTBD {
            get {
                return this.qtyTBDField;
            }
            set {
                this.qtyTBDField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtyTBDSpecified {
            get {
                return this.qtyTBDFieldSpecified;
            }
            set {
                this.qtyTBDFieldSpecified = value;
            }
        }

        /// <summary>
        /// Written only while QtySpecified is true.
        /// </summary>
        public decimal Qty {
            get {
                return this.qtyField;
            }
            set {
                this.qtyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtySpecified {
            get {
                return this.qtyFieldSpecified;
            }
            set {
                this.qtyFieldSpecified = value;
            }
        }

        /// <summary>
        /// Runtime-only companion to Qty: excluded from XML and not copied by the copy constructor.
        /// Callers read and write it together with QtyBackupDone.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public decimal QtyBackup {
            get {
                return qtyBackupField;
            }
            set {
                qtyBackupField = value;
            }
        }
        private decimal qtyBackupField;

        /// <summary>
        /// Runtime-only flag paired with QtyBackup. It starts false and is not carried over by the
        /// copy constructor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QtyBackupDone {
            get {
                return qtyBackupDoneField;
            }
            set {
                qtyBackupDoneField = value;
            }
        }
        private bool qtyBackupDoneField;

        /// <summary>
        /// Each array entry becomes its own QtySplit element. A null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("QtySplit")]
        public tgQtySplit[] QtySplit {
            get {
                return this.qtySplitField;
            }
            set {
                this.qtySplitField = value;
            }
        }

        /// <summary>
        /// Output is governed by ShouldSerializePredQty as well as by PredQtySpecified.
        /// </summary>
        public decimal PredQty {
            get {
                return this.predQtyField;
            }
            set {
                this.predQtyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PredQtySpecified {
            get {
                return this.predQtyFieldSpecified;
            }
            set {
                this.predQtyFieldSpecified = value;
            }
        }

        /// <summary>
        /// XmlSerializer calls a public ShouldSerializeX method to decide whether to write X.
        /// Because this returns the static flag, PredQty is left out of the output while
        /// serializePredQty is false, whatever the instance holds.
        /// </summary>
        public bool ShouldSerializePredQty() {
            return serializePredQty;
        } 

        /// <summary>
        /// Written only while BillQtySpecified is true.
        /// </summary>
        public decimal BillQty {
            get {
                return this.billQtyField;
            }
            set {
                this.billQtyField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BillQtySpecified {
            get {
                return this.billQtyFieldSpecified;
            }
            set {
                this.billQtyFieldSpecified = value;
            }
        }

        /// <summary>
        /// Quantity unit text, typed for the schema as normalizedString. A null value writes no
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string QU {
            get {
                return this.quField;
            }
            set {
                this.quField = value;
            }
        }

        /// <summary>
        /// Each entry becomes its own CtlgAssign element. A null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("CtlgAssign")]
        public tgCtlgAssign[] CtlgAssign {
            get {
                return this.ctlgAssignField;
            }
            set {
                this.ctlgAssignField = value;
            }
        }

        /// <summary>
        /// Written only while UPSpecified is true. UPNumberFormatString only affects display, not
        /// the XML.
        /// </summary>
        public decimal UP {
            get {
                return this.upField;
            }
            set {
                this.upField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPSpecified {
            get {
                return this.upFieldSpecified;
            }
            set {
                this.upFieldSpecified = value;
            }
        }

        /// <summary>
        /// Excluded from XML. The default constructor sets it, and the copy constructor gets it
        /// back through this() rather than from the source.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string UPNumberFormatString { get; set; }

        /// <summary>
        /// Same value-plus-flag pattern as UP.
        /// </summary>
        public decimal UP110 {
            get {
                return this.uP110Field;
            }
            set {
                this.uP110Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UP110Specified {
            get {
                return this.uP110FieldSpecified;
            }
            set {
                this.uP110FieldSpecified = value;
            }
        }

        /// <summary>
        /// UPComp1 to UPComp6 each carry their own Specified flag. Any subset can be written, for
        /// example UPComp1 and UPComp3 without the others.
        /// </summary>
        public decimal UPComp1 {
            get {
                return this.uPComp1Field;
            }
            set {
                this.uPComp1Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp1Specified {
            get {
                return this.uPComp1FieldSpecified;
            }
            set {
                this.uPComp1FieldSpecified = value;
            }
        }

        public decimal UPComp2 {
            get {
                return this.uPComp2Field;
            }
            set {
                this.uPComp2Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp2Specified {
            get {
                return this.uPComp2FieldSpecified;
            }
            set {
                this.uPComp2FieldSpecified = value;
            }
        }

        public decimal UPComp3 {
            get {
                return this.uPComp3Field;
            }
            set {
                this.uPComp3Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp3Specified {
            get {
                return this.uPComp3FieldSpecified;
            }
            set {
                this.uPComp3FieldSpecified = value;
            }
        }

        public decimal UPComp4 {
            get {
                return this.uPComp4Field;
            }
            set {
                this.uPComp4Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp4Specified {
            get {
                return this.uPComp4FieldSpecified;
            }
            set {
                this.uPComp4FieldSpecified = value;
            }
        }

        public decimal UPComp5 {
            get {
                return this.uPComp5Field;
            }
            set {
                this.uPComp5Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp5Specified {
            get {
                return this.uPComp5FieldSpecified;
            }
            set {
                this.uPComp5FieldSpecified = value;
            }
        }

        public decimal UPComp6 {
            get {
                return this.uPComp6Field;
            }
            set {
                this.uPComp6Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPComp6Specified {
            get {
                return this.uPComp6FieldSpecified;
            }
            set {
                this.uPComp6FieldSpecified = value;
            }
        }

        /// <summary>
        /// Stored as given, with no range check. Written only while DiscountPcntSpecified is true.
        /// </summary>
        public decimal DiscountPcnt {
            get {
                return this.discountPcntField;
            }
            set {
                this.discountPcntField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscountPcntSpecified {
            get {
                return this.discountPcntFieldSpecified;
            }
            set {
                this.discountPcntFieldSpecified = value;
            }
        }

        /// <summary>
        /// UPFrom, UPAvg and UPTo are independent values with separate flags. No ordering between
        /// them is enforced here.
        /// </summary>
        public decimal UPFrom {
            get {
                return this.uPFromField;
            }
            set {
                this.uPFromField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPFromSpecified {
            get {
                return this.uPFromFieldSpecified;
            }
            set {
                this.uPFromFieldSpecified = value;
            }
        }

        public decimal UPAvg {
            get {
                return this.uPAvgField;
            }
            set {
                this.uPAvgField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPAvgSpecified {
            get {
                return this.uPAvgFieldSpecified;
            }
            set {
                this.uPAvgFieldSpecified = value;
            }
        }

        public decimal UPTo {
            get {
                return this.uPToField;
            }
            set {
                this.uPToField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPToSpecified {
            get {
                return this.uPToFieldSpecified;
            }
            set {
                this.uPToFieldSpecified = value;
            }
        }

        /// <summary>
        /// The UPWg values repeat the same independent value-plus-flag layout.
        /// </summary>
        public decimal UPWgFrom {
            get {
                return this.uPWgFromField;
            }
            set {
                this.uPWgFromField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPWgFromSpecified {
            get {
                return this.uPWgFromFieldSpecified;
            }
            set {
                this.uPWgFromFieldSpecified = value;
            }
        }

        public decimal UPWgAvg {
            get {
                return this.uPWgAvgField;
            }
            set {
                this.uPWgAvgField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPWgAvgSpecified {
            get {
                return this.uPWgAvgFieldSpecified;
            }
            set {
                this.uPWgAvgFieldSpecified = value;
            }
        }

        public decimal UPWgTo {
            get {
                return this.uPWgToField;
            }
            set {
                this.uPWgToField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UPWgToSpecified {
            get {
                return this.uPWgToFieldSpecified;
            }
            set {
                this.uPWgToFieldSpecified = value;
            }
        }

        /// <summary>
        /// Stored as given; this class does not compute it from Qty and UP. Written only while
        /// ITSpecified is true.
        /// </summary>
        public decimal IT {
            get {
                return this.itField;
            }
            set {
                this.itField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ITSpecified {
            get {
                return this.itFieldSpecified;
            }
            set {
                this.itFieldSpecified = value;
            }
        }

        /// <summary>
        /// Same value-plus-flag pattern.
        /// </summary>
        public decimal VAT {
            get {
                return this.vATField;
            }
            set {
                this.vATField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATSpecified {
            get {
                return this.vATFieldSpecified;
            }
            set {
                this.vATFieldSpecified = value;
            }
        }


        /// <summary>
        /// Defaults to scope in the constructor. Only written once PriceInfoSpecified is set.
        /// </summary>
        public tgItemPriceInfo PriceInfo {
            get {
                return this.priceInfoField;
            }
            set {
                this.priceInfoField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriceInfoSpecified {
            get {
                return this.priceInfoFieldSpecified;
            }
            set {
                this.priceInfoFieldSpecified = value;
            }
        }

        /// <summary>
        /// Same value-plus-flag pattern.
        /// </summary>
        public decimal TimeQu {
            get {
                return this.timeQuField;
            }
            set {
                this.timeQuField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeQuSpecified {
            get {
                return this.timeQuFieldSpecified;
            }
            set {
                this.timeQuFieldSpecified = value;
            }
        }

        /// <summary>
        /// Reference-typed with no Specified flag, so a null Description writes no element.
        /// </summary>
        public tgDescription Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }

        /// <summary>
        /// Each entry becomes a BidComm element. BidCommSpecified follows the same naming pattern
        /// and starts false.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("BidComm")]
        public tgMLText[] BidComm {
            get {
                return this.bidCommField;
            }
            set {
                this.bidCommField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BidCommSpecified {
            get {
                return this.bidCommFieldSpecified;
            }
            set {
                this.bidCommFieldSpecified = value;
            }
        }

        /// <summary>
        /// Defaults to tgYes.Yes. Only SumDescrSpecified decides whether it is written.
        /// </summary>
        public tgYes SumDescr {
            get {
                return this.sumDescrField;
            }
            set {
                this.sumDescrField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SumDescrSpecified {
            get {
                return this.sumDescrFieldSpecified;
            }
            set {
                this.sumDescrFieldSpecified = value;
            }
        }

        /// <summary>
        /// Each entry becomes a SubDescr element. A null array writes none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("SubDescr")]
        public tgSubDescr[] SubDescr {
            get {
                return this.subDescrField;
            }
            set {
                this.subDescrField = value;
            }
        }

        /// <summary>
        /// Reference-typed and written only when not null.
        /// </summary>
        public tgProduct Product {
            get {
                return this.productField;
            }
            set {
                this.productField = value;
            }
        }

        /// <summary>
        /// Defaults to Identical in the constructor. Written only while AlterBidStatusSpecified is
        /// true.
        /// </summary>
        public tgAlterBidStatus AlterBidStatus {
            get {
                return this.alterBidStatusField;
            }
            set {
                this.alterBidStatusField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AlterBidStatusSpecified {
            get {
                return this.alterBidStatusFieldSpecified;
            }
            set {
                this.alterBidStatusFieldSpecified = value;
            }
        }

        /// <summary>
        /// Each entry becomes a QDetermItem element. The copy constructor does not copy this array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("QDetermItem")]
        public tgQDeterm[] QDetermItem {
            get {
                return this.qDetermItemField;
            }
            set {
                this.qDetermItemField = value;
            }
        }

        /// <summary>
        /// A single QtyDeterm element when not null. The copy constructor does not copy it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("QtyDeterm")]
        public tgQtyDeterm QtyDeterm {
            get {
                return this.qtyDetermField;
            }
            set {
                this.qtyDetermField = value;
            }
        }

        /// <summary>
        /// Auto-property with no constructor default, so it holds the enum's zero value until set.
        /// It is written only when BidUpDownReqSpecified is true.
        /// </summary>
        public tgYesNo BidUpDownReq { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BidUpDownReqSpecified { get; set; }

        /// <summary>
        /// Starts at 0 and is written only when BidUpDownPctSpecified is true.
        /// </summary>
        public decimal BidUpDownPct { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BidUpDownPctSpecified { get; set; }

        /// <summary>
        /// Written as an XML attribute of type xs:ID, not as a child element. A null value writes
        /// no attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string ID {  
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        /// <summary>
        /// RNoPart and RNoIndex are attributes of type token and are omitted when null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string RNoPart {
            get {
                return this.rNoPartField;
            }
            set {
                this.rNoPartField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="token")]
        public string RNoIndex {
            get {
                return this.rNoIndexField;
            }
            set {
                this.rNoIndexField = value;
            }
        }

        /// <summary>
        /// A second ID-typed attribute. It is set only by callers and not copied by the copy
        /// constructor.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "ID")]
        public string GUID { get; set; }

        /// <summary>
        /// Runtime-only marker excluded from XML. It is true for new items and taken from the
        /// source in copies.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasBeenTouched { get; set; }
    }
}
