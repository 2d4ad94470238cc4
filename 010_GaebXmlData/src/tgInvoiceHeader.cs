using System;
using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class tgInvoiceHeader {
    
    private string invoiceNoField;
    
    private System.DateTime invoiceDateField;
    
    private bool invoiceDateFieldSpecified;
    
    private string sequentialNoField;
    
    private tgInvoiceHeaderInvoiceType invoiceTypeField;
    
    private bool invoiceTypeFieldSpecified;
    
    private tgInvoiceHeaderSettlementType settlementTypeField;
    
    private bool settlementTypeFieldSpecified;
    
    private System.DateTime serviceProvisionStartDateField;
    
    private bool serviceProvisionStartDateFieldSpecified;
    
    private System.DateTime serviceProvisionEndDateField;

    private bool serviceProvisionEndDateFieldSpecified;

    /// <remarks/>
    public void SetInvoiceNo(string value) {
        this.InvoiceNo = value;
    }

    /// <remarks/>
    public void SetInvoiceDate(string value) {
        System.DateTime dateResult;
        if(System.DateTime.TryParse(value, out dateResult)) {
            this.InvoiceDate = dateResult;
            this.InvoiceDateSpecified = true;
        }

    }

    /// <remarks/>
    public static tgInvoiceHeaderInvoiceType StringToInvoiceType(string value) {
        tgInvoiceHeaderInvoiceType enumerationValue = tgInvoiceHeaderInvoiceType.deduction;
        switch (value) {
            case "Abschlag":
                enumerationValue = tgInvoiceHeaderInvoiceType.deduction;
                break;
            case "Schluss":
                enumerationValue = tgInvoiceHeaderInvoiceType.finalaccount;
                break;
            case "Teilschluss":
                enumerationValue = tgInvoiceHeaderInvoiceType.partfinalaccount;
                break;
            case "Vorauszahlung":
                enumerationValue = tgInvoiceHeaderInvoiceType.advancepayment;
                break;
            case "Einzelrechnung":
                enumerationValue = tgInvoiceHeaderInvoiceType.singleinvoice;
                break;
            case "Entwurf Prüfrechnung":
                enumerationValue = tgInvoiceHeaderInvoiceType.proformainvoice;
                break;
            case "Geprüfte Rechnung von AG an AN":
                enumerationValue = tgInvoiceHeaderInvoiceType.reviewedinvoice;
                break;
        }
        return enumerationValue;
    }

    /// <remarks/>
    public static string InvoiceTypeToString(tgInvoiceHeaderInvoiceType value) {
        string stringValue = "";
        switch (value) {
            case tgInvoiceHeaderInvoiceType.deduction:
                stringValue = "Abschlag";
                break;
            case tgInvoiceHeaderInvoiceType.finalaccount:
                stringValue = "Schluss";
                break;
            case tgInvoiceHeaderInvoiceType.partfinalaccount:
                stringValue = "Teilschluss";
                break;
            case tgInvoiceHeaderInvoiceType.advancepayment:
                stringValue = "Vorauszahlung";
                break;
            case tgInvoiceHeaderInvoiceType.singleinvoice:
                stringValue = "Einzelrechnung";
                break;
            case tgInvoiceHeaderInvoiceType.proformainvoice:
                stringValue = "Entwurf Prüfrechnung";
                break;
            case tgInvoiceHeaderInvoiceType.reviewedinvoice:
                stringValue = "Geprüfte Rechnung von AG an AN";
                break;
        }
        return stringValue;
    }

    /// <remarks/>
    public void SetInvoiceType(string value) {
        tgInvoiceHeaderInvoiceType enumerationValue = tgInvoiceHeaderInvoiceType.deduction;
        switch (value) {
            case "Abschlag":
                enumerationValue = tgInvoiceHeaderInvoiceType.deduction;
                break;
            case "Schluss":
                enumerationValue = tgInvoiceHeaderInvoiceType.finalaccount;
                break;
            case "Teilschluss":
                enumerationValue = tgInvoiceHeaderInvoiceType.partfinalaccount;
                break;
            case "Vorauszahlung":
                enumerationValue = tgInvoiceHeaderInvoiceType.advancepayment;
                break;
            case "Einzelrechnung":
                enumerationValue = tgInvoiceHeaderInvoiceType.singleinvoice;
                break;
            case "Entwurf Prüfrechnung":
                enumerationValue = tgInvoiceHeaderInvoiceType.proformainvoice;
                break;
            case "Geprüfte Rechnung von AG an AN":
                enumerationValue = tgInvoiceHeaderInvoiceType.reviewedinvoice;
                break;
        }
        this.InvoiceType = enumerationValue;
        this.InvoiceTypeSpecified = true;
    }

    /// <remarks/>
    public static tgInvoiceHeaderSettlementType StringToSettlementType(string value) {
        tgInvoiceHeaderSettlementType enumerationValue = tgInvoiceHeaderSettlementType.accumulated;
        switch (value) {
            case "kumuliert":
                enumerationValue = tgInvoiceHeaderSettlementType.accumulated;
                break;
            case "einzel":
                enumerationValue = tgInvoiceHeaderSettlementType.periodic;
                break;
        }
        return enumerationValue;
    }

    /// <remarks/>
    public static string SettlementTypeToString(tgInvoiceHeaderSettlementType value) {
        string stringValue = "";
        switch (value) {
            case tgInvoiceHeaderSettlementType.accumulated:
                stringValue = "kumuliert";
                break;
            case tgInvoiceHeaderSettlementType.periodic:
                stringValue = "einzel";
                break;
        }
        return stringValue;
    }

    /// <remarks/>
    public void SetSettlementType(string value) {
        tgInvoiceHeaderSettlementType enumerationValue = tgInvoiceHeaderSettlementType.accumulated;
        switch (value) {
            case "kumuliert":
                enumerationValue = tgInvoiceHeaderSettlementType.accumulated;
                break;
            case "einzel":
                enumerationValue = tgInvoiceHeaderSettlementType.periodic;
                break;
        }
        this.SettlementType = enumerationValue;
        this.SettlementTypeSpecified = true;
    }

    /// <remarks/>
    public void SetSequentialNo(string value) {
        this.SequentialNo = value;
    }

    /// <remarks/>
    public string InvoiceNo {
        get {
            return this.invoiceNoField;
        }
        set {
            this.invoiceNoField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
    public System.DateTime InvoiceDate {
        get {
            return this.invoiceDateField;
        }
        set {
            this.invoiceDateField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool InvoiceDateSpecified {
        get {
            return this.invoiceDateFieldSpecified;
        }
        set {
            this.invoiceDateFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public tgInvoiceHeaderInvoiceType InvoiceType {
        get {
            return this.invoiceTypeField;
        }
        set {
            this.invoiceTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool InvoiceTypeSpecified {
        get {
            return this.invoiceTypeFieldSpecified;
        }
        set {
            this.invoiceTypeFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public tgInvoiceHeaderSettlementType SettlementType {
        get {
            return this.settlementTypeField;
        }
        set {
            this.settlementTypeField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool SettlementTypeSpecified {
        get {
            return this.settlementTypeFieldSpecified;
        }
        set {
            this.settlementTypeFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public string SequentialNo {
        get {
            return this.sequentialNoField;
        }
        set {
            this.sequentialNoField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
    public System.DateTime ServiceProvisionStartDate {
        get {
            return this.serviceProvisionStartDateField;
        }
        set {
            this.serviceProvisionStartDateField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ServiceProvisionStartDateSpecified {
        get {
            return this.serviceProvisionStartDateFieldSpecified;
        }
        set {
            this.serviceProvisionStartDateFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
    public System.DateTime ServiceProvisionEndDate {
        get {
            return this.serviceProvisionEndDateField;
        }
        set {
            this.serviceProvisionEndDateField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool ServiceProvisionEndDateSpecified {
        get {
            return this.serviceProvisionEndDateFieldSpecified;
        }
        set {
            this.serviceProvisionEndDateFieldSpecified = value;
        }
    }
}
