using System.IO;

namespace FenveLin
{
    /// <summary>
    /// Extra file details; ContainsMelreLinTag stays null until the file has been checked.
    /// </summary>
    public class AdditionalFileInfo
    {
        public FileInfo FileInfo { get; set; }
        public string FileName { get; set; }
        public bool? ContainsMelreLinTag { get; set; }

        public AdditionalFileInfo()
        {
            this.FileInfo = null;
            this.FileName = null;
            this.ContainsMelreLinTag = null;
        }
    }
}
