/*
 * Loads site settings asynchronously for a given site URL.
 */
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;

internal interface ISiteSettingsProvider
{
    Task<CytefenSiteSettings> GetSiteSettingsAsync(string siteUrl);
}
