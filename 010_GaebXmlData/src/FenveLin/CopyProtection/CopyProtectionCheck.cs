/*
 * Keeps the application's current license key and turns its feature bits into bindable boolean
 * properties. Assigning CurrentKey stores the key, saves its text to the current user's registry,
 * and then pushes each licensed feature into a private-set property. Those setters raise
 * PropertyChanged only when a value really changes, so bound views refresh once per real change.
 * D84 writing is also gated by a flag that can be set from outside, and the two are combined on
 * read. The remaining properties and the Check methods query the stored key on every call instead
 * of caching, so they raise no change events.
 */
using System;
using System.ComponentModel;

namespace FenveLin.CopyProtection
{
    public class CopyProtectionCheck : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a key is first assigned. The getters below treat null as "no features", while
        /// the CurrentKey getter hands out an empty LicenseKey in its place.
        /// </summary>
        private LicenseKey _currentKey;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These cached flags mirror the key's bits as of the last assignment to CurrentKey. They
        /// start false, so nothing is enabled before a key arrives.
        /// </summary>
        private bool _d83OpenAllowed;
        private bool _d84WriteAllowed;
        /// <summary>
        /// Defaults to true, so until something outside disables it, D84WriteAllowed depends only
        /// on the license bit.
        /// </summary>
        private bool _d84WriteAllowedExternal;
        private bool _excelImportExport;
        private bool _qtyCapture;
        private bool _convert;
        private bool _thirdPartyDA84;
        private bool _validate;
        private bool _vendorBlock;
        private bool _plus;

        public CopyProtectionCheck()
        {
            _currentKey = null;
            _d83OpenAllowed = false;
            _d84WriteAllowed = false;
            _d84WriteAllowedExternal = true;
            _excelImportExport = false;
            _qtyCapture = false;
            _convert = false;
            _thirdPartyDA84 = false;
            _validate = false;
            _vendorBlock = false;
            _plus = false;
        }

        public LicenseKey CurrentKey
        {
            set
            {
                // Keys are compared by their ToString text, so assigning a different object with
                // the same text does nothing: no event and no registry write. value must not be
                // null, because its text is read and then written to the registry.
                if (_currentKey == null || _currentKey.ToString() != value.ToString())
                {
                    _currentKey = value;
                    // CurrentKey is announced before the feature properties are updated, so a
                    // handler reacting to it still sees the previous feature flags.
                    NotifyPropertyChanged("CurrentKey");
                    // The text written is the key's ToString: the regenerated string for a valid
                    // key, or the raw loaded text otherwise.
                    WriteLicenseToRegistry(_currentKey.ToString());
                    // Each feature setter fires its own change event only if the bit differs from
                    // the cached value. For example, switching between two keys that both license
                    // F_D83 raises no D83OpenAllowed event.
                    D83OpenAllowed = _currentKey.IsFeatureLicensed(FeatureCode.F_D83);
                    D84WriteAllowed = _currentKey.IsFeatureLicensed(FeatureCode.F_D84);
                    ExcelImportExport = _currentKey.IsFeatureLicensed(FeatureCode.F_EXCEL);
                    QtyCapture = _currentKey.IsFeatureLicensed(FeatureCode.F_ABRECHNUNG);
                    Convert = _currentKey.IsFeatureLicensed(FeatureCode.F_KONVERT);
                    ThirdPartyDA84 = _currentKey.IsFeatureLicensed(FeatureCode.F_FREMD_DA84);
                    Validate = _currentKey.IsFeatureLicensed(FeatureCode.F_VALIDIERUNG);
                    VendorBlock = _currentKey.IsFeatureLicensed(FeatureCode.F_VENDORBLOCK);
                    Plus = _currentKey.IsFeatureLicensed(FeatureCode.F_PLUS);
                    // Preisspiegel is a plain auto-property, so this assignment raises no change
                    // notification.
                    Preisspiegel = _currentKey.IsFeatureLicensed(FeatureCode.F_EXCEL_PS);
                }
            }
            get
            {
                // With no key assigned, a fresh LicenseKey with no features is returned instead of
                // null, so callers can read its members without a null check. This empty key is
                // not stored.
                if (_currentKey == null)
                {
                    return new LicenseKey();
                }
                return _currentKey;
            }
        }
        public bool D83OpenAllowed
        {
            get
            {
                return _d83OpenAllowed;
            }
            private set
            {
                if (_d83OpenAllowed != value)
                {
                    _d83OpenAllowed = value;
                    NotifyPropertyChanged("D83OpenAllowed");
                }
            }
        }

