using System;
using System.Collections.Generic;
using System.Linq;
using GaebXmlData;
using FenveLin.LoadStatistics;

namespace FenveLin
{
    /// <summary>
    /// DataPosition as used to move position data from the wrapper classes into the calculation container
    /// to feed <see cref="ItemSingle"/>.
    /// </summary>
    public class DataPos
    {
        /// <summary>
        /// Defines the status of a position, whether it is a standard position on which 
        /// calculations routines are to be applied on and which is to be displayed as 
        /// a standard position. 
        /// <para>StandardPosition: The definition of any kind above is not guaranteed at all.</para>
        /// <para>GrundPosition: The forced counterpart of "alternativ position"</para>
        /// <para>AlternativPosition: Alternativ positions, both in AVA as in AW.</para>
        /// <para>OptionalePosition: Optional positions, both in AVA as in AW.</para>
        /// </summary>
        public enum PositionstypType
        {
            /// <summary>
            /// EtwasAnderes is the enum's zero value, but the constructor sets StandardPosition, so
            /// a new DataPos does not start at the zero value.
            /// </summary>
            EtwasAnderes,
            StandardPosition,
            GrundPosition,
            AlternativPosition,
            OptionalePosition
        };

        /// <summary>
        /// This type is to identify the type of cost used for this dataposition. If the dataposition
        /// uses a CostElement, this is the type of the elementary cost set, if no elementary cost 
        /// set is used then the type is always FIX.
        /// </summary>
        public enum KostentypType
        {
            fix,
            variabel
        };

        /// <summary>
        /// Used to store special positions types, e.g. position sum.
        /// The type have to be possible to combine.
        /// </summary>
        [Flags()]
        public enum POS_FLAG_TYPE
        {
            /// <summary>
            /// Each flag is a distinct bit (1 &lt;&lt; n), so several can be OR-ed into PosFlags;
            /// AlternPosition at bit 10 is the highest one used.
            /// </summary>
            None = 0x00,
            MarkupPosition = 1 << 0x00,
            OptionalwPrice = 1 << 0x01,
            OptionalwoPrice = 1 << 0x02,
            /// <summary>
            /// Description is used for positions to give a text override or supply a price element by position.
            /// </summary>
            SumDescription = 1 << 0x03,
            /// <summary>
            /// SubDescription is used for multilayered positions to give a text override or supply a price element by layer.
            /// </summary>
            SubDescription = 1 << 0x04,
            BTE = 1 << 0x05,
            QTD = 1 << 0x06,
            QSP = 1 << 0x07,
            PSP = 1 << 0x08,
            BasePosition = 1 << 0x09,
            AlternPosition = 1 << 0x0A
        }
        public String PositionsNr;
        public String GenerischePositionsNr;
        /// <summary>
        /// Holds values that we are aware of relatvie to price splits from tgSplitPrice list in tgPriceInfo.
        /// GAEB XML allows for an arbitrary number of split prices.
        /// </summary>
        public int SplitPriceCount;
        /// <summary>
        /// Only six split prices have fields; each *Specified flag says whether its value was
        /// supplied, since a zero decimal cannot tell that apart.
        /// </summary>
        public  decimal SplitPrice1;
        /// <summary>
        /// XmlIgnore keeps the *Specified helpers out of the serialized XML; they only record
        /// whether the matching value is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice1Specified;
        public  decimal SplitPrice2;
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice2Specified;
        public  decimal SplitPrice3;
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice3Specified;
        public  decimal SplitPrice4;
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice4Specified;
        public  decimal SplitPrice5;
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice5Specified;
        public  decimal SplitPrice6;
        [System.Xml.Serialization.XmlIgnore()]
        public bool SplitPrice6Specified;

