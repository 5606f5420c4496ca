/*
 * Holds a fetched icon's raw bytes and its file type, such as svg or jpg.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    public class Icon
    {
        public byte[] Image { get; set; }
        public string FileType { get; set; }
    }
}
