/*
 * Holds five printer options in a serializable data contract. Apply copies values from another
 * instance and can then notify listeners. It compares each property, copies those that differ and
 * records whether any changed. Only when something changed does it optionally forward the new
 * values to the global printer settings and raise SettingsChanged.
 */
using System.Runtime.Serialization;
using FenveLin;


namespace WinGAEB.Settings
{
    [DataContract]
    public class PrinterSettingsV12
    {
        [DataMember]
        public int LVPart { get; set; }
        [DataMember]
        public bool BlanketPrint { get; set; }
        [DataMember]
        public bool PreliminaryRemarksBegin { get; set; }
        [DataMember]
        public bool PreliminaryRemarksEnd { get; set; }
        [DataMember]
        public bool SignatureLineEnd { get; set; }


        /// <summary>
        /// newSettings must not be null. Properties are copied one at a time, and the save and
        /// event steps run only after all five have been updated.
        /// </summary>
        public void Apply(PrinterSettingsV12 newSettings, bool fireChangeEvent, bool saveGlobalValues)
        {
            bool hasChanged = false;

            if (LVPart != newSettings.LVPart)
            {
                LVPart = newSettings.LVPart;
                hasChanged = true;
            }
            
            if (BlanketPrint != newSettings.BlanketPrint)
            {
                BlanketPrint = newSettings.BlanketPrint;
                hasChanged = true;
            }
            
            if (PreliminaryRemarksBegin != newSettings.PreliminaryRemarksBegin)
            {
                PreliminaryRemarksBegin = newSettings.PreliminaryRemarksBegin;
                hasChanged = true;
            }
            
            if (PreliminaryRemarksEnd != newSettings.PreliminaryRemarksEnd)
            {
                PreliminaryRemarksEnd = newSettings.PreliminaryRemarksEnd;
                hasChanged = true;
            }
            
            if (SignatureLineEnd != newSettings.SignatureLineEnd)
            {
                SignatureLineEnd = newSettings.SignatureLineEnd;
                hasChanged = true;
            }

            // The global instance is updated with both flags false, so it raises no event and does
            // not forward the values any further.
            if (saveGlobalValues && hasChanged)
            {
                // Store current printer settings
                ParserGlobals.Instance.PrinterSettings.Apply(newSettings, false, false);
            }

            // When no handler is attached, SettingsChanged is null and the call is skipped.
            if (fireChangeEvent && hasChanged)
            {
                // The settings of a view component has changed.
                if (SettingsChanged != null)
                {
                    SettingsChanged();
                }
            }
        }



        /// <summary>
        /// Called by a view component's settings object if the component settings have changed.
        /// </summary>
        public delegate void SettingsChangedType();

        /// <summary>
        /// Called by a view component's settings object if the component settings have changed.
        /// </summary>
        public SettingsChangedType SettingsChanged;
    }
}
