/*
 * Flat serializable cache shape for resolved URL information, which
 * CytefenUrlInformationItemMapper copies to and from CytefenUrlInformation field by field.
 */
using System.Diagnostics.CodeAnalysis;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class CytefenUrlInformationItem : BaseSerializeItem
    {
        public string Url { get; set; } = null!;

        public string SiteUrl { get; set; } = null!;

        public string WebUrl { get; set; } = null!;

        public CytefenSolutionType SolutionType { get; set; }

        /// <summary>
        /// Declared nullable, so the null! initializer simply leaves it null; the mapper passes it
        /// through unchanged.
        /// </summary>
        public string? SolutionTitle { get; set; } = null!;

        public string? Title { get; set; } = null!;

        /// <summary>
        /// The four optional fields below stay null when the URL does not point at a location list
        /// item or list.
        /// </summary>
        [CanBeNull]
        public string? LocationListUrl { get; set; }

        [CanBeNull]
        public int? LocationListItemId { get; set; }

        [CanBeNull]
        public string? CaseNo { get; set; }
        
        [CanBeNull]
        public string? ListUrl { get; set; }

    }
}
