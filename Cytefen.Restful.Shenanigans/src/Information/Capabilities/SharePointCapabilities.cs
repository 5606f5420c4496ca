/*
 * Turns a SharePoint version into feature flags. The constructor compares the version once against
 * the minimum versions for resource paths and get-by-URL and stores both results as read-only
 * properties. MaxCapabilities is built from the largest value in each of three version parts, so
 * it passes any minimum below that.
 */
using System;
using JetBrains.Annotations;
using Cytefen.SharePoint.Abstractions;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Information.Capabilities
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class SharePointCapabilities : ISharePointCapabilities
    {
        public SharePointCapabilities(Version version)
        {
            // A null version throws before either flag is computed.
            _version = version ?? throw new ArgumentNullException(nameof(version));

            (SupportsResourcePaths, SupportsGettingByUrl) = (
                version >= SharePointVersionCapabilities.MinimumVersionForResourcePaths,
                version >= SharePointVersionCapabilities.MinimumVersionForGetByUrl);
        }

        public bool SupportsResourcePaths { get; }
        public bool SupportsGettingByUrl { get; }

        /// <summary>
        /// Maximum capabilities object .
        /// </summary>
        [NotNull]
        public static SharePointCapabilities MaxCapabilities = new SharePointCapabilities(new Version(int.MaxValue, int.MaxValue, int.MaxValue));

        [NotNull]
        private readonly Version _version;
    }
}
