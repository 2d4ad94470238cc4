/*
 * Describes one recently opened document with a path, a partner path, an access count and a last
 * access time, persisted through its data contract members. Apply copies another instance's values
 * and raises the SettingsChanged callback once if any value differed. RecentDocumentComparer
 * treats two entries as equal when their DocumentPath matches, so a list can be deduplicated by
 * path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WinGAEB.Settings
{
    [DataContract]
    public class RecentDocument
    {
        /// <summary>
        /// Parameterless callback type used to tell a listener that a stored value changed.
        /// </summary>
        public delegate void SettingsChangedType();

        //#########################################################
        // von WinGAEB beschreibbare Felder
        [XmlIgnore]
        public SettingsChangedType SettingsChanged;

        /// <summary>
        /// LastAccess is not set here and keeps DateTime.MinValue until assigned or applied.
        /// </summary>
        public RecentDocument()
        {
            DocumentPath = "";
            PartnerDocumentPath = "";
            AccessCount = 0;
        }

        [DataMember]
        public string DocumentPath { get; set; }
        [DataMember]
        public string PartnerDocumentPath { get; set; }
        [DataMember]
        public int AccessCount { get; set; }
        [DataMember]
        public DateTime LastAccess { get; set; }

        /// <summary>
        /// Compares each of the four members with the source, copies those that differ and notifies
        /// at most once, after all copies, so an identical source raises nothing.
        /// </summary>
        public void Apply(RecentDocument recentDocument)
        {
            var bChanged = false;

            if (DocumentPath != recentDocument.DocumentPath)
            {
                DocumentPath = recentDocument.DocumentPath;
                bChanged = true;
            }
            if (PartnerDocumentPath != recentDocument.PartnerDocumentPath)
            {
                PartnerDocumentPath = recentDocument.PartnerDocumentPath;
                bChanged = true;
            }
            if (AccessCount != recentDocument.AccessCount)
            {
                AccessCount = recentDocument.AccessCount;
                bChanged = true;
            }
            if (LastAccess != recentDocument.LastAccess)
            {
                LastAccess = recentDocument.LastAccess;
                bChanged = true;
            }

            if (bChanged)
                ConfigurationChanged();
        }

        /// <summary>
        /// Does nothing when no callback is attached.
        /// </summary>
        public void ConfigurationChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged();
        }
    }

    /// <summary>
    /// Matches entries by DocumentPath only, using case-sensitive ordinal string comparison, so two
    /// entries with different access data but the same path count as one.
    /// </summary>
    public class RecentDocumentComparer : IEqualityComparer<RecentDocument>
    {

        public bool Equals(RecentDocument x, RecentDocument y)
        {
            return x.DocumentPath == y.DocumentPath;
        }

        public int GetHashCode(RecentDocument obj)
        {
            return obj.DocumentPath.GetHashCode();
        }

    }
}
