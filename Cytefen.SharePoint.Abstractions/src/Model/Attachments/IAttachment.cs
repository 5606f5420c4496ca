using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.Attachments
{
    /// <summary>
    /// An attachment on a item within a SharePoint list
    /// </summary>
    [PublicAPI]
    public interface IAttachment
    {
        /// <summary>
        /// The filename.
        /// </summary>
        [NotNull] string FileName { get; }

        /// <summary>
        /// A path form of the name that also allows characters the URL form cannot carry.
        /// </summary>
        string FileNameAsPath { get; }

        string ServerRelativePath { get; }

        string ServerRelativeUrl { get; }
    }
}
