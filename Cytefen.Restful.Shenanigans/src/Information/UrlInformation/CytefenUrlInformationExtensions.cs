/*
 * Derives URLs from an ICytefenUrlInformation: the host part of its web URL, and the location list
 * URL made absolute by joining it to that host. Both methods guard against a null argument before
 * they read any property.
 */
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation
{
    public static class CytefenUrlInformationExtensions
    {
        /// <summary>Gets the absolute location list path in the form of the host url + the location list url</summary>
        [ContractAnnotation("urlInformation:null => halt")]
        [NotNull]
        public static string GetAbsoluteLocationListPath([NotNull] this ICytefenUrlInformation urlInformation)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(urlInformation, nameof(urlInformation));

            // Goes through GetHostUrl, so the host is always taken from WebUrl and not from the
            // location list URL.
            var hostUrl = urlInformation.GetHostUrl();
            string str = UrlTools.CombineUrls(hostUrl, urlInformation.LocationListUrl);
            return str;
        }

        [ContractAnnotation("urlInformation:null => halt")]
        [NotNull]
        public static string GetHostUrl([NotNull] this ICytefenUrlInformation urlInformation)
        {
            CommunityToolkit.Diagnostics.Guard.IsNotNull(urlInformation, nameof(urlInformation));

            return UrlTools.GetFullHost(urlInformation.WebUrl);
        }
    }
}
