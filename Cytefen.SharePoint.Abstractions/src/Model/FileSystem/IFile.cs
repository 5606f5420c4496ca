/*
 * Adds file-only properties to the members shared with folders: check-in and check-out state,
 * content tag and ETag, size, version numbers and labels, and linking URIs.
 */
namespace Cytefen.SharePoint.Abstractions.Model.FileSystem
{
    /// <summary>
    /// A file in SharePoint
    /// </summary>
    public interface IFile : IFileSystemObject
    {
        string CheckInComment { get; }
        int CheckOutType { get; }
        string ContentTag { get; }
        int CustomizedPageStatus { get; }
        string ETag { get; }
        bool IrmEnabled { get; }
        /// <summary>
        /// Length is a long, so sizes beyond the int range fit.
        /// </summary>
        long Length { get; }
        byte Level { get; }
        string LinkingUri { get; }
        string LinkingUrl { get; }
        int MajorVersion { get; }
        int MinorVersion { get; }
        string Title { get; }
        int UIVersion { get; }
        string UIVersionLabel { get; }
    }
}