        public String ME;
        public String ArtikelNr;
        public String InterneArtikelNr;
        public String Artikel;
        public String Artikelbeschreibung;
        public String ArtikelbeschreibungAlsHtml;
        public String Liefertermin;
        public String Preiseinheit;
        public bool Mussposition;
        [System.Xml.Serialization.XmlIgnore()]
        public bool MusspositionSpecified;
        public List<String> DateienHochladen;
        public List<String> MarkupOZs;
        public String GruppennummerZuordnungszahl;
        public String LaufendeNummerZuordnungszahl;
        public PositionstypType Positionstyp;
        [System.Xml.Serialization.XmlIgnore()]
        public bool PositionstypSpecified;
        public POS_FLAG_TYPE PosFlags;
        public NodeType nodeType;
        public DataElementType dataElementType;
        public KostentypType Kostentyp;
        [System.Xml.Serialization.XmlIgnore()]
        public bool KostentypSpecified;
        public decimal BudgetVergleichspreis;
        [System.Xml.Serialization.XmlIgnore()]
        public bool BudgetVergleichspreisSpecified;
        public bool Bietertextergaenzung;
        public String Bieterkommentar;

        public bool Consumed;

        //BidderComplement prototyping.
        public Int32 OwnID;
        /// <summary>
        /// OwnID and PrevID start at zero, so zero means no ID has been assigned yet.
        /// </summary>
        public Int32 PrevID;
        public List<BidderComplement> BieterTextergaenzungen;   

        /// <summary>
        /// Prices are contained in here.
        /// </summary>
        public decimal Price;
        /// <summary>
        /// Quantities are contained in here.
        /// </summary>
        public decimal Menge;
        /// <summary>
        /// Zero in Menge or Price is ambiguous without these flags, which distinguish a real zero
        /// from a missing value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool MengeSpecified;
        [System.Xml.Serialization.XmlIgnore()]
        public bool PriceSpecified;
        /// <summary>
        /// Reflects the internal helper element <see cref="VatLevel"/> type to determine on what level
        /// of "steering calculations" to take which position in sum.
        /// </summary>
        public VatLevel vatLevel;

        /// <summary>
        /// C'tor simply sets members to default content.
        /// </summary>
        public DataPos()
        {
            // Every field is set explicitly, so a new DataPos is a Default node of type None with
            // no prices, quantities or lists, and with a fix cost type that is not marked
            // specified.
            PositionsNr = null;
            Menge = default(decimal);
            MengeSpecified = false;
            Price = default(decimal);
            PriceSpecified = false;
            vatLevel = VatLevel.None;
            SplitPriceCount = default(int);

            SplitPrice1 = default(decimal);               // Ist in CalcElement im Grunde auf PriceSplit zugeschnitten.
            SplitPrice1Specified = false;
            SplitPrice2 = default(decimal);
            SplitPrice2Specified = false;
            SplitPrice3 = default(decimal);
            SplitPrice3Specified = false;
            SplitPrice4 = default(decimal);
            SplitPrice4Specified = false;
            SplitPrice5 = default(decimal);
            SplitPrice5Specified = false;
            SplitPrice6 = default(decimal);
            SplitPrice6Specified = false;
            ME = null;
            ArtikelNr = null;                   
            InterneArtikelNr = null;            
            Artikel = null;                     
            Artikelbeschreibung = null;         
            ArtikelbeschreibungAlsHtml = null;  
            Liefertermin = null;                
            Preiseinheit = null;                
            Mussposition = false;
            MusspositionSpecified = false;
            DateienHochladen = null;
            MarkupOZs = null;
            Positionstyp = PositionstypType.StandardPosition;
            PositionstypSpecified = false;
            PosFlags = POS_FLAG_TYPE.None;
            nodeType = NodeType.Default;
            dataElementType = DataElementType.None;
            Kostentyp = KostentypType.fix;
            KostentypSpecified = false;
            BudgetVergleichspreis = default(decimal);
            BudgetVergleichspreisSpecified = false;
            Bietertextergaenzung = false;
            OwnID = 0;
            PrevID = 0;
            BieterTextergaenzungen = null;
            Consumed = false;
        }
    };
}
