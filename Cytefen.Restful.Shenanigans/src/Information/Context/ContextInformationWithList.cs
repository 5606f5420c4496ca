/*
 * Holds a fixed set of context values that include a list URL, supplied by the caller rather than
 * parsed from a response. Every value is get-only and set once in the constructor. Unlike
 * ContextInformation, it has no Expires time, so nothing here tracks the digest's age.
 */
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Context
{
    /// <summary>
    /// <see cref="IContextInformationWithList"/>
    /// </summary>
    public class ContextInformationWithList : IContextInformationWithList, IContextInformation, IContextInformationOnlySite, IContextSiteUrlInformation, IRequestDigestInformation, IVersionContextInformation, IContextSiteAndWebUrlInformation, IContextWebUrlInformation, IContextSiteAndWebAndListUrlInformation, IContextListUrlInformation
    {
        /// <summary>
        /// <see cref="ContextInformationWithList"/>
        /// </summary>
        public ContextInformationWithList(
            [NotNull] string siteFullUrl, 
            [NotNull] string webFullUrl, 
            [NotNull] string listFullUrl,
            [NotNull] string formDigestValue, 
            int formDigestTimeoutSeconds, 
            [NotNull] string libraryVersion,
            [NotNull][ItemNotNull] IReadOnlyList<string> supportedSchemaVersions)
        {
            // Guard throws ArgumentNullException for null and ArgumentException for empty or
            // whitespace values; listFullUrl and formDigestTimeoutSeconds are stored without
            // checks.
            Guard.IsNotNullOrWhiteSpace(siteFullUrl, nameof(siteFullUrl));
            Guard.IsNotNullOrWhiteSpace(webFullUrl, nameof(webFullUrl));
            Guard.IsNotNullOrWhiteSpace(formDigestValue, nameof(formDigestValue));
            Guard.IsNotNullOrWhiteSpace(libraryVersion, nameof(libraryVersion));
            Guard.IsNotNull(supportedSchemaVersions, nameof(supportedSchemaVersions));

            SiteFullUrl = siteFullUrl;
            WebFullUrl = webFullUrl;
            ListFullUrl = listFullUrl;
            FormDigestValue = formDigestValue;
            FormDigestTimeoutSeconds = formDigestTimeoutSeconds;
            LibraryVersion = libraryVersion;
            // The list reference is kept as passed, not copied, so later changes to a mutable list
            // show through this object.
            SupportedSchemaVersions = supportedSchemaVersions;
        }

        /// <inheritdoc />
        public int FormDigestTimeoutSeconds { get; }

        /// <inheritdoc />
        public string FormDigestValue { get; }

        /// <inheritdoc />
        public string LibraryVersion { get; }

        /// <inheritdoc />
        public string SiteFullUrl { get; }

        /// <inheritdoc />
        public IReadOnlyList<string> SupportedSchemaVersions { get; }

        /// <inheritdoc />
        public string WebFullUrl { get; }

        /// <inheritdoc />
        public string ListFullUrl { get; }
    }
}
