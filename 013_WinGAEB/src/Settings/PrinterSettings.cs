/*
 * Two serializable sets of print options, each able to take over another instance's values through
 * Apply. Apply compares the data-member properties one by one and copies each one that differs. It
 * then calls the SettingsChanged delegate once at the end, only when fireChangeEvent is true, at
 * least one value changed and a handler is attached. PrinterSettingsV12 covers a smaller set of
 * options with the same pattern.
 */
using System.Runtime.Serialization;

namespace WinGAEB.Settings
{
    [DataContractAttribute]
    public class PrinterSettingsV12
    {
        /// <summary>
        /// SettingsChanged is a public field without DataMember, so it is not serialized and is
        /// null after deserialization until a handler is assigned again.
        /// </summary>
        public delegate void SettingsChangedType();
        public SettingsChangedType SettingsChanged;
        /// <summary>
        /// Only members marked DataMember are written and read by the data contract serializer.
        /// </summary>
        [DataMemberAttribute]
        public int LVPart { get; set; }
        [DataMemberAttribute]
        public bool BlanketPrint { get; set; }
        [DataMemberAttribute]
        public bool PreliminaryRemarksBegin { get; set; }
        [DataMemberAttribute]
        public bool PreliminaryRemarksEnd { get; set; }
        [DataMemberAttribute]
        public bool SignatureLineEnd { get; set; }

        /// <summary>
        /// newSettings must not be null, or the first comparison throws. With fireChangeEvent false
        /// the values are still copied; only the notification is skipped.
        /// </summary>
        public void Apply(PrinterSettingsV12 newSettings, bool fireChangeEvent)
        {
            bool changed = false;

            if (this.LVPart != newSettings.LVPart)
            {
                this.LVPart = newSettings.LVPart;
                changed = true;
            }

            if (this.BlanketPrint != newSettings.BlanketPrint)
            {
                this.BlanketPrint = newSettings.BlanketPrint;
                changed = true;
            }

            if (this.PreliminaryRemarksBegin != newSettings.PreliminaryRemarksBegin)
            {
                this.PreliminaryRemarksBegin = newSettings.PreliminaryRemarksBegin;
                changed = true;
            }

            if (this.PreliminaryRemarksEnd != newSettings.PreliminaryRemarksEnd)
            {
                this.PreliminaryRemarksEnd = newSettings.PreliminaryRemarksEnd;
                changed = true;
            }

            if (this.SignatureLineEnd != newSettings.SignatureLineEnd)
            {
                this.SignatureLineEnd = newSettings.SignatureLineEnd;
                changed = true;
            }

            // Example: if only BlanketPrint differs, one assignment happens, changed is true and
            // the delegate runs once; if nothing differs, nothing runs.
            if (fireChangeEvent && changed && (this.SettingsChanged != null))
            {
                this.SettingsChanged();
            }
        }
    }

    [DataContractAttribute]
    public class PrinterSettings
    {
        /// <summary>
        /// A plain delegate field, so assigning to it replaces any earlier handler, while +=
        /// combines handlers.
        /// </summary>
        public delegate void SettingsChangedType();
        public SettingsChangedType SettingsChanged;

        [DataMemberAttribute]
        public int LVPart { get; set; }
        [DataMemberAttribute]
        public bool AdditionalTextsLVBeginning { get; set; }
        [DataMemberAttribute]
        public bool AdditionalTextsLVEnd { get; set; }
        [DataMemberAttribute]
        public bool LongText { get; set; }
        [DataMemberAttribute]
        public bool ShortTextMultiLine { get; set; }
        [DataMemberAttribute]
        public bool Price { get; set; }
        [DataMemberAttribute]
        public bool PriceParts { get; set; }
        [DataMemberAttribute]
        public bool PosType { get; set; }
        [DataMemberAttribute]
        public bool SubSet { get; set; }
        [DataMemberAttribute]
        public bool CatalogNo { get; set; }
        [DataMemberAttribute]
        public bool Discount { get; set; }
        [DataMemberAttribute]
        public bool Vat { get; set; }
        [DataMemberAttribute]
        public bool BidderComment { get; set; }
        /// <summary>
        /// Not a data member and not compared in Apply, so it is neither serialized nor taken over
        /// from newSettings; it keeps its own value.
        /// </summary>
        public bool BidderCommentAllowed { get; set; }
        [DataMemberAttribute]
        public bool BlankLine { get; set; }

        /// <summary>
        /// Compares each of the fourteen data-member properties and copies only the ones that
        /// differ, so unchanged values are never reassigned. A null newSettings throws at the first
        /// comparison.
        /// </summary>
        public void Apply(PrinterSettings newSettings, bool fireChangeEvent)
        {
            bool changed = false;

            if (this.LVPart != newSettings.LVPart)
            {
                this.LVPart = newSettings.LVPart;
                changed = true;
            }

            if (this.AdditionalTextsLVBeginning != newSettings.AdditionalTextsLVBeginning)
            {
                this.AdditionalTextsLVBeginning = newSettings.AdditionalTextsLVBeginning;
                changed = true;
            }

            if (this.AdditionalTextsLVEnd != newSettings.AdditionalTextsLVEnd)
            {
                this.AdditionalTextsLVEnd = newSettings.AdditionalTextsLVEnd;
                changed = true;
            }

            if (this.LongText != newSettings.LongText)
            {
                this.LongText = newSettings.LongText;
                changed = true;
            }

            if (this.ShortTextMultiLine != newSettings.ShortTextMultiLine)
            {
                this.ShortTextMultiLine = newSettings.ShortTextMultiLine;
                changed = true;
            }

            if (this.Price != newSettings.Price)
            {
                this.Price = newSettings.Price;
                changed = true;
            }

            if (this.PriceParts != newSettings.PriceParts)
            {
                this.PriceParts = newSettings.PriceParts;
                changed = true;
            }

            if (this.PosType != newSettings.PosType)
            {
                this.PosType = newSettings.PosType;
                changed = true;
            }

            if (this.SubSet != newSettings.SubSet)
            {
                this.SubSet = newSettings.SubSet;
                changed = true;
            }

            if (this.CatalogNo != newSettings.CatalogNo)
            {
                this.CatalogNo = newSettings.CatalogNo;
                changed = true;
            }

            if (this.Discount != newSettings.Discount)
            {
                this.Discount = newSettings.Discount;
                changed = true;
            }

            if (this.Vat != newSettings.Vat)
            {
                this.Vat = newSettings.Vat;
                changed = true;
            }

            if (this.BidderComment != newSettings.BidderComment)
            {
                this.BidderComment = newSettings.BidderComment;
                changed = true;
            }

            if (this.BlankLine != newSettings.BlankLine)
            {
                this.BlankLine = newSettings.BlankLine;
                changed = true;
            }

            // The event fires at most once per Apply, however many properties changed; with
            // fireChangeEvent false, changes are applied silently.
            if (fireChangeEvent && changed && (this.SettingsChanged != null))
            {
                this.SettingsChanged();
            }
        }
    }
}
