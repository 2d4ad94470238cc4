/*
 * Defines the XML-serializable report of a GAEB load: a GaebLoadStatistics root holding header
 * info, file and totals data, counters and messages. XmlSerializer's Specified properties and
 * ShouldSerialize methods decide which elements appear. They are driven by the Write84Data,
 * Write86Data, Write82Data and WritePlusStatistics flags, which the root passes on to its parts.
 * Serialize writes the root to an indented XML string with a stylesheet reference. WriteHtmlFile
 * turns a saved XML file into HTML through XSLT, preferring the stylesheet beside the assembly to
 * the one under the program data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using FenveLin.Tools;
using System.Xml.Xsl;


namespace FenveLin.LoadStatistics
{
  /// <summary>
  /// A block of totals. Each amount has a Specified flag that XmlSerializer checks, so an amount
  /// whose flag is false is left out. ReadNotCalculated is not written; it only tells read totals
  /// from calculated ones.
  /// </summary>
  public class tGaebTotals
  {
    [XmlElement]
    public decimal Total
    {
      get; set;
    }
    [XmlIgnore]
    public bool TotalSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal DiscountAmt
    {
      get; set;
    }
    [XmlIgnore]
    public bool DiscountAmtSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal DiscountPcnt
    {
      get; set;
    }
    [XmlIgnore]
    public bool DiscountPcntSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal TotAfterDisc
    {
      get; set;
    }
    [XmlIgnore]
    public bool TotAfterDiscSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal TotalLSUM
    {
      get; set;
    }
    [XmlIgnore]
    public bool TotalLSUMSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal VAT
    {
      get; set;
    }
    [XmlIgnore]
    public bool VATSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal VATAmount
    {
      get; set;
    }
    [XmlIgnore]
    public bool VATAmountSpecified
    {
      get; set;
    }

    [XmlElement]
    public decimal TotalGross
    {
      get; set;
    }
    [XmlIgnore]
    public bool TotalGrossSpecified
    {
      get; set;
    }

    [XmlIgnore]
    public bool ReadNotCalculated
    {
      get; set;
    }
    /// <summary>
    /// Read totals always offer TotAfterDisc. Calculated totals offer it only when
    /// TotAfterDiscSpecified is set and a specified discount is non-zero. Example: DiscountPcnt 3
    /// specified gives true, while both discounts at 0 give false.
    /// </summary>
    public bool ShouldSerializeTotAfterDisc()
    {
      bool shouldSerialize = ReadNotCalculated;
      if (TotAfterDiscSpecified == true)
      {
        if (((DiscountPcntSpecified == true) && (DiscountPcnt != 0.0M)) ||
            ((DiscountAmtSpecified == true) && (DiscountAmt != 0.0M)))
        {
          shouldSerialize = true;
        }
      }
      return shouldSerialize;
    }    
  }

  [XmlType("GaebLot")]
  public class tGaebLot
  {
    [XmlElement]
    public string OZ
    {
      get; set;
    }

    [XmlElement]
    public string Name
    {
      get; set;
    }

    [XmlElement]
    public string BidUpDownReq
    {
      get; set;
    }

    [XmlElement]
    public tGaebTotals TotalsRead
    {
      get; set;
    }

    [XmlElement]
    public tGaebTotals TotalsCalculated
    {
      get; set;
    }
  }

  /// <summary>
  /// A null totals block or a null lot array is left out of the XML.
  /// </summary>
  [XmlType("GaebLotGroup")]
  public class tGaebLotGroup
  {
    [XmlElement]
    public string LotGroupNumber
    {
      get; set;
    }

    /// <summary>
    /// The array is written as repeated GaebLot elements directly under the group, without a
    /// wrapping element.
    /// </summary>
    [XmlElement("GaebLot")]
    public tGaebLotDescriptor[] GaebLot
    {
      get; set;
    }


    [XmlElement]
    public tGaebTotals TotalsRead
    {
      get; set;
    }

    [XmlElement]
    public tGaebTotals TotalsCalculated
    {
      get; set;
    }

    /// <summary>
    /// Starts with an empty number, no totals and no lots.
    /// </summary>
    public tGaebLotGroup()
    {
      LotGroupNumber = "";
      TotalsRead = null;
      TotalsCalculated = null;
      GaebLot = null;
    }

    /// <summary>
    /// Grows the array by one per call through a list copy, so adding n lots copies 1, 2 and so on
    /// up to n-1 entries in total. Call order is kept and duplicates are allowed.
    /// </summary>
    public void AddLot(tGaebLotDescriptor newLot)
    {
      if (GaebLot == null)
      {
        GaebLot = new tGaebLotDescriptor[1];
        GaebLot[0] = newLot;
      }
      else
      {
        List<tGaebLotDescriptor> lotList = new List<tGaebLotDescriptor>(GaebLot);
        lotList.Add(newLot);
        GaebLot = lotList.ToArray();
      }
    }
    public void CalculateTotals()
    {
    }

  }

  [XmlType("GaebLotDescriptor")]
  public class tGaebLotDescriptor
  {
    [XmlElement]
    public string OZ
    {
      get; set;
    }

    [XmlElement]
    public string Name
    {
      get; set;
    }
  }

  /// <summary>
  /// The same shape serves the award side and the quote side. HasLots is written only when
  /// HasLotsSpecified is true, and string fields are left out when null.
  /// </summary>
  public class tGaebFileInformation
  {
    [XmlElement]
    public string FileName
    {
      get; set;
    }

    [XmlElement]
    public string GaebVersion
    {
      get; set;
    }

    [XmlElement]
    public string Program
    {
      get; set;
    }

    [XmlElement]
    public string ProgramVersion
    {
      get; set;
    }

    [XmlElement]
    public string OzMask
    {
      get; set;
    }

    [XmlElement]
    public string DataExchangePhase
    {
      get; set;
    }

    [XmlElement]
    public string OriginatorName
    {
      get; set;
    }

    [XmlElement]
    public string ProjectName
    {
      get; set;
    }

    [XmlElement]
    public string BoQName
    {
      get; set;
    }

    [XmlElement]
    public string Currency
    {
      get; set;
    }

    [XmlElement]
    public bool HasLots
    {
      get; set;
    }

    [XmlIgnore]
    public bool HasLotsSpecified
    {
      get; set;
    }

    [XmlElement]
    public string BidUpDownReq
    {
      get; set;
    }
  }


  /// <summary>
  /// Holds award and quote file information, both totals, and the lots. The Write flags are not
  /// written themselves; through the ShouldSerialize methods they decide which of these elements
  /// appear. FileInformationAward has no such method and is always written.
  /// </summary>
  public class tGaebData
  {
    public tGaebFileInformation FileInformationAward
    {
      get; set;
    }

    public tGaebFileInformation FileInformationQuote
    {
      get; set;
    }

    [XmlElement]
    public tGaebTotals TotalsRead
    {
      get; set;
    }

    [XmlElement]
    public tGaebTotals TotalsCalculated
    {
      get; set;
    }

    public tGaebLot[] Lots
    {
      get; set;
    }

    public tGaebLotGroup[] LotGroups
    {
      get; set;
    }

    [XmlIgnore]
    public bool Write84Data { get; set; }
    [XmlIgnore]
    public bool Write86Data  { get; set; }
    [XmlIgnore]
    public bool Write82Data { get; set; }

    /// <summary>
    /// Starts with 84 data on, so a fresh object writes every element. Read totals are flagged as
    /// read and calculated totals as calculated.
    /// </summary>
    public tGaebData()
    {
      FileInformationAward = new tGaebFileInformation();
      FileInformationQuote = new tGaebFileInformation();
      TotalsRead = new tGaebTotals();
      TotalsRead.ReadNotCalculated = true;
      TotalsCalculated = new tGaebTotals();
      TotalsCalculated.ReadNotCalculated = false;
      Lots = null;
      LotGroups = null;
      Write84Data = true;
      Write86Data = false;
      Write82Data = false;
    }

    /// <summary>
    /// Copies one level deep: file information, totals and arrays are shared with src, so changing
    /// them through either object changes both.
    /// </summary>
    public tGaebData(tGaebData src)
    {
      FileInformationAward = src.FileInformationAward;
      FileInformationQuote = src.FileInformationQuote;
      TotalsRead = src.TotalsRead;
      TotalsCalculated = src.TotalsCalculated;
      Lots = src.Lots;
      LotGroups = src.LotGroups;
      Write84Data = src.Write84Data;
      Write86Data = src.Write86Data;
      Write82Data = src.Write82Data;
    }

    /// <summary>
    /// Takes over the quote file information and both totals by reference. Award information, lots
    /// and flags stay as they were.
    /// </summary>
    public void AddQuoteStats(tGaebData src)
    {
      FileInformationQuote = src.FileInformationQuote;
      TotalsRead = src.TotalsRead;
      TotalsCalculated = src.TotalsCalculated;
    }

    /// <summary>
    /// Quote information, calculated totals, lots and lot groups need 84 or 86 data. Read totals
    /// are written for 82 data as well.
    /// </summary>
    public bool ShouldSerializeFileInformationQuote()
    {
      return ((Write84Data == true) || (Write86Data == true));
    }
    public bool ShouldSerializeTotalsRead()
    {
      return ((Write84Data == true) ||
              (Write86Data == true) ||
              (Write82Data == true));
    }
    public bool ShouldSerializeTotalsCalculated()
    {
      return ((Write84Data == true) || (Write86Data == true));
    }
    public bool ShouldSerializeLots()
    {
      return ((Write84Data == true) || (Write86Data == true));
    }
    public bool ShouldSerializeLotGroups()
    {
      return ((Write84Data == true) || (Write86Data == true));
    }
  }

  public class tGaebLoadStatisticsInfo
  {                                    
    [XmlElement]
    public string Version                 
    {                                     
      get;set;                            
    }                                     
                                          
    /// <summary>
    /// Private, so the serializer never sees it; the Date and Time properties are its only XML
    /// form.
    /// </summary>
    [XmlIgnore]
    private DateTime CreationDateTime
    { get; set; }

    /// <summary>
    /// The setter parses with the current culture, and a text without a time gives midnight. Time
    /// therefore has to be applied after Date.
    /// </summary>
    [XmlElement(ElementName="Date")]
    public string DateString
    {
      // Date and time are stored in one DateTime and written as two elements. The Time setter
      // keeps the date part already set and replaces only the time of day.
      get
      {
        return (CreationDateTime.ToString("yyyy-MM-dd"));
      }
      set
      {
        CreationDateTime = DateTime.Parse(value);
      }
    }

    /// <summary>
    /// HH is the 24-hour clock, so half past two in the afternoon is written as 14:30:00.
    /// </summary>
    [XmlElement(ElementName = "Time")]
    public string TimeString
    {
      get
      {
        return (CreationDateTime.ToString("HH:mm:ss"));
      }
      set
      {
        CreationDateTime = CreationDateTime.Date + DateTime.Parse(value).TimeOfDay;
      }
    }

    [XmlElement]
    public string ProgName
    {
      get; set;
    }

    [XmlElement]
    public string Licensee
    {
      get; set;
    }

    [XmlElement]
    public string ProtocolVariant
    {
      get; set;
    }

    /// <summary>
    /// Stamps the local creation time and reads the program name from ParserGlobals.Instance.
    /// </summary>
    public tGaebLoadStatisticsInfo()
    {
      Version = "1.0";
      CreationDateTime = DateTime.Now;
      ProgName = ParserGlobals.Instance.ProgName;
      Licensee = null;
      ProtocolVariant = null;
    }

    /// <summary>
    /// Copies every field, including the private timestamp, which is readable here because it is
    /// the same class.
    /// </summary>
    public tGaebLoadStatisticsInfo(tGaebLoadStatisticsInfo src)
    {
      Version = src.Version;
      CreationDateTime = src.CreationDateTime;
      ProgName = src.ProgName;
      Licensee = src.Licensee;
      ProtocolVariant = src.ProtocolVariant;
    }

  }

  [XmlRoot("GaebLoadStatistics", IsNullable = false)]
  public class tGaebLoadStatistics
  {

    [XmlIgnore]
    public static readonly string AssemblyPath =
      Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

    /// <summary>
    /// Built from the programdata environment variable plus fixed subfolders and a trailing
    /// separator. If the variable is unset, the null counts as empty and the path starts with the
    /// separator.
    /// </summary>
    [XmlIgnore]
    public static readonly string CommonAppDataPath =
      Environment.GetEnvironmentVariable("programdata") + Path.DirectorySeparatorChar +
      "wingaeb" + Path.DirectorySeparatorChar +
      "wingaeb xml" + Path.DirectorySeparatorChar;

    [XmlIgnore]
    public static readonly string StylesheetPath =
      Path.Combine(CommonAppDataPath, "GaebLoadStatistics.xslt");
    [XmlIgnore]
    public static readonly string LogoPath =
      Path.Combine(CommonAppDataPath, "GaebLoadStatisticsLogo.png");
    [XmlIgnore]
    public static readonly string MinusPath =
      Path.Combine(CommonAppDataPath, "minus.png");
    [XmlIgnore]
    public static readonly string PlusPath =
      Path.Combine(CommonAppDataPath, "plus.png");

    /// <summary>
    /// These files sit beside the assembly, and WriteHtmlFile tries them before the program data
    /// copies.
    /// </summary>
    [XmlIgnore]
    public static readonly string PrecheckStylesheetPath =
      Path.Combine(AssemblyPath, "GaebLoadStatistics.xslt");
    [XmlIgnore]
    public static readonly string PrecheckLogoPath =
      Path.Combine(AssemblyPath, "GaebLoadStatisticsLogo.png");
    [XmlIgnore]
    public static readonly string PrecheckMinusPath =
      Path.Combine(AssemblyPath, "minus.png");
    [XmlIgnore]
    public static readonly string PrecheckPlusPath =
      Path.Combine(AssemblyPath, "plus.png");
    [XmlIgnore]
    public static readonly string HtmlExtension = ".html";

    [XmlElement]
    public tGaebLoadStatisticsInfo GaebLoadStatisticsInfo
    {
      get; set;
    }

    [XmlElement]
    public tGaebData GaebData
    {
      get; set;
    }


    [XmlElement]
    public tGaebStatistics Statistics
    {
      get; set;
    }

    [XmlElement]
    public tMessages Messages
    {
      get; set;
    }

    /// <summary>
    /// Shortcuts to the award and quote lists inside Messages. They are not written themselves,
    /// since Messages already carries them.
    /// </summary>
    [XmlIgnore]
    public tGaebMessages MessagesAward
    {
      get
      {
        return Messages.MessagesAward;
      }
    }

    [XmlIgnore]
    public tGaebMessages MessagesQuote
    {
      get
      {
        return Messages.MessagesQuote;
      }
    }

    /// <summary>
    /// Sets both backing fields directly, so the setters' propagation is skipped and the parts keep
    /// their own starting values.
    /// </summary>
    public tGaebLoadStatistics()
    {
      GaebLoadStatisticsInfo = new tGaebLoadStatisticsInfo();
      GaebData = new tGaebData();
      Statistics = new tGaebStatistics();
      Messages = new tMessages();
      _writePlusStatistics = true;
      _write84Data = true;
    }

    /// <summary>
    /// The backing flags start false here. Assigning WritePlusStatistics and Write84Data therefore
    /// passes a true value on to the parts, while a false value changes nothing and leaves the
    /// parts as their copy constructors made them.
    /// </summary>
    public tGaebLoadStatistics(tGaebLoadStatistics src)
    {
      GaebLoadStatisticsInfo = new tGaebLoadStatisticsInfo(src.GaebLoadStatisticsInfo);
      GaebData = new tGaebData(src.GaebData);
      Statistics = new tGaebStatistics(src.Statistics);
      Messages = new tMessages(src.Messages);
      WritePlusStatistics = src.WritePlusStatistics;
      Write84Data = src.Write84Data;
    }

    /// <summary>
    /// Copies only the quote side of each part from src; award data is left untouched.
    /// </summary>
    public void AddQuoteStats( tGaebLoadStatistics src)
    {
      GaebData.AddQuoteStats(src.GaebData);
      Statistics.AddQuoteStats(src.Statistics);
      Messages.AddQuoteStats(src.Messages);
    }

    public void ClearQuoteStats()
    {
      Messages.ClearQuoteStats();
    }

    public void SetFileNameQuote( string fileName)
    {
      GaebData.FileInformationQuote.FileName = fileName;
    }

    public virtual string Serialize()
    {
      try
      {
        string quotedHTMLpath = StylesheetPath.Replace('\\', '/');
        string stylesheetParam = String.Format("type=\"text/xsl\" href=\"file:///{0}\"", quotedHTMLpath);

        XmlSerializer loadStatisticsSerializer = new XmlSerializer(typeof(tGaebLoadStatistics));
        MemoryStream memoryStream = new MemoryStream();
        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
        {
          Indent = true,
          IndentChars = "  ",
          NewLineChars = "\r\n",
          NewLineHandling = NewLineHandling.Replace
        };

        using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
        {
          string processingInstruction = String.Format("{0} {1}", "xml-stylesheet", stylesheetParam);
          xmlWriter.WriteComment(processingInstruction); 

          loadStatisticsSerializer.Serialize(xmlWriter, this);
        }

        // Disposing the writer flushed it into the stream, so reading from the start now gets the
        // whole document.
        memoryStream.Seek(0, SeekOrigin.Begin);
        var reader = new StreamReader(memoryStream);
        return reader.ReadToEnd();
      }
      catch(Exception ex)
      {
        ParserGlobals.Instance.FileLog.LogException(LogLevel.Error,
          "GaebLoadStatistics::Serialize()",
          ex);
      }
      return "";
    }

    /// <summary>
    /// Transforms with the first stylesheet found, the one beside the assembly first, and returns
    /// true. Returns false when neither exists, without writing HTML. Exceptions from loading or
    /// transforming reach the caller.
    /// </summary>
    public static bool WriteHtmlFile( string xmlPath, string htmlPath)
    {
      if (File.Exists(PrecheckStylesheetPath) == true)
      {
        XslCompiledTransform xsltTransformer = new XslCompiledTransform();
        xsltTransformer.Load(PrecheckStylesheetPath);
        xsltTransformer.Transform(xmlPath, htmlPath);
        return true;
      }

      if (File.Exists(StylesheetPath) == true)
      {
        XslCompiledTransform xsltTransformer = new XslCompiledTransform();
        xsltTransformer.Load(StylesheetPath);
        xsltTransformer.Transform(xmlPath, htmlPath);
        return true;
      }

      return false;
    }


    /// <summary>
    /// Switching the flag off leaves Statistics out of the XML. The value is passed on to Messages
    /// only when it actually changes.
    /// </summary>
    private bool _writePlusStatistics;
    [XmlIgnore]
    public bool WritePlusStatistics
    {
      get
      {
        return _writePlusStatistics;
      }
      set
      {
        if (value != _writePlusStatistics)
        {
          _writePlusStatistics = value;
          Messages.WritePlusStatistics = value;
        }
      }
    }

    public bool ShouldSerializeStatistics()
    {
      return WritePlusStatistics;
    }

    /// <summary>
    /// A change is passed to GaebData, Messages and Statistics so all parts agree on whether 84
    /// data is written.
    /// </summary>
    private bool _write84Data;
    [XmlIgnore]
    public bool Write84Data
    {
      get
      {
        return _write84Data;
      }
      set
      {
        if (value != _write84Data)
        {
          _write84Data = value;
          GaebData.Write84Data = value;
          Messages.Write84Data = value;
          Statistics.Write84Data = value;
        }
      }
    }

    /// <summary>
    /// There is no own field: the 86 and 82 flags live only in GaebData.
    /// </summary>
    [XmlIgnore]
    public bool Write86Data
    {
      get
      {
        return GaebData.Write86Data;
      }
      set
      {
        GaebData.Write86Data = value;
      }
    }

    [XmlIgnore]
    public bool Write82Data
    {
      get
      {
        return GaebData.Write82Data;
      }
      set
      {
        GaebData.Write82Data = value;
      }
    }

    /// <summary>
    /// Copies the current error, warning and info message counts into the award and quote counters.
    /// The counts are a snapshot, so this belongs after all messages have been added.
    /// </summary>
    public void FillStatisticCounters()
    {
      Statistics.SetCounterAward(CounterTypeEnum.Errors,
                             Messages.MessagesAward.Errors.Count);
      Statistics.SetCounterAward(CounterTypeEnum.Warnings,
                                 Messages.MessagesAward.Warnings.Count);
      Statistics.SetCounterAward(CounterTypeEnum.InfoMessages,
                                 Messages.MessagesAward.Information.Count);

      Statistics.SetCounterQuote(CounterTypeEnum.Errors,
                                 Messages.MessagesQuote.Errors.Count);
      Statistics.SetCounterQuote(CounterTypeEnum.Warnings,
                                 Messages.MessagesQuote.Warnings.Count);
      Statistics.SetCounterQuote(CounterTypeEnum.InfoMessages,
                                 Messages.MessagesQuote.Information.Count);
    }


  }

  /// <summary>
  /// A text with an optional extra string; AddFatalError stores its link in Metadata.
  /// </summary>
  public class StringWithMetadata
  {
    public string Value
    { get; set; }

    public string Metadata
    { get; set; }

    public StringWithMetadata()
    {
      Value = string.Empty;
      Metadata = null;
    }

    public StringWithMetadata(string value, string metadata = null)
    {
      Value = value;
      Metadata = metadata;
    }
  }
}