        /// <summary>
        /// Exposes the license bit alone, ignoring the external gate that D84WriteAllowed applies.
        /// </summary>
        public bool D84WriteAllowedRaw
        {
            get
            {
                return _d84WriteAllowed;
            }
        }

        public bool D84WriteAllowed
        {
            get
            {
                // Writing needs both the license bit and the external gate. For example, a
                // licensed key with the gate false gives false.
                return _d84WriteAllowed && _d84WriteAllowedExternal;
            }
            private set
            {
                if (_d84WriteAllowed != value)
                {
                    _d84WriteAllowed = value;
                    NotifyPropertyChanged("D84WriteAllowed");
                }
            }
        }

        public bool D84WriteAllowedExternal
        {
            get
            {
                return _d84WriteAllowedExternal;
            }
            set
            {
                // The combined value is captured before the change, so an event fires only when
                // the effective D84WriteAllowed result flips. With the license bit false, changing
                // the gate from true to false keeps the combined value false, so no event fires.
                // With the license bit true, the same change goes from true to false and raises
                // the event.
                bool current = _d84WriteAllowedExternal && _d84WriteAllowed;
                if (_d84WriteAllowedExternal != value)
                {
                    _d84WriteAllowedExternal = value;
                    if (current != (_d84WriteAllowedExternal && _d84WriteAllowed))
                    {
                        NotifyPropertyChanged("D84WriteAllowed");
                    }
                }
            }
        }

        public bool ExcelImportExport 
        {
            get
            {
                return _excelImportExport;
            }
            private set
            {
                if (_excelImportExport != value)
                {
                    _excelImportExport = value;
                    NotifyPropertyChanged("ExcelImportExport");
                }
            }
        }

        public bool Convert
        {
            get
            {
                return _convert;
            }
            private set
            {
                if (_convert != value)
                {
                    _convert = value;
                    NotifyPropertyChanged("Convert");
                }
            }
        }

        public bool ThirdPartyDA84
        {
            get
            {
                return _thirdPartyDA84;
            }
            private set
            {
                if (_thirdPartyDA84 != value)
                {
                    _thirdPartyDA84 = value;
                    NotifyPropertyChanged("ThirdPartyDA84");
                }
            }
        }

        public bool Validate
        {
            get
            {
                return _validate;
            }
            private set
            {
                if (_validate != value)
                {
                    _validate = value;
                    NotifyPropertyChanged("Validate");
                }
            }
        }

        public bool Preisspiegel
        {
            get; set;
        }

        public bool VendorBlock
        {
            get
            {
                return _vendorBlock;
            }
            private set
            {
                if (_vendorBlock != value)
                {
                    _vendorBlock = value;
                    NotifyPropertyChanged("VendorBlock");
                }
            }
        }

        public bool Plus
        {
            get
            {
                return _plus;
            }
            private set
            {
                if (_plus != value)
                {
                    _plus = value;
                    NotifyPropertyChanged("Plus");
                }
            }
        }

        /// <summary>
        /// Bidder comments and discounts on position level follow the Excel import/export bit and
        /// have no bit of their own. They raise no events of their own, although ExcelImportExport
        /// does.
        /// </summary>
        public bool BidderCommentAllowed
        {
            get
            {
                return ExcelImportExport;
            }
        }

        public bool DiscountOnPositionLevelAllowed
        {
            get
            {
                return ExcelImportExport;
            }
        }

        public bool FixedAN
        {
            get
            {
                // Unlike the cached flags, this and the following license queries read the stored
                // key on every call. They are false when no key is held.
                return _currentKey?.IsFeatureLicensed(FeatureCode.F_AN_FEST) ?? false;
            }
        }

