/*
 * Declares the interfaces through which other code imports Excel and DA90 lines, fills tree nodes
 * and markup lists, and adds formula rows. It also declares enums that XmlSerializer reads and
 * writes as XML text. An enum member maps to its own name unless an XmlEnum attribute gives
 * another string, so renaming a member or editing such a string changes what is accepted on input
 * and produced on output. Types marked EditorBrowsable(Never) are only hidden from IntelliSense in
 * other projects; they stay public and usable.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using FenveLin;
using FenveLin.Import;
using FenveLin.LoadStatistics;

namespace GaebXmlData {
  /// <summary>
  /// ImportExcelLine returns an ImportedDetail bit set, so a single call can report several flags
  /// together.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ILineImporter {
    ImportedDetail ImportExcelLine(ExcelImportLine line, bool DA86OpenForEditing);
    bool ImportDA90Line(DA90ImportLine line, LoadStatistics loadStatistics);
  };

  /// <summary>
  /// Each named value is one bit (1, 2, 4, 8, 16, 32), though PriceNotNull = 8 is written after
  /// PricePart = 16. Combine values with |, for example Quantity | PriceNotNull = 9, and test them
  /// with &amp;. HasFlag(None) is always true, so compare with None directly.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [FlagsAttribute]
  public enum ImportedDetail { None= 0, Quantity = 1, PriceEmpty = 2, PriceNull = 4, PricePart = 16, PriceNotNull = 8, Discount = 32 };

  /// <summary>
  /// Interface used for Tree construction of NodeContent.html
  /// </summary>
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public interface IXml2Tree { 
    void UpdateTree(DataClass treeNode, InfoClass parentInfo);
  };
  /// <summary>
  /// This one includes support for messages about extra elements in Trailer
  /// </summary>
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public interface IXml2TreeEx {
    void UpdateTree(DataClass treeNode, InfoClass parentInfo, bool bTrailerExtra, bool bMarkHeader);
    void UpdateTreeTrailer(DataClass treeNode, InfoClass parentInfo);
    bool HasTrailer();
  };

  /// <summary>
  /// containers get a container for embedded markup. This interface is used for filling it
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IXml2Markup {
    List<FenveLin.MarkupElement> MarkupElements(InfoClass parentInfo);
  }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IAddFormulaRow {
      FenveLin.Tools.FormulaEditorLine AddFormulaRow(string content);
    }

  /// <summary>
  /// Identifiers cannot start with a digit, so the members are named ItemNN and XmlEnum holds the
  /// real text. XmlSerializer throws InvalidOperationException on text that is not listed, such as
  /// 83z in lower case.
  /// </summary>
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public enum tgAwardDP {
    [System.Xml.Serialization.XmlEnumAttribute("31")]
    Item31,
    
    [System.Xml.Serialization.XmlEnumAttribute("80")]
    Item80,
    
    [System.Xml.Serialization.XmlEnumAttribute("81")]
    Item81,
    
    [System.Xml.Serialization.XmlEnumAttribute("82")]
    Item82,
    
    [System.Xml.Serialization.XmlEnumAttribute("83")]
    Item83,
    
    [System.Xml.Serialization.XmlEnumAttribute("83Z")]
    Item83Z,
    
    [System.Xml.Serialization.XmlEnumAttribute("84")]
    Item84,
    
    [System.Xml.Serialization.XmlEnumAttribute("84Z")]
    Item84Z,
    
    [System.Xml.Serialization.XmlEnumAttribute("85")]
    Item85,
    
    [System.Xml.Serialization.XmlEnumAttribute("86")]
    Item86,
    
    [System.Xml.Serialization.XmlEnumAttribute("86Z")]
    Item86Z,
    
    [System.Xml.Serialization.XmlEnumAttribute("86ZE")]
    Item86ZE,
    
    [System.Xml.Serialization.XmlEnumAttribute("86ZR")]
    Item86ZR,
    
    [System.Xml.Serialization.XmlEnumAttribute("88")]
    Item88,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  public enum tgAwardInfoCat {

    OpenProc,
    
    ClosedProc,
    
    NegProc,
    
    OpenCall,
    
    SelectCall,
    
    NegCont,
    
    IntNATO,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAttValign {
    
    bottom,
    
    middle,
    
    top,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAttFrame {

    box,
    
    hsides,
    
    /// <summary>
    /// The @ prefix lets the keyword void serve as a member name; its XML text is void.
    /// </summary>
    @void,
    
    vsides,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAttAlignTable {

    left,
    
    center,
    
    right,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAttOrg {

    TAB,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAttAlign {

    left,
    
    center,
    
    right,
    
    justify,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAlterBidStatus {
    
    Identical,
    
    /// <summary>
    /// N/A contains a slash, which an identifier cannot hold, so the member is NA and XmlEnum maps
    /// it back.
    /// </summary>
    [System.Xml.Serialization.XmlEnumAttribute("N/A")]
    NA,
    
    Modified,
    
    New,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum tgAccepted {

    AltAccept,

    BasReject,
  }
  
  /// <summary>
  /// IncludeInSchema=false keeps this enum out of exported schemas. Itemlist and ItemList are
  /// separate members because XML names are case-sensitive.
  /// </summary>
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemsChoiceType5 {

    BoQCtgy,
    
    Itemlist,
    
    ItemList,
    
    PerfDescr,
    
    Remark,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
  [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
  public enum ItemsChoiceType4 {

    /// <summary>
    /// The ##any: value stands for an element of any name in any namespace, as opposed to the named
    /// members below.
    /// </summary>
    [System.Xml.Serialization.XmlEnumAttribute("##any:")]
    Item,
    
    KeyName,
    
    KeyValue,
    
    MgmtData,
    
    PGPData,
    
    RetrievalMethod,
    
    SPKIData,
    
    X509Data,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
  [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
  public enum ItemsChoiceType3 {

    [System.Xml.Serialization.XmlEnumAttribute("##any:")]
    Item,
    
    PGPKeyID,
    
    PGPKeyPacket,
  }
  
  [global::System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4016")]
  [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2000/09/xmldsig#", IncludeInSchema=false)]
  public enum ItemsChoiceType2 {

    [System.Xml.Serialization.XmlEnumAttribute("##any:")]
    Item,
    
    X509CRL,
    
    X509Certificate,
    
    X509IssuerSerial,
    
    X509SKI,
    
    X509SubjectName,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemsChoiceType1 {

    DiscountAmt,
    
    DiscountPcnt,
    
    TotAfterDisc,
    
    TotalLSUM,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemsChoiceType {

    Image,
    
    br,
    
    div,
    
    ol,
    
    p,
    
    page,
    
    span,
    
    table,
    
    ul,
    
    TextComplement,
  }
  
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemChoiceType {

    RefPerfNo,
    
    RefRNo,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum Item1ChoiceType {

    BillQty,
    
    PredQty,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemChoiceType3 {
    
    RefPerfNo,
    
    RefRNo,
  }
  
  /// <summary>
  /// Unlike the neighbouring choice enums, this one lacks IncludeInSchema=false, so it appears in
  /// exported schemas.
  /// </summary>
  [global::System.Xml.Serialization.XmlTypeAttribute()]
  public enum ItemChoiceType2 {
    
    QtySpec,
    
    QtyTBD,
  }
  
  [global::System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
  public enum ItemChoiceType1 {
    
    Qty,
    
    QtyPcnt,
  }
}
