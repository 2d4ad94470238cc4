/*
 * Holds load statistics and messages in a form XmlSerializer can write. tGaebStatistics keeps two
 * arrays of 25 tStatisticCounter slots, one for award and one for quote data, indexed by the int
 * value of CounterTypeEnum. The Init, Set and Increase methods fill those slots when first used,
 * and counter names and descriptions come from its static lookups. tMessage records one message
 * with a tMessageSource origin, tGaebMessages sorts messages into error, warning and information
 * lists, and tMessages keeps one such group for award and one for quote. ShouldSerialize methods
 * let flags and global settings decide which parts are written.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using FenveLin;
using FenveLin.LoadStatistics;

namespace FenveLin.LoadStatistics
{
    //
    // Datenklasse für das Speichern der Statistiken #.job.86
    //
    public class tGaebStatistics
    {
        [XmlIgnore()]
        public bool Write84Data
        {
            get;
            set;
        }

        //
        // Ausschreiben
        //
        public tStatisticCounter[] CounterMapAward
        {
            get;
            set;
        }
        //
        // Angebot
        //
        public tStatisticCounter[] CounterMapQuote
        {
            get;
            set;
        }

        /// <summary>
        /// Both arrays start with 25 null slots. A slot gets a counter only through Init, Set,
        /// Increase or AddQuoteStats. A CounterTypeEnum whose int value lies outside 0 to 24 makes
        /// those methods throw IndexOutOfRangeException.
        /// </summary>
        public tGaebStatistics()
        {
            CounterMapAward = new tStatisticCounter[25];
            CounterMapQuote = new tStatisticCounter[25];
            Write84Data = true;
        }

        /// <summary>
        /// Copies each non-null counter into a new tStatisticCounter, and null slots stay null.
        /// src's arrays are read at indexes 0 to 24. With a null src nothing is set: both arrays
        /// stay null and Write84Data stays false, unlike after the parameterless constructor.
        /// </summary>
        public tGaebStatistics(tGaebStatistics src)
        {
            if (src != null)
            {
                CounterMapAward = new tStatisticCounter[25];
                for (int i = 0; i < 25; i++)
                {
                    if (src.CounterMapAward[i] != null)
                    {
                        CounterMapAward[i] = new tStatisticCounter(src.CounterMapAward[i]);
                    }
                }

                CounterMapQuote = new tStatisticCounter[25];
                for (int i = 0; i < 25; i++)
                {
                    if (src.CounterMapQuote[i] != null)
                    {
                        CounterMapQuote[i] = new tStatisticCounter(src.CounterMapQuote[i]);
                    }
                }
                Write84Data = src.Write84Data;
            }
        }


        /// <summary>
        /// Returns the German display label for a counter type, or an empty string for any value
        /// not listed. tStatisticCounter stores the result as its Name.
        /// </summary>
        public static string GetCounterName(CounterTypeEnum type)
        {
            string name = "";
            switch (type)
            {
                case CounterTypeEnum.Undefined:
                    name = "Platzhalter";
                    break;
                case CounterTypeEnum.PositionsInFile:
                    name = "Anzahl Positionen in Datei";
                    break;
                case CounterTypeEnum.PositionsTotal:
                    name = "Anzahl Positionen geladen";
                    break;
                case CounterTypeEnum.PositionPricesNotNull:
                    name = "Bepreiste Positionen";
                    break;
                case CounterTypeEnum.PositionPricesNull:
                    name = "Mit 0 bepreiste Positionen";
                    break;
                case CounterTypeEnum.PositionPricesEmpty:
                    name = "Nicht bepreiste Positionen";
                    break;
                case CounterTypeEnum.PositionsQTBDTotal:
                    name = "Positionen mit freier Menge";
                    break;
                case CounterTypeEnum.PositionsQTBDNotNull:
                    name = "Freie Mengen angegeben";
                    break;
                case CounterTypeEnum.PositionsQTBDNull:
                    name = "Freie Mengen mit 0 angegeben";
                    break;
                case CounterTypeEnum.PositionsQTBDEmpty:
                    name = "Freie Mengen ohne Angabe";
                    break;
                case CounterTypeEnum.PositionsWithoutQty:
                    name = "Positionen ohne Menge";
                    break;
                case CounterTypeEnum.PositionsWithoutUnit:
                    name = "Positionen ohne Einheit";
                    break;
                case CounterTypeEnum.PositionsBidderComplementTotal:
                    name = "Positionen mit Bietertextergänzungen";
                    break;
                case CounterTypeEnum.PositionsBidderComplementNotNull:
                    name = "Vollständig ausgefüllte Bietertextergänzungen";
                    break;
                case CounterTypeEnum.PositionsBidderComplementEmpty:
                    name = "Nicht ausgefüllte Bietertextergänzungen";
                    break;
                case CounterTypeEnum.PositionsBidderCommentNotNull:
                    name = "Anzahl Bieterkommentare";
                    break;
                case CounterTypeEnum.InfoMessages:
                    name = "Informative Meldungen";
                    break;
                case CounterTypeEnum.Warnings:
                    name = "Warnmeldungen";
                    break;
                case CounterTypeEnum.Errors:
                    name = "Fehlermeldungen";
                    break;
                case CounterTypeEnum.ReducePositionsTotal:
                    name = "Reduzierte Positionen";
                    break;
                case CounterTypeEnum.ReducePositionsGraficRemoved:
                    name = "Gelöschte Grafiken";
                    break;
                case CounterTypeEnum.ReducePositionsTableRemoved:
                    name = "Umformatierte Tabellen";
                    break;
                case CounterTypeEnum.PositionsQtyDetermTotal:
                    name = "Abgerechnete Positionen";
                    break;
                case CounterTypeEnum.PositionsQtyDetermComment:
                    name = "Messtexte (Erfassungskommentare)";
                    break;
                case CounterTypeEnum.PositionsWithIFCLink:
                    name = "Positionen mit Link zu einem IFC Modell";
                    break;
                default:
                    break;
            }

            return name;
        }

        /// <summary>
        /// Longer German text for the same types, stored as a counter's Description. Undefined and
        /// unlisted values give an empty string.
        /// </summary>
        public static string GetCounterDescription(CounterTypeEnum type)
        {
            string desription = "";
            switch (type)
            {
                case CounterTypeEnum.Undefined:
                    desription = "";
                    break;
                case CounterTypeEnum.PositionsInFile:
                    desription = "Anzahl Positionen in Datei";
                    break;
                case CounterTypeEnum.PositionsTotal:
                    desription = "Anzahl Positionen geladen";
                    break;
                case CounterTypeEnum.PositionPricesNotNull:
                    desription = "Anzahl Positionen mit Preisangabe";
                    break;
                case CounterTypeEnum.PositionPricesNull:
                    desription = "Anzahl Positionen mit Preisangabe gleich 0,00";
                    break;
                case CounterTypeEnum.PositionPricesEmpty:
                    desription = "Anzahl Positionen ohne Preisangabe";
                    break;
                case CounterTypeEnum.PositionsQTBDTotal:
                    desription = "Anzahl Positionen mit Kennzeichen \"freie Menge\"";
                    break;
                case CounterTypeEnum.PositionsQTBDNotNull:
                    desription = "Anzahl Positionen \"freie Menge\" mit ausgefüllter Menge";
                    break;
                case CounterTypeEnum.PositionsQTBDNull:
                    desription = "Anzahl Positionen \"freie Menge\" mit Menge gleich 0.00";
                    break;
                case CounterTypeEnum.PositionsQTBDEmpty:
                    desription = "Anzahl Positionen \"freie Menge\" mit nicht ausgefüllter Menge";
                    break;
                case CounterTypeEnum.PositionsWithoutQty:
                    desription = "Anzahl Positionen ohne Menge - außer \"freie Menge\"";
                    break;
                case CounterTypeEnum.PositionsWithoutUnit:
                    desription = "Anzahl Positionen ohne Einheit";
                    break;
                case CounterTypeEnum.PositionsBidderComplementTotal:
                    desription = "Anzahl Elemente mit Bietertextergänzung(en)";
                    break;
                case CounterTypeEnum.PositionsBidderComplementNotNull:
                    desription = "Anzahl Elemente mit ausgefüllter Bietertextergänzung";
                    break;
                case CounterTypeEnum.PositionsBidderComplementEmpty:
                    desription = "Anzahl Elemente mit mind. einer nicht ausgefüllten Bietertextergänzung";
                    break;
                case CounterTypeEnum.PositionsBidderCommentNotNull:
                    desription = "Anzahl Elemente mit Bieterkommentar";
                    break;
                case CounterTypeEnum.InfoMessages:
                    desription = "Anzahl der Info Meldungen im Meldungsteil der Statistiken";
                    break;
                case CounterTypeEnum.Warnings:
                    desription = "Anzahl der Warnungen im Meldungsteil der Statistiken";
                    break;
                case CounterTypeEnum.Errors:
                    desription = "Anzahl der Fehlermeldungen im Meldungsteil der Statistiken";
                    break;
                case CounterTypeEnum.ReducePositionsTotal:
                    desription = "Anzahl der reduzierten Positionen";
                    break;
                case CounterTypeEnum.ReducePositionsGraficRemoved:
                    desription = "Anzahl der gelöschten Grafiken";
                    break;
                case CounterTypeEnum.ReducePositionsTableRemoved:
                    desription = "Anzahl der umformatierten Tabellen";
                    break;
                case CounterTypeEnum.PositionsQtyDetermTotal:
                    desription = "Anzahl der abgerechnete Positionen";
                    break;
                case CounterTypeEnum.PositionsQtyDetermComment:
                    desription = "Anzahl der Positionen mit Messtext";
                    break;
                case CounterTypeEnum.PositionsWithIFCLink:
                    desription = "Anzahl Positionen mit Link zu einem IFC Bauwerksinformationsmodell";
                    break;
                default:
                    break;
            }

            return desription;
        }

        /// <summary>
        /// A missing slot is created at 0 and then raised, so the first call returns 1 and the next
        /// returns 2. The return value is the count after the increase.
        /// </summary>
        public int IncreaseCounterAward(CounterTypeEnum counterTypeToIncrease)
        {
            int iCount = 0;
            int iCounterNextValue = 0;

            if (CounterMapAward[(int)counterTypeToIncrease] == null)
            {
                CounterMapAward[(int)counterTypeToIncrease] = new tStatisticCounter(counterTypeToIncrease, iCount);
            }
            else
            {
                iCount = CounterMapAward[(int)counterTypeToIncrease].Count;
            }

            iCounterNextValue = iCount + 1;
            CounterMapAward[(int)counterTypeToIncrease].Count = iCounterNextValue;

            return iCounterNextValue;
        }

        /// <summary>
        /// Overwrites the count of an existing slot or creates the slot with this value; either way
        /// the counter then reads value.
        /// </summary>
        public void SetCounterAward(CounterTypeEnum counterType, int value)
        {
            if (CounterMapAward[(int)counterType] == null)
            {
                CounterMapAward[(int)counterType] = new tStatisticCounter(counterType, value);
            }
            else
            {
                CounterMapAward[(int)counterType].Count = value;
            }
        }
        /// <summary>
        /// null means the slot was never created, which is different from a counter that exists
        /// with count 0.
        /// </summary>
        public int? GetCounterAward(CounterTypeEnum counterType)
        {
            int? count = null;

            if (CounterMapAward[(int)counterType] != null)
            {
                count = CounterMapAward[(int)counterType].Count;
            }

            return count;
        }
        /// <summary>
        /// Works like SetCounterAward, on the quote array.
        /// </summary>
        public void SetCounterQuote(CounterTypeEnum counterType, int value)
        {
            if (CounterMapQuote[(int)counterType] == null)
            {
                CounterMapQuote[(int)counterType] = new tStatisticCounter(counterType, value);
            }
            else
            {
                CounterMapQuote[(int)counterType].Count = value;
            }
        }
        /// <summary>
        /// Same create-at-0-then-add-one steps as IncreaseCounterAward, on the quote array.
        /// </summary>
        public int IncreaseCounterQuote(CounterTypeEnum counterTypeToIncrease)
        {
            int iCount = 0;
            int iCounterNextValue = 0;

            if (CounterMapQuote[(int)counterTypeToIncrease] == null)
            {
                CounterMapQuote[(int)counterTypeToIncrease] = new tStatisticCounter(counterTypeToIncrease, iCount);
            }
            else
            {
                iCount = CounterMapQuote[(int)counterTypeToIncrease].Count;
            }

            iCounterNextValue = iCount + 1;
            CounterMapQuote[(int)counterTypeToIncrease].Count = iCounterNextValue;

            return iCounterNextValue;
        }

        /// <summary>
        /// Creates the slot at 0 without touching an existing count, so GetCounterAward afterwards
        /// returns 0 instead of null.
        /// </summary>
        public void InitCounterAward(CounterTypeEnum counterTypeToInitialize)
        {
            if (CounterMapAward[(int)counterTypeToInitialize] == null)
            {
                CounterMapAward[(int)counterTypeToInitialize] = new tStatisticCounter(counterTypeToInitialize, 0);
            }
        }
        public void InitCounterQuote(CounterTypeEnum counterTypeToInitialize)
        {
            if (CounterMapQuote[(int)counterTypeToInitialize] == null)
            {
                CounterMapQuote[(int)counterTypeToInitialize] = new tStatisticCounter(counterTypeToInitialize, 0);
            }
        }

        /// <summary>
        /// Replaces instead of adding. Each non-null quote counter of src is copied over this slot,
        /// so 3 here and 5 in src leaves 5. Slots that are null in src keep their current counter,
        /// and award counters are not touched.
        /// </summary>
        public void AddQuoteStats(tGaebStatistics src)
        {
            //
            // Zähler Quote
            //  
            for (int i = 0; i < 25; i++)
            {
                if (src.CounterMapQuote[i] != null)
                {
                    CounterMapQuote[i] = new tStatisticCounter(src.CounterMapQuote[i]);
                }
            }
        }

        /// <summary>
        /// XmlSerializer finds this method by name to decide whether CounterMapQuote is written.
        /// CounterMapAward has no such method.
        /// </summary>
        public bool ShouldSerializeCounterMapQuote()
        {
            return Write84Data;
        }
    }

    // Klasse für Meldungsquellen IDs oder Positionen
    public class tMessageSource
    {
        public string OZ { get; set; }
        /// <summary>
        /// OZ2 and ID2 read and write the same values as OZ and ID. The ShouldSerialize methods
        /// below choose which element name of each pair is written.
        /// </summary>
        public string OZ2 { get { return OZ; } set { OZ = value; } }
        public string LineNo { get; set; }
        public string ID { get; set; }
        public string ID2 { get { return ID; } set { ID = value; } }

        public tMessageSource()
        {
            OZ = null;
            LineNo = null;
            ID = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so LineNo stays null.
        /// </summary>
        public tMessageSource(string oz, string id = null) : this()
        {
            OZ = oz;
            ID = id;
        }

        /// <summary>
        /// OZ2 is written instead of OZ when the global copy protection reports Plus and the
        /// NoHyperlinks argument is not set. Both settings are read from ParserGlobals.Instance
        /// each time the serializer asks.
        /// </summary>
        public bool ShouldSerializeOZ2()
        {
            return ParserGlobals.Instance.GlobalCopyProtection.Plus && !ParserGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.NoHyperlinks);
        }

        public bool ShouldSerializeOZ()
        {
            return !ShouldSerializeOZ2();
        }

        /// <summary>
        /// ID is written only when OZ is null or empty. It is then written as ID2 under the same
        /// global conditions as OZ2, otherwise as ID. With an OZ present, neither ID element is
        /// written.
        /// </summary>
        public bool ShouldSerializeID()
        {
            return string.IsNullOrEmpty(OZ) && !ShouldSerializeID2();
        }

        public bool ShouldSerializeID2()
        {
            return string.IsNullOrEmpty(OZ) && ParserGlobals.Instance.GlobalCopyProtection.Plus && !ParserGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.NoHyperlinks);
        }

        /// <summary>
        /// Returns the first non-empty value of OZ, ID and LineNo, in that order, or an empty
        /// string when all three are empty.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            if (!string.IsNullOrEmpty(OZ))
            {
                s = OZ;
            }
            else if (!string.IsNullOrEmpty(ID))
            {
                s = ID;
            }
            else if (!string.IsNullOrEmpty(LineNo))
            {
                s = LineNo;
            }

            return s;
        }
    }

    //
    // Datenklasse für XML-Meldungen
    //   
    /// <summary>
    /// Categories of a message; their names are the category strings of tMessage.
    /// </summary>
    public enum tMessageType { Error, Warning, Info }

    /// <summary>
    /// Written under the XML type name Message instead of the class name.
    /// </summary>
    [XmlType("Message")]
    public class tMessage
    {
        /// <summary>
        /// Category strings equal to the tMessageType names 'Error' and 'Warning' through nameof;
        /// there is no constant for Info.
        /// </summary>
        public static class Severity
        {
            public const string Error = nameof(tMessageType.Error);
            public const string Warning = nameof(tMessageType.Warning);
        }

        public string ErrorNumber { get; set; }
        public string Module { get; set; }
        public string Class { get; set; }
        public string Function { get; set; }
        public string Category { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public tMessageSource MessageOrigin { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to read messages back.
        /// </summary>
        public tMessage()
        {
            ErrorNumber = null;
            Module = null;
            Class = null;
            Function = null;
            Category = null;
            ShortDescription = null;
            LongDescription = null;
            MessageOrigin = null;
        }

        /// <summary>
        /// Parameters map in order to ErrorNumber, Module, Class, Function, Category,
        /// ShortDescription and LongDescription. Each '[nl]' in the long text becomes a space, and
        /// a null or empty long text is stored as null.
        /// </summary>
        public tMessage(string _sMessageCode, string _sFileName, string _sClassName, string _sFunctionName, string _sType, string _sShortText, string _sText, tMessageSource _sSource = null)
        {
            ErrorNumber = _sMessageCode;
            Module = _sFileName;
            Class = _sClassName;
            Function = _sFunctionName;
            Category = _sType;
            ShortDescription = _sShortText;
            if (!string.IsNullOrEmpty(_sText))
            {
                LongDescription = _sText.Replace("[nl]", " ");
            }
            else
            {
                LongDescription = null;
            }
            MessageOrigin = _sSource;
        }
    }

    /// <summary>
    /// Three message lists, of which only Information depends on the WritePlusStatistics switch.
    /// </summary>
    public class tGaebMessages
    {
        public System.Collections.Generic.List<FenveLin.LoadStatistics.tMessage> Errors
        {
            get;
            set;
        }
        public System.Collections.Generic.List<FenveLin.LoadStatistics.tMessage> Warnings
        {
            get;
            set;
        }
        [XmlIgnore()]
        public bool WritePlusStatistics
        {
            get;
            set;
        }
        public System.Collections.Generic.List<FenveLin.LoadStatistics.tMessage> Information
        {
            get;
            set;
        }

        public tGaebMessages()
        {
            Errors = new System.Collections.Generic.List<tMessage>();
            Warnings = new System.Collections.Generic.List<tMessage>();
            Information = new System.Collections.Generic.List<tMessage>();
            WritePlusStatistics = true;
        }

        /// <summary>
        /// The lists are new but hold the same tMessage objects as src, so a change to a message
        /// shows in both. src must not be null.
        /// </summary>
        public tGaebMessages(tGaebMessages src)
        {
            Errors = new System.Collections.Generic.List<tMessage>(src.Errors);
            Warnings = new System.Collections.Generic.List<tMessage>(src.Warnings);
            Information = new System.Collections.Generic.List<tMessage>(src.Information);
            WritePlusStatistics = src.WritePlusStatistics;
        }

        /// <summary>
        /// A null message is dropped without notice, here and in the other Add methods.
        /// </summary>
        public void AddError(tMessage newMessage)
        {
            if (newMessage != null)
            {
                Errors.Add(newMessage);
            }
        }
        /// <summary>
        /// Puts the message at index 0, ahead of all earlier errors, until Sort reorders the list
        /// by ErrorNumber.
        /// </summary>
        public void AddErrorOnTop(tMessage newMessage)
        {
            if (newMessage != null)
            {
                Errors.Insert(0, newMessage);
            }
        }
        public void AddWarning(tMessage newMessage)
        {
            if (newMessage != null)
            {
                Warnings.Add(newMessage);
            }
        }
        public void AddInfo(tMessage newMessage)
        {
            if (newMessage != null)
            {
                Information.Add(newMessage);
            }
        }

        /// <summary>
        /// When false, XmlSerializer leaves out the Information list.
        /// </summary>
        public bool ShouldSerializeInformation()
        {
            return this.WritePlusStatistics;
        }

        /// <summary>
        /// Orders each list by ErrorNumber with LINQ orderby. Equal numbers keep their previous
        /// order, and strings are compared with the default culture-aware comparer. So '10' comes
        /// before '9', and null numbers come first.
        /// </summary>
        public void Sort()
        {
            // sort by key using Linq
            var sorted = from pet in Information orderby pet.ErrorNumber select pet;

            // create a new list to hold the sorted items
            var aList = new System.Collections.Generic.List<tMessage>();
            // The query is lazy and reads Information, so its results must be copied out before
            // the list is cleared; clearing first would leave the list empty.
            aList.AddRange(sorted);

            // clear the original list and add sorted list items
            this.Information.Clear();
            this.Information.AddRange(aList);

            // sort the Warnings list message by key using Linq
            var sorted2 = from pet in Warnings orderby pet.ErrorNumber select pet;

            // create a new list to hold the sorted items
            var aList2 = new System.Collections.Generic.List<tMessage>();
            aList2.AddRange(sorted2);

            // clear the original list and add sorted list items
            this.Warnings.Clear();
            this.Warnings.AddRange(aList2);

            // sort the Errors list message by key using Linq
            var sorted3 = from pet in Errors orderby pet.ErrorNumber select pet;

            // create a new list to hold the sorted items
            var aList3 = new System.Collections.Generic.List<tMessage>();
            aList3.AddRange(sorted3);

            // clear the original list and add sorted list items
            this.Errors.Clear();
            this.Errors.AddRange(aList3);
        }
    }

    /// <summary>
    /// Award and quote message groups; Write84Data decides whether the quote group is written.
    /// </summary>
    public class tMessages
    {
        [XmlIgnore()]
        public bool Write84Data
        {
            get;
            set;
        }
        public tGaebMessages MessagesAward
        {
            get;
            set;
        }
        public tGaebMessages MessagesQuote
        {
            get;
            set;
        }

        /// <summary>
        /// Backing value for the flag that the setter below pushes into both groups.
        /// </summary>
        private bool _writePlusStatistics;
        [XmlIgnore()]
        public bool WritePlusStatistics
        {
            get
            {
                return _writePlusStatistics;
            }
            // The value is passed to both groups only when it changes. A group assigned later
            // through MessagesAward or MessagesQuote keeps its own flag until the next change.
            set
            {
                if (value != _writePlusStatistics)
                {
                    _writePlusStatistics = value;
                    MessagesAward.WritePlusStatistics = value;
                    MessagesQuote.WritePlusStatistics = value;
                }
            }
        }

        public tMessages()
        {
            MessagesAward = new tGaebMessages();
            MessagesQuote = new tGaebMessages();
            Write84Data = true;
            _writePlusStatistics = true;
        }

        /// <summary>
        /// Copies each group through the tGaebMessages copy constructor, so the messages themselves
        /// are shared. The flag is taken over directly without being pushed down, and each group
        /// keeps the flag copied from src's group.
        /// </summary>
        public tMessages(tMessages src)
        {
            MessagesAward = new tGaebMessages(src.MessagesAward);
            MessagesQuote = new tGaebMessages(src.MessagesQuote);
            Write84Data = src.Write84Data;
            _writePlusStatistics = src._writePlusStatistics;
        }
        /// <summary>
        /// Appends src's quote messages to this object's quote lists, so the same src added twice
        /// appears twice. Unlike tGaebStatistics.AddQuoteStats, nothing is replaced.
        /// </summary>
        public void AddQuoteStats(tMessages src)
        {
            this.MessagesQuote.Information.AddRange(src.MessagesQuote.Information);
            this.MessagesQuote.Warnings.AddRange(src.MessagesQuote.Warnings);
            this.MessagesQuote.Errors.AddRange(src.MessagesQuote.Errors);
        }
        /// <summary>
        /// Empties only the quote lists; award messages stay.
        /// </summary>
        public void ClearQuoteStats()
        {
            this.MessagesQuote.Information.Clear();
            this.MessagesQuote.Warnings.Clear();
            this.MessagesQuote.Errors.Clear();
        }
        /// <summary>
        /// When Write84Data is false, XmlSerializer leaves out MessagesQuote.
        /// </summary>
        public bool ShouldSerializeMessagesQuote()
        {
            return Write84Data;
        }
    }
}
