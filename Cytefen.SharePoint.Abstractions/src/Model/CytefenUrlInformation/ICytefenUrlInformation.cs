using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation
{
    /// <summary>
    /// Information about a URL
    /// </summary>
    public interface ICytefenUrlInformation
    {
        /// <summary>
        /// The SharePoint Context URL of the Site Collection
        /// </summary>
        [NotNull] string SiteUrl { get; }

        /// <summary>
        /// The SharePoint Context URL of the Web
        /// </summary>
        [NotNull] string WebUrl { get; }

        /// <summary>
        /// The URL itself
        /// </summary>
        [NotNull] string Url { get; }

        /// <summary>
        /// The type of solution that this URL belongs to (for ex. project, contract ...)
        /// </summary>
        CytefenSolutionType SolutionType { get; }

        /// <summary>
        /// The title of the solution this URL is part of (for ex. the title of the project or the title of the contract)
        /// </summary>
        [CanBeNull] string SolutionTitle { get; }

        /// <summary>
        /// The title of the target that this URL is pointing to
        /// </summary>
        [CanBeNull] string Title { get; }

        /// <summary>
        /// The URL to the location list (if this is a location item, null otherwise)
        /// </summary>
        [CanBeNull] string LocationListUrl { get; }

        /// <summary>
        /// The ID of the location list item (if this is a location item, null otherwise)
        /// </summary>
        [CanBeNull] int? LocationListItemId { get; }

        /// <summary>
        /// The customer case number (if any)
        /// </summary>
        [CanBeNull] string CaseNo { get; }

        /// <summary>
        /// The URL of the list from the solution this URL is part of
        /// </summary>
        [CanBeNull] string ListUrl { get; }
    }
}
