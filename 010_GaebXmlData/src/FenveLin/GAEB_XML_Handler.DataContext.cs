using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FenveLin
{
    public partial class GAEB_XML_Handler
    {
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds the data-context tree anew from the loaded GAEB data (after loading, merging or
        /// importing) and hands it to the views. track collects the messages of the build and
        /// becomes the handler's load statistics when a main file is loaded; awardFileType and
        /// caller are the loaded request and offer types, ozMask the OZ structure of a GAEB 90 file.
        /// </summary>
        public void UpdateDataContext(LoadStatistics.LoadStatistics track, string calculateFileNamesFromPath,
            InfoClass.FileLoadedType awardFileType, InfoClass.FileLoadedType caller, InfoClass.GAEBType gaebFormatType,
            Import.OzMask ozMask = null)
        {
            ParserGlobals.Instance.FileLog.LogInfo("UpdateDataContext", calculateFileNamesFromPath);

            InfoClass info = new InfoClass(track, _vatRateCenter, awardFileType, caller, gaebFormatType);
            if (ozMask != null)
            {
                info.OzMask = ozMask;
            }

            DataClass root = new DataClass(_vatRateCenter);
            root.Name = "Root";
            if (_myGAEB != null)
            {
                _myGAEB.UpdateTree(root, info);
                int positions = root.Positions;
                _myGAEB.MyInternalInfo.PositionCount = positions;
                // the loaders compare this with the count read from the file (E1203)
                track.Statistics.SetCounterAward(LoadStatistics.CounterTypeEnum.PositionsTotal, positions);
            }

            _infoClassObject = info;
            // an additional file's statistics are merged into the main file's by the callers
            if (_loadStatistics == null || caller == InfoClass.FileLoadedType.none)
            {
                _loadStatistics = track;
            }
            DataContext = root;
        }
    }
}
