/*
 * Holds a file's URL and open URL, the visibility of the open option, and an IsDefault flag.
 */
using System.Windows;

namespace Cytefen.Connect.WpfControls.FileOpenDetails
{
    public interface IFileOpenDetails
    {
        string FileOpenUrl { get; set; }
        string FileUrl { get; set; }
        Visibility FileOpenVisibility { get; set; }
        bool IsDefault { get; set; }
    }
}
