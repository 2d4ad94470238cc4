using FenveLin;

namespace PrintDll
{
    /// <summary>
    /// The document data shown in the header of each printed page.
    /// </summary>
    public class LVInformation
    {
        private string _printViewStateString = "";

        public string DocumentName { get; set; }

        public string LVFileNames { get; set; }

        public string LVName { get; set; }

        public string AGName { get; set; }

        public string ANName { get; set; }

        public string ProjectName { get; set; }

        public GAEB_XML_Handler Handler { get; set; }

        /// <summary>
        /// The kind of tender, e.g. "X83 Angebotsaufforderung".
        /// </summary>
        public string DAType
        {
            get { return Handler?.MyGAEB?.GetDAType(); }
        }

        /// <summary>
        /// Follows "Leistungsverzeichnis" in the header: which part of the tender is printed.
        /// </summary>
        public string PrintViewStateString
        {
            get { return _printViewStateString; }
        }

        /// <summary>
        /// Builds the view text from the printed element kinds and the filter.
        /// </summary>
        public void SetUIViewState(DataElementType dataElementType, ContainsEditableMarkupElementType containsEditableMarkupElementType)
        {
            bool positions = (dataElementType & DataElementType.Position) != 0;
            bool structure = (dataElementType & DataElementType.Structure) != 0;

            _printViewStateString = "";
            if (positions && !structure)
            {
                _printViewStateString = " - Positionsliste";
            }
            else if (!positions && structure)
            {
                _printViewStateString = (dataElementType & DataElementType.Trailer) != 0 ? " - Zusammenstellung" : " - Gliederung";
            }

            // The filters are single values of the visibility caches, so they are compared whole.
            if (containsEditableMarkupElementType == ContainsEditableMarkupElementType.OpenEntries)
            {
                _printViewStateString += " (offene Positionen)";
            }
            else if (containsEditableMarkupElementType == ContainsEditableMarkupElementType.BidderDataIndex)
            {
                _printViewStateString += " (Bieterangaben)";
            }
            else if (containsEditableMarkupElementType == ContainsEditableMarkupElementType.FilledEntries)
            {
                _printViewStateString += " (ausgefüllte Positionen)";
            }
        }
    }
}
