using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.ContextInformation
{
    /// <summary>
    /// Information about a SharePoint web. 
    /// </summary>
    public interface IContextWebUrlInformation
    {
        /// <summary>
        /// The full URL of the web
        /// </summary>
        [NotNull] string WebFullUrl { get; }
    }
}
