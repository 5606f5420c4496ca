/*
 * Immutable record of what was resolved for a URL. The constructor requires a non-blank url, site
 * URL and web URL, and Guard throws an argument exception otherwise. The remaining values are
 * stored as given and may be null.
 */
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation
{
    public class CytefenUrlInformation : ICytefenUrlInformation
    {
        public string SiteUrl { get; }

        public string WebUrl { get; }

        public string Url { get; }

        public CytefenSolutionType SolutionType { get; }

        [CanBeNull]
        public string SolutionTitle { get; }

        [CanBeNull]
        public string Title { get; }

        [CanBeNull]
        public string LocationListUrl { get; }

        /// <summary>
        /// Null when no location list item was resolved. The generic solution never sets it, and
        /// the document-center path leaves it null when the list name does not parse or no item is
        /// found.
        /// </summary>
        [CanBeNull]
        public int? LocationListItemId { get; }

        [CanBeNull]
        public string CaseNo { get; }

        [CanBeNull]
        public string ListUrl { get; }

        /// <summary>
        /// The trailing parameters default to null, so callers that know only the URL, solution,
        /// title, and site and web URLs can omit the list and case details.
        /// </summary>
        public CytefenUrlInformation(string url,
                                  CytefenSolutionType solutionType,
                                  string? solutionTitle,
                                  string siteUrl,
                                  string webUrl,
                                  string? title,
                                  string? locationListUrl = null,
                                  int? locationListItemId = null,
                                  string? caseNo = null,
                                  string? listUrl = null)
        {
            Guard.IsNotNullOrWhiteSpace(url, nameof(url));
            Guard.IsNotNullOrWhiteSpace(siteUrl, nameof(siteUrl));
            Guard.IsNotNullOrWhiteSpace(webUrl, nameof(webUrl));

            this.Url = url;
            this.SolutionType = solutionType;
            this.SolutionTitle = solutionTitle;
            this.SiteUrl = siteUrl;
            this.WebUrl = webUrl;
            this.Title = title;
            this.LocationListUrl = locationListUrl;
            this.LocationListItemId = locationListItemId;
            this.CaseNo = caseNo;
            this.ListUrl = listUrl;
        }
    }
}
