namespace GaebXmlData {
    using System.Xml.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;
    using System.ComponentModel;
    using FenveLin;
    using FenveLin.Tools;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgCashDiscDays {
        
        private tgCashDiscDaysTypeOfDays typeOfDaysField;
        
        private bool typeOfDaysFieldSpecified;
        
        private string daysField;

        public tgCashDiscDays() {
            this.typeOfDaysField = tgCashDiscDaysTypeOfDays.calendardays;
            this.typeOfDaysFieldSpecified = false;
            this.daysField = null;
        }

        public tgCashDiscDays(tgCashDiscDays src) {
            this.typeOfDaysField = src.typeOfDaysField;
            this.typeOfDaysFieldSpecified = src.typeOfDaysFieldSpecified;
            if(src.daysField != null) {
                this.daysField = src.daysField;
            } else {
                this.daysField = null;
            }
        }

        public bool IsEmpty() {
            return (null == this.daysField && !this.typeOfDaysFieldSpecified);
        }

        public void SetDays(string value) {
            try {
                if(value == "" || value == " " || value == "n.a.") {
                    daysField = null;
                } else {
                    uint days = 0;
                    if(UInt32.TryParse(value, out days)) {
                        daysField = string.Format("{0:D}", days);
                    } else {
                        daysField = null;
                    }
                }
            } catch(System.Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(LogLevel.Error, $"{nameof(tgCashDiscDays)}::{nameof(SetDays)}()", ex);
            }
        }

        public decimal? GetDays() {
            decimal? retVal = null;
            if(daysField == null || daysField == "" || daysField == " " || daysField == "n.a.") {
                retVal = null;
            } else {
                decimal days = 0;
                if(decimal.TryParse(daysField, out days)) {
                    retVal = days;
                } else {
                    retVal = null;
                }
            }
            return retVal;
        }

        public List<MarkupElement> MarkupElements(InfoClass parentInfo, string fontFamily) {
            List<MarkupElement> markups = new List<MarkupElement>();

            BidirectionalMarkupElement days = EditableMarkupElement.NumberSpan(
                "{0:0}",
                (GetDays() != null) ? new DecimalEx(GetDays().Value) : new DecimalEx(DecimalEx.SpecialType.Null),
                NumberFormatType.eUInteger,
                SetDays,
                null,
                GaebInputFieldType.CashDiscount
                );

            if(GetDays() != null) {
                days.OwnContentIsValid = true;
            }

            markups.Add(days);

            MarkupElement daysValue = null;
            if(TypeOfDaysSpecified) {
                switch(TypeOfDays) {
                    case tgCashDiscDaysTypeOfDays.calendardays:
                        daysValue = MarkupElement.Span(" Kalendertage ");
                        break;
                    case tgCashDiscDaysTypeOfDays.weekdays:
                        daysValue = MarkupElement.Span(" Wochentage ");
                        break;
                    case tgCashDiscDaysTypeOfDays.workdays:
                        daysValue = MarkupElement.Span(" Werktage ");
                        break;
                    default:
                        daysValue = MarkupElement.Span(" Tage ");
                        break;
                }
            } else {
                daysValue = MarkupElement.Span(" Tage ");
            }
            daysValue.Style = fontFamily;
            markups.Add(daysValue);
            return markups;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public tgCashDiscDaysTypeOfDays TypeOfDays {
            get {
                return this.typeOfDaysField;
            }
            set {
                this.typeOfDaysField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TypeOfDaysSpecified {
            get {
                return this.typeOfDaysFieldSpecified;
            }
            set {
                this.typeOfDaysFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "positiveInteger")]
        public string Days {
            get {
                return this.daysField;
            }
            set {
                this.daysField = value;
            }
        }
    }
}
