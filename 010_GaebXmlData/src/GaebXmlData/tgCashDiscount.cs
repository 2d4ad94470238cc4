namespace GaebXmlData {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.Xml;
    using System.ComponentModel;
    using System.Globalization;
    using System.Collections.Generic;
    using FenveLin;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute()]
    public class tgCashDiscount {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public enum DiscountType {
            discount,
            net
        }
        private System.DateTime cashDiscDateField;
        private bool cashDiscDateFieldSpecified;
        private tgCashDiscountCashDiscDays cashDiscDaysField;
        private decimal discountPcntField;
        private bool discountPcntFieldSpecified;

        public tgCashDiscount() {
            this.cashDiscDateField = System.DateTime.MinValue;
            this.cashDiscDateFieldSpecified = false;
            this.cashDiscDaysField = null;
            this.discountPcntField = 0;
            this.discountPcntFieldSpecified = false;
        }

        public tgCashDiscount(DiscountType whatType) {
            switch(whatType) {
                case DiscountType.discount:
                case DiscountType.net:
                this.cashDiscDateField = System.DateTime.MinValue;
                this.cashDiscDateFieldSpecified = false;
                this.cashDiscDaysField = new tgCashDiscountCashDiscDays();
                this.discountPcntField = 0;
                this.discountPcntFieldSpecified = false;
                    break;
                default:
                this.cashDiscDateField = System.DateTime.MinValue;
                this.cashDiscDateFieldSpecified = false;
                this.cashDiscDaysField = null;
                this.discountPcntField = 0;
                this.discountPcntFieldSpecified = false;
                    break;
            }
        }
        public tgCashDiscount(tgCashDiscount src) {
            if(src.cashDiscDateFieldSpecified) {
                this.cashDiscDateField = src.cashDiscDateField;
                this.cashDiscDateFieldSpecified = true;
            } else {
                this.cashDiscDateField = System.DateTime.MinValue;
                this.cashDiscDateFieldSpecified = false;
            }
            if(src.cashDiscDaysField != null) {
                this.cashDiscDaysField = new tgCashDiscountCashDiscDays(src.cashDiscDaysField);
            } else {
                this.cashDiscDaysField = null;

            }
            if(src.discountPcntFieldSpecified) {
                this.discountPcntField = src.discountPcntField;
                this.discountPcntFieldSpecified = true;
            } else {
                this.discountPcntField = 0;
                this.discountPcntFieldSpecified = false;
            }
        }

        public List<MarkupElement> MarkupElements(bool bNoSkonto, InfoClass parentInfo, string fontFamily) {
            List<MarkupElement> markups = new List<MarkupElement>();
            bool discountRequired = true;
            if(bNoSkonto) {
                if(this.discountPcntFieldSpecified && (this.discountPcntField != (decimal)0)) {
                    discountRequired = true;
                } else {
                    discountRequired = false;
                }
            } else {
                discountRequired = true;
            }

            if(cashDiscDaysField != null) {
                markups.AddRange(cashDiscDaysField.MarkupElements(parentInfo, fontFamily));
            } else if(this.cashDiscDateFieldSpecified) {
                string text = string.Format("Bis zum {0:dd.MM.yyyy} ", cashDiscDateField);
                markups.Add(MarkupElement.Span(text, fontFamily));
            }
            if(discountRequired) {
                BidirectionalMarkupElement pct = EditableMarkupElement.NumberSpan(
                    "{0:#,##0.0}",
                    (DiscountPcntSpecified) ? new DecimalEx(DiscountPcnt) : new DecimalEx(DecimalEx.SpecialType.Null),
                    NumberFormatType.ePercentage,
                    SetDiscount,
                    null,
                    GaebInputFieldType.CashDiscount
                    );
                if(DiscountPcntSpecified) {
                    pct.OwnContentIsValid = true;
                }
                markups.Add(pct);
                markups.Add(MarkupElement.Span(" Skonto", fontFamily));
            } else {
                markups.Add(MarkupElement.Span("rein netto"));
            }
            return markups;
        }

        public bool IsEmpty() {
            return ((this.cashDiscDateFieldSpecified == false) && ((null == this.cashDiscDaysField) || this.cashDiscDaysField.IsEmpty()) && (this.discountPcntFieldSpecified == false));
        }

        public void SetDiscount(string value) {
            try {
                string work = value.Trim(new char[] { ' ', '%' });
                decimal pct = 0;
                if(work == "" || work == "n.a." || work == "---") {
                    discountPcntField = 0;
                    discountPcntFieldSpecified = false;
                } else if(decimal.TryParse(work, out pct)) {
                    discountPcntField = pct;
                    discountPcntFieldSpecified = true;
                } else {
                    discountPcntField = 0;
                    discountPcntFieldSpecified = false;
                }
            } catch(System.Exception ex) {
                ParserGlobals.Instance.FileLog.LogException(FenveLin.Tools.LogLevel.Error, $"{nameof(tgCashDiscount)}::{nameof(SetDiscount)}()", ex);
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="normalizedString")]
        public string CashDiscDate {
            get {
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
                return this.cashDiscDateField.ToString("yyyy-MM-dd", culture);
            }
            set {
                if(System.DateTime.TryParse(value, out cashDiscDateField)) {
                    cashDiscDateFieldSpecified = true;
                } else {
                    cashDiscDateField = System.DateTime.MinValue;
                    cashDiscDateFieldSpecified = false;
                }
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CashDiscDateSpecified {
            get {
                return this.cashDiscDateFieldSpecified;
            }
            set {
                this.cashDiscDateFieldSpecified = value;
            }
        }

        /// <remarks/>
        public tgCashDiscountCashDiscDays CashDiscDays {
            get {
                return this.cashDiscDaysField;
            }
            set {
                this.cashDiscDaysField = value;
            }
        }

        /// <remarks/>
        public decimal DiscountPcnt {
            get {
                return this.discountPcntField;
            }
            set {
                this.discountPcntField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscountPcntSpecified {
            get {
                return this.discountPcntFieldSpecified;
            }
            set {
                this.discountPcntFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3761.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class tgCashDiscountCashDiscDays : tgCashDiscDays {

        public tgCashDiscountCashDiscDays() {
        }

        /// <summary>
        /// Kopier-Konstruktor
        /// </summary>
        /// <param name="src"></param>
        public tgCashDiscountCashDiscDays(tgCashDiscountCashDiscDays src) : base(src) { }
    }
}
