/*
 * Holds data objects used while reading and writing bill-of-quantities files. HeaderData collects
 * header values, pairing each optional value-type member with an XmlSerializer "Specified" flag.
 * ImageMarkupElement decodes its base64 content into an image file, either in one call or in two
 * steps: GiveImageName picks the name, then GetImage(path) writes the file. PriceSplitNames holds
 * at most six price-part names when built with a count. InfoClass carries parse state, and its
 * copy constructor shares the reference-ID lookups between copies but gives each copy fresh
 * position lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows;
using FenveLin.LoadStatistics;
using System.ComponentModel;



namespace FenveLin
{
    /// <summary>
    /// Plain holder with no logic. Optional enum and DateTime values each come with a bool flag,
    /// and nothing checks that a value and its flag agree.
    /// </summary>
    public class HeaderData
    {
        private string _dp;
        private string _nameLv;
        private string _lblPrj;
        private string[] _descrip;
        private Address _ownAddress;
        private Address[] _requesterAddresses;
        private Address _cTRAddress;
        private Address[] _cnstSiteAddresses;
        private Address[] _notifSiteAddresses;
        private VergabeartTyp _cat;
        private bool _catSpecified;
        private BesondereVergabeartTyp _specialCat;
        private bool _specialCatSpecified;
        private string _currency;
        private string _currencyLong;
        private double _lowVatRate;
        private double _highVatRate;
        private DateTime _bidDate;
        private bool _bidDateSpecified;
        private DateTime _openDate;
        private bool _openDateSpecified;
        private DateTime _openTime;
        private bool _openTimeSpecified;
        private DateTime _evalEnd;
        private bool _evalEndSpecified;
        private string _submLoc;
        private DateTime _cnstStart;
        private bool _cnstStartSpecified;
        private DateTime _cnstEnd;
        private bool _cnstEndSpecified;
        /// <summary>
        /// Uses a nullable bool rather than a Specified flag, so null stands for "not given".
        /// </summary>
        private bool? _bidCommPerm;
        private bool _topLevelAreLots;
        private PriceSplitNames _priceSplitInfo;

        public string DP
        {
            get { return _dp; }
            set { _dp = value; }
        }
        public string NameLv
        {
            get { return _nameLv; }
            set { _nameLv = value; }
        }
        public string LblPrj
        {
            get { return _lblPrj; }
            set { _lblPrj = value; }
        }
        public string[] Descrip
        {
            get { return _descrip; }
            set { _descrip = value; }
        }
        public Address OwnAddress
        {
            get { return _ownAddress; }
            set { _ownAddress = value; }
        }
        public Address[] RequesterAddresses
        {
            get { return _requesterAddresses; }
            set { _requesterAddresses = value; }
        }
        public Address CTRAddress
        {
            get { return _cTRAddress; }
            set { _cTRAddress = value; }
        }
        public Address[] CnstSiteAddresses
        {
            get { return _cnstSiteAddresses; }
            set { _cnstSiteAddresses = value; }
        }
        public Address[] NotifSiteAddresses
        {
            get { return _notifSiteAddresses; }
            set { _notifSiteAddresses = value; }
        }
        public VergabeartTyp Cat
        {
            get { return _cat; }
            set { _cat = value; }
        }
        /// <summary>
        /// XmlSerializer reads a bool property named &lt;member&gt;Specified on writing, and sets
        /// it on reading, to decide whether that member's element appears. XmlIgnore keeps the flag
        /// itself out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool CatSpecified
        {
            get { return _catSpecified; }
            set { _catSpecified = value; }
        }
        public BesondereVergabeartTyp SpecialCat
        {
            get { return _specialCat; }
            set { _specialCat = value; }
        }
        [XmlIgnore]
        public bool SpecialCatSpecified
        {
            get { return _specialCatSpecified; }
            set { _specialCatSpecified = value; }
        }
        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }
        public string CurrencyLong
        {
            get { return _currencyLong; }
            set { _currencyLong = value; }
        }
        public double LowVatRate
        {
            get { return _lowVatRate; }
            set { _lowVatRate = value; }
        }
        public double HighVatRate
        {
            get { return _highVatRate; }
            set { _highVatRate = value; }
        }
        public DateTime BidDate
        {
            get { return _bidDate; }
            set { _bidDate = value; }
        }
        [XmlIgnore]
        public bool BidDateSpecified
        {
            get { return _bidDateSpecified; }
            set { _bidDateSpecified = value; }
        }
        public DateTime OpenDate
        {
            get { return _openDate; }
            set { _openDate = value; }
        }
        [XmlIgnore]
        public bool OpenDateSpecified
        {
            get { return _openDateSpecified; }
            set { _openDateSpecified = value; }
        }
        public DateTime OpenTime
        {
            get { return _openTime; }
            set { _openTime = value; }
        }
        [XmlIgnore]
        public bool OpenTimeSpecified
        {
            get { return _openTimeSpecified; }
            set { _openTimeSpecified = value; }
        }
        public DateTime EvalEnd
        {
            get { return _evalEnd; }
            set { _evalEnd = value; }
        }
        [XmlIgnore]
        public bool EvalEndSpecified
        {
            get { return _evalEndSpecified; }
            set { _evalEndSpecified = value; }
        }
        public string SubmLoc
        {
            get { return _submLoc; }
            set { _submLoc = value; }
        }
        public DateTime CnstStart
        {
            get { return _cnstStart; }
            set { _cnstStart = value; }
        }
        [XmlIgnore]
        public bool CnstStartSpecified
        {
            get { return _cnstStartSpecified; }
            set { _cnstStartSpecified = value; }
        }
        public DateTime CnstEnd
        {
            get { return _cnstEnd; }
            set { _cnstEnd = value; }
        }
        /// <summary>
        /// EditorBrowsable Never only hides the flag from IntelliSense. XmlSerializer still uses it
        /// like the other Specified flags.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CnstEndSpecified
        {
            get { return _cnstEndSpecified; }
            set { _cnstEndSpecified = value; }
        }
        public bool? BidCommPerm
        {
            get { return _bidCommPerm; }
            set { _bidCommPerm = value; }
        }
        public bool TopLevelAreLots
        {
            get { return _topLevelAreLots; }
            set { _topLevelAreLots = value; }
        }

        public PriceSplitNames PriceSplitInfo
        {
            get { return _priceSplitInfo; }
            set { _priceSplitInfo = value; }
        }

        /// <summary>
        /// Dates start at DateTime.MinValue and Cat and SpecialCat get enum defaults, but every
        /// Specified flag is false. None of these optional values is written until a caller sets
        /// both the value and its flag.
        /// </summary>
        public HeaderData()
        {
            _dp = null;
            _nameLv = null;
            _lblPrj = null;
            _descrip = null;
            _ownAddress = null;
            _requesterAddresses = null;
            _cTRAddress = null;
            _cnstSiteAddresses = null;
            _notifSiteAddresses = null;
            _cat = VergabeartTyp.OpenCall;
            _catSpecified = false;
            _specialCat = BesondereVergabeartTyp.Maint;
            _specialCatSpecified = false;
            _currency = null;
            _currencyLong = null;
            // The VAT rates have no Specified flag, so the defaults 7.0 and 19.0 are serialized
            // unless a caller overwrites them.
            _lowVatRate = 7.0;
            _highVatRate = 19.0;
            _bidDate = DateTime.MinValue;
            _bidDateSpecified = false;
            _openDate = DateTime.MinValue;
            _openDateSpecified = false;
            _openTime = DateTime.MinValue;
            _openTimeSpecified = false;
            _evalEnd = DateTime.MinValue;
            _evalEndSpecified = false;
            _submLoc = null;
            _cnstStart = DateTime.MinValue;
            _cnstStartSpecified = false;
            _cnstEnd = DateTime.MinValue;
            _cnstEndSpecified = false;
            _bidCommPerm = null;
            _topLevelAreLots = false;
            _priceSplitInfo = null;
        }


    }

    [XmlType(Namespace = "http://www.melrelin.de/toBeReleased")]
    public class ImageMarkupElement : MarkupElement
    {
        private string _imageType;
        private string _imageFileName;
        private string _imageFilePath;

        /// <summary>
        /// XmlIgnore keeps the file name and path out of the XML. They are only runtime results of
        /// GiveImageName and GetImage, while ImageType is serialized.
        /// </summary>
        [XmlIgnore]
        public string ImageFileName
        {
            get
            {
                return _imageFileName;
            }
            set
            {
                _imageFileName = value;
            }
        }

        [XmlIgnore()]
        public string ImageFilePath
        {
            get { return _imageFilePath; }
            set { _imageFilePath = value; }
        }

        public string ImageType
        {
            get
            {
                return _imageType;
            }
            set
            {
                _imageType = value;
            }
        }

        /// <summary>
        /// Builds the file name, writes the decoded Content to disk and advances the counter in one
        /// call. It returns the full path, or null on any failure.
        /// </summary>
        public string GetImage(string path, string prefix, ref int suffix)
        {
            string _file = null;
            string extension = ImageType;
            // Example: prefix "img", suffix 3 and ImageType "png" give "img3.png".
            _file = string.Format("{0}{1}.{2}", prefix, suffix, extension);
            this._imageFileName = _file;
            // The path is prepended without adding a separator, so the caller must pass it with a
            // trailing one. For example, "C:\out\" gives "C:\out\img3.png".
            _file = string.Format("{0}{1}", path, _file);
            this._imageFilePath = _file;

            FileStream f = null;
            try
            {
                // The type check sits inside the try, so a bad type takes the catch path: it is
                // logged, null is returned and suffix is left unchanged.
                if (!IsFileNamePart(extension))
                    throw new ArgumentException("Invalid image type: " + extension);
                // Content comes from the base class. Convert.FromBase64String throws a
                // FormatException on text that is not valid base64, which also ends in the catch.
                byte[] contents = System.Convert.FromBase64String(Content);
                FileInfo finf = new FileInfo(_file);
                // FileInfo.Create creates the file or overwrites an existing file with the same
                // name.
                f = finf.Create();
                f.Write(contents, 0, contents.Length);
                f.Close();

                // The counter advances only after a successful write, so the next call reuses the
                // number of a failed image.
                suffix++;
            }

            catch (Exception e)
            {
                // _imageFileName and _imageFilePath keep the values set above even though the
                // method returns null here.
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "MarkupElement::GetImage", e);
                if (f != null) f.Close();
                _file = null;
            }

            return (_file);
        }

        /// <summary>
        /// Returns the raw base64 text without decoding it.
        /// </summary>
        public string GetImageAsString()
        {
            return Content;
        }


        //das wichtigste: denkt sich einen Dateinamen aus (prefix+Nummer+Dateityp)
        public string GiveImageName(string prefix, ref int suffix)
        {
            // Unlike GetImage(path, prefix, ref suffix), this increments suffix every time and
            // writes nothing. Example: prefix "pic", suffix 0 and type "jpg" give "pic0.jpg" and
            // leave suffix at 1. ImageType is not checked here.
            string extension = ImageType;
            string _file_ = string.Format("{0}{1}.{2}", prefix, suffix, extension);
            this._imageFileName = _file_;
            suffix++;
            return (this._imageFileName);
        }

        //erzeugt tatsächlich Bilddatei (OHNE Dateityp, HAT ER SCHON, wird hier fest verdratet)
        public string GetImage(string path)
        {
            // Depends on _imageFileName having been set earlier by GiveImageName or the other
            // GetImage overload, so call one of those first. The path is prepended without a
            // separator, and suffix is not touched.
            string _file = null;
            _file = string.Format("{0}{1}", path, this._imageFileName);
            this._imageFilePath = _file;

            FileStream f = null;
            try
            {
                // The type is checked here because GiveImageName does not check it. A failure is
                // logged and the method returns null.
                if (!IsFileNamePart(ImageType))
                    throw new ArgumentException("Invalid image type: " + ImageType);
                byte[] contents = System.Convert.FromBase64String(Content);
                FileInfo finf = new FileInfo(_file);
                f = finf.Create();
                f.Write(contents, 0, contents.Length);
                f.Close();
            }

            catch (Exception e)
            {
                ParserGlobals.Instance.FileLog.LogException(Tools.LogLevel.Error, "MarkupElement::GetImage", e);
                if (f != null) f.Close();
                _file = null;
            }
            return (_file);
        }


        /// <summary>
        /// A null part counts as valid. string.Format renders a null ImageType as empty, giving
        /// names such as "img3.". Any character reported by Path.GetInvalidFileNameChars, such as
        /// '/', makes the part invalid.
        /// </summary>
        private static bool IsFileNamePart(string part)
        {
            return part == null || part.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Both constructors fix the base
        /// element type to Image.
        /// </summary>
        public ImageMarkupElement()
            : base(ElementType.Image)
        {
        }

        public ImageMarkupElement(string imageType)
            : base(ElementType.Image)
        {
            this._imageType = imageType;
        }
    }

    /// <summary>
    /// Names of the parts a price is divided into, plus a separate time label.
    /// </summary>
    public class PriceSplitNames
    {
        /// <summary>
        /// These bounds apply only in the counting constructor. Assigning Names directly accepts an
        /// array of any length.
        /// </summary>
        public const int MIN_COUNT = 0;
        public const int MAX_COUNT = 6;
        private string[] _names;

        public string[] Names
        {
            get { return _names; }
            set { _names = value; }
        }

        public string TimeLabel { get; set; }

        [XmlIgnore]
        public bool PriceIsSplit
        {
            // Needs at least two names. A single name gives false here while PricePartCount
            // returns 1.
            get
            {
                return Names != null && Names.Length > 1;
            }
        }

        [XmlIgnore]
        public int PricePartCount
        {
            get
            {
                // A null array counts as zero parts, so the property also works after the
                // parameterless constructor.
                if (Names == null)
                {
                    return 0;
                }
                return Names.Length;
            }
        }

        public PriceSplitNames()
        {
            Names = null;
            TimeLabel = null;
        }

        /// <summary>
        /// The count is clamped into 0..6. For example, 9 gives six entries and -2 gives an empty
        /// array, which is not null, so PricePartCount is 0.
        /// </summary>
        public PriceSplitNames(int partCount)
        {
            if (partCount < MIN_COUNT) partCount = MIN_COUNT;
            if (partCount > MAX_COUNT) partCount = MAX_COUNT;
            // Every entry starts as null until a caller fills the names in.
            Names = new string[partCount];
            TimeLabel = null;
        }
    }


    /// <summary>
    /// Parse state passed along while reading a file. The main constructor creates all lookup
    /// collections, and the copy constructor passes most of them on by reference.
    /// </summary>
    public class InfoClass
    {
        /// <summary>
        /// Shared with the source on a plain copy, but replaced by a fresh list when the copy is
        /// made for a lot.
        /// </summary>
        public List<string> _allOzs;
        public enum FileLoadedType
        {
            none,
            x31, x80, x81, x82, x83, x84, x85, x86,	// alle Formen des GAEB XML-Formats
            d81, d82, d83, d84, d85, d86,				// alle Formen des GAEB 90-Formats
            csv,										// csv-Datei mit Vergleichstabelle
            other
        }
        public enum GAEBType { none, GAEBXML, GAEB90, ADH, Dimap }

        public bool ConserveIDs { get; set; }

        private string _ozPart = "";
        public string OzPart
        {
            get
            { return (_ozPart); }
            set
            { _ozPart = value; }
        }

        private string _normalizedOzPart = "";
        [XmlIgnore]
        public string NormalizedOzPart
        {
            get
            { return (_normalizedOzPart); }
            set
            { _normalizedOzPart = value; }
        }

        private string _oz = "";
        public string OZ
        {
            get
            { return (_oz); }
            set
            { _oz = value; }
        }


        public FenveLin.Import.OzMask OzMask { get; set; }

        /// <summary>
        /// Empty means no lot. Otherwise this text is appended to keys of the per-lot inverse
        /// dictionary.
        /// </summary>
        private string _lot = "";

        private string _id = "";
        public string ID
        {
            get
            { return (_id); }
            set
            { _id = value; }
        }

        private string _file = "";
        public string File
        {
            get
            { return (_file); }
            set
            { _file = value; }
        }


        /// <summary>
        /// Copies made by the copy constructor share this dictionary instance, so an entry added
        /// through one copy is visible through all of them.
        /// </summary>
        private Dictionary<string, string> _refIDs;
        public Dictionary<string, string> RefIDs
        {
            get
            { return (_refIDs); }
            set
            { _refIDs = value; }
        }

        private Dictionary<string, string> _inverseRefIDs;
        private Dictionary<string, string> InverseRefIDs
        {
            get
            { return (_inverseRefIDs); }
        }

        /// <summary>
        /// Looks only in the lot-independent dictionary, whatever the current lot.
        /// </summary>
        public bool InverseRefIDsContainsKey(string key)
        {
            return _inverseRefIDs.ContainsKey(key);
        }

        /// <summary>
        /// With no lot it falls back to the global dictionary. Otherwise it looks up key plus lot,
        /// so key "A1" in lot "2" is looked up as "A12".
        /// </summary>
        public bool InverseRefIDsContainsKeyPerLot(string key)
        {
            if (string.IsNullOrEmpty(_lot))
                return _inverseRefIDs.ContainsKey(key);

            return _inverseRefIDsPerLot.ContainsKey(key + _lot);
        }

        /// <summary>
        /// Writes to both dictionaries and never overwrites: the first value stored under a key
        /// wins. With an empty lot, both dictionaries get the same key.
        /// </summary>
        public void InverseRefIDsAdd(string key, string value)
        {
            if (!_inverseRefIDs.ContainsKey(key))
                _inverseRefIDs.Add(key, value);
            if (!_inverseRefIDsPerLot.ContainsKey(key + _lot))
                _inverseRefIDsPerLot.Add(key + _lot, value);
        }

        /// <summary>
        /// Reads the global dictionary only, so a value added under another lot is still found by
        /// the plain key.
        /// </summary>
        public bool InverseRefIDsTryGetValue(string key, out string value)
        {
            return _inverseRefIDs.TryGetValue(key, out value);
        }

        /// <summary>
        /// Keyed by ID concatenated with lot number and shared across copies like the global
        /// inverse dictionary.
        /// </summary>
        private Dictionary<string, string> _inverseRefIDsPerLot;

        private LoadStatistics.LoadStatistics _loadStats;
        public LoadStatistics.LoadStatistics LoadStats
        {
            get
            {
                return (_loadStats);
            }
            set
            { _loadStats = value; }
        }

        private DataElementType _elementType;
        public DataElementType ElementType
        {
            get
            { return (_elementType); }
            set
            { _elementType = value; }
        }

        private VatRateCenter _vatRateCenter;
        /// <summary>
        /// No setter. It is assigned only in the constructors and passed to copies by reference.
        /// </summary>
        public VatRateCenter VatRateCenter
        { get { return (_vatRateCenter); } }

        public FileLoadedType RequestLoaded { get; set; }
        public FileLoadedType OfferLoaded { get; set; }
        public bool? OfferLoadedIsOwn { get; set; }
        private GAEBType _gaebTypeOfRequest;
        public GAEBType GaebTypeOfRequest
        {
            get
            { return _gaebTypeOfRequest; }
            set
            { _gaebTypeOfRequest = value; }
        }


        private GaebXmlData.tgAwardDP? _dp;
        public GaebXmlData.tgAwardDP? Dp
        {
            get
            { return _dp; }
            set
            { _dp = value; }
        }

        private bool? _dp86Bill;
        public bool? Dp86Bill
        {
            get { return _dp86Bill; }
            set { _dp86Bill = value; }
        }

        private Dictionary<string, PositionPrice> _refIDPositionPrices;
        public Dictionary<string, PositionPrice> RefIDPositionPrices
        {
            get
            { return _refIDPositionPrices; }
            set
            { _refIDPositionPrices = value; }
        }

        private Dictionary<string, string> _refIDPositionOZs;
        public Dictionary<string, string> RefIDPositionOZs
        {
            get
            { return _refIDPositionOZs; }
            set
            { _refIDPositionOZs = value; }
        }

        private Dictionary<string, string> _refIDPositionShortTexts;
        public Dictionary<string, string> RefIDPositionShortTexts
        {
            get
            { return _refIDPositionShortTexts; }
            set
            { _refIDPositionShortTexts = value; }
        }

        /// <summary>
        /// These lists and the marked lists below are per copy: the copy constructor replaces them
        /// with empty lists and resets their intercepted flags.
        /// </summary>
        private List<PositionPrice> _allBoQCtgyPositionPrices;
        public List<PositionPrice> AllBoQCtgyPositionPrices
        {
            get
            { return _allBoQCtgyPositionPrices; }
            set
            { _allBoQCtgyPositionPrices = value; }
        }

        private List<string> _allBoQCtgyPositionOZs;
        public List<string> AllBoQCtgyPositionOZs
        {
            get
            { return _allBoQCtgyPositionOZs; }
            set
            { _allBoQCtgyPositionOZs = value; }
        }

        private bool _allPositionPricesIntercepted;
        public bool AllPositionPricesIntercepted
        {
            get { return _allPositionPricesIntercepted; }
            set { _allPositionPricesIntercepted = value; }
        }

        private List<PositionPrice> _markedPositionPrices;
        public List<PositionPrice> MarkedPositionPrices
        {
            get
            { return _markedPositionPrices; }
            set
            { _markedPositionPrices = value; }
        }

        private List<string> _markedPositionOZs;
        public List<string> MarkedPositionOZs
        {
            get
            { return _markedPositionOZs; }
            set
            { _markedPositionOZs = value; }
        }

        //to be used in interception function: if markedPositionPrices != null, then it contains the positions marked in the 50er-file!
        private bool _markedPositionPricesIntercepted;
        public bool MarkedPositionPricesIntercepted
        {
            get { return _markedPositionPricesIntercepted; }
            set { _markedPositionPricesIntercepted = value; }
        }

        private bool? _bidCommPermitted;
        public bool? BidCommPermitted
        {
            get { return _bidCommPermitted; }
            set { _bidCommPermitted = value; }
        }


        private PriceSplitNames _priceSplitInfo;
        public PriceSplitNames PriceSplitInfo
        {
            get { return _priceSplitInfo; }
            set { _priceSplitInfo = value; }
        }

        /// <summary>
        /// Holds a boxed bool. The setters always box a bool, so the casts in the getters hold. The
        /// copy constructor copies the box reference, and since a set replaces the box, copies
        /// don't affect each other.
        /// </summary>
        private object _firstTopLevelItemFlag = true;

        private object _topLevelAreLots = false;
        public bool TopLevelAreLots
        {
            get { return (bool)_topLevelAreLots; }
            set { _topLevelAreLots = value; }
        }

        public bool FirstTopLevelItemFlag
        {
            get { return (bool)_firstTopLevelItemFlag; }
            set { _firstTopLevelItemFlag = value; }
        }

        /// <summary>
        /// Null means not yet decided. It starts null and is only passed on by copies.
        /// </summary>
        private bool? _twoDigitsEnforced = null;
        public bool? TwoDigitsEnforced
        {
            get { return _twoDigitsEnforced; }
            set { _twoDigitsEnforced = value; }
        }



        public bool PartOfAlternativeBoqCtgy { get; set; }

        public bool PartOfUpDownBoqCtgy { get; set; }

        private MarkupElementType _parentMarkupElementType;
        public MarkupElementType ParentMarkupElementType
        {
            get { return _parentMarkupElementType; }
            set { _parentMarkupElementType = value; }
        }

        private List<string> _aLNSerNos;
        public List<string> ALNSerNos
        {
            get
            { return _aLNSerNos; }
            set
            { _aLNSerNos = value; }
        }

        private List<string> _bimCatalogIds;
        public List<string> BimCatalogIds
        {
            get
            { return _bimCatalogIds; }
            set
            { _bimCatalogIds = value; }
        }

        private List<string> _bimLinksFromLinkFile;


        private Dictionary<string, string> _catalogIds;
        public Dictionary<string, string> CatalogIds
        {
            get
            { return _catalogIds; }
            set
            { _catalogIds = value; }
        }

        public bool ShortTextAward { get; set; }



        /// <summary>
        /// Creates every collection empty so that copies made later have instances to share. It
        /// also sets the loaded file kinds and resets all per-element flags.
        /// </summary>
        public InfoClass(LoadStatistics.LoadStatistics loadStatistics, VatRateCenter vatRatecenter,
            FileLoadedType requestLoaded, FileLoadedType offerLoaded, GAEBType requestGaebType)
        {
            _loadStats = loadStatistics;
            _allOzs = new List<string>(); //Liste der OZ mit Unterknoten
            _aLNSerNos = new List<string>(); // Liste alle gefundenen "Laufende Nummern"
            _bimCatalogIds = new List<string>();
            _catalogIds = new Dictionary<string, string>();
            _bimLinksFromLinkFile = new List<string>();
            _refIDs = new Dictionary<string, string>();
            _inverseRefIDs = new Dictionary<string, string>();
            _inverseRefIDsPerLot = new Dictionary<string, string>();
            _refIDPositionOZs = new Dictionary<string, string>();
            _refIDPositionShortTexts = new Dictionary<string, string>();
            _refIDPositionPrices = new Dictionary<string, PositionPrice>();
            _allBoQCtgyPositionPrices = new List<PositionPrice>();
            _allBoQCtgyPositionOZs = new List<string>();
            _allPositionPricesIntercepted = false;
            _markedPositionPrices = new List<PositionPrice>();
            _markedPositionOZs = new List<string>();
            _markedPositionPricesIntercepted = false;
            this._vatRateCenter = vatRatecenter;
            this.RequestLoaded = requestLoaded;
            this.OfferLoaded = offerLoaded;
            this.OfferLoadedIsOwn = null;
            this._gaebTypeOfRequest = requestGaebType;
            this._dp = null;
            // Stays null unless ParserGlobals reports that an editable DA86 is being loaded, in
            // which case it starts as false.
            _dp86Bill = !ParserGlobals.Instance.LoadingEditableDA86 ? null : (bool?)false; ;
            ConserveIDs = false;
            _parentMarkupElementType = MarkupElementType.None;
            _bidCommPermitted = null;
            _priceSplitInfo = null;
            _firstTopLevelItemFlag = true;
            _topLevelAreLots = false;
            _twoDigitsEnforced = null;
            PartOfAlternativeBoqCtgy = false;
            PartOfUpDownBoqCtgy = false;
            ShortTextAward = false;
        }

        /// <summary>
        /// Makes a child state. Lookup dictionaries, load statistics and the VAT centre are shared
        /// by reference, while the position lists start empty. Passing a lot number also starts a
        /// new OZ list and switches the per-lot key suffix.
        /// </summary>
        public InfoClass(InfoClass src, string lotNo = null)
        {
            // A null or empty lotNo keeps the source's lot and OZ list.
            bool isLot = !string.IsNullOrEmpty(lotNo);
            this._ozPart = src._ozPart;
            this._normalizedOzPart = src._normalizedOzPart;
            this._oz = src._oz;
            this.OzMask = src.OzMask;
            if (isLot)
            {
                _allOzs = new List<string>(); //Liste der OZ mit Unterknoten
                _lot = lotNo;
            }
            else
            {
                _allOzs = src._allOzs;
                _lot = src._lot;
            }
            // Serial numbers and catalog IDs are shared with the source, so entries found in any
            // copy are collected in one place.
            this._aLNSerNos = src._aLNSerNos;
            this._bimCatalogIds = src._bimCatalogIds;
            this._catalogIds = src._catalogIds;
            this._file = src._file;
            // Element type and parent markup type are reset to None for the new copy, not taken
            // from the source.
            this._elementType = DataElementType.None;
            this._refIDs = src._refIDs;
            this._inverseRefIDs = src._inverseRefIDs;
            this._inverseRefIDsPerLot = src._inverseRefIDsPerLot;
            this._loadStats = src._loadStats;
            this._refIDPositionPrices = src._refIDPositionPrices;
            this._refIDPositionOZs = src._refIDPositionOZs;
            this._refIDPositionShortTexts = src._refIDPositionShortTexts;
            // Fresh lists here keep positions recorded under one copy out of the source's lists.
            this._allBoQCtgyPositionPrices = new List<PositionPrice>();
            this._allBoQCtgyPositionOZs = new List<string>();
            this._allPositionPricesIntercepted = false;
            this._markedPositionPrices = new List<PositionPrice>();
            this._markedPositionOZs = new List<string>();
            this._markedPositionPricesIntercepted = false;
            this._vatRateCenter = src._vatRateCenter;
            this.RequestLoaded = src.RequestLoaded;
            this.OfferLoaded = src.OfferLoaded;
            this.OfferLoadedIsOwn = src.OfferLoadedIsOwn;
            this.ConserveIDs = src.ConserveIDs;
            this._gaebTypeOfRequest = src._gaebTypeOfRequest;
            this._dp = src._dp;
            this._dp86Bill = src._dp86Bill;
            this._bidCommPermitted = src._bidCommPermitted;
            this._priceSplitInfo = src._priceSplitInfo;
            // The first-item flag is copied as the source currently holds it, not reset to true as
            // the main constructor does.
            this._firstTopLevelItemFlag = src._firstTopLevelItemFlag;
            this._topLevelAreLots = src._topLevelAreLots;
            this._twoDigitsEnforced = src._twoDigitsEnforced;
            this.PartOfAlternativeBoqCtgy = src.PartOfAlternativeBoqCtgy;
            this.PartOfUpDownBoqCtgy = src.PartOfUpDownBoqCtgy;
            this.ParentMarkupElementType = MarkupElementType.None;
            ShortTextAward = src.ShortTextAward;
        }
    }
}
