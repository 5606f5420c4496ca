/*
 * Immutable pair of a balance folder's URL and its name, the last segment of that URL.
 */
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.BalanceStructure
{
    internal class BalanceFolderInformation
    {
        public string Url { get; }
        public string Name { get; }

        public BalanceFolderInformation(string url, string name)
        {
            Url = url;
            Name = name;
        }
    }
}
