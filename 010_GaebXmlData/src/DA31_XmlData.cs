  /// <summary>
  /// Enums that XmlSerializer uses for an invoice header's invoice type and settlement type.
  /// AnonymousType=true marks each one as an inline schema type rather than a named one.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [global::System.SerializableAttribute()]
  [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.melrelin.de/DA31/3.2")]
  public enum tgInvoiceHeaderInvoiceType {
    
    deduction,
    
    /// <summary>
    /// XmlEnum supplies the spaced text that an identifier cannot hold, so finalaccount is read and
    /// written as final account. deduction has no XmlEnum and uses its own name.
    /// </summary>
    [System.Xml.Serialization.XmlEnumAttribute("final account")]
    finalaccount,
    
    [System.Xml.Serialization.XmlEnumAttribute("part final account")]
    partfinalaccount,
    
    [System.Xml.Serialization.XmlEnumAttribute("advance payment")]
    advancepayment,
    
    [System.Xml.Serialization.XmlEnumAttribute("single invoice")]
    singleinvoice,
    
    [System.Xml.Serialization.XmlEnumAttribute("pro forma invoice")]
    proformainvoice,
    
    [System.Xml.Serialization.XmlEnumAttribute("reviewed invoice")]
    reviewedinvoice,
  }

  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
  [global::System.SerializableAttribute()]
  [global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.melrelin.de/DA31/3.2")]
  public enum tgInvoiceHeaderSettlementType {
    
    accumulated,
    
    periodic,
  }