        public bool FixedAG
        {
            get
            {
                return _currentKey?.IsFeatureLicensed(FeatureCode.F_AG_FEST) ?? false;
            }
        }
        public bool ANPlusLicense
        {
            get
            {
                // True only if the key carries both F_PLUS and F_AN_FEST.
                if ((_currentKey != null)
                    && _currentKey.IsFeatureLicensed(FeatureCode.F_PLUS) 
                    && _currentKey.IsFeatureLicensed(FeatureCode.F_AN_FEST))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsPlusLicense
        {
            get
            {
                return _currentKey?.IsFeatureLicensed(FeatureCode.F_PLUS) ?? false;
            }
        }

        public bool IsBietertoolBasisLicense
        {
            get
            {
                return _currentKey?.IsBietertoolBasisPattern() ?? false;
            }
        }
        public bool HasBimLicense
        {
            get
            {
                return _currentKey?.IsFeatureLicensed(FeatureCode.F_BIM) ?? false;
            }
        }
        public bool IsPortalLicense
        {
            get
            {
                // Delegates to the key's own rule, which is true when neither F_AG_FEST nor
                // F_AN_FEST is set. Without a key the result is false.
                return _currentKey?.IsPortalLicense ?? false;
            }
        }
        // Check if the license is ONLY a viewer license
        public bool IsViewerOrPortalLicense
        {
            get
            {
                bool viewerOrPortalLicense = false;
                
                // With no key stored, the null-coalescing default is true, so an unlicensed state
                // counts as viewer-or-portal. With a key, a portal license or the key's
                // IsViewerLicense result decides.
                if(IsPortalLicense || (_currentKey?.IsViewerLicense() ?? true))
                {
                    viewerOrPortalLicense = true;
                }
                return viewerOrPortalLicense;
            }
        }

        public bool HasPrintLicense
        {
            get
            {
                return _currentKey?.IsFeatureLicensed(FeatureCode.F_DRUCK) ?? false;
            }
        }

        public bool QtyCapture 
        {
            get
            {
                return _qtyCapture;
            }
            private set
            {
                if (_qtyCapture != value)
                {
                    _qtyCapture = value;
                    NotifyPropertyChanged("QtyCapture");
                }
            }
        }

        /// <summary>
        /// Reads through the CurrentKey getter, so with no key assigned it inspects an empty
        /// LicenseKey. That key has no time limit and therefore yields true.
        /// </summary>
        public bool CheckTimeLimit()
        {
            bool giveback = false;
            if (CurrentKey != null)
            {
                if (CurrentKey.HasTimeLimit)
                {
                    DateTime now = DateTime.Now;
                    // The limit must lie strictly after the current local time; a limit equal to
                    // now fails.
                    if (CurrentKey.TimeLimit > now)
                    {
                        giveback = true;
                    }
                }
                else
                {
                    giveback = true;
                }
            }
            return giveback;
        }

        /// <summary>
        /// Succeeds only if the requested bit is set and the time limit has not passed. A
        /// FeatureCode that combines several bits succeeds if any one of them is set, because
        /// IsFeatureLicensed tests for overlap.
        /// </summary>
        public bool CheckRequestedFeature(FeatureCode requestedFeature)
        {
            bool giveback = false;
            if (CurrentKey != null
                && CurrentKey.IsFeatureLicensed(requestedFeature) && CheckTimeLimit())
            {
                giveback = true;
            }
            return giveback;
        }

        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Stores the text as a string value named ActiveLicenseKey under a per-user Settings
        /// subkey, creating the subkey if needed. Any exception while opening or writing is
        /// swallowed, so a registry failure never interrupts the CurrentKey setter that calls this.
        /// </summary>
        public void WriteLicenseToRegistry(string sLicense)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\melrelin\\melrelin xml\\Settings"))
                {
                    if (key != null)
                    {
                        key.SetValue("ActiveLicenseKey", sLicense);
                        key.Close();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
