/*
 * Plain data holder that pairs two tag strings with a file name.
 */
namespace FenveLin
{
    public class LinkFileDescription
    {
        public string OwnTag { get; set; }
        public string OtherTag { get; set; }
        public string FileName { get; set; }
    }
}
