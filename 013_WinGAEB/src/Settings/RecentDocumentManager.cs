/*
 * Keeps a most-recently-used list of document paths, sorted newest access first, with the higher
 * access count breaking ties, and capped at WinGAEBGlobalsData.MaxRecentDocOunt entries.
 * AddDocument either bumps an existing entry or, when the list is full, evicts the last entry
 * before appending a new one. Each change calls ConfigurationChanged, which invokes
 * SettingsChanged; ApplicationSettings subscribes its own change event to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WinGAEB.Settings
{
    [DataContract]
    public class RecentDocumentManager
    {
        [XmlIgnore]
        public SettingsChangedType SettingsChanged;

        public RecentDocumentManager()
        {
            RecentDocuments = new List<RecentDocument>();
        }

        public delegate void SettingsChangedType();

        #region => Property <-------------------------------------------------

        [DataMember]
        [XmlArray(ElementName = "RecentDocuments")]
        [XmlArrayItem(ElementName = "RecentDocument")]
        public List<RecentDocument> RecentDocuments { get; set; }

        #endregion

        public void AddDocument(string documentPath)
        {
            if (documentPath == null)
            {
                throw new ArgumentNullException("DocumentPath");
            }
            // Paths are matched with case-sensitive string equality, so paths differing only in
            // case give separate entries.
            RecentDocument recentDocument = (from recentDoc in RecentDocuments
                                             where recentDoc.DocumentPath == documentPath
                                             select recentDoc).SingleOrDefault();
            if (recentDocument == null)
            {
                // Eviction comes before the append, which keeps the count at the cap. Example:
                // with a cap of 10 and 10 entries, the last one is removed, leaving 9, and the new
                // document makes 10.
                DelUnusedDocument();
                recentDocument = new RecentDocument();
                recentDocument.DocumentPath = documentPath;
                RecentDocuments.Add(recentDocument);
            }
            recentDocument.AccessCount += 1;
            recentDocument.LastAccess = DateTime.Now;
            // The just-accessed entry has the newest LastAccess, so sorting moves it to the front.
            Sort();
            ConfigurationChanged();
        }

        /// <summary>
        /// Entfernt das am längsten nicht genutzte Dokument aus der Liste
        /// der zuletzt bearbeiteten Dokumente, falls die maximale Anzahl
        /// der Dokumente erreicht wurde.
        /// </summary>
        private void DelUnusedDocument()
        {
            // Sorting first makes the last element the least recently accessed, and that element
            // is the one removed.
            if (RecentDocuments.Count >= WinGAEBGlobalsData.MaxRecentDocOunt)
            {
                Sort();
                RecentDocuments.RemoveAt(RecentDocuments.Count - 1);
            }
        }

        public void DelUnknownsDocuments()
        {
            // Missing files are collected first and removed afterwards, because removing during
            // the foreach would invalidate the enumeration.
            List<RecentDocument> delDocs = new List<RecentDocument>();
            foreach (RecentDocument doc in RecentDocuments)
            {
                if (!File.Exists(doc.DocumentPath))
                {
                    delDocs.Add(doc);
                }
            }
            foreach (RecentDocument doc in delDocs)
            {
                RecentDocuments.Remove(doc);
            }
            // The change callback fires only when at least one entry was dropped.
            if (delDocs.Count > 0)
            {
                this.ConfigurationChanged();
            }
        }

        private void Sort()
        {
            RecentDocuments.Sort((doc1, doc2) =>
            {
                // Comparing doc2 to doc1 gives descending order. Example: entries accessed at
                // 10:00 and 9:00 sort 10:00 first; with equal times, 5 accesses sort before 2.
                int ret = doc2.LastAccess.CompareTo(doc1.LastAccess);
                if (ret == 0)
                {
                    ret = doc2.AccessCount.CompareTo(doc1.AccessCount);
                }
                return (ret);
            });
        }

        public bool Apply(RecentDocumentManager recentDocumentManager, bool fireChangeEvent)
        {
            // Variablen
            bool anythingChanged = false;

            // This is a reference comparison: the same list instance counts as unchanged, while a
            // distinct list is copied and reported as changed even with equal contents. The caller
            // must pass a non-null manager; ApplicationSettings.Apply checks for null before
            // calling.
            if ((RecentDocuments != recentDocumentManager?.RecentDocuments))
            {
                RecentDocuments.Clear();
                foreach (RecentDocument recentDocument in recentDocumentManager.RecentDocuments)
                {
                    RecentDocuments.Add(recentDocument);
                }
                anythingChanged = true;
            }

            // Sorting runs even when nothing was copied, so the order holds after any Apply.
            Sort();

            if (anythingChanged && fireChangeEvent)
            {
                this.ConfigurationChanged();
            }

            return anythingChanged;
        }

        /// <summary>
        /// Defines, what happens if any property of this class was changed.
        /// </summary>
        public void ConfigurationChanged()
        {
            // Without a subscriber, list changes are not reported anywhere.
            if (SettingsChanged != null)
            {
                SettingsChanged();
            }
        }
    }
}
